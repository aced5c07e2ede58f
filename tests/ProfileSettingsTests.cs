/*
 * Opens the player's own user card from Home and the settings from both Shop and Home on the
 * booted game, and drives their buttons as a player would. Each screen is reached by a view
 * transition and waited for in paced frames. The music toggle test checks that its state, held in
 * PlayerPrefs and in the sound containers, stays the same across the two screens.
 */
using DashLegends;
using EltaDex;
using EltaDex.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's own card and the settings, opened from Home and the Shop on the booted game.
/// </summary>
[Collection("Booted game")]
public class ProfileSettingsTests
{
    /// <summary>
    /// The fixture is taken only so that the collection boots the game before these tests run; it
    /// is not kept.
    /// </summary>
    public ProfileSettingsTests(BootFixture game) { }

    static T View<T>() => ViewManager.Get().GetView<T>();

    /// <summary>A screen reached as the game reaches it: Home by a transition (Characters' close, a leaderboard's error dialog), the Shop too (a race quit).</summary>
    static T Reach<T>(string name) where T : BaseView
    {
        ViewManager.TransitionTo(name);
        // Harness.Until's default limit of 30 seconds applies here.
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible(name)));
        return View<T>();
    }

    [Fact]
    public void HomesProfileButtonShowsThePlayersOwnCard()
    {
        Reach<HomeView>("Home").GetButton("Button_UserProfile").onClick.Invoke();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("UserCard")));
        var card = View<UserCardView>();
        // The card's panel becomes active only some time after the view shows, so it is waited for
        // separately.
        Assert.True(Harness.Until(() => card.userCardPanel.gameObject.activeSelf));
        Assert.Equal(User.Current.username, card.GetLabel("Text_Username").text);
        Assert.Equal(L.T("total_games", "Total Games") + ": " + User.Current.analytics.games_played, card.GetLabel("Text_RankPanelTitle").text);
        // On the player's own card, the add-friend button stays hidden.
        Assert.False(card.GetButton("Button_AddFriend").gameObject.activeSelf);

        card.GetButton("Button_Close").onClick.Invoke();
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("UserCard")));
        // An empty list means the engine loop caught no exception during the test.
        Assert.Empty(EngineLoop.Exceptions);
    }

    static UI_Button MusicToggle() => View<UserSettingsView>().transform.Find("Music/ActionButton/ActionBg").GetComponent<UI_Button>();
    static string Label(string toggle) => View<UserSettingsView>().transform.Find(toggle + "/Description").GetComponent<TMPro.TextMeshProUGUI>().text;

    static void CloseSettings()
    {
        View<UserSettingsView>().GetButton("Button_Close").onClick.Invoke();
        Assert.True(Harness.Until(() => !ViewManager.IsViewVisible("UserSettings")));
    }

    [Fact]
    public void TheMusicToggleMutesMusicAndKeepsItOffUntilTappedAgainAsItsLabelSays()
    {
        // The music container is fetched before muting so its active state can be checked later.
        GameObject music = SoundBank.GetContainerByMixerGroup("Music");
        Reach<ShopView>("Shop").GetButton("Button_Settings").onClick.Invoke();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("UserSettings")));
        Assert.Equal("Sound effects: On", Label("FX"));
        Assert.Equal("Music: On", Label("Music"));
        MusicToggle().onClick.Invoke();
        Assert.Equal("Music: Off", Label("Music"));
        // Muting music deactivates only the Music container; the SFX one stays active.
        Assert.False(music.activeSelf);
        Assert.True(SoundBank.GetContainerByMixerGroup("SFX").activeSelf);
        // The default of 1 means the 0 read here was really stored.
        Assert.Equal(0, PlayerPrefs.GetInt("Settings_Music", 1));
        CloseSettings();

        Reach<HomeView>("Home").GetButton("Button_Settings").onClick.Invoke();
        Assert.True(Harness.Until(() => ViewManager.IsViewVisible("UserSettings")));
        // Opened from Home, the settings still show the state set from the Shop.
        Assert.Equal("Music: Off", Label("Music"));
        MusicToggle().onClick.Invoke();
        Assert.Equal("Music: On", Label("Music"));
        Assert.True(music.activeSelf);
        // Tapping again stores 1 and reactivates the container.
        Assert.Equal(1, PlayerPrefs.GetInt("Settings_Music", 1));
        CloseSettings();
        Assert.Empty(EngineLoop.Exceptions);
    }
}
