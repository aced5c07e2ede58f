/*
 * Defines event type strings for Photon connection, room, master-client and player lifecycle
 * changes. The payload describes the view, player, bot flag, race type, race password, username or
 * error involved. Emit fills every field from its arguments and passes the event to
 * GameEvent.Emit, and a null sender becomes the NetworkEvent Type.
 */
using EltaDex.Utils;
using ExitGames.Client.Photon;

public class NetworkEvent: GameEvent
{
	public const string PHOTON_ON_CONNECT = "PHOTON_ON_CONNECT";
	public const string PHOTON_ON_DISCONNECT = "PHOTON_ON_DISCONNECT";
	public const string PHOTON_ON_CONNECT_ERROR = "PHOTON_ON_CONNECT_ERROR";
	public const string PHOTON_ROOM_JOINED = "PHOTON_ROOM_JOINED";
	public const string PHOTON_ROOM_DISCONNECTED = "PHOTON_ROOM_DISCONNECTED";
	public const string PHOTON_ROOM_CREATE_ERROR = "PHOTON_ROOM_CREATE_ERROR";
	public const string PHOTON_MASTERCLIENT_ROLE = "PHOTON_MASTERCLIENT_ROLE";
	public const string PHOTON_MASTERCLIENT_CHANGED = "PHOTON_MASTERCLIENT_CHANGED";
	public const string PHOTON_ON_SILENT_RECONNECT = "PHOTON_ON_SILENT_RECONNECT";
    public const string PLAYER_GO_INITIALIZED = "PLAYER_INITIALIZED";
	public const string PLAYER_READY = "PLAYER_READY";
	public const string PLAYER_GO_DESTROYED = "PLAYER_GO_DESTROYED";

	public const string PLAYER_ADDED = "PLAYER_ADDED";
	public const string PLAYER_REMOVED = "PLAYER_REMOVED";

	public PhotonView photonView;
	/// <summary>
	/// The string fields default to empty rather than null, and raceType defaults to RaceType.NONE,
	/// matching Emit's own defaults, so an omitted argument still yields a non-null string.
	/// </summary>
	public string errorMessage = string.Empty;
	public PhotonPlayer player;
	public bool IsBot;
	public RaceType raceType = RaceType.NONE;
	public string racePassword = string.Empty;
	public string username = string.Empty;

	public static void Emit(string type, object sender = null, string errorMessage = "", PhotonView photonView = null, bool IsBot = false, PhotonPlayer player = null, RaceType raceType = RaceType.NONE, string racePassword = "", string username = "")
	{
		GameEvent.Emit<NetworkEvent>(new NetworkEvent()
		{
			sender = sender != null ? sender : typeof(NetworkEvent),
			errorMessage = errorMessage,
			type = type,
			photonView = photonView,
			player = player,
			IsBot = IsBot,
			raceType = raceType,
			racePassword = racePassword,
			username = username
		});

	}
}
