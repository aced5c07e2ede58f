namespace DashLegends
{
	/// <summary>
	/// Status between two friend social users
	/// </summary>
	public enum UserFriendState
	{
		/// <summary>
		/// ANY and NONE are negative, so they never collide with the states 0 to 2.
		/// </summary>
		ANY = -2,
		NONE = -1,
		WAITING_ANSWER = 0,
		WAITING_APPROVE = 1,
		FRIENDS = 2
	}
}
