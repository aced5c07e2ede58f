// Stand-in for the Facebook SDK (Facebook.Unity): initializes at once; there is no Facebook app on this
// machine, so an app invite answers cancelled with an error.
using System;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface IAppInviteResult : IResult { }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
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
