using System;

namespace DashLegends
{
	/// <summary>
	/// Achievement reward type.
	/// </summary>
	[Serializable]
	public enum AchievementRewardType
	{
		/// <summary>
		/// Only XP is numbered; inserting a member shifts every value after it.
		/// </summary>
		XP = 0, 
		REWARD, 
		COINS, 
		DIAMONDS
	}
}
