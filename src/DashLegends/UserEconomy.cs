/*
 * Connects the game's own economy store with the Soomla in-app market. It loads the economy
 * definition from a local file or a remote string, compiles it into LuaMap and announces each
 * stage through UserEconomyEvent. One static instance is Store.EventsHandler and is also bound to
 * Soomla's StoreEvents, so purchase, reward and market callbacks reach it and are turned into
 * ShopEvent emits, analytics calls and user-data syncs. Init must run first because it creates
 * that instance; after compilation, Ready starts Soomla on its first call and refreshes market
 * prices on later calls. Item balances and reward claim counts go out as JSON or a Hashtable and
 * come back through BalanceFromJSON.
 */
using EltaDex.Economy;
using Soomla.Store;
using Soomla;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using EltaDex.Utils;
using EltaDex.Statistics;
using EltaDex.Misc;
using VirtualItem = EltaDex.Economy.VirtualItem;
using Reward = EltaDex.Economy.Reward;

namespace DashLegends
{
    /// <summary>
    /// Static members do the setup and syncing; the single instance, kept in s_instance, receives
    /// store callbacks.
    /// </summary>
    public class UserEconomy : IStoreEvents
    {
        // Shop Categories
        public const string CATEGORY_CURRENCY = "currency";
        public const string CATEGORY_CHARACTERS = "character";
        public const string CATEGORY_PETS = "pet";
        public const string CATEGORY_CARDPACKS = "cardpack";
        /// <summary>
        /// OnPurchaseCompleted compares item.Category with this value, and items in this category
        /// are cast to CurrencyPackPI there.
        /// </summary>
        public const string CATEGORY_COINS = "coins";
        // ---

        public static string FILENAME = "economy.lua";
        /// <summary>
        /// CompileLocal and SaveLocal both combine this with FILENAME, so the saved source is the
        /// one read back on the next local compile.
        /// </summary>
        public static string LOCAL_PATH = DeviceInfo.PersistentDataPath;
        /// <summary>
        /// Created by Init. InitStore and InitSoomla hand its methods to Store and StoreEvents, so
        /// they depend on it being set first.
        /// </summary>
        static UserEconomy s_instance = null;
        /// <summary>
        /// Stays "0" until a compiled source defines ECONOMY_VERSION; a later source without that
        /// key keeps the previous value.
        /// </summary>
        public static string version = "0";
        public static bool IsInitialized = false;
        /// <summary>
        /// False until the first STORE_SOURCE_READY on a mobile platform; it picks Soomla
        /// initialization over a price refresh.
        /// </summary>
        public static bool SoomlaSourceParsed = false;
        /// <summary>
        /// Set true when a market refresh finishes, and nothing in this class sets it back.
        /// </summary>
        public static bool ITEMS_REFRESHED = false;

        /// <summary>
        /// Runs once per session: later calls return at once because of IsInitialized.
        /// </summary>
        public static void Init()
        {
            if (IsInitialized) return;
            if (s_instance == null) s_instance = new UserEconomy();

            // InitStore runs before InitSoomla, so the game store already has its handler and
            // inventory when the Soomla handlers are bound.
            InitStore();
            InitSoomla();

            // Clears every listener registered under the "UserEconomy" key, so the two listeners
            // below are the only ones on that key.
            GameEvent.UnsubscribeAll("UserEconomy");

            GameEvent.On<UserEconomyEvent>("UserEconomy", "STORE_SOURCE_COMPILED", delegate(UserEconomyEvent e)
            {
                // Listener for compilation: it reads ECONOMY_VERSION from the source that was just
                // compiled.
                version = LuaMap.Get("ECONOMY_VERSION").IsNotNil() ? LuaMap.Get("ECONOMY_VERSION").CastToString() : version;
            });

            GameEvent.On<UserEconomyEvent>("UserEconomy", "STORE_SOURCE_READY", delegate(UserEconomyEvent e)
            {
                // Desktop players return here and never call SoomlaStore.
                if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXPlayer ||
                    UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer) return;

                // The first ready event initializes Soomla with the compiled data; each later one
                // only refreshes market item details.
                if (SoomlaSourceParsed) SoomlaStore.RefreshMarketItemsDetails();
                else
                {
                    SoomlaSourceParsed = true;
                    SoomlaStore.Initialize(new LuaSoomlaStoreData());
                }
            });

