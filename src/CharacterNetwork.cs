/*
 * Keeps a racing character in sync over Photon. The owner writes its position into the
 * serialization stream, and remote copies read it and set GotSync; the next FixedUpdate then moves
 * them toward that position, or snaps them there if the gap is large. RPC handlers apply race
 * order, readiness, chat, jumps and finishing to the character and raise events for other systems.
 * The send helpers target PhotonTargets.All, so the sender runs each RPC too.
 */
using System.Collections;
using DashLegends;
using UnityEngine;

public class CharacterNetwork : CharacterBehaviour
{
    private PhotonView m_photonView;

    [System.NonSerialized]
    public bool GotSync;

    /// <summary>
    /// Compared against a squared distance, so 25 means a gap of 5 units.
    /// </summary>
    public float INTERPOLATE_THRESHOLD_SQR = 25.0f;

    [System.NonSerialized]
    public double LastRemotePacketTime = -1.0;

    [System.NonSerialized]
    public double LastNetworkSyncTime = -1.0;

    /// <summary>
    /// Fraction of each step's computed move that is actually applied to remote characters.
    /// </summary>
    [System.NonSerialized]
    public float Interpolation = 0.5f;

    [System.NonSerialized]
    public Vector3 RemotePosition = Vector3.zero;

    /// <summary>
    /// Reused for every jump RPC; SendRPC_Jump overwrites both slots before each send.
    /// </summary>
    private object[] rpcObject_Jump = { Vector3.zero, false };
    private Vector3 m_positionPacket = Vector3.zero;
    private Vector3 LocalPosition = Vector3.zero;

    public PhotonView View
    {
        get { return m_photonView; }
        // Empty setter, so assignments to View, ViewID and IsMine are ignored.
        set { ; }
    }

    public int ViewID
    {
        get { return m_photonView.viewID; }
        set { ; }
    }

    public bool IsMine
    {
        get { return m_photonView.isMine; }
        set { ; }
    }

    public double RaceStartedNetworkTime = -1.0;

    public override void OnAwake()
    {
        this.m_photonView = GetComponent<PhotonView>();
    }

    void OnDestroy()
    {
        // The timer is tagged with this component's instance ID as a string and is stopped when
        // the object goes away.
        int hash = GetInstanceID();
        EltaDex.Utils.Timer.FindByTag(hash.ToString()).Stop();

        string _username = m_character.Username;
        NetworkEvent.Emit("PLAYER_GO_DESTROYED", m_photonView, string.Empty, null, false, null, RaceType.NONE, string.Empty, _username);
    }

    public void ApplyInstantiationData()
    {
        if (this.m_photonView == null)
            this.m_photonView = GetComponent<PhotonView>();

        object[] data = m_photonView.instantiationData;
        if (data == null)
        {
            Debug.Log("Instantiation Data is Null");
            return;
        }
        else
        {
            // The view is renamed to the player's username before the character loads the rest of
            // the data.
            NetworkPlayerData player = new NetworkPlayerData().Deserialize(data);
            m_photonView.name = player.username;
            m_character.LoadNetworkData(player);
        }
    }

    public int FindClosestRunning()
    {
        PhotonView closest = RaceWorld.FindClosestRunning(m_photonView.transform.position.x, 2.5f, 1);
        // Gives -1 when no running character is found.
        return closest == null ? -1 : closest.viewID;
    }

    public void Instantiate(string path, Vector3 position, Quaternion rotation, object[] data)
    {
        PhotonNetwork.Instantiate(path, position, rotation, 0, data);
    }

    public void FixedUpdate()
    {
        // Set only when a position packet arrives and cleared below, so each packet drives at most
        // one physics step.
        if (!GotSync) return;

        if (!m_character.IsFinished && m_character.IsRaceRunning)
            NetworkMove();

        GotSync = false;
    }

    public void NetworkMove()
    {
        // We got old data.. skip movement!
        if (LastRemotePacketTime < LastNetworkSyncTime)
            return;

        // Seconds between position sends, which is roughly how long the remote copy has to close
        // the gap.
        float tickRate = 1f / PhotonNetwork.sendRate;

        LocalPosition = base.transform.position;

        // Depth is ignored so only the x/y gap counts.
        LocalPosition.z = 0;
        RemotePosition.z = 0;

        Vector3 distance = RemotePosition - LocalPosition;
        float gap = distance.sqrMagnitude;

        // Gaps under about 0.03 units are left alone.
        if (gap < 0.001f) return;

        // Example: sendRate 20 gives tickRate 0.05; a 1-unit gap gives 20 units/s; with
        // fixedDeltaTime 0.02 that is 0.4 per step, and Interpolation 0.5 moves 0.2.
        Vector3 movePerSecond = distance / tickRate;
        Vector3 moveByTimestep = movePerSecond * Time.fixedDeltaTime;

        // More than 5 units away means smoothing would lag too far, so the character snaps to the
        // remote position.
        if (gap > INTERPOLATE_THRESHOLD_SQR)
        {
            base.transform.position = RemotePosition;
            LastNetworkSyncTime = LastRemotePacketTime;
            return;
        }

        m_character.Controller.Move(moveByTimestep * Interpolation);
        LastNetworkSyncTime = LastRemotePacketTime;
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Do not sync playerposition if character is locked..
        if (m_character.IsLocked) return;

        // Readers are remote copies; the packet's send timestamp is stored for NetworkMove's
        // staleness check.
        if (stream.isReading)
        {
            RemotePosition = (Vector3)stream.ReceiveNext();
            GotSync = true;
            LastRemotePacketTime = info.timestamp;
        }
        else if (stream.isWriting)
        {
            m_positionPacket = m_transform.position;
            stream.SendNext(m_positionPacket);
        }
    }

