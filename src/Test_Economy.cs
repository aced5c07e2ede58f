/*
 * Sets up the game's Store and the Soomla store, then compiles a Lua store definition read from
 * streaming assets. Soomla purchase callbacks arrive through static StoreEvents, which are
 * subscribed only while this component is enabled. Each finished market purchase becomes a
 * currency grant in Store, and as Store's events handler the component mirrors the diamonds
 * balance into a UI text.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using Soomla.Store;
using EltaDex.Economy;
using DashLegends;
using UnityEngine.UI;

public class Test_Economy : MonoBehaviour, IStoreEvents {

    public const int LEVEL = 6;

    void Start () 
    {         
        // The handler is assigned before Store.Init, so any callbacks raised during initialisation
        // already reach this component.
        Store.EventsHandler = this;
        Store.Init(new LuaStoreInventory());

        SoomlaStore.Initialize(new LuaSoomlaStoreData());

        //Firstly load our script 
        string path = Application.streamingAssetsPath + "/store-data.lua";
        // When the file is absent, both stores remain initialised but no Lua store data is
        // compiled.
        if (!File.Exists(path))
        {
            Debug.Log("The source file doesn't exists");
            return;
        }

        string sourceCode = File.ReadAllText(path);

        LuaMap.Compile(sourceCode);
    }

    public void BuyDiamonds(string itemID)
    {
        StoreInventory.BuyItem(itemID);
    }

    // Update is called once per frame
    void Update () {
		
	}

    //
    // Purchases
    //

    void OnEnable()
    {
        StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchaseStarted += OnMarketPurchaseStarted;
        StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCancelled;
        StoreEvents.OnMarketPurchase += OnMarketPurchase;
    }

    /// <summary>
    /// Removes exactly the handlers added in OnEnable, so the static events stop calling a disabled
    /// or destroyed component.
    /// </summary>
    void OnDisable()
    {
        StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
        StoreEvents.OnMarketPurchaseStarted -= OnMarketPurchaseStarted;
        StoreEvents.OnMarketPurchaseCancelled -= OnMarketPurchaseCancelled;
        StoreEvents.OnMarketPurchase -= OnMarketPurchase;
    }

    /** Handling of status callbacks */
    public void OnSoomlaStoreInitialized()
    {
        Debug.Log("-- Soomla Store Initialized");
    }

    public void OnMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
        Debug.Log(" -- Started Purchase: " + pvi.ItemId);
    }

    public void OnMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) 
    {
        Debug.Log(" -- Finished Purchase: " + pvi.ItemId);
        string productId = pvi.ItemId;
        // Product ids are read as currency, underscore, amount: "diamonds_100" gives currency
        // "diamonds" and amount 100. An id without an underscore makes the [1] index throw, and a
        // non-numeric amount makes int.Parse throw, so in either case nothing is given.
        string currencyID = productId.Split('_')[0];
        string amount = productId.Split('_')[1];

        Debug.Log("CurrencyID: " + currencyID);
        Debug.Log("Amount:" + int.Parse(amount));

        Store.Give(currencyID, int.Parse(amount));
    }

    public void OnMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
    }

    public void OnNewItemAdded(EltaDex.Economy.VirtualItem itemAdded)
    {
        Debug.Log("New Item added: " + itemAdded);
    }

    public void OnItemBalanceUpdated(string itemID, int newBalance)
    {
        if(itemID == "diamonds")
        {
            // diamondsText must be assigned in the Inspector, and only the "diamonds" item updates
            // it.
            diamondsText.text = newBalance.ToString();
        }

        Debug.Log("Item: " + itemID + " balance: " + newBalance);
    }
        
    public void OnPurchaseCompleted(string itemID, int amount)
    {
        Debug.Log("Purchase Completed: " + itemID + " amount: " + amount);
    }

    public void OnPurchaseFailed(string itemID, StoreErrorCode errorCode)
    {
        Debug.Log("Purchase Failed: " + errorCode);
    }
    
    public void OnRewardGive(Reward r)
    {
    }

    public void OnGiftGive(RewardGift r)
    {

    }

    public Text diamondsText;
}
