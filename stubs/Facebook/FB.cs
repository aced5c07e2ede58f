// Stand-in for the Facebook SDK (Facebook.Unity): initializes at once; a login signs in one local
// Facebook user of this machine; there is no Facebook app and no one else here, so an app invite answers
// cancelled with an error and the Graph API knows no friends.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IAppInviteResult : IResult { }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { string RawResult { get; } }
    public enum HttpMethod { GET, POST, DELETE }

    public class AccessToken
    {
        public string UserId { get; internal set; }
        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static bool IsLoggedIn { get; private set; }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // The permissions are ignored and no dialog is shown, unlike the SDK, which opens the
            // Facebook login.
            IsLoggedIn = true;
            var token = new AccessToken { UserId = "fb-" + Environment.MachineName.ToLowerInvariant(), TokenString = Guid.NewGuid().ToString("N") };
            if (callback != null) callback(new Result { Token = token });
        }

        public static void LogOut() { IsLoggedIn = false; }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            // The query and method are ignored; the SDK sends the request to the Graph API.
            if (callback != null) callback(new Result { Raw = "{\"data\":[]}" });
        }

        sealed class Result : ILoginResult, IGraphResult
        {
            public AccessToken Token;
            public string Raw;
            public AccessToken AccessToken => Token;
            public string RawResult => Raw;
            public string Error => null;
            public bool Cancelled => false;
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                if (callback != null) callback(new AppInviteResult("no Facebook app on this machine"));
            }
        }

        sealed class AppInviteResult : IAppInviteResult
        {
            public AppInviteResult(string error) { Error = error; }
            public string Error { get; }
            public bool Cancelled { get { return true; } }
        }
    }
}
