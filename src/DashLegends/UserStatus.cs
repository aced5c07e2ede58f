namespace DashLegends
{
	/// <summary>
	/// Last online status of a user
	/// </summary>
	public enum UserStatus
	{
		/// <summary>
		/// ANY is -1, so it stays outside the statuses 0 to 2.
		/// </summary>
		ANY = -1,
		OFFLINE = 0,
		ONLINE = 1,
		RACING = 2
	}
}
