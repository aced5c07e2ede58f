/*
 * Counts the local character's kills in each race that is not offline practice, and adds that
 * count to quest progress when the race finishes. All three handlers share one captured counter,
 * and RACE_STARTED sets it back to zero so each race starts fresh.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_KILLS : DailyQuestTrigger	
	{
		public override void Register()
		{
			// Because this local is captured by the lambdas below, it lives on after Register
			// returns. Each new call to Register creates a fresh counter.
			int kills = 0;
			this.UnsubscribeAll();

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
			{
				kills = 0;
			});

			this.On<PlayerEvent>("PERFORM_KILL", delegate (PlayerEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE || e.character != RaceWorld.LocalCharacter)
				{
					return; 
				}
				kills++;	
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(kills);
			});
		}
	}
}
