/*
 * A game event that carries a REST response's JSON text and error code. Emit hides the base Emit,
 * with the sender defaulting to the RestAPIEvent type and the error to SUCCESS.
 */
using EltaDex.Misc;
using EltaDex.Utils;

public class RestAPIEvent : GameEvent {

  public static string AUTH_REQUEST_RESOLVED = "AUTH_REQUEST_RESOLVED";

  public string json;
  public ErrorCode error;

  new public static void Emit( string type, object sender = null, string json = "", ErrorCode error = ErrorCode.SUCCESS ) {
    Emit<RestAPIEvent>( new RestAPIEvent { type = type, sender = sender != null ? sender : typeof( RestAPIEvent ), json = json, error = error } );
  }
}
