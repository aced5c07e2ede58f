/// <summary>
/// Three-state flag in which NOTSET is zero and therefore the default value.
/// </summary>
public enum BotShouldUseSkill
{
	NOTSET,
	YES,
	NO
}
