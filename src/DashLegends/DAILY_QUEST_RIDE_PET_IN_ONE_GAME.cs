/*
 * Counts the local character's ON_PET_CAST events within one race that is not offline practice.
 * The quest gets credit only if that single race reaches the target. The counter is shared by the
 * three handlers and is reset at each race start.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_RIDE_PET_IN_ONE_GAME : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			quest.IsSingleAttemptQuest = true;
			int rides = 0;

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				rides = 0;
            });


			this.On<SkillEvent>(SkillEvent.ON_PET_CAST, delegate (SkillEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				if (e.character != RaceWorld.LocalCharacter)
				{
					return;
				}

				rides++;
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// The whole ride count is added. With target 3, four rides add 4, while two rides
				// add nothing.
				if (rides >= quest.target)
				{
					quest.AddProgress(rides);
				}
			});
		}
	}
}
