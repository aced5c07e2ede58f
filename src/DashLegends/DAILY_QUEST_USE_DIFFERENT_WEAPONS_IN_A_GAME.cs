/*
 * Counts the local player's uses of six listed skills within one race that is not offline
 * practice. The quest gets credit only if that single race reaches the target. The shared counter
 * is reset at each race start.
 */
using System.Collections.Generic;
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_USE_DIFFERENT_WEAPONS_IN_A_GAME : DailyQuestTrigger
	{
		public override void Register()
		{
			quest.IsSingleAttemptQuest = true;
			this.UnsubscribeAll();
			List<string> weapons = new List<string>() { "skill_bolas", "skill_glaive", "skill_homing_arrow", "skill_pressure_mine", "skill_time_bomb",
                    "skill_hunting_trap"};
			int useWeapons = 0;

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				useWeapons = 0;
			});

			this.On<SkillEvent>(SkillEvent.ON_LOCAL_PLAYER_USE_SKILL, delegate (SkillEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// Skills outside the list are ignored. Every use of a listed skill adds one, so
				// repeating the same skill also raises the count.
				if (!weapons.Contains(e.skill))
				{
					return;
				}

				useWeapons++;
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
				{
					return;
				}
				// The full count is added. With target 3, five uses add 5, while two uses add
				// nothing.
				if (useWeapons >= quest.target)
				{
					quest.AddProgress(useWeapons);
				}
			});
		}
	}
}