            // Set only after both listeners are registered.
            IsInitialized = true;
        }

        public static void Ready()
        {
            // The caller decides when to emit this, normally after a source is compiled, because
            // the listener builds Soomla data from LuaMap.
            UserEconomyEvent.Emit("STORE_SOURCE_READY");
        }

        public static void CompileLocal()
        {
            // When the file does not exist, nothing is compiled and STORE_SOURCE_COMPILED is not
            // emitted.
            if (!File.Exists(Path.Combine(LOCAL_PATH, FILENAME))) return;
            string source = Helpers.OpenFileSync(Path.Combine(LOCAL_PATH, FILENAME));

            // The file holds GameGuard.Encode output from SaveLocal, so it is decoded before
            // compiling.
            source = GameGuard.Decode(source);

            LuaMap.Compile(source);
            UserEconomyEvent.Emit("STORE_SOURCE_COMPILED");
        }

        /// <summary>
        /// Compiles the string as given, with no decoding; only the copy written by SaveLocal is
        /// encoded.
        /// </summary>
        static void CompileRemote(string source)
        {
            LuaMap.Compile(source);
            UserEconomyEvent.Emit("STORE_SOURCE_COMPILED");
        }

        public static void SaveLocal(string economyDataSource)
        {
            // Overwrites any earlier economy file.
            File.WriteAllText(Path.Combine(LOCAL_PATH, FILENAME), GameGuard.Encode(economyDataSource));
        }

        /// <summary>
        /// Order matters: handlers are rebound and LuaSoomlaStoreData is set up, the source is
        /// compiled, which emits STORE_SOURCE_COMPILED, and only then is it saved for the next
        /// CompileLocal.
        /// </summary>
        public static void FromRemoteSource(string economyDataSource)
        {
            InitSoomla();
            CompileRemote(economyDataSource);
            SaveLocal(economyDataSource);
        }

        public static void InitSoomla()
        {
            // Each handler is removed before it is added, so repeated calls from Init and
            // FromRemoteSource still leave one subscription per event and no callback fires twice.
            StoreEvents.OnSoomlaStoreInitialized -= s_instance.OnSoomlaStoreInitialized;
            StoreEvents.OnSoomlaStoreInitialized += s_instance.OnSoomlaStoreInitialized;

            StoreEvents.OnMarketPurchaseStarted -= s_instance.OnMarketPurchaseStarted;
            StoreEvents.OnMarketPurchaseStarted += s_instance.OnMarketPurchaseStarted;

            StoreEvents.OnMarketPurchaseCancelled -= s_instance.OnMarketPurchaseCancelled;
            StoreEvents.OnMarketPurchaseCancelled += s_instance.OnMarketPurchaseCancelled;

            StoreEvents.OnMarketPurchaseDeferred -= s_instance.OnMarketPurchaseDeffered;
            StoreEvents.OnMarketPurchaseDeferred += s_instance.OnMarketPurchaseDeffered;

            StoreEvents.OnUnexpectedStoreError -= s_instance.OnUnexpectedStoreError;
            StoreEvents.OnUnexpectedStoreError += s_instance.OnUnexpectedStoreError;

            StoreEvents.OnMarketPurchase -= s_instance.OnMarketPurchase;
            StoreEvents.OnMarketPurchase += s_instance.OnMarketPurchase;

            StoreEvents.OnMarketItemsRefreshStarted -= s_instance.onMarketItemsRefreshStarted;
            StoreEvents.OnMarketItemsRefreshStarted += s_instance.onMarketItemsRefreshStarted;

            StoreEvents.OnMarketItemsRefreshFinished -= s_instance.onMarketItemsRefreshFinished;
            StoreEvents.OnMarketItemsRefreshFinished += s_instance.onMarketItemsRefreshFinished;

            LuaSoomlaStoreData.Init();
        }

        public static void InitStore()
        {
            // The handler is assigned before Store.Init, so any event raised while the store
            // starts already reaches this instance.
            Store.EventsHandler = s_instance;
            Store.Init(new LuaStoreInventory());
        }

        public static void SyncRemote(System.Action<string> OnComplete = null)
        {
            // Sends the AsRemoteData table; OnComplete receives the string response.
            RestAPI.UserUpdate(AsRemoteData(), OnComplete);
        }

