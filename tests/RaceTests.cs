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
    static void Paced(Func<bool> condition, string what) => Harness.Until(condition, 60, what);

    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static T View<T>() => ViewManager.Get().GetView<T>();
    static Character Local => RaceWorld.LocalCharacter;

    /// <summary>The Shop, where every race starts and ends; a returning player (the lobby tutorial and a race behind).</summary>
    static ShopView OnShopAsReturningPlayer()
    {
        // A game left offline (by an earlier job's lost server) comes back online as the player
        // would have it: restarted, logged in again.
        if (!Globals.IsOnline)
        {
            GameBoot.ReloadApp();
            Paced(() => Globals.IsOnline && !ViewManager.IsViewVisible("Loading") && (ViewManager.IsViewVisible("Shop") || ViewManager.IsViewVisible("HeroSelect")), "no login");
        }
        LeaveAnyRace();
        ViewManager.HideAllModal();
        Frames(() => !GenericDialogView.IsOpen, 1, "a dialog stays open");
        if (!ViewManager.IsViewVisible("Shop")) ViewManager.TransitionTo("Shop");
        BackOnShop();
        // Set once HeroSelect, whose hiding sets the tutorial again, is gone.
        UserPolicy.HasPassedLobbyTutorial = true;
        if (User.Current.analytics.games_played == 0) User.Current.analytics.games_played = 1;
        return Find<ShopView>();
    }

    /// <summary>A lobby or race an earlier job left is left as its close button leaves it.</summary>
    static void LeaveAnyRace()
    {
        if (!ViewManager.IsViewVisible("Lobby") && !ViewManager.IsViewVisible("Race")) return;
        NetworkManager.Get().Disconnect();
        ViewManager.TransitionTo("Shop");
        Frames(() => PhotonNetwork.room == null && ViewManager.IsViewVisible("Shop"), 5, "still racing");
    }

    /// <summary>From the lobby to the results: the race view, every runner at the finish, the progress popups tapped away.</summary>
    static RaceResults RaceToResults(List<string> popups, bool everyRunner = true)
    {
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null, 60, "the race did not start");
        var results = View<RaceView>().GetComponentInChildren<RaceResults>(true);
        Frames(() =>
        {
            if (Time.frameCount % 10 != 0) return false;
            foreach (var popup in new BaseView[] { View<ProgressView>(), View<ProgressSettingView>(), View<ProgressQuestView>(), View<AchievementUnlockedView>() })
                if (popup != null && popup.IsVisible)
                {
                    if (popups.LastOrDefault() != popup.Name) popups.Add(popup.Name);
                    popup.OnClickAnywhere();
                }
            return results.GetButton("Button_Home").interactable;
        }, 150, "no results");
        if (everyRunner) Frames(() => RaceWorld.FinishedPlayers.Count == RaceWorld.Players.Count, 20, "a runner never reached the finish");
        return results;
    }

    static void Home(RaceResults results)
    {
        results.GetButton("Button_Home").onClick.Invoke();
        BackOnShop();
    }

    /// <summary>Back on the Shop, whose one-off gifts may come in a dialog, closed for the next job.</summary>
    static void BackOnShop()
    {
        Frames(() => ViewManager.IsViewVisible("Shop"), 5, "no Shop");
        Harness.Frames(60);
        ViewManager.CloseAnyGenericDialog();
        Frames(() => !GenericDialogView.IsOpen, 1, "a dialog stays open");
    }

    /// <summary>A friend race's lobby is left as its close button leaves it: asked, then quit to the Shop.</summary>
    static void QuitTheFriendLobby()
    {
        View<LobbyView>().GetButton("Button_Close").onClick.Invoke();
        View<GenericDialogView>().GetButton("Button_Action").onClick.Invoke();
        BackOnShop();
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
        int owned = UserCards.CardsInventory.Values.Sum();
        roll.GetButton("Button_BuyCards").onClick.Invoke();
        Assert.Equal(owned + 3, UserCards.CardsInventory.Values.Sum());
        roll.GetComponentsInChildren<SmallCardView>()[0].button.onClick.Invoke();
        // The slot's free draw is spent, so drawing there again is the paid roll, which takes its price.
        int coins = Store.GetItemBalance("coins");
        roll.GetComponentsInChildren<SmallCardView>()[0].button.onClick.Invoke();
        Assert.Equal(coins - (int)Store.GetItemByID<PurchasableItem>("cards_roll").Price, Store.GetItemBalance("coins"));
        var card = Local.Weapon.CardsInRace[0];
        Assert.NotNull(card);
        int copies = UserCards.GetCount(card.CardID);
        Assert.StartsWith(card.CardID, (string)PhotonNetwork.room.customProperties[RaceWorld.LocalPlayer.viewID + "_cards"]);

        var weapons = new List<string>();
        var observer = new Observer();
        observer.On<SkillEvent>(SkillEvent.ON_LOCAL_PLAYER_USE_SKILL, e => weapons.Add(e.skill));
        Frames(() => Local.IsRaceRunning, 60, "the race did not start");
        Assert.Equal(4, RaceWorld.Players.Count);
        var bots = RaceWorld.Players.Select(p => p.CharacterController()).Where(c => c.IsBot).ToList();
        Assert.Equal(3, bots.Count);
        // Each bot decided once in the lobby whether it plays cards; one that does not holds none.
        Assert.DoesNotContain(bots, b => b.Bot.ShouldUseSkill == BotShouldUseSkill.NOTSET);
        Assert.All(bots.Where(b => b.Bot.ShouldUseSkill == BotShouldUseSkill.NO), b => Assert.All(b.Weapon.CardsInRace, Assert.Null));

        // A tap sends a jump (CharacterInput's call; the Input stand-in has no touches), a second in the air a double jump.
        Frames(() => Local.Controller.isGrounded && !Local.IsDead, 5, "not on the ground");
        Local.Network.SendRPC_Jump();
        Assert.Equal(1, Local.Physics.JumpCount);
        Harness.Frames(10);
        Assert.False(Local.Controller.isGrounded);
        Local.Network.SendRPC_Jump();
        Assert.Equal(2, Local.Physics.JumpCount);

        // A weapon orb picked up goes to the weapon button, which throws it.
        var weaponButton = Find<UI_WeaponButton>();
        Frames(() => Local.Weapon.CurrentWeapon != string.Empty && !Local.IsLocked, 40, "no weapon picked up");
        string weapon = Local.Weapon.CurrentWeapon;
        weaponButton.GetButton("Button_Weapon").onClick.Invoke();
        Assert.Contains(weapon, weapons);
        Assert.Equal(string.Empty, Local.Weapon.CurrentWeapon);

        // Stars picked up fill the bar (the level drawn may hold fewer than a pet takes: the rest come as
        // the star-giving skill gives them) and bring the pet button, which mounts the pet.
        var petButton = Find<UI_PetButton>().GetButton("Button_Pet");
        Frames(() => Local.StarsCollected > 0, 60, "no star picked up");
        Local.AddStars(Local.StarsToSummon);
        Frames(() => petButton.interactable && !Local.IsLocked || Local.IsFinished, 60, "the race ended");
        Assert.True(petButton.interactable, "the star bar never filled: " + Local.StarsCollected + " stars");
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
        Assert.Equal((int)user.xp, (int)JsonNode.Parse(data)["xp"]);

        Home(results);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OfflinePracticeWhenTheConnectionIsLostRacesThreeBotsWithoutRewardOrServer()
    {
        var shop = OnShopAsReturningPlayer();
        int xp = User.Current.xp, points = User.Current.league_points, coins = Store.GetItemBalance("coins");
        Func<string> stored = () => { var u = game.Server.State.UserDocument(User.Current.id); return string.Join(",", new[] { "xp", "league_points", "level", "analytics" }.Select(k => u[k]?.ToJsonString())); };
        string before = stored();

        // The connection is lost: the race button falls back to offline practice, which tells so.
        Globals.IsOnline = false;
        shop.OnButton_Race();
        Assert.Equal(RaceType.OFFLINE_PRACTICE, NetworkManager.raceType);
        Assert.True(ConnectionIntegrity.RevertToOffline);
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null, 10, "no race");
        Assert.False(ConnectionIntegrity.RevertToOffline);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal(new[] { "DashBot1", "DashBot2", "DashBot3" }, RaceWorld.Players.Where(p => p.CharacterController().IsBot).Select(p => p.CharacterController().Username).OrderBy(n => n));

        // The finish timeout: a bot held back (paused) is brought to the finish line once the first
        // runner's time is up.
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

    [Fact]
    public void TheFirstRaceAfterHeroSelectIsTheLobbyTutorial()
    {
        // HeroSelect's Play leads a new player to the lobby; a player past it is one who has not raced yet.
        var heroSelect = View<HeroSelectView>();
        if (heroSelect != null && heroSelect.IsVisible)
        {
            Frames(() => { heroSelect.UpdateSelection(0); return heroSelect.GetButton("Button_Play").gameObject.activeSelf; }, 5, "no hero to pick");
            heroSelect.GetButton("Button_Play").onClick.Invoke();
        }
        else
        {
            LeaveAnyRace();
            ViewManager.HideAllModal();
            UserPolicy.HasPassedLobbyTutorial = false;
            User.Current.analytics.games_played = 0;
            ViewManager.TransitionTo("Lobby");
        }
        Store.Give("coins", 300);
        Frames(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null, 10, "no room");
        Assert.Equal(RaceType.SINGLE_USER, NetworkManager.raceType);
        Assert.Contains("1/1", PhotonNetwork.room.ToString());

        // The tutorial's dialogs, each read to its end: tapped on, or answered by buying a booster
        // pack and drawing a card when they ask for it.
        var steps = new[] { "tutorial_lobby_player_join", "tutorial_lobby_skills", "tutorial_lobby_buy_cards", "tutorial_lobby_tap_cards", "tutorial_lobby_ready_for_race" }
            .Select(key => L.T(key)).ToArray();
        Assert.DoesNotContain(steps, text => text.StartsWith("tutorial_"));
        var roll = View<LobbyView>().skillsRollPanel.GetComponent<UI_SkillRoll>();
        var shown = new List<string>();
        Paced(() =>
        {
            if (ViewManager.IsViewVisible("Race")) return true;
            var dialog = View<ActorDialogView>();
            string message = dialog != null && dialog.IsVisible ? dialog.GetLabel("Text_Message").text : null;
            if (!steps.Contains(message)) return false;
            if (shown.LastOrDefault() != message)
            {
                shown.Add(message);
                if (message == steps[2]) roll.GetButton("Button_BuyCards").onClick.Invoke();
                if (message == steps[3]) roll.GetComponentsInChildren<SmallCardView>()[0].button.onClick.Invoke();
            }
            else if (message != steps[2] && message != steps[3])
            {
                dialog.OnClickAnywhere();
                Harness.Frames(30);
            }
            return false;
        }, "the tutorial did not lead to the race");
        Assert.Equal(steps, shown);
        Assert.True(UserPolicy.HasPassedLobbyTutorial);
        Assert.Equal(3, RaceWorld.Players.Count(p => p.CharacterController().IsBot));
        Assert.NotNull(Local.Weapon.CardsInRace[0]);

        // The race runs; leaving it from its settings spends the card drawn and goes back to the Shop.
        var drawn = Local.Weapon.CardsInRace[0];
        int copies = UserCards.GetCount(drawn.CardID);
        Frames(() => Local.IsRaceRunning, 20, "the race did not start");
        View<RaceView>().GetButton("Button_Close").onClick.Invoke();
        BackOnShop();
        Assert.Equal(copies - 1, UserCards.GetCount(drawn.CardID));
        Assert.Empty(EngineLoop.Exceptions);
    }

    /// <summary>Two friends of the player online on their devices (the server stand-in), the second on another client version.</summary>
    SocialTests.Player[] TwoFriendsOnline() => new[] { VersionManager.GetLocalManifest().version, "0.9.0" }.Select(version =>
    {
        var friend = new SocialTests.Player(game.Server);
        friend.Call("PUT", "/user", new JsonObject { ["last_client_version"] = version });
        friend.BecomeFriendsOfTheGame();
        return friend;
    }).ToArray();

    /// <summary>The lobby's invite panel, and a friend's row in its list.</summary>
    static UI_InviteFriends InvitePanel => View<LobbyView>().GetComponentInChildren<UI_InviteFriends>(true);
    static FriendInviteTableViewItem Row(SocialTests.Player friend) =>
        InvitePanel.GetComponentsInChildren<FriendInviteTableViewItem>().SingleOrDefault(r => r.usernameText.text == friend.Name);

    [Fact]
    public void ALobbyLostMidTutorialLeavesNoTutorialDialogOverTheShop()
    {
        LeaveAnyRace();
        ViewManager.HideAllModal();
        UserPolicy.HasPassedLobbyTutorial = false;
        User.Current.analytics.games_played = 0;
        ViewManager.TransitionTo("Lobby");
        // The dialogs tapped on up to the skills step, whose dialog leads to the next step's once gone.
        Paced(() =>
        {
            var dialog = View<ActorDialogView>();
            if (dialog == null || !dialog.IsVisible) return false;
            if (dialog.GetLabel("Text_Message").text == L.T("tutorial_lobby_skills")) return true;
            dialog.OnClickAnywhere();
            Harness.Frames(30);
            return false;
        }, "no skills step");

        // The connection drops: the lobby tells so, and its OK goes back to the Shop.
        PhotonNetwork.Disconnect();
        Paced(() => GenericDialogView.IsOpen, "no notice of the lost connection");
        View<GenericDialogView>().GetButton("Button_Action").onClick.Invoke();
        BackOnShop();
        Harness.Until(() => false, 1);
        Assert.False(ViewManager.IsViewVisible("ActorDialog"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void FriendRaceInAPrivateRoomByPasswordEndsInARematch()
    {
        var friends = TwoFriendsOnline();
        var shop = OnShopAsReturningPlayer();
        shop.OnButton_FriendRace();
        Frames(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null, 10, "no room");
        string password = NetworkManager.FriendRacePassword;
        Assert.Equal(RaceType.FRIEND_RACE, NetworkManager.raceType);
        Assert.Contains("'" + password + "' hidden,open 1/4", PhotonNetwork.room.ToString());
        var lobby = View<LobbyView>();
        Assert.True(lobby.GetButton("Button_StartRace").gameObject.activeSelf);

        // The invite panel lists the friends online; one invited, its device's status poll brings the invite.
        Assert.True(InvitePanel.gameObject.activeInHierarchy);
        Paced(() => friends.All(f => Row(f) != null), "the friends are not listed");
        Assert.Equal(L.T("status_online"), Row(friends[0]).onlineStatus.text);
        Row(friends[0]).inviteButton.onClick.Invoke();
        Paced(() => !Row(friends[0]).inviteButton.interactable, "no invite sent");
        var invite = friends[0].Call("GET", "/status")["requests"].AsArray().Single();
        Assert.Equal(("gameinvite", User.Current.id, User.Current.username, password),
            ((string)invite["type"], (string)invite["userId"], (string)invite["username"], (string)invite["racePassword"]));

        // Leaving asks first; the same password leads back to a room of that name, as an invite's accept does.
        lobby.GetButton("Button_Close").onClick.Invoke();
        var dialog = View<GenericDialogView>();
        Assert.True(dialog.IsVisible);
        dialog.GetButton("Button_Action").onClick.Invoke();
        BackOnShop();
        Assert.Null(PhotonNetwork.room);
        ViewManager.TransitionTo("Lobby", password);
        Frames(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null, 10, "no room");
        Assert.Contains("'" + password + "' hidden", PhotonNetwork.room.ToString());

        // The host starts; the lobby's bots take the free places.
        Frames(() => lobby.GetButton("Button_StartRace").gameObject.activeSelf, 5, "no start button");
        lobby.GetButton("Button_StartRace").onClick.Invoke();
        var results = RaceToResults(new List<string>(), false);
        Assert.Equal(3, RaceWorld.Players.Count(p => p.CharacterController().IsBot));

        // Rematch: a new room whose password keeps the old one but for its end, the level's seed.
        string seed = RaceWorld.LevelSeed.ToString();
        Assert.Equal(L.T("button_rematch", "REMATCH"), results.GetLabel("Text_Race").text);
        results.GetButton("Button_Race").onClick.Invoke();
        Frames(() => PhotonNetwork.room != null && ViewManager.IsViewVisible("Lobby") && RaceWorld.LocalPlayer != null, 10, "no rematch room");
        Assert.Equal(password.Substring(0, password.Length - seed.Length) + seed, NetworkManager.FriendRacePassword);
        Assert.Contains("'" + NetworkManager.FriendRacePassword + "' hidden", PhotonNetwork.room.ToString());

        QuitTheFriendLobby();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AFriendRaceInviteNeedsTheSameClientVersionAndADeclineFreesTheFriend()
    {
        var friends = TwoFriendsOnline();
        OnShopAsReturningPlayer().OnButton_FriendRace();
        Paced(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null && friends.All(f => Row(f) != null), "the friends are not listed");

        // A friend on another client version: the incompatible-version notice, with both versions, and no invite goes out.
        Row(friends[1]).inviteButton.onClick.Invoke();
        var dialog = View<GenericDialogView>();
        Assert.True(dialog.IsVisible);
        Assert.Equal(string.Format(L.T("friend_incompatible_version", "You friend has a different client version ({0}) than yours ({1})"),
            "0.9.0", VersionManager.GetLocalManifest().version), dialog.GetLabel("Text_Message").text);
        dialog.GetButton("Button_Action").onClick.Invoke();
        Assert.Empty(friends[1].Call("GET", "/status")["requests"].AsArray());
        Assert.True(Row(friends[1]).inviteButton.interactable);

        // The invited friend declines: the next status poll frees its row before the invite's own 25 s are up.
        Row(friends[0]).inviteButton.onClick.Invoke();
        Paced(() => !Row(friends[0]).inviteButton.interactable, "no invite sent");
        float invited = Time.time;
        var invite = friends[0].Call("GET", "/status")["requests"].AsArray().Single();
        friends[0].Call("POST", "/gamedecline", new JsonObject { ["friendUserId"] = User.Current.id, ["racePassword"] = (string)invite["racePassword"] });
        UserRequests.PollForRequests();
        Paced(() => Row(friends[0]).inviteButton.interactable, "the decline did not reach the list");
        Assert.InRange(Time.time - invited, 0, 25);

        QuitTheFriendLobby();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LobbyChatGoesThroughTheRoomAndCountsWhatComesWhileClosed()
    {
        OnShopAsReturningPlayer().OnButton_FriendRace();
        var lobby = View<LobbyView>();
        var chat = lobby.GetComponentInChildren<UI_Chat>(true);
        var open = chat.GetButton("Button_OpenChat");
        Paced(() => PhotonNetwork.room != null && RaceWorld.LocalPlayer != null && open.gameObject.activeSelf, "no chat in the friend race's lobby");
        var heard = new List<string>();
        var observer = new Observer();
        observer.On<LobbyEvent>(LobbyEvent.ROOM_CHAT_MESSAGE, e => heard.Add(e.username + ": " + e.message));

        // Opened, a typed line ended as the keyboard ends it goes to the room (the LobbyChat RPC) and back into the chat.
        open.onClick.Invoke();
        Assert.True(chat.container.gameObject.activeSelf);
        chat.input.text = "Ready?";
        chat.input.onEndEdit.Invoke(chat.input.text);
        string me = User.Current.username;
        Assert.Equal(new[] { me + ": Ready?" }, heard);
        Assert.Equal("<b><color=#8A7326FF>" + me + "</color></b> Ready?", chat.chatField.text);
        Assert.Equal("", chat.input.text);
        // An empty line is not sent.
        chat.input.onEndEdit.Invoke("");
        Assert.Single(heard);

        // Closed, the chat counts what others say: the host starts, a runner joins and speaks.
        chat.GetButton("Button_CloseChat").onClick.Invoke();
        var unread = chat.GetLabel("Text_Unread");
        Assert.False(unread.transform.parent.gameObject.activeSelf);
        lobby.GetButton("Button_StartRace").onClick.Invoke();
        Paced(() => RaceWorld.Players.Count > 1, "nobody joined");
        var runner = RaceWorld.Players.Select(p => p.CharacterController()).First(c => c.IsBot);
        runner.Network.SendChatMessage("Good luck");
        Assert.True(unread.transform.parent.gameObject.activeSelf);
        Assert.Equal("1", unread.text);
        Assert.Equal(2, heard.Count);
        open.onClick.Invoke();
        Assert.False(unread.transform.parent.gameObject.activeSelf);
        Assert.EndsWith(runner.Username + "</color></b> Good luck", chat.chatField.text);
        observer.UnsubscribeAll();

        QuitTheFriendLobby();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AThrownWeaponKillsTheRunnerAheadWhoComesBack()
    {
        OnShopAsReturningPlayer().OnButton_OfflinePractice();
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null && Local.IsRaceRunning, 30, "the race did not start");
        Harness.Frames(30);

        // A bot throws a glaive at the bot running just ahead of it.
        var runners = RaceWorld.Players.Select(p => p.CharacterController()).OrderBy(c => c.transform.position.x).ToList();
        int i = Enumerable.Range(0, 3).First(k => runners[k].IsBot && runners[k + 1].IsBot);
        Character thrower = runners[i], target = runners[i + 1];
        var deaths = new List<string>();
        var observer = new Observer();
        observer.On<PlayerEvent>("PLAYER_DIED", e => { if (e.character == target) deaths.Add(e.DeathCause); });
        thrower.Weapon.UseWeaponOfType("skill_glaive");
        Frames(() => deaths.Count > 0, 3, "the glaive missed");
        Assert.Equal(new[] { SkillConstants.WEAPON_GLAIVE }, deaths);
        Assert.True(target.IsDead);
        Frames(() => !target.IsDead, 5, "the runner did not come back");
        Assert.False(thrower.IsDead);
        observer.UnsubscribeAll();

        View<RaceView>().GetButton("Button_Close").onClick.Invoke();
        BackOnShop();
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void EverySkillTheCardsDealIsCastByTheRunnerAndTheSpeedBoostAtTopSpeedShowsItsBanner()
    {
        OnShopAsReturningPlayer().OnButton_OfflinePractice();
        Frames(() => ViewManager.IsViewVisible("Race") && Local != null && Local.IsRaceRunning, 30, "the race did not start");
        Func<bool> free = () => !Local.IsLocked && !Local.IsDead && !SkillSystem.HasModifier(Local.gameObject, SkillConstants.MODIFIER_POISON_AURA)
            && !SkillSystem.HasModifier(Local.gameObject, SkillConstants.MODIFIER_GHOST) && !SkillSystem.HasModifier(Local.gameObject, SkillConstants.MODIFIER_FREEZE);

        // The speed boost (x1.5) cast by a runner whom it takes past the top speed, in a race after another.
        var banner = View<RaceView>().transform.Find("NotificationTopSpeed").gameObject;
        Frames(() => free() && Local.SpeedMultiplier == 1 && Local.Physics.Velocity.x * 1.5f >= Globals.GLOBAL_TOP_SPEED, 10, "never fast enough");
        Local.Weapon.UseWeaponOfType("skill_speed_boost");
        Assert.True(banner.activeSelf);
        Assert.Equal(L.T("notification_top_speed"), banner.GetComponent<TMPro.TextMeshProUGUI>().text);

        // Then every skill that a card deals, each once the runner is free to use it.
        var cast = new List<string>();
        var observer = new Observer();
        observer.On<SkillEvent>(SkillEvent.ON_LOCAL_PLAYER_USE_SKILL, e => cast.Add(e.skill));
        var skills = SkillCards.Cards.Select(c => c.SkillID).Distinct().ToList();
        foreach (var skill in skills)
        {
            Frames(free, 20, "the runner is never free for " + skill);
            Local.Weapon.UseWeaponOfType(skill);
            Harness.Frames(20);
        }
        observer.UnsubscribeAll();
        Assert.Equal(skills, cast);

        View<RaceView>().GetButton("Button_Close").onClick.Invoke();
        BackOnShop();
        Assert.Empty(EngineLoop.Exceptions);
    }

    // ---- the rules the race rests on ----

    [Fact]
    public void TheLevelJoinsTheThemesSegmentsUntilItsLengthBetweenStartAndEnd()
    {
        // A theme comes with the level its first segments need: Egypt at 3, Snow at 5.
        Assert.Equal(new[] { LevelTheme.JUNGLE }, LevelGenerator.GetSupportedThemes(1));
        Assert.Equal(new[] { LevelTheme.JUNGLE, LevelTheme.EGYPT }, LevelGenerator.GetSupportedThemes(3));
        Assert.Equal(3, LevelGenerator.GetSupportedThemes(5).Count);

        string Build(int seed)
        {
            LevelGenerator.GenerateLevel(seed, 5, Globals.LEVEL_LENGTH, LevelTheme.SNOW);
            var map = RaceWorld.RaceSegmentsMap;
            Assert.Equal("StartSegment", map.First().segmentName);
            Assert.Equal("EndSegment", map.Last().segmentName);
            for (int k = 1; k < map.Count; k++) Assert.Equal(map[k - 1].endX, map[k].startX, 3);
            var middle = map.Skip(1).Take(map.Count - 2).ToList();
            Assert.All(middle, m => Assert.StartsWith("Snow_", m.segmentName));
            float length = middle.Sum(m => m.endX - m.startX);
            Assert.True(length > Globals.LEVEL_LENGTH && length - (middle.Last().endX - middle.Last().startX) <= Globals.LEVEL_LENGTH);
            string names = string.Join(",", map.Select(m => m.segmentName));
            LevelGenerator.DestroyCurrentLevel();
            return names;
        }
        Assert.Equal(Build(7), Build(7));
    }

    [Fact]
    public void RunnersAreRankedByHowFarTheyRan()
    {
        var saved = RaceWorld.Players.ToList();
        var runners = new[] { 10f, 30f, 30f, 20f }.Select((x, k) =>
        {
            var view = new GameObject("runner" + k).AddComponent<PhotonView>();
            view.viewID = 900 + k;
            view.transform.position = new Vector3(x, 0, 0);
            return view;
        }).ToList();
        try
        {
            RaceWorld.Players.Clear();
            RaceWorld.Players.AddRange(runners);
            // Standing during the race: ties share the better place.
            Assert.Equal(new[] { 4, 1, 1, 3 }, runners.Select(RaceWorld.GetCurrentRaceStanding));

            // Places given at the finish timeout: a tie is broken, each runner gets its own.
            var race = Resources.Load<GameObject>("Prefabs/Views/Race").GetComponent<RaceView>();
            var xs = runners.Select(r => r.transform.position).ToList();
            var places = Enumerable.Range(0, 4).Select(k => race.ResolveFinalPositionFromX(ref xs, k)).ToList();
            Assert.Equal(3, places[0]);
            Assert.Equal(2, places[3]);
            Assert.Equal(new[] { 0, 1 }, new[] { places[1], places[2] }.OrderBy(p => p));
        }
        finally
        {
            RaceWorld.Players.Clear();
            RaceWorld.Players.AddRange(saved);
            foreach (var r in runners) Object.Destroy(r.gameObject);
        }
    }
}
