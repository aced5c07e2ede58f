/// <summary>
/// Platform movement directions and three speed tiers, each defaulting to its first member.
/// </summary>
public enum MovingPlatformType
{
	VERTICAL,
	HORIZONTAL,
	DIAGONAL
}

public enum MovingPlatformSpeed
{
	SLOW,
	FAST,
	VERYFAST
}
