/*
 * Fills one real-money shop card from a store pack: localized title and description, coin amount,
 * market price and an optional best-value badge. It also wires the buy button to the market
 * purchase. While enabled it listens for successful receipts and sparkles only for the pack it was
 * last given in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EltaDex.Utils;
using Soomla.Store;
using EltaDex.Misc;

public class ShopInAppItem : MonoBehaviour, IGameEvent
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI CurrencyAmount;
    public TextMeshProUGUI Price;

    public Image itemIcon;
    public Button BuyButton;

    public RectTransform bestValueRect;
    public TextMeshProUGUI bestValueText;

    private string inAppItemID;

    public void OnEnable()
    {
        this.On("INAPP_RECEIPT_SUCCESS", (ShopEvent e) =>
        {
            if (e.itemInApp.ItemId != inAppItemID)
                return;

            UIEvent.Emit("SPARKLE_TAP", this.BuyButton.gameObject, ErrorCode.NONE);
        });
    }

    public void OnDisable()
    {
        this.UnsubscribeAll();
    }

    /// <summary>
    /// Expects a currency pack bought through the market; its id is kept for receipt matching.
    /// </summary>
    public void Init(PurchasableVirtualItem item, string category)
    {
        var inAppItem = item as VirtualCurrencyPack;
        inAppItemID = inAppItem.ItemId;
        var purchase = (PurchaseWithMarket)item.PurchaseType;
        MarketItem marketItem = purchase.MarketItem;

        Title.text = L.T(item.ItemId + "_title");
        if (Description != null)
        {
            Description.text = L.T(item.ItemId + "_description", marketItem.MarketDescription);
        }
        if (CurrencyAmount != null)
        {
            CurrencyAmount.text = "<sprite=\"icons\" index=4> " + inAppItem.CurrencyAmount.ToString();
        }

        // The price arrives in micros: 1990000 becomes 1.99 and is shown after the currency code
        // with two decimals.
        long micros = marketItem.MarketPriceMicros;
        double marketPrice = micros / 1000000.0;
        Price.text = marketItem.MarketCurrencyCode + string.Format(" {0:F2}", marketPrice);

        // A non-empty pack description is used as a localization key for the best-value badge;
        // otherwise the badge is hidden, which also resets a reused card.
        string description = inAppItem.Description;
        if (!string.IsNullOrEmpty(description))
        {
            bestValueRect.gameObject.SetActive(true);
            bestValueText.text = L.T(description);
        }
        else
        {
            bestValueRect.gameObject.SetActive(false);
        }

        itemIcon.sprite = UISprites.Get("Shop", "shop_" + item.ItemId);


        // Clearing listeners first keeps a reused card from firing several purchases per click.
        BuyButton.onClick.RemoveAllListeners();
        BuyButton.onClick.AddListener(() =>
        {
            StoreInventory.BuyItem(item.ItemId);
        });
    }
}
