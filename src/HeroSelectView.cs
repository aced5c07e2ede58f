/*
 * Runs the onboarding hero picker. Four fixed starting characters drop into grid slots with
 * staggered tweens, the player taps a slot to select it, and Play commits the choice. OnViewInit
 * hides the slot parts and the Play button, then runs LoadCharacters after a 0.1 s timer, which
 * fills characterPreviews and characterPreviewsAnimator in slot order. UpdateSelection reads those
 * lists and sets selectedIndex. OnButton_Play uses that index to store the character, a random pet
 * and a starter pack id, then syncs and moves to the Lobby. OnHide returns the previews to
 * AssetPool and empties both lists.
 */
using DashLegends;
using DG.Tweening;
using System.Collections.Generic;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class HeroSelectView : ModalView
{
    public Transform grid;
    private List<Transform> heroSlots = new List<Transform>();

    /// <summary>
    /// Order matters: entry i is shown in grid child i, and i is the index that slot's button
    /// passes to UpdateSelection.
    /// </summary>
    private List<string> startingCharacters = new List<string>() { "dutch", "farah", "mike", "ari" };
    private List<string> startingPets = new List<string>() { "tiger", "wolf" };
    private List<GameObject> characterPreviews = new List<GameObject>();
    private List<Animator> characterPreviewsAnimator = new List<Animator>();
    private int selectedIndex = -1;

    public override void OnViewInit()
    {
        GetButton("Button_Play").gameObject.SetActive(false);

        heroSlots.Clear();
        for (int i = 0; i < grid.childCount; ++i)
        {
            heroSlots.Add(grid.GetChild(i));
            heroSlots[i].Find("Skill").gameObject.SetActive(false);
            heroSlots[i].Find("Name").gameObject.SetActive(false);
            heroSlots[i].Find("Background").gameObject.SetActive(false);
        }

        // Until LoadCharacters runs, the preview lists are empty, so UpdateSelection ignores any
        // click.
        Timer.Wait(0.1f).OnComplete(LoadCharacters).Start();
    }

    public override void OnShow(object data)
    {
        SetLabel("Text_Start", L.T("button_start"));
        SetLabel("Text_Select", L.T("hero_select_title"));
    }

    public override void OnHide()
    {
        for (int i = 0; i < characterPreviews.Count; ++i)
        {
            AssetPool.Recycle(characterPreviews[i]);
        }
        characterPreviews.Clear();
        characterPreviewsAnimator.Clear();

        // Closing the picker always clears the lobby tutorial flag, so the tutorial counts as not
        // passed.
        UserPolicy.HasPassedLobbyTutorial = false;
    }

    public void LoadCharacters()
    {
        characterPreviews.Clear();
        characterPreviewsAnimator.Clear();

        // Assumes the grid has at least as many children as startingCharacters, since heroSlots[i]
        // is indexed directly.
        for (int i = 0; i < startingCharacters.Count; ++i)
        {
            var nameLabel = heroSlots[i].transform.Find("Name");
            var skillHolder = heroSlots[i].transform.Find("Skill");

            var character_anim = AssetPool.Get("CharacterAnimation");
            character_anim.transform.position = heroSlots[i].transform.position;
            character_anim.transform.localScale = new Vector3(2f, 2f, 2f);

            L.SetText(nameLabel.GetComponent<TMPro.TextMeshProUGUI>(), L.T("character_" + startingCharacters[i] + "_title"));
            // Copy of i so each button's delegate keeps its own slot index instead of the shared
            // loop variable.
            int idx = i;
            Button btn = heroSlots[i].transform.Find("Button").GetComponent<Button>();
            // Clears listeners from an earlier load so a reused button fires UpdateSelection only
            // once.
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(delegate { UpdateSelection(idx); });

            var inventory = character_anim.transform.Find("CharacterRig").GetComponent<Inventory>();
            inventory.Load(startingCharacters[i]);
            var anim = inventory.GetComponent<Animator>();

            characterPreviewsAnimator.Add(anim);
            characterPreviews.Add(character_anim);
            
            //Intro animation
            character_anim.transform.localScale = new Vector3(3f, 3f, 1f);
            // The preview starts 30 units above its slot at scale 3 and plays the fall animation
            // until the tween lands it.
            character_anim.transform.position = heroSlots[i].transform.position + new Vector3(0f, 30f, 0f);

            character_anim.gameObject.SetActive(true);
            anim.Play("character_fall");

            // Drops are staggered by slot: slot 0 starts after 0.5 s and slot 2 after 1.5 s, and
            // each takes 0.5 s before switching to idle.
            character_anim.transform.DOMove(heroSlots[i].transform.position, 0.5f).SetDelay(0.5f + (i * 0.5f)).OnComplete(delegate
            {
                anim.Play("character_idle");
            });

            var skillPos = skillHolder.transform.position;
            // The skill panel and name slide into place over 1 s, starting at 0.3 s plus 0.5 s per
            // slot, which is 0.2 s ahead of that slot's drop.
            skillHolder.transform.position = skillPos + new Vector3(0f, -30f, 0f);
            skillHolder.GetComponent<RectTransform>().DOMove(skillPos, 1f).SetDelay(0.3f + (i * 0.5f));

            var labelPos = nameLabel.transform.position;
            nameLabel.transform.position = skillPos + new Vector3(0f, 30f, 0f);
            nameLabel.GetComponent<RectTransform>().DOMove(labelPos, 1f).SetDelay(0.3f + (i * 0.5f));

            PopulateChracterInfo(heroSlots[i], startingCharacters[i]);

            heroSlots[i].Find("Skill").gameObject.SetActive(true);
            heroSlots[i].Find("Name").gameObject.SetActive(true);
        }
    }

    public void UpdateSelection(int idx)
    {
        // Rejects indexes outside the loaded previews, including any click before LoadCharacters
        // has run.
        if (idx < 0 || idx > characterPreviewsAnimator.Count - 1)
            return;

        selectedIndex = idx;
        if (selectedIndex >= 0)
            GetButton("Button_Play").gameObject.SetActive(true);

        for (int i = 0; i < heroSlots.Count; ++i)
        {
            heroSlots[i].transform.Find("Background").gameObject.SetActive(i == selectedIndex);
        }

        // A zero-length cross-fade switches the selected preview straight to the buy_success
        // state.
        characterPreviewsAnimator[selectedIndex].CrossFade("buy_success", 0f);
    }

    public void PopulateChracterInfo(Transform slot, string inventoryID)
    {
        slot.Find("Skill").gameObject.SetActive(true);

        // Removes a character_ prefix if present; the starting ids have none, so dutch becomes
        // skill_dutch.
        var skillID = inventoryID.Replace("character_", string.Empty);
        const string SKILL_PREFIX = "skill_";
        var skill_id = SKILL_PREFIX + skillID;
        var skill_title = L.T(skill_id + "_title", skill_id);
        var info = L.T(skill_id + "_info", skill_id);
        // Each -- in the info text becomes an inline sprite from the icons sprite asset.
        info = info.Replace("--", "<sprite=\"icons\" index=2>");
        L.SetText(slot.Find("Skill/Text_SkillInfo").GetComponent<TMPro.TextMeshProUGUI>(), info);
        L.SetText(slot.Find("Skill/Text_SkillName").GetComponent<TMPro.TextMeshProUGUI>(), skill_title);
    }

    public void OnButton_Play()
    {
        // Relies on selectedIndex having been set; only a valid selection activates the Play
        // button.
        var selectedChar = startingCharacters[selectedIndex];
        User.Current.inventory = selectedChar;
        // Integer Random.Range excludes its upper bound, so the index covers every entry of
        // startingPets.
        User.Current.pet_id = startingPets[UnityEngine.Random.Range(0, startingPets.Count)];
        //Lets give the player a head start in the SALE!
        var starterPackID = Globals.STARTER_PACK_MEN;

        // dutch and mike get the men's starter pack; every other starting character gets the
        // women's.
        if (selectedChar == "dutch" || selectedChar == "mike")
            starterPackID = Globals.STARTER_PACK_MEN;
        else
            starterPackID = Globals.STARTER_PACK_WOMEN;

        PlayerPrefs.SetString(Globals.STARTER_PACK_ID_KEY, starterPackID);
        Analytics.SendActionEvent("Onboarding", "Hero" + selectedChar);

        //Make sure player has the skin and pet we pick, should be idempotent
        EltaDex.Economy.Store.Give("character_" + User.Current.inventory, 1);
        EltaDex.Economy.Store.Give("pet_" + User.Current.pet_id, 1);

        // Saves locally first, then pushes economy and inventory remotely, all before leaving for
        // the Lobby.
        User.SyncLocal();
        UserEconomy.SyncRemote();
        User.SyncRemoteInventory();

        ViewManager.Hide("HeroSelect");
        ViewManager.TransitionTo("Lobby", null, DeviceInfo.IsLowProfile, true);
    }
}
