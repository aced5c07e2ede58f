/*
 * Counts the local character's kills of targets whose InventoryID is in a fixed list. The count is
 * added to quest progress when a race that is not offline practice finishes, and RACE_STARTED
 * resets the shared captured counter.
 */
using System.Collections.Generic;
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_KILL_EGYPT_HEROES : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			List<string> heroes = new List<string>() { "cleo", "imhotep", "anubis" };
			int kills = 0;

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
			{
				kills = 0;
			});

			this.On<PlayerEvent>("PERFORM_KILL", delegate (PlayerEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE || e.character != RaceWorld.LocalCharacter)
				{
					return; 
				}

				// List<string>.Contains uses default string equality, so the match is exact and
				// case-sensitive; every other target is ignored.
				if (!heroes.Contains(e.targetCharacter.InventoryID))
				{
					return;
				}

				kills++;		
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(kills);
			});
		}
	}
}
