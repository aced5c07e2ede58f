/// <summary>
/// Four UI transition directions; TOP is zero and therefore the default.
/// </summary>
public enum UITransitionDirection
{
	TOP,
	BOTTOM,
	LEFT,
	RIGHT
}
