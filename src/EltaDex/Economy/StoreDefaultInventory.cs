using EltaDex.Utils;
using System.Collections.Generic;
using System.Linq;

namespace EltaDex.Economy
{
	/// <summary>
	/// Stores all virtual items and rewards
	/// </summary>
	public class StoreDefaultInventory : IStoreInventory
	{
		/// <summary>
		/// Values are stored as object so GetById can cast them; GetItemsByCategory expects every
		/// entry to be a VirtualItem.
		/// </summary>
		public Dictionary<string, object>   items = new Dictionary<string, object>();
		public Dictionary<string, Reward>   rewards = new Dictionary<string, Reward>();
		
		/// <summary>
		/// Adds a virtual item.
		/// </summary>
		public void Add(VirtualItem item)
		{
			// A second item with the same ItemID replaces the first.
			items[item.ItemID] = item;
		}
		
		/// <summary>
		/// Gets the item object pointer by item's id
		/// </summary>
		public T GetById<T>(string id)
		{
			if (!items.ContainsKey(id))
				return default(T);
			
			// Throws InvalidCastException if the stored item is not a T; a missing id returns
			// default(T), so null for class types.
			return (T) items[id];
		}
		
		/// <summary>
		/// Removes all items from the intentory.
		/// </summary>
		public void Reset()
		{
			// Only items are cleared; rewards are kept.
			items.Clear();
		}

		/// <summary>
		/// Amount of items in the inventory.
		/// </summary>
		public int ItemCount() {
			return items.Keys.Count;
		}
		
		/// <summary>
		/// Returns items under specific category/group
		/// </summary>
		public List<VirtualItem> GetItemsByCategory(string category)
		{
			List<VirtualItem> list = new List<VirtualItem>();
			
			foreach (var kvp in items) {
				// Throws if any stored value is not a VirtualItem.
				VirtualItem item = (VirtualItem) kvp.Value;
				if (item.Category == category) {
					list.Add(item);
				}
			}
			
			return list;
		}
		
		/// <summary>
		/// Set the balance of all items to 0
		/// </summary>
		public void SetZeroBalance()
		{
			foreach (var kvp in items) {
				Store.SetItemBalance(kvp.Key, 0);
			}
		}
		
		/// <summary>
		/// Adds a reward
		/// </summary>
		public void AddReward(Reward r) {
			// A reward with an existing ItemID replaces the earlier one.
			rewards[r.ItemID] = r;
		}
		
		/// <summary>
		/// Gets the reward by its id
		/// </summary>
		public Reward GetRewardByID(string rewardID) {
			if (!rewards.ContainsKey(rewardID)) {
					return null;
			}
			return rewards[rewardID];
		}
	}
}
