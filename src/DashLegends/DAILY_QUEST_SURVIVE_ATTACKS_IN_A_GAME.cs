/*
 * Counts reflected projectiles and deflected attacks whose caster is the local player during one
 * race. The quest gets credit only when that single race, if it is not offline practice, reaches
 * the target. The counter is reset at race start.
 */
using EltaDex.Utils;

namespace DashLegends
{
	public class DAILY_QUEST_SURVIVE_ATTACKS_IN_A_GAME : DailyQuestTrigger	
	{
		public override void Register()
		{
			this.UnsubscribeAll();
			quest.IsSingleAttemptQuest = true;
			int survived = 0;

			this.On<RaceEvent>("RACE_STARTED", delegate (RaceEvent e)
            {
                if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE)
                {
                    return;
                }
				survived = 0;
            });

			this.On<SkillEvent>(new string[] {SkillEvent.ON_REFLECTED_PROJECTILE, SkillEvent.ON_PLAYER_DEFLECTED_ATTACK}, delegate (SkillEvent e)
			{
				if (NetworkManager.raceType == RaceType.OFFLINE_PRACTICE ||  e.caster != Character.LocalPlayer)
				{
					return; 
				}
				// Events whose weapon equals the obstacle constant do not count toward the total.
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
				// The credit is always the target, not the count. With target 5, seven survived
				// attacks add 5.
				if (survived >= quest.target)
				{
					quest.AddProgress(quest.target);
				}
			});
		}
	}
}
