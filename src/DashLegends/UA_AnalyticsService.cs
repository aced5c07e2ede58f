/*
 * Sends analytics calls to Unity Analytics, each as a CustomEvent made of an event name and a
 * dictionary of parameters. Views are recorded under the "Action" event name with a "view" key.
 * Stats are recorded under "Stats", keyed by the caller's key. LeagueUp sends two events, one with
 * the league as a text label and one with it as a number. SetUserID passes the id to
 * Analytics.SetUserId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using EltaDex.Statistics;


namespace DashLegends{
	public class UA_AnalyticsService : IAnalyticsService {

		public UA_AnalyticsService() {
		}

		public void StartSession() {
		}

		public void Registered() {
			UnityEngine.Analytics.Analytics.CustomEvent("Action", new Dictionary<string, object>{
				{ "action", "Registered" }
			});
		}

		public void SetUserID(string id){
			UnityEngine.Analytics.Analytics.SetUserId(id);
		}

		public void LevelUp(int level) {
			UnityEngine.Analytics.Analytics.CustomEvent("LevelId", new Dictionary<string, object>{
				{ "levelid", level }
			});
		}

		public void LeagueUp(int league) {
			// For league 3 this sends "League3" as text, and the next event sends 3 as a number.
			UnityEngine.Analytics.Analytics.CustomEvent("League", new Dictionary<string, object>{
				{ "league", "League"+league }
			});
			UnityEngine.Analytics.Analytics.CustomEvent("LeagueId", new Dictionary<string, object>{
				{ "leagueid", league }
			});
		}

		public void View(string viewName) {
			UnityEngine.Analytics.Analytics.CustomEvent("Action", new Dictionary<string, object>{
				{ "view", viewName }
			});
		}

		public void Action(string action) {
			UnityEngine.Analytics.Analytics.CustomEvent("Action",new Dictionary<string, object>{
				{ "action", action }
			});
		}

		public void Action(string category, string action) {
			// The category and action are joined with no separator, so ("Shop", "Buy") is recorded
			// as "ShopBuy".
			UnityEngine.Analytics.Analytics.CustomEvent("Action",new Dictionary<string, object>{
				{ "action", category+action }
			});
		}

		public void Stats(string key, int value) {
			// The caller's key becomes the only dictionary entry, so ("Coins", 40) sends the
			// "Stats" event with Coins = 40.
			UnityEngine.Analytics.Analytics.CustomEvent("Stats", new Dictionary<string, object>{
				{ key, value }
			});
		}

		public void Stats(string key, float value){
			UnityEngine.Analytics.Analytics.CustomEvent("Stats", new Dictionary<string, object>{
				{ key, value }
			});
		}

		public void RaceEvent(string key, string action) {
			// The action becomes part of the event name: ("Boost", "Used") sends "RaceEvent_Used"
			// with Boost = 1.
			UnityEngine.Analytics.Analytics.CustomEvent("RaceEvent_"+action, new Dictionary<string, object>{
				{ key, 1 }
			});
		}

		public void InAppPurchase(string currencyCode, float price, string itemId, string itemType, string cartType) {
		}

		public void InAppPurchaseReceipt(string currencyCode, float price, string itemId, string itemType, string cartType, string receipt, string signature){
		}

		public void Resource(string flowType, string itemType, string itemID, int amount, string resourceCurrency) {
		}
	}
}
