/*
 * Adds a free-coins card ahead of the purchasable coin cards once the base scroll has populated
 * them, labeling it and showing the coin amount of the first gift in the "watch_ad" reward.
 */
using UnityEngine;
using EltaDex.Utils;
using EltaDex.Economy;

public class ShopCoinsCardScroll : ShopCardScroll
{
    public override void OnItemsPopulated()
    {
        FillFreeCoinsTab();
    }

    public void FillFreeCoinsTab()
    {
        GameObject shopItemGo = AddCard("ShopItem_freecoins");
        ShopVirtualItem shopItem = shopItemGo.GetComponent<ShopVirtualItem>();
        L.SetText(shopItem.Title, L.T("shop_free_coins"));
        L.SetText(shopItem.BuyButton.GetComponentInChildren<TMPro.TextMeshProUGUI>(), L.T("get_now"));

        Reward reward = Store.GetRewardById("watch_ad");
        RewardGift gift = reward.Gifts[0];
        shopItem.CurrencyAmount.text = "<sprite=\"icons\" index=6> " + gift.Amount.ToString();
        // Placed first among its siblings so it leads the list.
        shopItemGo.GetComponent<RectTransform>().SetAsFirstSibling();
    }    
}