        /// <summary>
        /// Writes a property name first, so the caller must have a JSON object open. For balance
        /// {gem: 5} and no claims, the output is "economy":{"items":{"gem":5},"rewards":{}}.
        /// </summary>
        public static void ToJSONWriter(JsonWriter w)
        {
            w.WritePropertyName("economy");
            w.WriteObjectStart();
            w.WritePropertyName("items");
            w.WriteObjectStart();
            foreach (KeyValuePair<string, ObscuredInt> kv in Store.balance)
            {
                w.WritePropertyName(kv.Key);
                // ObscuredInt is cast to a plain int so the writer gets a number.
                w.Write((int)kv.Value);
            }
            w.WriteObjectEnd();

            w.WritePropertyName("rewards");
            w.WriteObjectStart();
            foreach (KeyValuePair<string, ObscuredInt> kv in Store.claimedRewards)
            {
                w.WritePropertyName(kv.Key);
                w.Write((int)kv.Value);
            }
            w.WriteObjectEnd();
            w.WriteObjectEnd();
        }

        /// <summary>
        /// Every balance is zeroed first, so items missing from the JSON end at 0. If "economy" or
        /// "items" is missing, the method returns with everything still zeroed.
        /// </summary>
        public static void BalanceFromJSON(string json)
        {
            Store.Inventory.SetZeroBalance();
            LitJson.JsonData content = LitJson.JsonMapper.ToObject<LitJson.JsonData>(json);
            if (!content.Keys.Contains("economy"))
                return;

            if (!content["economy"].Keys.Contains("items"))
                return;
            // Items Balance
            foreach (string key in content["economy"]["items"].Keys)
            {
                // int.Parse throws on a non-integer such as "2.5"; balances set before that key
                // keep their new values.
                int count = int.Parse(content["economy"]["items"][key].ToString());
                Store.SetItemBalance(key, count);
            }

            // Without "rewards", item balances stay applied and claim counts keep their present
            // values; with it, only the listed keys are overwritten.
            if (!content["economy"].Keys.Contains("rewards"))
                return;
            // Rewards Claimed
            foreach (string key in content["economy"]["rewards"].Keys)
            {
                int count = int.Parse(content["economy"]["rewards"][key].ToString());
                Store.SetRewardClaimCount(key, count);
            }
        }

        /// <summary>
        /// Same shape as ToJSONWriter but as nested Hashtables, e.g. {economy: {items: {gem: 5},
        /// rewards: {start_reward: 1}}}, ready for RestAPI.UserUpdate.
        /// </summary>
        public static Hashtable AsRemoteData()
        {
            Hashtable userData = new Hashtable();

            //Virtual goods balance
            Hashtable itemsHashTable = new Hashtable();
            foreach (KeyValuePair<string, ObscuredInt> kv in Store.balance)
            {
                itemsHashTable[kv.Key] = (int)kv.Value;
            }
            userData["items"] = itemsHashTable;

            //Rewards
            Hashtable rewardsHashTable = new Hashtable();
            foreach (KeyValuePair<string, ObscuredInt> kv in Store.claimedRewards)
            {
                rewardsHashTable[kv.Key] = (int)kv.Value;
            }
            userData["rewards"] = rewardsHashTable;

            //Store economy
            Hashtable economyHashtable = new Hashtable();
            economyHashtable["economy"] = userData;

            return (economyHashtable);
        }

        /// <summary>
        /// High-level event handler that triggers when a new <c>VirtualItem</c> has been added to the
        /// user's collection.
        /// </summary>
        public void OnNewItemAdded(VirtualItem itemAdded)
        {
        }

        /// <summary>
        /// High-level event handler that triggers when a new balance value has been set for item with <c>itemId</c>.
        /// </summary>
        public void OnItemBalanceUpdated(string itemID, int newBalance)
        {
            // Emits ITEM_BALANCE_UPDATED with the item found for itemID; newBalance is not part of
            // the event.
            VirtualItem item = Store.GetItemByID<VirtualItem>(itemID);
            VirtualItem newitem = item;
            ShopEvent.Emit(ShopEvent.ITEM_BALANCE_UPDATED, null, null, null, null, null, "", newitem, null, 0);
        }

