using EltaDex.Utils;
using EltaDex.Misc;

/// <summary>
/// Carries errors of the REST calls; a connection error brings the request along so it can be
/// retried.
/// </summary>
public class ErrorEvent : GameEvent
{
	public const string ERROR_THROWN = "ERROR_THROWN";
	public const string TOO_MANY_REQUESTS = "TOO_MANY_REQUESTS";
	public const string RETRY_ON_CONNECTION_ERROR = "RETRY_ON_CONNECTION_ERROR";
	public const string ERROR_RESPONSE_SOUND = "ERROR_RESPONSE_SOUND";

	public ErrorCode code = ErrorCode.NONE;
	public string message = string.Empty;
	/// <summary>
	/// Null unless the failed request can be sent again.
	/// </summary>
	public HTTPRequestWrapper request;

	public static void Emit(string type, object sender, ErrorCode code, string message, HTTPRequestWrapper request = null)
	{
		GameEvent.Emit<ErrorEvent>(new ErrorEvent() { type = type, sender = sender != null ? sender : typeof(ErrorEvent), code = code, message = message, request = request });
	}
}
