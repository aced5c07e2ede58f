/*
 * Checks the rules behind the boot, the home screens and the race: user policy, the version check,
 * Lua definitions, camera triggers, bot behaviour and grounding. Each test saves the global state
 * it changes (the current user, PlayerPrefs keys, RestAPI settings, Photon offline mode) and
 * restores it in a finally block, so later tests start from the same state. Block and
 * BuildCharacter put together colliders and racers as scene objects. Harness.Frames, Seconds and
 * Until advance the engine loop, and results that arrive asynchronously are awaited with Until.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DashLegends;
using EltaDex.Misc;
using EltaDex.Utils;
using MoonSharp.Interpreter;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The rules the added classes carry that the boot, the home screens and the race rest on.</summary>
public class RulesTests
{
    // ---- UserPolicy ----

    [Fact]
    public void FirstTimeAndLeaguesFollowTheRacesPlayed()
    {
        // User.Current is a shared global, so the test swaps in a fresh user and puts the saved
        // one back even when an assertion fails.
        User saved = User.Current;
        try
        {
            User.Current = new User();
            // A new user starts with no games played.
            Assert.True(UserPolicy.IsFirstTimeUser());     // LobbyView: a single-player first race
            Assert.False(UserPolicy.HasUnlockedLeagues());

            // At one race short of the threshold, the user is no longer first-time but leagues
            // stay locked. Reaching the threshold exactly unlocks them.
            User.Current.analytics.games_played = Globals.RACES_TO_UNLOCK_LEAGUES - 1;
            Assert.False(UserPolicy.IsFirstTimeUser());
            Assert.False(UserPolicy.HasUnlockedLeagues()); // HomeView and ShopView keep leagues locked

            User.Current.analytics.games_played = Globals.RACES_TO_UNLOCK_LEAGUES;
            Assert.True(UserPolicy.HasUnlockedLeagues());

            // A league reached in a race (GameBalance emits it) is kept for the screen that shows it.
            UserPolicy.Init();
            // UserPolicy.Init runs before the emit, and the assertions then read the static flags
            // the event left behind.
            UserEvent.Emit(UserEvent.ON_NEW_LEAGUE);
            Assert.True(UserPolicy.HasReachedNewLeague);
            Assert.False(UserPolicy.HasLeveledUp);
        }
        finally
        {
            // Both flags are static, so they are cleared here (a chained assignment sets both to
            // false) before the next test reads them.
            UserPolicy.HasReachedNewLeague = UserPolicy.HasLeveledUp = false;
            User.Current = saved;
        }
    }

    [Fact]
    public void RateUsComesAfterEnoughRacesUpToItsLimitOrWhenForcedAndNeverOnceRated()
    {
        User saved = User.Current;
        // The show counter and the literal "rateus_rated" key are the two prefs this test touches.
        var keys = new[] { UserPolicy.RATEUS_SHOW_COUNT_KEY, "rateus_rated" };
        // A nullable int tells a missing key from a stored value, so the finally block can either
        // restore the value or delete the key.
        var before = keys.ToDictionary(k => k, k => PlayerPrefs.HasKey(k) ? (int?)PlayerPrefs.GetInt(k) : null);
        try
        {
            // Deleting the keys ensures no earlier showing or rating carries over.
            foreach (var k in keys) PlayerPrefs.DeleteKey(k);
            User.Current = new User();
            User.Current.analytics.games_played = Globals.RATEUS_AT_RACE_NUM - 1;
            Assert.False(UserPolicy.ShouldShowRateUs());

            UserPolicy.ForceRateUs();                      // a won race that brought a new league
            Assert.True(UserPolicy.ShouldShowRateUs());
            // A force allows exactly one showing, and the second query already returns false.
            Assert.False(UserPolicy.ShouldShowRateUs());   // once per force

            User.Current.analytics.games_played = Globals.RATEUS_AT_RACE_NUM;
            Assert.True(UserPolicy.ShouldShowRateUs());
            // Once the stored show count reaches the maximum, ShouldShowRateUs returns false even
            // with enough races played.
            PlayerPrefs.SetInt(UserPolicy.RATEUS_SHOW_COUNT_KEY, Globals.RATEUS_MAX_POPUPS); // RatePopupView counts each showing
            Assert.False(UserPolicy.ShouldShowRateUs());

            // With the counter cleared, only the rated flag is left to block the popup.
            PlayerPrefs.DeleteKey(UserPolicy.RATEUS_SHOW_COUNT_KEY);
            UserPolicy.SetRated();
            Assert.False(UserPolicy.ShouldShowRateUs());
        }
        finally
        {
            foreach (var k in keys)
                if (before[k].HasValue) PlayerPrefs.SetInt(k, before[k].Value); else PlayerPrefs.DeleteKey(k);
            User.Current = saved;
        }
    }

    // ---- VersionManager ----

    [Fact]
    public void TheVersionCheckLetsLoginGoOnForTheSameVersionAndOffersANewerOne()
    {
        // These RestAPI statics are redirected to the stub server and restored in the finally
        // block.
        var savedUrls = RestAPI.PRODUCTION_URLS;
        string savedUrl = RestAPI.URL;
        DEPLOYMENT_TYPE savedDeployment = RestAPI.Deployment;
        PlatformManifest local = VersionManager.GetLocalManifest();
        // The stub server starts out reporting the local manifest's own version.
        var server = GameServerStub.GameServer.Start(0, clientVersion: local.version);
        try
        {
            RestAPI.PRODUCTION_URLS = new List<string> { server.Url };
            // Re-initialising for PRODUCTION picks up the URL list that now holds only the stub.
            RestAPI.Init(DEPLOYMENT_TYPE.PRODUCTION);

            PlatformManifest remote = null;
            VersionManager.IsNewVersionAvailable(m => remote = m);
            // The manifest arrives through the callback, so Until polls the engine loop until it
            // is set.
            Assert.True(Harness.Until(() => remote != null));
            // PlatformManifest overloads ==, != and >, so these lines compare versions rather than
            // references.
            Assert.True(remote == VersionManager.GetLocalManifest()); // GameBoot goes on to Account.Init

            // Raising the major version makes the remote version greater whatever the minor and
            // patch parts are. For example, local 1.4.2 gives "2.0.0".
            string newer = (local.major + 1) + ".0.0";
            server.State.ClientVersion = newer;
            remote = null;
            VersionManager.IsNewVersionAvailable(m => remote = m);
            Assert.True(Harness.Until(() => remote != null));
            Assert.True(remote != VersionManager.GetLocalManifest()); // GameBoot offers the update
            Assert.True(remote > VersionManager.GetLocalManifest());
            Assert.Equal(newer, remote.version);

            // No server: the error reaches the caller (GameBoot's no-internet dialog), no manifest.
            server.Stop();
            remote = null;
            ErrorCode? error = null;
            // With the server stopped, the error callback is the only one that fires, so remote
            // stays null.
            VersionManager.IsNewVersionAvailable(m => remote = m, e => error = e);
            Assert.True(Harness.Until(() => error != null));
            Assert.Null(remote);
        }
        finally
        {
            // Stop is repeated here so the server also stops when an assertion fails before the
            // first Stop.
            server.Stop();
            RestAPI.PRODUCTION_URLS = savedUrls;
            RestAPI.URL = savedUrl;
            RestAPI.Deployment = savedDeployment;
        }
    }

    // ---- LuaMap ----

    [Fact]
    public void LuaDefinitionsCompileIntoTheSharedScriptAndReadBack()
    {
        var defined = new List<string>();
        LuaMap.Init();
        LuaMap.Register("RulesTestDefinition", new Action<DynValue>(d => defined.Add(d.Table.Get("id").String + "@" + d.Table.Get("questEvent").String)));
        LuaMap.RegisterStaticMembers(typeof(DailyQuestEvent));
        // The second Init must keep the function and statics registered before it. Otherwise the
        // Compile below cannot resolve them.
        LuaMap.Init(); // another system's Init keeps what the first registered

        // The source sets a global and calls the registered function with a table.
        // DAILY_QUEST_KILLS resolves because the static members of DailyQuestEvent were
        // registered.
        LuaMap.Compile("RULES_TEST_VERSION = 12\nRulesTestDefinition{ id = 'rules_test', questEvent = DAILY_QUEST_KILLS }");

        Assert.Equal(new[] { "rules_test@" + DailyQuestEvent.DAILY_QUEST_KILLS }, defined);
        Assert.Equal("12", LuaMap.GetAsText("RULES_TEST_VERSION"));   // as SkillSystem's tag parser reads it
        // A global that was never set reads back as an empty string, not null.
        Assert.Equal(string.Empty, LuaMap.GetAsText("RULES_TEST_UNSET"));
        // A broken source throws, so the systems that store a source after compiling never store it.
        Assert.ThrowsAny<InterpreterException>(() => LuaMap.Compile("RulesTestDefinition{ id = "));
    }

    // ---- CameraTrigger ----

    [Fact]
    public void CameraOptionsFollowTheTriggerPointsAsTheRacerRunsRight()
    {
        var go = new GameObject("RulesTest CameraTrigger");
        try
        {
            // The trigger sits at (100, 5). The point positions are offsets from it, so they
            // become (110, 8) and (120, 3) in world space.
            go.transform.position = new Vector3(100f, 5f, 0f);
            var trigger = go.AddComponent<CameraTrigger>();
            trigger.points.Add(new CameraTriggerPoint { position = new Vector3(10f, 3f, 0f), zoomMult = 1.5f });
            trigger.points.Add(new CameraTriggerPoint { position = new Vector3(20f, -2f, 0f), zoomMult = 2f });
            // The 4 passed here is the Y the camera has before the first point, with zoom 1.
            trigger.UpdatePointsToWorldPositions(4f); // LevelCamera.Trigger passes the camera's y

            var options = new CameraOptions();
            // Before the trigger's x, the options keep the starting values: Y 4 and zoom 1.
            trigger.GetCameraOptionsFromX(ref options, 95f);  // entering, left of the trigger's x
            Assert.Equal(4f, options.Y, 3);
            Assert.Equal(1f, options.zoom, 3);

            // x 105 is halfway from (100, Y 4, zoom 1) to (110, Y 8, zoom 1.5), so Y is 6 and zoom
            // is 1.25.
            trigger.GetCameraOptionsFromX(ref options, 105f); // halfway to the first point (110, 8)
            Assert.Equal(6f, options.Y, 3);
            Assert.Equal(1.25f, options.zoom, 3);

            // x 115 is halfway from (110, 8, 1.5) to (120, 3, 2), which gives Y 5.5 and zoom 1.75.
            trigger.GetCameraOptionsFromX(ref options, 115f); // halfway between the points
            Assert.Equal(5.5f, options.Y, 3);
            Assert.Equal(1.75f, options.zoom, 3);

            trigger.GetCameraOptionsFromX(ref options, 140f); // past the last point its values hold
            Assert.Equal(3f, options.Y, 3);
            Assert.Equal(2f, options.zoom, 3);
        }
        finally
        {
            Object.Destroy(go);
            Harness.Frames(1);
        }
    }

    // ---- CharacterBot ----

    [Fact]
    public void ARaceBotsGetDistinctNames()
    {
        // NetworkManager names each bot it adds to a room; a race has three.
        var names = new[] { CharacterBot.GetRandomName(), CharacterBot.GetRandomName(), CharacterBot.GetRandomName() };
        Assert.All(names, n => Assert.False(string.IsNullOrEmpty(n)));
        // Three distinct strings show that no two bots in a race share a name.
        Assert.Equal(3, names.Distinct().Count());
    }

    [Fact]
    public void OnlyABotStartsActingWhenTheRaceStarts()
    {
        bool wasOffline = PhotonNetwork.offlineMode;
        GameObject localPlayer = Character.LocalPlayer;
        // In offline mode this client owns both racers, so the bot logic runs locally.
        PhotonNetwork.offlineMode = true; // a single-player race: this client owns every racer
        GameBalance.Init(Resources.Load<GameBalanceData>("Data/GameBalanceData")); // as the boot hands it over
        var scene = new List<GameObject>();
        var jumps = new List<Character>();
        // The observer object only keys the subscription, so UnsubscribeAll can remove it in the
        // finally block.
        var observer = new object();
        try
        {
            // Each racer runs into a wall of its own lane.
            scene.Add(Block("RulesTest BotGround", new Vector3(4000f, -1f, 0f), new Vector3(40f, 2f, 20f), Globals.LAYER_NAME_GROUND, Globals.TAG_GROUND));
            // The wall stands 4 units ahead of both racers. The ground is 20 deep in z, so it
            // carries both lanes (z -5 and z 5).
            scene.Add(Block("RulesTest BotWall", new Vector3(4004f, 10f, 0f), new Vector3(1f, 20f, 20f), Globals.LAYER_NAME_GROUND, Globals.TAG_GROUND));
            Character bot = BuildCharacter("RulesTest Bot", true, new Vector3(4000f, 0f, -5f), scene);
            Character player = BuildCharacter("RulesTest Player", false, new Vector3(4000f, 0f, 5f), scene);
            GameEvent.On<PlayerEvent>(observer, "ON_JUMP", e => jumps.Add(e.character));

            // For 1.5 seconds before RACE_STARTED, neither racer may jump.
            Harness.Seconds(1.5f);
            Assert.Empty(jumps); // before the start nobody acts

            RaceEvent.Emit(RaceEvent.RACE_STARTED);
            // The bot is given up to 10 seconds to reach the wall and jump.
            Assert.True(Harness.Until(() => jumps.Contains(bot), 10f)); // stuck at the wall, the bot jumps
            Assert.True(bot.transform.position.x > 4000.5f);             // it ran there first
            Assert.DoesNotContain(player, jumps);                         // the player's character waits for a tap
        }
        finally
        {
            GameEvent.UnsubscribeAll(observer);
            foreach (var go in scene) Object.Destroy(go);
            Harness.Frames(1);
            PhotonNetwork.offlineMode = wasOffline;
            Character.LocalPlayer = localPlayer;
        }
    }

    // ---- CharacterCollision ----

    [Fact]
    public void ACharacterIsPutOnTheGroundBelowAndStaysGroundedRunningOnIt()
    {
        RaceWorld.Init(); // the race's ground and obstacle layers
        var scene = new List<GameObject>();
        try
        {
            scene.Add(Block("RulesTest Ground", new Vector3(5000f, -1f, 0f), new Vector3(60f, 2f, 4f), Globals.LAYER_NAME_GROUND, Globals.TAG_GROUND));
            Character character = BuildCharacter("RulesTest Grounded", true, new Vector3(4975f, 10f, 0f), scene);
            // One frame lets the new character's components start before it is positioned.
            Harness.Frames(1);

            // The ground block is 2 high and centred at y -1, so its top is at y 0, which is where
            // the character lands and its respawn point is set.
            character.Collision.SetPositionToGround(new Vector3(4975f, 10f, 0f)); // as at RACE_ARRANGE
            Assert.Equal(new Vector3(4975f, 0f, 0f), character.transform.position);
            Assert.Equal(new Vector3(4975f, 0f, 0f), character.LastGoodRespawnPosition);

            Assert.False(character.Collision.HasMovingPlatformAbove());
            // This block spans y 2.4 to 2.8, directly above the character.
            var block = Block("RulesTest Overhead", new Vector3(4975f, 2.6f, 0f), new Vector3(3f, 0.4f, 4f), Globals.LAYER_NAME_GROUND, Globals.TAG_GROUND);
            scene.Add(block);
            Assert.False(character.Collision.HasMovingPlatformAbove()); // solid level overhead
            block.AddComponent<SpriteRenderer>();
            block.AddComponent<MovingPlatform>();
            // Only once a MovingPlatform component is on the block does the check report true.
            Assert.True(character.Collision.HasMovingPlatformAbove());  // CharacterPhysics boosts off it
            Object.Destroy(block);
            // Destroy takes effect at the end of the frame, so one frame passes before the race
            // run starts.
            Harness.Frames(1);

            character.IsRaceRunning = true;
            Harness.Seconds(1f);
            // More than 10 units covered in one second, still at ground height, grounded and with
            // no jump counted.
            Assert.True(character.transform.position.x > 4985f);
            Assert.Equal(0f, character.transform.position.y, 2);
            Assert.True(character.Controller.isGrounded);
            Assert.Equal(0, character.Physics.JumpCount);
            character.IsRaceRunning = false;

            // No ground under the spot: the spot itself is kept.
            character.Collision.SetPositionToGround(new Vector3(5200f, 10f, 0f));
            Assert.Equal(new Vector3(5200f, 10f, 0f), character.transform.position);
        }
        finally
        {
            foreach (var go in scene) Object.Destroy(go);
            Harness.Frames(1);
        }
    }

    // ---- scene objects as the level's and the characters' prefabs carry them ----

    static GameObject Block(string name, Vector3 position, Vector3 size, string layer, string tag)
    {
        var go = new GameObject(name) { layer = LayerMask.NameToLayer(layer), tag = tag };
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>
    /// Each built character takes the next id from this counter, so no two PhotonViews in a run
    /// share an id.
    /// </summary>
    static int s_viewId = 970000;

    /// <summary>A racer as the Player prefab carries it, with what its network data sets (bot flag, analytics).</summary>
    static Character BuildCharacter(string name, bool bot, Vector3 position, List<GameObject> scene)
    {
        var go = new GameObject(name);
        // The object stays inactive while its components are added, so their Awake runs only once
        // all of them are present, at the SetActive(true) below.
        go.SetActive(false);
        scene.Add(go);
        go.tag = Globals.TAG_PLAYERS;
        go.transform.position = position;
        go.AddComponent<PhotonView>().viewID = ++s_viewId;
        go.AddComponent<CharacterController>().center = new Vector3(0f, 1f, 0f);
        var character = go.AddComponent<Character>();
        go.AddComponent<CharacterNetwork>();
        go.AddComponent<CharacterPhysics>().Prefs = ScriptableObject.CreateInstance<CharacterPrefs>();
        go.AddComponent<CharacterCollision>();
        go.AddComponent<CharacterWeapon>();
        go.AddComponent<CharacterRaceEvents>();
        go.AddComponent<CharacterBot>();
        new GameObject("CharacterView").transform.SetParent(go.transform, false);
        var nameTag = new GameObject("NameTag");
        nameTag.transform.SetParent(go.transform, false);
        character.NameTag = nameTag.AddComponent<TextMeshPro>();
        var animator = new GameObject(name + " Animator");
        animator.AddComponent<Animator>();
        scene.Add(animator);
        // The animator prefab field is private, so it is set by reflection before the character is
        // activated.
        typeof(Character).GetField("m_characterAnimatorPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(character, animator);
        character.IsBot = bot;
        character.GameAnalytics = new UserGameEventAnalytics();
        go.SetActive(true);
        return character;
    }
}
