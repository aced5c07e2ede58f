/*
 * The lobby screen for a networked race: it starts a connection through NetworkManager when shown,
 * seats each arriving player's PhotonView in the first free slot, and on the master client moves
 * the room from waiting, through closing and filling empty slots with bots, to a countdown that
 * broadcasts the StartRace RPC. Control passes by events: PHOTON_ROOM_JOINED adds the local player
 * and emits LOCAL_PLAYER_JOINED_ROOM, which leads to LOBBY_READY_FOR_OTHER_PLAYERS, then
 * LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT, then LOBBY_CLOSED_FROM_MASTERCLIENT. The flags reset in
 * OnShow keep each stage from running twice, and OnHide stops every timer the view owns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DashLegends;
using EltaDex;
using EltaDex.Pool;
using EltaDex.Statistics;
using EltaDex.Utils;

public class LobbyView : BaseView, IGameEvent
{
    /// <summary>
    /// Hidden in OnShow and shown once the local player has joined a room, unless the lobby is in
    /// tutorial mode.
    /// </summary>
    public RectTransform skillsRollPanel;


    /// <summary>
    /// Timer tags: tagLobbyTimer is stopped when this client becomes master, and tagRollTimer is
    /// stopped when the start is sent; the rest only label timers that OnHide cancels through
    /// ownership.
    /// </summary>
    const string tagLobbyTimer          = "LobbyTimer";
    const string tagLobbyCloseTimer     = "LobbyCloseTimer";
    const string tagAfterBotsFallback   = "tagAfterBotsFallback";
    const string addBotsTimer           = "addBotsTimer";
    const string tagBotSkillRollTimer   = "BotSkillRollTimer";
    const string tagRollTimer           = "tagRollTimer";
    const string tagTransitionToRace    = "tagTransitionToRace";


    /// <summary>
    /// Four pooled slot widgets, created once in OnViewInit; a widget's list index is its slot
    /// number and matches its viewIndex.
    /// </summary>
    List <LobbyPlayerView> m_playerViews = new List<LobbyPlayerView>();
    /// <summary>
    /// Maps slot index to the PhotonView seated there, with null for a free slot. Loops over slots
    /// index m_playerViews up to Globals.MAX_PLAYERS, so that constant must not exceed the four
    /// views created in OnViewInit.
    /// </summary>
    Dictionary<int, PhotonView> m_arrangedPlayers = new Dictionary<int, PhotonView>();

	public Image m_fadePanel;
    public GameObject userPanel;

	/// <summary>
	/// Set in SendStartRace on the master; once true, the expiry, close and start-button handlers
	/// do nothing.
	/// </summary>
	bool m_raceStartedByMaster   = false;
    bool m_lobbyCountdownStarted = false;
    /// <summary>
    /// Becomes true when the lobby stops waiting for friends; UpdateStartButton hides the host's
    /// start button from then on.
    /// </summary>
    bool m_friendMatchingEnded   = false;
    /// <summary>
    /// botIdx is shared by all delayed bot-add callbacks and is incremented by each, so every bot
    /// gets its own index.
    /// </summary>
    int  botIdx     = 0;
    int  numBots    = 0;

    /// <summary>
    /// -1 in the league and level fields means no human players were counted; these values are
    /// passed to every AddBotToRoom call.
    /// </summary>
    int averageLeague = -1;
    int averageLevel = -1;
    float averageKillDeathRatio = 1.0f;

    int maxLeague = -1;

    /// <summary>
    /// Guards GotStartRace so the loading screen and race transition are set up only once per
    /// showing.
    /// </summary>
    bool gotStartRace = false;

    /// <summary>
    /// Kept in a field so the countdown's OnStep callback can read its own Repeat and RunCount.
    /// </summary>
    EltaDex.Utils.TimerTask rollTimer;
	
	public override void InitGUI()
	{
        this.GetButton("Button_Close").gameObject.SetActive(true);
        this.GetButton("Button_StartRace").gameObject.SetActive(false);
        
        this.GetLabel("Text_LobbyStatus").gameObject.SetActive(true);
        this.SetLabel("Text_LobbyStatus", string.Empty);
        this.SetLabel("Text_Start", L.T("button_start"));

        // The fade panel covers the lobby until a room is joined, where it is switched off.
        m_fadePanel.gameObject.SetActive(true);

        OverrideOnBackButton = true;
	}

    /// <summary>
    /// Builds the four slot widgets from the asset pool, parents each under userPanel without
    /// keeping world position, and records its slot index.
    /// </summary>
    public override void OnViewInit()
    {
        for(int i = 0; i < 4; i++)
        {
            var go = AssetPool.Get("PlayerLobbyView");
            go.gameObject.SetActive(true);
            go.GetComponent<RectTransform>().SetParent(userPanel.GetComponent<RectTransform>(), false);
            var view = go.GetComponent<LobbyPlayerView>();
            view.viewIndex = i;
            m_playerViews.Add(view);
        }
    }
    
    /// <summary>
    /// data is the friend-race password: a string selects FRIEND_RACE, anything else selects
    /// SINGLE_USER for first-time users or RACE otherwise. Until the lobby tutorial has been
    /// passed, non-friend races are forced to SINGLE_USER in tutorial mode.
    /// </summary>
    public override void OnShow(object data)
    {
        Audio.ResetListener();
        // Suppresses the disconnect dialog while the connection is reset; it is turned back on
        // only inside the delayed connect below.
        shouldSkipDisconnectMessage = true;
        m_raceStartedByMaster   = false;
        m_lobbyCountdownStarted = false;
        m_friendMatchingEnded   = false;
        gotStartRace            = false;
        averageLevel        = -1;
        averageLeague       = -1;
        averageKillDeathRatio = 1.0f;

        skillsRollPanel.gameObject.SetActive(false);

        for(int i = 0; i < 4; i++)
        {
            ClearPlayerViewData(i);
        }

        // Every slot key is rewritten to null, so the dictionary always holds all MAX_PLAYERS keys
        // that later loops index.
        for (int i = 0; i < Globals.MAX_PLAYERS; i++)
        {
            m_arrangedPlayers[i] = null;
        }

        RaceType raceType = RaceType.RACE;
        string racePassword = data as string;

        if (racePassword == null)
        {
            raceType = UserPolicy.IsFirstTimeUser() ? RaceType.SINGLE_USER : RaceType.RACE;
        }
        else
        {
            raceType = RaceType.FRIEND_RACE;
        }

        if (!UserPolicy.HasPassedLobbyTutorial || Developer.AlwaysShowLobbyTutorial())
        {
            if (raceType != RaceType.FRIEND_RACE)
            {
                TutorialMode = true;
                raceType = RaceType.SINGLE_USER;
            }
        }

        this.SetLabel("Text_LobbyStatus", L.T("lobby_connecting", "CONNECTING..."));

        this.GetLabel("Text_Server").gameObject.SetActive(false);
        this.GetLabel("Text_Host").gameObject.SetActive(false);


        LoadingScreen.Hide();
        NetworkManager.SetRaceOptions(raceType, racePassword);
        
        // Connection starts after one second; the timer is owned by the view, so hiding the lobby
        // first cancels the connect.
        Timer.Wait(1f, () =>
        {
            shouldSkipDisconnectMessage = false;
            NetworkManager.Get().Connect();    
        }).Owner(this).Start();
    }

    /// <summary>
    /// Suppresses the disconnect dialog, closes dialogs, stops owned timers (pending bots,
    /// countdown, race transition), hides every race player object and clears the slot widgets.
    /// </summary>
    public override void OnHide()
    {
        shouldSkipDisconnectMessage = true;
        ViewManager.Hide("GenericDialog");

        // CardInfo is closed here only when the Shop is not visible.
        if (!ViewManager.IsViewVisible("Shop"))
        {
            if (ViewManager.IsViewVisible("CardInfo"))
            {
                ViewManager.Hide("CardInfo");
            }
        }

        Timer.StopOwnedBy(this);


        foreach (var p in RaceWorld.Players)
        {
            p.gameObject.SetActive(false);
        }

        for (int i = 0; i < m_playerViews.Count; i++)
        {
            ClearPlayerViewData(i);
        }

        GC.Collect();
	}

    public override void OnViewDestroy()
    {
        for (int i = 0; i < m_playerViews.Count; i++)
        {
            m_playerViews[i].Destroy();
        }
        m_playerViews.Clear();
    }

    /// <summary>
    /// Averages league, level and kill/death ratio over human players only, while maxLeague covers
    /// bots too. Example: humans at leagues 3 and 4 with levels 5 and 0 give league 7/2 = 3 by
    /// integer division and level max(1, 5/2) = 2. With no humans the defaults -1, -1 and 1.0 are
    /// restored.
    /// </summary>
    public void UpdateAverageLeagueAndLevel()
    {
        int num = 0;
        int avgLeague = 0;
        int avgLevels = 0;

        float killDeathRatio = 0.0f;

        maxLeague = -1;

        for (int i = 0; i < RaceWorld.NumPlayers; i++)
        {
            var c = RaceWorld.Players[i].CharacterController();
            if (c.league > maxLeague)
            {
                maxLeague = c.league;
            }

            if (!c.IsBot)
            {
                num++;
                avgLeague += c.league;
                avgLevels += c.level;
                killDeathRatio += c.GameAnalytics.KillDeathRatio();
            }
        }

        if (num > 0)
        {
            averageKillDeathRatio   = killDeathRatio / num;
            averageLeague           = avgLeague / num;
            averageLevel            = Mathf.Max(1, avgLevels / num);
        }
        else
        {
            averageKillDeathRatio   = 1.0f;
            averageLeague           = -1;
            averageLevel            = -1;
        }
    }


    /// <summary>
    /// This will emit 'LOBBY_CLOSED_FROM_MASTERCLIENT', immediately in offline
    /// mode, otherwise after the room has been closed
    /// </summary>
    public void CloseLobby()
    {
        Debug.Log("Closing Lobby");
        if (PhotonNetwork.offlineMode)
        {
            Debug.Log("Lobby has been closed by me (MasterClient)");
            LobbyEvent.Emit("LOBBY_CLOSED_FROM_MASTERCLIENT");
            return;
        }
        
        // Hiding and closing the room keeps new players from finding or entering it.
        if (PhotonNetwork.room != null)
        {
            PhotonNetwork.room.visible = false;
            PhotonNetwork.room.open = false;
        }

        // Online, the closed event follows a one-shot 3-second timer owned by the view, so hiding
        // the lobby before it fires cancels it.
        Timer.Create(3.0f, 1).Tag(tagLobbyCloseTimer).Owner(this).OnComplete(() =>
        {
            Debug.Log("Lobby has been closed by me (MasterClient)");
            LobbyEvent.Emit("LOBBY_CLOSED_FROM_MASTERCLIENT");
        }).Start();
    }


    /// <summary>
    /// Called when either the StartRaceButton is clicked
    /// or when the lobby countdown has reached zero.
    ///
    /// This function sends the 'StartRace' command to all
    /// the players in the lobby ( NetworkManager.Get().PhotonView is used )
    /// Master Client will send the theme, so that every client creates the
    /// same level.
    /// </summary>
    void SendStartRace()
    {
        // The countdown timer is stopped before the master check, so clients that are not master
        // also stop it.
        Timer.Stop(tagRollTimer);

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        Debug.Log("Sending StartRace, raceStarted(" + m_raceStartedByMaster + ")");
        // A second call, for example from the countdown completing after a manual start, sends
        // nothing.
        if (m_raceStartedByMaster)
        {
            return;
        }
        m_raceStartedByMaster = true;

        this.SetLabel("Text_LobbyStatus", L.T("lobby_status_starting", "Starting Race.."));
        
        // The theme is chosen with the lowest player level in the room.
        int minLevel = RaceWorld.MinPlayerLevel();
        var theme = LevelGenerator.GetRandomSupportedTheme(minLevel);
        
        // Single-player training replaces the random theme with RaceWorld.overwriteTheme and
        // clears the flag, so the override applies to one race only.
        if (RaceWorld.ForceSinglePlayer && NetworkManager.raceType != RaceType.FRIEND_RACE)
        {
            //Single Player trainning
            theme = RaceWorld.overwriteTheme;
            RaceWorld.ForceSinglePlayer = false;
        }

        // Players are sorted before the RPC, and the RPC carries the theme as an int so every
        // client builds the same level.
        NetworkManager.SortPlayersInLobby();
        NetworkManager.Get().photonView.RPC("StartRace", PhotonTargets.All, (int) theme);
    }
    

    /// <summary>
    /// This command is sent from Master Client to all
    /// players in the lobby
    /// </summary>
    public void GotStartRace(RaceEvent e)
    {
        // The theme is stored before the duplicate check, so a repeated RPC still overwrites
        // RaceWorld.Theme.
        RaceWorld.Theme = e.theme;
        
        if (gotStartRace)
        {
            Debug.Log("Got StartRace second time..");
            return;
        }
        LoadingScreen.Show(true, true);
        gotStartRace = true;

        Debug.Log("Starting Race (RPC) " + RaceWorld.Theme);
        // Raises the master-client timeout to 10 seconds for the race that follows.
        Globals.NETWORK_MASTER_CLIENT_TIMEOUT = 10.0f;

        // Moves to the Race view after 2 seconds while the loading screen shows; if the connection
        // dropped meanwhile, nothing happens.
        Timer.Wait(2.0f, () =>
        {
            if (!PhotonNetwork.connected)
            {
                return;
            }
            Debug.Log("Transition to Race");
            ViewManager.TransitionTo("Race");
        }).Owner(this).Tag(tagTransitionToRace).Start();
    }

    /// <summary>
    /// Indices past the slot widgets fall back to the origin; GetSpotScale falls back to unit
    /// scale.
    /// </summary>
    Vector3 GetSpotPosition(int index) 
    {
        if (index < m_playerViews.Count)
        {
            return m_playerViews[index].playerPosition.position;
        }
        return Vector3.zero;
    }
    Vector3 GetSpotScale(int index) 
    {
        if (index < m_playerViews.Count)
        {
            return m_playerViews[index].playerPosition.localScale;
        }
        return Vector3.one;
    }

    /// <summary>
    /// Fills slot i from the player's instantiation data. The card string comes from the room
    /// property "&lt;viewID&gt;_cards" and is empty when that key is missing, so a room must be
    /// joined.
    /// </summary>
    void SetPlayerViewData(PhotonView photonView, int i, string username, int level, string pet, int league)
    {
        if (m_playerViews[i] == null)
        {
            return;
        }

        string cards = string.Empty;
        if (PhotonNetwork.room.customProperties.ContainsKey(photonView.viewID + "_cards"))
        {
            cards = (string)PhotonNetwork.room.customProperties[photonView.viewID + "_cards"];
        }

        m_playerViews[i].SetCards(cards);
        m_playerViews[i].SetData(photonView, username, level, pet, league);
    }

    void ClearPlayerViewData(int i)
    {
        if (m_playerViews[i] == null)
        {
            return;
        }
        m_playerViews[i].ClearData();
    }

    /// <summary>
    /// Runs on PLAYER_INITIALIZED for each player object, our own included.
    /// </summary>
    public void NetworkEvent_PlayerAdded(NetworkEvent e)
    {
        var photonView = (PhotonView)e.sender;
        if (photonView == null)
        {
            return;
        }
        UpdateHostText();

        //If the room has more than 4 players, close the connection
        //immediately
        int numberOfPlayers = RaceWorld.Players.Count;
        // The count already includes the newcomer, so with MAX_PLAYERS of 4 the fifth player is
        // disconnected by the master. The master never disconnects its own player.
        if (numberOfPlayers > Globals.MAX_PLAYERS && PhotonNetwork.isMasterClient && photonView.owner != PhotonNetwork.player)
        {
            Debug.Log("Room already has 4 players inside, disconnecting player..");
            PhotonNetwork.CloseConnection(photonView.owner);
            return;
        }

        Debug.Log("New player joined. Current Players in room: " + RaceWorld.Players.Count);

        if (photonView.owner != null)
        {
            NetworkManager.UpdateClientActivityToCurrentTime(photonView.owner);
        }

        var playerData = new NetworkPlayerData().Deserialize(photonView.instantiationData);
        
        // Seats the player in the first free slot, moves its object to that slot's spot and keeps
        // it inactive for 0.1 seconds, skipping re-activation if it is destroyed meanwhile. With
        // no free slot, the player is not seated.
        for (int i = 0; i < Globals.MAX_PLAYERS; i++)
        {
            if (m_arrangedPlayers[i] != null)
            {
                continue;
            }
            m_arrangedPlayers[i] = photonView;

            photonView.gameObject.transform.position    = GetSpotPosition(i);
            photonView.gameObject.transform.localScale  = GetSpotScale(i);
            photonView.gameObject.SetActive(false);

            SetPlayerViewData(photonView, i, playerData.username, playerData.level, playerData.pet_id, playerData.league_id);
            
            LobbyEvent.Emit("PLAYER_ARRANGED", photonView.gameObject);

            Timer.Wait(0.1f, () => 
            {
                if (photonView == null || photonView.gameObject == null)
                {
                    return;
                }
                photonView.gameObject.SetActive(true);
            }).Owner(this).Start();
            break;
        }

        // Every slot still empty after seating shows its loading state.
        for (int i = 0; i < Globals.MAX_PLAYERS; i++)
        {
            if (m_arrangedPlayers[i] == null)
            {
                m_playerViews[i].SetLoadingState(true);
            }
        }

        UpdateAverageLeagueAndLevel();

        LobbyEvent.Emit("LOBBY_NEW_PLAYER");
    }

    /// <summary>
    /// Frees the slot holding the destroyed player's view and recomputes the averages used for
    /// bots.
    /// </summary>
    public void NetworkEvent_PlayerRemoved(NetworkEvent e)
    {
        var photonView = (PhotonView)e.sender;
        for (int i = 0; i < Globals.MAX_PLAYERS; i++)
        {
            if (m_arrangedPlayers[i] != photonView)
            {
                continue;
            }
            ClearPlayerViewData(i);
            m_arrangedPlayers[i] = null;
            break;
        }

        UpdateAverageLeagueAndLevel();
    }

    /// <summary>
    /// This event is called when we have joined to a Photon Room.
    /// Our own player is added to the room at the end of this event.
    /// </summary>
    public void NetworkEvent_PhotonRoomJoined(NetworkEvent e)
    {
        // A missing room or property table is turned into PHOTON_ROOM_CREATE_ERROR, which leads to
        // the error dialog in NetworkEvent_PhotonError.
        if (PhotonNetwork.room == null || PhotonNetwork.room.customProperties == null)
        {
            NetworkEvent.Emit("PHOTON_ROOM_CREATE_ERROR");
            return;
        }

        RaceWorld.Reset();

        this.GetButton("Button_Close").gameObject.SetActive(true);

        var roomOptions = PhotonNetwork.room.customProperties;
        // The room must carry an int "seed" property; every client takes the level seed from it.
        int roomLevelSeed = (int)roomOptions["seed"];
        
        Debug.Log("Race options: " + roomLevelSeed + " / " + RaceWorld.MinPlayerLevel());

        RaceWorld.LevelSeed = roomLevelSeed;

        NetworkManager.CheckForSlowPing();

        m_fadePanel.gameObject.SetActive(false);

        if(NetworkManager.raceType == RaceType.FRIEND_RACE && !PhotonNetwork.isMasterClient)
        {
            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_waiting_host", "WAITING FOR THE HOST TO START THE GAME..."));
        }
        else if(NetworkManager.raceType == RaceType.FRIEND_RACE && PhotonNetwork.isMasterClient)
        {
            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_waiting_friends", "WAITING FOR YOUR FRIENDS TO JOIN IN.."));
        }
        else
        {
            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_waiting_players", "WAITING FOR OTHER PLAYERS..."));
        }

        this.GetLabel("Text_Server").gameObject.SetActive(true);


        var region = PhotonNetwork.networkingPeer.CloudRegion;
        
        this.SetLabel("Text_Server", "Server:" + region.ToString() + " / " + PhotonNetwork.GetPing() + "ms");

        // The local player is added only after the seed, labels and ping check are in place.
        NetworkManager.AddLocalPlayerToRoom();


        LobbyEvent.Emit("LOCAL_PLAYER_JOINED_ROOM");
    }

    /// <summary>
    /// When the local player has joined the room, we are either
    /// waiting for others to join (friend race) or starting the
    /// timer (in quick matching).
    /// </summary>
    public void LobbyEvent_LocalPlayerJoined(LobbyEvent e)
    {
        if (TutorialMode)
        {
            return;
        }

        skillsRollPanel.gameObject.SetActive(true);
        
        UpdateStartButton();

        if (NetworkManager.raceType != RaceType.FRIEND_RACE)
        {
            LobbyEvent.Emit("LOBBY_READY_FOR_OTHER_PLAYERS");
        }
    }

    /// <summary>
    /// Ends friend matching, so the start button is hidden once UpdateStartButton next runs.
    /// </summary>
    public void LobbyEvent_LobbyReadyForOtherPlayers(LobbyEvent e)
    {
        m_friendMatchingEnded = true;

        if (RaceWorld.NumPlayers != Globals.MAX_PLAYERS)
        {
            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_waiting_players", "WAITING FOR OTHER PLAYERS.."));
        }

        // A friend-race host expires the lobby immediately without a timer.
        if (PhotonNetwork.isMasterClient && NetworkManager.raceType == RaceType.FRIEND_RACE)
        {
            Debug.Log("Lobby time expired (I am the masterclient)");
            LobbyEvent.Emit("LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT");
            return;
        }

        // First-time users wait 2 seconds. The master waits a random time between the lobby
        // minimum and maximum, others wait the maximum, so the master's timer normally fires
        // first. A non-master's timer only acts if that client has become master by then.
        var waitTimeInLobby = UserPolicy.IsFirstTimeUser() ? 2.0f : (PhotonNetwork.isMasterClient ?
            UnityEngine.Random.Range(Globals.TIME_TO_WAIT_IN_LOBBY_MIN, Globals.TIME_TO_WAIT_IN_LOBBY_MAX) :
            Globals.TIME_TO_WAIT_IN_LOBBY_MAX);

        
        Timer.Create(waitTimeInLobby, 1).Owner(this).Tag(tagLobbyTimer).Unique().OnComplete(() =>
        {
            if (!PhotonNetwork.isMasterClient)
            {
                return;
            }
            Debug.Log("Lobby time expired (I am the masterclient)");
            LobbyEvent.Emit("LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT");

        }).Start();
    }

    /// <summary>
    /// Hides the start button and closes the room unless the race has already been started.
    /// </summary>
    public void LobbyEvent_TimeExpiredFromMaster(LobbyEvent e)
    {
        if (m_raceStartedByMaster)
        {
            return;
        }

        this.GetButton("Button_StartRace").gameObject.SetActive(false);
        this.CloseLobby();
    }
    
    /// <summary>
    /// A full room goes straight to the countdown. Otherwise bots fill the missing slots: with
    /// MAX_PLAYERS 4 and one player, 3 bots are scheduled, or none when Globals.BOTS_USE is off.
    /// </summary>
    public void LobbyEvent_LobbyClosedFromMaster(LobbyEvent e)
    {
        if (m_raceStartedByMaster)
        {
            return;
        }

        int numHumanPlayers = RaceWorld.NumPlayers;

        if (numHumanPlayers == Globals.MAX_PLAYERS)
        {
            StartRaceCountdown();
            return;
        }
        // Fill in the Player Slots with Bots
        numBots = Globals.BOTS_USE ? (Globals.MAX_PLAYERS - numHumanPlayers) : 0;
        Debug.Log("Adding " + numBots + " number of Bots!");
        Analytics.SendStats("Bots", numBots);

        // Repeats every second with no end until the view's timers are stopped, so bots keep
        // rolling skills throughout the lobby.
        Timer.Create(1.0f, -1).Tag(tagBotSkillRollTimer).Unique().Owner(this).OnStep(() =>
        {
            Bots_RandomSkillRoll();

        }).Start();

        botIdx = 0;

        for (int i = 0; i < numBots; i++)
        {
            float time = 0.0f;
            // Developer builds spread join times by the bot's loop index; other builds pick each
            // time between the bot join minimum and maximum.
            if (Globals.ISDEVELOPER)
            {
                time = UnityEngine.Random.Range(Globals.BOTS_JOIN_MINTIME, Globals.BOTS_JOIN_MINTIME * i);
            }
            else
            {
                time = UnityEngine.Random.Range(Globals.BOTS_JOIN_MINTIME, Globals.BOTS_JOIN_MAXTIME);
            }

            Timer.Wait(time, () =>
            {
                // A bot is skipped if the room filled up before its timer fired.
                if (RaceWorld.Players.Count == Globals.MAX_PLAYERS)
                {
                    return;
                }

                NetworkManager.AddBotToRoom(botIdx++, averageLevel, averageLeague, averageKillDeathRatio, true);
            })
            .Owner(this)
            .Tag(addBotsTimer)
            .Start();
        }
        // The tutorial returns before the fallback, so no countdown is started from here.
        if (TutorialMode)
        {
            return;
        }

        // Fallback after the latest bot join time plus 3 seconds: fill any still-empty slots and
        // start the countdown, which runs only once because of m_lobbyCountdownStarted.
        EltaDex.Utils.Timer.Wait(Globals.BOTS_JOIN_MAXTIME + 3.0f, () =>
        {
            FillFreeBotSlots();
            StartRaceCountdown();
        }).Owner(this).Tag(tagAfterBotsFallback).Start();
    }
    
    /// <summary>
    /// Adds bots up to a fixed four players, each with bot index 0. Example: two players present
    /// gives two more bots.
    /// </summary>
    void FillFreeBotSlots()
    {
        if (RaceWorld.Players.Count == 4)
        {
            return;
        }
        int numBotsNeeded = 4 - RaceWorld.Players.Count;
        for (int i = 0; i < numBotsNeeded; i++)
        {
            NetworkManager.AddBotToRoom(0, averageLevel, averageLeague, averageKillDeathRatio, true);
        }
    }

    /// <summary>
    /// Clients that are not master only show the label; only the master runs the countdown, and
    /// only once per showing.
    /// </summary>
    public void StartRaceCountdown()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_race_starting_in", "RACE STARTING IN.. "));
            return;
        }

        if (m_lobbyCountdownStarted)
        {
            Debug.Log("Race countdown has already been started");
            return;
        }

        Debug.Log("Starting Race Countdown");
        m_lobbyCountdownStarted = true;

        // One-second steps repeated LOBBY_ROLL_TIME times. The label shows Repeat - RunCount - 1,
        // clamped at 0; for example Repeat 5 and RunCount 2 show 2. On completion SendStartRace
        // broadcasts the start.
        rollTimer = Timer.Create(1, (int)Globals.LOBBY_ROLL_TIME).Tag(tagRollTimer).Unique().OnStep(() =>
        {
            int rc = rollTimer.Repeat - rollTimer.RunCount - 1;
            if (rc < 0) rc = 0;

            this.SetLabel("Text_LobbyStatus", L.T("lobby_status_race_starting_in", "RACE STARTING IN..") + " " + rc);
        }).Owner(this).OnComplete(SendStartRace).Start();
    }

    public void NetworkEvent_MasterClientChanged(NetworkEvent e)
    {
        this.UpdateHostText();
        this.UpdateStartButton();
    }

    /// <summary>
    /// A client that takes over as master outside friend races skips any remaining wait: its lobby
    /// timer is stopped and expiry is emitted at once.
    /// </summary>
    public void NetworkEvent_MasterClientRole(NetworkEvent e)
    {
        if (m_raceStartedByMaster || NetworkManager.raceType == RaceType.FRIEND_RACE)
        {
            return;
        }
        Timer.Stop(tagLobbyTimer);
        Debug.Log("I became the master client, lobby time has expired!");
        LobbyEvent.Emit("LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT");
    }

    /// <summary>
    /// Errors other than a room disconnect with a message get a generic dialog. For room
    /// disconnects the message is matched by substring, and "Game closed" is checked last, so it
    /// wins when both match.
    /// </summary>
    public void NetworkEvent_PhotonError(NetworkEvent e)
    {
        Debug.Log("Lobby::PhotonError");
        if (e.errorMessage == null || e.type != "PHOTON_ROOM_DISCONNECTED")
        {
           ViewManager.ShowErrorDialog(L.T("lobby_photon_error"), L.T("button_ok"), Quit);
           return;
        }

        var errorMessage = "Could not Join game";

        if (e.errorMessage.Contains("does not exist"))
        {
            errorMessage = L.T("lobby_game_not_exists");
        }

        if (e.errorMessage.Contains("Game closed"))
        {
            errorMessage = L.T("lobby_game_started");
        }

        ViewManager.ShowErrorDialog(errorMessage, L.T("button_ok"), Quit);
    }

    /// <summary>
    /// Reconnects with the race type and password carried by the event.
    /// </summary>
    public void NetworkEvent_OnSilentReconnect(NetworkEvent e)
    {
        NetworkManager.Get().Disconnect();
        NetworkManager.SetRaceOptions(e.raceType, e.racePassword);
        NetworkManager.Get().Connect();
    }

    /// <summary>
    /// While true, Photon disconnects show no dialog; it is set when showing, hiding or quitting
    /// and cleared just before connecting.
    /// </summary>
    bool shouldSkipDisconnectMessage;
    public void NetworkEvent_OnPhotonDisconnected(NetworkEvent e)
    {
        if (shouldSkipDisconnectMessage)
        {
            return;
        }
        ViewManager.ShowErrorDialog(L.T("lobby_photon_disconnect"), L.T("button_ok"), Quit);
    }

    /// <summary>
    /// Acts only on bots this client owns. Each bot decides once whether it uses skills, YES when a
    /// random value exceeds 0.6, so about 40% do. A deciding bot then rolls on a tick only when a
    /// second random value is at least BOTS_ROLL_CHANCE, picking a card index from 0 up to
    /// MAX_RACE_CARDS - 1.
    /// </summary>
    public void Bots_RandomSkillRoll()
    {
        for (int i = 0; i < RaceWorld.Players.Count; i++)
        {
            if (RaceWorld.Players[i] == null)
            {
                continue;
            }
            if (!RaceWorld.Players[i].isMine)
            {
                continue;
            }
            
            var cc = RaceWorld.Players[i].CharacterController();
            if (cc == null || !cc.IsBot || cc.Bot == null)
            {
                continue;
            }

            if (cc.Bot.ShouldUseSkill == BotShouldUseSkill.NOTSET)
            {
                var prob = UnityEngine.Random.value;
                cc.Bot.ShouldUseSkill = prob > 0.6f ? BotShouldUseSkill.YES : BotShouldUseSkill.NO;
            }

            if (cc.Bot.ShouldUseSkill == BotShouldUseSkill.NO)
            {
                continue;
            }

            float chance = UnityEngine.Random.value;
            if (chance < Globals.BOTS_ROLL_CHANCE)
            {
                continue;
            }

            var index = UnityEngine.Random.Range(0, Globals.MAX_RACE_CARDS);
            cc.Weapon.RollSkill(index);

        }
    }

    public override void SubscribeEvents()
    {
        // The back button does nothing while Photon is still connecting.
        this.On<UIEvent>("BACK_BUTTON", (e) =>
        {
            if (PhotonNetwork.connecting)
            {
                return;
            }
            this.OnButton_Close();
        });

        this.On<RaceEvent>("GOT_START_RACE_RPC", GotStartRace);

        this.On<NetworkEvent>("PHOTON_ROOM_JOINED",         NetworkEvent_PhotonRoomJoined);

        this.On<NetworkEvent>("PHOTON_ON_CONNECT_ERROR",    NetworkEvent_PhotonError);
        this.On<NetworkEvent>("PHOTON_ROOM_CREATE_ERROR",   NetworkEvent_PhotonError);
        this.On<NetworkEvent>("PHOTON_ROOM_DISCONNECTED",   NetworkEvent_PhotonError);
        this.On<NetworkEvent>("PLAYER_INITIALIZED",         NetworkEvent_PlayerAdded);
        this.On<NetworkEvent>("PLAYER_GO_DESTROYED",        NetworkEvent_PlayerRemoved);

        this.On<NetworkEvent>("PHOTON_MASTERCLIENT_ROLE",     NetworkEvent_MasterClientRole);
        this.On<NetworkEvent>("PHOTON_MASTERCLIENT_CHANGED",     NetworkEvent_MasterClientChanged);
        this.On<NetworkEvent>("PHOTON_ON_SILENT_RECONNECT",  NetworkEvent_OnSilentReconnect);

        this.On<LobbyEvent>("LOCAL_PLAYER_JOINED_ROOM",          LobbyEvent_LocalPlayerJoined);
        
        this.On<LobbyEvent>("LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT", LobbyEvent_TimeExpiredFromMaster);
        
        this.On<LobbyEvent>("LOBBY_CLOSED_FROM_MASTERCLIENT",       LobbyEvent_LobbyClosedFromMaster);
        this.On<LobbyEvent>("LOBBY_READY_FOR_OTHER_PLAYERS",        LobbyEvent_LobbyReadyForOtherPlayers);

        // The disconnect handler is registered 0.12 seconds later on a timer the view does not
        // own, so OnHide does not cancel it.
        Timer.Wait(0.12f).OnComplete(()=>
        {
            this.On<NetworkEvent>("PHOTON_ON_DISCONNECT",       NetworkEvent_OnPhotonDisconnected);
        }).Start();
    }


    public override void OnButton_Close()
    {
        // Friend races ask for confirmation before quitting; other races quit at once.
        if (NetworkManager.raceType == RaceType.FRIEND_RACE)
        {
            ViewManager.ShowTwoButtonDialog(L.T("lobby_quit"), L.T("button_quit"), Quit, L.T("button_cancel"), null, false, true);
        }
        else
        {
            Quit();
        }
    }

    /// <summary>
    /// The dialog flag is set before disconnecting, so this deliberate disconnect shows no error.
    /// </summary>
    void Quit()
    {
        shouldSkipDisconnectMessage = true;
        NetworkManager.Get().Disconnect();
        ViewManager.TransitionTo("Shop");
    }

    /// <summary>
    /// For the friend-race host this emits LOBBY_READY_FOR_OTHER_PLAYERS, which expires the lobby
    /// immediately and closes the room.
    /// </summary>
    public void OnButton_StartRace()
    {
        if (m_raceStartedByMaster)
        {
            return;
        }

        Analytics.SendActionEvent("FriendStartRace");
        Analytics.SendStats("FriendsInRace", RaceWorld.NumPlayers);

        this.GetButton("Button_StartRace").gameObject.SetActive(false);
        LobbyEvent.Emit("LOBBY_READY_FOR_OTHER_PLAYERS");
    }

    /// <summary>
    /// Visible only to the friend-race master before matching has ended; rerun when the master
    /// changes.
    /// </summary>
    public void UpdateStartButton()
    {
        bool show = NetworkManager.raceType == RaceType.FRIEND_RACE && !m_friendMatchingEnded && PhotonNetwork.isMasterClient;
        this.GetButton("Button_StartRace").gameObject.SetActive(show);
    }

    /// <summary>
    /// Shown in friend races or developer builds. The host is the player whose owner equals the
    /// master client; if none matches, the label keeps its previous text.
    /// </summary>
    public void UpdateHostText()
    {
        this.GetLabel("Text_Host").gameObject.SetActive(NetworkManager.raceType == RaceType.FRIEND_RACE || Globals.ISDEVELOPER);
        string hostName = string.Empty;
        for (int i = 0; i < RaceWorld.Players.Count; i++)
        {
            if (RaceWorld.Players[i].owner == null)
            {
                continue;
            }

            if (PhotonNetwork.masterClient == RaceWorld.Players[i].owner)
            {
                hostName = RaceWorld.Players[i].CharacterController().Username;
                break;
            }
        }
        if (string.IsNullOrEmpty(hostName))
        {
            return;
        }
        this.SetLabel("Text_Host", L.T("lobby_game_host", "Game Host:") + " " + hostName);
    }

    /// <summary>
    /// On resume only, disconnects if GameBoot reports a network timeout; the disconnect dialog
    /// then appears unless it is being suppressed.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            return;
        }
        if (GameBoot.IsNetworkTimedout())
        {
            PhotonNetwork.Disconnect();
        }
    }
}
