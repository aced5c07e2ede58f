/*
 * Credits the quest when first place comes in a race that is not offline practice, after the local
 * character has died at least the target number of times in it. The deaths counter is shared by
 * the handlers and cleared at each race start.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITH_DYING : DailyQuestTrigger	
	{
		public override void Register()
		{
			quest.IsSingleAttemptQuest = true;
			this.UnsubscribeAll();
			
			int deaths = 0;
			
			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                deaths = 0;	
            });

			this.On<PlayerEvent>("PLAYER_DIED", delegate (PlayerEvent e)
			{
				if (e.character != RaceWorld.LocalCharacter || NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
				{
					return;
				}
				deaths++;
			});


			this.On<UserEvent>("ON_FIRST_PLACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// The added amount is the death count. With target 2, three deaths add 3, and one
				// death adds nothing.
				if (deaths >= quest.target)
				{
					quest.AddProgress(deaths);
				}	
			});
		}
	}
}