        /// <summary>
        /// High-level event handler that triggers when a market purchase has been completed successfully.
        /// </summary>
        public void OnPurchaseCompleted(string itemID, int amount)
        {
            PurchasableItem item = Store.GetItemByID<PurchasableItem>(itemID);
            // Unknown IDs are ignored: there is no sync, no analytics and no event.
            if (item == null) return;

            // Users's data must be saved.
            SyncVirtualItemPurchases();

            // Analytics: Item Spend Event
            Analytics.Resource("sink", item.Category, item.ItemID, item.Price, item.CurrencyID);

            // Analytic: Currency Success from spent money
            if (item.Category == CATEGORY_COINS)
            {
                // Items in the coins category must be CurrencyPackPI, or this cast throws before
                // the success event below is emitted.
                CurrencyPackPI pi = (CurrencyPackPI)item;
                Analytics.Resource("source", "CoinPacks", pi.ItemID, pi.Amount, pi.ItemCurrencyID);
            }

            // VIEW: Flow Event
            PurchasableItem newitem = item;
            ShopEvent.Emit(ShopEvent.ITEM_PURCHASE_SUCCESS, null, null, null, null, null, "", newitem, null, 0);
        }

        /// <summary>
        /// High-level event handler that triggers when a market purchase failed.
        /// </summary>
        public void OnPurchaseFailed(string itemID, StoreErrorCode errorCode)
        {
            PurchasableItem item = Store.GetItemByID<PurchasableItem>(itemID);
            if (item == null) return;

            // Can't-afford failures emit an extra PURCHASE_CAN_NOT_AFFORD event before the general
            // failure event.
            if (errorCode == StoreErrorCode.CAN_NOT_AFFORD)
            {
                ShopEvent.Emit(ShopEvent.PURCHASE_CAN_NOT_AFFORD);
            }

            // VIEW: Flow Event
            PurchasableItem newitem = item;
            StoreErrorCode newerrorCode = errorCode;
            ShopEvent.Emit(ShopEvent.ITEM_PURCHASE_FAILED, null, null, null, null, null, "", newitem, null, 0, newerrorCode);
        }

        /// <summary>
        /// High-level event handler that triggers when a reward is give
        /// </summary>
        public void OnRewardGive(Reward r)
        {
            // Sends one analytics source event per gift, then syncs once for the whole reward.
            for (int i = 0; i < r.Gifts.Count; i++)
            {
                // Analytic: Source of resources
                Analytics.Resource("source", "Reward", r.ItemID, r.Gifts[i].Amount, r.Gifts[i].ItemID);
            }

            // Users's data must be saved.
            SyncVirtualItemPurchases();
        }

        public void OnGiftGive(RewardGift r)
        {
            // Syncs before the analytics call, unlike OnRewardGive.
            SyncVirtualItemPurchases();

            // Analytic: Source of resources
            Analytics.Resource("source", "Reward", r.RewardID, r.Amount, r.ItemID);
        }

        /// <summary>
        /// Triggered when a refresh of the market items has started.
        /// </summary>
        public void onMarketItemsRefreshStarted()
        {
        }

        /// <summary>
        /// Triggered when the refresh of the market items has finished.
        /// </summary>
        /// <param name="items">List of <c>MarketItem</c> that represent the items in the game.</param>
        public void onMarketItemsRefreshFinished(List<MarketItem> items)
        {
            // The flag is set before the event, so listeners already see it as true.
            ITEMS_REFRESHED = true;
            ShopEvent.Emit(ShopEvent.INAPP_ITEMS_REFRESHED);
        }

        /// <summary>
        /// Triggered when the store is initialized.
        /// </summary>
        public void OnSoomlaStoreInitialized()
        {
            SoomlaStore.StartIabServiceInBg();
            // In the editor, refresh-finished is called directly with null items instead of
            // waiting for the market.
            if (UnityEngine.Application.isEditor) onMarketItemsRefreshFinished(null); //don't wait for market call to return
        }

        /// <summary>
        /// High-level event handler that triggers when a market purchase has started.
        /// </summary>
        public void OnMarketPurchaseStarted(PurchasableVirtualItem pvi)
        {
            PurchasableVirtualItem newPvi = pvi;
            ShopEvent.Emit(ShopEvent.INAPP_PURCHASE_STARTED, null, null, null, null, null, "", null, newPvi, 0);
        }

