/*
 * Shows the contents of a GearDrop as reward slots that appear one after another. OnShow schedules
 * one timer tagged "icon_anim" for each gear item, then one for the cards and one for the
 * diamonds. Each timer takes a pooled "GearRewardSlot", fills in its icon and label, and parents
 * it under grid. OnHide stops every timer with that tag, and a click anywhere closes the modal.
 */
using DashLegends;
using System;
using System.Linq;
using TMPro;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardView : ModalView {
	public RectTransform grid;

	public override void OnShow (object data) {
		GearDrop drop = data as GearDrop;
		// Delays add up. With two gear items, some cards and some diamonds, the slots appear at 0,
		// 0.5, 1.0 and 1.5 seconds.
		float step = 0.5f;
		float wait = 0f;

		drop.gear.ForEach (item => {
			// Wait reads the current delay when the timer is scheduled, so the later increment
			// does not affect this timer.
			Timer
			.Wait(wait)
			.Tag("icon_anim")
			.OnComplete(() => {
				CreateGearIcon(item);
			})
			.Start();
			wait += step;
		});
		
		if(drop.cards.Count > 0) {
			Timer
			.Wait(wait)
			.Tag("icon_anim")
			.OnComplete(() => {
				CreateCardsIcon(drop.cards.Count);
			})
				.Start();
			wait += step;
		}
		
		// Any nonzero amount gets a slot, negative amounts included.
		if(drop.diamonds != 0) {
			Timer
			.Wait(wait)
			.Tag("icon_anim")
			.OnComplete(() => {
				CreateDiamondsIcon(drop.diamonds);
			})
				.Start();
			wait += step;
		}
		
		// The title is chosen by whether any gear is present, whatever cards or diamonds come with
		// it.
		if(drop.gear.Count > 0) {
			SetLabel ("Text_Title", L.T("gear_up"));
		}else {
			SetLabel ("Text_Title", L.T("chest_reward"));
		}
		
		GetLabel ("Text_Tap").text = L.T("tap_to_continue");

		AlwaysDestroy = true;
	}

	public override void OnHide () {
		// This stops delayed slot creation that is still pending, so no icons are added after the
		// modal closes.
		Timer.StopAll ("icon_anim");
	}

	void CreateCardsIcon(int amount) {
		GameObject reward_go = AssetPool.Get("GearRewardSlot") as GameObject;
		reward_go.transform.Find ("Icon").GetComponent<Image> ().sprite = UISprites.Get ("Shop", "ui_shop_tab_cards");
		reward_go.transform.Find ("Label").GetComponent<TextMeshProUGUI> ().text = amount.ToString();
		reward_go.transform.Find ("Label").gameObject.SetActive(true);
		reward_go.SetActive (true);
		// Passing false keeps the slot's local layout values rather than its world position.
		reward_go.transform.SetParent (grid.transform, false);
	}

	void CreateGearIcon(GearItem item) {
		GameObject reward_go = AssetPool.Get("GearRewardSlot") as GameObject;
		reward_go.transform.Find ("Icon").GetComponent<Image> ().sprite = UISprites.Get ("Gear", item.id);
		reward_go.transform.Find ("Label").GetComponent<TextMeshProUGUI> ().text = L.T (item.id + "_title");
		reward_go.transform.Find ("Label").gameObject.SetActive(true);
		reward_go.SetActive (true);
		reward_go.transform.SetParent (grid.transform, false);
	}


	void CreateDiamondsIcon(int amount) {
		GameObject reward_go = AssetPool.Get("GearRewardSlot") as GameObject;
		reward_go.transform.Find ("Icon").GetComponent<Image> ().sprite = UISprites.Get ("Icons", "icon_currency_diamonds");
		reward_go.transform.Find ("Label").GetComponent<TextMeshProUGUI> ().text = amount.ToString();
		reward_go.transform.Find ("Label").gameObject.SetActive(true);
		reward_go.SetActive (true);
		if (reward_go != null && grid != null) {
			reward_go.transform.SetParent (grid.transform, false);
		}
	}

	// If modal is open, hide it if player clicks anywhere
	public override void OnClickAnywhere() {
		OnButton_Close ();
	}
}
