/*
 * Sends analytics calls to the GameAnalytics SDK, mostly as design events whose names are paths
 * joined by colons under "Game" or "Race". The constructor creates a scene object named
 * "GameAnalytics" that carries the SDK components, unless an object with that name already exists.
 * Level and league changes send two events, a design event and a completed progression event.
 * Purchases go out as business events, and currency flows go out as resource events.
 */
using UnityEngine;
using EltaDex.Misc;
using EltaDex.Utils;
using EltaDex.Statistics;
using GameAnalyticsSDK.Events;



namespace DashLegends
{
	public class GA_AnalyticsService : IAnalyticsService {


		public GA_AnalyticsService() {

			// The lookup is by object name, so creating a second service reuses the first object
			// instead of adding SDK components twice.
			if(GameObject.Find("GameAnalytics")!=null) {
				return;
			}

			//Add Game Analytics 
			GameObject GameAnalytics = new GameObject("GameAnalytics");
			GameAnalytics.AddComponent<GameAnalyticsSDK.Events.GA_SpecialEvents> ();
			GameAnalytics.AddComponent<GameAnalyticsSDK.GameAnalytics> ();
		}
		public void StartSession() {
		}

		public void Registered() {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Action:Registered");
		}

		public void SetUserID(string id){
		}

		public void LevelUp(int level) {
			// For level 5 this sends "Game:Action:LevelUp:Level5" with value 5, then a Complete
			// progression for "levels" / "level5".
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Action:LevelUp:Level" + level, level);
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "levels", "level" + level.ToString());
		}

		public void LeagueUp(int league) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Action:LeageUp:League" + league, league);
			GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "leagues", "league" + league.ToString() );
		}

		public void View(string viewName) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:View:"+viewName);
		}

		public void Action(string action) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Action:" + action);
		}

		public void Action(string category, string action) {
			// For example, ("Shop", "Buy") becomes "Game:Shop:Buy".
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:"+category+":" + action);
		}

		public void Stats(string key, int value) {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Stats:"+key,value);
		}

		public void Stats(string key, float value){
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Game:Stats:"+key,value);
		}

		public void RaceEvent(string key, string action) {
			// The action comes before the key in the path, so ("Boost", "Used") becomes
			// "Race:Used:Boost" with a count of 1.
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Race:" + action + ":" +key, 1);
		}

		public void InAppPurchase(string currencyCode, float price, string itemId, string itemType, string cartType) {
			// The price is multiplied by 100 and floored to an int, so 1.5 becomes 150. The SDK is
			// given itemType before itemId, which is the reverse of this method's parameter order.
			GameAnalyticsSDK.GameAnalytics.NewBusinessEvent (currencyCode, Mathf.FloorToInt(price*100), itemType, itemId, cartType);
		}

		public void InAppPurchaseReceipt(string currencyCode, float price, string itemId, string itemType, string cartType,string receipt, string signature){
			GameAnalyticsSDK.GameAnalytics.NewBusinessEventGooglePlay (currencyCode, Mathf.FloorToInt(price*100), itemType, itemId, cartType,receipt,signature);
		}

		public void Resource(string flowType, string itemType, string itemID, int amount, string resourceCurrency) {
			// Only the exact string "sink" maps to Sink, so any other value, including "Sink" or
			// null, is recorded as Source.
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(flowType=="sink"?GameAnalyticsSDK.GAResourceFlowType.Sink:GameAnalyticsSDK.GAResourceFlowType.Source,resourceCurrency,amount,itemType,itemID);
		}
	}
}
