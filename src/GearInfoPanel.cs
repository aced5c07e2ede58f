/*
 * Shows the details of the gear item in a selected GearSlot and offers equip/unequip, tier unlock
 * and sale, with sale and unlock each behind a yes/no overlay. The panel and the character preview
 * take turns: ShowCharacterPreview hides the panel and emits SHOW_CHARACTER_PREVIEW, and
 * HideCharacterPreview does the reverse. Start must run before any selection, because it looks up
 * the two overlays that the button handlers open. On each selection GearSlotSelected stores the
 * slot for InitGUI and rebinds every button so its handler captures that item and slot.
 */
using System;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Utils;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

    public class GearInfoPanel : BaseView, IGameEvent
    {
        public TextMeshProUGUI title;
        public TextMeshProUGUI info;

        public UI_Button equipButton;
        public UI_Button sellButton;

        public Image skillIcon;
        
        /// <summary>
        /// The last selected slot that held an item; InitGUI reads it to fill the item texts and
        /// leaves them untouched while it is null.
        /// </summary>
        GearSlot selectedSlot;

        /// <summary>
        /// Confirmation overlays, looked up and hidden in Start and opened by the sell and equip
        /// buttons.
        /// </summary>
        RectTransform confirmSale;
        RectTransform confirmUnlock;

        void Start()
        {
            confirmSale = transform.FindChild("ConfirmSale").GetComponent<RectTransform>();
            confirmSale.gameObject.SetActive(false);

            confirmUnlock = transform.FindChild("ConfirmUnlock").GetComponent<RectTransform>();
            confirmUnlock.gameObject.SetActive(false);

            // Existing listeners are cleared first so a tap on the card background runs this
            // handler alone.
            GetButton("CardBackground").onClick.RemoveAllListeners();
            GetButton("CardBackground").onClick.AddListener(delegate
            {
                // The preview is shown before the selection check, so a tap closes the panel even
                // when no slot is selected.
                ShowCharacterPreview();
                if (GearSlot.selection == null)
                    return;

                GearSlot.selection.Selected = false;
                GearSlot.selection = null;
            });

            // Clears earlier subscriptions held by this object so the handlers below are not
            // registered twice.
            this.UnsubscribeAll();
            this.On<UIEvent>("GEAR_SLOT_SELECTED", GearSlotSelected);
            // After an equip, unequip or sale the shown details are out of date, so the panel
            // gives way to the preview.
            this.On<UIEvent>(new string[]{ "GEAR_ITEM_UNEQUIPED", "GEAR_ITEM_EQUIPED","GEAR_ITEM_SOLD" }, (e) => ShowCharacterPreview());

            this.On<ShopEvent>("ITEM_SELECTED", delegate(ShopEvent e)
            {
                if(e.view != "Shop")
                    return;
                
                // Unowned items (balance 0 or less) bring back the character info and preview. For
                // owned items the panel stays open only while a slot is selected or the selection
                // is an inventory slot; e.g. a deselected inventory slot makes the condition false
                // and leads to HideCharacterPreview.
                if(Store.GetItemBalance(e.inventoryID) <= 0)
                {
                    UIEvent.Emit("SHOW_CHARACTER_INFO");
                    ShowCharacterPreview();
                }
                else
                {
                    UIEvent.Emit("HIDE_CHARACTER_INFO");
                    if(GearSlot.selection == null ||  (!GearSlot.selection.Selected && !GearSlot.selection.IsInventoryUI))
                        ShowCharacterPreview();
                    else
                        HideCharacterPreview();
                }
            });

            this.On<ClientEvent>("LANGUAGE_CHANGE", delegate { InitGUI(); });

            ShowCharacterPreview();
        }

        public override void InitGUI()
        {
            // With no selected slot only the generic labels below are set; a selected slot whose
            // item is null returns early and skips them too.
            if(selectedSlot != null)
            {                
                GearItem item = selectedSlot.GetItem();
                if(item == null)
                    return;

                // GearSlotSelected can overwrite this label with "unlock" afterwards for
                // tier-gated items.
                SetLabel("EquipButtonTitle", selectedSlot.IsEquiped ? L.T("unequip") : L.T("equip"));
                L.SetText(title, L.T(item.id+"_title"));
                
                // Each "--" in the localized description becomes an inline sprite from the "icons"
                // sprite asset.
                string description = L.T(item.id+"_info").Replace("--","<sprite=\"icons\" index=2>");
                L.SetText(info, description);

                if(skillIcon != null)
                    skillIcon.sprite = UISprites.Get("Gear", item.id);

                SetLabel("SellPrice", "<sprite=\"icons\" index=6> "+ item.sellPrice);
                // Uses the same price call as the unlock confirmation handler, which fetches the
                // price again when it runs.
                SetLabel("UnlockSellPrice", "<sprite=\"icons\" index=4> "+ Gear.GetGearCurrentUnlockPrice(item) );
            }

            SetLabel("SellButtonTitle", L.T("sell"));
            SetLabel("NoButtonTitle", L.T("no"));
            SetLabel("YesButtonTitle", L.T("yes"));

            SetLabel("NoUnlockButtonTitle", L.T("no"));
            SetLabel("YesUnlockButtonTitle", L.T("yes"));
            SetLabel("ConfirmUnlockTitle", L.T("confirm_gear_unlock"));
        }

        private void ShowCharacterPreview()
        {
            gameObject.SetActive(false);
            UIEvent.Emit("SHOW_CHARACTER_PREVIEW");
        }

        private void HideCharacterPreview()
        {
            gameObject.SetActive(true);
            UIEvent.Emit("HIDE_CHARACTER_PREVIEW");
        }

        /// <summary>
        /// Only legendary items use the dragon head; for other rarities GearSlotSelected has
        /// already hidden it, so this returns without touching it.
        /// </summary>
        void DragonHeadVisibility(GearItem item, bool visible)
        {
            if(item.rarety.ToLower() != "legendary")
                return;

            transform.Find("DragonHead").gameObject.SetActive(visible);
        }

        void GearSlotSelected(UIEvent e)
        {
            // The click handler in GearSlot emits this event with the slot itself as sender, which
            // makes the cast hold.
            GearSlot slot = (GearSlot)e.sender;
            GearItem item = slot.GetItem();
            // An empty slot leaves the panel, its labels and its button handlers as they were.
            if(item == null)
                return;
            
            selectedSlot = slot;
            
            // Must follow the assignment above so the texts describe the new item.
            InitGUI();
            
            // The card background sprite is named after the rarity in lower case, e.g. "Legendary"
            // gives "gear_rarity_legendary".
            GetButton("CardBackground").GetComponent<Image>().sprite = UISprites.Get("Cards", "gear_rarity_"+item.rarety.ToLower());

            if(item.rarety.ToLower() == "legendary")
            {
                transform.Find("DragonHead").gameObject.SetActive(true);

                // Legendary cards place the title at y -111 instead of -97, 14 units lower,
                // keeping its x.
                GetLabel("ItemTitle").rectTransform.anchoredPosition = new Vector2(GetLabel("ItemTitle").rectTransform.anchoredPosition.x,-111);
            }
            else
            {
                transform.Find("DragonHead").gameObject.SetActive(false);

                GetLabel("ItemTitle").rectTransform.anchoredPosition = new Vector2(GetLabel("ItemTitle").rectTransform.anchoredPosition.x,-97);
            }

            // Tier gate: e.g. a tier 5 item for a level 3 player without bypass reads "unlock"; at
            // level 5 the label from InitGUI stays.
            if(item.tier > DashLegends.User.Current.level && !item.bypassTierGate)
            {
                SetLabel("EquipButtonTitle", L.T("unlock"));
            }
          

            // Listeners are replaced on each selection; otherwise handlers bound for earlier items
            // would also run.
            equipButton.onClick.RemoveAllListeners();
            equipButton.onClick.AddListener(delegate
            {
                // The gate is checked again at click time rather than taken from the moment of
                // selection.
                if(item.tier > DashLegends.User.Current.level && !item.bypassTierGate)
                {
                    confirmUnlock.gameObject.SetActive(true);
                }
                else
                {
                    EquipGearSlot(slot);
                }
            });

            sellButton.onClick.RemoveAllListeners();
            sellButton.onClick.AddListener(delegate{
                DragonHeadVisibility(item, false);
                confirmSale.gameObject.SetActive(true);
            });

            GetButton("NoButton").onClick.RemoveAllListeners();
            GetButton("NoButton").onClick.AddListener(delegate
            { 
                DragonHeadVisibility(item, true);
                confirmSale.gameObject.SetActive(false);
            });

            GetButton("NoUnlockButton").onClick.RemoveAllListeners();
            GetButton("NoUnlockButton").onClick.AddListener(delegate
            { 
                DragonHeadVisibility(item, true);
                confirmUnlock.gameObject.SetActive(false);
            });

            GetButton("YesButton").onClick.RemoveAllListeners();
            GetButton("YesButton").onClick.AddListener(delegate
            {
                confirmSale.gameObject.SetActive(false);
                DragonHeadVisibility(item, true);
                Gear.Sell(item);
            });

            GetButton("YesUnlockButton").onClick.RemoveAllListeners();
            GetButton("YesUnlockButton").onClick.AddListener(delegate
            {
                confirmUnlock.gameObject.SetActive(false);
                DragonHeadVisibility(item, true);

                // If the diamond balance is below the price (e.g. 30 against 50), the diamond shop
                // opens and nothing is taken; otherwise diamonds are taken and synced before
                // Gear.Unlock runs.
                int unlockPrice = Gear.GetGearCurrentUnlockPrice(item);
                if(Store.GetItemBalance("diamonds") < unlockPrice)
                {
                    ViewManager.Show("ShopOverlay", "Diamonds");
                    return;
                }

                Store.Take("diamonds", unlockPrice);
                DashLegends.UserEconomy.SyncVirtualItemPurchases();

                Gear.Unlock(item);
                SetLabel("EquipButtonTitle", L.T("equip"));
            });

            // Brings the panel up in place of the preview once the card is filled.
            HideCharacterPreview();
        }

        /// <summary>
        /// Unequips an equipped item. Otherwise it looks up the slot for the item's slot type in
        /// ShopView: an occupied slot swaps items, a locked one hands an equip callback to
        /// ShopView.OnNoFreeSlots and leaves the label unchanged, and a free one equips the item on
        /// ShopView.selectedCharacter.
        /// </summary>
        void EquipGearSlot(GearSlot slot)
        {
            GearItem item = slot.GetItem();
            if(slot.IsEquiped)
            {
                Gear.Unequip(item);
                SetLabel("EquipButtonTitle", L.T("equip"));
            }
            else
            {
                if(!ShopView.FindGearSlot(item.slot).IsEmpty)
                {
                    Gear.Swap(ShopView.FindGearSlot(item.slot).GetItem(), item);
                }
                else if(ShopView.FindGearSlot(item.slot).IsLocked)
                {
                    ShopView.OnNoFreeSlots(()=> Gear.Equip(item,ShopView.selectedCharacter));
                    return;
                }
                else
                {
                    Gear.Equip(item,ShopView.selectedCharacter);
                }
                SetLabel("EquipButtonTitle", L.T("unequip"));
            }

        }

        void OnDestroy()
        {
            // Drops event subscriptions so no handler runs against the destroyed panel.
            this.UnsubscribeAll();
            selectedSlot = null;
        }
    }
