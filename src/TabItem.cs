/*
 * Renders one shop row and wires its buy button for one of three kinds of goods. In-game currency
 * packs and gear bought with game currency are charged through the game's store classes. Gear and
 * diamond packs sold for real money start a Soomla market purchase. For those, the item is granted
 * only in a handler listening for INAPP_RECEIPT_SUCCESS with a matching item id. Every setter
 * overwrites the row's icon, price, amount and description state, and handlers are removed when
 * the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using EltaDex.Economy;
using DashLegends;
using Debug = UnityEngine.Debug;
using EltaDex.Statistics;
using EltaDex.Utils;

public class TabItem : MonoBehaviour, IGameEvent {

    private Image icon;
    private Image iconUp;
    private TextMeshProUGUI title;
    private TextMeshProUGUI price;
    private TextMeshProUGUI amount;
    private TextMeshProUGUI description;
    private UI_Button buyButton;

    /// <summary>
    /// Builds a TextMeshPro sprite tag followed by a space. It uses index 6 for "coins" and index 4
    /// for any other currency id.
    /// </summary>
    private static string ToCurrencyIcon(string currencyID) {
        return $"<sprite=\"icons\" index={(currencyID == "coins" ? 6 : 4)}> ";
    }

	/// <summary>
	/// Looks up the child objects by name. The title field is not assigned here, so SetTitle leaves
	/// text unchanged unless it is set elsewhere.
	/// </summary>
	private void Awake ()
	{
        icon = gameObject.transform.Find("Icon").GetComponent<Image>();
        iconUp = gameObject.transform.Find("IconUp").GetComponent<Image>();
        description = gameObject.transform.Find("Description").GetComponent<TextMeshProUGUI>();
        amount = gameObject.transform.Find("Amount").GetComponent<TextMeshProUGUI>();
        price = gameObject.transform.Find("Price").GetComponent<TextMeshProUGUI>();
        buyButton = gameObject.GetComponent<UI_Button>();
    }

    private void OnDestroy() {
        // Drops every handler registered through On, so the receipt handlers end with the object.
        this.UnsubscribeAll();
    }

    public void SetCurrencyPackInfo(CurrencyPackPI item) {
        SetIcon(UISprites.Get("Shop", $"shop_{item.ItemID}"));
        SetPrice($"{ToCurrencyIcon(item.CurrencyID)}{item.Price}");
        // Currency packs hide the description, while SetDescription turns it back on for the other
        // kinds.
        if(description != null) description.gameObject.SetActive(false);
        SetAmount(item.Amount.ToString());
        buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(() => {
            // An unaffordable coin pack reopens the shop on the Diamonds tab instead of buying.
            if(!item.CanAfford()) {
                ViewManager.Show("ShopOverlay", "Diamonds");
                return;
            }
            Store.Buy(item.ItemID, 1);
        });
    }

    public void SetVirtualGearPackInfo(GearPack item) {
        SetIconUp(UISprites.Get("Shop", item.ItemID));
        SetPrice($"{ToCurrencyIcon(item.CurrencyID)}{item.Price}");
        SetAmount(string.Empty);
        SetDescription((item.ItemId+"_info").T());
        buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(() => {
            // An unaffordable gear pack reopens the shop on the Coins tab. Otherwise Give grants
            // it directly, with no market purchase.
            if(!item.CanAfford()) {
                ViewManager.Show("ShopOverlay", "Coins");
                return;
            }
            item.Give();
        });
    }

    public void SetGearPackInfo(Soomla.Store.SingleUseVG virtualGood) {
        // The Store.gear entry decides the path. Any currency other than "inapp" goes through the
        // in-game flow.
        var item = Store.gear.Find((gear) => gear.ItemId == virtualGood.ItemId);

        if(item.CurrencyID != "inapp") {
            SetVirtualGearPackInfo(item);
            return;
        } else {
            var market_item = ((Soomla.Store.PurchaseWithMarket) virtualGood.PurchaseType).MarketItem;

            long price = market_item.MarketPriceMicros;
            // Market prices are in micros. 1,990,000 micros with currency code "USD" is shown as
            // "USD 1.99".
            double amount = (double) price / 1e6;

            SetPrice(market_item.MarketCurrencyCode + String.Format(" {0:F2}",amount));
            SetIconUp(UISprites.Get("Shop", item.ItemID));
            SetAmount(string.Empty);
            SetDescription((item.ItemId+"_info").T());

            // The gear is granted only when a receipt event arrives for this item's id. Events for
            // other items are ignored.
            this.On<ShopEvent>("INAPP_RECEIPT_SUCCESS", (e) => {
                if(e.itemInApp.ItemId != item.ItemId)
                    return;
                Debug.Log(" -- Economy: Finished Purchase: "+item.ItemId);
                item.Give();
            });


            buyButton.onClick.RemoveAllListeners();
            // The button only starts the market purchase; granting waits for the receipt handler
            // above.
            buyButton.onClick.AddListener(() => {
                Soomla.Store.StoreInventory.BuyItem(item.ItemId);
            });
        }
    }

    public void SetPurchasableVirtualItemInfo(Soomla.Store.PurchasableVirtualItem item) {
        var pack = item as Soomla.Store.VirtualCurrencyPack;

        var inAppItemID = pack.ItemId;
        var market_item = ((Soomla.Store.PurchaseWithMarket) item.PurchaseType).MarketItem;

        SetTitle((item.ItemId+"_title").T());
        SetDescription(string.Empty);
        // The amount uses sprite index 4, the same one ToCurrencyIcon gives non-coin currencies.
        SetAmount("<sprite=\"icons\" index=4> "+pack.CurrencyAmount);

        long price = market_item.MarketPriceMicros;
        double amount = (double) price / 1e6;

        SetPrice(market_item.MarketCurrencyCode + String.Format(" {0:F2}",amount));
        SetIcon(UISprites.Get("Shop", $"shop_{item.ItemId}"));

        // On a matching receipt, the pack's currency is credited and logged to analytics, then
        // purchases are synced and PURCHASE_DIAMONDS is emitted.
        this.On<ShopEvent>("INAPP_RECEIPT_SUCCESS", (e) => {
            if(e.itemInApp.ItemId != inAppItemID)
                return;
            Debug.Log(" -- Economy: Finished Purchase: "+pack.CurrencyAmount+" "+pack.CurrencyItemId);
            Store.Give(pack.CurrencyItemId, pack.CurrencyAmount);
            Analytics.Resource("source", "HardCurrency", pack.ItemId, pack.CurrencyAmount, pack.CurrencyItemId);
            UserEconomy.SyncInAppPurchases();
            ShopEvent.Emit("PURCHASE_DIAMONDS");
        });

        buyButton.onClick.RemoveAllListeners();
		buyButton.onClick.AddListener(() => {
            Soomla.Store.StoreInventory.BuyItem(item.ItemId);
        });
    }

    /// <summary>
    /// SetIcon and SetIconUp are exclusive: each shows its own image and hides the other.
    /// </summary>
    public void SetIcon(Sprite image) {
        icon.sprite = image;
        icon.gameObject.SetActive(true);
        iconUp.gameObject.SetActive(false);
    }

    public void SetIconUp(Sprite image) {
        iconUp.sprite = image;
        icon.gameObject.SetActive(false);
        iconUp.gameObject.SetActive(true);
    }

    public void SetTitle(string title) {
        if(this.title == null) return;
        this.title.text = title;
    }

    public void SetDescription(string description) {
        if(this.description == null) return;
        // The "--" and "{diamond_icon}" tokens are swapped for sprite tags. The object is shown
        // even when the resulting text is empty.
        description = description.Replace("--", "<sprite=\"icons\" index=2>");
        description = description.Replace("{diamond_icon}", ToCurrencyIcon("diamonds"));
        this.description.text = description;
        this.description.gameObject.SetActive(true);
    }

    public void SetPrice(string price) {
        if(this.price == null) return;
        this.price.text = price;
    }

    public void SetAmount(string amount) {
        if(this.amount == null) return;
        this.amount.text = amount;
    }

}
