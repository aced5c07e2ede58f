/*
 * Fills the league screen from User.Current: a progression strip of league tiers, a division
 * badge, the league name, points and the player's place. Friends and Top10 tabs tell
 * RanksTableView which list to show. OnShow sets up the social button, resets the league
 * notification and calls UpdateGUI. The place is fetched asynchronously through
 * LeagueRanks.GetCurrentPlace, and on failure an error dialog sends the player to the Shop. The
 * back button and Close both lead to the Shop.
 */
using DashLegends;
using EltaDex.Misc;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsView : BaseView, IGameEvent
{
	public RectTransform m_scrollPanel;

	public RectTransform m_leaderboardPanel;
	public RectTransform m_leagueInfoPanel;

	public RectTransform m_leagueProgressionPanel;
	public RectTransform m_leagueDivIconBg;

	public override void InitGUI()
	{
		SetLabel("Text_Place", "?");
		SetLabel("Text_LeagueName", "?");
		SetLabel("Text_LeaguePoints", "?");
		SetLabel("PlaceLabel", L.T("place"));
		OverrideOnBackButton = true;
	}

    public override void OnShow(object data = null)
    {
        // With no social progress service the social button is hidden; otherwise its icon is
        // chosen by the service name.
        if (SocialHub.Progress != null)
        {
            var sprite = GetButton("Button_Social").transform.Find("Icon").GetComponent<Image>();
            sprite.sprite = UISprites.Get("Social", "icon_service_" + SocialHub.Progress.ServiceName);
        }
        else
            GetButton("Button_Social").gameObject.SetActive(false);

        NotificationPopup.Reset(NotificationPopupType.LEAGUE);
        TableView.NeedsUpdate<RanksTableView>();
        UpdateGUI();
    }

    public override void SubscribeEvents()
    {
        this.On<ClientEvent>("SOCIAL_USER_LINKED", (e) =>
        {
            ViewManager.CloseAnyGenericDialog();

            // Success reloads the whole app, a FACEBOOK_LOGIN_FAILED result is dropped silently,
            // and any other error with a sender shows a dialog naming that service.
            if (e.errorCode == ErrorCode.SUCCESS)
            {
                GameBoot.ReloadApp();
            }
            else if (e.errorCode == ErrorCode.FACEBOOK_LOGIN_FAILED)
            {
                return;
            }
            else if(e.sender != null)
            {
                ViewManager.ShowErrorDialog("Failed linking your account to: " + (e.sender as ISocialService).ServiceName, "OK", null);
            }
        });

        this.On<UIEvent>("BACK_BUTTON", (e) => { ViewManager.TransitionTo("Shop"); });
    }

	void UpdateGUI()
	{
		int leagueMasterId = GameBalance.GetLeagueMasterId(User.Current.league_id);

        // Child i of m_leagueProgressionPanel stands for master league i, so the panel needs at
        // least GetLeagueLastMasterId()+1 children. For example, with master id 2, tiers 0 to 2
        // show their icon, tier 2 is marked Selected and tier 3 onward show Disabled.
        for (int i = 0; i <= GameBalance.GetLeagueLastMasterId(); i++)
        {
            Transform leagueInfo = m_leagueProgressionPanel.GetChild(i);
            leagueInfo.Find("Selected").gameObject.SetActive(i == leagueMasterId);
            if (i >= leagueMasterId + 1)
            {
                leagueInfo.Find("Icon").gameObject.SetActive(false);
                leagueInfo.Find("Disabled").gameObject.SetActive(true);
            }
			else
			{
				leagueInfo.Find("Icon").gameObject.SetActive(true);
				leagueInfo.Find("Disabled").gameObject.SetActive(false);
			}
        }

        var div = GameBalance.GetLeagueDivision(User.Current.league_id);

        // A division of 0 or less leaves the badge area unchanged; otherwise old badges are
        // destroyed and the LeagueDiv_<div> prefab is loaded from Resources.
        if (div > 0)
        {
            for (int i = 0; i < m_leagueDivIconBg.childCount; i++)
            {
                Destroy(m_leagueDivIconBg.GetChild(i).gameObject);
            }

            string leagueDivIconPath = Globals.PATH_PREFABS_UI_LEADERBOARDS + "/LeagueDiv_" + div;
            GameObject leagueDivIconAsset = Resources.Load<GameObject>(leagueDivIconPath);
            GameObject leagueDivIcon = Object.Instantiate(leagueDivIconAsset);
            leagueDivIcon.GetComponent<RectTransform>().SetParent(m_leagueDivIconBg, false);
        }

		SetLabel("Text_LeagueName", GameBalance.GetLeagueNameById(User.Current.league_id, true));
        // At or above MAX_LEAGUE_ID only the points are shown; below it the label reads as points
        // / the total from GetLPForLeagueIDAdditive.
        if (User.Current.league_id >= Globals.MAX_LEAGUE_ID)
        {
            SetLabel("Text_LeaguePoints", "<sprite=\"icons\" index=5>" + User.Current.league_points.ToString());
        }
        else
        {
            SetLabel("Text_LeaguePoints", "<sprite=\"icons\" index=5>" + User.Current.league_points + " / " + GameBalance.GetLPForLeagueIDAdditive(User.Current.league_id));
        }

        LeagueRanks.GetCurrentPlace(() =>
        {
            // Places beyond MAX_LEAGUE_PLACE show as that limit followed by a plus sign instead of
            // the exact number.
            SetLabel("Text_Place", User.Current.league_place > Globals.MAX_LEAGUE_PLACE ? Globals.MAX_LEAGUE_PLACE + "+" : User.Current.league_place.ToString());
        },
        delegate (ErrorCode error) { //on error
            Debug.Log(error.Message());
            ViewManager.ShowErrorDialog(error.Message(), "OK", delegate {
                ViewManager.TransitionTo("Shop");
            });
        });
	}

	public override void OnButton_Close()
	{
		ViewManager.TransitionTo("Shop");
	}

	public void OnButton_Friends()
	{
		Analytics.SendActionEvent("LeagueFriends");
		// The active tab moves to the last sibling so it draws on top and turns white, while the
		// other tab is greyed to 0.8.
		GetButton("Button_Friends").GetComponent<RectTransform>().SetAsLastSibling();
		GetButton("Button_Friends").image.color = Color.white;
		GetButton("Button_Top10").image.color = new Color(0.8f, 0.8f, 0.8f, 1f);
		TableView.NeedsUpdate<RanksTableView>(LeaderboardsType.FRIENDS);
	}

	public void OnButton_Top10()
	{
		GetButton("Button_Top10").GetComponent<RectTransform>().SetAsLastSibling();
		GetButton("Button_Top10").image.color = Color.white;
		GetButton("Button_Friends").image.color = new Color(0.8f, 0.8f, 0.8f, 1f);
		TableView.NeedsUpdate<RanksTableView>(LeaderboardsType.TOP10);
    }

    public void OnButton_Social()
    {
        if (SocialHub.Progress == null)
            return;

        SocialHub.Progress.OpenLeaderboards();
    }
}
