/*
 * Counts how often the local character is killed during a race and adds that count as progress
 * when a real race finishes.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_GET_KILLED : DailyQuestTrigger
	{
		public override void Register()
		{
			int deaths = 0;

			this.UnsubscribeAll();
			this.On(
				"RACE_STARTED",
				(RaceEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					deaths = 0;
				}
			);

			this.On(
				"PLAYER_KILLED_BY",
				(PlayerEvent e) => {
					if (e.character != RaceWorld.LocalCharacter || NetworkManager.raceType == RaceType.NONE)
						return;

					// A death credited to the player's own username does not count.
					if (e.KilledByUsername == RaceWorld.LocalCharacter.Username)
						return;
					
					deaths++;
				}
			);

			this.On(
				"ON_FINISHED_RACE",
				(UserEvent e) => {

					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					// deaths is not cleared here; only the next race start resets it.
					quest.AddProgress(deaths);
				}
			);

		}
	}
}
