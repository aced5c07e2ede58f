using System.Collections.Generic;

namespace EltaDex.Economy
{
	/// <summary>
	/// Where the Store keeps its virtual items and rewards.
	/// </summary>
	public interface IStoreInventory
	{
		void Add(VirtualItem item);
		T GetById<T>(string id);
		List<VirtualItem> GetItemsByCategory(string category);
		void SetZeroBalance();
		void AddReward(Reward r);
		Reward GetRewardByID(string rewardID);
	}
}
