using System.Collections.Generic;
using UnityEngine;
using EltaDex.Economy;
using TMPro;
using DG.Tweening;
using EltaDex.Misc;
using EltaDex.Utils;

public class CharactersView : BaseView {

	List<ShopItemCarrousel> selectors = new List<ShopItemCarrousel>();
	List<ShopCharacterPreview> previews = new List<ShopCharacterPreview>();
    string currentCharacterID;
    string currentPetID;

    bool userChangedInventory;

	public override void OnViewInit() {

		//Init selectors
		ShopItemCarrousel[] finds = GetComponentsInChildren<ShopItemCarrousel>(true);
		for (int i = 0; i < finds.Length; i++) {
			selectors.Add(finds[i]);
			finds[i].Init();
		}

		// Without the true argument, inactive previews are not found, unlike the selectors.
		ShopCharacterPreview[] preveiws = GetComponentsInChildren<ShopCharacterPreview>();
		for (int j = 0; j < preveiws.Length; j++) {
			previews.Add(preveiws[j]);
			preveiws[j].InitPreview();
		}
	}
	
    public override void SubscribeEvents() {
		GameEvent.On<ShopEvent>(this, "ITEM_SELECTED", (e) => {
			if (e.view != "Characters") return;

			CharacterSelected(e.inventoryCategory, e.inventoryID);
		});

		GameEvent.On<ShopEvent>(this, "ITEM_PURCHASE_SUCCESS", (e) => {
			if (e.item.Category == "character" || e.item.Category == "pet") {
				CharacterSelected(e.item.Category, e.item.ItemID);
			}
		});

		GameEvent.On<UIEvent>(this, "BACK_BUTTON", (e) => {
			OnButton_Close();	
		});
	}

	private bool m_raceButtonPressed = false;

	/// <summary>
	/// Shows this view
	/// </summary>
	public override void OnShow(object data) {

		EltaDex.Audio.ResetListener();

		m_raceButtonPressed = false;
        userChangedInventory = false;
		LoadingScreen.Hide();
		
		//Hide buttons
		GetButton("Button_DevRace").gameObject.SetActive(Globals.ISDEVELOPER);
		GetButton("Button_BuyCharacter").gameObject.SetActive(false);
		GetButton("Button_BuyPet").gameObject.SetActive(false);

		SetLabel("CharacterBuyNowLabel", L.T("buy_now"));
		SetLabel("PetBuyNowLabel", L.T("buy_now"));

		SetLabel("RaceLabel", L.T("race_btn"));
		SetLabel("FriendRaceLabel", L.T("friend_race_btn"));
		SetLabel("OfflineRaceLabel", L.T("offline_race_btn"));

		InitCharacterCarrousels();			
		// Currency is shown only after the buy labels are set.
		ViewManager.Show("Currency");//Must be after "BuyNow" setLabel

		CheckAutoPlay();

		if(DashLegends.UserPolicy.OfferUsernameChange)
		{
			//show a popup that explains that the username can be changed
			ViewManager.Show("ChangeUsernameOffer");
		}

		//show the 'rate us' popup
		if(DashLegends.UserPolicy.ShouldShowRateUs())
		{
			ViewManager.Show("RatePopup");
		}

		//Let's check if we have any quests to complete
		DashLegends.UserRequests.PollForRequests();
	}
	
	/// <summary>
	/// Checks Automatic play
	/// </summary>
	public void CheckAutoPlay() {
		if (!Globals.AUTOPLAY)
			return;

		Timer.Wait(3.0f).Tag("CheckAutoPlay").Owner(this).OnComplete(()=> {
			if (ViewManager.CurrentViewName != "Characters")
				return;
			ViewManager.TransitionTo("Lobby", null, DeviceInfo.IsLowProfile);
		}).Start();
	}
	
	/// <summary>
	/// Inits the character carrousels.
	/// </summary>
	public void InitCharacterCarrousels() {

		//Set the selected carrousel item to the characters we had last time we came here
        currentPetID = "pet_" + DashLegends.User.Current.pet_id;
        // The "character_" and "pet_" prefixes are added to stored ids to form store item ids;
        // CharacterSelected removes them again.
        currentCharacterID = "character_" + DashLegends.User.Current.inventory;
		
		for (int i = 0; i < selectors.Count; i++) {
			selectors[i].SetDefaultSelected((selectors[i].ItemsCategory == "character") ? currentCharacterID : currentPetID);
			selectors[i].InitDefault();
		}
	}
	
