/*
 * Holds the string constants used as event names in analytics calls. For example, AnalyticsService
 * passes RaceStarted, RaceFinished, RaceQuit and RaceConnectError to SendActionEvent when the
 * matching race or network event fires. The comments group the names by area: race and general
 * actions, friends, stats and shop. Because each value is the name a service records, changing a
 * value changes how that event is reported, while renaming only the constant does not.
 */
using UnityEngine;
using EltaDex.Statistics;

namespace DashLegends
{
	public class AnalyticsGlobals{

		//DASH_LEGEND ANALYTICS EVENTS
		public const string RaceStarted = "RaceStarted";
		public const string RaceFinished = "RaceFinished";
		public const string RaceQuit = "RaceQuit";
		public const string RaceConnectError = "RaceConnectError";
		public const string RaceShare = "RaceShare";
		public const string OfflinePractice = "OfflinePractice";
		/// <summary>
		/// The Stats_ prefix is only in the identifier, and the value sent is "LevelLoadTime".
		/// </summary>
		public const string Stats_LevelLoadTime = "LevelLoadTime";
		public const string RewardHome = "RewardHome";
		public const string RewardRace = "RewardRace";
		public const string RewardCards = "RewardCards";
		public const string RewardNoCards = "RewardNoCards";
		public const string SkipDailyQuest = "SkipDailyQuest";

		public const string RatedSettings = "RatedSettings";
		public const string RatedPopup = "RatedPopup";
		public const string RatePopupShow = "RatePopupShow";
		public const string TutorialPlay = "TutorialPlay";
		public const string Website = "Website";
		public const string DisableNotifactions = "DisableNotifactions";
		public const string LinkFB = "LinkFB";
		public const string ChangeUsername = "ChangeUsername";
		public const string Feedback = "Feedback";

		//Friend Analytics Event
		public const string FacebookFriendSearch = "FacebookFriendSearch";
		public const string FacebookFriendInvite = "FacebookFriendInvite";
		public const string FriendSearch = "FriendSearch";
		public const string FriendStartRace = "FriendStartRace";
		public const string LeagueFriends = "LeagueFriends";
		public const string AddFakeFriend = "AddFakeFriend";
		public const string AddFriend = "AddFriend";
		public const string AddFriendFromRace = "AddFriendFromRace";
		public const string CreateFriendGame = "CreateFriendGame";
		public const string InviteFriend = "InviteFriend";

		//Stats Analytics Events
		public const string Stats_FriendsInRace = "FriendsInRace";
		/// <summary>
		/// As with Stats_FriendsInRace, the recorded name drops the Stats_ prefix.
		/// </summary>
		public const string Stats_CardsInRace = "CardsInRace";

		//Shop Analytics Event
		public const string ShopFromRace = "ShopFromRace";
		public const string ShopFromHome = "ShopFromHome";
		public const string ShopFromCoins = "ShopFromCoins";
		public const string ShopFromDiamonds = "ShopFromDiamonds";
		public const string ShopFromNoCards = "ShopFromNoCards";
		public const string BuyCardsFromLobby = "BuyCardsFromLobby";
	}
}
