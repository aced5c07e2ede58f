/*
 * Counts MOUNTED_PET events during races that are not offline practice, and adds the count to
 * quest progress when the race finishes. Each such event adds one to the shared counter, and
 * RACE_STARTED sets the counter back to zero.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_SUMMON_PET : DailyQuestTrigger	
	{
		public override void Register()
		{
			int spawns = 0;
			this.UnsubscribeAll();
			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
			{
				spawns =0;
			});

			this.On<PlayerEvent>("MOUNTED_PET", delegate (PlayerEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				spawns++;
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }

				quest.AddProgress(spawns);
			});
		}
	}
}