	/// <summary>
	/// Called when the view has shown a frame after transitioning out
	/// Good for doing deferred animations
	/// </summary>
	public override void OnViewAfterShow() {
		//Apply the default preview
        ShopEvent.Emit("ITEM_SELECTED", null, null, null, currentCharacterID, "character", "Characters", null, null, 0, StoreErrorCode.NONE);
		// Emitting ITEM_SELECTED runs CharacterSelected, which sets the buy buttons for the
		// default picks.
		ShopEvent.Emit("ITEM_SELECTED", null, null, null, currentPetID, "pet", "Characters", null, null, 0, StoreErrorCode.NONE);
		
		for (int i = 0; i < previews.Count; i++) {
			previews[i].ShowPreview();
		}
	}
	
    public override void OnHide() {
		Timer.StopOwnedBy(this);

		for (int i = 0; i < previews.Count; i++) {
			previews[i].HidePreview();
		}

        // The remote sync runs only when the selection really changed, and it happens once on hide
        // instead of on every pick.
        if (userChangedInventory){
            DashLegends.User.SyncRemoteInventory();
        }
        userChangedInventory = false;

        ViewManager.Hide("Currency");
	}

	/// <summary>
	/// Cleanup
	/// </summary>
	public override void OnViewDestroy () {

		//Cleanup all buttonns
		for (int i = 0; i < selectors.Count; i++) {
			selectors[i].OnDestroyTab();
		}
		
		//Cleanup preview
		for (int i = 0; i < previews.Count; i++) {
			previews[i].OnDestroyTab();
		}

		//Clear the lists as everything should be undone now
		selectors.Clear();
		previews.Clear();
	}
	
	/// <summary>
	/// Characters the selected.
	/// </summary>
	public void CharacterSelected(string category, string inventoryID) {

        int currentBalance = Store.GetItemBalance(inventoryID);
		UpdateBuyButtons(currentBalance, category, inventoryID);

		//Apply to user prefs
		if(currentBalance > 0) {
			string characterID = inventoryID.Replace("character_", string.Empty);
			// Both prefixes are removed whatever the category, so "pet_fox" becomes "fox".
			characterID = characterID.Replace("pet_", string.Empty);

			if (category == "character") {
                
				if (DashLegends.User.Current.inventory != characterID) {
                    userChangedInventory = true;
                }
				DashLegends.User.Current.inventory = characterID;
			} else {
				if (DashLegends.User.Current.pet_id != characterID) {
					userChangedInventory = true;
				}

				DashLegends.User.Current.pet_id = characterID;
			}
            // Local storage is saved on every owned pick; remote sync waits until OnHide.
            DashLegends.User.SyncLocal();
		}
	}
	
	/// <summary>
	/// Updates the buy buttons.
	/// </summary>
	/// <param name="balance">Balance.</param>
    public void UpdateBuyButtons(int balance, string category, string inventoryID) {

		PurchasableItem item = Store.GetItemByID<PurchasableItem>(inventoryID);
		UI_Button buyButton = (category == "character") ? GetButton("Button_BuyCharacter") : GetButton("Button_BuyPet");

		if (balance == 0) {
			buyButton.gameObject.SetActive(true);
		} else {
			buyButton.gameObject.SetActive(false);
		}
		
		//Display price
    	int priceSpriteAtlasIndex = (item.CurrencyID == "coins") ? 6 : 4;
		buyButton.transform.Find("Price").GetComponent<TextMeshProUGUI>().text = "<sprite=\"icons\" index=" + priceSpriteAtlasIndex + "> " + item.Price.ToString();
		
        if (category == "character") {
            // The current id is kept even for unowned items, so the buy buttons buy the item being
            // viewed.
            currentCharacterID = inventoryID;
        } else {
            currentPetID = inventoryID;
        }
    }
	
