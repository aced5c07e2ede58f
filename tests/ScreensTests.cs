/*
 * Tests in the shared "Booted game" collection drive the running game through the screens a player
 * uses, checking achievements, daily quests, the language switch, the back button and the rate
 * popup. Most tests start with Land, which clears popups, moves to a screen and clears again.
 * InARace wraps emitted events in a temporarily set race type, and LoginAfter fixes the quest day
 * by rewriting the saved server time. Server effects are polled with Harness.Until against the
 * fixture server's user document. Every test ends by asserting that EngineLoop.Exceptions is
 * empty, so an exception raised anywhere in the game during the test fails it.
 */
using System.Linq;
using System.Text.Json.Nodes;
using DashLegends;
using EltaDex.Economy;
using EltaDex.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Achievements, daily quests, the language switch, rate us and the back button, run on the booted
/// game from the screens the player reaches them by.
/// </summary>
[Collection("Booted game")]
public class ScreensTests
{
    /// <summary>
    /// An empty IGameEvent implementer that serves only as a subscriber handle, so the test can
    /// register with On and drop every subscription with UnsubscribeAll.
    /// </summary>
    class Listener : IGameEvent { }

    /// <summary>
    /// The fixture shared by the collection; only its Server state is read here, to see what
    /// reached the server.
    /// </summary>
    readonly BootFixture game;
    public ScreensTests(BootFixture game) { this.game = game; }

