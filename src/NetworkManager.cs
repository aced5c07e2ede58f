/*
 * Runs the race networking on top of Photon. The static raceType and FriendRacePassword are set
 * with SetRaceOptions before Connect; Connect then either builds an offline practice room directly
 * or connects to Photon. Photon callbacks drive the rest: OnConnectedToMaster creates or joins a
 * room, OnJoinedRoom seeds the activity table, and failures are reported through NetworkEvent.
 * Three repeating timers started in Awake read the same activity table: one sends heartbeat RPCs,
 * one lets the master client drop silent peers, and one lets other clients elect a new master.
 * Race start RPCs are forwarded as RaceEvents, and the bot and local player spawn helpers send
 * serialized player data as instantiation data.
 */
using DashLegends;
using UnityEngine;
using System.Collections.Generic;
using EltaDex;
using EltaDex.Utils;
using ExitGames.Client.Photon;

public class NetworkManager : Photon.MonoBehaviour  
{
	/// <summary>
	/// Singleton, set by the first Awake; the static helpers read it, and some return early while
	/// it is null.
	/// </summary>
	static public NetworkManager s_instance = null;
    public const string tagRestoreOnlineConnection = "tagRestoreOnlineConnection";

    /// <summary>
    /// Read by Connect and by the Photon callbacks. Disconnect resets it to NONE, so SetRaceOptions
    /// must be called again before the next Connect.
    /// </summary>
    static public RaceType raceType = RaceType.RACE;
    static public string FriendRacePassword = string.Empty;

    /// <summary>
    /// While set, OnDisconnectedFromPhoton emits a silent-reconnect event instead of a plain
    /// disconnect event; Connect clears it.
    /// </summary>
    static public bool SILENT_RECONNECT = false;
	
	public PhotonLogLevel m_logLevel;
	private bool joinedRoom;
	private bool m_gotStartCountdown = false;
	private bool m_connectedToMaster = false;
	private bool m_gotStartTimeout = false;
	/// <summary>
	/// Maps player ID to the PhotonNetwork.time of that player's last heartbeat. Missing entries
	/// and zero values never count as timed out.
	/// </summary>
	private Dictionary<int, double> m_playerLastActivity = new Dictionary<int, double>();
	/// <summary>
	/// Time of the last master election; -1 after joining a room. Elections are throttled against
	/// it to one per 10 seconds.
	/// </summary>
	private double m_lastTimeWeTriedToEllect = -1;
	/// <summary>
	/// Set by Disconnect so that a late OnConnectedToMaster does nothing.
	/// </summary>
	public bool CancelConnect = false;
	
	void Awake()
	{
		// A second instance destroys only this component and starts no timers.
		if (s_instance != null)
		{
			Destroy(this);
			return;
		}
		// Heartbeat sender, client timeout check and master timeout check. Each callback returns
		// early while not connected or not in a room.
		Timer.Create(Globals.NETWORK_HEARTBEAT_TIME, -1).Tag("ReportClientActivity").OnStep(ReportClientActivity).Start();
		Timer.Create(Globals.NETWORK_CLIENT_TIMEOUT, -1).OnStep(CheckForClientActivity).Start();
		
		Timer.Create(Globals.NETWORK_MASTER_CLIENT_TIMEOUT, -1).Tag("CheckForMasterClient").OnStep(CheckForMasterClientActivity).Start();
		
		s_instance = this;
	}
	
	static public NetworkManager Get()
	{
		return s_instance;
	}

	//only if u want to store some values in this manager for someone to read when he gets NetworkEvent
	//as race type and password in Race screen 
	static public void SetRaceOptions(RaceType type, string password = "")
	{
		raceType = type;
		FriendRacePassword = password;
	}
	
