/*
 * Adds one to quest progress when first place is reached in a race that is not offline practice
 * and no MOUNTED_PET event has come in during it. The captured counter is cleared by RACE_STARTED,
 * and ON_FIRST_PLACE checks that it is still zero.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITHOUT_PET : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			
			int spawns = 0;
			
			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                spawns = 0;	
            });

			this.On<PlayerEvent>("MOUNTED_PET", delegate (PlayerEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				spawns++;
			});


			this.On<UserEvent>("ON_FIRST_PLACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				if (spawns == 0)
				{
					quest.AddProgress(1);
				}	
			});
		}
	}
}
