/*
 * Plays the opening of a card pack. OnShow takes a list of card ids, and PopulateDeck builds one
 * pooled SmallCard per id in a grid whose spacing depends on the card count. After 0.1 s,
 * AnimateDeck turns the grid off and slides the cards in from off-screen one after another. When
 * that sequence ends, a CARDPACK_OPENED shop event is emitted and the Done button appears;
 * OnButton_Done ignores presses until then. OnHide stops the timers owned by this view and
 * recycles the cards.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using EltaDex.Utils;
using EltaDex.Pool;

using DG.Tweening;

using TMPro;

public class CardPackView : ModalView {

    public GridLayoutGroup grid;

    bool animationOver = false;

    List<SmallCardView> cards = new List<SmallCardView>();

    List<string> cardIds = new List<string>();

    public override void OnShow(object data) {
        SetLabel("Text_Title", L.T("new_card_pack", "NEW CARD PACK"));
        SetLabel("Text_Done",  L.T("accept"));

        animationOver = false;

        cardIds.Clear();
        cards.Clear();

        // The data is cast directly, so data of another type throws InvalidCastException; null
        // passes the cast and is caught by the check below.
        cardIds = (List<string>)data;

        if (cardIds == null) {
            Debug.Log("Invalid card pack data..");
            return;
        }

        // Done stays hidden until the entrance animation finishes.
        GetButton("Button_Done").gameObject.SetActive(false);

        PopulateDeck();
        // AnimateDeck reads each card's anchoredPosition as its slide target, so it runs after
        // this short wait, once the grid has had time to place the cards.
        Timer.Wait(0.1f).Owner(this).OnComplete(AnimateDeck).Start();
    }

    public override void OnHide() {

        // stop animation
        Timer.StopOwnedBy(this);

        // The cards list itself is only cleared on the next OnShow.
        for (int i = 0; i < cards.Count; ++i) {
            AssetPool.Recycle(cards[i].gameObject);
        }

    }

    public void PopulateDeck() {
        grid.enabled = true;
        grid.spacing = new Vector2(GetSpacing(), 0);

        for (int i = 0; i < cardIds.Count; ++i) {

            // create the card
            GameObject card = AssetPool.Get("SmallCard");
            card.transform.SetParent(grid.transform, false);
            card.gameObject.SetActive(true);

            // populate it Info
            SmallCardView view = card.GetComponent<SmallCardView>();
            view.PopulateInfo(cardIds[i], false, true);
            // Cards start invisible, and AnimateDeck fades each one in.
            view.canvasGroup.alpha = 0;

            // save it
            cards.Add(view);

        }
    }

    // Animting the cards entering the screen
    public void AnimateDeck() {

        const float cardEntranceDuration = 1f;

        // One second of entrance time is split across the cards: with 4 cards, each slide lasts
        // 0.25 s.
        float animationDuration = (cardEntranceDuration / cards.Count);

        // An enabled GridLayoutGroup controls its children's positions, so it is turned off before
        // the positions are tweened.
        grid.enabled = false;

        Sequence sequence = DOTween.Sequence();

        // With more than 3 cards, the targets alternate 100 units up and down (+100, -100, +100…)
        // because the sign flips after each card; with 3 or fewer the offset is 0.
        float offsetY = cards.Count > 3 ? 100f : 0;

        for (int i = 0; i < cards.Count; ++i) {
            SmallCardView smallCard = cards[i];

            var setPos = smallCard.rect.anchoredPosition;
            setPos.y += offsetY;

            // Each card starts far off to the left at its target height.
            smallCard.rect.anchoredPosition = new Vector2(-4000, setPos.y);

            // Append chains each card's fade and slide after the previous card's, so the cards
            // enter one at a time.
            sequence
            .Append(cards[i].canvasGroup.DOFade(1, 0.01f).OnComplete(() => {
                smallCard.ShowFront();
            }))
            .Append(smallCard.rect.DOAnchorPos(setPos, animationDuration).SetDelay(0.05f).OnComplete(() => {
                UIEvent.Emit("SMOKE_PUFF", smallCard.gameObject);
            }));

            offsetY *= -1f;

            smallCard.gameObject.SetActive(true);
        }

        sequence.OnComplete(() => {
            // we're done animating
            ShopEvent.Emit("CARDPACK_OPENED", null, null, null, null, null, string.Empty);

            animationOver = true;
            GetButton("Button_Done").gameObject.SetActive(true);
        });

        sequence.Play();

    }


    // so that the cards have a good spacing no matter how many we have
    public int GetSpacing() {

        // Spacing by card count: fewer than 6 gives 30, 6 to 8 gives -70, and 9 or more gives
        // -150. The negative values make neighbouring cards overlap.
        int cardCount = cardIds.Count;

        if (cardCount < 6) {
            return 30;
        }
        if (cardCount >= 6 && cardCount < 9) {
            return -70;
        }
        if (cardCount >= 9) {
            return -150;
        }

        return 0;
    }

    public void OnButton_Done() {
        // Presses are ignored until the sequence's OnComplete sets animationOver.
        if (!animationOver) {
            return;
        }

        OnButton_Close();
    }
}
