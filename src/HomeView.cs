/*
 * Drives the home screen. InitGUI fills the localized labels, hides the home button captions, and
 * sets the leagues lock and the language flag. InitGUI runs again on a language change. OnShow
 * prepares services, shows the Currency overlay that OnHide closes, removes the loading view, and
 * sets the Facebook, promo, rating and chat-notification state. ResolveNewEvents and UpdateGUI
 * refresh the new-event markers and the level bar, both on show and after an achievement claim.
 * Most button handlers open their dialog or transition only after an online check, which may show
 * its own dialog.
 */
using System;
using Facebook.Unity;
using DashLegends;
using DG.Tweening;
using TMPro;
using EltaDex;
using EltaDex.Economy;
using EltaDex.Utils;
using EltaDex.Statistics;
using EltaDex.Misc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomeView : BaseView {
	public RectTransform characterPosition;
    public RectTransform petPosition;

    public RectTransform m_levelInfo;

    [Space(20)]
    public Image m_progressImage;

    private GameObject characterPreview;
    private GameObject petPreview;

    [NonSerialized]
    public bool m_isPlayPressed;
	public string characterLayer = string.Empty;


		
	public override void InitGUI()
    {
        //
        // Labels
        //

        SetLabel("Text_Home_Friends", L.T("home_friends", (string)null));
		SetLabel("Text_Home_Cards", L.T("home_cards", (string)null));
		SetLabel("Text_Home_Leagues", L.T("home_leagues", (string)null));
		SetLabel("Text_Home_Quests", L.T("home_quests", (string)null));
		SetLabel("Text_Home_Reward", L.T("home_reward", (string)null));
		SetLabel("Text_Home_Cards", L.T("home_cards", (string)null));
		SetLabel("Text_Home_Shop", L.T("home_shop", (string)null));
		SetLabel("Text_Home_FacebookConnect", L.T("home_facebook_connect", (string)null));
		SetLabel("Text_Home_FacebookInvite", L.T("home_facebook_invite", (string)null));

		GetLabel("Text_Home_Friends").gameObject.SetActive(false);
		GetLabel("Text_Home_Cards").gameObject.SetActive(false);
		GetLabel("Text_Home_Leagues").gameObject.SetActive(false);
		GetLabel("Text_Home_Quests").gameObject.SetActive(false);
		GetLabel("Text_Home_Reward").gameObject.SetActive(false);
		GetLabel("Text_Home_Cards").gameObject.SetActive(false);
		GetLabel("Text_Home_Shop").gameObject.SetActive(false);
		GetLabel("Text_Home_FacebookConnect").gameObject.SetActive(false);
		GetLabel("Text_Home_FacebookInvite").gameObject.SetActive(false);

		SetLabel("Text_Play", L.T("button_play", (string)null).ToUpper());
		SetLabel("PromoLabel", L.T("promo_code_title", "Promo Code"));
		SetLabel("LevelText", L.T("lvl"));
		SetLabel("Text_XP_Label", L.T("xp", (string)null));

		SetLockButton();

		SetupLanguageButton();
	}

	public override void OnShow(object data = null)
    {
		// Registered on each show, so a language switch re-runs InitGUI and the labels and flag
		// pick up the new language.
		this.On<ClientEvent>("LANGUAGE_CHANGE", e =>
		{
			this.InitGUI();
		});

		Ads.Init();

		Audio.ResetListener();

		ViewManager.Show("Currency");
		
		m_isPlayPressed = false;

        // The level info panel starts closed. OnButton_LevelInfo opens it, and Update closes it on
        // the next touch.
        m_levelInfo.gameObject.SetActive(false);

        ResolveNewEvents();

		// The friends list is refreshed before online friends are notified, and only when
		// CanNotify allows it.
		if (UserFriends.CanNotify ()) {
			UserFriends.UpdateFriends(() => { UserFriends.NotifyForOnlineFriends (); });
		}
			
		UpdateGUI ();

		// The connect button shows only while Facebook is unlinked, and the invite button only
		// while it is linked.
		if (User.Current.fbIsLinked)
			GetButton ("Button_Facebook").gameObject.SetActive (false);
		else {
			GetButton ("Button_Facebook").gameObject.SetActive (true);
		}

		if (User.Current.fbIsLinked)
			GetButton ("Button_InviteFacebook").gameObject.SetActive (true);
		else {
			GetButton ("Button_InviteFacebook").gameObject.SetActive (false);
		}


		UI_Button promoCodeButton = GetButton ("PromoButton");
		// Old listeners are cleared so that repeated shows don't stack handlers that would open
		// the dialog several times.
		promoCodeButton.onClick.RemoveAllListeners ();
		promoCodeButton.onClick.AddListener (() => ViewManager.Show ("PromoCodeDialog"));

        LoadingScreen.Hide();
        ViewManager.DestroyView("Loading");

		if (UserPolicy.ShouldShowRateUs())
		{
			ViewManager.Show("RatePopup");
		}

		UserRequests.PollForRequests ();

		// Unread chat messages light the Feedback dot unless Chat is already visible. Showing the
		// Chat view clears the dot.
		this.On<ChatEvent>("UNREAD_MESSAGE_NOTIFICATION", (ChatEvent e) =>
		{
            if (ViewManager.IsViewVisible("Chat"))
                return;

            GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(true);
		});

		this.On<UIEvent>("VIEW_SHOWING", (UIEvent e) =>
		{
			if (e.viewName != "Chat")
				return;

            GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(false);
			
		});

		// Sets the dot from the current unread state, since messages may have arrived before these
		// handlers were registered.
		GetButton("Button_Feedback").transform.Find("Notification").gameObject.SetActive(ChatSystem.HasUnreadMessages());
	}

	public override void OnHide() {
		ViewManager.Hide("Currency");
	}

	public override void SubscribeEvents()
	{
		// The back button asks for confirmation, and only the Quit choice ends the application.
		this.On<UIEvent>("BACK_BUTTON", (UIEvent e) => { ViewManager.ShowTwoButtonDialog(L.T("quit_prompt"), L.T("button_quit", "Quit"), () => { Application.Quit(); }, L.T("button_cancel")); });

		this.On<ClientEvent>("ONLINE_MODE", (ClientEvent e) =>
        {
            ViewManager.CloseAnyGenericDialog();
            ViewManager.ShowNotificationDialog(L.T("dialog_connection_is_back"), L.T("button_ok", "OK"));
        });

        this.On<UIEvent>("ACHIEVEMENT_CLAIMED", (UIEvent e) =>
        {
            ResolveNewEvents();
			UpdateGUI();
        });
    }

	/// <summary>
	/// While the view is visible, the first touch of any gesture closes the level info panel. This
	/// happens when an EventSystem exists and the selected object is not the panel. A null
	/// selection also closes it.
	/// </summary>
	private void Update()
	{
		if (!IsVisible)
			return;

		if (Input.touchCount == 0)
			return;

		if (Input.GetTouch(0).phase != TouchPhase.Began)
			return;

		var current = EventSystem.current;
		if (current != null && current.currentSelectedGameObject != m_levelInfo.gameObject)
		{
			OnButton_LevelInfoDialog();
		}
	}

    public void ResolveNewEvents()
    {
        SetNewEventButton(NotificationPopup.HasNewEvent(NotificationPopupType.LEAGUE, false), "Button_Leaderboards");

        // A new league opens the Progress view once, and the flag is then cleared so later shows
        // don't repeat it.
        if (UserPolicy.HasReachedNewLeague)
        {
            ViewManager.Show("Progress", "league");
            UserPolicy.HasReachedNewLeague = false;
        }

        // A pending close-to-level event is sent as a notification rather than shown as a button
        // marker.
        if(NotificationPopup.HasNewEvent(NotificationPopupType.CLOSE_TO_LEVEL, false))
        {
            NotificationPopup.SendNotification(NotificationPopupType.CLOSE_TO_LEVEL, false);
        }

        SetNewEventButton(NotificationPopup.HasNewEvent(NotificationPopupType.ACHIEVEMENT, false), "Button_Achievements");
    }

	public void UpdateGUI()
    {

        SetLabel("Text_LevelLarge", User.Current.level.ToString());

        // Measures progress within the current level: the XP beyond the cumulative total through
        // the previous level, against the XP this level needs. Example: at level 5 with 1000
        // cumulative through level 4, xp 1300 and 600 needed for level 5, remainder is 300, fill
        // is 0.5 and the label reads "300 / 600".
        int remainder = User.Current.xp - GameBalance.GetXPForLevelAdditive(User.Current.level - 1);
        int levelXP = GameBalance.GetXPForLevel(User.Current.level);
		
        // Clamp01 keeps the fill between 0 and 1 when the remainder falls outside the level's
        // range.
        m_progressImage.fillAmount = Mathf.Clamp01((float)remainder / (float)levelXP);

        SetLabel("Text_XP", remainder + " / " + levelXP);
    }

    private void SetupLanguageButton()
    {
        UI_Button button = GetButton("LanguageButton");
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => ViewManager.Show("LanguageSwitch"));

		// The flag sprite is looked up in the Icons sheet by the current language name plus
		// "-flag".
		var flagName = L.CurrentLanguage.ToString() + "-flag";

        var sprite = UISprites.Get("Icons", flagName);
		if (sprite == null)
		{
			sprite = UISprites.Get("Icons", flagName);
		}

        button.transform.Find("Mask/Flag").GetComponent<Image>().sprite = sprite;
    }

    public void SetLockButton()
    {
        UI_Button button = GetButton("Button_Leaderboards");

        if (button == null) // This prevents crashing when leagues are disabled.
            return;

        // Until leagues are unlocked, the button is non-interactable with a grey icon, and the
        // Locked child with its message is shown.
        bool isLocked = !UserPolicy.HasUnlockedLeagues();

        button.interactable = !isLocked;
        button.transform.Find("Icon").GetComponent<Image>().color = isLocked ? Color.gray : Color.white;
        button.transform.Find("Text_Home_Leagues").gameObject.SetActive(false);

        var locked = button.transform.Find("Locked");
        locked.gameObject.SetActive(isLocked);

        if (isLocked)
        {
            var text = L.T("league_lock_label");
            // The {0} placeholder in the localized text receives the number of races needed to
            // unlock leagues.
            text = text.Replace("{0}", Globals.RACES_TO_UNLOCK_LEAGUES.ToString());

            SetLabel("LockedMessage", text);
        }
    }

    /// <summary>
    /// Toggles a button's NewEvent child. A missing button or child is silently skipped.
    /// </summary>
    public void SetNewEventButton(bool isNew, string id)
    {
        UI_Button button = GetButton(id);

        if (button == null)
            return;

        var newEvent = button.transform.Find("NewEvent");
        if (newEvent == null)
            return;

        newEvent.gameObject.SetActive(isNew);
    }

    public void OnButton_Achievements()
    {
        if (!ConnectionIntegrity.IsOnlineWithDialog())
            return;

        // The marker and the stored achievement event are cleared before the view opens, so they
        // don't reappear on return.
        SetNewEventButton(false, "Button_Achievements");
        NotificationPopup.Reset(NotificationPopupType.ACHIEVEMENT);

        ViewManager.Show("Achievements");
    }

    public void OnButton_UserProfile()
    {
        ViewManager.Show("UserCard", User.Current.username);
    }

    public void OnButton_Leaderboards()
    {
        if (!ConnectionIntegrity.IsOnlineWithDialog())
            return;

		ViewManager.TransitionTo("Leaderboards");
    }

	public void OnButton_Settings()
	{
		ViewManager.Show("UserSettings");
	}

    public void OnButton_Feedback()
    {
		if (!ConnectionIntegrity.IsOnlineWithDialog())
			return;

        ViewManager.Show("Chat", "support_agent");
    }

    public void OnButton_LevelInfo()
    {
        // Taps are ignored while the panel is open, so the button animation is not restarted.
        if (m_levelInfo.gameObject.GetActive())
            return;

        m_levelInfo.gameObject.SetActive(true);

        var button = GetButton("Button_LevelInfoDialog").gameObject;
        var animation = button.GetComponent<DOTweenAnimation>();
        // DORestart rewinds the button's DOTweenAnimation, and DOPlay then runs it from the start.
        animation.DORestart();
        animation.DOPlay();
    }

    public void OnButton_LevelInfoDialog()
    {
        m_levelInfo.gameObject.SetActive(false);

    }

	public void OnButton_Friends()
	{
        if (!ConnectionIntegrity.IsOnlineWithDialog())
            return;

		ViewManager.Show("Friends");
	}
	
	public void OnButton_Shop()
	{
		if (!ConnectionIntegrity.IsOnlineWithDialog())
			return;

		EltaDex.Statistics.Analytics.SendActionEvent("ShopFromHome");
		ShopView.ShopTab();
	}

	public void OnButton_Cards()
	{
		bool isLQ = DeviceInfo.IsLowProfile;
		// DeviceInfo.IsLowProfile is passed as the third TransitionTo argument, as in the Play and
		// race transitions.
		ViewManager.TransitionTo("Cards", null, isLQ);
	}

    public void OnButton_Play()
	{
		bool isLQ = DeviceInfo.IsLowProfile;
		ViewManager.TransitionTo("Characters", null, isLQ);
	}

	public void OnButton_Facebook()
	{
        if (!ConnectionIntegrity.IsOnlineWithDialog())
            return;

        ViewManager.Show("FacebookConnect");
	}

    public void OnButton_Quests()
    {
        if (!ConnectionIntegrity.IsOnlineWithDialog())
            return;
        
		ViewManager.Show("DailyQuests");
    }

	public void OnButton_InviteFacebook()
	{
		// If the Facebook SDK isn't initialized, Init runs first and the invite is sent from its
		// callback. Both paths send the analytics event, and the invite result is ignored.
		if (FB.IsInitialized)
		{
			EltaDex.Statistics.Analytics.SendActionEvent("FacebookFriendInvite");
			FB.Mobile.AppInvite(new System.Uri("https://fb.me/YOUR_APP_LINK_ID"), null, (IAppInviteResult result) => { });
		}
		else
		{
			FB.Init(() => {
				EltaDex.Statistics.Analytics.SendActionEvent("FacebookFriendInvite");
				FB.Mobile.AppInvite(new System.Uri("https://fb.me/YOUR_APP_LINK_ID"), null, (IAppInviteResult result) => { });
			});
		}
	}
}
