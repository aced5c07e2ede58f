/*
 * Holds string constants for seven league achievements and one global league leaderboard, in a
 * static class so other code refers to them by constant name.
 */
namespace DashLegends
{
	public static class GPGSIds
	{
		public const string achievement_demigod_league = "YOUR_ACHIEVEMENT_DEMIGOD_LEAGUE_ID";
		public const string achievement_gold_league = "YOUR_ACHIEVEMENT_GOLD_LEAGUE_ID";
		public const string achievement_mast_league = "YOUR_ACHIEVEMENT_MAST_LEAGUE_ID";
		public const string achievement_eternal_league = "YOUR_ACHIEVEMENT_ETERNAL_LEAGUE_ID";
		public const string achievement_heroes_league = "YOUR_ACHIEVEMENT_HEROES_LEAGUE_ID";
		/// <summary>
		/// The one leaderboard ID here; every other constant names an achievement.
		/// </summary>
		public const string leaderboard_global_league = "YOUR_LEADERBOARD_GLOBAL_LEAGUE_ID";
		public const string achievement_supreme_league = "YOUR_ACHIEVEMENT_SUPREME_LEAGUE_ID";
		public const string achievement_silver_league = "YOUR_ACHIEVEMENT_SILVER_LEAGUE_ID";
	}
}
