/*
 * Adds one to quest progress when first place is reached in a race that is not offline practice
 * and the local character has made no kill in it. Kills are kept in a captured counter that
 * RACE_STARTED clears, and ON_FIRST_PLACE checks that it is still zero.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITHOUT_KILLS : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			
			int kills = 0;
			
			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                kills = 0;	
            });

			this.On<PlayerEvent>("PERFORM_KILL", delegate (PlayerEvent e)
			{
				if (e.character != RaceWorld.LocalCharacter || NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
				{
					return;
				}
				kills++;
			});


			this.On<UserEvent>("ON_FIRST_PLACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				if (kills == 0)
				{
					quest.AddProgress(1);
				}
			});
		}
	}
}
