/*
 * Keeps an in-game store as static state: per-item balances and per-reward claim counts keyed by
 * string IDs, plus an inventory object and an events handler. Store.Buy looks up a
 * PurchasableItem, checks CanAfford, then calls that item's Buy override. Those overrides update
 * CountBought and call Store.Take (and Store.Give for currency packs), which route to the matching
 * VirtualItem's own Give or Take. Rewards are fetched from the inventory and granted by giving
 * each gift item. Init must run first because it stores the inventory and calls SetZeroBalance on
 * it, and EventsHandler must be set before AddItem, SetItemBalance, Buy or either reward-giving
 * method, since they call it directly.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace EltaDex.Economy
{
    /// <summary>
    /// Base type for anything the store can find by ItemID. Give and Take do nothing here, so
    /// Store.Give or Store.Take on an item that does not override them has no effect.
    /// </summary>
    public class VirtualItem
    {
        public string ItemID { get; set; }
        public string Category { get; set; }

        public virtual void Give(int amount)
        {
        }

        public virtual void Take(int amount)
        {
        }
    }

    public class ConsumablePI : PurchasableItem
    {
        /// <summary>
        /// A negative CountBought is refused with UNDEFINED. Otherwise the cost scales with
        /// quantity: buying 3 at Price 10 adds 3 to CountBought and takes 30 of CurrencyID.
        /// </summary>
        public override StoreErrorCode Buy(int qty = 1)
        {
            if (CountBought < 0)
                return StoreErrorCode.UNDEFINED;

            CountBought += qty;
            Store.Take(CurrencyID, Price * qty);

            return StoreErrorCode.SUCCESS;
        }
    }


    public class CurrencyPackPI : PurchasableItem
    {
        public int Amount { get; set; }
        public string ItemCurrencyID { get; set; }

        /// <summary>
        /// Each call gives Amount of ItemCurrencyID and takes Price of CurrencyID, and qty only
        /// changes CountBought. For example, Buy(2) with Amount 100 and Price 5 adds 2 to the
        /// count, gives 100 and takes 5.
        /// </summary>
        public override StoreErrorCode Buy(int qty = 1)
        {
            if (CountBought < 0)
                return StoreErrorCode.UNDEFINED;

            CountBought += qty;
            Store.Give(ItemCurrencyID, Amount);
            Store.Take(CurrencyID, Price);

            return StoreErrorCode.SUCCESS;
        }
    }


    public class LifetimePI : PurchasableItem
    {
        /// <summary>
        /// One-time purchase. CountBought is read once into a local. Any positive count is logged
        /// and refused with COUNT_LIMIT. On success the count becomes exactly 1 whatever qty was,
        /// and a single Price is charged.
        /// </summary>
        public override StoreErrorCode Buy(int qty = 1)
        {
            var count_bought = CountBought;

            if (count_bought < 0)
                return StoreErrorCode.UNDEFINED;

            if (count_bought > 0)
            {
                Debug.LogError("Could not buy this item: " + ItemID + " more than once");
                return StoreErrorCode.COUNT_LIMIT;
            }

            CountBought = 1;
            Store.Take(CurrencyID, Price);
            
            return StoreErrorCode.SUCCESS;
        }

        /// <summary>
        /// Granting the item outside a purchase marks it owned by setting the count to 1 with no
        /// charge. amount is ignored, and a negative count is left as it is.
        /// </summary>
        public override void Give(int amount=1)
        {
            if (CountBought < 0)
                return;

            CountBought = 1;
        }
    }


    public class Store
    {
        /// <summary>
        /// Backing field for Inventory; the property just reads and writes it.
        /// </summary>
        static IStoreInventory storeInventory = null;
        static IStoreEvents storeEventsHandler = null;
        /// <summary>
        /// Balance per item ID, held as ObscuredInt and converted to and from int implicitly by
        /// GetBalance and SetBalance.
        /// </summary>
        public static Dictionary<string, ObscuredInt> balance = new Dictionary<string, ObscuredInt>();
        /// <summary>
        /// Claim count per reward ID, kept apart from item balances and read by IsClaimed.
        /// </summary>
        public static Dictionary<string, ObscuredInt> claimedRewards = new Dictionary<string, ObscuredInt>();
        public static List<GearPack> gear = new List<GearPack>();


        public static IStoreInventory Inventory
        {
            get
            {
                return storeInventory;
            }
            set
            {
                storeInventory = value;
            }
        }

        public static IStoreEvents EventsHandler
        {
            get
            {
                return storeEventsHandler;
            }
            set
            {
                storeEventsHandler = value;
            }
        }

        /// <summary>
        /// Must precede every inventory-based call. The Inventory getter returns the field just
        /// assigned, so SetZeroBalance runs on i.
        /// </summary>
        public static void Init(IStoreInventory i)
        {
            storeInventory = i;
            Inventory.SetZeroBalance();
        }

        /// <summary>
        /// -1 means "no entry" and is logged. It is distinct from 0, which AddItem stores for every
        /// newly added item.
        /// </summary>
        public static int GetBalance(string id)
        {
            if (!balance.ContainsKey(id))
            {
                Debug.LogError("Could not find the balance for item:  " + id);
                return -1;
            }

            return balance[id];
        }

        /// <summary>
        /// The indexer creates or overwrites the entry. Unlike SetItemBalance, there is no item
        /// lookup here and no event is raised.
        /// </summary>
        public static void SetBalance(string id, int amount)
        {
            balance[id] = amount;
        }

        /// <summary>
        /// After clearing, GetBalance returns -1 for every ID until a balance is set again. Claim
        /// counts are not touched.
        /// </summary>
        public static void ResetBalance()
        {
            balance.Clear();
        }

        /// <summary>
        /// Returns false for an unknown reward; otherwise returns whatever the reward's own Claim
        /// reports. No gifts are given here, unlike GiveReward.
        /// </summary>
        public static bool Claim(string rewardID)
        {
            var reward = GetRewardById(rewardID);
            if (reward == null)
                return false;

            return reward.Claim();
        }


        public static bool IsClaimed(string rewardID)
        {
            // Needs both a known reward and a stored count above zero. A reward with no recorded
            // count reads -1, so it counts as unclaimed.
            return GetRewardById(rewardID) != null && GetClaimCount(rewardID) > 0;
        }


        /// <summary>
        /// -1 means no record. An explicit 0 can still be stored through SetClaimCount.
        /// </summary>
        public static int GetClaimCount(string rewardID)
        {
            if (!claimedRewards.ContainsKey(rewardID))
                return -1;

            return claimedRewards[rewardID];

        }


        public static void SetClaimCount(string rewardID, int count)
        {
            claimedRewards[rewardID] = count;
        }


        /// <summary>
        /// Order matters. The item goes into the inventory first so ID lookups find it. Its balance
        /// is then set to 0 so GetBalance returns 0 instead of -1. Listeners are notified last.
        /// Adding an ID again resets its balance to 0.
        /// </summary>
        public static void AddItem(VirtualItem item)
        {
            Inventory.Add(item);
            SetBalance(item.ItemID, 0);
            EventsHandler.OnNewItemAdded(item);
        }

        public static VirtualItem GetItemByID(string itemID)
        {
            return Inventory.GetById<VirtualItem>(itemID);
        }

        /// <summary>
        /// T is unconstrained, so the result is whatever the inventory returns for that type.
        /// </summary>
        public static T GetItemByID<T>(string itemID)
        {
            var item = Inventory.GetById<T>(itemID);
            return item;
        }

        public static List<VirtualItem> GetItemsByCategory(string category)
        {
            return Inventory.GetItemsByCategory(category);
        }

        /// <summary>
        /// Returns -1 for an unknown item. A known item with no balance entry also gives -1,
        /// through GetBalance's logged miss.
        /// </summary>
        public static int GetItemBalance(string itemID)
        {
            var item = Inventory.GetById<VirtualItem>(itemID);
            if (item == null)
                return -1;

            return GetBalance(itemID);
        }


        /// <summary>
        /// An unknown ID is silently ignored and raises no event. A known ID stores the count and
        /// then reports the new value to listeners.
        /// </summary>
        public static void SetItemBalance(string itemID, int count)
        {
            var item = Inventory.GetById<VirtualItem>(itemID);
            if (item == null)
                return;

            SetBalance(itemID, count);
            EventsHandler.OnItemBalanceUpdated(itemID, count);
        }


        /// <summary>
        /// Each failure is reported through OnPurchaseFailed and stops the purchase. A missing
        /// PurchasableItem gives NO_SUCH_ITEM, and a false CanAfford gives CAN_NOT_AFFORD. Any
        /// non-SUCCESS code from the item's Buy, such as UNDEFINED or COUNT_LIMIT, is passed on
        /// unchanged. The completion event carries the requested amount.
        /// </summary>
        public static void Buy(string itemID, int amount = 1)
        {
            var pi = Inventory.GetById<PurchasableItem>(itemID);

            if (pi == null)
            {
                EventsHandler.OnPurchaseFailed(itemID, StoreErrorCode.NO_SUCH_ITEM);
                return;
            }

            if (!pi.CanAfford())
            {
                EventsHandler.OnPurchaseFailed(itemID, StoreErrorCode.CAN_NOT_AFFORD);
                return;
            }

            var error = pi.Buy(amount);
            if (error != StoreErrorCode.SUCCESS)
            {
                 EventsHandler.OnPurchaseFailed(itemID, error);
                return;
            }

            EventsHandler.OnPurchaseCompleted(itemID, amount);
        }

        /// <summary>
        /// The effect on balances is decided by the item's Give override. Unknown IDs are only
        /// logged.
        /// </summary>
        public static void Give(string itemID, int amount = 1)
        {
            var vi = Inventory.GetById<VirtualItem>(itemID);
            if (vi == null)
            {
                Debug.LogError("Unknown item: " + itemID);
                return;
            }

            vi.Give(amount);
        }

        public static void Take(string itemID, int amount = 1)
        {
            var vi = Inventory.GetById<VirtualItem>(itemID);
            if (vi == null)
            {
                Debug.LogError("Unknown item: " + itemID);
                return;
            }

            vi.Take(amount);
        }

        public static void AddReward(Reward r)
        {
            Inventory.AddReward(r);
        }

        public static Reward GetRewardById(string id)
        {
            return Inventory.GetRewardByID(id);
        }

        public static bool ClaimReward(string rewardID)
        {
            return Claim(rewardID);
        }

        public static int GetRewardClaimCount(string rewardID)
        {
            return GetClaimCount(rewardID);
        }

        public static void SetRewardClaimCount(string rewardID, int count)
        {
            SetClaimCount(rewardID, count);
        }

        /// <summary>
        /// Rewards whose ItemID is "level" are skipped here and handled by GiveRewardForLevel. The
        /// reward's Claim must succeed before anything is given, so a failed claim grants nothing
        /// and raises no event. Gifts are given in list order, and an unknown gift ID is only
        /// logged by Give.
        /// </summary>
        public static void GiveReward(string rewardID)
        {
            var reward = GetRewardById(rewardID);

            if (reward != null && reward.ItemID == "level") return;
            if (reward == null || !reward.Claim())
                return;

            for (var i = 0; i < reward.Gifts.Count; i++)
                Give(reward.Gifts[i].ItemID, reward.Gifts[i].Amount);

            EventsHandler.OnRewardGive(reward);
        }

        public static void GiveRewardForLevel(string rewardID, string level)
        {
            var reward = GetRewardById(rewardID);
            // Per-level gifts ("level", "league"); a reward without a gift for this level gives nothing.
            if (reward == null)
                return;

            // No Claim is made on this path, so every call with a matching level gives the gift
            // again.
            var gift = reward.GetGiftForLevel(level);
            if (gift == null)
                return;

            Give(gift.ItemID, gift.Amount);
            EventsHandler.OnGiftGive(gift);

        }
    }
}
