/*
 * Defines the event-type names shared by the quest triggers, DailyQuestController and
 * DailyQuestMap, plus a static Emit that wraps the generic GameEvent emit. DailyQuestMap exposes
 * these static members to the Lua quest definitions. A definition's questEvent string is turned by
 * DailyQuestTrigger.Create into a class name in the DashLegends namespace, and the shown trigger
 * classes carry these same names.
 */
using EltaDex.Utils;

public class DailyQuestEvent : GameEvent
{
	public static string DAILY_QUEST_PLAY_RACE = "DAILY_QUEST_PLAY_RACE";
	public static string DAILY_QUEST_BE_FIRST = "DAILY_QUEST_BE_FIRST";
	public static string DAILY_QUEST_WIN_WITH_SECONDS_ADVANTAGE = "DAILY_QUEST_WIN_WITH_SECONDS_ADVANTAGE";
	public static string DAILY_QUEST_WIN_WITH_KILLS = "DAILY_QUEST_WIN_WITH_KILLS";
	public static string DAILY_QUEST_SUMMON_PET = "DAILY_QUEST_SUMMON_PET";
	public static string DAILY_QUEST_RIDE_PET_IN_ONE_GAME = "DAILY_QUEST_RIDE_PET_IN_ONE_GAME";
	public static string DAILY_QUEST_KILLS = "DAILY_QUEST_KILLS";
	public static string DAILY_QUEST_USE_CARDS = "DAILY_QUEST_USE_CARDS";
	public static string DAILY_QUEST_USE_DIFFERENT_WEAPONS_IN_A_GAME = "DAILY_QUEST_USE_DIFFERENT_WEAPONS_IN_A_GAME";
	public static string DAILY_QUEST_HIT_ENEMIES_WITH_DIFFERENT_WEAPONS = "DAILY_QUEST_HIT_ENEMIES_WITH_DIFFERENT_WEAPONS";
	public static string DAILY_QUEST_GET_KILLED = "DAILY_QUEST_GET_KILLED";
	public static string DAILY_QUEST_PLAY_RACE_IN_EACH_WORLD = "DAILY_QUEST_PLAY_RACE_IN_EACH_WORLD";
	public static string DAILY_QUEST_PLAY_RACE_IN_JUNGLE = "DAILY_QUEST_PLAY_RACE_IN_JUNGLE";
	public static string DAILY_QUEST_PLAY_RACE_IN_EGYPT = "DAILY_QUEST_PLAY_RACE_IN_EGYPT";
	public static string DAILY_QUEST_PLAY_RACE_IN_SNOW = "DAILY_QUEST_PLAY_RACE_IN_SNOW";
	public static string DAILY_QUEST_COLLECT_STARS = "DAILY_QUEST_COLLECT_STARS";
	public static string DAILY_QUEST_COLLECT_STARS_IN_A_GAME = "DAILY_QUEST_COLLECT_STARS_IN_A_GAME";
	public static string DAILY_QUEST_WIN_WITH_DYING = "DAILY_QUEST_WIN_WITH_DYING";
	public static string DAILY_QUEST_WIN_WITH_SECONDS = "DAILY_QUEST_WIN_WITH_SECONDS";
	public static string DAILY_QUEST_SURVIVE_ATTACKS = "DAILY_QUEST_SURVIVE_ATTACKS";
	public static string DAILY_QUEST_SURVIVE_ATTACKS_IN_A_GAME = "DAILY_QUEST_SURVIVE_ATTACKS_IN_A_GAME";
	public static string DAILY_QUEST_KILL_JUNGLE_HEROES = "DAILY_QUEST_KILL_JUNGLE_HEROES";
	public static string DAILY_QUEST_KILL_EGYPT_HEROES = "DAILY_QUEST_KILL_EGYPT_HEROES";
	public static string DAILY_QUEST_KILL_SNOW_HEROES = "DAILY_QUEST_KILL_SNOW_HEROES";
	public static string DAILY_QUEST_WIN_WITHOUT_PET = "DAILY_QUEST_WIN_WITHOUT_PET";
	public static string DAILY_QUEST_WIN_WITHOUT_KILLS = "DAILY_QUEST_WIN_WITHOUT_KILLS";
	public static string DAILY_QUEST_WIN_WITHOUT_DYING = "DAILY_QUEST_WIN_WITHOUT_DYING";




	/// <summary>
	/// This holds its own string, distinct from DAILY_QUEST_PLAY_RACE, so subscribers get only
	/// quest-completed events.
	/// </summary>
	public static string DAILY_QUEST_COMPLETED = "DAILY_QUEST_COMPLETED";

	/// <summary>
	/// COMPILE is emitted by DailyQuestMap.Ready and runs the one-shot compile handler queued by
	/// SetSource. DEFINTIONS_COMPILED, spelled as it stands, is emitted by FromSource and starts
	/// DailyQuestController's time sync.
	/// </summary>
	public static string COMPILE = "COMPILE";
	public static string DEFINTIONS_COMPILED = "DEFINTIONS_COMPILED";

	/// <summary>
	/// NEW_DAY_STARTED is emitted at the end of DailyQuestController.StartNewDay, and TIMER_TICK on
	/// each one-second clock step unless a new day is pending.
	/// </summary>
	public static string DAILY_QUEST_NEW_DAY_STARTED = "DAILY_QUEST_NEW_DAY_STARTED";
	public static string DAILY_QUEST_TIMER_TICK = "DAILY_QUEST_TIMER_TICK";

	/// <summary>
	/// When no sender is given, the event carries the UserEvent type object as its sender, as in
	/// the controller's tick and new-day emits.
	/// </summary>
	public static void Emit(string type, object sender = null)
	{
		Emit<DailyQuestEvent>(new DailyQuestEvent{
			type = type,
			sender = sender != null ? sender : typeof(UserEvent)
		});
	}
}
