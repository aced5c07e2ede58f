/*
 * Abstract base for social login services: subclasses supply the name, user ID, token, login flow
 * and progress reporting, while IsActive and IsLoggedIn are plain public fields that subclasses
 * and SocialHub set directly. The extension methods classify a service by its runtime type.
 */
using System;
using System.Collections;
using EltaDex.Misc;
using EltaDex.Utils;

namespace DashLegends
{
	public abstract class ISocialService
	{
		#region Accessors

		public bool IsLoggedIn;
		public bool IsActive;

		public abstract string ServiceName {
			get;
		}

		public abstract string UserId {
			get;
		}

		public abstract string Token {
			get;
		}

		#endregion

		public abstract void Init (Action OnComplete = null);

		public abstract void Activate ();

		public abstract void Login (Action OnSuccess, Action<ErrorCode> OnError);

		public abstract void Logout ();

		public abstract void AddServiceInfo (ref Hashtable data);

		#region Progress and Achievements

		public abstract void ReportAchievement (string achievementId);

		public abstract void ReportLeaderboardProgress (string leaderboardID, int value);

		public abstract void OpenLeaderboards ();

		public abstract void OpenAchievements ();

		#endregion

		public void LinkUser (ISocialUser account)
		{		
			account.LinkToService (this);			
		}

		public bool IsUserLinked (ISocialUser account)
		{
			// Linking is checked by the service's runtime type, so any instance of the same class
			// counts.
			return account.IsLinkedToService (GetType ());
		}

		
		public override string ToString ()
		{
			return GetType ().ToString ();
		}
	}


	public static class ISocialServiceExtensions
	{
		public static bool IsFacebook (this ISocialService service)
		{
			if (service == null)
				return false;
			
			return service.GetType () == typeof(FB_SocialService);
		}

		public static bool IsGooglePlay (this ISocialService service)
		{
			if (service == null)
				return false;
			
			// With the fake Google Play flag on, every non-null service counts as Google Play,
			// whatever its type.
			if (Developer.UseFakeGooglePlay ())
				return true;

			return service.GetType () == typeof(GG_SocialService);
		}

		public static bool IsGameCenter (this ISocialService service)
		{
			return false;
		}
	}
}
