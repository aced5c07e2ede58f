/*
 * Defines lobby and room event type strings and a payload carrying Photon room properties, a
 * username, a chat message and a race password. Emit builds the event from its arguments and
 * passes it to GameEvent.Emit, using the LobbyEvent Type as the sender when none is given.
 */
using UnityEngine;
using EltaDex.Utils;

public class LobbyEvent: GameEvent
{
	public const string LOCAL_PLAYER_JOINED = "LOCAL_PLAYER_JOINED_ROOM";
	public const string LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT = "LOBBY_TIME_EXPIRED_FROM_MASTERCLIENT";
	public const string LOBBY_CLOSED_FROM_MASTERCLIENT = "LOBBY_CLOSED_FROM_MASTERCLIENT";
	public const string LOBBY_FILLED = "LOBBY_FILLED";
	public const string LOBBY_READY_FOR_OTHER_PLAYERS = "LOBBY_READY_FOR_OTHER_PLAYERS";
	public const string LOBBY_GAME_CREATOR_LEFT = "LOBBY_GAME_CREATOR_LEFT";
	public const string LOBBY_NEW_PLAYER = "LOBBY_NEW_PLAYER";
	public const string PLAYER_ARRANGED = "PLAYER_ARRANGED";
	public const string ROOM_PROPERTIES_CHANGED = "ROOM_PROPERTIES_CHANGED";
	public const string ROOM_CHAT_MESSAGE = "ROOM_CHAT_MESSAGE";
	public const string CARD_OFFER_BUY = "CARD_OFFER_BUY";
	public const string CARD_DRAWN = "CARD_DRAWN";
	public const string CARDS_PUNCH_SCALE = "CARDS_PUNCH_SCALE";
	public const string GAME_INVITE_DECLINE = "GAME_INVITE_DECLINE";

	/// <summary>
	/// This is the Photon client Hashtable, not System.Collections.Hashtable. It stays null unless
	/// the emitter passes one.
	/// </summary>
	public ExitGames.Client.Photon.Hashtable roomProperties;
	public string username;
	public string message;
	public string racePassword;

	public static void Emit(string type, object sender = null, ExitGames.Client.Photon.Hashtable roomProperties = null, int finishIndex = 0, double networkTime = -1, string username = "", string racePassword = "", string message = "")
		{
		GameEvent.Emit<LobbyEvent>(new LobbyEvent()
		{
			sender = sender != null ? sender : typeof(LobbyEvent),
			type = type,
			racePassword = racePassword,
			roomProperties = roomProperties,
			username = username,
			message = message
		});
	}
}
