/*
 * Shows the modal for a level-up or a new league, chosen by the string id passed to OnShow
 * ("level" or "league"). The id picks the title and info text. FillReward looks up the store
 * reward for the id, finds the gift for the user's current level or league id, grants it through
 * Store.GiveRewardForLevel and shows it as a pooled element. The id is kept in currentProgressID.
 * After a level-up with checkpoint data at the new level, dismissing shows ProgressSetting next
 * instead of emitting PROGRESS_NOTIF_HIDDEN.
 */
using UnityEngine;
using UnityEngine.UI;

using EltaDex.Economy;
using EltaDex.Pool;
using EltaDex.Misc;

using DG.Tweening;
using EltaDex.Utils;

using TMPro;

using DashLegends;

public class ProgressView : ModalView {

	public Transform rewardsPanel;
	public Transform rewardsContainer;

	CanvasGroup rewardCanvasGroup;

	bool animationOver;
	/// <summary>
	/// Set in OnShow and read in OnClickAnywhere to choose what follows the dismiss.
	/// </summary>
	private string currentProgressID = string.Empty;

	public ProgressView () : 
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

		// Ids other than "level" and "league" get an empty title and empty info from GetTitle and
		// GetInfo.
		string id = (string)data;
		this.currentProgressID = id;

		GetLabel("Text_Tap").gameObject.SetActive(false);
		SetLabel("Text_Tap", 				L.T("tap_to_continue", "Tap to continue"));

		SetLabel ("Text_RewardTitle", 		L.T ("progress_reward", "Reward"));
		SetLabel ("Text_Title", 			GetTitle (id));
		SetLabel ("Text_Description", 		GetInfo (id));

		FillReward (id);

		GetLabel ("Text_Description").alpha = 0;
		GetLabel ("Text_Description").transform.localScale = new Vector3 (3, 3, 3);
		GetLabel ("Text_Description").DOFade (1f, 0.6f);
		GetLabel ("Text_Description").transform.DOScale (new Vector3 (1, 1, 1), 0.6f).OnComplete (() => {
			animationOver = true;
			GetLabel("Text_Tap").gameObject.SetActive(true);
		});
        
        DOTween.Restart("levelup");
        DOTween.Play("levelup");

		UIEvent.Emit ("USER_PROGRESS_UP");
	}

	public void FillReward(string id){

		rewardsPanel.gameObject.SetActive(false);
		rewardsContainer.DestroyChildren ();

		Reward reward = Store.GetRewardById (id);	

		if (reward == null) {
			return;
		}

		// The gift key is the current level or league id as text, and it stays empty for any other
		// id; for example, level 7 looks up the gift for "7".
		string level = string.Empty;

		if (id == "level") {
			level = User.Current.level.ToString ();
		} else if (id == "league") {
			level = User.Current.league_id.ToString ();
		}

		RewardGift gift = reward.GetGiftForLevel (level);

		// Both early returns leave the panel hidden and grant nothing.
		if(gift == null){
			return;
		}

		// The gift is granted while the view is being filled, not on the dismiss tap.
		Store.GiveRewardForLevel (id, level);

		rewardCanvasGroup.alpha = 0;
		rewardsPanel.gameObject.SetActive(true);

		// ItemID is appended as is, with no lower-casing.
		string rewardID = "ProgressReward_" + gift.ItemID;

		string rewardAmount = gift.Amount.ToString();

		GameObject rewardElement = AssetPool.Get (rewardID);
		rewardElement.transform.SetParent (rewardsContainer, false);
		rewardElement.transform.localScale = new Vector3 (4, 4, 4);
		rewardElement.transform.Find ("Value").GetComponent<TextMeshProUGUI> ().text = rewardAmount;
		rewardElement.SetActive (true);

		rewardCanvasGroup.DOFade (1f, 0.5f);
		rewardElement.transform.DOScale (new Vector3 (1, 1, 1), 0.5f);
	}

	public string GetTitle(string id){
		if (id == "level") {
			return L.T ("progress_level_up", "YOU JUST LEVELED UP!");
		} else if (id == "league") {
			return L.T ("progress_league", "YOU JUST REACHED NEW LEAGUE");
		}

		return string.Empty;
	}

	public string GetInfo(string id){
		if (id == "level") {
			return User.Current.level.ToString ();
		} else if (id == "league") {
			return GameBalance.GetLeagueNameById ((int)User.Current.league_id, true);
		}

		return string.Empty;
	}

	public override void OnClickAnywhere ()
	{
		if (!animationOver) {
			return;
		}

		OnButton_Close ();

        // Only a level-up can chain into another modal. If GameBalance has checkpoint data for the
        // new level, ProgressSetting opens and emits PROGRESS_NOTIF_HIDDEN on its own dismiss;
        // otherwise the event is emitted here.
        if (currentProgressID != "level")
        {
            RaceEvent.Emit("PROGRESS_NOTIF_HIDDEN");
        }
        else
        {
            var currentGiftData = GameBalance.GetProgressDataByLevel((int)User.Current.level);

            if (currentGiftData != null)
            {
                ViewManager.Show("ProgressSetting");
            }
            else
            {
                RaceEvent.Emit("PROGRESS_NOTIF_HIDDEN");
            }
        }
	}
}
