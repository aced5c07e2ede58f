/*
 * Defines race flow event type strings, from readiness and countdown through finishing and the
 * post-race screens. The payload holds finish data, a finish index, network time, a time value, a
 * character and a level theme. Emit fills all of them and passes the event to GameEvent.Emit,
 * substituting the RaceEvent Type for a null sender.
 */
using System.Collections;
using EltaDex.Utils;
using DashLegends;

public class RaceEvent: GameEvent
{
	public const string RACE_READY = "RACE_READY";
	public const string RACE_STARTED = "RACE_STARTED";
	public const string PLAYER_FINISHED = "PLAYER_FINISHED";
	public const string PLAYER_REACHED_PLATFORM = "PLAYER_REACHED_PLATFORM";
	public const string PLAYER_QUIT_RACE = "PLAYER_QUIT_RACE";
	public const string RACE_ARRANGE = "RACE_ARRANGE";
	public const string LOCAL_PLAYER_FINISHED = "LOCAL_PLAYER_FINISHED";
	public const string LOCAL_PLAYER_REACHED_PLATFORM = "LOCAL_PLAYER_REACHED_PLATFORM";
	public const string COUNTDOWN_STARTED = "COUNTDOWN_STARTED";
	public const string COUNTDOWN_ALMOST_READY = "COUNTDOWN_ALMOST_READY";
	public const string COUNTDOWN_STEP = "COUNTDOWN_STEP";
	public const string TIMEOUT_STARTED = "TIMEOUT_STARTED";
	public const string TIMEOUT_EXPIRED = "TIMEOUT_EXPIRED";
	public const string TIMEOUT_COUNTDOWN_STEP = "TIMEOUT_COUNTDOWN_STEP";
	public const string RACE_SYNC_OBJECTS_WITH_TIME = "RACE_SYNC_OBJECTS_WITH_TIME";
	public const string ALL_PLAYERS_READY = "ALL_PLAYERS_READY";
	public const string ALL_PLAYERS_FINISHED = "ALL_PLAYERS_FINISHED";
	public const string RACE_SORT_RECEIVED = "RACE_SORT_RECEIVED";
	public const string PLAYER_FINISHED_TIME = "PLAYER_FINISHED_TIME";
	public const string GOT_START_RACE_RPC = "GOT_START_RACE_RPC";
	public const string SHOW_STAR_BAR = "SHOW_STAR_BAR";
	public const string SHOW_WEAPON_BUTTON = "SHOW_WEAPON_BUTTON";
	public const string RACE_IS_ENDING = "RACE_IS_ENDING";
	public const string PROGRESS_NOTIF_HIDDEN = "PROGRESS_NOTIF_HIDDEN";
	public const string SHOW_NEXT_PROGRESS_SCREEN = "SHOW_NEXT_PROGRESS_SCREEN";

	/// <summary>
	/// This Hashtable is the non-generic System.Collections one, unlike the Photon Hashtable used
	/// by the lobby and network events.
	/// </summary>
	public Hashtable playerFinishData;
	public int finishIndex;
	/// <summary>
	/// Emit defaults networkTime to -1, time and finishIndex to 0, and theme to LevelTheme.NONE.
	/// </summary>
	public double networkTime;
	public float time;
	public Character character;
	public LevelTheme theme;

	public static void Emit(string type, object sender = null, Hashtable playerFinishData = null, int finishIndex = 0, double networkTime = -1, float time = 0, Character character = null, LevelTheme theme = LevelTheme.NONE)
	{
		GameEvent.Emit<RaceEvent>(new RaceEvent() { sender = sender != null ? sender : typeof(RaceEvent), finishIndex = finishIndex, playerFinishData = playerFinishData, type = type, networkTime = networkTime, time = time, character = character, theme = theme });
	}
}
