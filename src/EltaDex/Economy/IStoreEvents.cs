namespace EltaDex.Economy
{
	/// <summary>
	/// Receives what happens in the Store: new items, balance changes, purchases and rewards.
	/// </summary>
	public interface IStoreEvents
	{
		void OnNewItemAdded(VirtualItem itemAdded);
		void OnItemBalanceUpdated(string itemID, int newBalance);
		void OnPurchaseCompleted(string itemID, int amount);
		void OnPurchaseFailed(string itemID, StoreErrorCode errorCode);
		void OnRewardGive(Reward r);
		void OnGiftGive(RewardGift r);
	}
}
