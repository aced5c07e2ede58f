/*
 * Shows the detail panel for one character or pet shop entry: name, description, skill text and
 * icon, and a buy button with price while the item is not yet owned. OnViewShow subscribes to
 * language, selection, purchase and show/hide events, then fills the panel from the player's
 * current character or pet. OnViewHide and OnDestroy drop those subscriptions. PopulateInfo
 * records selectedInventory, which language refreshes and OnButton_Buy reuse. OnButton_Buy either
 * opens the currency overlay or starts a purchase whose outcome returns through the purchase
 * events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EltaDex;
using EltaDex.Utils;
using EltaDex.Economy;
using DG.Tweening;
using EltaDex.Pool;
using DashLegends;

public class ShopCharacterInfo : View {
    /// <summary>
    /// Last non-empty id given to PopulateInfo; language refreshes and OnButton_Buy act on it.
    /// </summary>
    private string selectedInventory;
    public RectTransform characterSkillInfo;

    /// <summary>
    /// ITEM_SELECTED is taken only when both category and view match the event, whose values a
    /// carrousel fills from its ItemsCategory and ItemsView; purchase events are filtered by
    /// category alone.
    /// </summary>
    [HideInInspector]
    public string category = string.Empty;

    [HideInInspector]
    public string view = string.Empty;

    public override void OnViewShow()
    {
        // Re-reads the localized strings for the current selection.
        this.On("LANGUAGE_CHANGE", (ClientEvent e) => {
            PopulateInfo(selectedInventory);
        });
        this.On("ITEM_SELECTED", (ShopEvent e) => {
            if (e.inventoryCategory != category || e.view != view) {
                return;
            }
            PopulateInfo(e.inventoryID);
        });
        // After a successful buy the item is owned, so the skill panel and buy button are hidden
        // without repopulating.
        this.On("ITEM_PURCHASE_SUCCESS", (ShopEvent e) => {
            if (e.item.Category != category) {
                return;
            }
            if (characterSkillInfo != null) {
                characterSkillInfo.gameObject.SetActive(false);
            }
            GetButton("Button_Buy").gameObject.SetActive(false);
        });

        this.On("ITEM_PURCHASE_FAILED", (ShopEvent e) => {
            if (e.item.Category != category)
            {
                return;
            }
            Debug.Log("Failed to buy: " + e.item.ItemID + " reason: " + e.errorCode);
        });

        this.On("SHOW_CHARACTER_INFO", (UIEvent e) => {
            ShowCharacterInfo();
        });
        this.On("HIDE_CHARACTER_INFO", (UIEvent e) => {
            HideCharacterInfo();
        });

        // The "character" category uses "character_" plus the user's inventory value; any other
        // category is treated as pets and uses "pet_" plus pet_id.
        PopulateInfo((category == "character") ? "character_" + User.Current.inventory : "pet_" + User.Current.pet_id);
    }

    private void ShowCharacterInfo()
    {
        if (characterSkillInfo != null)
        {
            characterSkillInfo.gameObject.SetActive(true);
        }
    }

    private void HideCharacterInfo()
    {
        if (characterSkillInfo != null)
        {
            characterSkillInfo.gameObject.SetActive(false);
        }
    }

	public override void OnViewHide()
	{
        // Pairs with the subscriptions made in OnViewShow, so the handlers run only while the view
        // is shown.
        this.UnsubscribeAll();
	}

	// top populate the interface with id's related data
	public void PopulateInfo(string inventoryID) {
        // An empty id leaves both the panel and the current selection untouched.
        if(string.IsNullOrEmpty(inventoryID)) {
            return;
        }
        selectedInventory = inventoryID;

        VirtualItem item = Store.GetItemByID(inventoryID);
        string description = L.T(selectedInventory + "_description");
        // Each "--" in the localized text becomes an inline TextMeshPro sprite tag, so "Dash --
        // fast" shows the icon in place of the dashes.
        description = description.Replace("--", "<sprite=\"icons\" index=2>");
        SetLabel("Text_CharacterDescription", description);
        SetLabel("Text_CharacterName", L.T(inventoryID + "_title").ToUpper());

		// add skill info
		string skillid = "skill_" + ShopView.selectedCharacter;
		string icon = "icon_" + skillid;
        string skillTitle = L.T(skillid + "_title", skillid);
        string skillInfo = L.T(skillid + "_info", skillid);
        skillInfo = skillInfo.Replace("--", "<sprite=\"icons\" index=2>");

        SetLabel("Text_SkillInfo", skillInfo);
        SetLabel("Text_SkillName", skillTitle);
        if (characterSkillInfo != null)
        {
            characterSkillInfo.transform.Find("SkillIcon").GetComponent<Image>().sprite = UISprites.Get("Skills", icon);
        }

        // determine balance
        PurchasableItem purchasable = item as PurchasableItem;
        // A balance of zero means not owned: the buy button shows and the price label gets sprite
        // index 6 for coins or 4 for any other currency. Otherwise the button hides and the price
        // label keeps its last text.
        int itemBalance = Store.GetItemBalance(inventoryID);
        if (itemBalance == 0) {
            GetButton("Button_Buy").gameObject.SetActive(true);
            int icon_cost = ((purchasable.CurrencyID == "coins") ? 6 : 4);
            SetLabel("Text_CharacterPrice", "<sprite=\"icons\" index=" + icon_cost + "> " + purchasable.Price);
        } else {
            GetButton("Button_Buy").gameObject.SetActive(false);
        }
	}

	public void OnButton_Buy() {
		VirtualItem item = Store.GetItemByID(selectedInventory);
		PurchasableItem purchasable = item as PurchasableItem;
		// When the balance can't cover the price, the shop overlay opens on the matching currency
		// tab and nothing is bought.
		if (!purchasable.CanAfford()) {
			ViewManager.Show ("ShopOverlay", (purchasable.CurrencyID == "coins") ? "Coins" : "Diamonds");
			return;
		}

        // Slots are raised for the id with its "character_" prefix removed before Store.Buy is
        // called with quantity 1; the result arrives through the ITEM_PURCHASE_SUCCESS or
        // ITEM_PURCHASE_FAILED handlers.
        Gear.IncreaseAvailablSlotsForCharacter(selectedInventory.Replace("character_", string.Empty));
        Store.Buy(selectedInventory, 1);
        UIEvent.Emit("SPARKLE_TAP", this.GetButton("Button_Buy").gameObject);
	}

	private void OnDestroy() {
        this.UnsubscribeAll();
    }
}
