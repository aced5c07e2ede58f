// Stand-in for UnityEngine.Networking.UnityWebRequest: a GET over .NET's HttpClient; the
// operation it returns keeps a coroutine waiting until the reply has arrived.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();

        readonly string url;
        volatile bool done;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(async () =>
            {
                // A failure is only logged, leaving text null with no error kept; Unity's request
                // reports it through its error and result.
                try { downloadHandler.text = await client.GetStringAsync(url); }
                catch (Exception e) { Debug.Log(e.Message); }
                done = true;
            });
            return new UnityWebRequestAsyncOperation(this);
        }

        internal bool finished => done;
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }

        public override bool isDone => request.finished;
    }
}
