/*
 * Modal listing every achievement as a reusable card with a "claimed / total" level counter.
 * InitGUI runs on each show: it fills the cached card list, taking cards from the pool only for
 * indexes it has not built before, and UpdateCard picks one of three card states from the
 * achievement's levels. Claiming through a card emits ACHIEVEMENT_CLAIMED, which updates the
 * counter and marks that a sync is needed. OnHide then pushes achievements remotely once, only if
 * something was claimed while open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using DashLegends;
using EltaDex.Utils;
using L = EltaDex.Utils.L;
using EltaDex.Pool;
using EltaDex.Misc;

public class AchievementsView : ModalView
{
    public Image m_ScrollContent;
    List<GameObject> cardsGo = new List<GameObject>();
    bool m_hasClaimedAchievements;

    public override void InitGUI()
    {
        SetLabel("Text_PanelTitle", "achievements".T());
        SetLabel("Text_CompletedTitle", "completed".T());

        List<Achievement> achievements = Achievements.GetItems();

        for (int cardIndex = 0; cardIndex < achievements.Count; cardIndex++)
        {
            GameObject card = null;

            // Cards are built lazily, for example with three cached cards and five achievements,
            // indexes 3 and 4 come from the pool and the first three are reused.
            if (cardsGo.Count - 1 < cardIndex)
            {
                card = AssetPool.Get("AchievementCard"); 
                card.transform.position = Vector3.zero;
                card.transform.rotation = Quaternion.identity;
                card.gameObject.SetActive(true);
                cardsGo.Add(card);

                card.transform.SetParent(m_ScrollContent.transform, false);
            }
            else
            {
                card = cardsGo[cardIndex];
                card.SetActive(true);
            } 

            UpdateCard(achievements[cardIndex], card);  
        }

        SetLabel("Text_Completed", Achievements.ClaimedLevelCount + " / " + Achievements.TotalLevelCount);

        // Registered on each InitGUI; BaseView.Hide unsubscribes all handlers, so the subscription
        // does not pile up across shows.
        this.On<UIEvent>("ACHIEVEMENT_CLAIMED", (UIEvent e) =>
        {
            SetLabel("Text_Completed", Achievements.ClaimedLevelCount + " / " + Achievements.TotalLevelCount);
            m_hasClaimedAchievements = true;
        });

        // Reset after subscribing, so only claims made during this showing trigger the sync in
        // OnHide.
        m_hasClaimedAchievements = false;
    }

    public override void OnShow(object data = null)
    {
        // The social button appears only when a progress service exists, and its icon is chosen by
        // that service's name.
        if(SocialHub.Progress != null)
        {
            GetButton("Button_Social").gameObject.SetActive(true);
            GetButton("Button_Social").transform.Find("Icon").GetComponent<Image>().sprite =
                UISprites.Get("Social", "icon_service_" + SocialHub.Progress.ServiceName);
        }
        else
        {
            GetButton("Button_Social").gameObject.SetActive(false);
        }
    }

    public override void OnHide()
    {
        //Sync achievements after finish
        if (m_hasClaimedAchievements)
        {
            Achievements.SyncRemote();
        }
    }

    /// <summary>
    /// Three cases: a claimable level shows progress against that level's target and arms the claim
    /// button; otherwise claiming is disabled and the card shows progress toward the active level,
    /// or the completed state when there is none.
    /// </summary>
    void UpdateCard(Achievement item, GameObject view)
    {
        AchievementCardView cardView = view.GetComponent<AchievementCardView>();
        AchievementLevel level = item.GetClaimLevel();

        cardView.Reset();
        cardView.SetLabel("Text_Title", item.GetTitle());
        cardView.SetLabel("Text_Info", item.GetInfo());
        cardView.SetLabel("Text_Reward", item.GetRewardInfo());

        cardView.transform.Find("RewardBg/Text_RewardLabel/Icon").GetComponent<Image>().sprite =
             UISprites.Get("Icons", "icon_currency_" + item.GetRewardType().ToLower());


        cardView.SetStars(item.CompletedLevelsCount());


        if (level != null)
        {
            cardView.SetProgress((int)item.progress, level.target);
            // After claiming, the same card is redrawn, which replaces this listener with one for
            // the next claimable level, if any.
            cardView.SetClaim(() => {

                level.Claim();
                UpdateCard(item, view);

                UIEvent.Emit("ACHIEVEMENT_CLAIMED");
            
            });
        }
        else
        {
            cardView.DisableClaim();
            AchievementLevel currActiveLevel = item.GetActiveLevel();

            if(currActiveLevel != null)
            {
                cardView.SetProgress((int)item.progress, currActiveLevel.target);
            }
            else
            {
                cardView.SetCompleted();
            }
        }
    }

    public void OnButton_Social()
    {
        if (SocialHub.Progress == null) return;
        SocialHub.Progress.OpenAchievements();
    }
}
