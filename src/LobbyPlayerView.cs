/*
 * Shows one player's slot in the lobby: name, level, pet icon and skill cards, one per icon under
 * PlayerInfo/Skills, or a waiting animation when the slot is empty. SetData and ClearData switch
 * between the filled and waiting states. Cards arrive either directly through SetCards or, while
 * the view is enabled, from room property changes. skillIcons and skillCards are parallel lists by
 * slot index; SetCard and HideCard keep both in step, and ShowCardInfo opens CardInfo with the
 * stored card.
 */
using DG.Tweening;
using System.Collections.Generic;
using EltaDex.Pool;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class LobbyPlayerView : MonoBehaviour, IGameEvent
{
    public PhotonView photonView;

    public RectTransform playerInfo;
    public TMPro.TextMeshProUGUI username;
    public TMPro.TextMeshProUGUI level;
    public Image petIcon;

    public Transform playerPosition;

    public Image WaitingAnim;

    public int viewIndex;
    private List<Image> skillIcons = new List<Image>();
    private List<SkillCard> skillCards = new List<SkillCard>();

    void Awake()
    {
        Transform skills = transform.Find("PlayerInfo/Skills");
        for (int i = 0; i < skills.childCount; ++i)
        {
            // Each found icon gets a null placeholder in skillCards so both lists stay the same
            // length.
            var card = skills.GetChild(i).transform.Find("Icon").GetComponent<Image>();
            if (card != null)
            {
                skillIcons.Add(card);
                skillCards.Add(null);
            }

            Button btn = skills.GetChild(i).transform.Find("Icon").GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            int idx = i;
            // idx copies i so each button opens the card at its own slot.
            btn.onClick.AddListener(delegate { ShowCardInfo(idx); });
        }
    }

    public void OnEnable()
    {
        this.On<LobbyEvent>("ROOM_PROPERTIES_CHANGED", LobbyEvent_RoomProprties);
    }

    public void OnDisable()
    {
        this.UnsubscribeAll();
    }

    public void SetData(PhotonView photonView, string username, int level, string pet, int league)
    {
        this.photonView = photonView;
        SetLoadingState(false);
        this.username.text = username.ToUpper();
        this.level.text = level.ToString();
        playerInfo.gameObject.SetActive(true);

        var sprite = UISprites.Get("Character", "icon_pet_" + pet);
        if (sprite == null)
            Debug.LogError("Null pet sprite: " + pet);
        this.petIcon.sprite = sprite;
    }

    public void ClearData()
    {
        HideCards();
        photonView = null;
        username.text = string.Empty;
        playerInfo.gameObject.SetActive(false);
        // The waiting animation shows only while PhotonNetwork reports a connection.
        SetLoadingState(PhotonNetwork.connected);
    }

    public void SetCards(string cards)
    {
        // An empty string hides every card instead of being split.
        if (cards.Length == 0)
        {
            HideCards();
            return;
        }

        UpdateCards(cards);
    }

    public void SetLoadingState(bool enabled)
    {
        if (WaitingAnim == null)
            return;
        
        WaitingAnim.gameObject.SetActive(enabled);
        if (!enabled)
            return;

        var twn = WaitingAnim.GetComponent<DOTweenAnimation>();
        if (twn == null)
            return;
        
        // Waiting animations are staggered by slot; for example, viewIndex 3 restarts after 0.6 s.
        twn.tween.SetDelay(viewIndex * 0.2f);
        twn.tween.Restart();
    }

    public void UpdateCards(string cards)
    {
        // Split keeps empty entries, so "a,,b" sets slots 0 and 2 and hides slot 1, and ids beyond
        // the icon count are ignored by the bounds check.
        string[] cardIds = cards.Split(new char[] { ',' });
        for (int i = 0; i < cardIds.Length; ++i)
        {
            if (cardIds[i].Length > 0)
                SetCard(i, cardIds[i]);
            else
                HideCard(i);
        }
    }

    public void HideCards()
    {
        for (int i = 0; i < skillIcons.Count; ++i)
        {
            HideCard(i);
        }
    }

    public void HideCard(int i)
    {
        // Ignores out-of-range slots and icons with no parent, since the parent object is what
        // gets hidden.
        if (skillIcons.Count - 1 < i || skillIcons[i] == null || skillIcons[i].transform.parent == null)
            return;
        
        skillIcons[i].transform.parent.gameObject.SetActive(false);
        skillCards[i] = null;
    }

    public void SetCard(int i, string cardId)
    {
        if (skillIcons.Count - 1 < i || skillIcons[i] == null || skillIcons[i].transform.parent == null)
            return;

        // Looks up the card by id and uses its SkillID to pick the icon sprite.
        var card = SkillCards.CardsDefintions[cardId];
        skillIcons[i].transform.parent.gameObject.SetActive(true);
        skillIcons[i].sprite = UISprites.Get("Skills", "icon_" + card.SkillID);
        skillCards[i] = card;
    }

    public void ShowCardInfo(int idx)
    {
        if (skillCards[idx] == null)
            return;

        ViewManager.Show("CardInfo", skillCards[idx]);
    }

    public void Destroy()
    {
        skillIcons.Clear();
        skillCards.Clear();
    }

    public void LobbyEvent_RoomProprties(LobbyEvent e)
    {
        // Room updates are ignored until SetData has attached a PhotonView.
        if (photonView == null)
            return;

        var changed = e.roomProperties;
        foreach (System.Collections.DictionaryEntry entry in changed)
        {
            var key = entry.Key as string;
            if (key == null)
                continue;

            var value = entry.Value as string;
            if (value == null || !key.Contains("_"))
                continue;

            // Keys look like "<viewID>_cards"; only keys holding "_" with an integer first part
            // are parsed.
            var keys = key.Split('_');
            int viewID;
            if (!int.TryParse(keys[0], out viewID))
                continue;
            // keys[1] always exists, since the key was checked to contain an underscore.
            var skillType = keys[1];

            if (skillType != "cards")
                continue;

            // Only an entry whose view id matches this slot's PhotonView updates the cards.
            if (photonView.viewID != viewID)
                continue;

            UpdateCards(value);
        }
    }
}
