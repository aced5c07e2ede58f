/*
 * Adds one to quest progress for each Jungle-themed race that is not offline practice. The start
 * handler sets a 0-or-1 flag from the race theme, and the finish handler adds that flag.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_PLAY_RACE_IN_JUNGLE : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			int plays = 0;
			this.On<RaceEvent>("GOT_START_RACE_RPC", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// Resetting first keeps an earlier Jungle race from counting again when the next
				// race has another theme.
				plays = 0;
				if (e.theme == LevelTheme.JUNGLE)
				{
					plays = 1;
				}
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(plays);
			});
		}
	}
}
