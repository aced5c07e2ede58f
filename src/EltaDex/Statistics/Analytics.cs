/*
 * Forwards gameplay, purchase and resource events to every registered analytics service, in list
 * order, while IsEnabled is set. Each method checks the flag and then calls the same-named member
 * on each service; nothing is queued, so events sent while disabled are lost.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaDex.Statistics
{
	public class Analytics
	{
		/// <summary>
		/// Services are registered by adding them to this list; an empty list makes every call a
		/// no-op.
		/// </summary>
		public static List<IAnalyticsService> supportedServices = new List<IAnalyticsService>();

		/// <summary>
		/// Checked per call, so it can be toggled at any time.
		/// </summary>
		public static bool IsEnabled = true;

		public static void StartSession(){
			if (!IsEnabled)
				return;
			
			// An exception from one service stops delivery to the services after it for this call.
			for(int i = 0; i < Analytics.supportedServices.Count; i++){
				Analytics.supportedServices[i].StartSession();
			}
		}

		public static void SendRegisteredEvent(){
			if (!IsEnabled)
				return;
			
			for(int i = 0; i < Analytics.supportedServices.Count; i++){
				Analytics.supportedServices[i].Registered();
			}
		}

		public static void SetUserID(string id){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].SetUserID(id);
            }
		}

		/// <summary>
		/// Sends the reached league number; no check against earlier values is made here.
		/// </summary>
		public static void SendLeagueUpEvent(int league){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].LeagueUp(league);
            }
		}

		public static void SendLevelUpEvent(int level){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].LevelUp(level);
            }
		}

		public static void SendShowViewEvent(string view){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].View(view);
            }
		}

		public static void SendActionEvent(string action){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].Action(action);
            }
		}
		
		/// <summary>
		/// Category-qualified overload; the single-argument form sends the action alone.
		/// </summary>
		public static void SendActionEvent(string category, string action){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].Action(category, action);
            }
		}

		public static void SendRaceEvent(string key, string action){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].RaceEvent(key, action);
            }
		}

		/// <summary>
		/// Overload picked by argument type: SendStats("coins", 5) reaches the int form,
		/// SendStats("coins", 5f) the float form.
		/// </summary>
		public static void SendStats(string key, int value){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].Stats(key, value);
            }
		}

		public static void SendStats(string key, float value){
			if (!IsEnabled)
				return;

			for(int i = 0; i < Analytics.supportedServices.Count; i++){
                Analytics.supportedServices[i].Stats(key, value);
            }
		}

        /// <summary>
        /// Price is a float and currencyCode names its unit; neither is checked here.
        /// </summary>
        public static void InAppPurchase(string currencyCode, float price, string itemId, string itemType, string cartType)
        {
			if (!IsEnabled)
				return;
			
            for (int i = 0; i < Analytics.supportedServices.Count; i++)
            {
                Analytics.supportedServices[i].InAppPurchase(currencyCode, price, itemId, itemType, cartType);
            }
        }

        /// <summary>
        /// Same as InAppPurchase plus the store receipt and signature, handed to each service as
        /// given.
        /// </summary>
        public static void InAppPurchaseReceipt(string currencyCode, float price, string itemId, string itemType, string cartType, string receipt, string signature)
        {
			if (!IsEnabled)
				return;
			
            for (int i = 0; i < Analytics.supportedServices.Count; i++)
            {
                Analytics.supportedServices[i].InAppPurchaseReceipt(currencyCode, price, itemId, itemType, cartType, receipt, signature);
            }
        }

        /// <summary>
        /// flowType, amount and resourceCurrency go to each service as given; this method applies
        /// no sign or range rules.
        /// </summary>
        public static void Resource(string flowType, string itemType, string itemID, int amount, string resourceCurrency)
        {
			if (!IsEnabled)
				return;
			
            for (int i = 0; i < Analytics.supportedServices.Count; i++)
            {
                Analytics.supportedServices[i].Resource(flowType, itemType, itemID, amount, resourceCurrency);
            }
        }
    }
}
