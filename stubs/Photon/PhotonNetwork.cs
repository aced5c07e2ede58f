// Stand-in for Photon PUN classic (PhotonNetwork, NetworkingPeer, PhotonHandler): one client in this
// process. Connecting, offline mode, rooms (kept in a static in-process list), network instantiation
// and room properties happen here; the callbacks (OnConnectedToMaster, OnJoinedRoom, ...) are queued
// and sent to every live behaviour from the engine stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    public static float BackgroundTimeout;
    public static bool CrcCheckEnabled;
    public static bool UseRpcMonoBehaviourCache;
    public static bool autoCleanUpPlayerObjects = true;
    public static bool autoJoinLobby = true;
    public static int sendRate = 20;
    public static int sendRateOnSerialize = 10;
    public static PhotonLogLevel logLevel;

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static PhotonPlayer player { get; } = new PhotonPlayer(-1, "");
    public static Room room { get; private set; }

    static bool offline;
    static float connectedAt;
    static int connection;   // counts connects and disconnects, so a connect still queued after a Disconnect is dropped
    static readonly List<Room> rooms = new List<Room>();
    static readonly Queue<Action> callbacks = new Queue<Action>();
    static readonly Dictionary<int, int> lastViewNumber = new Dictionary<int, int>();

    static PhotonNetwork()
    {
        EngineLoop.OnUpdate += Pump;
    }

    public static string playerName { get => player.name; set => player.name = value; }
    public static bool connected => networkingPeer.PeerState == PeerStateValue.Connected;
    public static bool connecting => networkingPeer.PeerState == PeerStateValue.Connecting;
    public static double time => connected ? (double)(Time.unscaledTime - connectedAt) : 0d;
    public static PhotonPlayer masterClient => room?.master;
    public static bool isMasterClient => offline || (room != null && room.master == player);
    public static PhotonPlayer[] playerList => room != null ? room.players.ToArray() : new PhotonPlayer[0];

    /// <summary>The client's own world: turning it on connects at once (OnConnectedToMaster follows), off drops it quietly.</summary>
    public static bool offlineMode
    {
        get => offline;
        set
        {
            if (value == offline) return;
            if (value && networkingPeer.PeerState != PeerStateValue.Disconnected)
            {
                Debug.LogError("PhotonNetwork: can't go offline while connected.");
                return;
            }
            if (!value)
            {
                LeaveRoom(false);
                offline = false;
                Drop();
                return;
            }
            offline = true;
            Connected(CloudRegionCode.none);
            player.ID = 1;
            Post("OnConnectedToMaster");
        }
    }

    // ---- connecting ----
    public static bool ConnectUsingSettings(string gameVersion) => Connect(PhotonHandler.BestRegionCodeInPreferences);

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) => Connect(region);

    /// <summary>Forgets the remembered best region, or sets it; the next ConnectUsingSettings uses it.</summary>
    public static bool OverrideBestCloudServer(CloudRegionCode region)
    {
        PhotonHandler.BestRegionCodeInPreferences = region;
        return true;
    }

    static bool Connect(CloudRegionCode region)
    {
        if (offline || networkingPeer.PeerState != PeerStateValue.Disconnected)
        {
            Debug.LogError("PhotonNetwork: connect called while " + (offline ? "offline" : networkingPeer.PeerState.ToString()) + ".");
            return false;
        }
        if (region == CloudRegionCode.none)
        {
            // Every region is this process; the first is as near as any and is remembered as the best.
            region = (CloudRegionCode)0;
            PhotonHandler.BestRegionCodeInPreferences = region;
        }
        networkingPeer.PeerState = PeerStateValue.Connecting;
        int id = ++connection;
        callbacks.Enqueue(() =>
        {
            if (id != connection) return;
            Connected(region);
            Send("OnConnectedToPhoton", null);
            Send(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster", null);
        });
        return true;
    }

    static void Connected(CloudRegionCode region)
    {
        networkingPeer.PeerState = PeerStateValue.Connected;
        networkingPeer.CloudRegion = region;
        connectedAt = Time.unscaledTime;
    }

    static void Drop()
    {
        connection++;
        networkingPeer.PeerState = PeerStateValue.Disconnected;
        networkingPeer.CloudRegion = CloudRegionCode.none;
        player.ID = -1;
    }

    /// <summary>Leaves the room (OnLeftRoom) and the connection (OnDisconnectedFromPhoton); offline mode ends too.</summary>
    public static void Disconnect()
    {
        if (!offline && networkingPeer.PeerState == PeerStateValue.Disconnected) return;
        LeaveRoom(true);
        offline = false;
        Drop();
        Post("OnDisconnectedFromPhoton");
    }

    public static int GetPing() => 0;   // the server is this process: no round trip

    // ---- rooms ----
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!ReadyForRoom()) return false;
        if (!offline && roomName != null && FindRoom(roomName) != null)
        {
            Post("OnPhotonCreateRoomFailed", new object[] { ErrorCode.GameIdAlreadyExists, "A game with the id '" + roomName + "' already exists." });
            return true;
        }
        var r = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions);
        if (!offline) rooms.Add(r);
        Enter(r, true);
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyForRoom()) return false;
        if (offline) return CreateRoom(roomName, null, TypedLobby.Default);
        var r = FindRoom(roomName);
        if (r == null) Post("OnPhotonJoinRoomFailed", new object[] { ErrorCode.GameDoesNotExist, "Game '" + roomName + "' does not exist." });
        else if (!r.open) Post("OnPhotonJoinRoomFailed", new object[] { ErrorCode.GameClosed, "Game '" + roomName + "' is closed." });
        else if (r.Full) Post("OnPhotonJoinRoomFailed", new object[] { ErrorCode.GameFull, "Game '" + roomName + "' is full." });
        else Enter(r, false);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
        offline || FindRoom(roomName) == null ? CreateRoom(roomName, roomOptions, typedLobby) : JoinRoom(roomName);

    /// <summary>Joins an open, visible room with a free place that has the wanted properties and size (0: any).</summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!ReadyForRoom()) return false;
        if (offline) return CreateRoom(null, null, TypedLobby.Default);
        var r = rooms.FirstOrDefault(x => x.open && x.visible && !x.Full
            && (expectedMaxPlayers == 0 || x.maxPlayers == expectedMaxPlayers)
            && (expectedCustomRoomProperties == null || expectedCustomRoomProperties.Cast<DictionaryEntry>()
                    .All(e => Equals(x.customProperties[e.Key], e.Value))));
        if (r == null) Post("OnPhotonRandomJoinFailed", new object[] { ErrorCode.NoRandomMatchFound, "No match found" });
        else Enter(r, false);
        return true;
    }

    static bool ReadyForRoom()
    {
        if (connected && room == null) return true;
        Debug.LogError("PhotonNetwork: a room operation needs a connection and no room (connected: " + connected + ", in room: " + (room != null) + ").");
        return false;
    }

    static Room FindRoom(string roomName) => rooms.FirstOrDefault(r => r.name == roomName);

    static void Enter(Room r, bool created)
    {
        r.Add(player);
        room = r;
        // A room left before its callbacks go out (a quick Disconnect) no longer reports joining.
        if (created) callbacks.Enqueue(() => { if (room == r) Send("OnCreatedRoom", null); });
        callbacks.Enqueue(() => { if (room == r) Send("OnJoinedRoom", null); });
    }

    static void LeaveRoom(bool callback)
    {
        if (room == null) return;
        networkingPeer.LocalCleanupAnythingInstantiated(true);
        room.Remove(player);
        if (room.players.Count == 0) rooms.Remove(room);
        room = null;
        player.ID = offline ? 1 : -1;
        if (callback) Post("OnLeftRoom");
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (room == null || !room.players.Contains(masterClientPlayer)) return false;
        if (room.master != masterClientPlayer)
        {
            room.master = masterClientPlayer;
            Post("OnMasterClientSwitched", masterClientPlayer);
        }
        return true;
    }

    /// <summary>The master client sends another player out of the room.</summary>
    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!isMasterClient || room == null || kickPlayer == null || kickPlayer == player || !room.players.Contains(kickPlayer)) return false;
        PlayerLeft(kickPlayer.ID);
        return true;
    }

    internal static void PlayerLeft(int actor)
    {
        var p = room?.players.FirstOrDefault(x => x.ID == actor);
        if (p == null || p == player) return;
        var master = room.master;
        room.Remove(p);
        Post("OnPhotonPlayerDisconnected", p);
        if (room.master != master) Post("OnMasterClientSwitched", room.master);
    }

    internal static PhotonPlayer FindPlayer(int actor) =>
        room != null ? room.players.FirstOrDefault(p => p.ID == actor) : (player.ID == actor ? player : null);

    // ---- instantiation ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null) =>
        Spawn(prefabName, position, rotation, data, player.ID);

    /// <summary>Only the master client creates scene objects; they belong to the room, not to a player.</summary>
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (isMasterClient) return Spawn(prefabName, position, rotation, data, 0);
        Debug.LogError("PhotonNetwork: only the master client can instantiate scene objects.");
        return null;
    }

    internal static bool CanSend => connected && (offline || room != null);

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        if (!CanSend)
        {
            Debug.LogError("PhotonNetwork: can't instantiate '" + prefabName + "' outside a room.");
            return null;
        }
        if (!NetworkingPeer.PrefabCache.TryGetValue(prefabName, out var prefab) || prefab == null)
            NetworkingPeer.PrefabCache[prefabName] = prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork: no prefab '" + prefabName + "' in Resources.");
            return null;
        }
        if (prefab.GetComponent<PhotonView>() == null) prefab.AddComponent<PhotonView>();

        // The prefab's views carry the new IDs, owner and data into the copy, so its Awake already sees them.
        var views = prefab.GetComponentsInChildren<PhotonView>(true);
        var ids = new List<int>();
        foreach (var v in views) ids.Add(NewViewId(owner, ids));
        GameObject go;
        try
        {
            for (int i = 0; i < views.Length; i++) views[i].Set(ids[i], owner, data);
            go = (GameObject)Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            foreach (var v in views) v.Set(0, 0, null);
        }
        foreach (var v in go.GetComponentsInChildren<PhotonView>(true)) v.viewID = v.viewID;   // registers the copy's views
        networkingPeer.instantiated.Add(go);
        go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(time), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    /// <summary>View IDs are owner * 1000 + 1..999 (scene objects: owner 0), skipping the ones in use.</summary>
    static int NewViewId(int owner, List<int> taken)
    {
        lastViewNumber.TryGetValue(owner, out int n);
        for (int i = 0; i < 999; i++)
        {
            n = n % 999 + 1;
            int id = owner * 1000 + n;
            if (PhotonView.Find(id) == null && !taken.Contains(id))
            {
                lastViewNumber[owner] = n;
                return id;
            }
        }
        throw new InvalidOperationException("PhotonNetwork: no free view ID left for owner " + owner + ".");
    }

    // ---- callbacks ----
    internal static void Post(string method, object arg = null) => callbacks.Enqueue(() => Send(method, arg));

    static void Pump()
    {
        for (int n = callbacks.Count; n > 0; n--) callbacks.Dequeue()();
    }

    /// <summary>Calls the method, if defined, on every component of every object that holds a live behaviour.</summary>
    static void Send(string method, object arg)
    {
        foreach (var go in Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray())
            if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>The client's connection: its state and region, and what it instantiated.</summary>
public class NetworkingPeer
{
    public static readonly Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    public PeerStateValue PeerState { get; internal set; }
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;
    internal readonly List<GameObject> instantiated = new List<GameObject>();

    /// <summary>Destroys every object this client network-instantiated.</summary>
    public void LocalCleanupAnythingInstantiated(bool destroyInstantiateData)
    {
        foreach (var go in instantiated) if (go != null) Object.Destroy(go);
        instantiated.Clear();
    }

    public void ChangeLocalID(int newID)
    {
        PhotonNetwork.player.ID = newID;
    }

    /// <summary>Handles an event from the network; a leave event (254) carries the leaving actor under key 254.</summary>
    public void OnEvent(EventData photonEvent)
    {
        const byte Leave = 254, ActorNr = 254;
        if (photonEvent.Code == Leave && photonEvent.Parameters != null && photonEvent.Parameters.TryGetValue(ActorNr, out var actor))
            PhotonNetwork.PlayerLeft((int)actor);
    }
}

/// <summary>Keeps the best region found, in the player preferences.</summary>
public static class PhotonHandler
{
    const string Key = "PUNBestRegion";

    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get => Enum.TryParse(PlayerPrefs.GetString(Key, "none"), out CloudRegionCode r) ? r : CloudRegionCode.none;
        set => PlayerPrefs.SetString(Key, value.ToString());
    }
}
