/*
 * Shows one skill card or gear item enlarged in a modal. OnViewInit caches the background rect and
 * its CanvasGroup, and OnShow picks ShowCard or ShowGearItem by the runtime type of the data. Each
 * of those takes a rarity-specific card prefab from AssetPool, parents it under the background,
 * fills in the icon, title and description, and fades the group in. The card instance stays in a
 * field until OnHide returns it to the pool, and a click anywhere fades the view out before
 * closing it.
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using EltaDex.Economy;
using EltaDex.Pool;

using DG.Tweening;

using DashLegends;

using TMPro;

public class CardInfoView : ModalView {

    RectTransform cardParent;

    GameObject card;
    CanvasGroup canvasGroup;

    public override void OnViewInit() {
        cardParent = transform.Find("Content/Canvas/Background").GetComponent<RectTransform>();
        canvasGroup = cardParent.GetComponent<CanvasGroup>();
    }

    public override void OnShow(object data) {
        // Data of any other type matches neither check, so no card is fetched.
        if (data is SkillCard) {
            ShowCard(data as SkillCard);
        }
        if(data is GearItem){
            ShowGearItem(data as GearItem);            
        }
    }

    void ShowCard(SkillCard skillCard) {
        // The prefab name is "Card_" followed by the rarity string, so each rarity has its own
        // pooled card prefab.
        string cardName = "Card_" + SkillCard.RaretyString(skillCard.Rarety);

        card = AssetPool.Get(cardName);
        card.transform.SetParent(cardParent, false);
        // This runs after the card is parented under this view, so the label lookup used by
        // SetLabel can include the new card's texts.
        FindAllTextLabels();

        // load info
        card.transform.Find("Icon").GetComponent<Image>().sprite = UISprites.Get("Skills", "icon_" + skillCard.SkillID);
        SetLabel("Text_Name", L.T(skillCard.SkillID + "_title"));
     
        string desc = L.T(skillCard.SkillID + "_info");
        // Every "--" in the localized description becomes a TextMeshPro inline sprite from the
        // "icons" asset, indexed by the card's rarity in string form.
        desc = desc.Replace("--", "<sprite=\"icons\" index=" + skillCard.Rarety.ToString() + ">");
        card.transform.Find("Text_Description").GetComponent<TextMeshProUGUI>().text = desc;
        SetLabel("Text_Description", desc);
        // The badge is switched back on because a pooled card may last have been used for a gear
        // item, and ShowGearItem hides it.
        card.transform.Find("CardTypeBg").gameObject.SetActive(true);
        card.transform.Find("CardTypeBg").GetComponent<Image>().sprite = UISprites.Get("Cards", "ui_cards_icon_" + SkillCard.TypeString(skillCard.CardType) + "_bg");
        card.transform.Find("CardTypeBg/CardTypeIcon").GetComponent<Image>().sprite = UISprites.Get("Cards", "ui_cards_icon_" + SkillCard.TypeString(skillCard.CardType));

        card.SetActive(true);

        // Alpha is set to 0 before the fade because OnClickAnywhere leaves the group faded out.
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1f, 0.5f);
    }
    
    void ShowGearItem(GearItem item) {
        // Gear rarity is mapped to the skill-card rarity index, so gear items reuse the same card
        // prefabs.
        string cardName = "Card_" + SkillCard.RaretyString(SkillCard.GearRaretyToIndex(item.rarety));

        card = AssetPool.Get(cardName);
        card.transform.SetParent(cardParent, false);
        FindAllTextLabels();

        // load info
        card.transform.Find("Icon").GetComponent<Image>().sprite = UISprites.Get("Gear", item.id);
        SetLabel("Text_Name", L.T(item.id + "_title"));

        string desc = L.T(item.id + "_info");
        desc = desc.Replace("--", "<sprite=\"icons\" index=" + SkillCard.GearRaretyToIndex(item.rarety).ToString() + ">");       
        card.transform.Find("Text_Description").GetComponent<TextMeshProUGUI>().text = desc;
        SetLabel("Text_Description", desc);
        // Gear items have no card type, so the type badge is hidden.
        card.transform.Find("CardTypeBg").gameObject.SetActive(false);

        card.SetActive(true);

        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1f, 0.5f);
    }


    public override void OnHide() {

        // The instance goes back to the pool so a later ShowCard or ShowGearItem can reuse it.
        AssetPool.Recycle(card);
        card = null;

    }

    public override void OnClickAnywhere() {

        // The close is deferred until the 0.3 s fade-out completes.
        canvasGroup.DOFade(0, 0.3f).OnComplete(() => {
            OnButton_Close();
        });

    }
}
