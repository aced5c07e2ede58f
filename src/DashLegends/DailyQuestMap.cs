/*
 * Holds the quest definitions built from a Lua script. Init links the "DailyQuest" script function
 * to Register, exposes DailyQuestEvent's names to Lua and reads the version from the locally saved
 * script. SetSource queues the script until Ready emits COMPILE. FromSource then clears PACK and
 * compiles the script; each definition it registers becomes three quests, one per difficulty. It
 * then saves the script locally and emits DEFINTIONS_COMPILED for DailyQuestController.
 */
using System.IO;
using MoonSharp.Interpreter;
using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class DailyQuestMap
	{
		/// <summary>
		/// Stays "0" until a compiled script sets DAILY_QUESTS_VERSION.
		/// </summary>
		public static string version = "0";

		public static string FILENAME = "daily-quests.lua";
		public static string LOCAL_PATH = DeviceInfo.PersistentDataPath;

		/// <summary>
		/// Plain text of the script most recently saved or loaded.
		/// </summary>
		static string localSource = string.Empty;

		static bool IsInitialized = false;

		/// <summary>
		/// Quests by difficulty; DailyQuestController picks from these same objects.
		/// </summary>
		public static Dictionary<DailyQuestType, List<DailyQuest>> PACK = new Dictionary<DailyQuestType, List<DailyQuest>>();

		/// <summary>
		/// One definition gives three quests that share id, title, info and trigger name, but take
		/// their target and reward from the easy, medium and hard sections.
		/// </summary>
		public static void Register(DynValue definition)
		{
			ParseQuest(definition.Table, DailyQuestType.EASY);
			ParseQuest(definition.Table, DailyQuestType.MEDIUM);
			ParseQuest(definition.Table, DailyQuestType.HARD);
		}



		static DailyQuest ParseQuest(Table definition, DailyQuestType type)
		{
			if (PACK.ContainsKey(type) == false ||
				PACK[type] == null)
				PACK[type] = new List<DailyQuest>();

			DailyQuest quest;

			// The section key is the lowercased enum name, for example EASY gives "easy".
			Table pSection = definition.Get(type.ToString().ToLower()).Table;

			// A missing or NaN target becomes 1; any other is rounded up, so 2.3 gives 3.
			int target = pSection.Get("target").IsNilOrNan() ? 1 : (int)System.Math.Ceiling((float)pSection.Get("target").CastToNumber());
			string rType = pSection.Get("reward").Table.Get("type").CastToString();
			// The reward amount is rounded up and stored as text, so 10.2 gives "11".
			string rAmount = System.Math.Ceiling((float)pSection.Get("reward").Table.Get("amount").CastToNumber()).ToString();

			string q_id			= definition.Get("id").CastToString();
			// When a field gives null, a key such as "quest_<id>_title" is used in its place.
			string q_title 		= definition.Get("title").CastToString() ?? "quest_" + q_id + "_title";
			string q_info 		= definition.Get("info").CastToString() ?? "quest_" + q_id + "_info";
			string q_event		= definition.Get("questEvent").CastToString();

			quest = new DailyQuest()
			{
				id = q_id,
				title = q_title,
				info = q_info,
				requireLevel = (int)definition.Get("requireLevel").CastToNumber(),
				target = target,
				type = type,
				questEvent = q_event
			};

			// Create returns null when no class matches the trigger name.
			quest.SetTrigger(DailyQuestTrigger.Create(q_event));

			quest.AddReward(new AchievementReward(){
				type = (rType == "coins" ? AchievementRewardType.COINS : AchievementRewardType.DIAMONDS),
				reward = rAmount
			});

			PACK[type].Add(quest);
			return quest;
		}

		/// <summary>
		/// Returns the first active quest with this trigger name in the given difficulty, otherwise
		/// DailyQuest.EMPTY_QUEST.
		/// </summary>
		public static DailyQuest FindQuest(string questEvent, DailyQuestType type)
		{
			if (PACK.ContainsKey(type) == false ||
				PACK[type] == null)
				return DailyQuest.EMPTY_QUEST;

			List<DailyQuest> quests = PACK[type];
			for (int i = 0; i < quests.Count; i++)
			{
				DailyQuest q = quests[i];
				if (q.questEvent != questEvent || !q.active)
					continue;

				return quests[i];
			}

			return DailyQuest.EMPTY_QUEST;
		}

		public static DailyQuest FindQuest(string questEvent)
		{
			// The search goes easy, then medium, then hard, and the hard result is returned even
			// when it is empty.
			DailyQuest quest = FindQuest(questEvent, DailyQuestType.EASY);
			if (!quest.IsEmpty())
				return quest;

			quest = FindQuest(questEvent, DailyQuestType.MEDIUM);
			if (!quest.IsEmpty())
				return quest;

			quest = FindQuest(questEvent, DailyQuestType.HARD);

			return quest;
		}

		public static void ResetDifficulty(DailyQuestType type)
		{
			if (PACK.ContainsKey(type) == false ||
				PACK[type] == null)
				return;

			List<DailyQuest> quests = PACK[type];
			for (int i = 0; i < quests.Count; i++)
			{
				if (quests[i].active || quests[i].completed)
					quests[i].Reset();
			}

		}

		public static void ResetDifficulty()
		{
			ResetDifficulty(DailyQuestType.EASY);
			ResetDifficulty(DailyQuestType.MEDIUM);
			ResetDifficulty(DailyQuestType.HARD);
		}

		/// <summary>
		/// The controller is set up first so its DEFINTIONS_COMPILED handler is in place; the local
		/// script is loaded before its version is read.
		/// </summary>
		public static void Init()
		{
			if (IsInitialized)
				return;

			DailyQuestController.Init();

			LuaMap.Init();
			LuaMap.Register("DailyQuest", Register);
			LuaMap.RegisterStaticMembers(typeof(DailyQuestEvent));

			LoadLocalSource();
            ReadLocalVersion();

			IsInitialized = true;
		}

		public static void SetupUserQuestParameters()
		{
			if (User.Current == null)
				return;

			UserGameEventAnalytics analytics = User.Current.analytics;

			// Zero counts become 1 for use as divisors only, and integer division cuts the
			// averages down: 7 kills over 3 games gives 2.
			int gamesPlayed = analytics.games_played != 0 ? analytics.games_played : 1;
			int sessions = analytics.sessions != 0 ? analytics.sessions : 1;
			int daysSinceReg = analytics.days_since_registration != 0 ? analytics.days_since_registration : 1;

			LuaMap.Register("GAMES_PLAYED", analytics.games_played);
			LuaMap.Register("PLAYER_AVERAGE_GAMES_PER_SESSION", gamesPlayed/sessions);
			LuaMap.Register("PLAYER_AVERAGE_SESSIONS_PER_DAY", sessions/daysSinceReg);
			LuaMap.Register("PLAYER_AVERAGE_KILLS_PER_GAME", analytics.kills/gamesPlayed);
			LuaMap.Register("PLAYER_AVERAGE_PET_SUMMONS_PER_GAME", analytics.pet_summons/gamesPlayed);
			LuaMap.Register("PLAYER_AVERAGE_PET_RIDES_PER_GAME", analytics.pet_rides/gamesPlayed);
			LuaMap.Register("PLAYER_AVERAGE_CARDS_USED_PER_SESSION", analytics.cards_used/sessions);
			LuaMap.Register("PLAYER_AVERAGE_KILLED_BY_OTHERS_PER_GAME", analytics.death_by_weapon/gamesPlayed);
			LuaMap.Register("PLAYER_AVERAGE_STARS_COLLECTED_PER_GAME", analytics.stars_collected/gamesPlayed);
			LuaMap.Register("PLAYER_AVERAGE_SURVIVED_ATTACKS_PER_GAME", analytics.survived_attacks/gamesPlayed);


		}

		public static void Ready()
		{
			// The parameters are registered before COMPILE so the script compiled in response can
			// read them.
			SetupUserQuestParameters();
			DailyQuestEvent.Emit(DailyQuestEvent.COMPILE);
		}

		public static void SetSource(string source)
		{
			// Once means the queued source compiles on the next COMPILE only.
			GameEvent.Once(
				"DailyQuestMap",
				DailyQuestEvent.COMPILE,
				(DailyQuestEvent e) => { FromSource(source); }
			);
		}

		public static void FromSource(string source)
		{
			// Clearing replaces the previous definitions instead of adding to them.
			PACK.Clear();
			LuaMap.Compile(source);

			version = LuaMap.Get("DAILY_QUESTS_VERSION").IsNotNil() ?
				LuaMap.Get("DAILY_QUESTS_VERSION").CastToString() : version;

			SaveLocal(source);

			DailyQuestEvent.Emit(DailyQuestEvent.DEFINTIONS_COMPILED);

		}

		public static void SaveLocal(string source)
		{
			// The file holds the encoded text, while localSource keeps the plain script.
			File.WriteAllText(Path.Combine(LOCAL_PATH, FILENAME), GameGuard.Encode(source));
			localSource = source;
		}

		public static void LoadLocalSource()
		{
			if (!File.Exists(Path.Combine(LOCAL_PATH, FILENAME)))
				return;

			string encodedContent = Helpers.OpenFileSync(Path.Combine(LOCAL_PATH, FILENAME));
			localSource = GameGuard.Decode(encodedContent);
		}

        public static void ReadLocalVersion()
        {
            if (string.IsNullOrEmpty(localSource))
                return;

            string[] linesArray = localSource.Split('\n');
            if (linesArray.Length == 0)
                return;
            
            // Only the first line is compiled, so the version takes effect only if it is set on
            // that line; the quest definitions are not registered here.
            LuaMap.Compile(linesArray[0]); //read first line for version
            version = LuaMap.Get("DAILY_QUESTS_VERSION").IsNotNil() ?
                LuaMap.Get("DAILY_QUESTS_VERSION").CastToString() : version;
        }
            
		public static void UseLocalSource()
		{
			// Queues the saved script to compile on the next COMPILE.
			SetSource(localSource);
		}
	}
}
