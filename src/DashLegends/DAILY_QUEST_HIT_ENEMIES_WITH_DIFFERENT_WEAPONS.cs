using System.Collections.Generic;
using EltaDex.Utils;
using UnityEngine;

namespace DashLegends
{
	public class DAILY_QUEST_HIT_ENEMIES_WITH_DIFFERENT_WEAPONS : DailyQuestTrigger
	{
		public override void Register()
		{
			this.UnsubscribeAll();

			// Weapons already recorded on earlier days are reloaded so they are not counted again.
			List<string> weapons = new List<string>();
			int numSavedWeapons 	= quest.LoadParam<int>("numSavedWeapons");
			for (int i = 0; i < numSavedWeapons; i++)
				weapons.Add(quest.LoadParam<string>("weapon" + i));

			int newWeapons = 0;
			this.On(
				"RACE_STARTED",
				(RaceEvent e) => {

					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					// newWeapons sets the progress for this race.
					newWeapons = 0;
				}
			);

			this.On(
				SkillEvent.ON_WEAPON_HITS_PLAYER,
				(SkillEvent e) => {

					// Only counts hits the local player makes on someone else.
					if (NetworkManager.raceType == RaceType.NONE || e.target == RaceWorld.LocalCharacter.gameObject || e.caster != RaceWorld.LocalCharacter.gameObject)
						return;
					
					if (!weapons.Contains(e.weapon))
					{
						weapons.Add(e.weapon);
						// Saved slots are numbered by the weapon's position in the full list,
						// so earlier slots are kept.
						quest.SaveParam<string>("weapon" + (weapons.Count - 1), e.weapon);

						newWeapons++;
						// numSavedWeapons is set to the total count of recorded weapons.
						quest.SaveParam<int>("numSavedWeapons", weapons.Count);
					}
				}
			);

			this.On(
				"ON_FINISHED_RACE",
				(UserEvent e) => {
					if (NetworkManager.raceType == RaceType.NONE)
						return;
					
					quest.AddProgress(newWeapons);
				}
			);
		}
	}
}
