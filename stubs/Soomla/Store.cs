// Stand-in for Soomla Store (Soomla.Store): the catalogue, purchases and store events. There is no app
// store on this machine: a real-money (market) purchase is never paid — it raises OnMarketPurchaseStarted,
// then OnMarketPurchaseCancelled on the next frame, and OnMarketPurchase is never raised.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class StoreInfo
    {
        public static readonly Dictionary<string, VirtualItem> VirtualItems = new Dictionary<string, VirtualItem>();
        public static readonly Dictionary<string, PurchasableVirtualItem> PurchasableItems = new Dictionary<string, PurchasableVirtualItem>();
        public static readonly List<VirtualCurrencyPack> CurrencyPacks = new List<VirtualCurrencyPack>();

        /// <summary>The item with this id, or null when the catalogue has none.</summary>
        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            return VirtualItems.TryGetValue(itemId, out item) ? item : null;
        }

        internal static void SetStoreAssets(IStoreAssets assets)
        {
            VirtualItems.Clear();
            PurchasableItems.Clear();
            CurrencyPacks.Clear();
            foreach (var currency in assets.GetCurrencies()) VirtualItems[currency.ItemId] = currency;
            foreach (var good in assets.GetGoods()) AddPurchasable(good);
            foreach (var pack in assets.GetCurrencyPacks())
            {
                AddPurchasable(pack);
                CurrencyPacks.Add(pack);
            }
        }

        static void AddPurchasable(PurchasableVirtualItem item)
        {
            VirtualItems[item.ItemId] = item;
            PurchasableItems[item.ItemId] = item;
        }
    }

    public static class StoreEvents
    {
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<PurchasableVirtualItem, string> OnMarketPurchaseDeferred;
        public static event Action<int> OnUnexpectedStoreError;
        /// <summary>A paid market purchase. Never raised: nothing here takes real money.</summary>
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action OnMarketItemsRefreshStarted;
        public static event Action<List<MarketItem>> OnMarketItemsRefreshFinished;

        internal static void StoreInitialized() { OnSoomlaStoreInitialized?.Invoke(); }
        internal static void MarketPurchaseStarted(PurchasableVirtualItem item) { OnMarketPurchaseStarted?.Invoke(item); }
        internal static void MarketPurchaseCancelled(PurchasableVirtualItem item) { OnMarketPurchaseCancelled?.Invoke(item); }
        internal static void MarketItemsRefreshStarted() { OnMarketItemsRefreshStarted?.Invoke(); }
        internal static void MarketItemsRefreshFinished(List<MarketItem> items) { OnMarketItemsRefreshFinished?.Invoke(items); }
    }

    public static class SoomlaStore
    {
        /// <summary>The currency of the catalogue's default prices, reported as the market currency.</summary>
        const string DefaultPriceCurrency = "USD";

        /// <summary>Loads the catalogue, reports the store initialized, then refreshes the market details.</summary>
        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            StoreEvents.StoreInitialized();
            RefreshMarketItemsDetails();
        }

        /// <summary>There is no billing service to start on this machine.</summary>
        public static void StartIabServiceInBg()
        {
            Debug.Log("Soomla: no billing service on this machine");
        }

        /// <summary>No market answers here, so each market item is priced at its default price.</summary>
        public static void RefreshMarketItemsDetails()
        {
            StoreEvents.MarketItemsRefreshStarted();
            var items = new List<MarketItem>();
            foreach (var item in StoreInfo.PurchasableItems.Values)
            {
                var market = ((PurchaseWithMarket)item.PurchaseType).MarketItem;
                market.MarketPriceMicros = (long)Math.Round(market.Price * 1000000.0);
                market.MarketCurrencyCode = DefaultPriceCurrency;
                market.MarketDescription = item.Description;
                items.Add(market);
            }
            StoreEvents.MarketItemsRefreshFinished(items);
        }
    }

    public static class StoreInventory
    {
        /// <summary>
        /// Starts buying an item. Every purchasable item is paid through the market, which is not
        /// reachable here: the purchase starts and is then cancelled, never paid.
        /// </summary>
        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem item;
            if (!StoreInfo.PurchasableItems.TryGetValue(itemId, out item))
            {
                Debug.LogError("Soomla: no purchasable item with id " + itemId);
                return;
            }
            if (!item.canBuy()) return;
            StoreEvents.MarketPurchaseStarted(item);
            EngineLoop.Post(() => StoreEvents.MarketPurchaseCancelled(item));
        }
    }
}
