namespace DashLegends
{
	/// <summary>
	/// Notification popup type.
	/// </summary>
	public enum NotificationPopupType
	{
		/// <summary>
		/// Values run 0 to 3 in order; LEVEL is what an unset field holds.
		/// </summary>
		LEVEL, 
		LEAGUE, 
		ACHIEVEMENT,
		CLOSE_TO_LEVEL
	}
}
