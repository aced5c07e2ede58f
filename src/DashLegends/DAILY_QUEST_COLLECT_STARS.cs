/*
 * Sums the star amounts given during a race and adds the total as progress when a real race
 * finishes, then clears it.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_COLLECT_STARS : DailyQuestTrigger
	{
		public override void Register()
		{
			int starsCollected = 0;

			this.UnsubscribeAll();
			this.On(
				"RACE_STARTED",
				(RaceEvent e) => {
					starsCollected = 0;
				}
			);

			this.On(
				SkillEvent.ON_GIVE_STARS,
				(SkillEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					// Each amount is cut to an int as it arrives, so 1.5 stars counts as 1.
					starsCollected += (int)e.amount;
				}
			);

			this.On(
				"ON_FINISHED_RACE",
				(UserEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					quest.AddProgress(starsCollected);
					starsCollected = 0;
				}
			);
		}
	}
}
