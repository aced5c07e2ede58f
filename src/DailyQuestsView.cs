/*
 * Quests modal that shows the countdown to the next quest refresh, updating it when shown and on
 * every quest timer tick event.
 */
using DashLegends;
using System;
using EltaDex.Utils;
using UnityEngine;
using EltaDex.Misc;
using TMPro;

public class DailyQuestsView : ModalView {

	#region ModalView implemented members
	public override void OnViewShow () {
		UpdateTimer ();

		this.On<DailyQuestEvent>(DailyQuestEvent.DAILY_QUEST_TIMER_TICK, (e)=> {
			UpdateTimer ();
		});

		SetLabel ("Text_PanelTitle", L.T("home_quests"));
		SetLabel ("Text_Refresh", L.T("refresh_after"));
	}

	public void UpdateTimer() {
		// The cast drops fractional seconds before formatting.
		TimeSpan ts = TimeSpan.FromSeconds ((int)DailyQuestController.SecondsToNextQuests);
		SetLabel ("Text_Time", ts.ExpiringString());
	}
	#endregion
}
