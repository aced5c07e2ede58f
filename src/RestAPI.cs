/*
 * Static client for the game's REST server. Init picks a base URL for the deployment, and each
 * call appends an endpoint path to URL, packs its parameters into a Hashtable and hands it to
 * HTTP.Get, Post, Put or Delete with the caller's callbacks. A login posts to the OAuth endpoint,
 * and its response must go through Authorize, which stores the bearer header that the user-scoped
 * calls send. Outside the editor, a connection error rotates the request through the production
 * URLs and retries it. All state is static, so every caller shares one base URL and one token.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using EltaDex.Utils;
using EltaDex.Misc;
using DashLegends;

public class RestAPI
{
    #region VARS / PROPS
    /// <summary>
    /// Serves as both the pool that production picks from at random and the order that retries
    /// rotate through. Its count also sets the retry budget. It must not be empty for production,
    /// because index 0 would then be out of range.
    /// </summary>
    public static List<string> PRODUCTION_URLS = new List<string> { "https://api1.gameserver.example", "https://api2.gameserver.example" };
	public static string DEVELOPMENT_URL = "https://api.gameserver.example";
    public static string LOCAL_URL = "http://localhost:8000";

    /// <summary>
    /// Stays DEVELOPMENT until Init records the chosen deployment.
    /// </summary>
    public static DEPLOYMENT_TYPE Deployment = DEPLOYMENT_TYPE.DEVELOPMENT;
    /// <summary>
    /// Base URL for every call. It is null until Init runs, and the retry handler rewrites it so
    /// later calls go to the server that was retried.
    /// </summary>
    public static string URL;

	/// <summary>
	/// Endpoint paths are appended to URL. Some are combined with ids or service names, e.g. URL +
	/// "/user/" + id + "/fblink".
	/// </summary>
	public static string EP_OAUTH                   = "/oauth/token";
    /// <summary>
    /// Creation and update share the "/user" path and differ only by verb: creation uses POST and
    /// update uses PUT.
    /// </summary>
    public static string EP_CREATE_ANONYMOUS_USER   = "/user";
    public static string EP_UPDATE_USER             = "/user";
	public static string EP_USER_CREDENTIALS 		= "/credentials";
    public static string EP_GET_USER_ACCOUNT        = "/user/data";
    public static string EP_LEADERBOARDS_PLACE      = "/leaderboards/place";
    public static string EP_LEADERBOARDS_TOP_10     = "/leaderboards/top10";
    public static string EP_LEADERBOARDS_FRIENDS    = "/leaderboards/friends";
    public static string EP_GAMEINVITE              = "/gameinvite";
    public static string EP_GAMEINVITE_DECLINE      = "/gamedecline";
    public static string EP_SEARCH_USERS            = "/search";
	public static string EP_LINK_FACEBOOK			= "/fblink";
    public static string EP_SOCIAL_SERVICE_EXISTS   = "/socialhub/user";
    public static string EP_SOCIAL_SERVICE_LINK     = "/socialhub/link";
    public static string EP_SOCIAL_CLIENT_AUTHORIZE = "/socialhub/authorizeclient";
    public static string EP_ERROR_REPORT            = "/error_report";
	public static string EP_USER_STATUS				= "/status";
	public static string EP_FRIENDS					= "/friends";
	public static string EP_FRIENDS_DECLINE 		= "/friend-decline";
    public static string EP_SERVERTIME              = "/servertime";
    public static string EP_REMOTE_DEPLOYMENT 		= "/deployment";
    public static string EP_ECONOMY 				= "/economy";
	public static string EP_VERIFY_RECEIPT 			= "/verify-receipt";
	public static string EP_VERSION_MANIFEST 		= "/platform-manifest";
	public static string EP_PROMO_CODE 				= "/promo";
	public static string EP_MESSAGE 				= "/message";
	public static string EP_GEAR_ITEM 				= "/gear/item";
	public static string EP_GEAR_SLOT 				= "/gear/slot";

    /// <summary>
    /// These values go in the grant_type field. LoginWithUser also uses GRANT_TYPE_PASSWORD as the
    /// key of the password field.
    /// </summary>
    public const string GRANT_TYPE_PASSWORD = "password";
    public const string GRANT_TYPE_BEARER   = "Bearer";
    public const string GRANT_TYPE_FACEBOOK = "facebook";
    public const string GRANT_TYPE_SOCIALHUB  = "socialhub";

    /// <summary>
    /// Lets Init register the retry handler only on its first run, so repeated Init calls don't
    /// stack handlers.
    /// </summary>
    public static bool IsInitialized = false;
    public static string AccessToken;
    /// <summary>
    /// Stays null until Authorize runs, so any call that passes it needs a completed login first.
    /// </summary>
    public static Dictionary<string, string> AuthorizationHeader;
    #endregion

    #region INIT
    /// <summary>
    /// Can be called again to switch deployment. For PRODUCTION, each call draws a new random
    /// server.
    /// </summary>
    public static void Init(DEPLOYMENT_TYPE deployment)
    {
        RestAPI.Deployment = deployment;
        RestAPI.URL = GetDeploymentURL(deployment);

        // setup retry once, outside the editor
        if (!IsInitialized && !Application.isEditor) SetupRetry();

        IsInitialized = true;
    }

    /// <summary>
    /// Sets the retry count to twice the number of production URLs, which is 4 for the two listed,
    /// so a rotation can visit each server twice.
    /// </summary>
    public static void SetupRetry()
    {
        // retry calls [PRODUCTION * 2] times
        HTTPRequestWrapper.NUMBER_OF_RETRIES_ON_ERROR = PRODUCTION_URLS.Count * 2;

        // Runs on each connection error reported through the event system. It moves both the
        // failed request and all later calls to the next production server.
        GameEvent.On<ErrorEvent>("RESTAPI", "RETRY_ON_CONNECTION_ERROR", (ErrorEvent e) =>
        {
            // if request is null, pass this call
            if (e.request == null) return;

            // replace url for retry
            string retryURL = GetNextDeploymentURL(RestAPI.URL);
            // Only the current base is swapped in the request URL. If the request was built
            // against another base, Replace finds no match and the URL stays as it was.
            e.request.url = e.request.url.Replace(RestAPI.URL, retryURL);
            // Set before the retry so that calls made while the retry is pending already use the
            // new server.
            RestAPI.URL = retryURL;

            // retry call
            HTTP.Retry(e.request, () =>
            {
                // Sets the base again when the retry succeeds, in case another error has moved URL
                // in the meantime.
                RestAPI.URL = retryURL;
            });
        });
    }

    /// <summary>
    /// Gives the host part of URL only, without scheme, port or path. The Uri constructor throws if
    /// URL is still null, i.e. before Init.
    /// </summary>
    public static string Domain
    {
        get
        {
            return new Uri(URL).Host;
        }
    }

    /// <summary>
    /// LOCAL and DEVELOPMENT map to fixed URLs. PRODUCTION picks a server, and any other value
    /// falls back to the development URL.
    /// </summary>
    public static string GetDeploymentURL(DEPLOYMENT_TYPE deployment)
    {
        switch (deployment)
        {
            case DEPLOYMENT_TYPE.LOCAL:      return LOCAL_URL;
            case DEPLOYMENT_TYPE.DEVELOPMENT: return DEVELOPMENT_URL;
            // Unity's integer Random.Range excludes its upper bound, so with two servers the index
            // is 0 or 1.
            case DEPLOYMENT_TYPE.PRODUCTION: return PRODUCTION_URLS[UnityEngine.Random.Range(0, PRODUCTION_URLS.Count)];
        }
        return DEVELOPMENT_URL;
    }

    /// <summary>
    /// Rotates through the production list. With two entries, api1 gives api2 and api2 wraps back
    /// to api1. A URL that is not in the list, such as the development one, gives the first
    /// production URL, or the development URL if the list is empty.
    /// </summary>
    public static string GetNextDeploymentURL(string current)
    {
        // IndexOf needs an exact string match, so a trailing slash or a different scheme counts as
        // not found.
        int currentIndex = PRODUCTION_URLS.IndexOf(current);
        // current not found
        if (currentIndex == -1)
            return (PRODUCTION_URLS.Count > 0) ? PRODUCTION_URLS[0] : DEVELOPMENT_URL;

        // return next
        currentIndex++;
        if (currentIndex >= PRODUCTION_URLS.Count) currentIndex = 0;
        return PRODUCTION_URLS[currentIndex];
    }

    #endregion

    #region REST CALLS

    // --- Register/Update ---------------------------------------------------------------------------------

    public static void CreateAnonymousUser(
        Hashtable data = null,
        Action<string> OnCompleted = null,
        Action<ErrorCode> OnError = null
    ) {
        // Sent without the authorization header, since a new user has no token yet.
        Debug.Log("Registering new anonymous user...");
        HTTP.Post(URL + EP_CREATE_ANONYMOUS_USER, data, OnCompleted, OnError);
    }

    /// <summary>
    /// Builds a socialhub grant from the service's user id, falling back to the id stored locally
    /// on the account. It posts to the OAuth endpoint only when the service reports the account as
    /// linked.
    /// </summary>
    public static void LoginWithService(
        ISocialService service,
        User account,
        Action<string> OnCompleted = null,
        Action<ErrorCode> OnError = null
    ) {
        // verify a user has been passed
        if (account == null || service == null)
        {
            if (OnError != null) OnError(ErrorCode.NO_USER_SPECIFIED_AT_LOGIN);
            return;
        }

        // user login hashtable
        Hashtable data = null;

        // fetch user data from service
        string serviceUserId = (!string.IsNullOrEmpty(service.UserId)) 
                            ? service.UserId 
                            : account.LocalServiceUserID(service);

        // Facebook logins also carry the account's stored Facebook token.
        if (service.IsUserLinked(account)) {
            // login from service
            data = new Hashtable
            {
                { "grant_type", GRANT_TYPE_SOCIALHUB },
                { "service", service.ServiceName },
                { "service_userid", serviceUserId },
                { "client_id", account.clientId },
                { "client_secret", account.clientSecret }
                ,{ "last_client_version", VersionManager.GetLocalManifest().version }
            };

            // if facebook, add token
            if (service.IsFacebook()) { data["token"] = account.fbAccessToken; }
        }

        // no method of login
        if (data == null)
        {
            // When the account is not linked, the method stops here without sending anything and
            // without running either callback.
            Debug.Log("LoginWithService: Wrong Login Credentials");
            return;
        }

        // send user
        HTTP.Post(URL + EP_OAUTH, data, OnCompleted, OnError);
    }

    /// <summary>
    /// Password-grant login that identifies the account by username and id together with its client
    /// credentials. The response is meant for Authorize.
    /// </summary>
    public static void LoginWithUser(
        User account,
        Action<string> OnCompleted,
        Action<ErrorCode> OnError = null
    ) {
        // verify a user has been passed
        if (account == null)
        {
            if (OnError != null) OnError(ErrorCode.NO_USER_SPECIFIED_AT_LOGIN);
            return;
        }

        // login user 
        Debug.Log("Performing anonymous user login...");
        // The local client version travels with the login so the server learns which build the
        // user last ran.
        Hashtable data = new Hashtable
        {
            { "grant_type", GRANT_TYPE_PASSWORD },
            { "username", account.username },
            { "userId", account.id },
            { RestAPI.GRANT_TYPE_PASSWORD, account.password },
            { "client_id", account.clientId },
            { "client_secret", account.clientSecret }
            ,{ "last_client_version", VersionManager.GetLocalManifest().version }
        };
        HTTP.Post(URL + EP_OAUTH, data, OnCompleted, OnError);
    }


    /// <summary>
    /// Links Facebook to an existing account through an authorized PUT, so Authorize must have run.
    /// The path takes the id of User.Current.
    /// </summary>
    public static void FacebookConnect(
        User account,
        string fbId,
        string fbToken,
        Action<string> OnCompleted,
        Action<ErrorCode> OnError = null
    ) {
        // verify a user has been passed
        if (account == null) 
        {
            if (OnError != null) OnError(ErrorCode.NO_USER_SPECIFIED_AT_LOGIN);
            return;
        }

        Hashtable data = new Hashtable
        {
            { "grant_type", GRANT_TYPE_BEARER },
            { "token", fbToken },
            { "fbId", fbId },
            { "client_id", account.clientId },
            { "client_secret", account.clientSecret }
        };
        HTTP.Put(URL + EP_UPDATE_USER + "/" + User.Current.id + EP_LINK_FACEBOOK, data, AuthorizationHeader, OnCompleted, OnError);
    }

    /// <summary>
    /// Asks the server to issue client credentials for the account via the current social hub
    /// service. It fails early when either the account or SocialHub.Current is missing.
    /// </summary>
    public static void RegisterClientFromSocialHub(
        User account,
        Action<string> OnCompleted,
        Action<ErrorCode>OnError = null
    ) {
        if (account == null || SocialHub.Current == null)
        {
            if (OnError != null) OnError(ErrorCode.NO_USER_SPECIFIED_AT_LOGIN); return;
        }
        Debug.Log("Registering client from " + SocialHub.Current.ServiceName + " Login...");
        Hashtable data = new Hashtable
        {
            { "service", SocialHub.Current.ServiceName },
            { "service_userid", SocialHub.Current.UserId },
            { "username", account.username }
        };
        // Device details from DeviceInfo are merged into the request body.
        data.Merge(DeviceInfo.ToHashtable());
        HTTP.Post(URL + EP_SOCIAL_CLIENT_AUTHORIZE + "/" + SocialHub.Current.ServiceName, data, OnCompleted, OnError);
    }

    // Go through authorization
    public static void Authorize(string authorizeResponse)
    {
        // Expects JSON with an access_token field. If the field is missing, the dictionary lookup
        // throws KeyNotFoundException and the old header is kept. Each successful call replaces
        // the header with a new dictionary.
        Dictionary<string, object> response = JsonMapper.ToObject<Dictionary<string, object>>(authorizeResponse);
        AccessToken = response["access_token"].ToString();
        AuthorizationHeader = new Dictionary<string, string> 
        {
	        { "Authorization", "Bearer " + AccessToken }
	    };
    }


    // --- User --------------------------------------------------------------------------------------------

    public static void GetUserAccountData(
        string account_username,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // A null or empty name reports USER_NOT_FOUND without sending a request.
        if (String.IsNullOrEmpty(account_username))
        {
            if (OnError != null) OnError(ErrorCode.USER_NOT_FOUND);
            return;
        }
        HTTP.Get(URL + EP_GET_USER_ACCOUNT + (account_username.Length == 0 ? string.Empty : "/" + account_username), AuthorizationHeader, OnComplete, OnError);
    }
    /// <summary>
    /// Sends no username, so the server presumably resolves the account from the bearer token.
    /// </summary>
    public static void GetCurrentAccountData(
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        HTTP.Get(URL + EP_GET_USER_ACCOUNT, AuthorizationHeader, OnComplete, OnError);
    }

    /// <summary>
    /// Generic authorized PUT of arbitrary fields. UpdateUserAccountData builds on it.
    /// </summary>
    public static void UserUpdate(
        Hashtable fields,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        HTTP.Put(URL + EP_UPDATE_USER, fields, AuthorizationHeader, OnComplete, OnError);
    }

    public static void SearchUsers(
        string query,
        string searchData,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        Hashtable data = new Hashtable
        {
            { "query", query },
            { "searchData", searchData }
        };
        HTTP.Post(URL + EP_SEARCH_USERS, data, AuthorizationHeader, OnComplete, OnError);
    }


    /// <summary>
    /// Requests the top entries whose league points fall in the band of one league. The band runs
    /// from the additive points of the previous league to those of this one, e.g. league 3 spans
    /// the additive points of league 2 up to those of league 3.
    /// </summary>
    public static void GetLeagueTop10(
        int league_id,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // Ids above the maximum are clamped. League 0 starts at zero points, and the top league is
        // capped at MAX_LEAGUE_POINTS instead of its additive value.
        if (league_id > Globals.MAX_LEAGUE_ID) { league_id = Globals.MAX_LEAGUE_ID; }
        int min = (league_id == 0) ? 0 : GameBalance.GetLPForLeagueIDAdditive(league_id - 1);
        int max = GameBalance.GetLPForLeagueIDAdditive(league_id);
        if (league_id == Globals.MAX_LEAGUE_ID) { max = Globals.MAX_LEAGUE_POINTS; }
        Hashtable data = new Hashtable
        {
            { "league_points_min", min },
            { "league_points_max", max }
        };
        HTTP.Post(URL + EP_LEADERBOARDS_TOP_10, data, AuthorizationHeader, OnComplete, OnError);
    }

    public static void GetLeagueFriends(
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        HTTP.Get(URL + EP_LEADERBOARDS_FRIENDS, AuthorizationHeader, OnComplete, OnError);
    }

    /// <summary>
    /// Uses the same band logic as GetLeagueTop10, based on the current user's league. The bounds
    /// are sent as strings together with the user id so the server can rank that user.
    /// </summary>
    public static void GetLeaguePlace(
        Action<string> OnComplete,
        Action<ErrorCode> OnError = null
    ) {
        int league_id = (int)User.Current.league_id;
        if (league_id > Globals.MAX_LEAGUE_ID) { league_id = Globals.MAX_LEAGUE_ID; }
        int min = (league_id == 0) ? 0 : GameBalance.GetLPForLeagueIDAdditive(league_id - 1);
        int max = GameBalance.GetLPForLeagueIDAdditive(league_id);
        if (league_id == Globals.MAX_LEAGUE_ID) { max = Globals.MAX_LEAGUE_POINTS; }
        Hashtable data = new Hashtable
        {
            { "league_points_min", min.ToString() },
            { "league_points_max", max.ToString() },
            { "id", User.Current.id }
        };

        HTTP.Post(URL + EP_LEADERBOARDS_PLACE, data, AuthorizationHeader, OnComplete, OnError);
    }

    /// <summary>
    /// Pushes the current user's progress fields. Keys in data are merged into these defaults
    /// before the PUT.
    /// </summary>
    public static void UpdateUserAccountData(
        Hashtable data = null,
        Action OnComplete = null
    ) {
        Hashtable defaults = new Hashtable
        {
		    { "league_points", User.Current.league_points },
		    { "league_id", User.Current.league_id },
		    { "xp", User.Current.xp },
            { "analytics", User.Current.analytics },

            { "level", User.Current.level }
        };
        
        if (data != null) defaults.Merge(data);

        // On success, local user data is synced before OnComplete runs. On failure, the error is
        // only logged and OnComplete is not called.
        UserUpdate(defaults, (string success) =>
        {
            Debug.Log("User data updated");
            User.SyncLocal();
            if (OnComplete != null) OnComplete();
        }, (ErrorCode error) =>
        {
            Debug.Log("Error updating user data");
        });
    }

    // --- Social Services ---------------------------------------------------------------------------------

    public static void LinkUserToService(
        ISocialService service,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // data to link/create
        Hashtable data = new Hashtable
        {
            { "service_userid", service.UserId }
        };

        // Authorized POST that links the service's user id to the logged-in account. The service
        // name forms the last path segment.
        HTTP.Post(URL + EP_SOCIAL_SERVICE_LINK + "/" + service.ServiceName, data, AuthorizationHeader, OnComplete, OnError);
    }

    public static void GetUserLinkedToService(
        ISocialService service,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // user data
        Hashtable data = new Hashtable
        {
            { "service_userid", service.UserId }
        };

        // Sent without the header, so it can check for an existing linked account before any
        // login.
        HTTP.Post(URL + EP_SOCIAL_SERVICE_EXISTS + "/" + service.ServiceName, data, OnComplete, OnError);
    }

    // --- Server  ---------------------------------------------------------------------------------

    public static void GetUserStatus(
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // get user status
        HTTP.Get(URL + EP_USER_STATUS, AuthorizationHeader, OnComplete, OnError);
    }

	/// <summary>
	/// Probes the server root without authorization. An empty body counts as online and is passed
	/// to OnComplete; any non-empty body reports SERVER_OFFLINE. Transport errors go straight to
	/// OnError.
	/// </summary>
	public static void CheckRestConnection(
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// get rest server status
		HTTP.Get(URL + "/", (string success) => {
			if (success.Length == 0) { if (OnComplete != null) OnComplete(success); return; }
			if (OnError != null) { OnError(ErrorCode.SERVER_OFFLINE); }
		}, OnError);
	}

    /// <summary>
    /// RestTime.Sync reads the "time" field of this response as seconds since the Unix epoch.
    /// </summary>
    public static void GetServerTime(
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
		// get server time
		HTTP.Get(URL + EP_SERVERTIME, AuthorizationHeader, OnComplete, OnError);
    }

	/// <summary>
	/// Sends the local version and platform name without authorization, so the deployment check can
	/// run before login.
	/// </summary>
	public static void CheckRemoteDeployment(
		PlatformManifest localManifest,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // local manifest data
        Hashtable data = new Hashtable
        {
            { "version", localManifest.version },
            { "platform", localManifest.platform.ToString() }
        };

        HTTP.Post(URL + EP_REMOTE_DEPLOYMENT, data, OnComplete, OnError);
	}

	// --- Friends ---------------------------------------------------------------------------------

	public static void RequestFriendship(
		string userId,
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// configure data
		Hashtable data = new Hashtable
		{
			{ "friendUserId", userId }
		};

		// request friendship
		HTTP.Post(URL + EP_FRIENDS, data, AuthorizationHeader, OnComplete, OnError);
	}

	/// <summary>
	/// The friends endpoint picks its action by verb: GET lists, POST requests, PUT approves and
	/// DELETE removes. Declining uses a separate path.
	/// </summary>
	public static void GetFriends(
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
		HTTP.Get(URL + EP_FRIENDS, AuthorizationHeader, OnComplete, OnError);
	}

	public static void DeclineFriend(
		string userId,
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// configure data
		Hashtable data = new Hashtable
		{
			{ "friendUserId", userId }
		};

		// decline friendship
		HTTP.Post(URL + EP_FRIENDS_DECLINE, data, AuthorizationHeader, OnComplete, OnError);
	}

	public static void DeleteFriend(
		string userId,
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// configure data
		Hashtable data = new Hashtable
		{
			{ "friendUserId", userId }
		};

		// delete friendship
		HTTP.Delete(URL + EP_FRIENDS, data, AuthorizationHeader, OnComplete, OnError);
	}

	public static void ApproveFriend(
		string userId,
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// configure data
		Hashtable data = new Hashtable
		{
			{ "friendUserId", userId }
		};

		// accept friendship
		HTTP.Put(URL + EP_FRIENDS, data, AuthorizationHeader, OnComplete, OnError);
	}

    /// <summary>
    /// The race password tells the invited friend which race to join. Declining sends the same pair
    /// to the decline path.
    /// </summary>
    public static void GameInviteFriend(
        string racePassword,
        string userId,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // configure data
        Hashtable data = new Hashtable
        {
            { "friendUserId", userId },
            { "racePassword", racePassword }
        };

        // invite friend to game
        HTTP.Post(URL + EP_GAMEINVITE, data, AuthorizationHeader, OnComplete, OnError);
    }

    public static void DeclineGameInvite(
        string racePassword,
        string userId,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
        // configure data
        Hashtable data = new Hashtable
        {
            { "friendUserId", userId },
            { "racePassword", racePassword }
        };

        // decline game invite
        HTTP.Post(URL + EP_GAMEINVITE_DECLINE, data, AuthorizationHeader, OnComplete, OnError);
    }

    // --- Economy ---------------------------------------------------------------------------------
    public static void UpdateEconomy(
        Hashtable data,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
		// Update Economy
		HTTP.Put(URL + EP_ECONOMY, data, AuthorizationHeader, OnComplete, OnError);
	}

    // --- Store ---------------------------------------------------------------------------------
    public static void VerifyReceipt(
        Hashtable data,
        Action<string> OnComplete = null,
        Action<ErrorCode> OnError = null
    ) {
		// Verify Receipt
        if (data != null)HTTP.Post(URL + EP_VERIFY_RECEIPT, data, AuthorizationHeader, OnComplete, OnError);
        else if (OnError != null) OnError(ErrorCode.SERVER_ERROR);
		
	}
	/// <summary>
	/// Validate Promo Code
	/// </summary>
	/// <param name="code">Code to Validate</param>
	/// <param name="OnComplete">On complete.</param>
	/// <param name="OnError">On error.</param>
	public static void ValidatePromoCode(
		string code,
		Action<string> OnComplete = null,
		Action<ErrorCode> OnError = null
	) {
		// The current user's name is sent along with the code, and the instant flag is always
		// true.
		Hashtable data = new Hashtable {
			{ "username", User.Current.username },
			{ "code", code },
			{ "instant", true }
		};
		HTTP.Post(URL + EP_PROMO_CODE, data, AuthorizationHeader, OnComplete, OnError);
	}

	// --- Direct Messages ---------------------------------------------------------------------------------
	public static void GetChatMessage(User user, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		// The query carries the id of the current user.
		HTTP.Get(URL + EP_MESSAGE, new Hashtable {
			{"id", User.Current.id}
		}, AuthorizationHeader, OnComplete, OnError);
	}
	/// <summary>
	/// Sends the list of message ids in a single PUT.
	/// </summary>
	public static void MarkChatMessageRead(List<string> messageIDs, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Put(URL + EP_MESSAGE, new Hashtable {
			{ "messages", messageIDs }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	/// <summary>
	/// Copies the sender, the sender's display name, the recipient and the text from the model.
	/// </summary>
	public static void SendChatMessage(ChatMessageModel model, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Post(URL + EP_MESSAGE, new Hashtable {
			{ "from", model.from },
			{ "fromName", model.fromName },
			{ "to", model.to },
			{ "message", model.message }
		}, AuthorizationHeader, OnComplete, OnError);
	}

	// --- Gear ---------------------------------------------------------------------------------
	public static void GearEquip(string hash, string characterID, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		// Sends a one-item gear list whose "equiped" field holds the character id. GearUnequip
		// sends the same shape with an empty string to clear it.
		HTTP.Put(URL + EP_GEAR_ITEM, new Hashtable {
			{ "gear", new List<Hashtable> { new Hashtable {
				{ "hash", hash }, { "equiped", characterID }
			} } }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	public static void GearUnequip(string hash, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Put(URL + EP_GEAR_ITEM, new Hashtable {
			{ "gear", new List<Hashtable> { new Hashtable {
				{ "hash", hash }, { "equiped", "" }
			} } }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	public static void GearSell(string hash, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		// Selling removes the item by hash through a DELETE on the gear endpoint.
		HTTP.Delete(URL + EP_GEAR_ITEM, new Hashtable {
			{ "gear", new List<Hashtable> { new Hashtable {
				{ "hash", hash }
			} } }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	/// <summary>
	/// Items are converted with GearItem.AsAPIData. Adding uses POST, while GearUpdate sends the
	/// same list shape with PUT.
	/// </summary>
	public static void GearAdd(List<GearItem> items, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Post(URL + EP_GEAR_ITEM, new Hashtable {
			{ "gear", items.ConvertAll(GearItem.AsAPIData) }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	public static void GearUpdate(List<GearItem> items, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Put(URL + EP_GEAR_ITEM, new Hashtable {
			{ "gear", items.ConvertAll(GearItem.AsAPIData) }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	/// <summary>
	/// Increments the gear slot count for the given character.
	/// </summary>
	public static void GearSlotInc(string characterID, Action<string> OnComplete = null, Action<ErrorCode> OnError = null)
	{
		HTTP.Put(URL + EP_GEAR_SLOT, new Hashtable {
			{ "character", characterID }
		}, AuthorizationHeader, OnComplete, OnError);
	}
	#endregion
}
