// Stand-in for UnityEngine.WWW: a file path or "file://" URL is read from disk at once; an
// http(s) URL is fetched with .NET's HttpClient on a task. A coroutine that yields it waits
// until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : YieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;

        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public string text => bytes == null ? string.Empty : System.Text.Encoding.UTF8.GetString(bytes);

        // The image itself is not decoded: a download that brought data gives a blank texture.
        public Texture2D texture
        {
            get
            {
                if (tex == null && done && error == null && bytes != null && bytes.Length > 0) tex = new Texture2D(2, 2);
                return tex;
            }
        }
        Texture2D tex;

        public WWW(string url)
        {
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(async () =>
                {
                    try
                    {
                        using (var reply = await client.GetAsync(url))
                        {
                            if (reply.IsSuccessStatusCode) bytes = await reply.Content.ReadAsByteArrayAsync();
                            else error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                        }
                    }
                    catch (Exception e) { error = e.Message; }
                    done = true;
                });
                return;
            }
            try { bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url); }
            catch (Exception e) { error = e.Message; }
            done = true;
        }

        protected internal override bool keepWaiting => !done;
    }
}
