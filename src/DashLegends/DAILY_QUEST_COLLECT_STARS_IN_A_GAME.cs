/*
 * Counts the local player's stars within one race, from given stars and from
 * TARGET_COLLECTABLE_STAR events, and reports the race total on finish. The quest is flagged as
 * single-attempt before any handler is added.
 */
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class DAILY_QUEST_COLLECT_STARS_IN_A_GAME : DailyQuestTrigger
	{
		public override void Register()
		{
			quest.IsSingleAttemptQuest = true;

			float starsCollected = 0f;

			this.UnsubscribeAll();
			this.On(
				"RACE_STARTED",
				(RaceEvent e) => {
					starsCollected = 0f;
				}
			);

			this.On(
				SkillEvent.ON_GIVE_STARS,
				(SkillEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					starsCollected += e.amount;
				}
			);

			this.On(
				"TARGET_COLLECTABLE_STAR",
				(PlayerEvent e) => {
					if (e.character != RaceWorld.LocalCharacter || NetworkManager.raceType == RaceType.NONE)
						return;
					
					starsCollected++;
				}
			);

			this.On(
				"ON_FINISHED_RACE",
				(UserEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					// The float total is cut to an int only here, so fractions can add up: 0.5 +
					// 0.5 + 1 gives 2.
					quest.AddProgress((int)starsCollected);
					starsCollected = 0f;
				}
			);
		}
	}
}
