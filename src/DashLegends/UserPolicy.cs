using UnityEngine;
using EltaDex.Utils;

namespace DashLegends
{
	/// <summary>
	/// What the game offers the player and when: the lobby tutorial, the username change offer,
	/// the leagues, the rate-us popup and the progress notices after a race. Choices that must
	/// outlive a run are kept in PlayerPrefs.
	/// </summary>
	public static class UserPolicy
	{
		public const string RATEUS_SHOW_COUNT_KEY = "rateus_show_count";
		const string RATEUS_RATED_KEY = "rateus_rated";
		const string LOBBY_TUTORIAL_KEY = "lobby_tutorial_passed";
		const string OFFER_USERNAME_KEY = "offer_username_change";

		/// <summary>
		/// Set by a league or level reached in a race; the screen that shows the notice clears it.
		/// </summary>
		public static bool HasReachedNewLeague = false;
		public static bool HasLeveledUp = false;

		static bool forceRateUs = false;

		public static bool HasPassedLobbyTutorial
		{
			get { return PlayerPrefs.GetInt(LOBBY_TUTORIAL_KEY, 0) == 1; }
			set { PlayerPrefs.SetInt(LOBBY_TUTORIAL_KEY, value ? 1 : 0); }
		}

		public static bool OfferUsernameChange
		{
			get { return PlayerPrefs.GetInt(OFFER_USERNAME_KEY, 0) == 1; }
			set { PlayerPrefs.SetInt(OFFER_USERNAME_KEY, value ? 1 : 0); }
		}

		/// <summary>
		/// Runs on every login and offline start; earlier subscriptions are dropped first so they
		/// are not doubled.
		/// </summary>
		public static void Init()
		{
			GameEvent.UnsubscribeAll("UserPolicy");

			GameEvent.On<UserEvent>("UserPolicy", UserEvent.ON_NEW_LEAGUE, (e) =>
			{
				HasReachedNewLeague = true;
			});
			GameEvent.On<UserEvent>("UserPolicy", UserEvent.ON_NEW_LEVEL, (e) =>
			{
				HasLeveledUp = true;
			});
		}

		/// <summary>
		/// Device notifications while the game is in the background. The engine here has no
		/// notification service, so nothing is scheduled.
		/// </summary>
		public static void ScheduleLocalNotifications()
		{
		}

		public static void UnscheduleLocalNotifications()
		{
		}

		/// <summary>
		/// A player who has not finished a race yet.
		/// </summary>
		public static bool IsFirstTimeUser()
		{
			return User.Current.analytics.games_played == 0;
		}

		public static bool HasUnlockedLeagues()
		{
			return User.Current.analytics.games_played >= Globals.RACES_TO_UNLOCK_LEAGUES;
		}

		/// <summary>
		/// The popup comes after RATEUS_AT_RACE_NUM races, at most RATEUS_MAX_POPUPS times, or once
		/// after each ForceRateUs; never once the player has rated.
		/// </summary>
		public static bool ShouldShowRateUs()
		{
			if (HasRated())
				return false;

			if (forceRateUs)
			{
				forceRateUs = false;
				return true;
			}

			return PlayerPrefs.GetInt(RATEUS_SHOW_COUNT_KEY, 0) < Globals.RATEUS_MAX_POPUPS
				&& User.Current.analytics.games_played >= Globals.RATEUS_AT_RACE_NUM;
		}

		/// <summary>
		/// Asks for the popup at the next chance, e.g. after winning a race that brought a new
		/// league or level.
		/// </summary>
		public static void ForceRateUs()
		{
			forceRateUs = true;
		}

		public static void SetRated()
		{
			PlayerPrefs.SetInt(RATEUS_RATED_KEY, 1);
		}

		public static bool HasRated()
		{
			return PlayerPrefs.GetInt(RATEUS_RATED_KEY, 0) == 1;
		}
	}
}
