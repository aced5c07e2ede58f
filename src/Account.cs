using DashLegends;
using EltaDex.Misc;
using EltaDex.Statistics;

public class Account  {

  public Account() {
  }

  /// <summary>
  /// Picks one of three sign-in paths. With no stored user, it sets up the active service and then
  /// creates or finds an account. With a stored user but no active service, it signs in by username
  /// and password. With both, it signs in through the service once the service is ready.
  /// </summary>
  public static void Init() {

    ISocialService activeSocialService = SocialHub.CreateActiveService( User.Current ); // Searches for initialized active service (the one that was logged in before)

    // Try to log in with current social account
    if ( User.Current == null ) {

      // Just initialize the service, new user will be created if authentication was successful. 
      SocialHub.Init( activeSocialService, (success) => NewUser( success ? activeSocialService : null ) ); 

      return;
    }

    // A normal account login, but with username/password
    if ( activeSocialService == null ) {

      Login_UsernamePassword( User.Current ); 
      return;
    }
    
    // Authenticate with specific service
    SocialHub.Init( activeSocialService, (success) => Login( User.Current, activeSocialService ) );
  }

  /// <summary>
  /// The fallback order matters. An ineligible service goes straight to username and password. A
  /// service already linked on the client signs in directly. Otherwise the server is asked whether
  /// it knows the link.
  /// </summary>
  public static void Login( User account = null, ISocialService socialService = null ) {
    
    // Fallback plan cases:

    if ( !SocialHub.IsEligibleForAuthentication( socialService ) ) {  // Handles both null service or a service that is not logged in
    
      Login_UsernamePassword( account );
      return;
    }

    // Scenarios: User is linked to service / Not linked to service

    // * 1. User is already linked to service
    if ( socialService.IsUserLinked( account ) ) {

      if ( !socialService.IsLoggedIn ) {
        
        UnityEngine.Debug.Log( "Trying to login with service that is already logged out.." );
      }

      Login_UserAndService( account, socialService );
      return;
    }
    
    // * 2. User is not linked to service 

    /* Check if user is linked with server. */
    RestAPI.GetUserLinkedToService( 
      service: socialService,
      OnComplete: (payload) => {
        socialService.LinkUser( account ); // update link information in the service
        Login_UserAndService( account, socialService );
      },
      OnError: (errorCode) => Login_UsernamePassword( account, () => RestAPI.LinkUserToService( socialService, (payload) => socialService.LinkUser( User.Current ) ) ) 
   );
  }

  static void Login_UserAndService( User account, ISocialService service, System.Action OnSuccess = null, System.Action<ErrorCode> OnError = null ) {

    UnityEngine.Debug.Log( "Logging using account and service.." );
    RestAPI.LoginWithService(
      service: service,
      account: account,
      OnCompleted: (payload) => { 
      
        // The server payload has to authorize the REST client before the local user is marked as
        // logged in and listeners hear about success.
        RestAPI.Authorize( payload );
        User.LoginLocalWithAccount( account );
        ClientEvent.Emit( "USER_LOGIN_SUCCESS", error: ErrorCode.NONE );

        if ( OnSuccess != null ) {
          OnSuccess();
        }
      },
      OnError: ( error ) => {

        ErrorCode errorCode = error;
        ClientEvent.Emit( "USER_LOGIN_ERROR", error: errorCode );

        if ( OnError != null ) {
          OnError( error );
        }
      }
    ); 
  }
 
  static void Login_UsernamePassword( User account, System.Action OnSuccess = null, System.Action<ErrorCode> OnError = null ) {

    UnityEngine.Debug.Log( "Logging using username/password.." );
    RestAPI.LoginWithUser(
      account: account,
      OnCompleted: (payload) => { 
        RestAPI.Authorize( payload );
        User.LoginLocalWithAccount( account );
        ClientEvent.Emit( "USER_LOGIN_SUCCESS", error: ErrorCode.NONE );

        if ( OnSuccess != null ) {
          OnSuccess();
        }
      },
      OnError: ( error ) => {

        ErrorCode errorCode = error;
        ClientEvent.Emit( "USER_LOGIN_ERROR", error: errorCode );

        if ( OnError != null ) {
          OnError( error );
        }
      }
    ); 
  }

