/*
 * Runs the end-of-race results screen: on show it resets its lists and queue, fills the level bar
 * from the user's current XP, and subscribes to race events. When the local player finishes, stats
 * are posted to the server and the XP and level are read before and after that update. When the
 * player reaches the platform, reward items are pooled into a grid and ShowResults plays a punch
 * animation. After it, online races animate the XP bar, fade in the rewards and show queued quest,
 * achievement, league and level screens one at a time, then enable the buttons. Pooled standings
 * and rewards are recycled on hide.
 */
using DashLegends;
using DG.Tweening;
using DG.Tweening.Core;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using EltaDex;
using EltaDex.Economy;
using EltaDex.Misc;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class RaceResults : View, IGameEvent {

	/// <summary>
	/// Static flag set true in OnViewShow and false in OnViewHide, so other code can read it
	/// without a reference to this view.
	/// </summary>
	public static bool IsVisible = false;

	private const string tagRaceTimeFallback = "RaceResultsFallback";

	[Header("Panels")]
	public RectTransform rewardsPanel;
	public RectTransform offlinePanel;
	public RectTransform progressPanel;
	public Image progressFill;
	public CanvasGroup buttonsPanel;
	public RectTransform standingsGrid;
	public RectTransform rewardsGrid;

	/// <summary>
	/// oldXP and oldLevel are read before UpdateServerStats and newXP and newLevel after it;
	/// AnimateLevelProgress tweens oldXP toward newXP and moves oldLevel forward as levels are
	/// passed.
	/// </summary>
	private int oldXP, newXP, oldLevel, newLevel;

	// Data
	private List<float> playersStandingTime = new List<float>();
	private List<GameObject> playerStandings = new List<GameObject>();
	private List<CanvasGroup> rewards = new List<CanvasGroup>();
	/// <summary>
	/// Zero-based finishing place (0 is first, 3 is fourth); -1 until LOCAL_PLAYER_REACHED_PLATFORM
	/// sets it.
	/// </summary>
	private int placeFinished = -1;

	/// <summary>
	/// Holds mixed entries: senders of quest and achievement events plus the strings "league" and
	/// "level"; ShowNextProgressNotification picks a view by the runtime type of each entry.
	/// </summary>
	private Queue<object> progressNotifications = new Queue<object>();

	public override void OnViewShow() {
		IsVisible = true;
		ShowButtons(false);

		// Level progress
		int xpFraction = User.Current.xp - GameBalance.GetXPForLevelAdditive(User.Current.level - 1);
		int xpTarget = GameBalance.GetXPForLevel(User.Current.level);
		progressFill.fillAmount = GetProgressFillAmount(xpFraction, xpTarget);
		SetLabel("Text_XP", xpFraction + " / " + xpTarget);
		SetLabel("Text_Level", User.Current.level.ToString());
		SetLabel("Text_Offline", L.T("race_offline_text"));
		SetLabel("Text_Race", L.T("race_btn"));
		SetLabel("Header", L.T("reward"));

		// Offline mode only display
		if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) {
			rewardsPanel.gameObject.SetActive(false);
			offlinePanel.gameObject.SetActive(true);
			progressPanel.gameObject.SetActive(false);
		} else {
			rewardsPanel.gameObject.SetActive(true);
			offlinePanel.gameObject.SetActive(false);
			progressPanel.gameObject.SetActive(true);
		}

		// Clear progress notification queue
		progressNotifications.Clear();

		// Hide results
		gameObject.SetActive(false);

		// Initialize results grid
		playersStandingTime.Clear();
		playerStandings.Clear();

		// Initialize rewards grid
		rewards.Clear();

		// Replaces the Text_Race label set above, so friend races show a rematch caption.
		SetLabel("Text_Race", NetworkManager.raceType == RaceType.FRIEND_RACE ? L.T("button_rematch", "REMATCH") : L.T("button_race", "RACE"));

		// Listener for the local player crossing the finish line
		this.UnsubscribeAll();
		this.On<RaceEvent>("LOCAL_PLAYER_FINISHED", e => {
			// Update the player database
			if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) return;

			// Snapshot taken before UpdateServerStats; User.Current is read again after it so the
			// XP change can be animated later.
			oldXP = User.Current.xp;
			oldLevel = User.Current.level;

			// This local only feeds UpdateServerStats; the field of the same name is set by the
			// platform event below.
			int placeFinished = e.finishIndex;
			UpdateServerStats(placeFinished);

			newXP = User.Current.xp;
			newLevel = User.Current.level;
		});

		// Listener for the local player reaching the end of the race
		this.On<RaceEvent>("LOCAL_PLAYER_REACHED_PLATFORM", e => {
			placeFinished = e.finishIndex;
			SetLabel("Text_Place", GetPlaceString(placeFinished));

			// Only generate rewards in online race modes
			if (NetworkManager.raceType != RaceType.OFFLINE_PRACTICE) {
				// Add League points as a reward
				int leaguePoints = GameBalance.GetLeagePointsForRacePlace(placeFinished);
				// XP and league points are added in this order, which is also the order of the
				// reward grid.
				int xp = GameBalance.XPForRacePlace(placeFinished); ;

				AddReward("XP", xp);
				AddReward("LeaguePoints", leaguePoints);

				// Add coins if in top
				var reward = placeFinished < 3 ? GameBalance.GetRewardForStanding(placeFinished) : null;
				if (reward != null) {
					for (int i = 0; i < reward.Gifts.Count; i++) {
						AddReward(reward.Gifts[i].ItemID, reward.Gifts[i].Amount, placeFinished);
					}
				}

				// Fourth place adds a zero-coin entry so AddReward can subtract the golden fleece
				// penalty; without that modifier the value stays 0 and no item is made.
				if (placeFinished == 3) {
					AddReward("coins", 0, placeFinished);
				}
			}

			ShowResults(placeFinished);
		});

		// Listener for players finishing the race to display the standings
		this.On<RaceEvent>("PLAYER_FINISHED_TIME", e => {
			AddStanding(e.character, e.time);
		});

		// Listen for achievements earned after the race
		this.On<DailyQuestEvent>(DailyQuestEvent.DAILY_QUEST_COMPLETED, e => {
			progressNotifications.Enqueue(e.sender);
		});

		this.On<UserEvent>("COMPLETED_ACHIEVEMENT", e => {
			progressNotifications.Enqueue(e.sender);
		});
	}

	// Toggle either the race button or main menu button
	public void ShowButtons(bool isEnabled) {
		// The fade time equals the target alpha: buttons fade in over one second and hide at once.
		buttonsPanel.DOFade(isEnabled ? 1f : 0f, isEnabled ? 1f : 0f);
		GetButton("Button_Race").interactable = isEnabled;
		GetButton("Button_Home").interactable = isEnabled;
	}

	public void AnimateLevelProgress() {
		if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) return;

		// After a one-second delay oldXP is tweened to newXP over 1.5 s; each frame recomputes the
		// bar against oldLevel, and once the fraction reaches the target oldLevel jumps to
		// newLevel, so later frames measure against the new level.
		DOTween.To(() => oldXP, x => oldXP = x, newXP, 1.5f).OnUpdate(() => {
			int xpFraction = oldXP - GameBalance.GetXPForLevelAdditive(oldLevel - 1);
			int xpTarget = GameBalance.GetXPForLevel(oldLevel);
			progressFill.fillAmount = GetProgressFillAmount(xpFraction, xpTarget);
			SetLabel("Text_XP", xpFraction + " / " + xpTarget);
			SetLabel("Text_Level", oldLevel.ToString());

			if(xpFraction >= xpTarget) {
				oldLevel = newLevel;
			}
		}).SetDelay(1f);
	}

	/// <summary>
	/// A ratio above 1 means the bar passed a level, so one full bar is removed: 250 / 200 gives
	/// 1.25 and returns 0.25, while exactly 1 is returned as 1.
	/// </summary>
	public float GetProgressFillAmount(int currentXP, int xpTarget) {
		float fillAmount = currentXP / (float)xpTarget;

		if(fillAmount > 1) {
			// There has been a level up; start the second loop through the bar
			return fillAmount - 1;
		} else {
			return fillAmount;
		}
	}

	/// <summary>
	/// placeFinished defaults to 3, so coin rewards added without a place are treated as fourth
	/// place for the golden fleece check.
	/// </summary>
	public void AddReward(string reward, int value, int placeFinished = 3) {
		// Coin reward check for golden fleece skill
		if(reward == "coins" && SkillSystem.HasModifier(RaceWorld.LocalCharacter.gameObject, SkillConstants.MODIFIER_GOLDEN_FLEECE)) {
			if(placeFinished == 0) {
				value += (int)LuaMap.Get("skill_golden_fleece_reward").CastToNumber().Value;
			} else if(placeFinished == 3) {
				value -= (int)LuaMap.Get("skill_golden_fleece_penalty").CastToNumber().Value;
			}
		}

		// A zero value creates no pooled item; a negative one is still shown.
		if(value == 0) return;

		GameObject rewardObject = AssetPool.Get("Reward_" + reward);

		Transform valueTransform = rewardObject.transform.Find("Value");
		if(valueTransform != null) {
			valueTransform.GetComponent<TextMeshProUGUI>().text = value.ToString();
		}

		// Make the reward invisible until we play its animation
		CanvasGroup cg = rewardObject.GetComponent<CanvasGroup>();
		// Hidden here and faded in by GiveRewards; the group is kept so OnViewHide can recycle its
		// object.
		cg.alpha = 0f;
		rewards.Add(cg);

		rewardObject.transform.SetParent(rewardsGrid, false);
		rewardObject.SetActive(true);
	}

	public void AddStanding(Character c, float time) {
		playersStandingTime.Add(time);
		int count = playersStandingTime.Count;
		// The first finisher shows an absolute time, later ones the gap to it: times 61.2 and
		// 62.55 show "61.20s" and "+1.35s". The place label is the arrival count.
		string timerText = count > 1 ? string.Format("+{0:F2}s", time - playersStandingTime[0]) : string.Format("{0:F2}s", playersStandingTime[0]);

		GameObject standing = AssetPool.Get("PlayerStanding");
		playerStandings.Add(standing);
		standing.transform.Find("PlaceBG/Place").GetComponent<TextMeshProUGUI>().text = count.ToString();
		standing.transform.Find("Username").GetComponent<TextMeshProUGUI>().text = c.Username;
		standing.transform.Find("Time").GetComponent<TextMeshProUGUI>().text = timerText;

		var showUserCardButton = standing.transform.Find("ProfileButton").GetComponent<Button>();
		showUserCardButton.gameObject.SetActive(NetworkManager.raceType != RaceType.OFFLINE_PRACTICE);
		// Pooled standings keep listeners from earlier races, so they are cleared before adding
		// new ones.
		showUserCardButton.onClick.RemoveAllListeners();
		showUserCardButton.onClick.AddListener(() => {
			// Bots are passed as the Character itself, humans by username.
			ViewManager.Show("UserCard", c.IsBot ? (object)c : c.Username);
		});

		Button addFriendButton = standing.transform.Find("AddFriendButton").GetComponent<Button>();

		// Friend requests are off for the local player, existing friends and offline practice.
		if(c.IsPlayer || UserFriends.IsFriendByUsername(c.Username) || NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) {
			addFriendButton.interactable = false;
		} else {
			addFriendButton.interactable = true;
			addFriendButton.onClick.RemoveAllListeners();
			addFriendButton.onClick.AddListener(() => {
				Analytics.SendActionEvent("AddFriendFromRace");
				addFriendButton.interactable = false;
				Notifications.Show(string.Format(L.T("race_add_friend_notification"), c.Username), 4f);

				// For bots the notification still shows, but no request is sent.
				if(c.IsBot) return;
				UserFriends.RequestFriendFromUsername(c.Username);
			});
		}

		standing.transform.SetParent(standingsGrid, false);
		standing.gameObject.SetActive(true);
	}

	public void UpdateServerStats(int place) {
		RaceWorld.LocalCharacter.Weapon.BurnSkillCards();

		// Golden fleece reward & penalty
		if(SkillSystem.HasModifier(RaceWorld.LocalCharacter.gameObject, SkillConstants.MODIFIER_GOLDEN_FLEECE)) {
			// Coins are given or taken here for the golden fleece modifier and the economy synced;
			// AddReward only mirrors this for display.
			if(place == 0) {
				Store.Give("coins", (int)LuaMap.Get("skill_golden_fleece_reward").CastToNumber().Value);
			}else if(place == 3) {
				Store.Take("coins", (int)LuaMap.Get("skill_golden_fleece_penalty").CastToNumber().Value);
			}

			UserEconomy.SyncRemote();
		}

		// Update player data
		Hashtable data = GameBalance.UpdatePostRaceStats(place);

		// Achievement data is merged into the same update when there is any, so one request
		// carries both.
		Hashtable serverData = Achievements.AsRemoteData();
		if(serverData != null) {
			data.Merge(serverData);
		}

		RestAPI.UserUpdate(data,
		(string success) => {
			Debug.Log("Post race stats updated");
		},
		(ErrorCode error) => {
			// In autoplay errors are ignored; otherwise the dialog's action moves to the Shop
			// view.
			if(Globals.AUTOPLAY) return;

			ViewManager.ShowErrorDialog("Could not post race results", "Shop", () => {
				ViewManager.TransitionTo("Shop");
			});
			Debug.Log("Error updating post race stats: " + error.Message());
		});
	}

	public void ShowResults(int place) {
		// Display the results
		if(NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) {
			ShowButtons(true);
		}
		this.gameObject.SetActive(true);

		// Animate player finished race
		Sequence root = DOTween.Sequence();
		root.Append(transform.DOPunchScale(new Vector3(0.4f, 0.4f, 0.4f), 0.6f, 5, 0.2f));

		// Give rewards
		root.OnComplete(() => {
			AnimateLevelProgress();
			GiveRewards(place);
		});
	}

	public void GiveRewards(int place) {
		Sequence root = DOTween.Sequence();

		// Only show the progress notifications in online race modes
		if(NetworkManager.raceType == RaceType.OFFLINE_PRACTICE) return;

		// Display all rewards in the grid
		root.AppendInterval(0.4f);

		for (int i = 0; i < rewards.Count; i++) {
			CanvasGroup cg = rewards[i];
			// Every reward is inserted at the same 1.5 s mark, so all fade and punch together.
			root.Insert(1.5f, cg.DOFade(1f, 0.6f));
			root.Insert(1.5f, cg.GetComponent<RectTransform>().DOPunchScale(new Vector3(1.7f, 1.7f, 1.7f), 0.6f, 5, 0.2f));
		}

		root.OnComplete(() => {
			// Show the next progress notification
			if(Globals.AUTOPLAY) {
				ViewManager.TransitionTo("Shop");
			} else {
				// League and level screens are queued after any quest or achievement entries, so
				// they appear last; each flag is cleared so it is shown only once.
				if(UserPolicy.HasReachedNewLeague) {
					UserPolicy.HasReachedNewLeague = false;
					progressNotifications.Enqueue("league");
				}

				if(UserPolicy.HasLeveledUp) {
					UserPolicy.HasLeveledUp = false;
					progressNotifications.Enqueue("level");
				}

				ProcessProgressNotifications();
			}
		});

		// Emit game achievement related events for analytics
		// Winning the race
		if(place == 0) {
			UserEvent.Emit("ON_FIRST_PLACE", null, string.Empty);
		}

		// Emitted for every online race, after ON_FIRST_PLACE when the player won.
		UserEvent.Emit("ON_FINISHED_RACE", null, string.Empty);
	}

	private void ProcessProgressNotifications() {
		if(progressNotifications.Count == 0) {
			ShowButtons(true);
			return;
		}

		// If this is the last progress notification, show the buttons when it finishes
		this.On<RaceEvent>("PROGRESS_NOTIF_HIDDEN", e => {
			if(!ShowNextProgressNotification()) {
				ShowButtons(true);
			}
		});

		// A progress notification requested the next one to be shown (autoClose disabled)
		this.On<RaceEvent>("SHOW_NEXT_PROGRESS_SCREEN", e => {
			ShowNextProgressNotification();
		});

		ShowNextProgressNotification();
	}

	public bool ShowNextProgressNotification() {
		if(progressNotifications.Count == 0) return false;

		object obj = progressNotifications.Dequeue();
		// Types are matched exactly; an entry of any other type is dequeued without a view, yet
		// the method still returns true.
		if(obj.GetType() == typeof(DailyQuest)) {
			// Daily quest was completed
			ViewManager.Show("ProgressQuest", obj);
		}else if(obj.GetType() == typeof(string)) {
			// Daily reward or level up occurred
			ViewManager.Show("Progress", obj);
		}else if(obj.GetType() == typeof(AchievementLevel)) {
			// An achievement level was reached
			ViewManager.Show("AchievementUnlocked", obj);
		}

		return true;
	}

	private void CheckAutoPlay() {
		// If this view is showing after 2s, move to the shop (no errors received)
		Timer.Wait(2f).Tag("AutoPlayCheck").OnComplete(() => {
			if(ViewManager.CurrentViewName != "Race") return; // Results are no longer presented

			ViewManager.TransitionTo("Shop");
		}).Start(); // Was not cancelled after 2s, start
	}

	public override void OnViewHide() {
		IsVisible = false;
		Audio.ResetListener();
		Audio.StopAll();

		// Recycle player standing grid items
		for (int i = 0; i < playerStandings.Count; i++) {
			AssetPool.Recycle(playerStandings[i]);
		}

		// Return rewards
		for (int i = 0; i < rewards.Count; i++) {
			AssetPool.Recycle(rewards[i].gameObject);
		}

		this.UnsubscribeAll();
	}

	#region Utils
	/// <summary>
	/// Maps zero-based places 0 to 3 to localized labels; any other place gives an empty label.
	/// </summary>
	private string GetPlaceString(int place) {
		switch(place) {
		case 0:
			return L.T("race_place_1");
		case 1:
			return L.T("race_place_2");
		case 2:
			return L.T("race_place_3");
		case 3:
			return L.T("race_place_4");
		default:
			return string.Empty;
		}
	}

	public void OnButton_Share() {
		Analytics.SendActionEvent("RaceShare");

		string screenshotName = "screenshot.png";
		string screenshotPath = System.IO.Path.Combine(DeviceInfo.PersistentDataPath, screenshotName);

		// On Android and iOS Unity takes a bare file name and writes it under the persistent data
		// path, so both branches aim at the path polled below.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			Application.CaptureScreenshot(screenshotName);
		} else {
			Application.CaptureScreenshot(screenshotPath);
		}

		StartCoroutine(WaitForScreenshot(screenshotPath));
	}

	System.Collections.IEnumerator WaitForScreenshot(string path) {
		float time = 0;
		bool screenshotMade = false;

		// Polls each frame for up to three seconds; if no file appears the share is dropped, and
		// in the editor it stops before sharing.
		while(true) {
			if(System.IO.File.Exists(path)) {
				screenshotMade = true;
				break;
			}

			time += Time.deltaTime;
			if (time > 3f) {
				break;
			}

			yield return null;
		}

		if(!screenshotMade) {
			yield break;
		}

		string localizedText = L.T("share_screenshot_text");
		localizedText += "\n " + Developer.StoreURL();

		if(Application.isEditor) {
			yield break;
		}

		NativeShare.Share(localizedText, path, string.Empty, string.Empty);
	}
	#endregion
}
