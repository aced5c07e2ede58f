/*
 * Fills one daily quest slot from a DailyQuest, or shows a come-back-tomorrow message when the
 * quest is null. SetQuest sets the difficulty badge, the texts and the completion state, rebuilds
 * the reward icon from the first reward, sets the progress bar and binds the skip button to this
 * quest. Skipping needs a connection and then plays an incentivized ad. The ad callback skips the
 * quest's type and flags the quests table for refresh.
 */
using DashLegends;
using System;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/**
 * Represents 1 quest slot
 * */

public class DailyQuestsCardView : View {
	public RectTransform easyDiff;
	public RectTransform mediumDiff;
	public RectTransform hardDiff;

	public RectTransform skipButton;
	public RectTransform completeRect;
	public TextMeshProUGUI completedText;

	public RectTransform questInfo;
	public RectTransform questNone;
	public TextMeshProUGUI textComebackTomorrow;
	public RectTransform rewardContainer;

	public TextMeshProUGUI progress;
	public Image progressSlider;
	public TextMeshProUGUI title;
	public TextMeshProUGUI description;

	public Button skip;
	
	public void SetQuest(DailyQuest quest) {
		// With no quest, only the placeholder and its message are shown, and the method returns
		// before the reward, progress or skip button are touched.
		questNone.gameObject.SetActive (quest == null);
		questInfo.gameObject.SetActive (quest != null);

		if (quest == null) {
			easyDiff.gameObject.SetActive (false);
			mediumDiff.gameObject.SetActive (false);
			hardDiff.gameObject.SetActive (false);
			L.SetText (textComebackTomorrow, L.T("quests_comeback_tomorrow","Come back tomorrow for more"));
			return;
		}

		easyDiff.gameObject.SetActive (quest.type == DailyQuestType.EASY);
		mediumDiff.gameObject.SetActive (quest.type == DailyQuestType.MEDIUM);
		hardDiff.gameObject.SetActive (quest.type == DailyQuestType.HARD);
		
		L.SetText(description, quest.GetInfo () );
		L.SetText (title, quest.GetTitle ());

		SetLabel ("Reward",	L.T("reward"));
		SetLabel ("Skip_Text", L.T("skip"));

		L.SetText(completedText, L.T("completed"));
		
		// A completed quest shows its completion mark in place of the skip button.
		completeRect.gameObject.SetActive (quest.completed);
		skipButton.gameObject.SetActive (!quest.completed);

		//Reward Container
		rewardContainer.DestroyChildren ();
		// Only the first entry of the first reward is shown. The prefab name is built from the
		// lowercased type, so a type "Coins" would load "ProgressReward_coins".
		AchievementReward reward = quest.rewards[0];
		string path = "ProgressReward_" + reward.GetRewardType(0).ToLower();
		string rewardAmount = reward.GetReward(0);

		GameObject reward_go = AssetPool.Get (path);
		reward_go.transform.SetParent (rewardContainer, false);
		reward_go.transform.localScale = new Vector3(1, 1, 1); //assetpool bug
		
		reward_go.transform.Find ("Value").GetComponent<TextMeshProUGUI> ().text = rewardAmount;

		reward_go.SetActive(true);

		//progress bar
		progress.text = quest.GetProgressText ();
		progressSlider.fillAmount = quest.GetProgress ();

		//Skip button
		skip.onClick.RemoveAllListeners ();
		skip.onClick.AddListener (() => {
			SkipQuest(quest);
		});
	}

	public void SkipQuest(DailyQuest quest) {
		if (quest == null) return;
		
		if(!ConnectionIntegrity.IsOnlineWithDialog()) return;
		
		Analytics.SendActionEvent("SkipDailyQuest");

		// The skip and the table refresh run only from the ad callback.
		UserEconomy.ShowIncentivizedAd(() => {
			DailyQuestController.Skip(quest.type);
			TableView.NeedsUpdate<DailyQuestsTableView>();
		});
	}
}
