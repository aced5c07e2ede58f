/*
 * Counts reflected projectiles and deflected attacks whose caster is the local player, skipping
 * events with the obstacle weapon. The count is added to progress when a race that is not offline
 * practice finishes.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_SURVIVE_ATTACKS : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			int survived = 0;

			this.On<SkillEvent>(new string[] {SkillEvent.ON_REFLECTED_PROJECTILE, SkillEvent.ON_PLAYER_DEFLECTED_ATTACK}, delegate (SkillEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE ||  e.caster != Character.LocalPlayer)
				{
					return; 
				}
				if (e.weapon == SkillConstants.WEAPON_OBSTACLE)
				{ 
					return;
				}
				survived++;
				
			});

			this.On<UserEvent>("ON_FINISHED_RACE", delegate (UserEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				quest.AddProgress(survived);
				// There is no RACE_STARTED handler here, so this reset after crediting is what
				// stops one race's count from being added again.
				survived = 0;
			});
		}
	}
}
