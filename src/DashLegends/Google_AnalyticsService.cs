/*
 * Sends analytics calls to a GoogleAnalyticsV4 component that the constructor builds and
 * configures. The constructor returns early if GoogleAnalyticsV4.instance is already set.
 * Otherwise it creates an inactive object, adds the component, fills in product, tracking, bundle
 * and logging settings, and then activates the object. The other methods all reach the tracker
 * through GoogleAnalyticsV4.instance, so they need that instance to exist, and they map level,
 * league and action calls to LogEvent with the category "Action".
 */
using UnityEngine;
using EltaDex.Misc;
using EltaDex.Statistics;


namespace DashLegends{
	public class Google_AnalyticsService : IAnalyticsService {

		public Google_AnalyticsService() {
			if (GoogleAnalyticsV4.instance!=null){
				return;
			}

			GameObject GoogleAnalytics = new GameObject("GoogleAnalytics");
			// Unity runs a component's Awake only when its object is active, so keeping the object
			// inactive lets every setting below be assigned before the component starts.
			GoogleAnalytics.SetActive(false);
			GoogleAnalyticsV4 googleAnalytics = GoogleAnalytics.AddComponent<GoogleAnalyticsV4>();
			googleAnalytics.productName = "Dash Legnds";
			googleAnalytics.androidTrackingCode = "UA-00000000-0";
			googleAnalytics.IOSTrackingCode = "UA-00000000-0";
			googleAnalytics.otherTrackingCode = "UA-00000000-0";
			googleAnalytics.bundleIdentifier = "com.game.dashlegends";
			// The version reported to the tracker is read from the local manifest at construction
			// time.
			googleAnalytics.bundleVersion = VersionManager.GetLocalManifest().version;
			googleAnalytics.UncaughtExceptionReporting = true;
			googleAnalytics.sendLaunchEvent = true;
			googleAnalytics.logLevel = GoogleAnalyticsV4.DebugMode.WARNING;
			googleAnalytics.sessionTimeout = 1800;
			// Activating the object here makes the component start with the settings already in
			// place.
			GoogleAnalytics.SetActive(true);
		}

		public void StartSession() {
			GoogleAnalyticsV4.instance.StartSession();
		}

		public void SetUserID(string id){
			GoogleAnalyticsV4.instance.SetUserIDOverride (id);
		}

		public void Registered() {
			GoogleAnalyticsV4.instance.LogEvent ("Action", "Register", "Anonymous", 0);
		}

		public void LevelUp(int level) {
			// For level 7 this logs category "Action", action "LevelId", label "Reached Level" and
			// value 7.
			GoogleAnalyticsV4.instance.LogEvent (eventCategory:"Action", eventAction:"LevelId", eventLabel:"Reached Level", value:level);
		}

		public void LeagueUp(int league) {
			GoogleAnalyticsV4.instance.LogEvent (eventCategory:"Action", eventAction:"LeagueId", eventLabel:"Reached League", value:league);
		}

		public void View(string viewName) {
			GoogleAnalyticsV4.instance.LogScreen(viewName);
		}

		public void Action(string action) {
			// The action string is used as both the event action and the label, with a value of 0.
			GoogleAnalyticsV4.instance.LogEvent ("Action", action, action, 0);
		}

		public void Action(string caregory, string action) {
			GoogleAnalyticsV4.instance.LogEvent ("Action", action, action,0);
		}

		public void Stats(string key, int value) {
		}

		public void Stats(string key, float value){
		}

		public void RaceEvent(string key, string action) {
		}

		public void InAppPurchase(string currencyCode, float price, string itemId, string itemType, string cartType) {
		}

		public void InAppPurchaseReceipt(string currencyCode, float price, string itemId, string itemType, string cartType, string receipt, string signature){
		}

		public void Resource(string flowType, string itemType, string itemID, int amount, string resourceCurrency) {
		}
	}
}
