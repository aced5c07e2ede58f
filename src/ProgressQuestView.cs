/*
 * Shows a modal for a completed daily quest. OnShow takes a DailyQuest, fills the labels with the
 * quest title, and has FillReward build one pooled reward element from the quest's first reward.
 * The description and the reward fade in while shrinking from 3x or 4x down to 1x. When the
 * description tween finishes, animationOver is set and the tap prompt appears. OnClickAnywhere
 * ignores taps until then, and after that it closes the view and emits PROGRESS_NOTIF_HIDDEN.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using EltaDex.Economy;
using EltaDex.Pool;
using EltaDex.Misc;

using DG.Tweening;
using EltaDex.Utils;

using TMPro;

using DashLegends;

public class ProgressQuestView : ModalView
{
    public Transform rewardsPanel;
    public Transform rewardsContainer;

    /// <summary>
    /// Taken from rewardsContainer in OnViewInit. FillReward fades it from 0 to 1, so the reward
    /// group appears as one.
    /// </summary>
    CanvasGroup rewardCanvasGroup;

    /// <summary>
    /// Set false at the start of OnShow and true when the description tween completes, so a tap
    /// cannot close the modal partway through the animation.
    /// </summary>
    bool animationOver;

    public ProgressQuestView() :
        base()
    {

    }

    public override void OnViewInit ()
    {
        rewardCanvasGroup = rewardsContainer.GetComponent<CanvasGroup>();
    }

    public override void OnShow (object data)
    {
        animationOver = false;

        DailyQuest quest = data as DailyQuest;

        if(data == null){
            Debug.LogError("Null Daily Quest provided..");
            return;
        }

        // The prompt stays hidden until the description tween's OnComplete callback shows it.
        GetLabel("Text_Tap").gameObject.SetActive(false);
        SetLabel("Text_Tap", 				L.T("tap_to_continue", "Tap to continue"));

        SetLabel ("Text_RewardTitle", 		L.T ("progress_reward", "Reward"));
        SetLabel ("Text_Title", 			L.T ("progress_daily_quest", "Daily Quest Completed"));
        SetLabel ("Text_Description", 		quest.GetTitle());

        FillReward (quest);

        GetLabel ("Text_Description").alpha = 0;
        GetLabel ("Text_Description").transform.localScale = new Vector3 (3, 3, 3);
        GetLabel ("Text_Description").DOFade (1f, 0.6f);
        GetLabel ("Text_Description").transform.DOScale (new Vector3 (1, 1, 1), 0.6f).OnComplete (() => {
            animationOver = true;
            GetLabel("Text_Tap").gameObject.SetActive(true);
        });

        UIEvent.Emit ("USER_PROGRESS_UP");
    }

    public void FillReward(DailyQuest quest){

        // The panel is hidden and old children removed first, so a quest with no rewards leaves
        // the panel hidden instead of showing a stale reward.
        rewardsPanel.gameObject.SetActive(false);
        rewardsContainer.DestroyChildren ();

        if (quest.rewards.Count == 0) {
            return;
        }

        AchievementReward questReward = quest.rewards [0];

        // The pool key comes from the first reward type of the first reward, lower-cased; for
        // example, type "Gems" gives "ProgressReward_gems".
        string rewardID = "ProgressReward_" + questReward.GetRewardType (0).ToLower ();
        string rewardAmount = questReward.GetReward (0);

        GameObject rewardElement = AssetPool.Get (rewardID);
        rewardElement.transform.SetParent (rewardsContainer, false);
        // Starts at 4x and scales to 1x over 0.5s while the container fades in.
        rewardElement.transform.localScale = new Vector3 (4, 4, 4);
        rewardElement.transform.Find ("Value").GetComponent<TextMeshProUGUI> ().text = rewardAmount;
        rewardElement.gameObject.SetActive (true);

        rewardCanvasGroup.alpha = 0;
        rewardsPanel.gameObject.SetActive (true);

        rewardCanvasGroup.DOFade (1f, 0.5f);
        rewardElement.transform.DOScale (new Vector3 (1, 1, 1), 0.5f);
    }

    public override void OnClickAnywhere ()
    {
        if (!animationOver) {
            return;
        }

        OnButton_Close ();

        RaceEvent.Emit ("PROGRESS_NOTIF_HIDDEN");
    }
}
