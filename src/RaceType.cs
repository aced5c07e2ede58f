public enum RaceType
{
	/// <summary>
	/// NONE is -1, so default(RaceType) is OFFLINE_PRACTICE, not NONE.
	/// </summary>
	NONE = -1,
	OFFLINE_PRACTICE = 0,
	RACE = 1,
	FRIEND_RACE = 2,
	SINGLE_USER = 3  // No competition and just do my best when playing solo
}
