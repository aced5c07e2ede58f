using EltaDex.Utils;

/// <summary>
/// Tells when an actor dialog opens and closes; the sender is the dialog view.
/// </summary>
public class ActorDialogEvent : GameEvent
{
	public const string DIALOG_OPEN = "DIALOG_OPEN";
	public const string DIALOG_CLOSE = "DIALOG_CLOSE";

	public static void Emit(string type, object sender = null)
	{
		GameEvent.Emit<ActorDialogEvent>(new ActorDialogEvent() { type = type, sender = sender != null ? sender : typeof(ActorDialogEvent) });
	}
}
