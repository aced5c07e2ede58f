/*
 * Fills one in-game-currency shop card from a purchasable item and lets its buy button spend the
 * player's balance. While enabled it listens for successful purchases. When the event carries the
 * same item object passed to Init, it pulses the icon and, for coin items, sparkles the button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using EltaDex.Utils;
using EltaDex.Misc;
using EltaDex.Economy;
using DG.Tweening;

public class ShopVirtualItem : MonoBehaviour, IGameEvent
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI CurrencyAmount;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Price;

    public Image itemIcon;
    public Button BuyButton;

    PurchasableItem item;

    public void OnEnable()
    {
        this.On("ITEM_PURCHASE_SUCCESS", (ShopEvent e) =>
        {
            PurchasableItem purchasableItem = (PurchasableItem)e.item;
            // Casting both sides to object compares references, bypassing any == overload, so only
            // the exact instance from Init matches.
            if ((object)purchasableItem != (object)item)
                return;

            // Scales up to 1.2 over 0.2 s, then back to 1 over 0.2 s, 0.4 s in all.
            Sequence seq = DOTween.Sequence();
            seq.Append(itemIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f));
            seq.Append(itemIcon.transform.DOScale(new Vector3(1, 1, 1), 0.2f));
            seq.Play();

            if (purchasableItem.ItemID.Contains("coins"))
            {
                UIEvent.Emit("SPARKLE_TAP", this.BuyButton.gameObject);
            }
        });
    }

    public void OnDisable()
    {
        this.UnsubscribeAll();
    }

    public void Init(PurchasableItem item, string category)
    {
        this.item = item;
        L.SetText(Title, L.T(item.ItemID + "_title"));

        if (Description != null)
        {
            L.SetText(Description, L.T(item.ItemID + "_description", item.ItemID));
        }
        if(CurrencyAmount != null)
        {
            // When this field is set, the item must be a CurrencyPackPI for the cast to succeed.
            L.SetText(CurrencyAmount, "<sprite=\"icons\" index=6> " + ((CurrencyPackPI)item).Amount.ToString());
        }

        // Sprite index 6 for "coins" and 4 for any other currency, the same choice the character
        // panel makes.
        int icon_cost = (item.CurrencyID == "coins") ? 6 : 4;
        Price.text = "<sprite=\"icons\" index=" + icon_cost + "> " + item.Price;
        itemIcon.sprite = UISprites.Get("Shop", "shop_" + item.ItemID);

        BuyButton.onClick.RemoveAllListeners();
        BuyButton.onClick.AddListener(() =>
        {
            // The listener reads this.item at click time, so it follows the latest Init; an
            // unaffordable item is only logged and not bought.
            if (!this.item.CanAfford())
            {
                Debug.Log("SHOW CAN'T AFFORD HERE");
                return;
            }
            Store.Buy(this.item.ItemID, 1);
        });
    }
}
