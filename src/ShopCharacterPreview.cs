/*
 * Shows a pooled, animated character or pet for one shop category inside a tab panel. InitPreview
 * spawns the prefab named after the category, then finds its rig's Inventory and Animator; the tab
 * callbacks show, hide and finally recycle it. While the view is shown, ITEM_SELECTED events for
 * the matching category and view load that item's look and sounds onto the rig, and purchase
 * successes play a buy animation. InitPreview must run before these events, since they use the
 * animator and inventory it fetches.
 */
using System;
using UnityEngine;
using EltaDex;
using EltaDex.Pool;
using EltaDex.Utils;

public class ShopCharacterPreview : View, IGameEvent, ITabPanelView
{
    private GameObject character;
    private Animator characterAnimator;

    private Inventory characterInventory;

    public string characterLayer = "ShopCharacter";
    public string category = string.Empty;
    public string view = string.Empty;

    public override void OnViewShow()
    {
        this.On<ShopEvent>("ITEM_SELECTED", e =>
        {
            if (e.inventoryCategory != category || e.view != view)
                return;

            LoadInventory(e.inventoryID);
        });

        this.On<ShopEvent>("ITEM_PURCHASE_SUCCESS", e =>
        {
            if(e.item.Category != category)
                return;
            // In the Characters view, the animation is skipped while the view named "Shop" is
            // visible.
            if (view == "Characters" && ViewManager.IsViewVisible("Shop"))
                return;

            characterAnimator.CrossFade("buy_success", 0f);
            if (category == "pet")
            {
                // Pets also emit MOUNT_PET with the animator.
                AnimationActionEvent.Emit("MOUNT_PET", characterAnimator, false);
            }
        });
    }

    public override void OnViewHide()
    {
        this.UnsubscribeAll();
    }

    public void OnInitTab()
    {
        InitPreview();
    }

    public void OnShowTab()
    {
        ShowPreview();
    }

    public void OnHideTab()
    {
        HidePreview();
    }

    public void OnDestroyTab()
    {
        this.UnsubscribeAll();

        AssetPool.Recycle(character);
        character = null;
        characterAnimator = null;
        characterInventory = null;
    }

    public void ShowPreview()
    {
        if (character != null)
        {
            character.gameObject.SetActive(true);
            character.gameObject.transform.position = transform.position;
        }
    }

    public void HidePreview()
    {
        if (character !=  null)
        {
            character.gameObject.SetActive(false);
        }
    }

    public void InitPreview()
    {
        // Category "pet" gives "PetAnimation" and "PetRig"; an empty category throws on
        // category[0].
        string characterId = char.ToUpper(category[0]) + category.Substring(1) + "Animation";
        string rigName = char.ToUpper(category[0]) + category.Substring(1) + "Rig";

        if (character == null)
        {
            character = AssetPool.Get(characterId);
            character.transform.position = transform.position;
            character.transform.localScale = transform.localScale;
        }

        if (characterInventory == null)
        {
            // The rig is found by name under the spawned prefab and cached, so later calls reuse
            // it.
            characterInventory = character.transform.FindChild(rigName).GetComponent<Inventory>();
            characterAnimator = characterInventory.GetComponent<Animator>();
        }
    }

    void LoadInventory(string id)
    {
        bool isPet = id.Contains("pet_");
        // Strips the prefix so that "pet_" plus a name loads just that name.
        id = id.Replace("character_", string.Empty);
        id = id.Replace("pet_", string.Empty);

        string idle = category == "character" ? "character_idle" : "pet_idle";
        // Starts the idle animation at a random point so it does not always begin on the same
        // frame.
        characterAnimator.Play(idle, 0, UnityEngine.Random.value);

        //load inventory
        characterInventory.Load(id);
        characterInventory.GetComponent<SoundSet>().Load(id, false);

        //update item sprites layer
        character.UpdateSpriteLayer(characterLayer);
        // Pets use sort order 2, and all other ids use 0.
        character.UpdateSpriteSortOrder(isPet ? 2 : 0);
    }
}
