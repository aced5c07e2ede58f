/*
 * Tracks whether the game is online and, while it is offline, polls the REST connection only while
 * the Home view is visible. Init subscribes once to view show and hide events under one shared
 * tag. Showing Home starts a repeating unique timer that calls CheckConnection, and hiding Home
 * stops it. CheckConnection sets Globals.IsOnline from the request result, emits ONLINE_MODE or
 * OFFLINE_MODE, and stops polling once the server answers. IsChecking keeps a new request from
 * starting while one is still pending.
 */
using EltaDex.Misc;
using EltaDex.Utils;

public class ConnectionIntegrity  {
  public const string timerTag = "ConnectionIntegrity";
  public static bool RevertToOffline = false; // Specifies if the application should revert back to offline.

  public static void Init() {

    if ( IsInitialized ) {
			return;
    }
    
    IsInitialized = true;

    InitEvents();
  }

  public static void InitEvents() {

    // Removing every handler under the tag first means that calling InitEvents again does not
    // register duplicate handlers.
    GameEvent.UnsubscribeAll( timerTag );

    GameEvent.On<UIEvent>( timerTag, "VIEW_SHOWING", (e) => {
      if ( Globals.IsOnline ) return;
      
      if ( e.viewName == "Home" ) {
        StartPolling();
      }
    });

    GameEvent.On<UIEvent>( timerTag, "VIEW_HIDING", (e) => {
      if ( Globals.IsOnline ) return;
    
      if ( e.viewName == "Home" ) {
        StopPolling();
      }
    });
  }

  public static void StartPolling() {

    // A repeat count of -1 keeps the timer repeating until it is stopped. Unique, combined with the
    // tag, keeps repeated Home showings from starting more than one poll.
    Timer.Create( Globals.CONNECTION_POLL_TIME, 
      repeat: -1
    )
    .Tag( timerTag )
    .Unique()
    .OnStep( new System.Action(CheckConnection) )
    .Start();
  }

  public static void StopPolling() {

    Timer.Stop( timerTag );
  }

  public static bool IsOnlineWithDialog() {

    if ( Globals.IsOnline ) return true;

    ViewManager.ShowNotificationDialog( L.T( "dialog_no_connection" ), "OK" );
    return false;
  }

  public static bool IsOnline() {
    return Globals.IsOnline;
  }

  public static bool IsInitialized = false;
  public static bool IsChecking = false;
  public static void CheckConnection() {
    // IsInitialized guards Init, so the event subscriptions are made only on the first call.
    Init();

    if ( Globals.IsOnline || IsChecking ) return;

    IsChecking = true;

    RestAPI.CheckRestConnection( (success) => {

      IsChecking = false;

      Globals.IsOnline = true;
      ClientEvent.Emit( "ONLINE_MODE", error: ErrorCode.NONE );
      
      StopPolling();

    }, (error) => {

      IsChecking = false;

      Globals.IsOnline = false;
      ClientEvent.Emit( "OFFLINE_MODE", error: ErrorCode.NONE );
    });
  }
}
