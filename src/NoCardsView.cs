/*
 * Offers three ways forward when the player has no cards: a rewarded ad for a free booster pack,
 * the shop's card-pack tab, or the race lobby. Each option closes the NoCards view first.
 */
using DashLegends;
using EltaDex;
using EltaDex.Economy;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;

public class NoCardsView : ModalView {

	public override void OnViewInit() {
		SetLabel("Text_Message", L.T("nocards_text"));
		SetLabel("Text_Free", L.T("nocards_free"));
		SetLabel("Text_Buy", L.T("nocards_buy"));
		SetLabel("Text_Race", L.T("button_race"));
	}

	public void OnButton_Free()
	{
		// The pack is granted only from the callback passed to ShowIncentivizedAd.
		UserEconomy.ShowIncentivizedAd(() =>
		{
			ViewManager.Hide("NoCards");
			var item = Store.GetItemByID("booster_pack_3");
			var itemCards = UserEconomy.OnBuyNewCardPack(item);
			ViewManager.Show("CardPack", itemCards);
			EltaDex.Statistics.Analytics.SendActionEvent("RewardNoCards");
		});
	}

	public void OnButton_Shop()
	{
		EltaDex.Statistics.Analytics.SendActionEvent("ShopFromNoCards");
		ViewManager.Hide("NoCards");
		ShopView.ShopTab("Cardpacks");
	}

	public void OnButton_Race()
	{
		ViewManager.Hide("NoCards");
		bool isLQ = DeviceInfo.IsLowProfile;
		ViewManager.TransitionTo("Lobby", null, isLQ);
	}
}
