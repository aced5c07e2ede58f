/*
 * Represents one gear slot in the UI, holding at most one GearItem, used either in inventory lists
 * or in a character's equipment (IsInventoryUI). Awake looks up the child images and tier label,
 * so SetItem and Empty must be called after it. A click on a locked slot opens the no-free-slots
 * prompt, an empty one emits GEAR_EMPTY_SLOT_CLICKED, and a filled one becomes selected and emits
 * GEAR_SLOT_SELECTED with itself as sender. The static selection field makes sure only one slot
 * across all instances is highlighted at a time.
 */
using System;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

    public class GearSlot : MonoBehaviour, IGameEvent
    {
       
        /// <summary>
        /// Null when the slot is empty; SetItem and Empty update it together with IsEmpty.
        /// </summary>
        GearItem item;

        Image icon;
        Image background;

        TMPro.TextMeshProUGUI tierLabel;

        [NonSerialized]
        public string slotType;
        public bool IsEmpty = true;
        /// <summary>
        /// Not serialized, so it starts true and any change must come from code.
        /// </summary>
        [NonSerialized]
        public bool IsInventoryUI = true;

        public bool IsLocked;
        Image lockIcon;
        

        /// <summary>
        /// Counts as equipped when the item's equiped string is non-empty.
        /// </summary>
        public bool IsEquiped
        {
            get{
                return item != null && !string.IsNullOrEmpty(item.equiped);
                }
        }
        

        /// <summary>
        /// The slot most recently selected across all instances, or null.
        /// </summary>
        public static GearSlot selection;
        private bool selected;
        public bool Selected
        {
            get{
                return selected;
            }
            // Selecting this slot deselects the previous one first; that inner call sets false, so
            // it does not recurse further. Setting false leaves selection unchanged.
            set{
                selected = value;

                background.sprite = UISprites.Get("Gear", selected ? "ui_home_icon_gold_base" : "ui_home_icon_character_base");
                if(selection != null && selection != this && selected)
                {
                    selection.Selected = false;
                    selection = null;
                }
                if(selected)
                    selection = this;
            }
        }

        void Awake()
        {
            icon = gameObject.transform.FindChild("Icon").GetComponent<Image>();
            lockIcon = gameObject.transform.FindChild("Lock").GetComponent<Image>();

            // The "Level" child is optional; without it tierLabel stays null and tier text is
            // skipped.
            Transform labelTransform = gameObject.transform.FindChild("Level");
            if(labelTransform != null)
                tierLabel = labelTransform.GetComponent<TMPro.TextMeshProUGUI>();

            background = gameObject.GetComponent<Image>();

            // The slot type comes from the object name, e.g. "WeaponSlot" gives "Weapon"; Empty
            // uses it as the placeholder sprite name.
            this.slotType = gameObject.name.Replace("Slot",String.Empty);

            UI_Button button = gameObject.GetComponent<UI_Button>();
            button.onClick.RemoveAllListeners();

            button.onClick.AddListener(delegate
            {
                if(IsLocked)
                {
                    ShopView.OnNoFreeSlots();
                    return;
                }

                if(IsEmpty)
                {
                    UIEvent.Emit("GEAR_EMPTY_SLOT_CLICKED");
                   
                    return;
                }
                
                Selected = true;
                
                UIEvent.Emit("GEAR_SLOT_SELECTED", this);

            });

            // Only non-inventory slots react. The sender is a character id; the slot locks when it
            // holds no item, is not equipped and that character has no unlocked slots, and unlocks
            // otherwise.
            this.On<UIEvent>("GEAR_SLOT_UNLOCKED", (UIEvent e)=>{
                if(IsInventoryUI)
                    return;
                
                string characterIdAux = (string)e.sender;
                
                if(item == null && !Gear.HasUnlockedSlotsForCharacter(characterIdAux) && !IsEquiped)
                    Lock();
                else
                    Unlock();
            });

            // These subscriptions are made only if an item is already present when Awake runs.
            if(IsInventoryUI && tierLabel != null && item != null)
            {
                L.SetText(tierLabel, L.T("lvl")+ " " +  item.tier);
                this.On<ClientEvent>("LANGUAGE_CHANGE", delegate(ClientEvent e){
                    L.SetText(tierLabel, L.T("lvl")+ " " +  item.tier);
                });

                this.On<UIEvent>("GEAR_ITEM_UNLOCKED", (e) => 
                {
                    // Unlock events for other items are ignored; the tier label marks a gated
                    // item, so it is hidden once that item is unlocked.
                    if(e.sender as GearItem != item)
                        return;
                    
                    tierLabel.gameObject.SetActive(false);
                });
            }
        }
        
        void OnDestroy()
        {
            this.UnsubscribeAll();
        }
        
        public void SetItem(GearItem item)
        {
            this.item = item;
            icon.sprite = UISprites.Get("Gear", item.id);

            this.IsEmpty = false;

            if(tierLabel != null)
                tierLabel.gameObject.SetActive(true);

            if(IsInventoryUI)
            {
                L.SetText(tierLabel, L.T("lvl")+ " " +  item.tier);
            }
            // The tier label stays visible only in inventory slots whose item is still gated, e.g.
            // tier 6 for a level 4 player without bypass.
            if(!IsInventoryUI || item.tier <= DashLegends.User.Current.level || item.bypassTierGate)
            {
                if(tierLabel != null)
                       tierLabel.gameObject.SetActive(false);
            }
        }

        public GearItem GetItem()
        {
            return item;
        }

        /// <summary>
        /// Deselects before clearing the item and resets the icon to the slot-type placeholder.
        /// </summary>
        public void Empty()
        {
            this.IsEmpty = true;

            icon.sprite = UISprites.Get("Gear", slotType);

            this.Selected = false;

            item = null;
        }

        /// <summary>
        /// Lock and Unlock set the flag that the click handler checks first, along with the lock
        /// icon.
        /// </summary>
        public void Lock()
        {
            lockIcon.gameObject.SetActive(true);
            IsLocked = true;
        }

        public void Unlock()
        {
            lockIcon.gameObject.SetActive(false);
            IsLocked = false;
        }
    }
