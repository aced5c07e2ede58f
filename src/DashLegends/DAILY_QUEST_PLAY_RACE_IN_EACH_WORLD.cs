/*
 * Tracks plays per theme across sessions, storing each count as a quest parameter so it is
 * reloaded on every Register. The displayed progress is the sum of the three play counts. The real
 * progress is the number of themes whose count has reached the target.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_PLAY_RACE_IN_EACH_WORLD : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			// The displayed target covers all three themes, so a target of 2 shows as 6.
			quest.overrideTarget = quest.target * 3;
			int jungle_plays = quest.LoadParam<int>("jungle_plays");
			int egypt_plays = quest.LoadParam<int>("egypt_plays");
			int snow_plays = quest.LoadParam<int>("snow_plays");
			// The completion flags start at 0 on every Register and are set only inside the start
			// handler. Saved counts that are already at the target count again only after the next
			// race start that is not offline practice.
			int jungle_completed = 0;
			int egypt_completed = 0;
			int snow_completed = 0;

			this.On<RaceEvent>("GOT_START_RACE_RPC", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }

				// Each theme's count stops at the target, so extra plays in one world never fill
				// another world's share.
				if (e.theme == LevelTheme.JUNGLE && jungle_plays < quest.target)
				{
					quest.SaveParam("jungle_plays", ++jungle_plays);
				}

				if (e.theme == LevelTheme.EGYPT && egypt_plays < quest.target)
				{
					quest.SaveParam("egypt_plays", ++egypt_plays);
				}


				if (e.theme == LevelTheme.SNOW && snow_plays < quest.target)
				{
					quest.SaveParam("snow_plays", ++snow_plays);
				}

				if (jungle_plays >= quest.target)
				{
					jungle_completed = 1;
				}
				if (egypt_plays >= quest.target)
				{
					egypt_completed = 1;
				}
				if (snow_plays >= quest.target)
				{
					snow_completed = 1;
				}
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// Example with target 2: jungle 2, egypt 1 and snow 0 give overrideProgress 3 of 6
				// and SetProgress(1).
				quest.overrideProgress = jungle_plays + egypt_plays + snow_plays;
				quest.SetProgress(jungle_completed + egypt_completed + snow_completed);
			});
		}
	}
}
