/*
 * Counts ON_LOCAL_PLAYER_EQUIP_CARD events in each race that is not offline practice, and adds the
 * count to quest progress when the race finishes. The shared counter is reset at race start,
 * except in offline practice, where no event is counted anyway.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_USE_CARDS : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			int usedCards = 0;	

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				usedCards = 0;
			});

			this.On<SkillEvent>(SkillEvent.ON_LOCAL_PLAYER_EQUIP_CARD, delegate (SkillEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				// Each event adds one, so equipping the same card more than once raises the count
				// each time.
				usedCards++;
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(usedCards);
			});
		}
	}
}