        /// <summary>
        /// High-level event handler that triggers when a new market purchase has been verify and is valid.
        /// </summary>
        public void OnMarketPurchase(PurchasableVirtualItem purchasableVirtualItem, string payload, Dictionary<string, string> extra)
        {
            // In the editor, receipt success is emitted at once, with no verification and no
            // purchase analytics.
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.OSXEditor)
            {
                UnityEngine.Debug.Log("-- Editor: Skipping Receipt Verification");
                PurchasableVirtualItem newpurchasableVirtualItem = purchasableVirtualItem;
                ShopEvent.Emit(ShopEvent.INAPP_RECEIPT_SUCCESS, null, null, null, null, null, "", null, newpurchasableVirtualItem, 0);
                UnityEngine.Debug.Log(" -- Soomla: Finished Purchase: " + purchasableVirtualItem.ItemId);
                return;
            }

            // Receipt data comes from extra; when its required keys are missing, null is passed as
            // the request data.
            RestAPI.VerifyReceipt(GetVerifyReceiptDataFromExtra(extra, UnityEngine.Application.platform), delegate (string response)
            {
                // Analytic: In App Purchase event from currency packs (Hard Currency)
                if (purchasableVirtualItem is VirtualCurrencyPack)
                {
                    // The price and currency come from the item's market purchase type; currency
                    // packs are tracked as "HardCurrency" and virtual goods as "Gear".
                    AnalyticsTrackRealPurchase((purchasableVirtualItem.PurchaseType as PurchaseWithMarket).MarketItem, extra,
                            purchasableVirtualItem.ItemId,
                            "HardCurrency",
                            "Shop");
                }

                // Analytic: In App Purchase event from sales of VG
                if (purchasableVirtualItem is VirtualGood)
                {
                    AnalyticsTrackRealPurchase((purchasableVirtualItem.PurchaseType as PurchaseWithMarket).MarketItem, extra,
                            purchasableVirtualItem.ItemId,
                            "Gear",
                            "Shop");
                }


                PurchasableVirtualItem newpurchasableVirtualItem = purchasableVirtualItem;
                ShopEvent.Emit(ShopEvent.INAPP_RECEIPT_SUCCESS, null, null, null, null, null, "", null, newpurchasableVirtualItem, 0);
            }, delegate (ErrorCode error)
            {
                PurchasableVirtualItem newpurchasableVirtualItem = purchasableVirtualItem;
                // A failed verification is reported as a failed purchase with INVALID_RECEIPT.
                ShopEvent.Emit(ShopEvent.INAPP_PURCHASE_FAILED, null, null, null, null, null, "", null, newpurchasableVirtualItem, 0, StoreErrorCode.INVALID_RECEIPT);
            });
        }

        public void AnalyticsTrackRealPurchase(MarketItem marketItem, Dictionary<string, string> extra, string itemId, string itemType, string cartType)
        {
            long mm = marketItem.MarketPriceMicros;
            // Divides the micros by one million, e.g. 4,990,000 micros gives 4.99, which is then
            // passed as a float.
            double priceInCents = (double)mm / 1000000.0;

            // originalJson and signature are sent only when present in extra, and null otherwise.
            Analytics.InAppPurchaseReceipt(
                marketItem.MarketCurrencyCode,
                (float)priceInCents,
                itemId,
                itemType, cartType,
                extra.ContainsKey("originalJson") ? extra["originalJson"] : null,
                extra.ContainsKey("signature") ? extra["signature"] : null
                );
        }

        /// <summary>
        /// High-level event handler that triggers when a general store error occurred.
        /// </summary>
        public void OnUnexpectedStoreError(int errorCode)
        {
            // The numeric errorCode is not passed on; every such error is reported as
            // UNEXPECTED_ERROR.
            ShopEvent.Emit(ShopEvent.INAPP_PURCHASE_FAILED, null, null, null, null, null, "", null, null, 0, StoreErrorCode.UNEXPECTED_ERROR);
        }

        public void OnMarketPurchaseDeffered(PurchasableVirtualItem pvi, string payload)
        {
            PurchasableVirtualItem newpvi = pvi;
            // A deferred purchase is reported through the failed-purchase event with the DEFFERED
            // code.
            ShopEvent.Emit(ShopEvent.INAPP_PURCHASE_FAILED, null, null, null, null, null, "", null, newpvi, 0, StoreErrorCode.DEFFERED);
        }

        public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
        {
            PurchasableVirtualItem newpvi = pvi;
            // A cancellation is also reported through the failed-purchase event, with the
            // INVALID_RECEIPT code.
            ShopEvent.Emit(ShopEvent.INAPP_PURCHASE_FAILED, null, null, null, null, null, "", null, newpvi, 0, StoreErrorCode.INVALID_RECEIPT);
        }

        /* ----------------------------------- STATIC -------------------------------- */
        public static Hashtable GetVerifyReceiptDataFromExtra(Dictionary<string, string> extra, UnityEngine.RuntimePlatform pl)
        {
            // Android needs both originalJson and signature and iPhone needs receiptBase64, or the
            // result is null. Android gives {store: "google", receipt: {data, signature}}, and any
            // other platform gets an empty table.
            Hashtable receiptData = new Hashtable();
            // Google
            if (pl == UnityEngine.RuntimePlatform.Android)
            {
                if (!extra.ContainsKey("originalJson") || !extra.ContainsKey("signature")) return null;
                Hashtable googleData = new Hashtable();
                googleData["data"] = extra["originalJson"];
                googleData["signature"] = extra["signature"];
                receiptData["store"] = "google";
                receiptData["receipt"] = googleData;
            }
            // Apple
            else if (pl == UnityEngine.RuntimePlatform.IPhonePlayer)
            {
                if (!extra.ContainsKey("receiptBase64")) return null;
                receiptData["store"] = "apple";
                receiptData["receipt"] = extra["receiptBase64"];
            }
            return receiptData;
        }


        /// <summary>
        /// High level event: called when a card pack purchase is received. Decides the rewards.
        /// </summary>
        public static List<string> OnBuyNewCardPack(VirtualItem item)
        {
            // Each card ID that RollPack returns is given separately, then one sync runs and the
            // IDs are returned to the caller.
            List<string> cards = SkillCards.RollPack(item.ItemID);
            for (int i = 0; i < cards.Count; i++)
            {
                UserCards.Give(cards[i]);
            }

            SyncCardsPurchases();
            return cards;
        }

        /// <summary>
        /// Checks if the pending reward from Facebook Connect is there
        /// </summary>
        public static void CheckDueRewards()
        {
            // Each reward is given only while its claim count is zero; the Facebook reward also
            // needs a linked account.
            if (User.Current.fbIsLinked && Store.GetRewardClaimCount("facebook_connect") == 0)
                Store.GiveReward("facebook_connect");

            if (Store.GetRewardClaimCount("start_reward") == 0)
                Store.GiveReward("start_reward");
        }

        public static void ShowIncentivizedAd(System.Action OnAdSuccess = null)
        {
            // In the editor the success callback runs at once, with no ad shown.
            if (UnityEngine.Application.isEditor)
            {
                if (OnAdSuccess != null) OnAdSuccess();
                return;
            }

            AdVendor vendor = Ads.GetFirstReadyVendor();
            if (vendor != null)
            {
                Ads.ShowIncAd(vendor, null, OnAdSuccess);
            }
            else
            {
                // When no vendor is ready, an error dialog is shown and OnAdSuccess is not called.
                ViewManager.ShowErrorDialog(L.T("no_ads_available"));
            }
        }

        public static void SyncCardsPurchases()
        {
            // Available cards are updated before the local save, so the saved and remote data
            // include the new cards; the table view refreshes last.
            UserCards.UpdateAvailableCards();
            User.SyncLocal();
            UserCards.SyncRemote();
            TableView.Updated<CardsTableView>();
        }

        public static void SyncVirtualItemPurchases()
        {
            // Saves locally first, then pushes balances and claimed rewards to the server.
            User.SyncLocal();
            SyncRemote();
        }

        public static void SyncInAppPurchases()
        {
            // The paid flag is set before both syncs, so the local save and the remote statuses
            // include it.
            User.Current.paid = true;
            User.SyncLocal();
            User.SyncRemoteStatuses();
            SyncRemote();
        }
    }
}
