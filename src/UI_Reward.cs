/*
 * Shows the reward button only while an ad vendor is ready, or always in the editor, checking on
 * show and again five seconds later. When online, a tap requests an incentivized ad whose callback
 * grants the watch_ad reward and animates coins to the currency display.
 */
using DG.Tweening;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class UI_Reward : View {

	// Timer
	public const string tagCheckForAd = "tagCheckForAd";
	
	/// <summary>
	/// Shows this view
	/// </summary>
	public override void OnViewShow() {
		viewButtons["Button_Reward"].gameObject.SetActive(false);

		CheckIfRewardAvailable();

		Timer.Wait(5.0f, CheckIfRewardAvailable).Tag(tagCheckForAd).Start();
	}

	/// <summary>
	/// Hides this view
	/// </summary>
	public override void OnViewHide() {
		// Stopping the tagged timer keeps a pending check from re-enabling the button after
		// hiding.
		Timer.Stop(tagCheckForAd);		
	}
	
	/// <summary>
	/// Raises the reward button event.
	/// </summary>
	public void OnButton_Reward() {
		if(!ConnectionIntegrity.IsOnlineWithDialog())
			return;

		Analytics.SendActionEvent("RewardHome");
		
		DashLegends.UserEconomy.ShowIncentivizedAd( ()=> {
			//Give reward 
			Store.GiveReward("watch_ad");
			CurrencyView.AnimateResource(GetButton("Button_Reward").transform, CurrencyView.coinsTransform, "coins");
		});
	}

	public void CheckIfRewardAvailable() {
		bool show = (Ads.GetFirstReadyVendor() != null);
		
		if (Application.isEditor) {
			show = true;
		}

		viewButtons["Button_Reward"].gameObject.SetActive(show);
	}
}