	/// <summary>
	/// Raises the buy character event.
	/// </summary>
	public void OnButton_BuyCharacter() {

		if(!ConnectionIntegrity.IsOnlineWithDialog())
			return;

		PurchasableItem item = (PurchasableItem)Store.GetItemByID(currentCharacterID);

		if(!item.CanAfford()) {
			// When the player cannot pay, the shop tab for that currency opens instead.
			ShopView.ShopTab(item.CurrencyID);			
		} else {
			Store.Buy(currentCharacterID);

			UIEvent.Emit("SPARKLE_TAP", GetButton("Button_BuyCharacter").gameObject, ErrorCode.NONE, string.Empty);
		}
	}

	/// <summary>
	/// Raises the buy pet event.
	/// </summary>
	public void OnButton_BuyPet() {

		if(!ConnectionIntegrity.IsOnlineWithDialog())
			return;

		PurchasableItem item = (PurchasableItem)Store.GetItemByID(currentPetID);

		if(!item.CanAfford()) {
			ShopView.ShopTab(item.CurrencyID);			
		} else {
			Store.Buy(currentPetID);

			UIEvent.Emit("SPARKLE_TAP", GetButton("Button_BuyPet").gameObject, ErrorCode.NONE, string.Empty);
		}
	}
	
	/// <summary>
	/// Static, so the cooldown is kept across view instances.
	/// </summary>
	static System.DateTime lastNoCardsWarningTime = System.DateTime.Now;

	public void OnButton_Race() {
		//Ignore double clicking
		if(m_raceButtonPressed){
			return;
		}

		//Ensure online
		if(!ConnectionIntegrity.IsOnline()) {
			//Set the revert back to offline to true so if connection is not restored we keep this user offline
			ConnectionIntegrity.RevertToOffline = true;
			// This runs before m_raceButtonPressed is set, so the practice handler's own
			// double-tap guard does not block it.
			OnButton_OfflinePractice();

			return;
		}

		bool charactersAvailable = UserCards.CardsAvailable.Count > 0;
        bool lastAlertCooledDown = (System.DateTime.Now - CharactersView.lastNoCardsWarningTime).TotalMinutes > 3;
        // The NoCards popup is shown at most once every 3 minutes; between popups, racing goes
        // ahead without cards.
        if (charactersAvailable || !lastAlertCooledDown) {
			m_raceButtonPressed = true;
			ViewManager.TransitionTo("Lobby", null, DeviceInfo.IsLowProfile);
		}else{
            CharactersView.lastNoCardsWarningTime = System.DateTime.Now;
			ViewManager.Show("NoCards");
		}
	}
	
	/// <summary>
	/// Raises the button race event.
	/// </summary>
	public void OnButton_FriendRace() {
		//Ignore double clicking
		if(m_raceButtonPressed){
			return;
		}

		//Ensure online
		if(!ConnectionIntegrity.IsOnline()) {
			//Set the revert back to offline to true so if connection is not restored we keep this user offline
			ConnectionIntegrity.RevertToOffline = true;
			OnButton_OfflinePractice();

			return;
		}

		m_raceButtonPressed = true;

		EltaDex.Statistics.Analytics.SendActionEvent("CreateFriendGame");//Analytics
		ViewManager.TransitionTo("Lobby", NetworkManager.GenerateRoomName());
	}

	/// <summary>
	/// Results in an offline practice game
	/// </summary>
	public void OnButton_OfflinePractice() {
		//Ignore double clicking
		if(m_raceButtonPressed){
			return;
		}

		m_raceButtonPressed = true;

		EltaDex.Statistics.Analytics.SendActionEvent("OfflinePractice");//Analytics
		NetworkManager.SetRaceOptions(RaceType.OFFLINE_PRACTICE, string.Empty);
		NetworkManager.Get().Connect();
	}

	/// <summary>
	/// Raises the button close event.
	/// </summary>
	public override void OnButton_Close() {
		ViewManager.TransitionTo("Home");
	}
	
	/// <summary>
	/// Raises the button dev race event.
	/// </summary>
	public void OnButton_DevRace() {
		ViewManager.Show("DevRace");
		
	}

}
