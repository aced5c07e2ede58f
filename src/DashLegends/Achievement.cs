/*
 * Tracks one achievement: a progress count stored as an ObscuredInt and an ordered list of levels
 * that each resolve against it. SetProgress and FromRemoteData both end in ResolveLevels, which
 * updates the levels and the completed flag. GetRewardInfo and GetRewardType show the first
 * completed but unclaimed level, or else the first level not completed. lastLevelInfoTemplate is
 * state that carries over between GetInfo calls, and AsRemoteData and FromRemoteData move the id,
 * progress and last claimed level to and from remote data.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using EltaDex.Utils;
using UnityEngine;
using System;

namespace DashLegends
{
	[Serializable]
	public class Achievement
	{
		public string id;
		public ObscuredInt progress;
		[HideInInspector]
		public int last_claimed_level;
		public string title = "New Achievement";
		public List<AchievementLevel> levels = new List<AchievementLevel>();
		public AchievementEvent eventTrigger;
		public bool completed;

		public bool collapse;

		private string lastLevelInfoTemplate = string.Empty;

		#region public

		public void SetProgress(int value)
		{
			this.progress = (ObscuredInt)value;

			ResolveLevels();
		}

		public void Reset()
		{
			this.progress = 0;
			this.completed = false;

			foreach (AchievementLevel level in this.levels)
			{
				// Each level gets its parent back-reference set before it is reset.
				level.parent = this;

				level.Reset();
			}

			this.last_claimed_level = 0;
		}

		public void ResolveLevels()
		{
			// The count covers only levels already completed before this pass, so a level that
			// Resolve completes now is counted on a later call. With no levels the count is 0,
			// which equals the count of 0 levels, so the achievement is marked completed.
			int numberOfClaimedLevels = 0;

			for (int i = 0; i < this.levels.Count; i++)
			{
				AchievementLevel level = this.levels[i];

				if (level.completed)
				{
					numberOfClaimedLevels++;

					continue;
				}

				level.Resolve((int)this.progress);
			}

			this.completed = ( numberOfClaimedLevels == this.levels.Count );
		}

		public string GetTitle() {
			return L.T(title);
		}

		public string GetInfo()
		{
			string info = string.Empty;

			// Walks the levels in order and updates the template whenever a level has non-default
			// info, so later levels reuse the nearest earlier custom template, localized through
			// L.T. Returns the info of the first unclaimed level, or of the last level if all are
			// claimed, and an empty string when there are no levels.
			for (int i = 0; i < this.levels.Count; ++i)
			{
				info = this.levels[i].GetInfo(this.lastLevelInfoTemplate);

				if(this.levels[i].info != AchievementLevel.DEFAULT_INFO)
				{
					this.lastLevelInfoTemplate = this.levels[i].info;
					this.lastLevelInfoTemplate = L.T(this.lastLevelInfoTemplate);
				}

				if (!this.levels[i].claimed)
				{
					info = this.levels[i].GetInfo(this.lastLevelInfoTemplate);

					break;
				}
			}

			return info;
		}


		// Returns the first not completed achievement level
		public AchievementLevel GetActiveLevel()
		{
			for (int i = 0; i < this.levels.Count; ++i)
			{
				if (this.levels[i].completed) continue;
				
				return this.levels[i];
			}

			return null;
		}

		public AchievementLevel GetClaimLevel()
		{
			for (int i = 0; i < this.levels.Count; ++i)
			{
				if (!this.levels[i].claimed && this.levels[i].completed)
				{
					return this.levels[i];
				}
			}

			return null;
		}

		public string GetRewardInfo()
		{
			string info = string.Empty;

			AchievementLevel level = GetClaimLevel();

			if (level == null) level = GetActiveLevel();

			if (level != null) info = level.GetRewardInfo();

			return info;
		}

		public string GetRewardType()
		{
			string rewardType = string.Empty;

			AchievementLevel level = GetClaimLevel();

			if (level == null) level = GetActiveLevel();

			if (level != null) rewardType = level.GetRewardType();

			return rewardType;
		}

		public int CompletedLevelsCount()
		{
			int count = 0;

			for (int i = 0; i < this.levels.Count; ++i)
			{
				if (this.levels[i].claimed && this.levels[i].completed)
				{
					++count;
				}
			}

			return count;
		}

		public void ClaimLevels(int threshold, bool applyRewards = false)
		{
			// Marks the first threshold levels as claimed and completed, with threshold clamped to
			// the list length. A threshold of zero or less claims nothing.
			if (threshold > this.levels.Count) threshold = this.levels.Count;

			for (int i = 0; i < threshold; ++i)
			{
				AchievementLevel level = this.levels[i];

				level.claimed = true;
				level.completed = true;

				if (applyRewards)
				{
					foreach (AchievementReward reward in level.rewards)
					{
						reward.Apply();
					}
				}
			}
		}

		// Ready it for remote datasets
		public object AsRemoteData()
		{
			return new {
				i = this.id,
				v = (int)this.progress,
				l =  this.last_claimed_level,
			};
		}

		// Sync
		public void FromRemoteData(Achievement item)
		{
			this.id = item.id;

			this.progress = item.progress;

			this.last_claimed_level = item.last_claimed_level;

			// Restores the claimed levels without applying their rewards, then resolves the
			// remaining levels against the synced progress.
			this.ClaimLevels(this.last_claimed_level);
			this.ResolveLevels();
		}

		#endregion
	}
}
