// Stand-in for Photon PUN classic's room model (PhotonPlayer, Room, RoomOptions, TypedLobby and the
// small enums): rooms live in this process, in PhotonNetwork's list.
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp,
    none,
}

public enum PhotonLogLevel
{
    ErrorsOnly,
}

public enum DisconnectCause
{
}

/// <summary>A client in a room; ID is its actor number there (-1 outside a room).</summary>
public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name;

    internal PhotonPlayer(int id, string name)
    {
        ID = id;
        this.name = name;
    }
}

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class Room
{
    internal readonly string name;
    internal readonly byte maxPlayers;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    int lastActor;

    public bool open;
    public bool visible;
    public Hashtable customProperties { get; } = new Hashtable();

    internal Room(string name, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        this.name = name;
        maxPlayers = options.MaxPlayers;
        open = options.IsOpen;
        visible = options.IsVisible;
        if (options.CustomRoomProperties != null)
            foreach (DictionaryEntry e in options.CustomRoomProperties) customProperties[e.Key] = e.Value;
    }

    internal bool Full => maxPlayers != 0 && players.Count >= maxPlayers;

    /// <summary>Adds the player with the next actor number; the first one in is the master client.</summary>
    internal void Add(PhotonPlayer p)
    {
        p.ID = ++lastActor;
        players.Add(p);
        if (master == null) master = p;
    }

    internal void Remove(PhotonPlayer p)
    {
        players.Remove(p);
        if (master == p) master = players.Count > 0 ? players[0] : null;
    }

    /// <summary>Sets the given properties (a null value removes one) and tells every behaviour what changed.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        var changed = new Hashtable();
        foreach (DictionaryEntry e in propertiesToSet) changed[e.Key] = e.Value;
        foreach (DictionaryEntry e in changed)
        {
            if (e.Value == null) customProperties.Remove(e.Key);
            else customProperties[e.Key] = e.Value;
        }
        if (this == PhotonNetwork.room) PhotonNetwork.Post("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    public override string ToString() =>
        "Room '" + name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + players.Count + "/" + maxPlayers + " players";
}
