using System;
using System.Collections;
using System.Collections.Generic;
using EltaDex.Misc;
using Facebook.Unity;
using LitJson;
using UnityEngine;

namespace DashLegends
{
	/// <summary>
	/// Facebook sign-in. Facebook keeps no achievements or leaderboards, so progress goes to the
	/// platform's own service (SocialHub) and those calls do nothing here. Linking Facebook to the
	/// current account raises SOCIAL_USER_LINKED with SUCCESS or the error.
	/// </summary>
	public class FB_SocialService : ISocialService
	{
		static readonly string[] READ_PERMISSIONS = { "public_profile", "user_friends" };

		/// <summary>
		/// Facebook ids of the player's friends who play the game, filled by
		/// GraphListFriendsInstalledApp.
		/// </summary>
		public static List<string> FacebookFriends = new List<string>();

		string userId = string.Empty;
		string token = string.Empty;

		#region Accessors

		public override string ServiceName {
			get {
				return "facebook";
			}
		}

		public override string UserId {
			get {
				return userId;
			}
		}

		public override string Token {
			get {
				return token;
			}
		}

		#endregion

		#region Public

		public override void Init (Action OnComplete = null)
		{
			if (FB.IsInitialized) {
				if (OnComplete != null) {
					OnComplete.Invoke ();
				}
				return;
			}

			FB.Init (OnComplete);
		}

		public override void Activate ()
		{
			IsActive = true;
		}

		public override void Login (Action OnSuccess, Action<ErrorCode> OnError)
		{
			if (!IsActive) {
				if (OnError != null) {
					OnError.Invoke (ErrorCode.FACEBOOK_LOGIN_FAILED);
				}
				return;
			}

			FB.LogInWithReadPermissions (READ_PERMISSIONS, (ILoginResult result) => {
				if (!string.IsNullOrEmpty (result.Error) || result.Cancelled || result.AccessToken == null) {
					IsLoggedIn = false;
					Debug.Log ("Facebook login failed: " + result.Error);
					if (OnError != null) {
						OnError.Invoke (ErrorCode.FACEBOOK_LOGIN_FAILED);
					}
					return;
				}

				IsLoggedIn = true;
				userId = result.AccessToken.UserId;
				token = result.AccessToken.TokenString;
				if (OnSuccess != null) {
					OnSuccess.Invoke ();
				}
			});
		}

		public override void Logout ()
		{
			FB.LogOut ();
			IsLoggedIn = false;
		}

		public override void AddServiceInfo (ref Hashtable data)
		{
			data ["fbId"] = UserId;
		}

		/// <summary>
		/// Signs in to Facebook and links it to the current account on the server, then to the
		/// local user. SOCIAL_USER_LINKED tells the outcome either way.
		/// </summary>
		public void LinkRemoteUser ()
		{
			Init (() => {
				Activate ();
				Login (() => {
					RestAPI.FacebookConnect (User.Current, UserId, Token, (payload) => {
						LinkUser (User.Current);
						User.SyncLocal ();
						ClientEvent.Emit ("SOCIAL_USER_LINKED", this, null, null, ErrorCode.SUCCESS);
					}, (error) => {
						ClientEvent.Emit ("SOCIAL_USER_LINKED", this, null, null, error);
					});
				}, (error) => {
					ClientEvent.Emit ("SOCIAL_USER_LINKED", this, null, null, error);
				});
			});
		}

		/// <summary>
		/// Asks the Graph API for the player's friends who use the game; Facebook lists only
		/// those. Nothing is called back when the request fails.
		/// </summary>
		public static void GraphListFriendsInstalledApp (Action OnComplete)
		{
			FB.API ("/me/friends", HttpMethod.GET, (IGraphResult result) => {
				if (!string.IsNullOrEmpty (result.Error)) {
					Debug.Log ("Facebook friends request failed: " + result.Error);
					return;
				}

				FacebookFriends.Clear ();
				JsonData friends = JsonMapper.ToObject (result.RawResult) ["data"];
				for (int i = 0; i < friends.Count; i++) {
					FacebookFriends.Add (friends [i] ["id"].ToString ());
				}

				if (OnComplete != null) {
					OnComplete.Invoke ();
				}
			});
		}
		#endregion

		#region Progress and Achievements

		public override void ReportAchievement (string achievementId)
		{
		}

		public override void ReportLeaderboardProgress (string leaderboardID, int value)
		{
		}

		public override void OpenLeaderboards ()
		{
		}

		public override void OpenAchievements ()
		{
		}
		#endregion
	}
}
