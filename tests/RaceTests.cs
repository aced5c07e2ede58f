using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using DashLegends;
using EltaDex.Economy;
using EltaDex.Utils;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The ways into a race, each run from the start on the booted game: the lobby (a Photon room of
/// this process, the empty places filled by the lobby's bots), the race on stepped frames, the
/// results and what the server stand-in keeps of them.
/// </summary>
[Collection("Booted game")]
public class RaceTests
{
    class Observer : IGameEvent { }

    readonly BootFixture game;
    public RaceTests(BootFixture game) { this.game = game; }

    // ---- stepping ----

    /// <summary>Steps frames (1/60 s each, without waiting) until the condition holds.</summary>
    static void Frames(Func<bool> condition, float gameSeconds, string what)
    {
        float end = Time.time + gameSeconds;
        while (!condition())
        {
            Assert.True(Time.time < end, what);
            EngineLoop.Step();
        }
    }

    /// <summary>Steps frames at the player's pace: for the server's answers and the dialogs timed in real seconds.</summary>
    static void Paced(Func<bool> condition, string what) => Assert.True(Harness.Until(condition, 15), what);

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static Character Local => RaceWorld.LocalCharacter;

    /// <summary>The Shop, where every race starts and ends; a returning player (the lobby tutorial and a race behind).</summary>
    static ShopView OnShopAsReturningPlayer()
    {
        UserPolicy.HasPassedLobbyTutorial = true;
        if (User.Current.analytics.games_played == 0) User.Current.analytics.games_played = 1;
        ViewManager.HideAllModal();
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        Frames(() => ViewManager.IsViewVisible("Shop") && Find<ShopView>() != null, 5, "no Shop");
        Harness.Frames(2);
        EngineLoop.Exceptions.Clear();
        return Find<ShopView>();
    }

    /// <summary>From the lobby to the results: the race view, every runner at the finish, the progress popups tapped away.</summary>
    static RaceResults RaceToResults(List<string> popups)
    {
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null, 60, "the race did not start");
        RaceResults results = null;
        Frames(() =>
        {
            foreach (var popup in new BaseView[] { Find<ProgressView>(), Find<ProgressSettingView>(), Find<ProgressQuestView>(), Find<AchievementUnlockedView>() })
                if (popup != null && popup.IsVisible)
                {
                    if (popups.LastOrDefault() != popup.Name) popups.Add(popup.Name);
                    popup.OnClickAnywhere();
                }
            results = Find<RaceResults>();
            return results != null && results.GetButton("Button_Home").interactable;
        }, 150, "no results");
        Frames(() => RaceWorld.FinishedPlayers.Count == RaceWorld.Players.Count, 20, "a runner never reached the finish");
        return results;
    }

    static void Home(RaceResults results)
    {
        results.GetButton("Button_Home").onClick.Invoke();
        Frames(() => ViewManager.IsViewVisible("Shop"), 5, "Home did not lead to the Shop");
    }

    static int Place => RaceWorld.FinishedPlayers.IndexOf(RaceWorld.LocalPlayer);

    // ---- the ways in ----

    [Fact]
    public void QuickRaceFromTheShopRunsWithBotsToResultsThatTheServerKeeps()
    {
        var shop = OnShopAsReturningPlayer();
        // A player one step from a level (3, which opens the Egypt theme) and a league.
        var user = User.Current;
        user.level = 2;
        user.xp = GameBalance.GetXPForLevelAdditive(2) - 1;
        user.league_points = GameBalance.GetLPForLeagueIDAdditive(user.league_id) - 1;
        int xp = user.xp, points = user.league_points, league = user.league_id;
        Store.Give("coins", 300);

        // No room is open: the lobby creates one, visible, for four.
        shop.OnButton_Race();
        Frames(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null, 10, "no room");
        Assert.Equal(RaceType.RACE, NetworkManager.raceType);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.Contains("visible,open 1/4", PhotonNetwork.room.ToString());

        // Race cards: a booster pack bought in the lobby, a card drawn into the first slot and shown to the room.
        var roll = Find<UI_SkillRoll>();
        int owned = UserCards.AvailableCards();
        roll.GetButton("Button_BuyCards").onClick.Invoke();
        Assert.Equal(owned + 3, UserCards.AvailableCards());
        roll.GetComponentsInChildren<SmallCardView>()[0].button.onClick.Invoke();
        var card = Local.Weapon.CardsInRace[0];
        Assert.NotNull(card);
        int copies = UserCards.GetCount(card.CardID);
        Assert.StartsWith(card.CardID, (string)PhotonNetwork.room.customProperties[RaceWorld.LocalPlayer.viewID + "_cards"]);

        var weapons = new List<string>();
        var observer = new Observer();
        observer.On<SkillEvent>(SkillEvent.ON_LOCAL_PLAYER_USE_SKILL, e => weapons.Add(e.skill));
        Frames(() => Local.IsRaceRunning, 60, "the race did not start");
        Assert.Equal(4, RaceWorld.Players.Count);
        Assert.Equal(3, RaceWorld.Players.Count(p => p.CharacterController().IsBot));

        // Tap: a jump, and in the air a double jump.
        Frames(() => Local.Controller.isGrounded && !Local.IsDead, 5, "not on the ground");
        Local.Network.SendRPC_Jump();
        Assert.Equal(1, Local.Physics.JumpCount);
        Harness.Frames(10);
        Assert.False(Local.Controller.isGrounded);
        Local.Network.SendRPC_Jump();
        Assert.Equal(2, Local.Physics.JumpCount);

        // A weapon orb picked up goes to the weapon button, which throws it.
        var weaponButton = Find<UI_WeaponButton>();
        Frames(() => Local.Weapon.CurrentWeapon != string.Empty, 40, "no weapon picked up");
        string weapon = Local.Weapon.CurrentWeapon;
        weaponButton.GetButton("Button_Weapon").onClick.Invoke();
        Assert.Contains(weapon, weapons);
        Assert.Equal(string.Empty, Local.Weapon.CurrentWeapon);

        // Enough stars fill the bar and bring the pet button, which mounts the pet.
        var petButton = Find<UI_PetButton>().GetButton("Button_Pet");
        Frames(() => petButton.interactable || Local.IsFinished, 60, "the race ended");
        Assert.True(petButton.interactable, "the star bar never filled: " + Local.StarsCollected + " stars, " + string.Join(",", RaceWorld.Players.Select(p => p.CharacterController().StarsCollected)) + " x=" + Local.transform.position.x);
        petButton.onClick.Invoke();
        Assert.True(Local.IsMounted);

        var popups = new List<string>();
        var results = RaceToResults(popups);
        observer.UnsubscribeAll();

        // The place's XP and league points; the level and the league they reach, each shown, then
        // the theme the new level opens, which the next race is set to.
        int place = Place;
        Assert.InRange(place, 0, 3);
        Assert.Equal(xp + GameBalance.XPForRacePlace(place), (int)user.xp);
        Assert.Equal(points + GameBalance.GetLeagePointsForRacePlace(place), (int)user.league_points);
        Assert.Equal(3, (int)user.level);
        Assert.Equal(league + 1, (int)user.league_id);
        Assert.Equal(new[] { "Progress", "ProgressSetting" }, popups.Where(p => p == "Progress" || p == "ProgressSetting"));
        Assert.True(RaceWorld.ForceSinglePlayer);
        Assert.Equal(LevelTheme.EGYPT, RaceWorld.overwriteTheme);
        Assert.Equal(copies - 1, UserCards.GetCount(card.CardID));   // a card raced is spent

        // PUT /user reached the server stand-in, and the next GET /user/data gives it back.
        Paced(() => (int?)game.Server.State.UserDocument(user.id)?["xp"] == user.xp, "the server did not get the race");
        var kept = game.Server.State.UserDocument(user.id);
        Assert.Equal((int)user.league_points, (int)kept["league_points"]);
        Assert.Equal(3, (int)kept["level"]);
        string data = null;
        RestAPI.GetCurrentAccountData(json => data = json);
        Paced(() => data != null, "no GET /user/data");
        var read = JsonNode.Parse(data);
        Assert.Equal((int)user.xp, (int)(read["user"] ?? read)["xp"]);

        Home(results);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OfflinePracticeRacesThreeBotsWithoutRewardOrServer()
    {
        var shop = OnShopAsReturningPlayer();
        int xp = User.Current.xp, points = User.Current.league_points, coins = Store.GetItemBalance("coins");
        Func<string> stored = () => { var u = game.Server.State.UserDocument(User.Current.id); return string.Join(",", new[] { "xp", "league_points", "level", "analytics" }.Select(k => u[k]?.ToJsonString())); };
        string before = stored();

        shop.OnButton_OfflinePractice();
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null, 10, "no race");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal(new[] { "DashBot1", "DashBot2", "DashBot3" }, RaceWorld.Players.Where(p => p.CharacterController().IsBot).Select(p => p.CharacterController().Username).OrderBy(n => n));

        // The finish timeout: a bot held back by a frozen controller is brought to the finish line
        // after the first runner's time is up, in the last place.
        var times = new Dictionary<Character, float>();
        var observer = new Observer();
        observer.On<RaceEvent>(RaceEvent.PLAYER_FINISHED_TIME, e => times[e.character] = e.time);
        Frames(() => RaceWorld.FinishedPlayers.Count > 0, 90, "nobody finished");
        var straggler = RaceWorld.Players.Select(p => p.CharacterController()).First(c => c.IsBot && !c.IsFinished);
        straggler.IsPaused = true;
        var results = RaceToResults(new List<string>());
        observer.UnsubscribeAll();
        Assert.InRange(times[straggler] - times.Values.Min(), Globals.RACE_TIMEOUT_AFTER_FINISH, Globals.RACE_TIMEOUT_AFTER_FINISH + 2.5f);
        Assert.True(straggler.IsCrossedFinishLine);

        Assert.True(results.offlinePanel.gameObject.activeSelf);
        Assert.False(results.rewardsPanel.gameObject.activeSelf);
        Assert.Equal(xp, (int)User.Current.xp);
        Assert.Equal(points, (int)User.Current.league_points);
        Assert.Equal(coins, Store.GetItemBalance("coins"));
        Harness.Until(() => false, 0.5f);
        Assert.Equal(before, stored());

        Home(results);
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
