using System;

namespace DashLegends
{
	/// <summary>
	/// Achievement event, published on gameplay actions
	/// </summary>
	[Serializable]
	public enum AchievementEvent
	{
		/// <summary>
		/// Values are set explicitly, and a serialized enum is stored as its number, so renumbering
		/// changes what saved data means.
		/// </summary>
		PERFORM_KILL = 0,
		GET_STARS = 1,
		GET_FIRST_PLACE = 2,
		ENTER_NEW_LEAGUE = 3,
		RIDE_PET = 4,
		PLAY_RACE = 5,
		DIE = 6,
		JUMP = 7,
		USE_WEAPON_ULTIMATE = 8,
		STUN_MASTER = 9
	}
}
