/*
 * Tracks player achievements and daily quests. Game events are bridged into AchievementEvent
 * values and added to the progress of unfinished achievements held in per-event pools.
 * Achievements then resolve into levels, which emit user events on completion and report ids to
 * Game Center or Google Play. Achievements keeps one static instance built by Init from a
 * template, and InitEvents wires the subscriptions. eventPool is filled only by SetupSubscribers,
 * which runs from FromRemoteUserData, so Emit finds no pools before remote data has been merged.
 * Rewards are applied through AchievementRewardHandlers when a completed level is claimed.
 * DailyQuest reuses the level model with its own progress, a trigger registered while active, and
 * encoded progress stored in PlayerPrefs.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;
using EltaDex.Utils;

using EltaDex.Economy;

namespace DashLegends
{
	/// <summary>
	/// One tier of an achievement, completed once progress reaches target. parent is NonSerialized,
	/// so serialization leaves it unset. Claim needs it set, while GetTitle falls back to an empty
	/// string.
	/// </summary>
	[Serializable]
	public class AchievementLevel
	{
		public int id;	
		[NonSerialized]
		public Achievement parent;
		public int target;
		public static string DEFAULT_INFO = "override";
		public string info = AchievementLevel.DEFAULT_INFO;
		public string gameCenterId = string.Empty;
		public string googlePlayId = string.Empty;
		public bool completed;
		public bool claimed;
		public List<AchievementReward> rewards = new List<AchievementReward>();
		public bool collapse = true;
		/// <summary>
		/// Remembers the last non-empty template passed to GetInfo, so later calls without a
		/// template keep using it instead of info.
		/// </summary>
		private string m_infoTemplate;

		public virtual void Reset()
		{
			completed = false;
			claimed = false;
		}

		/// <summary>
		/// Completion is latched: once completed, later calls return at once, so the events fire at
		/// most once until Reset. On iPhone the Game Center id is used and on every other platform
		/// the Google Play id. With an empty id, COMPLETED_ACHIEVEMENT is still emitted but the
		/// remote event is skipped. Example: with target 10, progress 9 leaves the level open and
		/// progress 12 completes it.
		/// </summary>
		public virtual void Resolve(int progress)
		{
			if (this.completed){
				return;
			}
			this.completed = progress >= this.target;
			if (this.completed){
				UserEvent.Emit("COMPLETED_ACHIEVEMENT", this);
				string achId = (Application.platform == RuntimePlatform.IPhonePlayer)
					? this.gameCenterId
					: this.googlePlayId;
				if (achId.Length == 0){
					return;
				}
				UserEvent.Emit("ON_FINISHED_REMOTE_ACHIEVEMENT", null, achId);
			}
		}
		/// <summary>
		/// Marks the level claimed and records its id on parent even when it is not completed;
		/// rewards are applied only for completed levels.
		/// </summary>
		public void Claim()
		{
			this.claimed = true;
			this.parent.last_claimed_level = this.id;
			if (this.completed){
				this.ApplyReward();
			}
		}

		public void ApplyReward()
		{
			foreach (AchievementReward reward in this.rewards){
				reward.Apply(this.id);
			}
		}

		/// <summary>
		/// "{target}" becomes the K-formatted target, and "{leaguetarget}" treats target as a
		/// league id whose name is looked up in GameBalance.
		/// </summary>
		public string GetInfo(string template = null)
		{
			if (!String.IsNullOrEmpty(template))
			{
				m_infoTemplate = template;
			}
			string info = !String.IsNullOrEmpty(m_infoTemplate) ? m_infoTemplate : this.info;
			info = info.Replace("{target}", Helpers.KFormat(this.target));
			if (info.Contains("{leaguetarget}")) {
				info = info.Replace("{leaguetarget}", GameBalance.GetLeagueNameById(this.target));
			}
			return info;
		}

		/// <summary>
		/// Concatenates each reward's text with no separator, so rewards "50" and "3" yield "503";
		/// GetRewardType below builds its string the same way.
		/// </summary>
		public string GetRewardInfo()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (AchievementReward reward in this.rewards)
			{
				builder.Append(reward.GetReward(this.id));
			}
			return builder.ToString();
		}
		public string GetRewardType()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (AchievementReward reward in this.rewards)
			{
				builder.Append(reward.GetRewardType(this.id));
			}
			return builder.ToString();
		}

		public virtual string GetTitle()
		{
			if (this.parent != null){
				return this.parent.GetTitle();
			}
			return string.Empty;
		}
		public AchievementLevel AddReward(AchievementReward reward)
		{
			if (this.rewards == null){
				this.rewards = new List<AchievementReward>();
			}
			this.rewards.Add(reward);
			return this;
		}
	}

	/// <summary>
	/// For REWARD type, reward holds a store reward id resolved per level; for the other types it
	/// holds the amount itself as a string.
	/// </summary>
	[Serializable]
	public class AchievementReward
	{
		public AchievementRewardType type;
		public string reward;
		/// <summary>
		/// Non-REWARD types return the raw string. An unknown store reward gives an empty string,
		/// and a reward with no gift for the level gives "0".
		/// </summary>
		public string GetReward(int level = 0)
		{
			if (type != AchievementRewardType.REWARD) {
				return reward;
			}

			Reward r = Store.GetRewardById(reward);
			if (r == null){
				return String.Empty;
			}

			RewardGift gift = r.GetGiftForLevel(level.ToString());
			return gift != null ? gift.Amount.ToString() : "0";
		}
		public string GetRewardType(int level = 0)
		{
			if (type != AchievementRewardType.REWARD) {
				return type.ToString();
			}

			Reward r = Store.GetRewardById(reward);
			if (r == null){
				return String.Empty;
			}
			
			RewardGift gift = r.GetGiftForLevel(level.ToString());
			return gift != null ? gift.ItemID.ToString() : "0";
		}
		/// <summary>
		/// XP calls GetReward with the default level, which for XP just returns the raw string.
		/// Types not listed in the switch apply nothing.
		/// </summary>
		public void Apply(int level = 0)
		{
			switch (this.type){
			case AchievementRewardType.XP :
				AchievementRewardHandlers.XP(this.GetReward());
				break;
			case AchievementRewardType.REWARD :
				AchievementRewardHandlers.REWARD(this.reward, level.ToString());
				break;
			case AchievementRewardType.COINS :
				AchievementRewardHandlers.COINS(this.reward);
				break;
			case AchievementRewardType.DIAMONDS :
				AchievementRewardHandlers.DIAMONDS(this.reward);
				break;
			}
		}
	}

	/// <summary>
	/// Amounts arrive as strings. Convert.ToInt32 turns null into 0, while Int32.Parse throws on
	/// null or non-numeric text, so COINS and DIAMONDS need a valid number.
	/// </summary>
	public class AchievementRewardHandlers
	{
		public static void XP(string xp = null)
		{
			User.Current.AddXP(Convert.ToInt32(xp));
		}

		public static void COINS(string coins = null)
		{
			Store.Give("coins", Int32.Parse(coins));
		}

		public static void DIAMONDS(string diamonds = null)
		{
			Store.Give("diamonds", Int32.Parse(diamonds));
		}

		/// <summary>
		/// Gives nothing while the store inventory is null.
		/// </summary>
		public static void REWARD(string rewardID, string level)
		{
			if (Store.Inventory == null){
				return;
			}
			Store.GiveRewardForLevel(rewardID, level);
		}
	}

	[Serializable]
	public class Achievements : ScriptableObject
	{
		/// <summary>
		/// The live instance installed by Init. Every static accessor below dereferences it, so
		/// they throw if called before Init.
		/// </summary>
		private static Achievements data;
		[SerializeField]
		public List<Achievement> collection = new List<Achievement>();
		public static int TotalCount {
			get {
				return data.collection.Count;
			}
		}
		/// <summary>
		/// Counts whole achievements flagged completed, not their levels; the level counters below
		/// sum across all achievements.
		/// </summary>
		public static int CompletedCount {
			get {
				return data.collection.Count(item => item.completed);
			}
		}

		public static int TotalLevelCount {
			get {
				int total = 0;
				data.collection.ForEach(item => total += item.levels.Count);
				return total;
			}
		}

		public static int ClaimedLevelCount {
			get {
				int total = 0;
				data.collection.ForEach(item => total += item.levels.Count(level => level.claimed));
				return total;
			}
		}

		public static int CompletedLevelCount {
			get {
				int total = 0;
				data.collection.ForEach(item => total += item.levels.Count(level => level.completed));
				return total;
			}
		}
		

		/// <summary>
		/// The new list holds the template's entries. Each entry is Reset before the list is
		/// installed and the event subscriptions are rebuilt.
		/// </summary>
		public static void Init(Achievements achievementsTemplate)
		{
			// create a copy of the scriptable object
			Achievements achievements = ScriptableObject.CreateInstance<Achievements>();

			List<Achievement> template = achievementsTemplate.collection;
			List<Achievement> collection = new List<Achievement>();
			
			collection.AddRange(template);
			foreach(Achievement item in collection){
				item.Reset();
			}
			achievements.collection = collection;
			data = achievements;
			InitEvents();
		}

		/// <summary>
		/// Maps each AchievementEvent, as int, to the achievements still waiting on it; Emit drops
		/// entries once they complete.
		/// </summary>
		private static Dictionary<int, List<Achievement>> eventPool = new Dictionary<int, List<Achievement>>();
		// achievements map container for leagues achievements for googleplay and gamecenter
		private static Dictionary<int, string>   googleLeaguesMap =        new Dictionary<int, string>
		{
			{ 18, "GOOGLE_PLAY_ACHIEVEMENT_ID_ETERNAL" },
			{ 21, "GOOGLE_PLAY_ACHIEVEMENT_ID_HERO" }
		};

		private static Dictionary<int, string>   gamecenterLeaguesMap =   new Dictionary<int, string>
		{
			{ 18, "eternal_league" },
			{ 21, "heroes_league" }
		};

		/// <summary>
		/// Removes every subscription registered under this class name first, so calling it again
		/// does not double-count events. ON_NEW_LEAGUE ends up with two handlers: the bridge and
		/// RemoteLeagueAchievements.
		/// </summary>
		public static void InitEvents()
		{
			// unsubscribe all subscribers
			GameEvent.UnsubscribeAll(typeof(Achievements).Name);

			Bridge<PlayerEvent>("PLAYER_DIED", AchievementEvent.DIE);
			Bridge<PlayerEvent>("PERFORM_KILL", AchievementEvent.PERFORM_KILL);
			Bridge<PlayerEvent>("TARGET_COLLECTABLE_STAR", AchievementEvent.GET_STARS);
			Bridge<PlayerEvent>("ON_JUMP", AchievementEvent.JUMP);
			Bridge<SkillEvent>(SkillEvent.ON_PET_CAST, AchievementEvent.RIDE_PET);
			Bridge<SkillEvent>(SkillEvent.ON_CAST_MAGIC, AchievementEvent.USE_WEAPON_ULTIMATE);

			// achievements for leagues
			Bridge<UserEvent>("ON_NEW_LEAGUE", AchievementEvent.ENTER_NEW_LEAGUE);
			Bridge<UserEvent>("ON_FIRST_PLACE", AchievementEvent.GET_FIRST_PLACE);
			Bridge<UserEvent>("ON_FINISHED_RACE", AchievementEvent.PLAY_RACE);
			GameEvent.On<UserEvent>(typeof(Achievements).Name, "ON_PROGRESS_SERVICE_LOGGED_IN",
			                        CheckForUnfinishedRemoteAchievements);

			// achievements leagues update
			GameEvent.On<UserEvent>(typeof(Achievements).Name, "ON_NEW_LEAGUE", RemoteLeagueAchievements);
		}

		/// <summary>
		/// Subscribes under the class name so InitEvents can remove it. The lambda captures
		/// achievementEvent, so each game event maps to one fixed achievement event.
		/// </summary>
		private static void Bridge<T>(string gameEventType, AchievementEvent achievementEvent) where T: GameEvent
		{
			GameEvent.On<T>(typeof(Achievements).Name, gameEventType, e => {
				GameEventBridge(e, achievementEvent);
			});
		}

		/// <summary>
		/// UserEvents count without a character. Other events count only when their "character"
		/// parameter is a player character, and nothing counts while the race type is NONE.
		/// </summary>
		private static void GameEventBridge<T>(T e, AchievementEvent achievementEvent) where T: GameEvent
		{
			// just ignore all achievement related events outside of a race
			if (NetworkManager.raceType == RaceType.NONE) {
				return;
			}
			
			if (e.GetType() == typeof(UserEvent)) {
				Emit(achievementEvent);
				return;
			}
			
			Character character = e.Param<Character>("character");
			
			// omit failed characters
			if (character == null || !character.IsPlayer) {
				return;
			}
			
			Emit(achievementEvent);
		}

		/// <summary>
		/// Creates a list for every trigger, even when all its achievements are completed, and adds
		/// only uncompleted achievements to it.
		/// </summary>
		private static void SetupSubscribers()
		{
			eventPool.Clear();
			int totalCount = 0;
			
			foreach (Achievement item in data.collection)
			{
				if (!eventPool.ContainsKey((int)item.eventTrigger)) {
					eventPool[(int)item.eventTrigger] = new List<Achievement>();
				}
				if (!item.completed) {
					eventPool[(int)item.eventTrigger].Add(item);
					totalCount++;
				}
			}
		}

		/// <summary>
		/// Remote entries are matched to local achievements by id, and ids without a local match
		/// are ignored. The pools are rebuilt afterwards so completions loaded from the server stop
		/// receiving events.
		/// </summary>
		public static void FromRemoteUserData(string userData)
		{
			JsonData json = JsonMapper.ToObject<JsonData>(userData);
			if (json == null || !json.Keys.Contains("achievements")){
				return;
			}
			List<Achievement> collection = JsonMapper.ToObject<List<Achievement>>(json["achievements"].ToJson());
			if (collection == null){
				Debug.Log("No achievement data from Rest. Probably need to reset LocalDB");
				return;
			}
			foreach (Achievement remote in collection){
				Achievement achievement = data.collection.Find(a => a.id == remote.id);
				if (achievement != null){
					achievement.FromRemoteData(remote);
				}
			}
			SetupSubscribers();
		}

		/// <summary>
		/// Sends a snapshot of every achievement; the overload below sends one achievement in the
		/// same "achievements" list shape.
		/// </summary>
		public static void SyncRemote(Action<string> OnComplete = null)
		{
			RestAPI.UserUpdate(AsRemoteData(), OnComplete);
		}

		public static void SyncRemote(Achievement achievement)
		{
			RestAPI.UserUpdate(AsRemoteData(achievement), null);
		}

		/// <summary>
		/// Returns null before Init, since there is no collection to serialize.
		/// </summary>
		public static Hashtable AsRemoteData()
		{
			if (data == null){
				return null;
			}
			Hashtable prop = new Hashtable();
			List<object> achieves = new List<object>();
			foreach(Achievement achievement in data.collection){
				achieves.Add(achievement.AsRemoteData());
			}
			prop.Add("achievements", achieves);
			return prop;
		}
		
		public static Hashtable AsRemoteData (Achievement achievement) {
			Hashtable prop = new Hashtable();
			List<object> achieves = new List<object>();
			achieves.Add(achievement.AsRemoteData());
			prop.Add("achievements", achieves);
			return prop;
		}
		
		/// <summary>
		/// The parameter named data hides the static field here. Every pooled achievement gets the
		/// same increment: 1 when data is null, otherwise data parsed as an int. For example,
		/// Emit(JUMP, "5") adds 5 to each achievement in the JUMP pool. Achievements that are
		/// completed after ResolveLevels are then removed, so later emits skip them.
		/// </summary>
		public static void Emit(AchievementEvent e, string data = null)
		{
			if (!eventPool.ContainsKey((int)e)){
				return;
			}
			List<Achievement> pool = eventPool[(int)e];
			for (int i=0; i<pool.Count; i++){
				Achievement achievement = pool[i];
				int value = data == null ? 1 : Convert.ToInt32(data);
				achievement.progress += value;
				achievement.ResolveLevels();
			}
			pool.RemoveAll(item => item.completed);
		}

		/// <summary>
		/// Re-runs level resolution for every achievement using its current progress, without
		/// adding any.
		/// </summary>
		public static void DEV_ResolveAllAchievements()
		{
			foreach (Achievement item in data.collection) {
				item.ResolveLevels();
			}
		}

		/// <summary>
		/// Returns the first achievement with a matching id, or an empty string when none matches.
		/// </summary>
		public static string GetInfo(string achievementID)
		{
			string info = string.Empty;
			foreach (Achievement item in data.collection){
				if (item.id == achievementID){
					return item.GetInfo();
				}
			}
			return info;
		}
		public static List<Achievement> GetItems()
		{
			return data.collection;
		}

		#region ACHIEVEMENTS_FOR_LEAGUES
		/// <summary>
		/// Acts only for an authenticated social user. Remote achievements are loaded
		/// asynchronously and handled by LoadRemoteAchievement.
		/// </summary>
		public static void CheckForUnfinishedRemoteAchievements(UserEvent e){
			if (UnityEngine.Social.localUser == null || !UnityEngine.Social.localUser.authenticated) {
				return;
			}

			UnityEngine.Social.LoadAchievements(LoadRemoteAchievement);
		}

		/// <summary>
		/// Reports every locally completed level that has a remote id but is not completed in the
		/// loaded list. newAchievement is true when the list already shows that id as completed.
		/// Here Android picks the Google Play id and every other platform the Game Center id.
		/// </summary>
		public static void LoadRemoteAchievement(UnityEngine.SocialPlatforms.IAchievement[] list)
		{
			for(int i = 0; i < Achievements.GetItems().Count; i++ ) {
				Achievement ach = Achievements.GetItems()[i];
				// go throught all its levels and sync with server 
				for(int j = 0; j < ach.levels.Count; j++) {
					AchievementLevel level = ach.levels[j];
					// skip levels that are not completed or have no remote id
					if (!level.completed || (level.gameCenterId.Length == 0 && level.googlePlayId.Length == 0)) {
						continue;
					}
					string achId = Application.platform == RuntimePlatform.Android
						? level.googlePlayId
						: level.gameCenterId;
					bool newAchievement = false;

					// if we don't have it in the completed list
					// then we need to report it. 
					for (int k = 0; k < list.Length; k++) {
						if (list[k].completed) {
							if (list[k].id == achId) {
								newAchievement = true;
								break;
							}
						}
					}

					// so we have found a completed achievement level that is not yet complete in remote service.
					if (!newAchievement) {
						SocialHub.Progress.ReportAchievement(achId);
					}
				}
			}

			// Reports each mapped league at or below the user's league that is not yet completed
			// remotely. Example: league_id 21 checks both 18 and 21, while 19 checks only 18.
			if (User.Current == null){
				return;
			}

			Dictionary<int, string> achievementsMap = Application.platform == RuntimePlatform.Android
				? googleLeaguesMap
				: gamecenterLeaguesMap;
			foreach(KeyValuePair<int, string> pair in achievementsMap) {
				// check if current user league id is higher or equal to
				// this achievement league id, otherwise skip this achievement
				// because user doesn't reached this league yet
				bool shouldCheck = User.Current.league_id >= pair.Key;
				if(!shouldCheck){
					continue;
				}
				string achId = pair.Value;
				bool newAchievement = false;
                for (int k = 0; k < list.Length; k++) {
                    if (list[k].completed) {
                        if (list[k].id == achId) {
                            newAchievement = true;
                            break;
                        }
                    }
                }
                // so we have found a completed achievement level that is not yet complete in remote service.
                if (!newAchievement) {
                    SocialHub.Progress.ReportAchievement(achId);
                }
			}
		}

		/// <summary>
		/// Unlike the login sync, this reports only the league equal to the current one, and only
		/// while SocialHub.Progress is active.
		/// </summary>
		public static void RemoteLeagueAchievements(UserEvent e) 
		{
			if (SocialHub.Progress == null || !SocialHub.Progress.IsActive) {
				return;
			}

			Dictionary<int, string> achievementsMap = Application.platform == RuntimePlatform.Android
				? googleLeaguesMap
				: gamecenterLeaguesMap;
			foreach(KeyValuePair<int, string> pair in achievementsMap) {
				if (pair.Key == User.Current.league_id) {
					SocialHub.ReportAchievement(pair.Value);
				}
			}
		}
		#endregion ACHIEVEMENTS_FOR_LEAGUES


	}

	/// <summary>
	/// A daily quest stored as a level. Its string id hides the inherited int id and is used in the
	/// storage key. Its own progress field is clamped to target.
	/// </summary>
	public class DailyQuest: AchievementLevel
	{
		/// <summary>
		/// Shared sentinel; IsEmpty compares references, so only this exact instance counts as
		/// empty.
		/// </summary>
		public static DailyQuest EMPTY_QUEST = new DailyQuest();

		public string title = string.Empty;
		public string id;
		public DailyQuestType type;
		public int progress;
		/// <summary>
		/// -1 means no override, so progress display falls back to target and progress.
		/// </summary>
		public int overrideTarget = -1;
		public int overrideProgress = -1;
		public int requireLevel;
		public bool active;
		public string questEvent;
		public string gameEvent;
		public System.Collections.Hashtable parameters;
		public System.Collections.Hashtable triggerProgressParams;
		
		public DailyQuestTrigger trigger;
		public bool IsSingleAttemptQuest;

		/// <summary>
		/// Adds, clamps to target, then resolves. Example: target 5 and progress 4, then
		/// AddProgress(3) stores 5 and completes the quest.
		/// </summary>
		public int AddProgress(int value = 1)
		{
			this.progress += value;
			if (progress > this.target)
			{
				progress = this.target;
			}
			this.Resolve(progress);
			return progress;
		}

		public override string GetTitle()
		{
			return title.T();
		}

		/// <summary>
		/// Called on a DailyQuest-typed reference with no arguments, this overload is chosen and
		/// passes info through T(). Through an AchievementLevel reference, the base GetInfo runs
		/// instead.
		/// </summary>
		public string GetInfo()
		{
			return info.T().Replace("{target}", Helpers.KFormat(this.target));
		}

		/// <summary>
		/// Single-attempt quests show "1 / 1" or "0 / 1"; others show override values when set.
		/// </summary>
		public string GetProgressText()
		{
			if (IsSingleAttemptQuest) {
				return (completed ? "1" : "0") + " / 1";
			}

			int value = overrideTarget != -1 ? overrideTarget : this.target;
			int pro = overrideProgress != -1 ? overrideProgress : this.progress;
			return Helpers.KFormat(pro) + " / " + Helpers.KFormat(value);
		}

		/// <summary>
		/// Returns the ratio clamped to 0..1; progress 3 of target 4 gives 0.75.
		/// </summary>
		public float GetProgress()
		{
			if (IsSingleAttemptQuest) {
				return completed ? 1f : 0f;
			}

			int value = overrideTarget != -1 ? overrideTarget : this.target;
			int pro = overrideProgress != -1 ? overrideProgress : this.progress;
			return Mathf.Clamp01((float) pro / (float) value);
		}
		
		/// <summary>
		/// Replaces progress instead of adding to it, with the same clamp and resolve as
		/// AddProgress.
		/// </summary>
		public void SetProgress(int value)
		{
			progress = value;
			if (progress > target)
			{
				progress = target;
			}
			this.Resolve(progress);
		}

		/// <summary>
		/// Besides clearing the flags, deletes the saved PlayerPrefs entry and unregisters the
		/// trigger, so User.Current must be set.
		/// </summary>
		public override void Reset()
		{
			this.completed = false;
			this.claimed = false;
			this.progress = 0;

			if (this.triggerProgressParams != null) {
				this.triggerProgressParams.Clear();
			}
			this.ClearSavedProgress();
			this.Deactivate();
		}

		/// <summary>
		/// The cast unboxes directly, so T must match the stored type exactly.
		/// </summary>
		public T GetParam<T>(string key) where T : IConvertible
		{
			return this.parameters.ContainsKey(key) ? (T) this.parameters[key] : default(T);
		}

		public void SaveParam<T>(string key, T param)
		{
			if (this.triggerProgressParams == null){
				this.triggerProgressParams = new System.Collections.Hashtable();
			}
			if (!this.triggerProgressParams.ContainsKey(key)){
				this.triggerProgressParams.Add(key, param);
			} else {
				this.triggerProgressParams[key] = param;
			}
		}

		/// <summary>
		/// A missing key yields null from the Hashtable and so default(T). After LoadProgress the
		/// stored values are LitJson JsonData objects.
		/// </summary>
		public T LoadParam<T>(string key)
		{
			if (this.triggerProgressParams == null){
				return default(T);
			}
			return this.triggerProgressParams[key] != null ? (T) this.triggerProgressParams[key] : default(T);
		}

		/// <summary>
		/// Writes progress and target as strings and the two flags as booleans. Parameters are
		/// written only when non-null, each as a string. The JSON is encoded with GameGuard and
		/// stored under the user id, quest id and type name joined by underscores, such as "u1_q3_"
		/// plus the type.
		/// </summary>
		public DailyQuest SaveProgress()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			JsonWriter w = new JsonWriter(sb);

			w.WriteObjectStart();
			w.WritePropertyName("progress");
			w.Write(this.progress.ToString());
			w.WritePropertyName("target");
			w.Write(this.target.ToString());
			w.WritePropertyName("completed");
			w.Write(this.completed);
			w.WritePropertyName("IsSingleAttemptQuest");
			w.Write(this.IsSingleAttemptQuest);
			if (this.triggerProgressParams != null){
				w.WritePropertyName("parameters");
				w.WriteObjectStart();
				foreach(System.Collections.DictionaryEntry param in this.triggerProgressParams) {
					if (param.Value == null){
						continue;
					}
					w.WritePropertyName(param.Key.ToString());
					w.Write(param.Value.ToString());
				}
				w.WriteObjectEnd();
			}
			w.WriteObjectEnd();
			PlayerPrefs.SetString(User.Current.id+"_"+this.id+"_"+type.ToString(), 
			                      GameGuard.Encode(sb.ToString(), false));
			return this;
		}

		/// <summary>
		/// An empty stored string means nothing was saved. "progress" must be present, while target
		/// keeps its current value when its key is missing and the flags default to false. Saved
		/// parameters replace any held in memory.
		/// </summary>
		public void LoadProgress()
		{
			string d = PlayerPrefs.GetString(User.Current.id+"_"+this.id+"_"+type.ToString(), "");
			if (String.IsNullOrEmpty(d)){
				return;
			}
			d = GameGuard.Decode(d, false);
			JsonData json = JsonMapper.ToObject<JsonData>(d);
			this.progress = Int32.Parse(json["progress"].ToString());
			this.target = json.Keys.Contains("target") ? Int32.Parse(json["target"].ToString()) : this.target;
			this.completed = json.Keys.Contains("completed") ? json["completed"].GetBoolean() : false;
			this.IsSingleAttemptQuest = json.Keys.Contains("IsSingleAttemptQuest") ? json["IsSingleAttemptQuest"].GetBoolean() : false;

			if (!json.Keys.Contains("parameters")){
				return;
			}
			if (this.triggerProgressParams == null){
				this.triggerProgressParams = new System.Collections.Hashtable();
			} else {
				this.triggerProgressParams.Clear();
			}
			foreach (string key in json["parameters"].Keys){
				this.triggerProgressParams.Add(key, json["parameters"][key]);
			}
		}

		public void ClearSavedProgress()
		{
			PlayerPrefs.DeleteKey(User.Current.id+"_"+this.id+"_"+type.ToString());
		}

		/// <summary>
		/// Latched like the base version, but on completion it deactivates the trigger and emits
		/// DAILY_QUEST_COMPLETED instead of the user and remote achievement events.
		/// </summary>
		public override void Resolve (int progress)
		{
			if (this.completed){
				return;
			}
			this.completed = progress >= this.target;
			if (!this.completed){
				return;
			}
			this.Deactivate();
			DailyQuestEvent.Emit(DailyQuestEvent.DAILY_QUEST_COMPLETED, this);
		}

		public bool IsEmpty() 
		{
			return this == EMPTY_QUEST;
		}

		/// <summary>
		/// Links the trigger back to this quest so its callbacks can reach it.
		/// </summary>
		public void SetTrigger(DailyQuestTrigger trigger)
		{
			this.trigger = trigger;
			if (trigger != null)
				trigger.quest = this;
		}

		/// <summary>
		/// Registers the trigger only when it exists, the quest is unfinished and not already
		/// active, yet marks the quest active in every case.
		/// </summary>
		public DailyQuest Activate()
		{
			if (this.trigger != null && !this.completed && !this.active){
				this.trigger.Register();
			}
			this.active = true;
			return this;
		}

		/// <summary>
		/// Unregisters only when active, so repeated calls are harmless.
		/// </summary>
		public DailyQuest Deactivate()
		{
			if (this.active && this.trigger != null){
				this.trigger.Unregister();
			}
			this.active = false;
			return this;
		}
	}
}
