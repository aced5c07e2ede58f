/*
 * Modal shown when an achievement level is unlocked, taking the AchievementLevel as show data.
 * OnShow sets the texts, zooms and fades the description in, and only reveals the "tap to
 * continue" label once that tween finishes. Until then OnClickAnywhere ignores taps. FillReward
 * shows the level's first reward with a small tween, then claims the level and syncs its parent
 * achievement remotely, so showing this view is what performs the claim.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DashLegends;
using EltaDex.Pool;
using TMPro;
using L = EltaDex.Utils.L;

public class AchievementUnlockedView : ModalView
{
    public Transform rewardsPanel;
    public Transform rewardsContainer;
    CanvasGroup rewardCanvasGroup;
    bool animationOver = false;

    public override void OnViewInit()
    {
        rewardCanvasGroup = rewardsContainer.GetComponent<CanvasGroup>();
    }

    public override void OnShow(object data)
    {
        // Cleared on each show so taps are blocked again until the new description animation ends.
        animationOver = false;

        AchievementLevel protoLevel = data as AchievementLevel;
        if(data == null)
        {
            Debug.LogError("Null Achievement provided..");
            return;
        }

        GetLabel("Text_Tap").gameObject.SetActive(false);
        SetLabel("Text_Tap", L.T("tap_to_continue", "Tap to continue"));

        //Update the reward GUI.
        SetLabel("Text_RewardTitle", L.T("progress_reward", "Reward"));
        SetLabel("Text_Title", L.T("progress_achievement_unlocked", "Achievement Unlocked"));
        SetLabel("Text_Description", protoLevel.GetTitle() + " " + protoLevel.id.ToString());

        FillReward(protoLevel);

        // The description starts invisible at triple size and shrinks to normal while fading in
        // over 0.6 seconds.
        GetLabel("Text_Description").alpha = 0;
        GetLabel("Text_Description").transform.localScale = new Vector3(3, 3, 3);

        GetLabel("Text_Description").DOFade(1, 0.6f);
        GetLabel("Text_Description").transform.DOScale(new Vector3(1, 1, 1), 0.6f).OnComplete(() =>
        {
            animationOver = true;
            GetLabel("Text_Tap").gameObject.SetActive(true);
        });


        UIEvent.Emit("USER_PROGRESS_UP");
    }

    /// <summary>
    /// Only rewards[0] is displayed. The pooled prefab name is built from its type, for example a
    /// type "Coins" gives "ProgressReward_coins". With no rewards it returns early, so neither
    /// Claim nor the remote sync runs.
    /// </summary>
    public void FillReward(AchievementLevel achievementLevel)
    {
        rewardsPanel.gameObject.SetActive(false);
        rewardsContainer.DestroyChildren();

        if (achievementLevel.rewards.Count == 0) return;

        AchievementReward reward = achievementLevel.rewards[0];

        string rewardType = "ProgressReward_" + reward.GetRewardType(achievementLevel.id).ToLower();
        string value = reward.GetReward(achievementLevel.id);

        //create UI
        GameObject prc = AssetPool.Get(rewardType);
        prc.transform.SetParent(rewardsContainer, false);
        prc.transform.localScale = new Vector3(4, 4, 4);

        prc.transform.Find("Value").GetComponent<TextMeshProUGUI>().text = value;

        prc.gameObject.SetActive(true);
        // The container starts transparent and the item at four times size, and both tween to
        // normal in half a second.
        rewardCanvasGroup.alpha = 0;
        rewardsPanel.gameObject.SetActive(true);

        rewardCanvasGroup.DOFade(1, .5f);
        prc.transform.DOScale(new Vector3(1, 1, 1), .5f);

        achievementLevel.Claim();
        
        Achievements.SyncRemote(achievementLevel.parent);
    }

    public override void OnClickAnywhere()
    {
        // Taps before the description tween completes are swallowed.
        if (!animationOver) return;

        OnButton_Close();
        RaceEvent.Emit("PROGRESS_NOTIF_HIDDEN");
    }
}
