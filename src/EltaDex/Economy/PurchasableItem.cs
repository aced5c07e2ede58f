/*
 * Models store items whose owned count lives in the Store balance under the item's ID, and rewards
 * that hold per-level gifts and a claim count that is also kept in the Store. Every balance or
 * claim-count read or write goes straight to Store, so instances keep no count of their own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EltaDex.Economy
{
	/// <summary>
	/// PurchasableItem base class
	/// </summary>
	public class PurchasableItem : VirtualItem
	{
		public string CurrencyID { get; set; }
		
		public PurchasableItem() { }

		public int Price { get; set; }

		public int CountBought
		{
			get
			{
				return Store.GetItemBalance(ItemID);
			}
			set
			{
				Store.SetItemBalance(ItemID, value);
			}
		}

		public bool Owned
		{
			get
			{
				return (this.CountBought > 0);
			}
		}

		/// <summary>
		/// A negative stored count makes both Give and Take do nothing.
		/// </summary>
		public override void Give(int qty = 1)
		{
			if (CountBought < 0)
				return;
			CountBought += qty;
		}

		public override void Take(int qty = 1)
		{
			if (CountBought < 0)
				return;

			// Refuses to go below zero: with 2 owned, Take(3) logs an error and leaves the count
			// at 2.
			if (CountBought < qty)
			{			
				Debug.LogError("Not enough items available: " + ItemID);
				return;
			}
				
			CountBought -= qty;
		}
		
		public virtual StoreErrorCode Buy(int qty = 1)
		{
			return StoreErrorCode.SUCCESS;
		}
		
		/// <summary>
		/// Compares the balance held under CurrencyID with the unit Price only, so no quantity is
		/// taken into account here.
		/// </summary>
		public virtual bool CanAfford()
		{
			return Store.GetItemBalance(CurrencyID) >= Price;
		}
	}
	
	public class RewardGift
	{
		public string RewardID = string.Empty;
		public string ItemID { get; set; }
		public int Amount { get; set; }
		public string Level { get; set; }
	}
	
	/// <summary>
	/// Reward base class
	/// </summary>
	public class Reward : VirtualItem
	{
		public List<RewardGift> Gifts = new List<RewardGift>();
		
		public Reward() { }

		/// <summary>
		/// Sets the item id. VirtualItem has no field for name and desc, so they are not kept.
		/// </summary>
		public Reward(string itemID, string name, string desc)
		{
			ItemID = itemID;
		}

		public int ClaimCount
		{
			get
			{
				return Store.GetRewardClaimCount(ItemID);
			}
			set
			{
				Store.SetRewardClaimCount(ItemID, value);
			}
		}

		/// <summary>
		/// Stamps the gift with this reward's ID before storing it, overwriting any RewardID it
		/// already had.
		/// </summary>
		public void AddGift(RewardGift item)
		{
			item.RewardID = ItemID;
			Gifts.Add(item);
		}
		
		public virtual bool Claim()
		{
            ClaimCount++;
			return true;
		}

        /// <summary>
        /// Returns the first gift whose Level matches exactly, or null when none does.
        /// </summary>
        public RewardGift GetGiftForLevel(string level)
        {
            for (int i = 0; i < Gifts.Count; i++)
            {
                if (Gifts[i].Level == level)
                    return Gifts[i];
            }
            return null;
        }
	}
}
