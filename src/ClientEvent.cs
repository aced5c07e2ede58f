using EltaDex.Utils;
using EltaDex.Misc;

/// <summary>
/// Carries app-level notifications: boot progress, online state, login, social linking and
/// language changes.
/// </summary>
public class ClientEvent : GameEvent
{
	public const string LOADING_PROGRESS = "LOADING_PROGRESS";
	public const string ONLINE_MODE = "ONLINE_MODE";
	public const string OFFLINE_MODE = "OFFLINE_MODE";
	public const string USER_LOGIN_SUCCESS = "USER_LOGIN_SUCCESS";
	public const string USER_LOGIN_ERROR = "USER_LOGIN_ERROR";
	public const string USER_DATA_UPDATED_AFTER_LOGIN = "USER_DATA_UPDATED_AFTER_LOGIN";
	public const string USER_LOGOUT = "USER_LOGOUT";
	public const string SOCIAL_USER_LINKED = "SOCIAL_USER_LINKED";
	public const string LANGUAGE_CHANGE = "LANGUAGE_CHANGE";
	public const string APP_IS_QUITING = "APP_IS_QUITING";

	/// <summary>
	/// The payloads depend on the event type, e.g. LOADING_PROGRESS gives the progress as a float
	/// and a status text.
	/// </summary>
	public object eventParam1;
	public object eventParam2;
	/// <summary>
	/// ErrorCode.NONE means no error was reported.
	/// </summary>
	public ErrorCode errorCode = ErrorCode.NONE;

	public static void Emit(string type, object sender = null, object eventParam1 = null, object eventParam2 = null, ErrorCode error = ErrorCode.NONE)
	{
		GameEvent.Emit<ClientEvent>(new ClientEvent() { type = type, sender = sender != null ? sender : typeof(ClientEvent), eventParam1 = eventParam1, eventParam2 = eventParam2, errorCode = error });
	}
}
