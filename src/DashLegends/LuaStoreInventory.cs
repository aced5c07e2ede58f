/*
 * Builds the store's item and reward catalogue from Lua definitions. The constructor registers
 * callbacks with LuaMap under names such as "Currency", "LifetimeItem" and "Reward". Each callback
 * reads a Lua table into the matching type and stores it by ItemID, so a later entry with the same
 * ID replaces the earlier one. Items and rewards are kept in separate dictionaries, which the
 * lookup, category and balance-reset methods read.
 */
using System.Collections.Generic;
using EltaDex.Economy;
using EltaDex.Utils;
using MoonSharp.Interpreter;
using LuaFramework;

namespace DashLegends {
	public class LuaStoreInventory : IStoreInventory {

		public Dictionary<string, object> items = new Dictionary<string, object>();
		public Dictionary<string, Reward> rewards = new Dictionary<string, Reward>();

		public LuaStoreInventory() {
			LuaMap.Init();

			LuaMap.Register("Currency", AddCurrency);
			
			LuaMap.Register("CurrencyPack", AddItem<CurrencyPackPI>);
			
			LuaMap.Register("LifetimeItem", AddItem<LifetimePI>);
			LuaMap.Register("ConsumableItem", AddItem<ConsumablePI>);
			LuaMap.Register("OfferPack", AddItem<OfferPack>);
			LuaMap.Register("Reward", AddReward<Reward>);
		}

		public void AddCurrency(DynValue luaTable) {
			VirtualCurrency currency = LuaReader.Read<VirtualCurrency>(luaTable);
			this.Add(currency);
		}

		/// <summary>
		/// The cast through object compiles for any T, but it throws InvalidCastException at
		/// runtime unless T is a VirtualItem type.
		/// </summary>
		public void AddItem<T>(DynValue luaTable) {
			T item = LuaReader.Read<T>(luaTable);
			VirtualItem vItem = (VirtualItem)(object)item;
			this.Add(vItem);
		}

		public void AddReward<T>(DynValue luaTable) {
			T r = LuaReader.Read<T>(luaTable);
			Reward re = (Reward)(object)r;
			// Gifts come from the table's own Gifts field and are attached to the reward before it
			// is stored.
			ReadGifts(re, luaTable.Table.Get("Gifts"));
			AddReward (re);
		}

		public void ReadGifts(Reward r, DynValue luaTable) {
			// A nil Gifts field leaves the reward with no gifts.
			if(luaTable.IsNil()) {
				return;
			}
			foreach(TablePair gift in luaTable.Table.Pairs) {
				RewardGift rg = LuaReader.Read<RewardGift>(gift.Value);
				r.AddGift(rg);
			}
		}

		public void Add(VirtualItem item) {
			items[item.ItemID] = item;
		}

		/// <summary>
		/// A missing ID returns default(T), which is null for classes. A stored item of a different
		/// type throws on the cast.
		/// </summary>
		public T GetById<T>(string id) {
			if(!items.ContainsKey(id)) {
				return default(T);
			}
			return (T)items[id];
		}

		/// <summary>
		/// Only items are cleared. Rewards stay registered.
		/// </summary>
		public void Reset() {
			items.Clear();
		}

		public int ItemCount() {
			return items.Keys.Count;
		}

		public List<VirtualItem> GetItemsByCategory(string category) {
			List<VirtualItem> result = new List<VirtualItem>();
			foreach(KeyValuePair<string, object> item in items) {
				VirtualItem vItem = (VirtualItem)item.Value;
				if(vItem.Category == category) {
					result.Add(vItem);
				}
			}
			return result;
		}

		// Rewards
		public void AddReward(Reward r) {
			rewards[r.ItemID] = r;
		}

		public Reward GetRewardByID(string rewardID) {
			if(!rewards.ContainsKey(rewardID)) {
				UnityEngine.Debug.Log("Reward not found: "+rewardID);
				return null;
			}
			return rewards[rewardID];
		}

		/// <summary>
		/// Zeroes the Store balance of every item and the claim count of every reward held here.
		/// </summary>
		public void SetZeroBalance() {
			foreach(KeyValuePair<string, object> item in items) {
				Store.SetItemBalance(item.Key, 0);
			}

			foreach(KeyValuePair<string, Reward> reward in rewards) {
				Store.SetRewardClaimCount(reward.Key, 0);
			}
		}
	}
}