	public void Connect()
	{
	    SILENT_RECONNECT = false;

        // NONE is the value Disconnect leaves behind, so Connect refuses to run until options are
        // set again.
        if (raceType == RaceType.NONE)
        {
            Debug.LogError("Race options has not been set! Use SetRaceOptions()");
            return;
        }

		// Clears the duplicate-RPC guards left over from a previous race.
		CancelConnect = false;
		m_gotStartCountdown = false;
		m_gotStartTimeout = false;
		
        Debug.Log("Race password: " + FriendRacePassword);
		Debug.Log("Race Type: " + raceType);
		// A race type not listed in this switch does nothing.
		switch (raceType)
		{
			case RaceType.OFFLINE_PRACTICE:
			{
				ConnectOffline();
				break;
			}
			case RaceType.RACE:
            case RaceType.FRIEND_RACE:
            case RaceType.SINGLE_USER:
			{
				RefreshCloudServer();
				
				ConnectOnline();
				break;
			}
		}
	}
	
	static public void RefreshCloudServer()
	{
		// Counts online connects in PlayerPrefs. A stored 11 triggers a refresh and writes back 1,
		// so the best region is forgotten on every 11th connect.
		int num = PlayerPrefs.GetInt("Photon_Races", 0);
		
		if (num > 10)
		{
			Debug.Log("Refreshing Cloud Server");
			PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
			num = 0;
		}
		
		PlayerPrefs.SetInt("Photon_Races", ++num);
	}
	
	void ConnectOnline(CloudRegionCode region = CloudRegionCode.none)
	{
		PhotonNetwork.offlineMode = false;
		                
		// These settings are reapplied on every online connect, before the offline short-circuit
		// below.
		PhotonNetwork.BackgroundTimeout = 0;
		PhotonNetwork.UseRpcMonoBehaviourCache = true;
		PhotonNetwork.autoCleanUpPlayerObjects = true;
		
		PhotonNetwork.sendRateOnSerialize = 10; // 10 Hz
		PhotonNetwork.sendRate = 12; // 12 Hz
		
		if (User.Current != null)
			PhotonNetwork.playerName = User.Current.username;
		
		PhotonNetwork.autoJoinLobby = false;

		PhotonNetwork.logLevel = m_logLevel;
		PhotonNetwork.CrcCheckEnabled = true;

		// Offline mode ends the connect here; OnConnectedToMaster handles this flag by creating a
		// single-user room.
		if (Globals.PHOTON_ALWAYS_OFFLINE)
		{
			PhotonNetwork.offlineMode = true;
			return;
		}

		// Photon only matches clients that connect with the same version string, so the "d" suffix
		// keeps dev builds in separate rooms.
		string version = VersionManager.GetLocalManifest().version + (Developer.IsDevPhoton() ? "d" : string.Empty);
		CloudRegionCode targetRegion = CloudRegionCode.none;

		// Friend room names made by GenerateRoomName start with a region code, so friends join the
		// same region. For example, "eu=<guid>" targets CloudRegionCode.eu; an unparsable prefix
		// falls back to ConnectUsingSettings.
		if (!string.IsNullOrEmpty(FriendRacePassword))
		{
			targetRegion = GetRegionFromRoomName(FriendRacePassword);
		}
		
		if (targetRegion == CloudRegionCode.none)
		{
			PhotonNetwork.ConnectUsingSettings(version);
		}
		else
		{
			PhotonNetwork.ConnectToRegion(targetRegion, version);
		}
	}

	void ConnectOffline()
	{
		PhotonNetwork.autoJoinLobby = false;
		PhotonNetwork.autoCleanUpPlayerObjects = true;
		PhotonNetwork.UseRpcMonoBehaviourCache = true;

		PhotonNetwork.offlineMode = true;

		// The room takes one player, but bots are added below as well.
		CreateRoom(true);

		AddLocalPlayerToRoom();
		// Fills every remaining slot with bots named DashBot1, DashBot2 and so on, because
		// randomName is false. Their stats are based on the local user.
		for (int i = 0; i < Globals.MAX_PLAYERS - 1; i++)
		{
            AddBotToRoom(i, User.Current.level, User.Current.league_id, User.Current.analytics.KillDeathRatio(), false);
		}
		
		// Integer Random.Range excludes the maximum, so the seed is 0 to 999.
		RaceWorld.LevelSeed = Random.Range(0, 1000);

		LevelTheme theme = Developer.TestSegment ? Developer.TestTheme : LevelGenerator.GetRandomSupportedTheme(User.Current.level);
		// A forced single-player theme overrides the random one and is used only once, because the
		// flag is cleared here.
		if (RaceWorld.ForceSinglePlayer)
		{
			theme = RaceWorld.overwriteTheme;
			RaceWorld.ForceSinglePlayer = false;
		}
		
		RaceWorld.Theme = theme;

        LoadingScreen.Show(true, true);

		// Waits 3 seconds behind the loading screen before sorting players and switching to the
		// Race view.
		Timer.Wait(3.0f)
			 .Tag("OfflineRace")
			 .Owner("NetworkManager")
			 .OnComplete( () =>
			{
                // raceType is read when the timer completes, so sorting is skipped if it changed
                // during the wait.
                if (raceType == RaceType.OFFLINE_PRACTICE)
				    NetworkManager.SortPlayersInLobby();

				ViewManager.TransitionTo("Race");
			})
			.Start();
	}

