/*
 * Adds one to quest progress for each finished race that is not offline practice; no state is kept
 * between races.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_PLAY_RACE : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(1);
			});
		}
	}
}
