/*
 * Runs the daily quest cycle. Once quest definitions compile, it syncs server time and compares it
 * with the time of the last new day saved in PlayerPrefs: an expired or missing time starts a new
 * day, otherwise the saved quests are restored. A one-second clock then counts SecondsToNextQuests
 * down and asks for a new day at the end; while the lobby or a running race is shown, the switch
 * waits until a lobby view appears. A new day clears progress and picks one quest per difficulty.
 * Active quests and used ids are kept in PlayerPrefs under per-user keys.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class DailyQuestController
	{
		/// <summary>
		/// With the post-increment in RemoteSync, calls at counts 0, 1 and 2 go ahead and the call
		/// at 3 returns early; OnRemoteSync sets the count back to 0.
		/// </summary>
		static int MAX_NUM_SYNC_RETRIES = 3;
		static int SYNC_RETRIES = 0;

		/// <summary>
		/// Day length in hours; a value of 24 gives a countdown start of 86400 seconds.
		/// </summary>
		public static System.TimeSpan QUEST_REFRESH_INTERVAL = new System.TimeSpan(Globals.DAILY_QUEST_DAY_DURATION, 0, 0);
		public static ObscuredInt SecondsToNextQuests = (ObscuredInt)(int)DailyQuestController.QUEST_REFRESH_INTERVAL.TotalSeconds;
		public static float UPDATE_TIMER_INTERVAL = 1f;

		static TimerTask clockUpdateTimer;

		/// <summary>
		/// Assigned in RemoteSync, before OnRemoteSync and StartNewDay read or write the saved
		/// time.
		/// </summary>
		static string TIME_SAVE_KEY;

		/// <summary>
		/// Holds the quest objects taken from DailyQuestMap.PACK, so a change made through either
		/// list shows in the other.
		/// </summary>
		public static System.Collections.Generic.List<DailyQuest> activeQuests = new System.Collections.Generic.List<DailyQuest>();
		/// <summary>
		/// Ids given out since the last reset, kept out of random picks for the rest of the day.
		/// </summary>
		static System.Collections.Generic.List<string> usedQuestIDS = new System.Collections.Generic.List<string>();
		/// <summary>
		/// True while a new day is waiting for a lobby view; it stops the tick countdown and a
		/// second subscription.
		/// </summary>
		public static bool newDayHasBeenScheduled = false;

		static bool IsInitialized = false;
		/// <summary>
		/// Runs once; the three handlers are registered under the owner name
		/// "DailyQuestController".
		/// </summary>
		public static void Init()
		{
			if (IsInitialized)
				return;

			IsInitialized = true;

			DailyQuestEvent.On(
				"DailyQuestController",
				DailyQuestEvent.DEFINTIONS_COMPILED,
				(DailyQuestEvent e) => {
					RemoteSync();
				}
			);

			DailyQuestEvent.On(
				"DailyQuestController",
				DailyQuestEvent.DAILY_QUEST_COMPLETED,
				(DailyQuestEvent e) => {
					// The sender is the quest that emitted the event, and its reward is applied
					// only when its completed flag is set.
					DailyQuest q = e.sender as DailyQuest;
					if (q.completed)
						q.ApplyReward();
				}
			);

			RaceEvent.On(
				"DailyQuestController",
				"RACE_IS_ENDING",
				(RaceEvent e) => {
					SaveProgress();
				}
			);
		}

		static void RemoteSync()
		{
			// The key is rebuilt on every call, per user when someone is logged in, and encoded
			// before use.
			TIME_SAVE_KEY = User.Current != null ?
				GameGuard.Encode(User.Current.id + "_last_server_time") :
				GameGuard.Encode("last_server_time");

			if (SYNC_RETRIES++ >= MAX_NUM_SYNC_RETRIES)
				return;

			if (RestTime.IsSynced)
				OnRemoteSync();
			else
			{
				// After a fresh sync, OnRemoteSync runs one second later.
				RestTime.Sync(() => {
					Timer.Wait(1f).OnComplete(OnRemoteSync).Start();
				});
			}
		}

		static void OnRemoteSync()
		{
			//reset retries, successfully synced
			SYNC_RETRIES = 0;

			//load save time, if it exists
			string st = PlayerPrefs.GetString(TIME_SAVE_KEY);
			if (string.IsNullOrEmpty(st))
			{
				//this is a first time player, start new day and save current time
				RequestNewDay();
				StartClock();
				return;
			}

			//compute the next update interval with how much time is left since last save
			System.DateTime lst = System.Convert.ToDateTime(st);
			// Time passed since the last new day began.
			System.TimeSpan ts = RestTime.Now - lst;
			// With a 24-hour day, a save from 20 hours ago leaves 14400 seconds; one from 30 hours
			// ago gives -21600, which starts a new day.
			SecondsToNextQuests = (ObscuredInt)(int)((QUEST_REFRESH_INTERVAL - ts).TotalSeconds);

			if ((int)SecondsToNextQuests <= 0)
				RequestNewDay();
			else //begin loading current query progress only if it wasnt a new day
				LoadProgress();
			
			StartClock();
		}

		static void OnClockTickUpdate()
		{
			//skip until the schedule is done
			if (newDayHasBeenScheduled)
				return;

			DailyQuestEvent.Emit(DailyQuestEvent.DAILY_QUEST_TIMER_TICK);
			// The tick is emitted before the decrement; from 2 the value goes 1, 0, -1, so the
			// third tick asks for a new day.
			if ((int)(--SecondsToNextQuests) < 0)
				RequestNewDay();
		}

		public static void StartClock()
		{
			// A single timer is created and reused; a later call only starts it again if it has
			// stopped.
			if (clockUpdateTimer == null)
			{
				clockUpdateTimer = Timer.Create(UPDATE_TIMER_INTERVAL, -1)
					.Tag("DailyQuestUpdateTick")
					.OnStep(OnClockTickUpdate)
					.Start();
			}

			if (!clockUpdateTimer.Running)
				clockUpdateTimer.Start();
		}

		public static void RequestNewDay()
		{
			//schedule new day to start once we get to the lobby
			if (ViewManager.IsViewVisible("Lobby") ||
                (ViewManager.IsViewVisible("Race") && !RaceResults.IsVisible))
			{
				if (newDayHasBeenScheduled)
					return;

				newDayHasBeenScheduled = true;
				UIEvent.On(
					"QuestNewDaySchedule",
					"VIEW_SHOWING",
					(UIEvent e) => {

						// The handler stays subscribed until one of these three views shows, then
						// removes itself before starting the day.
						if (e.viewName != "Lobby" &&
							e.viewName != "Home" &&
							e.viewName != "Characters") return; //Characters is in lobby and we dont want this event to remain

						UIEvent.Unsubscribe("QuestNewDaySchedule", "VIEW_SHOWING");
						StartNewDay();
					}
				);
			}
			else
				StartNewDay();
		}

		/// <summary>
		/// The order matters: the countdown and flag reset first, then the start time is saved,
		/// then old quests are cleared so the used ids are empty before one quest is picked per
		/// difficulty, and finally the state is saved and announced.
		/// </summary>
		public static void StartNewDay()
		{
			//refresh timer
			SecondsToNextQuests = (ObscuredInt)(int)DailyQuestController.QUEST_REFRESH_INTERVAL.TotalSeconds;
			newDayHasBeenScheduled = false;

			//save current time
			PlayerPrefs.SetString(TIME_SAVE_KEY, RestTime.Now.ToString());

			ResetAllQuestProgress(); //reset progress
			GetEasy();
			GetMedium();
			GetHard();

			SaveProgress();

			DailyQuestEvent.Emit(DailyQuestEvent.DAILY_QUEST_NEW_DAY_STARTED);
		}

		public static DailyQuest Skip(DailyQuestType type)
		{
			//remove all active queries that match skipped type
			for (int i = DailyQuestController.activeQuests.Count - 1; i >= 0; i--)
			{
				DailyQuest q = DailyQuestController.activeQuests[i];
				if (q.type == type)
					DailyQuestController.activeQuests.Remove(q.Deactivate());
			}

			// The skipped id stays in usedQuestIDS, so Get picks a different quest, or returns
			// null when no other fits.
			DailyQuest quest = Get(type);
			SaveProgress();
			return quest;
		}

		public static DailyQuest GetEasy(string id = "")
		{
			return Get(DailyQuestType.EASY, id);
		}

		public static DailyQuest GetMedium(string id = "")
		{
			return Get(DailyQuestType.MEDIUM, id);
		}

		public static DailyQuest GetHard(string id = "")
		{
			return Get(DailyQuestType.HARD, id);
		}

		public static void ResetAllQuestProgress()
		{
			// Resets each quest in PACK that is active or completed, then forgets the used ids and
			// deactivates and clears the active list.
			DailyQuestMap.ResetDifficulty();
			DailyQuestController.usedQuestIDS.Clear();

			for (int i = 0; i < DailyQuestController.activeQuests.Count; i++)
				DailyQuestController.activeQuests[i].Deactivate();

			DailyQuestController.activeQuests.Clear();
		}

		//return first none completed quest
		public static DailyQuest Get(DailyQuestType type, string id = "", string skipID = "")
		{
			DailyQuest quest = null;

			if (!DailyQuestMap.PACK.ContainsKey(type))
				return quest;

			if (!string.IsNullOrEmpty(id))
			{
				//get specific quest by id
				quest = DailyQuestMap.PACK[type].Find((DailyQuest item) => {
					return item.id == id;
				});

				if (quest == null)
					return null;
			}
			else
			{
				int pLevel = User.Current != null ? (int)User.Current.level : 1;

				//returns all none compelled queries
				System.Collections.Generic.List<DailyQuest> quests = DailyQuestMap.PACK[type].FindAll((DailyQuest item) => {
					return 	!item.completed && 
							item.id != skipID && 
							!DailyQuestController.usedQuestIDS.Contains(item.id) && 
							item.requireLevel <= pLevel;
				});

				if (quests.Count == 0)
					return null;

				//random quest from returned query
				quest = quests[Random.Range(0, quests.Count)];
			}

			// The chosen id is marked used, and the quest is activated only if it is not already
			// in the active list.
			DailyQuestController.usedQuestIDS.Add(quest.id);

			if (!DailyQuestController.activeQuests.Contains(quest))
				DailyQuestController.activeQuests.Add(quest.Activate());
			
			return quest;
		}

		public static void SaveProgress()
		{
			// Progress is stored per user, so nothing is stored while no user is logged in.
			if (User.Current == null)
				return;

			//save exisitng quest ids and types
			string aQuestsStr = string.Empty;
			for (int i = 0; i < DailyQuestController.activeQuests.Count; i++)
			{
				DailyQuest q = DailyQuestController.activeQuests[i].SaveProgress();
				// Builds entries such as "EASY|id1@MEDIUM|id2@", which end with '@'.
				aQuestsStr += q.type.ToString() + '|' + q.id + '@';
			}

			PlayerPrefs.SetString(User.Current.id + "_activeQuests", aQuestsStr);

			//save used quest ids so far
			string sQuestsStr = string.Empty;
			for (int i = 0; i < DailyQuestController.usedQuestIDS.Count; i++)
				sQuestsStr += DailyQuestController.usedQuestIDS[i] + '@';

			PlayerPrefs.SetString(User.Current.id + "_usedQuestIDS", sQuestsStr);
		}

		public static void LoadProgress()
		{
			//reset active quests
			ResetAllQuestProgress();

			//load active quests 
			string aQuestsStr = PlayerPrefs.GetString(User.Current.id + "_activeQuests");
			if (!string.IsNullOrEmpty(aQuestsStr))
			{
				string[] aQuests = aQuestsStr.Split('@');
				for (int i = 0; i < aQuests.Length; i++)
				{
					string[] data = aQuests[i].Split('|');
					// The trailing '@' gives an empty last entry; its single empty field is
					// skipped before data[1] is read.
					if (data.Length == 0 || string.IsNullOrEmpty(data[0]) || string.IsNullOrEmpty(data[1]))
						continue;

					DailyQuest q = Get((DailyQuestType)System.Enum.Parse(typeof(DailyQuestType), data[0]), data[1]);
					if (q != null)
						q.LoadProgress();
				}
			}

			//load used quests until this day
			string sQuestsStr = PlayerPrefs.GetString(User.Current.id + "_usedQuestIDS");
			string[] sQuests = sQuestsStr.Split('@');

			for (int i = 0; i < sQuests.Length; i++)
			{
				// Saved ids are merged with those Get has just added, with no duplicates.
				if (string.IsNullOrEmpty(sQuests[i]) || DailyQuestController.usedQuestIDS.Contains(sQuests[i]))
					continue;

				DailyQuestController.usedQuestIDS.Add(sQuests[i]);
			}
		}

		public static bool AllComplete()
		{
			bool allComplete = true;
			for (int i = 0; i < DailyQuestController.activeQuests.Count; i++)
			{
				if (!DailyQuestController.activeQuests[i].completed)
					return false;
			}
			// An empty active list counts as all complete.
			return allComplete;
		}
	}
}
