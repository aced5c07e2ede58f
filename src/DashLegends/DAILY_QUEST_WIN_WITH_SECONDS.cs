/*
 * Credits the full target when the local character finishes with finishIndex 0, in a race that is
 * not offline practice, at a time no greater than the target. With target 90, a time of 85 adds
 * 90.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_WIN_WITH_SECONDS : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			quest.IsSingleAttemptQuest = true;
			
			
			this.On<RaceEvent>("PLAYER_FINISHED_TIME", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				if (e.character == RaceWorld.LocalCharacter && e.finishIndex == 0 && 
				e.time <= quest.target)
				{
					quest.AddProgress(quest.target);
				}	
			});
		}
	}
}
