/*
 * Shows the rate-us popup. Each show logs analytics, resets to the prompt panel and adds one to a
 * show counter kept in PlayerPrefs. Rating swaps in the thank-you panel, marks the user as rated
 * in UserPolicy and opens the store page. On the next resume, that local rating is copied to the
 * user record and synced.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatePopupView : ModalView 
{
	
	public RectTransform thankYouRect;
	public RectTransform rateUsRect;

	public override void OnViewInit () 
	{

		SetLabel ("Text_Message", EltaDex.Utils.L.T ("rate_popup_text"));
		SetLabel ("Text_ThankYou", EltaDex.Utils.L.T ("rate_popup_thank_you"));
		SetLabel ("Text_Rate", EltaDex.Utils.L.T ("rate_popup_action"));
		SetLabel ("Text_Feedback", EltaDex.Utils.L.T ("rate_popup_feedback"));
		SetLabel ("Text_Later", EltaDex.Utils.L.T ("rate_popup_later"));
		SetLabel ("Text_Close", EltaDex.Utils.L.T ("button_close"));

	}

	public override void OnShow (object data) 
	{
		EltaDex.Statistics.Analytics.SendActionEvent ("RatePopupShow");

		rateUsRect.gameObject.SetActive (true);
		thankYouRect.gameObject.SetActive (false);

		IncreaseViewCount ();
	}

	void IncreaseViewCount()
	{

		int count = PlayerPrefs.GetInt (DashLegends.UserPolicy.RATEUS_SHOW_COUNT_KEY, 0);
		// The pre-increment stores the new count, so the first show writes 1.
		PlayerPrefs.SetInt (DashLegends.UserPolicy.RATEUS_SHOW_COUNT_KEY, ++count);

	}

	public void OnButton_Rate () 
	{
		rateUsRect.gameObject.SetActive (false);
		thankYouRect.gameObject.SetActive (true);

		EltaDex.Statistics.Analytics.SendActionEvent ("RatedPopup");

		DashLegends.UserPolicy.SetRated ();

		Application.OpenURL (Globals.RATE_GAME_URL);
	}

	public void OnButton_Later () 
	{
		OnButton_Close ();
	}

	public void OnButton_Feedback ()
	{
		ViewManager.Hide ("RatePopup");
		ViewManager.Show ("Chat", "support_agent", null);
	}

	void OnApplicationPause(bool isPaused) 
	{
		if (isPaused)
			return;
		
		// Runs once per rating: after the user record is marked rated, the condition stays false.
		if (DashLegends.UserPolicy.HasRated () && !DashLegends.User.Current.rated) {
			DashLegends.User.Current.rated = true;
			DashLegends.User.SyncRemoteStatuses ();
		}

	}


}
