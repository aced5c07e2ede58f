/*
 * Credits the quest when first place comes in a race that is not offline practice, after the local
 * character has made at least the target number of kills in it. The kills counter is shared by the
 * handlers and cleared at each race start.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITH_KILLS : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			
			int kills = 0;
			quest.IsSingleAttemptQuest = true;
			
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
				// The credit stops at the target. With target 3, five kills add 3, and two kills
				// add nothing.
				if (kills >= quest.target)
				{
					quest.AddProgress(quest.target);
				}
			});
		}
	}
}
