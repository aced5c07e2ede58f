using EltaDex.Utils;

/// <summary>
/// Raised when an animation reaches an action (hands, steps, landing, mounting). The type is the
/// AnimationActionEventTypes name, and the sender is the animated object.
/// </summary>
public class AnimationActionEvent : GameEvent
{
	public bool playPositional;

	public static void Emit(string type, object sender, bool playPositional)
	{
		GameEvent.Emit<AnimationActionEvent>(new AnimationActionEvent() { type = type, sender = sender != null ? sender : typeof(AnimationActionEvent), playPositional = playPositional });
	}

	public static string TypeToString(int type)
	{
		return ((AnimationActionEventTypes)type).ToString();
	}
}
