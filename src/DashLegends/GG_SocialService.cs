/*
 * Google Play Games implementation of ISocialService. Activate configures and activates the Play
 * Games platform before Login may proceed; Login stores the callbacks and starts Unity Social
 * authentication, and OnUserAuthenticated resolves them and clears them. Leaderboard and
 * achievement calls go through Unity's Social API and are dropped while the service is inactive or
 * the user unauthenticated.
 */
using System;
using System.Collections;
using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DashLegends
{
	public class GG_SocialService : ISocialService
	{
		/// <summary>
		/// Pending login callbacks, held only between Login and the next authentication result.
		/// </summary>
		public Action onLoginSuccess;
		public Action<ErrorCode> onLoginError;

		#region Accessors

		public override string ServiceName {
			get {
				return "googleplay";
			}
		}

		public override string UserId {

			get {
				return Social.localUser.id;
			}
		}

		public override string Token {
			get {
				return string.Empty;
			}
		}

		#endregion

		#region Public

		public override void Init (Action OnComplete = null)
		{
			if (OnComplete != null) {
				OnComplete.Invoke ();
			}
		}

		public override void Activate ()
		{
			// Builds a default configuration with no options set.
			var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
				.Build();

			GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate();
			IsActive = true;
		}

		public override void Login (Action OnSuccess, Action<ErrorCode> OnError)
		{
			if (!IsActive) {
				if (OnError != null) {
					OnError.Invoke (ErrorCode.GOOGLE_SERVICE_LOGIN_NOT_ACTIVE);
				}

				return;
			}

			onLoginSuccess = OnSuccess;
			onLoginError = OnError;
			
			// When already authenticated the callbacks fire here and are cleared, so the
			// Authenticate result that follows only updates IsLoggedIn.
			if(Social.localUser.authenticated)
				OnUserAuthenticated(true);
			
			Social.localUser.Authenticate (OnUserAuthenticated);
		}

		public void OnUserAuthenticated (bool result)
		{
			if (result) {
				IsLoggedIn = true;
				if (onLoginSuccess != null) {
					onLoginSuccess.Invoke ();
				}
			} else {
				IsLoggedIn = false;
				if (onLoginError != null) {
					onLoginError.Invoke (ErrorCode.GOOGLE_SERVICE_AUTHENTICATION_ERROR);
				}
			}
			
			// Clearing makes each Login's callbacks fire at most once.
			onLoginError = null;
			onLoginSuccess = null;
		}

		public override void Logout ()
		{
			// Sign out of Google Play Games
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
		}


		public override void AddServiceInfo (ref Hashtable data)
		{
			data ["googlePlayId"] = UserId;
		}
		#endregion

		#region Progress and Achievements

		public override void ReportLeaderboardProgress (String leaderboardID, int value)
		{
			if (!IsActive || !Social.localUser.authenticated)
				return;
			
			Social.ReportScore (value, leaderboardID, null);
		}

		public override void OpenLeaderboards ()
		{
			if (!IsActive || !Social.localUser.authenticated)
				return;
			
			Social.ShowLeaderboardUI ();
		}

		public override void OpenAchievements ()
		{
			if (!IsActive || !Social.localUser.authenticated)
				return;
			
			Social.ShowAchievementsUI ();
		}

		public override void ReportAchievement (string achievementId)
		{
			if (!IsActive || !Social.localUser.authenticated)
				return;
			
			// 100.0 marks the achievement as fully complete on Unity's percentage scale.
			Social.ReportProgress (achievementId, 100.0, null);
		}
		#endregion 
	}

}
