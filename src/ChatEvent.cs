/*
 * Builds and dispatches chat events carrying a ChatMessageModel, using the ChatEvent type itself
 * as sender when the caller passes none.
 */
using EltaDex.Utils;

public class ChatEvent : GameEvent
{
	public const string MESSAGE_RECEIVED = "MESSAGE_RECEIVED";
	public const string UNREAD_MESSAGE_NOTIFICATION = "UNREAD_MESSAGE_NOTIFICATION";

	public ChatMessageModel model;
	
	public static void Emit(string type, object sender = null, ChatMessageModel model = null)
	{
		Emit<ChatEvent> (new ChatEvent() {type = type, model = model, sender = sender != null ? sender : typeof(ChatEvent)});
	}
}
