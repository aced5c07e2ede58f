/// <summary>
/// Three bot difficulty levels; EASY is zero, so it is the default.
/// </summary>
public enum BotDifficulty
{
	EASY,
	MEDIUM,
	HARD
}
