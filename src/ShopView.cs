/*
 * Runs the main profile and shop screen: it fills labels and buttons, shows the selected character
 * or pet with its equipped gear, and lists unequipped gear items as pooled buttons in a grid.
 * OnShow builds the shared slot and carousel lists that the later calls depend on. It then renders
 * the gear inventory and opens the character page. After that, handlers registered in
 * SubscribeEvents react to purchase, selection and gear equip, unequip and sell events. Those
 * handlers keep the gear slots, the item grid and the user's chosen character or pet in step. Any
 * change to that choice is marked so that OnHide pushes it remotely once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using EltaDex.Utils;
using EltaDex.Pool;
using EltaDex.Misc;
using EltaDex.Economy;
using EltaDex.Statistics;

using DG.Tweening;

using DashLegends;


/// <summary>
/// The main page of the app. The hub of all activity from here on.
/// </summary>
public class ShopView : BaseView, IGameEvent
{
	/// <summary>
	/// Status banner for purchases, faded through purchaseStatusTween; OnShow sets its alpha to 0
	/// and ShowStatusAndHide raises it to 1.
	/// </summary>
	public            CanvasGroup purchaseStatusDialog;
	private           Tweener     purchaseStatusTween;

	/// <summary>
	/// Static so the static OnNoFreeSlots can price and unlock slots for the character on screen;
	/// ShowCharacterPage and SelectCharacter set it.
	/// </summary>
	public static     string                      selectedCharacter;
	/// <summary>
	/// Static so the static FindGearSlot can search it; OnShow rebuilds it from every GearSlot
	/// under this view, including inactive ones.
	/// </summary>
	private static    List<GearSlot>              slots;
	public            RectTransform               inventoryItemsGrid;
	private           List<ShopItemCarrousel>     selectors       = new List<ShopItemCarrousel> ();
	/// <summary>
	/// Maps GearItem.hash to the pooled grid button of an unequipped item; Render_AddGearItem fills
	/// it and Render_RemoveGearItem recycles and drops entries.
	/// </summary>
	private           Dictionary<string,GameObject>  inventorySlotsUI = new Dictionary<string,GameObject>();
	/// <summary>
	/// Set when SelectPet or SelectCharacter changes the user's choice, so OnHide calls
	/// User.SyncRemoteInventory once instead of on every change; cleared after each hide.
	/// </summary>
	private           bool                        userChangedInventory;

	/// <summary>
	/// Once set, every race entry point returns early, so repeated taps cannot start a second
	/// transition or connection.
	/// </summary>
	private           bool                   	m_raceButtonPressed;

	private UnityEngine.UI.Image         characterBackground;

	/// <summary>
	/// Taken from the character and pet pages in OnShow; SelectCharacter, SelectPet,
	/// AnimateCharacter and the preview show/hide events all use them.
	/// </summary>
	private Inventory characterPreview;
	private Inventory petPreview;
	public GameObject petPage;
	public GameObject characterPage;

	// when empty gear spot is clicked in the profile screen, we check if user has more gear to put on
	// if not we show a small notification to drag some gear in there, this is that gameobject
	public GameObject gearBuyReminder;

	/// <summary>
	/// Inits the GUI.
	/// </summary>
	public override void InitGUI ()
	{
		// Making the facebook buttons invisible.

		SetLabel("Text_Home_FacebookConnect", L.T("home_facebook_connect"));
		SetLabel("Text_Home_FacebookInvite", L.T("home_facebook_invite"));
		GetLabel("Text_Home_FacebookConnect").gameObject.SetActive(false);
		GetLabel("Text_Home_FacebookInvite").gameObject.SetActive(false);

		SetLabel("LevelText", L.T("lvl"));

		// InitGUI runs again on LANGUAGE_CHANGE, so each button's listeners are cleared before
		// adding; without this, every language change would stack another handler and one click
		// would fire several times.
		GetButton("SwitchPetButton").onClick.RemoveAllListeners();
		GetButton("SwitchPetButton").onClick.AddListener(()=>
		                                          {
			ShowPetPage();
		});

		SetLabel("TournmetsRaceLabel", L.T("tournaments"));
		GetButton("Button_Tournment").onClick.RemoveAllListeners();
		GetButton("Button_Tournment").onClick.AddListener(()=>
		{
			ShowTournaments();
		});

		GetButton("SwitchCharacterButton").onClick.RemoveAllListeners();
		GetButton("SwitchCharacterButton").onClick.AddListener(()=>
		                                          {
			ShowCharacterPage();
		});

		GetButton("Button_Currency").onClick.RemoveAllListeners();
		GetButton("Button_Currency").onClick.AddListener(()=>
		                                          {
			ViewManager.Show("ShopOverlay");
		});
	
		GetButton("InventoryOpenBtn").onClick.RemoveAllListeners();
		GetButton("InventoryOpenBtn").onClick.AddListener(()=>
		                                          {
			ViewManager.Show("ShopOverlay", "Gear");
			});
		
		SetLabel("InventoryLabel", L.T("inventory"));
		SetLabel("RaceLabel", L.T("race_btn"));
		SetLabel("FriendRaceLabel", L.T("friend_race_btn"));
		SetLabel("OfflineRaceLabel", L.T("offline_race_btn"));

		UpdateLevelBar();
		UpdateCurrency();

		SetLockButton();

		gearBuyReminder.SetActive(false);


		// PATCH: 1.0.48
		// 	Patch card compensation for those who bought cards while purchase bug was active.
		// 	All cards from that period will be lost so instead we give coins
		//

		int compensation = UserCards.PATCH_CARD_COMPENSATION_AMOUNT;

		if(compensation > 0)
		{
			string message = L.T("patch_card_compensation_1_0_48");
			// The localized text carries a {0} placeholder; it is replaced by the amount followed
			// by an inline coin sprite tag.
			message = message.Replace("{0}", compensation + "<sprite=\"icons\" index=6> ");

			ViewManager.ShowNotificationDialog(message, 
								buttonLabel:L.T("claim"), 
								action:()=>
			{
				// The coins are granted and both purchase syncs run before the amount is zeroed.
				// The dialog only appears while the amount is above 0, so a later InitGUI skips it
				// after the claim.
				Store.Give("coins", compensation);
				UserEconomy.SyncVirtualItemPurchases();
				UserEconomy.SyncCardsPurchases();

				UserCards.PATCH_CARD_COMPENSATION_AMOUNT = 0;

				// Patch free gear
				Timer.Wait(0.5f).OnComplete(Patch_GiveOneFreeGear).Start();
				
			});
		}
		else {
			// Patch free gear
			Patch_GiveOneFreeGear();
		}

		AlwaysDestroy = true;
	}

	/// <summary>
	/// Offers the first free gear item through a dialog. It returns early when the store lists no
	/// gear or when the "first_gear" claim count is already above 0. The count is set to 1 only
	/// inside the claim action, so closing the dialog some other way leaves the offer open for the
	/// next InitGUI.
	/// </summary>
	private void Patch_GiveOneFreeGear()
	{
		if(Store.gear.Count == 0)return;
		if(Store.GetClaimCount("first_gear") > 0)return;

		string message = L.T("first_gear_message");

		ViewManager.ShowNotificationDialog(message, 
			buttonLabel:L.T("claim"), 
			action:()=>
			{
				Store.gear[1].Give();
				Store.SetClaimCount("first_gear", 1);
				UserEconomy.SyncVirtualItemPurchases();
			});
	}

	private void ShowTournaments()
	{
		string message = L.T("tournaments_announce");
	
		GenericDialogView.Open(message, ()=>{}, L.T("button_ok"));

	}

	void UpdateCurrency()
	{
		SetLabel("Balance_Coins", Store.GetItemBalance("coins").ToString());
		SetLabel("Balance_Diamonds", Store.GetItemBalance("diamonds").ToString());
	}

	void UpdateLevelBar()
	{
		SetLabel("Text_LevelLarge", User.Current.level.ToString());

		// Progress counts XP earned since the end of the previous level against the XP this level
		// needs. Say level 3 with 250 XP, an additive total of 200 for level 2 and 100 needed for
		// level 3: this gives 50, a fill of 0.5 and the label "50 / 100". Clamp01 keeps the bar
		// within 0 to 1.
		int levelProgress = User.Current.xp - GameBalance.GetXPForLevelAdditive(User.Current.level - 1);
		int levelUpgrade  = GameBalance.GetXPForLevel(User.Current.level);
		
		GameObject.Find("XPProgressBar").GetComponent<UnityEngine.UI.Image>().fillAmount = Mathf.Clamp01((float)levelProgress / (float)levelUpgrade);
		SetLabel("Text_XP", levelProgress + " / " + levelUpgrade);

		
		SetLabel("Username", User.Current.username);
	}

	public void SetLockButton()
	{
		UI_Button leaderboards = GetButton("Button_Leaderboards");
		// A view without a leaderboards button skips the lock styling entirely.
		if(leaderboards == null)return;

		bool isLocked = !UserPolicy.HasUnlockedLeagues();

		leaderboards.interactable = !isLocked;

		// When leagues are locked, the button is disabled, its icon is greyed and the "Locked"
		// child is shown. In that case the message's {0} is filled with the number of races that
		// unlocks leagues.
		leaderboards.transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().color = isLocked? Color.gray : Color.white;
	
		Transform locked = leaderboards.transform.Find("Locked");
		locked.gameObject.SetActive(isLocked);

		if(isLocked)
		{
			string message = L.T("league_lock_label");
			message = message.Replace("{0}", Globals.RACES_TO_UNLOCK_LEAGUES.ToString());
			
			SetLabel("LockedMessage", message);
		}
	}

	public override void OnShow (object data)
	{
        // Friend online notifications are sent only after the friend list refresh finishes, as the
        // callback of UpdateFriends.
        if (UserFriends.CanNotify())
        {
            UserFriends.UpdateFriends(() => {
                UserFriends.NotifyForOnlineFriends();
            });
        }

        EltaDex.Audio.ResetListener();

		// GetComponentInChildren with true also finds inactive children, so the previews are found
		// whichever page was hidden before; both pages are then activated, and ShowCharacterPage
		// below hides the pet page again.
		characterPreview    = characterPage.GetComponentInChildren<Inventory>(true);
		petPreview			= petPage.GetComponentInChildren<Inventory>(true);

		characterPage.SetActive(true);
		petPage.SetActive(true);

		ShopItemCarrousel[] theSelectors = GetComponentsInChildren<ShopItemCarrousel>(true);
		
		// The selector list is cleared before refilling, so showing the view again does not
		// duplicate carousels. Each carousel is Init-ed here, before InitCharacterCarroussels sets
		// its default.
		selectors.Clear();
		for(int i=0; i<theSelectors.Length; i++)
		{
			selectors.Add(theSelectors [i]);
			theSelectors [i].Init();
		}
		
		// Slots must be collected before LoadGearInventory and ShowCharacterPage, because
		// FindGearSlot and EquipCharacterGear read this list.
		slots = new List<GearSlot> (gameObject.GetComponentsInChildren<GearSlot> (true));

		slots.ForEach(delegate(GearSlot slot) {
			slot.IsInventoryUI = false;
		});

		purchaseStatusDialog.alpha = 0;

		// The carousels get their defaults first, then the gear grid is rendered, then the
		// character page equips the current character's gear; the loading screen is hidden only
		// after this setup.
		InitCharacterCarroussels ();
		
		LoadGearInventory();	
		
		ShowCharacterPage();

		LoadingScreen.Hide ();

		// Check for close notifications
		if(DashLegends.NotificationPopup.HasNewEvent(NotificationPopupType.CLOSE_TO_LEVEL))
		{
			NotificationPopup.SendNotification(NotificationPopupType.CLOSE_TO_LEVEL);
		}

		// Rate Us popup
		if(UserPolicy.ShouldShowRateUs()) {
			ViewManager.Show("RatePopup");
		}

		// Add poll
		UserRequests.PollForRequests();

		AnimateCharacter();
	}

	#region Chat
	/// <summary>
	/// Drives the unread badge on the feedback button: an unread chat message shows it unless the
	/// chat view is already visible, showing the chat view hides it, and its starting state comes
	/// from ChatSystem.HasUnreadMessages.
	/// </summary>
	void SetupChat()
	{
		this.On<ChatEvent>("UNREAD_MESSAGE_NOTIFICATION", delegate(ChatEvent e) {
			if(ViewManager.IsViewVisible("Chat"))return;

			GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(true);
		});

		this.On<UIEvent>("VIEW_SHOWING", delegate(UIEvent e) {
			if(e.viewName != "Chat")return;

			GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(false);
		});

		GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(ChatSystem.HasUnreadMessages());
	}
	#endregion

	private void ShowPetPage()
	{		
		petPage.SetActive(true);
		characterPage.SetActive(false);
		
		// While the pet page is open, the switch button shows the current character's icon, so it
		// can lead back to the character page.
		GetButton("SwitchCharacterButton").transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = UISprites.Get("Character","icon_character_" + User.Current.inventory);

		string itemID = "pet_" + User.Current.pet_id;
		
		// Goes through the ITEM_SELECTED event with view "Shop", so the handler registered in
		// SubscribeEvents calls SelectPet for the current pet.
		ShopEvent.Emit("ITEM_SELECTED", inventoryID: itemID, inventoryCategory: "pet", view:"Shop");

	}

	private void ShowCharacterPage()
	{
		// Resets the selection to the user's own character, then equips that character's saved
		// gear and hides any character info panel.
		selectedCharacter = User.Current.inventory;


		petPage.SetActive(false);
		characterPage.SetActive(true);
		
		GetButton("SwitchPetButton").transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite = UISprites.Get("Character","icon_pet_" + User.Current.pet_id);

		EquipCharacterGear(User.Current.inventory);

		UIEvent.Emit("HIDE_CHARACTER_INFO");
	}
	
	/// <summary>
	/// Hides every gear slot, the pet switch, the item grid and the inventory button together.
	/// SelectCharacter uses this for characters the user does not own, and ShowSlots reverses it.
	/// </summary>
	private void HideSlots()
	{
		for(int i=0; i < slots.Count; i++)
		{
			slots[i].gameObject.SetActive(false);
		}
		
		GetButton("SwitchPetButton").gameObject.SetActive(false);
		
		inventoryItemsGrid.gameObject.SetActive(false);

		GetButton("InventoryOpenBtn").gameObject.SetActive(false);
	}
	
	private void ShowSlots()
	{
		for(int i=0; i < slots.Count; i++)
		{
			slots[i].gameObject.SetActive(true);
		}
		
		GetButton("SwitchPetButton").gameObject.SetActive(true);
		
		inventoryItemsGrid.gameObject.SetActive(true);


		GetButton("InventoryOpenBtn").gameObject.SetActive(true);
	}
	
	#region Gear
	
	/// <summary>
	/// Renders every gear inventory item; Render_AddGearItem itself skips the equipped ones, so the
	/// grid lists only unequipped gear.
	/// </summary>
	private void LoadGearInventory()
	{
		for(int i=0; i < Gear.inventory.Count; i++)
		{
			Render_AddGearItem(Gear.inventory[i]);
		}
	}

	/// <summary>
	/// Equipped items never enter the map, so a missing hash just returns. Otherwise the button
	/// goes back to the pool and the entry is dropped, so the same hash can be added again later.
	/// </summary>
	private void Render_RemoveGearItem(GearItem item)
	{
		if(!inventorySlotsUI.ContainsKey(item.hash))
		{
			return;
		}

		AssetPool.Recycle(inventorySlotsUI[item.hash]);
		inventorySlotsUI.Remove(item.hash);
	}

	/// <summary>
	/// Opens the shop on a tab. "Cardpacks" leads to the cards view, which offers a free card pack
	/// after an ad; a currency in any case ("coins", "Diamonds") opens the shop overlay on its tab,
	/// and no tab opens the overlay on its first one.
	/// </summary>
	public static void ShopTab(string tab = null)
	{
		if (tab == null)
		{
			ViewManager.Show("ShopOverlay");
			return;
		}

		string name = Helpers.UppercaseFirst(tab);
		if (name == "Cardpacks")
			ViewManager.TransitionTo("Cards");
		else
			ViewManager.Show("ShopOverlay", name);
	}

	public static void OnNoFreeSlots(Action OnSlotPurchase = null)
	{
		// The cost scales with the slots the character already has, with zero counted as one. With
		// 3 available slots and a unit price of 20, the price is 60 diamonds; with 0 slots it is
		// 20.
		int availableSlots  = Gear.GetAvailableSlotsForCharacter(selectedCharacter);

		if(availableSlots <= 0)
			availableSlots = 1;

		int price = availableSlots * (Store.GetItemByID("unlock_gear_slot") as ConsumablePI).Price;
		string message = L.T("not_enough_character_slots", "You need more free slots on this character. Unlock now for {diamonds} ?");
		
		message = message.Replace("{diamonds}", price.ToString() + "<sprite=\"icons\" index=4>");

		GenericDialogView.Open(message, ()=>
		                       {
			// The balance is checked when the player confirms, not when the dialog opens. Too few
			// diamonds opens the diamond shop tab, and nothing is taken or unlocked.
			if(Store.GetItemBalance("diamonds") < price)
			{
				ViewManager.Show("ShopOverlay", "Diamonds");
				return;
			}
			
			// The diamonds are taken and synced before the slot is added; the optional callback
			// then runs only after a paid unlock.
			Store.Take("diamonds", price);
			
			UserEconomy.SyncVirtualItemPurchases();
			
			Gear.IncreaseAvailablSlotsForCharacter(selectedCharacter);

			if(OnSlotPurchase != null)
				OnSlotPurchase();
		},
		L.T("buy_now"),
		()=>{},
		L.T("button_close"),
		hasAction2:true);
	}
	
	private void Render_AddGearItem(GearItem item)
	{
		// Any non-empty equiped value means the item sits on a character, so it gets no grid
		// button.
		if(!(string.IsNullOrEmpty(item.equiped)))return;
		
		GameObject go = AssetPool.Get("GearItemButton");
		GearSlot slot = go.GetComponent<GearSlot> ();
		slot.SetItem (item);
		
		slot.Selected = false;
		slot.Unlock ();
		
		// The pooled button is reset to the origin with no rotation. SetParent with false keeps
		// those local values under the grid instead of keeping world placement.
		go.transform.position = Vector3.zero;
		go.transform.rotation = Quaternion.identity;
		go.transform.SetParent (inventoryItemsGrid, false);
		go.SetActive(true);
		
		// Dictionary.Add throws if the hash is already present, so an item must be removed through
		// Render_RemoveGearItem before it is rendered again.
		inventorySlotsUI.Add (item.hash, go);
	}
	#endregion
	
	/// <summary>
	/// Character carousels default to the user's current character and all others to the current
	/// pet, with ids prefixed "character_" or "pet_" to match store item ids.
	/// </summary>
	public void InitCharacterCarroussels ()
	{
		for(int i=0; i < selectors.Count; i++)
		{
            if (selectors[i].ItemsCategory == "character")
            {
                selectors[i].SetDefaultSelected("character_" + User.Current.inventory);
            }
            else
            {
                selectors[i].SetDefaultSelected("pet_" + User.Current.pet_id);
            }

			selectors [i].InitDefault ();
		}
	}

	/// <summary>
	/// Stops the three tagged timers AnimateCharacter and the empty-slot reminder start, so none of
	/// them fires against this view after it hides.
	/// </summary>
	public override void OnHide ()
	{
        if (userChangedInventory)
        {
            User.SyncRemoteInventory();
        }

        Timer.Stop("charcterAnim");
        Timer.Stop("charcterAnimIdle");
        Timer.Stop("gear_buy_reminder");

        userChangedInventory = false;
	}

	public override void SubscribeEvents ()
	{
		SetupChat();

		this.On<ClientEvent>("LANGUAGE_CHANGE", delegate(ClientEvent e) {
			InitGUI ();
		});

		this.On<UIEvent>("USERNAME_UPDATED", delegate(UIEvent e) {
			SetLabel("Username", User.Current.username);
		});
	
		this.On<UIEvent>("GEAR_PACK_REWARD", delegate(UIEvent e) {
			ViewManager.Show("ChestReward", e.additionalData);
		});

		// The reminder appears only when no gear item has an equiped value equal to string.Empty;
		// any free item suppresses it.
		this.On<UIEvent>("GEAR_EMPTY_SLOT_CLICKED", delegate(UIEvent e) {
			// If no more inventory, dont show this reminder
			if(Gear.inventory.Find(item=>item.equiped == string.Empty) != null)return;

			gearBuyReminder.SetActive(true);
			// Hides the reminder after 5 seconds. The null check covers the reminder object having
			// been destroyed before the timer fires.
			Timer.Wait(5f).Tag("gear_buy_reminder").Unique().OnComplete(()=>{
				if(gearBuyReminder != null)gearBuyReminder.SetActive(false);
			}).Start();
		});


		this.On<ClientEvent>("ONLINE_MODE", delegate(ClientEvent e) {
			ViewManager.CloseAnyGenericDialog();
			
			ViewManager.ShowNotificationDialog(L.T("dialog_connection_is_back"), L.T("button_ok", "OK"));
		});

		// Shop Events
		this.On<ShopEvent>("ITEM_BALANCE_UPDATED", delegate(ShopEvent e) {
			// In case user coins or diamond balance changes
			if(e.item.GetType() == typeof(VirtualCurrency))
			{
				UpdateCurrency();
			}
		});

		this.On<ShopEvent>("ITEM_PURCHASE_SUCCESS", delegate(ShopEvent e) {
			// In card packs a cardpack purchase may have been unlocked because user had partial amount
			// We need to show the card pack with isPreview false
			if(e.item.Category == "cardpack") {
				// Card packs open the CardPack view with the result of OnBuyNewCardPack. Pet and
				// character purchases select the bought item, as a carousel click would.
				ViewManager.Show("CardPack", UserEconomy.OnBuyNewCardPack(e.item));
			}

			if(e.item.Category == "pet")
			{
				SelectPet(e.item.ItemID);
			}

			if(e.item.Category == "character")
			{
				SelectCharacter(e.item.ItemID);
			}
			
			SetCanvasInteractable(true);
			ShowStatusAndHide(L.T("purchase_success", "PURCHASE SUCCESSFULL.."));
		
			// Re-broadcasts the success by category in upper case; a "pet" purchase emits
			// "PURCHASE_PET".
			ShopEvent.Emit("PURCHASE_" + e.item.Category.ToUpper());
		});

		this.On<ShopEvent>("INAPP_RECEIPT_SUCCESS", delegate(ShopEvent e) {			
			SetCanvasInteractable(true);
			ShowStatusAndHide(L.T("purchase_success", "PURCHASE SUCCESSFULL.."));
		});

		this.On<ShopEvent>("INAPP_PURCHASE_STARTED", delegate(ShopEvent e) {			
			// Started purchases lock the canvas; success, receipt success and failure unlock it,
			// each with its own status text.
			SetCanvasInteractable(false);
			 ShowStatusAndHide(L.T("purchase_progress", "PURCHASE IN PROGRESS.."));
		});

		this.On<ShopEvent>("INAPP_PURCHASE_FAILED", delegate(ShopEvent e) {			
			SetCanvasInteractable(true);
			ShowStatusAndHide(L.T("purchase_failed", "PURCHASE FAILED.."));
		});

		this.On<ShopEvent>("ITEM_SELECTED", delegate(ShopEvent e) {
		// Selections from other views are ignored, so only this screen's carousels and ShowPetPage
		// change the pet or character here.
		if(e.view != "Shop")return;
		
			if(e.inventoryCategory == "pet")
			{
				SelectPet(e.inventoryID);
			}

			if(e.inventoryCategory == "character")
			{
				SelectCharacter(e.inventoryID);
			}		
		});

		this.On<UIEvent>("GEAR_ITEM_ADDED", delegate(UIEvent e) {
			GearItem item = ((GearItem)e.sender);
			Render_AddGearItem(item);
		});

		this.On<UIEvent>("GEAR_ITEM_EQUIPED", delegate(UIEvent e) {
			// Equipping clears the global slot selection, puts the item in the slot matching its
			// type, removes its grid button and emits GEAR_SLOT_UNLOCKED with the item's equiped
			// value.
			GearSlot.selection = null;

			GearItem item = ((GearItem)e.sender);

			GearSlot targetSlot = FindGearSlot(item.slot);
			targetSlot.SetItem(item);
			targetSlot.Selected = false;

			Render_RemoveGearItem(item);

			UIEvent.Emit("GEAR_SLOT_UNLOCKED", item.equiped);
		});
		
		this.On<UIEvent>("GEAR_ITEM_UNEQUIPED", delegate(UIEvent e) {

			GearItem item = ((GearItem)e.sender);

			// The slot is emptied only if it is empty or still holds this same hash; the item then
			// returns to the grid either way only when that check passes.
			GearSlot slot = FindGearSlot(item.slot);

			// Nothing to do, same player has equiped something else in the meanwhile
			if(slot.GetItem() != null && slot.GetItem().hash != item.hash)
			{
				return;
			}

			slot.Empty();

			Render_AddGearItem(item);

			UIEvent.Emit("GEAR_SLOT_UNLOCKED", selectedCharacter);
		});
		
		this.On<UIEvent>("GEAR_ITEM_SOLD", delegate(UIEvent e) {
			
			GearItem item = ((GearItem)e.sender);
			
			// Selling pays the sell price in coins and syncs before the UI changes. The slot is
			// emptied only if it is empty or still holds the sold hash, so other gear in that slot
			// stays in place.
			Store.Give("coins", item.sellPrice);
			UserEconomy.SyncVirtualItemPurchases();
			
			Render_RemoveGearItem(item);

			// If the user still equiping the same piece, clear equip slot
			GearSlot slot = FindGearSlot(item.slot);
			if(slot.GetItem() == null || slot.GetItem().hash == item.hash)
			{
				slot.Empty();
			}

			GearSlot.selection = null;

			UIEvent.Emit("GEAR_SLOT_UNLOCKED", selectedCharacter);
		});

		this.On<UIEvent>("SHOW_CHARACTER_PREVIEW", delegate(UIEvent e) {
			characterPreview.gameObject.SetActive(true);
		});

		this.On<UIEvent>("HIDE_CHARACTER_PREVIEW", delegate(UIEvent e) {
			characterPreview.gameObject.SetActive(false);
		});

		// The item grid starts active once events are subscribed; SelectCharacter later hides or
		// shows it by ownership.
		if(inventoryItemsGrid != null)
		{
			inventoryItemsGrid.gameObject.SetActive(true);
		}

	}

	#region ButtonHandlers
	
	public void OnButton_Race()
	{
		if(m_raceButtonPressed)return;

		// Offline, the race button sets RevertToOffline and falls through to offline practice. The
		// flag is not set first, so OnButton_OfflinePractice can still pass its own guard.
		if(!ConnectionIntegrity.IsOnline()) {
			ConnectionIntegrity.RevertToOffline = true;
			OnButton_OfflinePractice();
			return;
		}
		m_raceButtonPressed = true;
		
		ViewManager.TransitionTo("Lobby", null, DeviceInfo.IsLowProfile);
	}

	public void OnButton_FriendRace()
	{
		if(m_raceButtonPressed)return;

		if(!ConnectionIntegrity.IsOnline()) {
			ConnectionIntegrity.RevertToOffline = true;
			OnButton_OfflinePractice();
			return;
		}
		m_raceButtonPressed = true;

		Analytics.SendActionEvent("CreateFriendGame");

		// A generated room name is passed to the lobby so a friend race starts in a new room
		// rather than public matchmaking.
		ViewManager.TransitionTo("Lobby", NetworkManager.GenerateRoomName());
	}

	public void OnButton_OfflinePractice()
	{
		if(m_raceButtonPressed)return;
		m_raceButtonPressed = true;
		
		Analytics.SendActionEvent("OfflinePractice");

		// Race options must be set to offline practice before Connect, which starts the session
		// with those options.
		NetworkManager.SetRaceOptions(RaceType.OFFLINE_PRACTICE);

		NetworkManager.Get().Connect();
	}

	public void OnButton_Leaderboards()
	{
		if(!ConnectionIntegrity.IsOnlineWithDialog())return;
		ViewManager.TransitionTo("Leaderboards");
	}

	public void OnButton_Settings()
	{
		ViewManager.Show("UserSettings");
	}

	public void OnButton_Feedback()
	{
		if(!ConnectionIntegrity.IsOnlineWithDialog())return;
	
		ViewManager.Show("Chat", "support_agent");
	}

	public void OnButton_Friends()
	{
		if(!ConnectionIntegrity.IsOnlineWithDialog())return;

		ViewManager.Show("Friends");
	}

	public void OnButton_Cards()
	{
		ViewManager.TransitionTo("Cards", null, DeviceInfo.IsLowProfile);
	}
	
	public void OnButton_Quests()
	{
		if(!ConnectionIntegrity.IsOnlineWithDialog())return;

		ViewManager.Show("DailyQuests");
	}

	#endregion

	public void ShowStatusAndHide(string statusMsg, bool hide = true)
	{
		// The banner is shown at full alpha at once; with hide set to false it stays visible until
		// a later call fades it.
		purchaseStatusDialog.alpha = 1;
		SetLabel("Text_PruchaseStatus", statusMsg);

		if(!hide)return;

		// Iap status
		if (purchaseStatusTween == null)
		{
			// The first call builds a fade to 0 over 2 seconds after a 0.3 second delay.
			// SetAutoKill(false) keeps the tween alive after it completes so it can be reused.
			purchaseStatusTween = purchaseStatusDialog
				.DOFade(0, 2f)
				.SetDelay(0.3f)
				.SetAutoKill(false);
		}
		else {
			// Later calls replay the kept tween from the start, delay included, so each new status
			// gets the full display time.
			purchaseStatusTween.Restart(true);
		}
	}
	
	public static GearSlot FindGearSlot(string slotType)
	{
		// List.Find returns null when no slot has the given type.
		return slots.Find( (slot) => slot.slotType == slotType);
	}
	
	void EquipCharacterGear(string id)
	{
		// All slots are emptied first so gear from the previously shown character does not stay
		// behind. Items with a null slot type are skipped, and the rest go into the slot matching
		// their type.
		ClearGearSlots();

		List<GearItem> fitems = Gear.GetGearForCharacter (id);
		
		for(int i=0; i < fitems.Count; i++)
		{
			if (fitems [i].slot == null) {
				continue;
			}
			
			GearSlot slot = FindGearSlot(fitems[i].slot);
			slot.SetItem(fitems[i]);
		}

		UIEvent.Emit("GEAR_SLOT_UNLOCKED", id);
	
	}

	void UpdateCharacterBackground(string id)
	{
		// The background image is looked up by name once and cached in the field on first use.
		if(characterBackground == null)
		{
			characterBackground = GameObject.Find("CharacterBackground").GetComponent<UnityEngine.UI.Image>();
		}

		// default
		string spriteName = "jungle_background";

		// Three ids map to the egypt background and three to the snow background; any other id
		// keeps the jungle default.
		if(id == "imhotep" ||
			id == "cleo" ||
			id == "anubis")
		{
			spriteName = "egypt_background";
		}

		if(id == "bryn" ||
			id == "ragnar" ||
			id == "cro")
		{
			spriteName = "snow_background";
		}

		characterBackground.sprite = UISprites.Get("Backgrounds", spriteName);
	}

	
	void ClearGearSlots()
	{
		for(int i=0; i < slots.Count; i++)
		{
			slots[i].Empty();
		}
	}
	
	public void SelectPet(string inventoryID)
	{
		// The preview loads even for a pet the user does not own, so it can be inspected. The
		// user's pet changes only when the balance is above 0 and the pet differs from the current
		// one.
		string petID = inventoryID.Replace("pet_", string.Empty);
		
		petPreview.Load(petID);
		
		int balance = Store.GetItemBalance(inventoryID);
		
		if(balance <= 0)
		{
			return;
		}

		if(User.Current.pet_id == petID) {
			return;
		}

		User.Current.pet_id = petID;
		
		User.SyncLocal();

		userChangedInventory = true;
	}
	
	public void SelectCharacter(string inventoryID)
	{		
		string charID = inventoryID.Replace("character_", string.Empty);
		
		// Gear is equipped and the preview, face and background are loaded before the ownership
		// check, so unowned characters can still be viewed.
		EquipCharacterGear(charID);	// Might have previously equipped gear
		
		selectedCharacter = charID;
		characterPreview.Load(charID);

		characterPreview.gameObject.GetComponent<FaceExpression>().Load(charID);
		
		UpdateCharacterBackground(selectedCharacter);

		// Slots are hidden first and shown again only for an owned character (balance above 0), so
		// new slots or gear can be used at once.
		int balance = Store.GetItemBalance(inventoryID);
	
		// if user buys more slots and gears, they should be able to equip it in instant not go back to profile and come back..
		HideSlots();

		// If he owns the character
		if(balance <= 0)
		{
			return;
		}

		// An owned character with 0 available slots is raised to one before any selection change
		// is recorded.
		ShowSlots();

		// Minimum one slot per character
		if(Gear.GetAvailableSlotsForCharacter(charID) == 0) {
			Gear.IncreaseAvailablSlotsForCharacter(charID);
		}

		// Choosing the character already in use stops here, so nothing is synced or marked
		// changed.
		if(User.Current.inventory == charID) {
			return;
		}

		User.Current.inventory = charID;
		User.SyncLocal();

		userChangedInventory = true;
	}

	void AnimateCharacter()
	{

		FaceExpression face = characterPreview.gameObject.GetComponent<FaceExpression>();
		Animator animator = characterPreview.gameObject.GetComponent<Animator>();

		// On each 8 second step the character plays a happy action, and 3.2 seconds later it
		// returns to the idle animation.
		Timer.Create(8f, -1).Tag("charcterAnim").Unique().OnStep(()=>{

			// Two coin flips pick the action: each finish animation has a 25% chance and
			// character_home_idle_2 has 50%.
			string action = UnityEngine.Random.value > 0.5f ? "character_finish1" : "character_finish2";

			action = UnityEngine.Random.value > 0.5f ? action : "character_home_idle_2";

			face.SetExpression(FaceExpressionType.HAPPY);
			animator.Play(action);

			Timer.Wait(3.2f).Tag("charcterAnimIdle").Unique().OnComplete(()=>{

				// IDLE is the only idle expression, so the face always goes back to IDLE.
				FaceExpressionType type = FaceExpressionType.IDLE;

				type = UnityEngine.Random.value > 0.5f ? type : FaceExpressionType.IDLE;
				
				face.SetExpression(type);
				animator.Play("character_home_idle_1");
			}).Start();

		}).Start();
	}
}
