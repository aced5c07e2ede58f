/*
 * Shows the player's card collection, with a tab that switches to a gear panel. OnShow localizes
 * the labels, fills in the active, passive and triggered card counts, and starts on the cards
 * panel. SubscribeEvents wires the tab and shop buttons and refreshes the counts whenever a card
 * pack is opened. Both the back event and the close button go to the Shop view. The Free button
 * plays a rewarded ad and then opens a CardPack view with a pack built from "booster_pack_3".
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using EltaDex.Pool;
using EltaDex.Economy;
using EltaDex.Statistics;

using TMPro;

using DashLegends;

public class CardsView : BaseView, IGameEvent {

    public GameObject cardsView;
    public GameObject gearView;    

    public override void OnShow(object data) {
        SetLabel("CardsTitle"    , L.T("home_cards"));
        SetLabel("MoreCardsLabel", L.T("more_cards"));

        SetLabel("Text_Free", L.T("free_cards"));

        UpdateCardsQty();
        ShowCards();

        OverrideOnBackButton = true;
    }

    // local events only
    public override void SubscribeEvents() {

        // CardPackView emits CARDPACK_OPENED when its animation ends, so the counts here update
        // after a pack is opened.
        this.On<ShopEvent>("CARDPACK_OPENED", e => {
            UpdateCardsQty();
        });

        
        // just so that you can get to the shop overlay from here as well
        GetButton("Button_Gear").onClick.RemoveAllListeners();
        GetButton("Button_Gear").onClick.AddListener(ShowGear);
        
        GetButton("Button_Cards").onClick.RemoveAllListeners();
        GetButton("Button_Cards").onClick.AddListener(ShowCards);
        GetButton("Button_Shop").onClick.RemoveAllListeners();
        GetButton("Button_Shop").onClick.AddListener(ShowShop);

        // The back event leads to the same Shop transition as OnButton_Close.
        this.On<UIEvent>("BACK_BUTTON", e => {
            ViewManager.TransitionTo("Shop");
        });
    }

    void ShowGear(){
        cardsView.SetActive(false);
        gearView.SetActive(true);

        // The free-cards button is hidden on the gear panel and restored by ShowCards.
        GetButton("Button_Free").gameObject.SetActive(false);
        SetLabel("CardsTitle", L.T("gear_title"));
    }
    void ShowCards(){
        cardsView.SetActive(true);
        gearView.SetActive(false);

        GetButton("Button_Free").gameObject.SetActive(true);
        SetLabel("CardsTitle", L.T("home_cards"));
    }
     
    public override void OnButton_Close() {
        ViewManager.TransitionTo("Shop");
    }

    // Function to show the shop overlay
    public void ShowShop() {
        // "Gear" is passed to the ShopOverlay view as its show data.
        ViewManager.Show("ShopOverlay", "Gear");
    }

    public void OnButton_Free() {
        // The pack is created and shown only inside the ad's reward callback. The result of
        // OnBuyNewCardPack becomes the CardPack view's data, which CardPackView casts to a list of
        // card ids.
        UserEconomy.ShowIncentivizedAd(() => {
            VirtualItem booster = Store.GetItemByID("booster_pack_3");
            ViewManager.Show("CardPack", UserEconomy.OnBuyNewCardPack(booster));

            Analytics.SendActionEvent("RewardCards");
        });
    }

    public void UpdateCardsQty() {

        // Each label shows the number of owned cards of one SkillCardType.
        int active   = UserCards.TypeCount(SkillCardType.ACTIVE);
        int passive  = UserCards.TypeCount(SkillCardType.PASSIVE);
        int triggers = UserCards.TypeCount(SkillCardType.TRIGGERED);

        GetLabel("Text_ActiveCards").text = active.ToString();
        GetLabel("Text_PassiveCards").text = passive.ToString();
        GetLabel("Text_TriggeredCards").text = triggers.ToString();
    }
}
