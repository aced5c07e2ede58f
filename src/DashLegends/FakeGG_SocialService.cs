/*
 * Imitates the Google Play service without any platform calls: it reports the googleplay name and
 * an ID from Developer, completes Init at once, and only logs leaderboard and achievement calls.
 */
using System;
using System.Collections;
using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DashLegends
{
	public class FakeGG_SocialService : ISocialService
	{

		#region Accessors

		public override string ServiceName {
			get {
				return "googleplay";
			}
		}

		public override string UserId {

			get {
				return Developer.FakeGoolgePlayID();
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
			IsActive = true;
		}

		public override void Login (Action OnSuccess, Action<ErrorCode> OnError)
		{
			// Login fails with the not-active code until Activate has run; once active it succeeds
			// and sets IsLoggedIn.
			if (!IsActive) {
				if (OnError != null) {
					OnError.Invoke (ErrorCode.FAKE_GOOGLE_SERVICE_LOGIN_NOT_ACTIVE);
				}

				return;
			}

			IsLoggedIn = true;
			if (OnSuccess != null) {
				OnSuccess.Invoke ();
			}
		}

		public override void Logout ()
		{
		}

		public override void AddServiceInfo (ref Hashtable data)
		{
			// Writes the ID under the same googlePlayId key the real Google Play service uses.
			data ["googlePlayId"] = UserId;
		}

		#endregion

		#region Progress and Achievements

		public override void ReportLeaderboardProgress (String leaderboardID, int value)
		{
			Debug.Log ("Fake Leaderboard: " + leaderboardID + "" + " -> " + value);
		}

		public override void OpenLeaderboards ()
		{
			Debug.Log ("Showing Leaderboards UI!");
		}

		public override void OpenAchievements ()
		{
			Debug.Log ("Showing Achievements UI!");
		}

		public override void ReportAchievement (string achievementId)
		{
			Debug.Log ("Reporting Achievement ID: " + achievementId);
		}
		#endregion 
	}

}
