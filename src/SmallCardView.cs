/*
 * A small card widget that shows either a skill card definition or a gear item, face up or face
 * down. PopulateInfo and PopulateGearInfo set the sprites, the quantity badge and the content
 * passed to the info view. ShowFront and ShowBack toggle the back cover and the badge. A tap runs
 * overwriteClickAction if one is set. Otherwise a face-up card opens its info and a face-down card
 * plays the flip animation.
 */
using EltaDex.Pool;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class SmallCardView : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI qty;
    public RectTransform qtyRect;

    public Image back;
	public Image backClosed;
    public Image front;
    public Image skillIcon;
    public Image qtyBg;

    public UI_Button button;
    public RectTransform rect;

    object content;
    bool showQty = true;
    bool showOnFront = false;

    /// <summary>
    /// Cards start face up, so a tap only flips a card after ShowBack has turned it over.
    /// </summary>
    bool isTurnedFront = true;
    /// <summary>
    /// Blocks a second flip from starting. It is cleared when the tween sequence is killed, which
    /// DOTween does on completion by default.
    /// </summary>
    bool isFlipping = false;

    public System.Action overwriteClickAction;

    public void Awake()
    {
        rect = GetComponent<RectTransform>();

        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(ShowInfo);

    }

    public void ShowFront()
    {
        isTurnedFront = true;
        back.gameObject.SetActive(false);
		
        // The badge returns only if the last populate call allowed quantities.
        if(showQty && qtyRect != null)
		{
			qtyRect.gameObject.SetActive(true);
		}
    }

    public void ShowFrontAnimated()
    {
        // Already showing its front or mid-flip, so there is nothing to flip and no flip event is sent.
        if(isTurnedFront || isFlipping)
        {
            return;
        }
        isFlipping = true;
        
        Sequence seq = DOTween.Sequence();

        Vector3 rot = transform.eulerAngles;
        Vector3 frontRot = new Vector3(rot.x, rot.y + 90, rot.z);

        // The card snaps to 180 degrees past its start, turns to 90 where the face swaps, then
        // turns back to the start. For a start of y 0 that is: jump to 180, turn to 90, show the
        // front, turn to 0.
        transform.eulerAngles = new Vector3(rot.x, rot.y + 180, rot.z);

        // The card scales up to 1.2 before turning and back to 1 afterwards. Each of the four
        // steps takes 0.2 s, 0.8 s in all.
        seq.Append(transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.2f));
        seq.Append(transform.DORotate(frontRot, 0.2f).OnComplete(() => { ShowFront(); }));
        seq.Append(transform.DORotate(rot, 0.2f));
        seq.Append(transform.DOScale(new Vector3(1f,1f,1f), 0.2f));
        seq.OnKill(() => { isFlipping = false; });

        seq.Play();

        UIEvent.Emit("CARD_FLIP", gameObject);
    }

    public void ShowBack()
    {
        isTurnedFront = false;
        back.gameObject.SetActive(true);

        if(qtyRect != null)
        qtyRect.gameObject.SetActive(false);
    }

    public void PopulateInfo(string cardID, bool showQty = true, bool showOnFront = false)
    {
        this.showQty = showQty;
        this.showOnFront = showOnFront;

        var def = SkillCards.CardsDefintions[cardID];

        if (def == null)
        {
            return;
        }

        string rarety = SkillCard.ColorByRarety(def.Rarety);

        if (skillIcon != null)
        {
            skillIcon.sprite = UISprites.Get("Skills", "icon_" + def.SkillID);
        }

        if (qtyBg != null)
        {
            qtyBg.sprite = UISprites.Get("Cards", "card_" + rarety + "_small_qty");
        }

        front.sprite = UISprites.Get("Cards", "card_" + rarety + "_small");

        if(canvasGroup != null)
        {
            canvasGroup.alpha = 1.0f;
        }

        if (showQty)
        {
            int count = UserCards.GetCount(def.CardID);
            qty.text = count.ToString();

            // A card the player owns none of is drawn at half opacity with the badge hidden, so a
            // count of 0 gives an alpha of 0.5.
            canvasGroup.alpha = count > 0 ? 1.0f : 0.5f;

            qtyRect.gameObject.SetActive(count > 0);
        }
        else if(qtyRect != null)
        {
            qtyRect.gameObject.SetActive(false);
        }

        // Stored so a tap can open the CardInfo view with this definition.
        content = def;
    }

    public void PopulateGearInfo(GearItem item, bool showOnFront = false)
    {
        if(item == null)
        {
            return;
        }

        // Gear never shows a quantity, so a later ShowFront keeps the badge hidden.
        showQty = false;
        this.showOnFront = showOnFront;

        string rarety = SkillCard.ColorByGearRarety(item.rarety);

        if (skillIcon != null)
        {
            skillIcon.sprite = UISprites.Get("Gear", item.id);
        }

        front.sprite = UISprites.Get("Cards", "card_" + rarety + "_small");

        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1.0f;
        }

        if(qtyRect != null)
        {
            qtyRect.gameObject.SetActive(false);
        }

        content = item;
    }

    public void ShowInfo()
    {
        if(overwriteClickAction != null)
        {
            overwriteClickAction();
            return;
        }

        if(showOnFront)
        {
            // Moving the card to the last sibling draws it above the other cards in its parent.
            rect.SetAsLastSibling();
        }

        if(isTurnedFront)
        {
			ViewManager.Show("CardInfo", content);
        }
        else
        {
            ShowFrontAnimated();
        } 
    }
}
