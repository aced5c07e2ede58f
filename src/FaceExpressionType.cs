/// <summary>
/// Five face expressions; HAPPY is zero and therefore the default value.
/// </summary>
public enum FaceExpressionType
{
    HAPPY,
	EVIL,
	DEAD,
	IDLE,
	CONFIDENT
}
