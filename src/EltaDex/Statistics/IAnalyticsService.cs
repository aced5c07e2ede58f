/*
 * Sets out the contract each analytics back end implements, so callers can report session,
 * progress, view, stats, purchase and resource events through the same calls to any number of
 * services.
 */
namespace EltaDex.Statistics
{
	/// <summary>
	/// One analytics back end; Analytics fans each call out to every registered service.
	/// </summary>
	public interface IAnalyticsService
	{
		void StartSession();
		void Registered();
		void SetUserID(string id);
		void LevelUp(int level);
		void LeagueUp(int league);
		void View(string viewName);
		void Action(string action);
		void Action(string category, string action);
		void Stats(string key, int value);
		void Stats(string key, float value);
		void RaceEvent(string key, string action);
		void InAppPurchase(string currencyCode, float price, string itemId, string itemType, string cartType);
		/// <summary>
		/// Takes the same arguments as InAppPurchase, plus the store receipt and its signature.
		/// </summary>
		void InAppPurchaseReceipt(string currencyCode, float price, string itemId, string itemType, string cartType, string receipt, string signature);
		void Resource(string flowType, string itemType, string itemID, int amount, string resourceCurrency);
	}
}
