/*
 * Shows the rewards of a redeemed promo code. OnShow expects a Hashtable holding "code", shown as
 * the description, and "rewards", a List of RewardGift, as built by PromoCodeDialogView.
 * FillRewards grants and adds each reward in turn. It catches and logs an exception per reward, so
 * one bad entry does not stop the rest. Once the description animation ends, the tap prompt
 * appears and the next tap closes the view.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;

using EltaDex.Economy;
using EltaDex.Pool;
using EltaDex.Misc;

using DG.Tweening;
using EltaDex.Utils;

using TMPro;

using DashLegends;

public class PromoCodeRewardsView : ModalView {

	public Transform rewardsPanel;
	public Transform rewardsContainer;

	CanvasGroup rewardCanvasGroup;

	bool animationOver;

	public PromoCodeRewardsView () :
	base ()
	{

	}

	public override void OnViewInit ()
	{
		rewardCanvasGroup = rewardsContainer.GetComponent<CanvasGroup>();
	}

	public override void OnShow (object data)
	{
		animationOver = false;
		GetLabel("Text_Tap").gameObject.SetActive(false);
		GetLabel("Text_Tap").text = L.T("tap_to_continue", "Tap to continue");

		GetLabel("Text_RewardTitle").text = L.T ("progress_reward", "Reward");
		GetLabel("Text_Title").text = L.T ("promo_code_unlocked", "Promo Code Unlocked");
		GetLabel("Text_Description").text = (data as Hashtable)["code"].ToString();

		FillRewards (data);

		GetLabel ("Text_Description").alpha = 0;
		GetLabel ("Text_Description").transform.localScale = new Vector3 (3, 3, 3);
		GetLabel ("Text_Description").DOFade (1f, 0.6f);
		GetLabel ("Text_Description").transform.DOScale (new Vector3 (1, 1, 1), 0.6f).OnComplete (() => {
			animationOver = true;
			GetLabel("Text_Tap").gameObject.SetActive(true);
		});

		UIEvent.Emit ("USER_PROGRESS_UP");
	}

	public void FillRewards (object data){
		rewardsPanel.gameObject.SetActive(false);
		rewardsContainer.DestroyChildren ();

		List<RewardGift> rewards = (data as Hashtable)["rewards"] as List<RewardGift>;

		// Rewards are granted here as the view opens, not when it is dismissed.
		for(int i = 0; i < rewards.Count; i++) {
			try {
				AddReward(rewards[i]);
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	private void AddReward(RewardGift reward) {
		// The lower-cased id is used for both the Store grant and the prefab key; for example,
		// "GEMS" gives "ProgressReward_gems".
		string rewardID = reward.ItemID.ToLower();
		string rewardAmount = reward.Amount.ToString();

		// Granted before the display is built, so a pool or prefab failure on one reward
		// does not stop the grant of it or of later rewards.
		Store.Give(rewardID, int.Parse(rewardAmount));

		string gameObjectName = "ProgressReward_" + rewardID;

		GameObject rewardElement = AssetPool.Get (gameObjectName);
		rewardElement.transform.SetParent (rewardsContainer, false);
		rewardElement.transform.localScale = new Vector3 (4, 4, 4);
		rewardElement.transform.Find ("Value").GetComponent<TextMeshProUGUI> ().text = rewardAmount;
		rewardElement.gameObject.SetActive (true);

		// This runs once per reward. Each call resets the shared container alpha to 0 and restarts
		// its fade, so earlier elements fade in again together with the newest one.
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

		this.OnButton_Close ();
	}
}
