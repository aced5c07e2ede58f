/*
 * Fills a modal shop with a row of pooled item renders for whichever tab is selected. OnShow maps
 * tab names to their container objects, opens the requested tab (Coins by default) and wires the
 * Coins, Diamonds and Gear select buttons. Each selection goes through SelectTab, which first
 * empties and hides every container, then shows the chosen one and rebuilds its rows from the
 * store. Coins rows come from the game's own store category. Diamonds and Gear rows come from the
 * Soomla store catalogue, each sorted before rendering.
 */
using System;
using System.Collections.Generic;
using DashLegends;
using EltaDex.Utils;
using UnityEngine;
using EltaDex.Economy;
using System.Linq;
using EltaDex.Pool;

public class ShopOverlayView : ModalView {
    
	/// <summary>
	/// Tab containers; item renders are parented under them and recycled from them when tabs
	/// switch.
	/// </summary>
	public GameObject tab_coins;
    public GameObject tab_diamonds;
    public GameObject tab_gear;
    public GameObject tab_scrolls;
    public GameObject tab_free;

    /// <summary>
    /// Maps tab names to containers. It is empty until OnShow fills it, so HideAllTabs recycles
    /// nothing before then.
    /// </summary>
    private Dictionary<string, GameObject> tabRenders = new Dictionary<string, GameObject>();

    public override void OnShow(object data) {
        // The map is rebuilt on every show so it holds the containers currently assigned in the
        // inspector.
        tabRenders = new Dictionary<string, GameObject>() { 
            {"Coins", tab_coins},
            { "Diamonds", tab_diamonds },
            { "Gear", tab_gear },
            { "Scrolls", tab_scrolls },
            { "Free", tab_free }
        };

        // With no data the Coins tab opens. Otherwise the data's string form must be one of the
        // map's keys, e.g. "Gear".
        if(data == null) data = "Coins";

        // The tab is selected before the buttons are wired, so the first load does not depend on
        // SetupSelect.
        SelectTab(data.ToString());

        SetupSelect();
        AlwaysDestroy = true;
	}

    private void LoadCoins() {
        List<VirtualItem> packs = Store.GetItemsByCategory("coins");
        for(int i = 0; i < packs.Count; i++) {
            // The cast assumes every item in the "coins" category is a CurrencyPackPI.
            CurrencyPackPI item = (CurrencyPackPI)packs[i];
            var itemRender = AssetPool.Get("TabItem").GetComponent<TabItem>();
            itemRender.transform.SetParent(tab_coins.transform, false);
            itemRender.gameObject.SetActive(true);
            itemRender.SetCurrencyPackInfo(item);
        }
    }

    private void LoadDiamonds() {
        var packs = new List<Soomla.Store.PurchasableVirtualItem>();
        foreach(var iap in Soomla.Store.StoreInfo.CurrencyPacks)
        {
            packs.Add(iap);
        }
        // Diamond packs are ordered by ascending currency amount, smallest pack first.
        packs.Sort((itemA, itemB) => {
            Soomla.Store.VirtualCurrencyPack a = itemA as Soomla.Store.VirtualCurrencyPack;
            Soomla.Store.VirtualCurrencyPack b = itemB as Soomla.Store.VirtualCurrencyPack;
            return a.CurrencyAmount.CompareTo(b.CurrencyAmount);
        });
        for(int i = 0; i < packs.Count; i++) {
            var item = packs[i];
            var itemRender = AssetPool.Get("TabItem").GetComponent<TabItem>();
            itemRender.transform.SetParent(tab_diamonds.transform, false);
            itemRender.gameObject.SetActive(true);
            itemRender.SetPurchasableVirtualItemInfo(item);
        }
    }

    private void LoadGear() {
        List<Soomla.Store.SingleUseVG> gears = new List<Soomla.Store.SingleUseVG>();
        foreach(var virtualItem in Soomla.Store.StoreInfo.VirtualItems) {
            // Only catalogue entries whose id contains "gear_" become gear rows.
            if(!virtualItem.Value.ItemId.Contains("gear_")) continue;
            gears.Add(virtualItem.Value as Soomla.Store.SingleUseVG);
        }
        gears.Sort((a,b) => {
            // Each gear id is looked up in Store.gear to read its price and currency.
            var item1 = Store.gear.Find((item) => item.ItemId == a.ItemId);
            var item2 = Store.gear.Find((item) => item.ItemId == b.ItemId);

            float price1 = item1.Price, price2 = item2.Price;

            // Non-inapp prices are divided by 1,000,000 before comparing. A coin price of 500
            // becomes 0.0005 and sorts ahead of an inapp price of 2.
            if(item1.CurrencyID != "inapp") price1 = price1 / 1000000f;
            if(item2.CurrencyID != "inapp") price2 = price2 / 1000000f;

            return price1.CompareTo(price2);
        });
        for(int i = 0; i < gears.Count; i++) {
            var itemRender = AssetPool.Get("TabItem").GetComponent<TabItem>();
            itemRender.transform.SetParent(tab_gear.transform, false);
            itemRender.gameObject.SetActive(true);
            itemRender.SetGearPackInfo(gears[i]);
        }
    }

    private void SetupSelect() {
        // Listeners are cleared before adding, so showing the overlay again leaves one handler per
        // button.
        GetButton("CoinsSelect").onClick.RemoveAllListeners();
        GetButton("CoinsSelect").onClick.AddListener(() => {
            SelectTab("Coins");
        });

        GetButton("DiamondsSelect").onClick.RemoveAllListeners();
        GetButton("DiamondsSelect").onClick.AddListener(() => {
            SelectTab("Diamonds");
        });

        GetButton("GearSelect").onClick.RemoveAllListeners();
        GetButton("GearSelect").onClick.AddListener(() => {
            SelectTab("Gear");
        });
    }

    private void HideAllTabs() {
        tab_coins.SetActive(false);
        tab_diamonds.SetActive(false);
        tab_gear.SetActive(false);
        tab_scrolls.SetActive(false);
        tab_free.SetActive(false);

        // Recycling the children of every container before hiding it means each tab switch
        // rebuilds its rows from scratch.
        foreach(var tab in tabRenders) {
            tab.Value.transform.RecycleChildren();
            tab.Value.SetActive(false);
        }
    }

    private void SelectTab(string tab) {
        HideAllTabs();
        // A name missing from the map makes the dictionary indexer throw KeyNotFoundException.
        tabRenders[tab].SetActive(true);
        
        // Reload
        if(tab == "Coins") LoadCoins();
        else if(tab == "Diamonds") LoadDiamonds();
        else if(tab == "Gear") LoadGear();

        // The heading is the lower-cased tab name run through the T() extension, e.g. "coins".
        SetLabel("Text_Shop", tab.ToLower().T());
    }

}