    /// <summary>Puts the game on a screen with nothing over it, the way the game moves between screens.</summary>
    static T Land<T>(string view) where T : BaseView
    {
        // Popups are hidden before the transition so the target screen is not left under a popup
        // from earlier steps.
        ViewManager.HideAllModal();
        ViewManager.TransitionTo(view);
        // Fails the test if the screen is not visible within the limit of 5.
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible(view), 5));
        // Waiting lets popups that open on arrival appear before the second HideAllModal.
        Harness.Seconds(1);
        // Notices the screen opens on arrival (Shop's first-gear gift) are put away too.
        ViewManager.HideAllModal();
        Harness.Seconds(1);
        // The screen instance is returned typed, so callers can press its buttons and read its
        // labels.
        return ViewManager.Get().GetView<T>();
    }

    static T View<T>() => ViewManager.Get().GetView<T>();

    /// <summary>
    /// Returns null when the server has no entry with that id yet, which lets pollers use ?. until
    /// it arrives.
    /// </summary>
    JsonObject ServerAchievement(string id) =>
        game.Server.State.UserDocument(User.Current.id)["achievements"].AsArray().OfType<JsonObject>().FirstOrDefault(a => (string)a["id"] == id);

    /// <summary>Race events as the race sends them, counted while a race type is set, as in a race.</summary>
    static void InARace(System.Action events)
    {
        // The previous race type is kept and set back afterwards, so code after the block sees the
        // setting it had before.
        RaceType before = NetworkManager.raceType;
        NetworkManager.SetRaceOptions(RaceType.RACE);
        events();
        NetworkManager.SetRaceOptions(before);
    }

    /// <summary>Events emitted until the achievement's next level completes; returns that level.</summary>
    static AchievementLevel CompleteNextLevel(string achievementId, string userEvent)
    {
        // First throws if no achievement has that id.
        Achievement achievement = Achievements.GetItems().First(a => a.id == achievementId);
        // The loop has no bound, so it relies on each emitted event advancing this level until it
        // completes.
        AchievementLevel level = achievement.GetActiveLevel();
        InARace(() =>
        {
            while (!level.completed) UserEvent.Emit(userEvent, null, string.Empty);
        });
        // The returned level is the same instance the completion event carries, which the tests
        // compare with Assert.Same.
        return level;
    }

    [Fact]
    public void AnAchievementUnlockedByRacesIsClaimedOnItsPopupAndReported()
    {
        Land<HomeView>("Home");
        var listener = new Listener();
        AchievementLevel unlocked = null;
        // The sender is cast with as, so unlocked stays null if the event came from something
        // other than an AchievementLevel.
        listener.On<UserEvent>("COMPLETED_ACHIEVEMENT", e => unlocked = e.sender as AchievementLevel);

        AchievementLevel level = CompleteNextLevel("play_races", "ON_FINISHED_RACE");
        // Unsubscribing here keeps later events from overwriting unlocked before it is checked.
        listener.UnsubscribeAll();
        Assert.Same(level, unlocked);
        // Completing a level does not claim it; claiming happens when its popup is shown.
        Assert.False(level.claimed);
        bool reported = false;
        // reported is read right after this call, so the check relies on the callback having run
        // before LoadAchievements returns.
        UnityEngine.Social.LoadAchievements(list => reported = list.Any(a => a.id == level.googlePlayId && a.completed));
        Assert.True(reported);

        // The race results show the unlocked level; showing it hands out the reward.
        int coins = Store.GetItemBalance("coins");
        ViewManager.Show("AchievementUnlocked", unlocked);
        Harness.Seconds(1);
        var popup = View<AchievementUnlockedView>();
        // The description is the level title, a space, then the level id.
        Assert.Equal(level.GetTitle() + " " + level.id, popup.GetLabel("Text_Description").text);
        Assert.True(level.claimed);
        // The reward is a numeric string: with 100 coins and a reward of "50", the balance must be
        // 150.
        Assert.Equal(coins + int.Parse(level.rewards[0].reward), Store.GetItemBalance("coins"));
        // The server update arrives asynchronously; the int? cast makes a missing field compare as
        // null rather than throw.
        Assert.True(Harness.Until(() => (int?)ServerAchievement("play_races")?["last_claimed_level"] == level.id));

        // A tap anywhere on the popup dismisses it.
        popup.OnClickAnywhere();
        Harness.Seconds(1);
        Assert.False(ViewManager.IsViewVisible("AchievementUnlocked"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AchievementsListClaimsACompletedLevelAndSendsTheClaimsOnClose()
    {
        var home = Land<HomeView>("Home");
        AchievementLevel level = CompleteNextLevel("first_place", "ON_FIRST_PLACE");
        int coins = Store.GetItemBalance("coins");

        home.OnButton_Achievements();
        Harness.Frames(5);
        // The card is matched by the parent achievement's title; First throws if no card shows it.
        var card = Object.FindObjectsOfType<AchievementCardView>().First(c => c.GetLabel("Text_Title").text == level.parent.GetTitle());
        UI_Button claim = card.GetButton("Button_Claim");
        // The claim button is interactable only because the level is completed and not yet
        // claimed.
        Assert.True(claim.interactable);
        claim.onClick.Invoke();

        Assert.True(level.claimed);
        Assert.Equal(coins + int.Parse(level.rewards[0].reward), Store.GetItemBalance("coins"));
        // The counter reads claimed over total, for example "4 / 30" after the claim.
        Assert.Equal(Achievements.ClaimedLevelCount + " / " + Achievements.TotalLevelCount, View<AchievementsView>().GetLabel("Text_Completed").text);

        // The platform's own achievements screen opens from here.
        View<AchievementsView>().GetButton("Button_Social").onClick.Invoke();
        // The server check comes after Close because the claims are sent when the list closes.
        View<AchievementsView>().GetButton("Button_Close").onClick.Invoke();
        Assert.True(Harness.Until(() => (int?)ServerAchievement("first_place")?["last_claimed_level"] == level.id));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// The quest day as a device keeps it: the server time its quests were handed out at is moved
    /// back by the given hours, then the definitions compile as at login and the controller syncs.
    /// </summary>
    static void LoginAfter(double hours)
    {
        // The key is the user id plus a suffix, passed through GameGuard.Encode, so it matches the
        // key the game saves under.
        string key = GameGuard.Encode(User.Current.id + "_last_server_time");
        // Moving the time back by the quest day length plus one hour makes a new day; minus one
        // hour leaves one hour of the day to run.
        PlayerPrefs.SetString(key, RestTime.Now.AddHours(-hours).ToString());
        // Definitions are compiled from the local source and then marked ready, as at login, which
        // starts the controller's sync.
        DailyQuestMap.UseLocalSource();
        DailyQuestMap.Ready();
        // The controller syncs the server time first when it is not known, then hands out or restores.
        Assert.True(Harness.Until(() => DailyQuestController.activeQuests.Count > 0 &&
            DailyQuestController.activeQuests.All(q => DailyQuestMap.PACK[q.type].Contains(q))));
    }

    /// <summary>
    /// The saved list has one "type|id@" entry per quest, as the new-day test asserts.
    /// </summary>
    static string SavedQuests() => PlayerPrefs.GetString(User.Current.id + "_activeQuests");

    [Fact]
    public void ANewDayHandsOutThreeQuestsAndARaceQuestReachedBySkippingIsCompletedByRaces()
    {
        var home = Land<HomeView>("Home");
        LoginAfter(Globals.DAILY_QUEST_DAY_DURATION + 1);
        var quests = DailyQuestController.activeQuests;
        // The types are sorted before the comparison, so this checks for exactly one quest of each
        // type in any order.
        Assert.Equal(new[] { DailyQuestType.EASY, DailyQuestType.MEDIUM, DailyQuestType.HARD }, quests.Select(q => q.type).OrderBy(t => t));
        Assert.Equal(3, quests.Select(q => q.id).Distinct().Count());
        Assert.All(quests, q => Assert.True(q.active && !q.completed && q.progress == 0));
        Assert.Equal(string.Concat(quests.Select(q => q.type + "|" + q.id + "@")), SavedQuests());
        // If the day lasts 24 hours, the countdown must read between 86395 and 86400 seconds.
        Assert.InRange((int)DailyQuestController.SecondsToNextQuests, Globals.DAILY_QUEST_DAY_DURATION * 3600 - 5, Globals.DAILY_QUEST_DAY_DURATION * 3600);

        home.OnButton_Quests();
        Harness.Frames(5);
        // Cards are matched by the title of the current quest of that type, skipping inactive
        // cards left from earlier quests.
        DailyQuestsCardView Card(DailyQuestType type) => Object.FindObjectsOfType<DailyQuestsCardView>()
            .First(c => c.gameObject.activeInHierarchy && c.title.text == quests.First(q => q.type == type).GetTitle());

        // Skipping the easy quest after an ad hands out another easy quest, until a race quest is out.
        while (!quests.Any(q => q.questEvent == DailyQuestEvent.DAILY_QUEST_PLAY_RACE))
        {
            DailyQuest skipped = quests.First(q => q.type == DailyQuestType.EASY);
            Card(DailyQuestType.EASY).skip.onClick.Invoke();
            // The skip waits on an ad, so removal is polled rather than expected at once.
            Assert.True(Harness.Until(() => !quests.Contains(skipped), 5));
            Assert.False(skipped.active);
            // The replacement keeps the list at three quests.
            Assert.Equal(3, quests.Count);
            Harness.Frames(2);
        }
        DailyQuest race = quests.First(q => q.questEvent == DailyQuestEvent.DAILY_QUEST_PLAY_RACE);
        // The progress label reads "progress / target", starting at "0 / 5" for a target of 5.
        Assert.Equal("0 / " + race.target, Card(race.type).progress.text);
        View<DailyQuestsView>().OnButton_Close();
        Harness.Seconds(1);

        // The reward type is lowercased to serve as the store item id for the balance checks.
        string currency = race.rewards[0].GetRewardType().ToLower();
        int balance = Store.GetItemBalance(currency);
        InARace(() =>
        {
            // One finished race is emitted per unit of target, which is expected to complete the
            // quest exactly.
            for (int i = 0; i < race.target; i++) UserEvent.Emit("ON_FINISHED_RACE", null, string.Empty);
        });
        Assert.True(race.completed);
        Assert.False(race.active);
        // The reward is granted on completion with no separate claim step.
        Assert.Equal(balance + int.Parse(race.rewards[0].reward), Store.GetItemBalance(currency));

        home.OnButton_Quests();
        Harness.Frames(5);
        // A completed card shows its complete mark and hides its skip button.
        Assert.True(Card(race.type).completeRect.gameObject.activeSelf);
        Assert.False(Card(race.type).skipButton.gameObject.activeSelf);
        View<DailyQuestsView>().OnButton_Close();
        Harness.Seconds(1);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void QuestsAndTheirProgressComeBackWithinTheDay()
    {
        Land<HomeView>("Home");
        LoginAfter(Globals.DAILY_QUEST_DAY_DURATION + 1);
        string handedOut = SavedQuests();
        DailyQuest hard = DailyQuestController.activeQuests.First(q => q.type == DailyQuestType.HARD);
        // Progress one short of the target is set, and the race-ending event follows it; the
        // restored quest must then report this progress.
        hard.SetProgress(hard.target - 1);
        RaceEvent.Emit("RACE_IS_ENDING");

        // A login one hour before the day ends must restore the same quests rather than hand out
        // new ones.
        LoginAfter(Globals.DAILY_QUEST_DAY_DURATION - 1);
        Assert.Equal(handedOut, SavedQuests());
        Assert.Equal(handedOut, string.Concat(DailyQuestController.activeQuests.Select(q => q.type + "|" + q.id + "@")));
        DailyQuest restored = DailyQuestController.activeQuests.First(q => q.type == DailyQuestType.HARD);
        // The restored quest is a new object rebuilt from saved data, not the instance held
        // before.
        Assert.NotSame(hard, restored);
        Assert.Equal(hard.target - 1, restored.progress);
        Assert.True(restored.active);
        // One hour is left in the day, so the countdown reads between 3590 and 3600 seconds.
        Assert.InRange((int)DailyQuestController.SecondsToNextQuests, 3590, 3600);
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>
    /// Buttons are matched by the sprite name of their Mask/Flag image; the ?. operators skip
    /// buttons that have no flag.
    /// </summary>
    static UI_Button FlagButton(string language) => View<LanguageSwitchView>().GetComponentsInChildren<UI_Button>()
        .First(b => b.transform.Find("Mask/Flag")?.GetComponent<UnityEngine.UI.Image>().sprite?.name == language + "-flag");

    [Fact]
    public void TheLanguageSwitchSetsSavesAndShowsTheLanguage()
    {
        var home = Land<HomeView>("Home");
        // The game starts in English here, so later checks can tell the switch took effect.
        Assert.Equal("PLAY", home.GetLabel("Text_Play").text);
        home.GetButton("LanguageButton").onClick.Invoke();
        Harness.Frames(5);
        // The switch offers two LanguageButton entries.
        Assert.Equal(2, View<LanguageSwitchView>().GetComponentsInChildren<UI_Button>().Count(b => b.name == "LanguageButton"));

        FlagButton("Bulgarian").onClick.Invoke();
        Assert.Equal(SystemLanguage.Bulgarian, L.CurrentLanguage);
        // The saved value is the language name under this exact key.
        Assert.Equal("Bulgarian", PlayerPrefs.GetString("user_langauge"));
        Assert.Equal("Език", View<LanguageSwitchView>().GetLabel("Text_Header").text);
        // Labels already on screen update as soon as the language changes.
        Assert.Equal("ИГРАЙ", home.GetLabel("Text_Play").text);
        Assert.Equal("Bulgarian-flag", home.GetButton("LanguageButton").transform.Find("Mask/Flag").GetComponent<UnityEngine.UI.Image>().sprite.name);

        // Switching back to English leaves English text for the tests that run after this one.
        FlagButton("English").onClick.Invoke();
        Assert.Equal("English", PlayerPrefs.GetString("user_langauge"));
        Assert.Equal("PLAY", home.GetLabel("Text_Play").text);
        View<LanguageSwitchView>().OnButton_Close();
        Harness.Seconds(1);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void BackHidesTheLastViewShownAndOnShopAloneAsksToQuit()
    {
        // The Shop with nothing over it, as after a fresh start.
        var shop = Land<ShopView>("Shop");
        // The quests popup is opened over the Shop so the first Back has a view to hide.
        shop.OnButton_Quests();
        Harness.Frames(5);
        // Back hides the last view shown and must not bring up the quit dialog while another view
        // is open.
        UIEvent.Emit("BACK_BUTTON");
        Harness.Seconds(1);
        Assert.False(ViewManager.IsViewVisible("DailyQuests"));
        Assert.False(ViewManager.IsViewVisible("GenericDialog"));
        Assert.True(ViewManager.IsViewVisible("Shop"));

        // With the Shop alone, Back opens the quit prompt instead.
        UIEvent.Emit("BACK_BUTTON");
        Harness.Frames(5);
        Assert.True(ViewManager.IsViewVisible("GenericDialog"));
        Assert.Equal(L.T("quit_prompt"), View<GenericDialogView>().GetLabel("Text_Message").text);
        Assert.Equal(L.T("button_quit", "Quit"), View<GenericDialogView>().GetLabel("Text_Action").text);

        // Back on the open prompt dismisses it and does not request quitting.
        UIEvent.Emit("BACK_BUTTON");
        Harness.Seconds(1);
        Assert.False(ViewManager.IsViewVisible("GenericDialog"));
        Assert.True(ViewManager.IsViewVisible("Shop"));
        Assert.False(EngineLoop.QuitRequested);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RateUsShowsByThePolicyAndTheRatingIsKeptAndSent()
    {
        Land<ShopView>("Shop");
        // Forcing the rate-us policy makes the popup appear on the next move to Home.
        UserPolicy.ForceRateUs();
        ViewManager.TransitionTo("Home");
        Harness.Frames(5);
        Assert.True(ViewManager.IsViewVisible("RatePopup"));

        // The engine stand-in logs the address it opens.
        var console = System.Console.Out;
        var log = new System.IO.StringWriter();
        // Console output is captured, and the finally block puts the original writer back even if
        // the click throws.
        System.Console.SetOut(log);
        try { View<RatePopupView>().GetButton("Button_Rate").onClick.Invoke(); } finally { System.Console.SetOut(console); }
        // The opened store address must appear as a whole log line, newline included.
        Assert.Contains("Application.OpenURL: " + Developer.StoreURL() + System.Environment.NewLine, log.ToString());
        Assert.True(UserPolicy.HasRated());
        Assert.True(View<RatePopupView>().thankYouRect.gameObject.activeSelf);
        // The store page takes the player out of the game and back.
        foreach (bool paused in new[] { true, false })
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                behaviour.gameObject.SendMessage("OnApplicationPause", paused, SendMessageOptions.DontRequireReceiver);
        // The rating is recorded once the game resumes from pause.
        Assert.True(User.Current.rated);
        // The rating also reaches the server's user document.
        Assert.True(Harness.Until(() => (bool)game.Server.State.UserDocument(User.Current.id)["rated"]));
        // Once rated, the policy no longer asks for a rating.
        Assert.False(UserPolicy.ShouldShowRateUs());
        View<RatePopupView>().OnButton_Close();
        Harness.Seconds(1);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