    [PunRPC]
    public void RaceSort(int order)
    {
        // -1 means unset, so only the first RaceSort for this character takes effect.
        if (m_character.raceOrder != -1)
        {
            Debug.Log("Player sort order has already been set..");
            return;
        }

        m_character.raceOrder = order;
        RaceEvent.Emit("RACE_SORT_RECEIVED", m_character);
    }

    [PunRPC]
    public void SetReadyForRacing()
    {
        m_character.IsReadyForRacing = true;
    }

    [PunRPC]
    public void LobbyChat(string username, string message)
    {
        string user = username;
        string msg = message;

        LobbyEvent.Emit("ROOM_CHAT_MESSAGE", null, null, 0, -1, user, string.Empty, msg);
    }

    [PunRPC]
    public void ReachedFinal(double time, int place)
    {
        Debug.Log("Finishing " + m_character.Username + " at place: " + place);

        // Guards against a second finish call for the same view, so places and the all-finished
        // count stay correct.
        if (RaceWorld.FinishedPlayers.Contains(m_photonView))
        {
            Debug.Log("Character already finished.");
            return;
        }

        RaceWorld.FinishedPlayers.Add(m_photonView);

        // Example: race started at 100.0 and finish at 165.5 gives 65.5 seconds.
        double time_finished = (double)time - RaceStartedNetworkTime;

        RaceEvent.Emit("PLAYER_FINISHED_TIME", null, null, place, -1, (float)time_finished, m_character);

        SkillSystem.ResetAllBehaviours(m_character.gameObject);
        m_character.IsFinished = true;

        if (m_character.IsPlayer)
        {
            RaceEvent.Emit("LOCAL_PLAYER_FINISHED", null, null, place);
        }

        Hashtable conditionals = new Hashtable()
        {
            { "view", m_photonView },
            { "time", time },
            { "isBot", m_character.IsBot },
            { "place", place }
        };

        RaceEvent.Emit("PLAYER_FINISHED", null, conditionals, place);

        // All players has now finished.. end the match!
        if (RaceWorld.FinishedPlayers.Count == RaceWorld.Players.Count)
        {
            RaceEvent.Emit("ALL_PLAYERS_FINISHED");
        }

    }

    [PunRPC]
    public void TeleportToFinishLine(int place, Vector3 position)
    {
        Debug.Log(m_character.Username + ": Got Teleport To Finish Line at Place: " + place);

        // Teleport happens only once per character.
        if (m_character.IsCrossedFinishLine)
            return;

        m_character.ResetToRunningState();
        if (m_character.IsPlayer)
        {
            LevelCamera.Get().SetSize(Globals.CAMERA_SIZE_FINISH);
            LevelCamera.Get().SetTargetSize(Globals.CAMERA_SIZE_FINISH);
            LevelCamera.Get().TeleportToEnd(position);
        }
        m_character.IsCrossedFinishLine = true;
        // Falls back to the last good respawn position when locating ground.
        m_transform.position = RaceWorld.FindGroundFromPosition(position, m_character.LastGoodRespawnPosition);

        // Called directly rather than as an RPC, so only this client records the finish here,
        // stamped with the current network time.
        ReachedFinal(PhotonNetwork.time, place);
    }

    [PunRPC]
    public void RPC_Jump(Vector3 position, bool forceSingleJump, PhotonMessageInfo info)
    {
        if (m_character == null || m_character.Physics == null)
            return;

        // The owner passes -1, and remote copies pass the packet's send time.
        m_character.Physics.Jump(position, forceSingleJump, m_photonView.isMine ? -1 : info.timestamp);
    }

    public void SendRPC_ReachedFinal()
    {
        // The place is chosen locally before the RPC, so every client receives the same value.
        int place = RaceWorld.GetFirstFreePlaceIndex();
        m_photonView.RPC("ReachedFinal", PhotonTargets.All, PhotonNetwork.time, place);
    }

    public void SendRPC_Jump(bool forceSingleJump = false)
    {
        // Frozen characters send no jump.
        if (SkillSystem.HasModifier(m_character.gameObject, SkillConstants.MODIFIER_FREEZE))
            return;

        if (m_transform == null)
            return;

        rpcObject_Jump[0] = m_transform.position;
        rpcObject_Jump[1] = forceSingleJump;

        m_photonView.RPC("RPC_Jump", PhotonTargets.All, rpcObject_Jump);
    }

    public void SendRPCToAll(string rpcName, object[] data = null)
    {
        m_photonView.RPC(rpcName, PhotonTargets.All, data);
    }

    public void SendChatMessage(string message)
    {
        object[] data = { m_character.Username, message };
        m_photonView.RPC("LobbyChat", PhotonTargets.All, data);
    }
}
