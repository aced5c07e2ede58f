namespace DashLegends
{
	/// <summary>
	/// User data keys
	/// </summary>
	public enum UserdataKeys
	{
		/// <summary>
		/// Numbers follow declaration order from 0; inserting a key renumbers every key after it.
		/// </summary>
		id = 0,
		email,
		league_id,
		league_points,
		level,
		xp,
		weapon_levels,
		game_stats,
		inventory,
		pet_id,
		username,
		password,
		analytics,
		registered
	}
}
