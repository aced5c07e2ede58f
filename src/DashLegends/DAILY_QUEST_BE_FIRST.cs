/*
 * Counts ON_FIRST_PLACE events since the latest RACE_STARTED and adds that count as progress when
 * a real race finishes.
 */
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class DAILY_QUEST_BE_FIRST : DailyQuestTrigger
	{
		public override void Register()
		{
			// The three handlers share this captured counter; finishing does not clear it, only
			// the next race start does.
			int firstPlace = 0;

			this.UnsubscribeAll();
			this.On(
				"RACE_STARTED",
				(RaceEvent e) => {
					firstPlace = 0;
				}
			);

			this.On(
				"ON_FIRST_PLACE",
				(UserEvent e) => {
					firstPlace++;
				}
			);

			this.On(
				"ON_FINISHED_RACE",
				(UserEvent e) => {
					// Outside a race (RaceType.NONE) no progress is added.
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					quest.AddProgress(firstPlace);
				}
			);
		}
	}
}
