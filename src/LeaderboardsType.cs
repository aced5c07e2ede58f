/// <summary>
/// Two leaderboard views; TOP10 is zero and therefore the default value.
/// </summary>
public enum LeaderboardsType
{
	TOP10,
	FRIENDS
}
