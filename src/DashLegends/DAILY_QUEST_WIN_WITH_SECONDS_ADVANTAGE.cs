/*
 * Credits the quest when the local character finishes with index 0 and another racer then finishes
 * at least the target time later. This applies only to races that are not offline practice. The
 * local finish time is kept in a captured variable.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITH_SECONDS_ADVANTAGE : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			quest.IsSingleAttemptQuest = true;
			// -1 means the local finish time is not yet known; RACE_STARTED sets it back each
			// race.
			float localPlayerFinishTime = -1;
			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                localPlayerFinishTime = -1f;
            });

			this.On<RaceEvent>("PLAYER_FINISHED_TIME", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				if (e.character == RaceWorld.LocalCharacter && e.finishIndex == 0)
				{
					localPlayerFinishTime = e.time; 
				}
				// This needs the local time already stored and an event from a non-local racer, so
				// the local player's own finish event never reaches the comparison.
				if (localPlayerFinishTime != -1 && e.character!= RaceWorld.LocalCharacter
				&& e.finishIndex>=1)
				{
					// Example: a local time of 60 and a later finisher at 66.2 give a diff of 6.2,
					// which meets a target of 5.
					float diff = e.time - localPlayerFinishTime;
					if (diff >= quest.target)
					{
						quest.AddProgress(quest.target);
						RaceEvent.Emit("SHOW_NEXT_PROGRESS_SCREEN");
					}
				}
			});
		}
	}
}