	static public string GenerateRoomName()
	{
		string guid = System.Guid.NewGuid().ToString();
		string regionString = PhotonHandler.BestRegionCodeInPreferences.ToString();
		
		//prefix room name with the best region (useful when really low ping is forced on a client)
		string roomName = regionString + "=" + guid;
		return roomName;
	}
	
	static public CloudRegionCode GetRegionFromRoomName(string roomName)
	{
		// A name without '=' is parsed whole. A parse failure is swallowed and returns none.
		string[] arr = roomName.Split('=');
		string regionString = arr[0];
		CloudRegionCode regionCode = CloudRegionCode.none;
		try
		{
			regionCode = (CloudRegionCode)System.Enum.Parse(typeof(CloudRegionCode), regionString);
		}
		catch
		{
			
		}
		
		return regionCode;
	}

	static public void ReloadApp()
	{
		// Clears the forced-offline flag; a disconnect is issued only while connected.
		Globals.PHOTON_ALWAYS_OFFLINE = false;
		
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
		}
	}

	public void Disconnect()
	{
		Debug.Log("NetworkManager::Disconnect");
		
		CancelConnect = true;
		
		// The password is cleared, so a later CreateRoom makes a server-named room unless options
		// are set again.
		FriendRacePassword = string.Empty;
        m_playerLastActivity.Clear();
		joinedRoom = false;

        // Offline practice always disconnects. Online, Disconnect is called only when the peer is
        // not already disconnected.
        if (raceType == RaceType.OFFLINE_PRACTICE || PhotonNetwork.networkingPeer.PeerState != PeerStateValue.Disconnected)
        {
            PhotonNetwork.Disconnect();
        }

        // Removes locally instantiated network objects, including the offline player and bots.
        PhotonNetwork.networkingPeer.LocalCleanupAnythingInstantiated(true);
		m_connectedToMaster = false;

        raceType = RaceType.NONE;
	}
	
	void OnConnectedToMaster()
	{
		// Acts only on the first callback per connection; Disconnect resets the guard.
		if (m_connectedToMaster)
		{
			return;
		}
		
		if (CancelConnect)
		{
			return;
		}
		m_connectedToMaster = true;

		if (PhotonNetwork.offlineMode)
		{
			// In offline mode the local player is given ID 1.
			PhotonNetwork.networkingPeer.ChangeLocalID(1);
		}

		if (raceType == RaceType.OFFLINE_PRACTICE)
		{
			//offline we dont need to do anything, because all is set in the ConnectOffline()
			return;
		}

		Debug.Log("Connected to cloud...");

        // The switch to SINGLE_USER is stored in raceType, so it stays in effect until the options
        // are set again.
        if (RaceWorld.ForceSinglePlayer && raceType == RaceType.RACE)
        {
            raceType = RaceType.SINGLE_USER;
        }

        //force offline create room
        if (Globals.PHOTON_ALWAYS_OFFLINE)
        {
            CreateRoom(true);
            return;
        }

		// SINGLE_USER gets a private one-player room. FRIEND_RACE creates or joins the password
		// room. RACE tries a random room with MAX_PLAYERS as a filter, and on failure
		// OnPhotonRandomJoinFailed creates a room.
		switch (raceType)
		{
			case RaceType.SINGLE_USER:
            {
                CreateRoom(true);
				break;
            }
            case RaceType.FRIEND_RACE:
            {
                CreateRoom(false);
                break;
            }
			case RaceType.RACE:
			{
				Debug.Log("Joining a Random Room!");
                PhotonNetwork.JoinRandomRoom(null, (byte)Globals.MAX_PLAYERS);
                break;
			}
		}
	}
	
	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
	}

	void OnConnectedToPhoton()
	{
	}
	
	void OnConnectionFail(DisconnectCause cause)
	{
	}
	
	void OnPhotonMaxCccuReached()
	{
		Debug.Log("Max CCU Reached! Going offline..");

        // Forces offline play and marks the coming disconnect as silent. The tagged timer clears
        // the flag after 30 * 60 = 1800 seconds.
        Globals.PHOTON_ALWAYS_OFFLINE = true;
        SILENT_RECONNECT = true;

        Timer.Wait(30f * 60f).Tag(tagRestoreOnlineConnection).Unique().OnComplete(() =>
        {
            Globals.PHOTON_ALWAYS_OFFLINE = false;
        })
        .Start();
	}

	void OnDisconnectedFromPhoton()
	{
        if (SILENT_RECONNECT)
        {
            Debug.Log("NetworkManager::OnDisconnect::Silent Reconnect");
            // The event carries the current password and race type so listeners can reconnect with
            // the same options.
            string cachedFriendRacePassword = FriendRacePassword;
            RaceType cachedRacePassword = raceType;
            NetworkEvent.Emit("PHOTON_ON_SILENT_RECONNECT", racePassword: cachedFriendRacePassword, raceType: cachedRacePassword);
            SILENT_RECONNECT = false;
        }
        else
        {
            Debug.Log("NetworkManager::OnDisconnectedFromPhoton::Disconnected");
            NetworkEvent.Emit("PHOTON_ON_DISCONNECT");
        }
	}
	
	void OnJoinedRoom()
	{
		// Runs for every race type, including offline practice, before the early return.
		SkillNetwork.SetupNetworkConnector();

        //if we are in offline practice already everything is done in ConnectOffline()
        if (raceType == RaceType.OFFLINE_PRACTICE)
        {
            return;
        }

		m_lastTimeWeTriedToEllect = -1f;
		m_gotStartCountdown = false;
		m_gotStartTimeout = false;
		
		Debug.Log("NetworkManager::OnJoinedRoom::Ping: " + PhotonNetwork.GetPing());
		
		EltaDex.Statistics.Analytics.SendStats("Ping", PhotonNetwork.GetPing());

		// Stamps every player present with the current time, so nobody counts as timed out right
		// after joining.
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			m_playerLastActivity[PhotonNetwork.playerList[i].ID] = PhotonNetwork.time;
		}
		
		joinedRoom = true;
		Debug.Log("Joined: " + PhotonNetwork.room + (Globals.PHOTON_ALWAYS_OFFLINE ? " OFFLINE" : string.Empty));
		
		NetworkEvent.Emit("PHOTON_ROOM_JOINED");
	}
	
	public void OnPhotonJoinRoomFailed (object[] codeAndMsg)
    {
        Debug.Log("Join Room Failed:  " + codeAndMsg[0] + " => " + codeAndMsg[1]);
        joinedRoom = false;

		// The second element is the server's message and is forwarded to listeners.
		string message = (string)codeAndMsg[1];
		NetworkEvent.Emit("PHOTON_ROOM_DISCONNECTED", errorMessage: message);
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
		// NoRandomMatchFound is the normal case when no room is open, so it is not logged and
		// leads to creating a room.
		if ((short)codeAndMsg[0] != (short)ErrorCode.NoRandomMatchFound)
		{
	        Debug.Log("Random Join Room Failed:  " + codeAndMsg[0] + " => " + codeAndMsg[1]);
		}
        if (raceType == RaceType.OFFLINE_PRACTICE)
        {
            return;
        }

		// Having already been in a room is reported as a disconnect instead of creating a new
		// room.
		if (joinedRoom)
		{
			joinedRoom = false;
			NetworkEvent.Emit("PHOTON_ROOM_DISCONNECTED");
		}
		else
		{
			// Defaults to a visible room with MAX_PLAYERS slots for RACE.
			CreateRoom();
		}
    }
	
	void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
        // If the friend room name is taken, the friend's room is joined instead.
        if (raceType == RaceType.FRIEND_RACE && (short)codeAndMsg[0] == (short)ErrorCode.GameIdAlreadyExists)
        {
            PhotonNetwork.JoinRoom(FriendRacePassword);
            return;
        }

        Debug.Log("Failed to create a new room: " + (string)codeAndMsg[1]);
		NetworkEvent.Emit("PHOTON_ROOM_CREATE_ERROR");
	}
	
	void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
         // The new master emits its role event first; every client then emits the change event.
         if (newMasterClient.ID == PhotonNetwork.player.ID)
         {
             NetworkEvent.Emit("PHOTON_MASTERCLIENT_ROLE");
         }

         NetworkEvent.Emit("PHOTON_MASTERCLIENT_CHANGED");
	
		Debug.Log("Master client switch to: " + newMasterClient.ID + " is it me: " + (newMasterClient.ID == PhotonNetwork.player.ID));
	}
	
	//this is Multiplayer lobby client eventss
	void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable hashtable)
	{
        LobbyEvent.Emit("ROOM_PROPERTIES_CHANGED", roomProperties: hashtable);
	}
	
	public void FakeOnLeaveEvent(int playerID)
	{
		Debug.Log("Fake disconnecting: " + playerID);
		// Builds a synthetic event whose code and single parameter key use the same byte, with the
		// player ID as its value, and feeds it to the peer's event handler as if it came from the
		// server.
		EventData edata = new EventData();
		edata.Parameters = new Dictionary<byte, object>();
		edata.Parameters[(byte)0xFE] = (int)playerID;
		edata.Code = (byte)0xFE;
		PhotonNetwork.networkingPeer.OnEvent(edata);
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		Debug.Log("OnPhotonPlayerConnected: " + newPlayer);
		AddPlayer(newPlayer);
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		Debug.Log("OnPhotonPlayerDisconnected: " + otherPlayer);

		s_instance.m_playerLastActivity.Remove(otherPlayer.ID);
	}
	
	public void CreateRoom(bool singleUser = false)
	{
		// int plus int plus float gives a float, which the cast truncates. For example, 100 + 100
		// + 3.7 = 203.7 gives a seed of 203.
		int seed = (int)(Time.renderedFrameCount + Time.frameCount + Time.time);
		var rp = new ExitGames.Client.Photon.Hashtable();
		rp["seed"] = seed;

		RoomOptions options = new RoomOptions()
		{
			IsOpen = true,
			IsVisible = raceType != RaceType.FRIEND_RACE && raceType != RaceType.OFFLINE_PRACTICE,
			MaxPlayers = singleUser ? (byte)1 : (byte)Globals.MAX_PLAYERS,
			CustomRoomProperties = rp,
		};

		if (string.IsNullOrEmpty(FriendRacePassword))
		{
			// A null name lets the server pick one. With a password, the room is joined if it
			// exists and created otherwise.
			PhotonNetwork.CreateRoom(null, options, TypedLobby.Default);
		}
		else
		{
            PhotonNetwork.JoinOrCreateRoom(FriendRacePassword, options, TypedLobby.Default);
		}
	}

	[PunRPC]
	public void FakeDisconnectClient(int playerID)
	{
		// Sent to all clients by the master. The timed-out player disconnects itself, and everyone
		// else simulates its leave.
		if (playerID == PhotonNetwork.player.ID)
		{
			if (PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
			return;
		}
		
		FakeOnLeaveEvent(playerID);
	}

	static public void AddPlayer(PhotonPlayer addedPlayer)
	{
		if (s_instance == null)
		{
			return;
		}

		// Stamps the newcomer so the timeout checks start from now.
		UpdateClientActivityToCurrentTime(addedPlayer);

		NetworkEvent.Emit("PLAYER_ADDED", player: addedPlayer);
	}
	
	static public void RemovePlayer(PhotonPlayer removedPlayer)
	{
		if (s_instance == null)
		{
			return;
		}

		s_instance.m_playerLastActivity.Remove(removedPlayer.ID);

		NetworkEvent.Emit("PLAYER_REMOVED", player: removedPlayer);
	}
	
	static public void AddLocalPlayerToRoom()
	{
		NetworkPlayerData data = new NetworkPlayerData();
		data.username = User.Current.username;
		data.inventory = User.Current.inventory;
		data.level = User.Current.level;
		data.league_id = User.Current.league_id;
		data.pet_id = User.Current.pet_id; 
		data.bot = false;
		
		data.kills = User.Current.analytics.kills;
		data.death_by_weapon = User.Current.analytics.death_by_weapon;
		data.games_played = User.Current.analytics.games_played;
		data.place_finished_1 = User.Current.analytics.place_finished_1;
		data.place_finished_2 = User.Current.analytics.place_finished_2;
		data.place_finished_3 = User.Current.analytics.place_finished_3;
		data.place_finished_4 = User.Current.analytics.place_finished_4;
	
		object[] toSend = data.Serialize();
		// Spawned far off-screen with the serialized stats as instantiation data.
		PhotonNetwork.Instantiate("Prefabs/Characters/Player", new Vector3(-999.0f, -999.0f,0), Quaternion.identity, 0, toSend);
	}
	
	static public void AddBotToRoom(int idx, int averageLevel, int averageLeague, float averageKillDeathRatio, bool randomName = true)
	{
		if (averageLevel < 0 || averageLeague < 0)
		{
			Debug.Log("Can not add bots, because there are no players available");
			return;
		}
		
		// The integer range gives -10 to 9, and the clamp keeps the level between 1 and MAX_LEVEL.
		averageLevel = Mathf.Clamp(averageLevel + Random.Range(-10, 10), 1, Globals.MAX_LEVEL);
		
		// With place XP of 100 and 20, the average is 60 and the jitter is ±15. A level that needs
		// 6000 XP at 60 XP per match gives 100 matches.
		float averageMatchXP = (GameBalance.XPForRacePlace(0) + GameBalance.XPForRacePlace(3)) / 2;
		float averageMatchXPRandomness = averageMatchXP * 0.25f;
		float realBotMatchXP = averageMatchXP + Random.Range(-averageMatchXPRandomness, averageMatchXPRandomness);
		int botMatches =  (int)Mathf.Round((GameBalance.GetXPForLevelAdditive(averageLevel) / realBotMatchXP));
		
		float misScore = Random.Range(-0.1f, 0.1f);
		
		// clamp between 50% and 140% of currentLevelKD (+- 10%)
		float botKillDeathRatio = Mathf.Clamp(averageKillDeathRatio + Random.Range(-0.15f, 0.15f), 0.5f+misScore, 1.4f+misScore);

		//We need to derive kills/deaths from botMatches 
        
		int botKills = Random.Range(2, 10);
		int botWins = botMatches * botKills;	
		int botDeaths = (int)(botWins / botKillDeathRatio);
		
		string inventory = GameBalance.GetRandomBotInventory(averageLevel);
		string petId = GameBalance.GetRandomPet(averageLevel);
		
		// Values are computed on every client, but only the master spawns the bot as a scene
		// object.
		if (PhotonNetwork.isMasterClient)
		{	
			NetworkPlayerData data = new NetworkPlayerData();
			data.username = randomName ? CharacterBot.GetRandomName() : "DashBot" + (idx + 1).ToString();
			data.inventory = inventory;
			data.level = averageLevel;
			data.league_id = averageLeague;
			data.pet_id = petId;
			data.bot = true;

			data.kills = botWins;
			data.death_by_weapon = botDeaths;
			data.games_played = botMatches;
			// The shares add up to 1.0 and are truncated, so 100 matches give 65, 15, 15 and 5.
			data.place_finished_1 = (int)(botMatches * 0.65f);
			data.place_finished_2 = (int)(botMatches * 0.15f);
			data.place_finished_3 = (int)(botMatches * 0.15f);
			data.place_finished_4 = (int)(botMatches * 0.05f);
		
			object[] toSend = data.Serialize();
			PhotonNetwork.InstantiateSceneObject("Prefabs/Characters/Player", new Vector3(-999.0f, -999.0f,0), Quaternion.identity, 0, toSend);
		}
	}
	
	static public void AddToPrefabCache(string path)
	{
		string actualPath = path;
		GameObject go = Resources.Load<GameObject>(actualPath);
		// Loads the prefab and adds it only under a new key, so repeated calls keep the first
		// entry.
		if (!NetworkingPeer.PrefabCache.ContainsKey(path))
		{
			NetworkingPeer.PrefabCache.Add(path, go);
		}
	}

	void ReportClientActivity()
	{
		if (!PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}

		// Receivers stamp their own PhotonNetwork.time; the time argument is sent but not read.
		photonView.RPC("ClientClock", PhotonTargets.Others, PhotonNetwork.time, PhotonNetwork.player.ID);
	}

	static public void CheckForSlowPing()
	{
		if (raceType == RaceType.OFFLINE_PRACTICE)
		{
			return;
		}

		if (!PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}
		
		// The slow-internet view is shown only above the threshold, but the ping is logged in
		// every connected room case.
		if (PhotonNetwork.GetPing() > Globals.NETWORK_SLOW_PING)
		{
			ViewManager.Show("SlowInternet");
		}

		Debug.Log("Ping is: " + PhotonNetwork.GetPing());
	}
	
	static public void UpdateClientActivityToCurrentTime(PhotonPlayer player)
	{
		// Requires an existing instance; unlike AddPlayer, this method has no null check.
		s_instance.m_playerLastActivity[player.ID] = PhotonNetwork.time;
	}

	void CheckForClientActivity()
	{
		if (!PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}
		
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			PhotonPlayer player = PhotonNetwork.playerList[i];

			// Every client checks the other players, but only the master sends the disconnect RPC.
			if (player.ID != PhotonNetwork.player.ID)
			{
				bool isTimedout = IsClientTimedout(player.ID, Globals.NETWORK_CLIENT_TIMEOUT);
				
				if (isTimedout && PhotonNetwork.isMasterClient)
				{
					Debug.Log("Client timed out: " + player.ID);
					photonView.RPC("FakeDisconnectClient", PhotonTargets.All, new object[] {player.ID});
				}
			}
			
		}
	}
	
	void CheckForMasterClientActivity()
	{
		if (!PhotonNetwork.connected || PhotonNetwork.room == null)
		{
			return;
		}
		
		if (PhotonNetwork.playerList == null)
		{
			return;
		}
		
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			// i only check other players then self
			if (PhotonNetwork.isMasterClient)
			{
				return;
			}

			PhotonPlayer player = PhotonNetwork.playerList[i];
			if (player == null)
			{
				continue;
			}
			
			// With no master at all, an election runs at once without the 10-second throttle.
			if (PhotonNetwork.masterClient == null)
			{
				ElectNewMasterClient();
				break;
			}
			
			// Only the master's entry is tested, using the longer master timeout.
			bool timedOut = player.ID == PhotonNetwork.masterClient.ID && IsClientTimedout(player.ID, Globals.NETWORK_MASTER_CLIENT_TIMEOUT);
			if (timedOut)
			{
				Debug.Log("Master client changed: " + player.ID);
				
				// Elections run at most once per 10 seconds of network time.
				if (PhotonNetwork.time - m_lastTimeWeTriedToEllect < 10)
				{
					continue;
				}
				ElectNewMasterClient();
			} 
		}
	}
	
	bool IsClientTimedout(int ID, float timeout)
	{
		if (!m_playerLastActivity.ContainsKey(ID))
		{
			return false; // sometimes the player is added to PhotonNetwork.playerlist but Awake() of the player is not yet called, and our m_playerLastActivity is not yet filled..
		}
		
		double now = PhotonNetwork.time;
		double lastActivity = m_playerLastActivity[ID];
		if (lastActivity == 0)
		{
			return false; // Model is not yet initiated..
		}
		
		// For example, now 100, last 92 and timeout 5 gives 8 > 5, so the player is expired.
		bool isExpired = now - lastActivity > timeout;
		
		if (isExpired)
		{
			Debug.Log("Client: " + ID + " expired: " + PhotonNetwork.time + " last: " + lastActivity);
		}
		return isExpired;	
	}
	
	public void ElectNewMasterClient()
	{
		m_lastTimeWeTriedToEllect = PhotonNetwork.time;
		// Picks the lowest ID among non-master players, and only that player promotes itself. With
		// IDs 1 (master), 3 and 5, client 3 calls SetMasterClient and the others do nothing.
		int lowesID = int.MaxValue;
		PhotonPlayer lowestPlayer = null;
		
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			if (PhotonNetwork.playerList[i] == PhotonNetwork.masterClient)
			{
				continue;
			}
			
			if (PhotonNetwork.playerList[i].ID < lowesID)
			{
				lowesID = PhotonNetwork.playerList[i].ID;
				lowestPlayer = PhotonNetwork.playerList[i];
			}
		}
		
		if (lowestPlayer != null)
		{
			if (lowestPlayer == PhotonNetwork.player)
			{
				PhotonNetwork.SetMasterClient(lowestPlayer);
			}
		}
	}
	
	//used for non random joining - like Friend Races and in Multiplayer
	static public void SortPlayersInLobby()
	{
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		
		Debug.Log("Sorting players in lobby (I am the masterlcient)");
		// Only the master shuffles, seeded by LevelSeed, and then sends each player its index
		// through the RaceSort RPC.
		RaceWorld.Players.ShuffleWithSeed(RaceWorld.LevelSeed);
		for (int i = 0; i < RaceWorld.NumPlayers; i++)
		{
			RaceWorld.Players[i].RPC("RaceSort", PhotonTargets.All, new object[]{ i });
		}
	}
	
	[PunRPC]
	public void ClientClock(double time, int ID)
	{
		// Stamps the receiver's clock, not the sender's time, so all comparisons use local network
		// time.
		m_playerLastActivity[ID] = PhotonNetwork.time;
	}
	
	[PunRPC]
	public void StartCountdown(double time)
	{
		Debug.Log("Got StartCountDown RPC");
		if (m_gotStartCountdown)
		{
			Debug.Log ("Got StartCountdown second time..");
			return; // sometimes multimaster servers send us multiply RCPS for stuff 
		}
		// Players without a character controller are skipped. For time 1000, the race starts at
		// 1005.5 and objects sync at 1005.
		for (int i = 0; i < RaceWorld.Players.Count; i++)
		{
			Character player = RaceWorld.Players[i].CharacterController();
			if (player == null)
				continue;
			player.Network.RaceStartedNetworkTime = time + 5.50f; 
		}
		// The guard is reset by Connect and OnJoinedRoom, so each race accepts one countdown.
		m_gotStartCountdown = true;
		double eventTime = time; //assign time for event so the DashNetworkManager has it for synchronization
		RaceEvent.Emit("COUNTDOWN_STARTED", networkTime: eventTime);
		
		eventTime = time + 5d; //assign time for event so the DashNetworkManager has it for synchronization
		RaceEvent.Emit("RACE_SYNC_OBJECTS_WITH_TIME", networkTime: eventTime);
	}

	[PunRPC]
	public void StartRaceTimeout(double time)
	{
		Debug.Log("Starting Race Timeout");
		if (m_gotStartTimeout)
		{
			Debug.Log ("Got StartTimeout second time..");
			return; // sometimes multimaster servers send us multiply RCPS for stuff 
		}
		m_gotStartTimeout = true;
		double eventTime = time; //assign time for event so the DashNetworkManager has it for synchronization
		RaceEvent.Emit("TIMEOUT_STARTED", networkTime: eventTime);
	}
	
	[PunRPC]
	public void StartRace(int theme)
	{
		// The integer from the RPC is cast straight to LevelTheme without a range check.
		LevelTheme themeEnum = (LevelTheme)theme;
		RaceEvent.Emit("GOT_START_RACE_RPC", theme: themeEnum);
	}
	
	static public void SendLevelObjectCommand(int id, string cmd)
	{
		// Sent to all clients including the sender, with an execute time one second ahead.
		s_instance.photonView.RPC("LevelObjectCommand", PhotonTargets.All, PhotonNetwork.time + 1.0d, id, cmd);
	}

	[PunRPC]
	public void LevelObjectCommand(double executeTime, int id, string cmd)
	{
        // Unknown object IDs are logged and ignored.
        if (!RaceWorld.networkObjects.ContainsKey(id))
        {
            Debug.Log("Unknown level object with ID: " + id + ", cmd = " + cmd);
            return;
        }
		RaceWorld.networkObjects[id].GotCommand(cmd);
	}
}
