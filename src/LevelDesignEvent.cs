using EltaDex.Utils;
using DashLegends;

/// <summary>
/// Announces level objects to the sound and particle maps: creation, triggers and state changes.
/// The sender is the level object itself (its Transform, GameObject or component).
/// </summary>
public class LevelDesignEvent : GameEvent
{
	public float timePeriod;
	public string platformType;
	public LevelTheme theme;

	public static void Emit(string type, object sender = null, float timePeriod = 0f, string platformType = null, LevelTheme theme = LevelTheme.NONE)
	{
		GameEvent.Emit<LevelDesignEvent>(new LevelDesignEvent() { type = type, sender = sender != null ? sender : typeof(LevelDesignEvent), timePeriod = timePeriod, platformType = platformType, theme = theme });
	}
}
