/// <summary>
/// Explicit platform codes from zero to two, with NONE set to zero.
/// </summary>
public enum PlatformTarget
{
	NONE= 0,
	IOS = 1,
	ANDROID = 2
}
