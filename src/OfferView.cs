/*
 * Shows one offer pack in a modal. OnShow looks the pack up by the string id it receives and fills
 * a grid with pooled reward items. It also shows the offer's store price next to the price of the
 * smallest regular diamond pack that gives more diamonds than the gifts hold, plus an optional
 * countdown and a downloaded feature image. Shop events subscribed in OnShow drive the purchase
 * flow: each one updates a fading status dialog and locks or unlocks the canvas, and the matching
 * receipt closes the view a second later. PopulatePackRewards must run before UpdateRealPrice
 * because it builds totalDiamonds. OnHide stops this view's timers and returns the pooled items.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;
using EltaDex.Pool;
using EltaDex.Economy;
using EltaDex.Utils;
using DG.Tweening;

public class OfferView : ModalView
{
    /// <summary>
    /// Reward items taken from AssetPool for the current pack; OnHide recycles each one and clears
    /// the list.
    /// </summary>
    List<GameObject> giftsGO = new List<GameObject>();

    public CanvasGroup purchaseStatusDialog;
    /// <summary>
    /// Built on first use with auto-kill off, so later status messages restart the same fade
    /// instead of creating new ones.
    /// </summary>
    Tweener purchaseStatusTween;

    public RectTransform grid;
    public RawImage offerFeature;

    public override void InitGUI()
    {
        //set language labels
        SetLabel("Text_Cancel", L.T("button_cancel"));
        SetLabel("Text_PrizeGridTitle", L.T("offer_you_get"));
        SetLabel("Text_ThankYou", L.T("offer_thank_you"));
        SetLabel("Text_ExpireTitle", L.T("offer_expire_title"));
    }

    public RectTransform expireContainer;

    OfferPack pack;
    /// <summary>
    /// Diamond value of the pack's gifts, reset and summed by PopulatePackRewards and read by
    /// UpdateRealPrice to choose the comparison pack.
    /// </summary>
    int totalDiamonds;

    public void OnButton_Buy()
    {
        // The result of the purchase arrives later through the INAPP_ events subscribed in OnShow.
        StoreInventory.BuyItem(pack.ProductID);
    }

    public override void OnShow(object data)
    {
        // Reapplies the fixed labels if the language changes while the view is open.
        this.On<ClientEvent>("LANGUAGE_CHANGE", e => InitGUI());

        string id = data as string;
        // Data that is not a string leaves the view as it was, with no handlers beyond the
        // language one.
        if (id == null) return;

        pack = Store.GetItemByID<OfferPack>(id);
        if (pack == null)
        {
            Debug.LogError("Could not find offer pack with ID: " + id);
            return;
        }

        PlayerPrefs.SetString("BuyOfferPackIDKey", pack.ItemID);

        // Resets the visibility that a successful purchase changes, where the thank-you text is
        // shown and the buy and close buttons are hidden.
        GetLabel("Text_ThankYou").gameObject.SetActive(false);
        GetButton("Button_Buy").gameObject.SetActive(true);
        GetButton("Button_Close").gameObject.SetActive(true);

        this.On<ShopEvent>("INAPP_PURCHASE_STARTED", e =>
        {
            // Input stays locked while the store processes the purchase.
            SetCanvasInteractable(false);
            ShowStatusAndHide(L.T("purchase_progress", "PURCHASE IN PROGRESS.."), true);
        });

        this.On<ShopEvent>("INAPP_PURCHASE_FAILED", e =>
        {
            // Unlocked again so the player can retry or close.
            SetCanvasInteractable(true);
            ShowStatusAndHide(L.T("purchase_failed", "PURCHASE FAILED.."), true);
        });

        this.On<ShopEvent>("INAPP_PURCHASE_SUCCESS", e =>
        {
            SetCanvasInteractable(false);
            // Stays locked until the receipt event below unlocks it.
            ShowStatusAndHide(L.T("purchase_verify", "VERIFYING PURCHASE.."), true);
        });

        this.On<ShopEvent>("INAPP_RECEIPT_SUCCESS", e =>
        {
            //only if receipt is for both purchased events
            if (e.itemInApp.ItemId != pack.ProductID) return;

            SetCanvasInteractable(true);
            // Uses the default hide argument, which is true, so this message fades out too.
            ShowStatusAndHide(L.T("purchase_success", "PURCHASE SUCCESSFUL.."));

            //tehnical purchase event for diamonds currency
            //it handles ALL diamonds purchases for analytic purposes
            ShopEvent.Emit("PURCHASE_DIAMONDS");

            GetLabel("Text_ThankYou").gameObject.SetActive(true);
            GetButton("Button_Buy").gameObject.SetActive(false);
            GetButton("Button_Close").gameObject.SetActive(false);
            // Closes the view after one second; the buttons stay hidden until then so it cannot be
            // closed or bought twice.
            Timer.Wait(1, OnButton_Close).Start();
        });

        SetLabel("Text_Header", L.T(this.pack.ItemID + "_title"));
        PopulatePackRewards(this.pack);
        UpdateOfferInAppPrice(this.pack);
        // Depends on totalDiamonds, which PopulatePackRewards has just computed.
        UpdateRealPrice();
        UpdateFeatureImage(this.pack);

        //make timed offer
        if (pack.HoursUntilExpire > 0)
        {
            expireContainer.gameObject.SetActive(true);

            // Owned by this view, so Timer.StopOwnedBy in OnHide ends it. Each step asks
            // TimeService for the remaining time instead of counting down locally.
            Timer.Create(1, -1)
                .OnStep(() =>
                {
                    var time = TimeService.GetExpireTimespan(pack.ItemID);
                    SetLabel("Text_ExpireTime", ExtensionMethods.ExpiringString(time));
                })
                .Owner(this)
                .Start()
                .OnStep(); //immediately show first step
        }
        else
        {
            expireContainer.gameObject.SetActive(false);
        }

    }

    public override void OnHide()
    {
        //stop all timers created by this view
        Timer.StopOwnedBy(this);

        for (int i = 0; i < giftsGO.Count; i++)
        {
            AssetPool.Recycle(giftsGO[i]);
        }
        giftsGO.Clear();
    }

    /// <summary>
    /// Shows what the offer's diamonds would cost through regular packs. It takes every purchasable
    /// item whose id lacks "offer" and sorts them by currency amount, with non-currency items
    /// counting as 0. It then walks the diamond packs, keeping the latest one, and stops at the
    /// first that exceeds totalDiamonds. For example, with packs of 100, 500 and 1000 and
    /// totalDiamonds 600, the walk ends on 1000. If no pack exceeds the total, the largest is used;
    /// if there are no diamond packs, the label is left unchanged.
    /// </summary>
    void UpdateRealPrice()
    {
        VirtualCurrencyPack targetPack = null;

        //get all diamonds packs sorted
        List<PurchasableVirtualItem> packs = new List<PurchasableVirtualItem>();
        foreach (var item in StoreInfo.PurchasableItems)
        {
            if (item.Value.ItemId.Contains("offer"))
                continue;

            packs.Add(item.Value);
        }
        packs.Sort((itemA, itemB) =>
        {
            VirtualCurrencyPack packA = itemA as VirtualCurrencyPack;
            VirtualCurrencyPack packB = itemB as VirtualCurrencyPack;
            int amountA = packA == null ? 0 : packA.CurrencyAmount;
            int amountB = packB == null ? 0 : packB.CurrencyAmount;
            return amountA.CompareTo(amountB);
        });

        //iterate all packs and try to find how much would one pay to otain XXX diamonds
        for (int i = 0; i < packs.Count; i++)
        {
            VirtualCurrencyPack thePack = packs[i] as VirtualCurrencyPack;
            if (thePack == null || thePack.CurrencyItemId != "diamonds")     // only diamond packs
                continue;

            //target is to find pack with amount greater than total gift diamonds amount
            //if gift diamonds count is 5000, testPrices would be like
            //1,2,4,6,12,27 ... for packs 50,100,200,300,500+
            //1,2,6,15,30 ... for packs 100,200,500,1000+
            //it will enumerate all diamond packs and pick the nearest one giving greater amount than needed (this will imply only 1 iterate in test [XX+] pack)
            targetPack = thePack;
            // The test is strictly greater: with totalDiamonds 500 and a 500 pack, the next larger
            // pack is chosen.
            if (thePack.CurrencyAmount > totalDiamonds) break;
        }

        if (targetPack == null) return;

        SetLabel("Text_RealPrice", GetPriceFromSoomlaPack(targetPack));
    }


    void UpdateOfferInAppPrice(OfferPack pack)
    {
        // A missing product, or one that is not a VirtualCurrencyPack, is logged and leaves the
        // price label unchanged.
        var purchaseItem = StoreInfo.GetItemByItemId(pack.ProductID) as VirtualCurrencyPack;

        if (purchaseItem == null)
        {
            Debug.LogError("Did not find In-App item with ID: " + pack.ProductID);
            return;
        }

        SetLabel("Text_OfferPrice", GetPriceFromSoomlaPack(purchaseItem));
    }

    public string GetPriceFromSoomlaPack(VirtualCurrencyPack pack)
    {
        // Requires a pack bought through the market; any other purchase type makes this cast
        // throw.
        var market = ((PurchaseWithMarket)pack.PurchaseType).MarketItem;

        long price = market.MarketPriceMicros;
        // Converts micros to whole units, so 1990000 becomes 1.99 and the result reads as the
        // currency code followed by " 1.99".
        double priceInMillions = price / 1000000.0;
        return market.MarketCurrencyCode + string.Format(" {0:F2}", priceInMillions);
    }


    void PopulatePackRewards(OfferPack pack)
    {
        // Reset on each call, since OnShow repopulates every time the view opens.
        totalDiamonds = 0;

        //destroy all children
        grid.DestroyChildren();

        // Gifts are sorted by id text; an id that matches no case gets no grid item and adds
        // nothing to totalDiamonds.
        for (int i = 0; i < pack.gifts.Count; i++)
        {
            var gift = pack.gifts[i];

            //rebuild pack rewards
            if (gift.ItemID.Contains("character") || gift.ItemID.Contains("pet_"))
            {
                AddCharacterGift(gift);
            }
            else if (gift.ItemID.Contains("booster_card"))
            {
                AddBoosterCards(gift);
            }
            else if (gift.ItemID == "coins" || gift.ItemID == "diamonds")
            {
                AddCurrencyGift(gift);
            }
        }
    }

    #region Feature image

    void UpdateFeatureImage(OfferPack pack)
    {
        offerFeature.gameObject.SetActive(false);

        // An empty CustomImage means no feature image, and the image stays hidden from the line
        // above.
        if (pack.CustomImage == string.Empty)
            return;

        // CustomImage serves both as the download URL and as the cache key.
        if (Cache.Get(pack.CustomImage) == null)
        {
            StartCoroutine(DownloadImage(pack.CustomImage));
        }
        else
        {
            SetFeatureImageFromTexture(Cache.Get<Texture2D>(pack.CustomImage));
        }
    }

    void SetFeatureImageFromTexture(Texture2D tex)
    {
        // A download can finish after the view is hidden; the IsVisible check keeps it from
        // showing, although DownloadImage has already cached it.
        if (!IsVisible || tex == null) return;

        //just show the image - nothing else to resize
        offerFeature.gameObject.SetActive(true);
        offerFeature.texture = tex;
        offerFeature.color = Color.white;
    }

    IEnumerator DownloadImage(string url)
    {
        // The coroutine resumes once the request completes, whether it succeeds or fails.
        WWW w = new WWW(url);
        yield return w;

        //if error - keep the feature image hidden
        if (w.texture == null)
            yield break;

        // Cached under the URL so reopening this offer skips the download.
        Cache.Set(url, w.texture);
        SetFeatureImageFromTexture(w.texture);
    }

    #endregion

    #region Gifts

    void AddCharacterGift(RewardGift gift)
    {
        var go = AssetPool.Get("offer_character_item");
        go.transform.SetParent(grid, false);
        giftsGO.Add(go);

        var view = go.GetComponent<OfferItemView>();
        view.icon.sprite = UISprites.Get("Character", "icon_" + gift.ItemID);
        L.SetText(view.description, string.Format(L.T("offer_item_character_description"), L.T(gift.ItemID + "_title")));
        var item = Store.GetItemByID<PurchasableItem>(gift.ItemID);
        // Only diamond-priced characters add their price to totalDiamonds; characters priced in
        // other currencies are shown but not counted.
        if (item.CurrencyID == "diamonds")
        {
            totalDiamonds += item.Price;
        }
        view.price.text = item.Price.ToString();
        view.currencyIcon.sprite = UISprites.Get("Icons", "icon_currency_" + item.CurrencyID);
        go.SetActive(true);
    }

    void AddCurrencyGift(RewardGift gift)
    {
        // Coin gifts are displayed but do not count toward totalDiamonds.
        if (gift.ItemID == "diamonds")
        {
            totalDiamonds += gift.Amount;
        }

        var go = AssetPool.Get("offer_currency_item");
        go.transform.SetParent(grid, false);
        giftsGO.Add(go);

        var view = go.GetComponent<OfferItemView>();
        view.currencyIcon.sprite = UISprites.Get("Icons", "icon_currency_" + gift.ItemID);
        view.price.text = gift.Amount.ToString();
        L.SetText(view.description, string.Format(L.T("offer_item_" + gift.ItemID + "_description"), gift.Amount.ToString()));
        go.SetActive(true);
    }

    void AddBoosterCards(RewardGift gift)
    {
        var go = AssetPool.Get("offer_booster_card_item");
        go.transform.SetParent(grid, false);
        giftsGO.Add(go);

        var view = go.GetComponent<OfferItemView>();
        L.SetText(view.description, string.Format(L.T("offer_item_booster_cards_description"), gift.Amount.ToString()));
        var item = Store.GetItemByID<PurchasableItem>("booster_pack_9");
        view.currencyIcon.sprite = UISprites.Get("Icons", "icon_currency_" + item.CurrencyID);
        // Price per card comes from the nine-card booster pack and is rounded to a whole number; a
        // pack price of 90 and 4 cards gives 90 / 9 * 4 = 40.
        view.price.text = Mathf.Round(item.Price / 9.0f * gift.Amount).ToString();
        go.SetActive(true);
    }

    #endregion

    #region Purchase status

    /// <summary>
    /// Sets the dialog to full opacity with the message. When hide is true, it fades to 0 over 2
    /// seconds after a 0.3 second delay, reusing one tween that is created once and restarted,
    /// delay included, on later calls.
    /// </summary>
    public void ShowStatusAndHide(string statusMsg, bool hide = true)
    {
        purchaseStatusDialog.alpha = 1;
        SetLabel("Text_PruchaseStatus", statusMsg);

        if (!hide) return;

        //make twener which is hides the status dialog
        if (purchaseStatusTween == null)
        {
            purchaseStatusTween = purchaseStatusDialog
                .DOFade(0, 2)
                .SetDelay(0.3f)
                .SetAutoKill(false);
        }
        else
        {
            purchaseStatusTween.Restart(true);
        }
    }

    #endregion
}
