using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;
using EltaDex.Utils;
using EltaDex.Economy;

public class StarterPackButton : View {
	
	/// <summary>
	/// This default is used unless PlayerPrefs holds a different pack id under STARTER_PACK_ID_KEY.
	/// </summary>
	public static string OFFER_PACK_ID = Globals.STARTER_PACK_MEN;

	public Button showOfferButton;
	public TextMeshProUGUI expireTime;
	public TextMeshProUGUI offerName;

	/// <summary>
	/// Renders the player UI
	/// </summary>
	public override void OnViewShow() {

		L.SetText(offerName, L.T("offer_special", "Special Offer"));
		GameEvent.On(this, "LANGUAGE_CHANGE", (ClientEvent e) => {
			L.SetText(offerName, L.T("offer_special", "Special Offer"));
		});

		// The button stays hidden until Init confirms the offer applies.
		gameObject.SetActive(false);//hide until we show

		if (DashLegends.UserEconomy.ITEMS_REFRESHED) {
			//Check immediately
			Init();
		} else {
			//Wait until we know for sure if user bought item
			GameEvent.Once(this, "INAPP_ITEMS_REFRESHED", (ShopEvent e) => {
				Init();
			});
		}
	}

	public void Init() {

		bool show = ShouldShow();
		// When the offer should not show, the button stays hidden and none of the timers or events
		// are set up.
		if (show == false) return;

		gameObject.SetActive(show);

		// ShouldShow ran before this line, so it checked the earlier OFFER_PACK_ID.
		OFFER_PACK_ID = PlayerPrefs.GetString(Globals.STARTER_PACK_ID_KEY, OFFER_PACK_ID);
		
		expireTime.text = string.Empty;

		// The timer ticks every second without end, and the trailing OnStep fills the countdown
		// straight away instead of one second later.
		Timer.Create(1.0f, -1).OnStep(()=> {
			TimeSpan remainTime = TimeService.GetExpireTimespan(OFFER_PACK_ID);
			if (remainTime.TotalSeconds < 0) {
				//expired
				HideButton();
			} else {
				expireTime.text = remainTime.ExpiringString();				
			}
		}).Owner(this).Start().OnStep();
		
		GameEvent.On(this, "INAPP_RECEIPT_SUCCESS", (ShopEvent e) => {
			string bought_offer = PlayerPrefs.GetString("BuyOfferPackIDKey", string.Empty);
			// Only the purchase of this pack hides the button; the stored id is then cleared so it
			// is handled only once.
			if (bought_offer != OFFER_PACK_ID)
				return;
			PlayerPrefs.SetString("BuyOfferPackIDKey", string.Empty);

			//Hide the starter pack
			HideButton();

		});

		GameEvent.On(this, "VIEW_HIDING", (UIEvent e) => {  
			// The button pulses when the Offer view closes, drawing attention back to it.
			if (e.viewName == "Offer")
				transform.DOPunchScale(Vector3.one * 0.4f, 0.2f, 5, 0.2f);
		});
			
		showOfferButton.onClick.RemoveAllListeners();
		showOfferButton.onClick.AddListener(ShowOffer);


		InitBigOfferShow();

		InitTimer();
	}
	
	public void ShowOffer() {

		if(!ConnectionIntegrity.IsOnlineWithDialog())
			return;

		EltaDex.Statistics.Analytics.SendActionEvent("ShowStarterPack");//setup analytics event
		ViewManager.Show("Offer", OFFER_PACK_ID);//Show it
	}

	public void HideButton() {
		gameObject.SetActive(false);
		Timer.StopOwnedBy(this);
	}

	public override void OnViewHide() {
		Timer.StopOwnedBy(this);
		GameEvent.UnsubscribeAll(this);
	}

	/// <summary>
	/// Should we show the starter pack? 
	/// Checks if it exists, if enough games were played, if it has no balance and if it has not expired
	/// </summary>
	/// <returns><c>true</c> if this instance should show starter offer; otherwise, <c>false</c>.</returns>
	public bool ShouldShow() {

		//Ensure that the item exists
		if (Store.GetItemByID<OfferPack>(OFFER_PACK_ID) == null)
			 return false;
		
		if (DashLegends.User.Current == null) 
			return false;
		
		// The offer appears only after at least 3 played games.
		if (DashLegends.User.Current.analytics.games_played < 3) 
			return false;

		if (Store.GetItemBalance(OFFER_PACK_ID) > 0)
			return false;

		if (TimeService.HasExpired(OFFER_PACK_ID)) return false;

		return true;		
	}

	public void InitBigOfferShow() {
		// The full offer opens automatically once per user and pack; the PlayerPrefs key records
		// that it was seen.
		if (PlayerPrefs.HasKey(DashLegends.User.Current.id + "_" + OFFER_PACK_ID + "_seen")) return;
		ViewManager.Show("Offer", OFFER_PACK_ID);
		PlayerPrefs.SetInt(DashLegends.User.Current.id + "_" + OFFER_PACK_ID + "_seen", 1);
	}

	//Timer for this pack
	public void InitTimer() { 
		// An existing expiry timer is kept, so reopening the view does not reset the countdown.
		if (TimeService.HasTimer(OFFER_PACK_ID)) return;
		OfferPack pack = Store.GetItemByID<OfferPack>(OFFER_PACK_ID);
		// HoursUntilExpire becomes hours, so 48 gives a 2-day TimeSpan.
		TimeService.Add(OFFER_PACK_ID, new TimeSpan(pack.HoursUntilExpire, 0,0));
	}


}