  /// <summary>
  /// The request merges device fields, default inventory and pet, language, achievement data and
  /// any social service identity. Keys from later merges may overwrite earlier ones with the same
  /// name.
  /// </summary>
  public static void CreateAnonymous( ISocialService socialService = null, System.Action<User> OnAccountCreated = null, System.Action<ErrorCode> OnError = null ) {

    System.Collections.Hashtable deviceInfo = DeviceInfo.ToHashtable();
    
    // Default to initial inventory of the user. That is, default starting character and pet.
    deviceInfo[ "inventory" ] = Globals.DEFAULT_CHARACTER_INVENTORY; 
    deviceInfo[ "pet_id" ] = Globals.DEFAULT_CHARACTER_PET;
    // The "country" field carries the system language name, not a region.
    deviceInfo[ "country" ] = UnityEngine.Application.systemLanguage.ToString();
    
    System.Collections.Hashtable achievementData = Achievements.AsRemoteData();

    if ( achievementData != null ) {
      deviceInfo.Merge( achievementData );
    }

    System.Collections.Hashtable serviceInfo = null;

    if ( socialService != null && socialService.IsLoggedIn ) {

      serviceInfo = new System.Collections.Hashtable();
      socialService.AddServiceInfo( ref serviceInfo );

      deviceInfo.Merge( serviceInfo );

      UnityEngine.Debug.Log( "Creating anonymous user linked to: " + socialService.ServiceName + " id: " + socialService.UserId );
    }

    RestAPI.CreateAnonymousUser( deviceInfo, ( result ) => {

      // Handle analytics
      EltaDex.Statistics.Analytics.SendRegisteredEvent();

      User newAccount = User.Create( result );

      // The client-side link is made only if the service is still logged in when the server
      // answers, not only when the request was sent.
      if ( socialService != null && socialService.IsLoggedIn ) {
        socialService.LinkUser( newAccount );
      }

      if ( OnAccountCreated != null ) {
        OnAccountCreated( newAccount );
      }
    }, OnError );
  }

  public static void NewUser( ISocialService service = null ) {

    // Cases: 

    // Current game account is null, also if the service is null or logged out
    if ( !SocialHub.IsEligibleForAuthentication( service ) ) {  
    
      // The stale local session is cleared before a fresh anonymous account is created, so Login
      // does not act on an old user.
      User.Logout();

      CreateAnonymous( null, (anonymousAccount) => { 

        Analytics.SendActionEvent( "Registered" );
        Login( anonymousAccount );

      }, (errorCode) => {

        Analytics.SendActionEvent( "RegisteredError" );
        ErrorCode error = errorCode;
        ClientEvent.Emit( "USER_LOGIN_ERROR", error: error );
      } );

      return;
    }
    
    // Authentication flow with service that is logged in and active: 
      // User is already linked with a server user
      // User is not linked with server. The account is new, but the device is linked to a back-end user.

    RestAPI.GetUserLinkedToService( service,
      OnComplete: (payload) => {

        // Case: User is already linked with an existing account on server. The account on the device is new, but the device is linked with a user on the server.
        User user = User.Create( payload );
        UnityEngine.Debug.Log( "An already existing user is already linked to " + service.ServiceName + ", trying to login.." );
        RestAPI.RegisterClientFromSocialHub( user, ( clientPayload ) => {
          
          User existingUser = User.Create( clientPayload );
          service.LinkUser( existingUser ); // Client level linkage 
          Login_UserAndService( existingUser, service );
        }, 
        ( error ) => {
          
          ErrorCode errorCode = error;
          ClientEvent.Emit( "USER_LOGIN_ERROR", error: errorCode );
        } );
      },
      OnError: (error) => {

        // Case: No server user is linked to the service. Create a new anonymous user.
        if ( error == ErrorCode.USER_NOT_FOUND ) {
          CreateAnonymous( service, (anonymousAccount) => {

            Analytics.SendActionEvent( "Registered" );
            Login( anonymousAccount, service );

         }, (errorCode) => {

          Analytics.SendActionEvent( "RegisteredError" );
          // The creation error code is replaced with SERVER_ERROR here, unlike the path without a
          // service, which passes the original code through.
          ClientEvent.Emit( "USER_LOGIN_ERROR", error: ErrorCode.SERVER_ERROR );
        } );
          return;
        }

        ErrorCode finalError = error;
        ClientEvent.Emit( "USER_LOGIN_ERROR", error: finalError );
      }
    );
  }
}
