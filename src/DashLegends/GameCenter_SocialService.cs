/*
 * Game Center implementation of ISocialService whose Login races Unity Social authentication
 * against a 10-second timer. Whichever answers first decides the outcome: a real result sets
 * passedAuthentication so the timer does nothing, while the timer's Fallback reports an error and
 * sets skipAuthenticationResponse so a late result is ignored. Leaderboard and achievement calls
 * need an active, authenticated user.
 */
using System;
using System.Collections;
using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DashLegends
{
	public class GameCenter_SocialService : ISocialService
	{

		#region Accessors

		public Action onLoginSuccess;
		public Action<ErrorCode> onLoginError;

		#endregion

		#region Public

		public override void Init (Action OnComplete)
		{
			if (OnComplete != null) {
				OnComplete.Invoke ();
			}
		}

		public override void Activate ()
		{
			IsActive = true;
		}

		private bool skipAuthenticationResponse = false;
		private bool passedAuthentication = false;
		/// <summary>
		/// Counts Login calls so each fallback timer can tell whether it still belongs to the
		/// latest attempt.
		/// </summary>
		private int loginAttempt = 0;

		public override void Login (Action OnSuccess, Action<ErrorCode> OnError)
		{
			if (!IsActive) {
				if (OnError != null) {
					OnError.Invoke (ErrorCode.GAMECENTER_SERVICE_LOGIN_NOT_ACTIVE);
				}

				return;
			}
			
			// Both flags are reset per attempt so an earlier timeout or result does not carry into
			// this one.
			passedAuthentication = false;
			skipAuthenticationResponse = false;
			
			onLoginSuccess = OnSuccess;
			onLoginError = OnError;
			
			if (Social.localUser.authenticated) {
				OnUserAuthenicated (true);
				return;
			}
			
			// Example: a Login at 0s sets attempt 1 and a second at 5s sets 2; the first timer
			// fires at 10s, sees 1 against 2, and skips Fallback.
			int attempt = ++loginAttempt;
			Timer.Wait (10f).Tag ("GameCenterFallback").OnComplete (() => {
				if (attempt == loginAttempt)
					Fallback ();
			}).Start ();
			
			Social.localUser.Authenticate (OnUserAuthenicated);
		}

		public void Fallback ()
		{
			if (passedAuthentication)
				return;
			
			// Fallback leaves the callbacks stored; the late result is blocked by this flag
			// instead.
			skipAuthenticationResponse = true;
			if (onLoginError != null) {
				onLoginError.Invoke (ErrorCode.GAMECENTER_SERVICE_AUTHENTICATION_ERROR);
			}
		}

		public void OnUserAuthenicated (bool result)
		{
			if (skipAuthenticationResponse)
				return;
			
			if (result) {
				IsLoggedIn = true;
				if (onLoginSuccess != null) {
					onLoginSuccess.Invoke ();
				}
			} else {
				IsLoggedIn = false;
				if (onLoginError != null) {
					onLoginError.Invoke (ErrorCode.GAMECENTER_SERVICE_AUTHENTICATION_ERROR);
				}
			}
			
			onLoginError = null;
			onLoginSuccess = null;
			
			passedAuthentication = true;
		}

		public override void Logout ()
		{
		
		}

		public override void AddServiceInfo (ref Hashtable data)
		{
			// Uses the gameCenterId key, unlike the Google Play services.
			data ["gameCenterId"] = UserId;
		}

		#endregion

		#region Accessors

		public override string ServiceName {
			get {
				return "gamecenter";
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
			
			Social.ReportProgress (achievementId, 100.0, null);
		}
		#endregion 
	}

}
