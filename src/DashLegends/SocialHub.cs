/*
 * Chooses, logs in and tracks the app's social services. Current is the service used for login;
 * Progress receives achievements and leaderboard scores, and is Current itself unless Current is
 * Facebook, in which case a platform service is created and logged in separately. Init runs the
 * login as a ControlFlow chain of Init, then Activate and Login, and reports the outcome through
 * one bool callback.
 */
using System;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DashLegends
{
	public class SocialHub
	{
		#region Accessors

		public static ISocialService Current = null;
		public static ISocialService Progress;

		#endregion

		#region Public

		public static void Init (ISocialService service, Action<bool> onSocialServiceLoggedIn)
		{
			// Drops earlier SocialHub subscriptions so a repeated Init does not register the
			// achievement listener twice.
			GameEvent.UnsubscribeAll ("SocialHub");
			
			//not instanciated then just stop
			if (service == null) {
				// A null service reports failure and leaves Current and Progress as they were.
				if (onSocialServiceLoggedIn != null) {
					onSocialServiceLoggedIn.Invoke (false);
				}
				return;
			}

			Current = service;

			InitProgressService ();

			ControlFlow.Create ()
				.Add <ISocialService> (step =>
					{
						Current.Init (step.SuccessNext);
					})

				.Add (step =>
					{
					Current.Activate ();
					Current.Login (step.SuccessNext, step.error);	
				})
				
				.OnError (error =>
					{
				
					// An ID under three characters marks the service inactive, so
					// IsEligibleForAuthentication will then reject it.
					if (Current.UserId.Length < 3) {	
						Debug.Log ("Service is without a valid ID!");
						Current.IsActive = false;
					}
					
					Current.IsLoggedIn = false;	

					if (onSocialServiceLoggedIn != null) {
						onSocialServiceLoggedIn.Invoke (false);
					}
				})
				
				.Start (results =>
					{
				
					// A separate Progress service raises its own logged-in event from its Login
					// callback, so the event is sent here only when Progress and Current are the
					// same.
					if (Progress == Current) {
						OnProgressServiceLoggedIn ();
					}
					
					if (onSocialServiceLoggedIn != null) {
						onSocialServiceLoggedIn.Invoke (true);
					}
				});
		}
		
		
		public static void InitProgressService ()
		{
			GameEvent.On<UserEvent> ("SocialHub", "ON_FINISHED_REMOTE_ACHIEVEMENT", delegate(UserEvent e) {
				if (Progress == null)
					return;
				
				Progress.ReportAchievement (e.achievementID);
			});
			
			
			if (Current.GetType () == typeof(FB_SocialService)) {
				if (Application.platform == RuntimePlatform.Android) {
					Progress = new GG_SocialService ();
				} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
					Progress = new GameCenter_SocialService ();
				} else if (Developer.UseFakeGooglePlay ()) {
					Progress = new FakeGG_SocialService ();
				}
				
				if (Progress != null) {
					Progress.Activate ();
					// No error callback is passed, so a failed progress login is silent and
					// reporting stays off through the IsLoggedIn checks.
					Progress.Login (OnProgressServiceLoggedIn, null);
				}
			} else {
				Progress = Current;
			}
		}

		public static void OnProgressServiceLoggedIn ()
		{
			// The event is sent only once Progress is both active and logged in.
			if (Progress == null || !Progress.IsActive || !Progress.IsLoggedIn)
				return;
			
			UserEvent.Emit ("ON_PROGRESS_SERVICE_LOGGED_IN", null, string.Empty);
		}
		
		#endregion

		#region Services

		public static bool IsEligibleForAuthentication (ISocialService service)
		{
			if (service == null || !service.IsActive) {
				Debug.Log ("Not eligibile to login with service: " + service);
				return false;
			}

			return true;
		}
		#endregion

		#region Login

		/// <summary>
		/// Creates an instance of an service by checking if an account is linked to it.
		/// This could take priority. Otherwise falls back to check which device platform we are on.
		/// </summary>
		/// <returns>The active service.</returns>
		/// <param name="account">Account.</param>
		public static ISocialService CreateActiveService (ISocialUser account)
		{
			// A Facebook link on the account outranks the fake flag and the device platform;
			// platforms other than Android and iPhone without the fake flag get null.
			if (account != null && account.IsLinkedToService (typeof(FB_SocialService))) {
				return new FB_SocialService ();
			}

			if (Developer.UseFakeGooglePlay ()) {
				return new FakeGG_SocialService ();
			}
			
			if (Application.platform == RuntimePlatform.Android) {
				return new GG_SocialService ();
			} else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return new GameCenter_SocialService ();
			}
			

			return null;
		}

		public static void LoginService (ISocialService service, ISocialUser account, Action<bool> OnSocialServiceLoggedIn)
		{
			// A null account fails at once without running Init or changing Current.
			if (account == null) {
				OnSocialServiceLoggedIn.Invoke (false);
				return;
			}

			if (service != null)
				account.LinkToService (service);

			SocialHub.Init (service, (success) => {
				// Mirrors the result onto Current, which Init has set to this service when one is given.
				if (service != null) {
					service.IsLoggedIn = success;
				}
				OnSocialServiceLoggedIn.Invoke (success);
			});
		}

		#endregion

		#region Progress and Achievements

		public static void ReportAchievement (string achivementID)
		{
			// Reports are silently dropped until the progress service is active and logged in.
			if (Progress == null || !Progress.IsActive || !Progress.IsLoggedIn)
				return;
			Progress.ReportAchievement (achivementID);
		}
		
		public static void ReportLeaderboardProgress (String leaderboardID, int value)
		{
			if (Progress == null || !Progress.IsActive || !Progress.IsLoggedIn)
				return;
			Progress.ReportLeaderboardProgress (leaderboardID, value);
		}

		public static string GetXPLeaderboardID ()
		{
			if (Application.platform == RuntimePlatform.Android) {
				return "YOUR_GOOGLE_PLAY_LEADERBOARD_ID";
			}
			
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				return "xp_leaderboard";
			}
			
			return "xp_leaderboard";
		}
		#endregion
	}
}
