// Stand-in for BestHTTP: an HTTPRequest sent with .NET's HttpClient on a task; the callback is
// raised on the engine stand-in's frame loop (UnityEngine.EngineLoop.Post).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post, Put, Delete }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient();

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public byte[] RawData { get; set; }

        /// <summary>
        /// In this stub, isKeepAlive and disableCache are ignored, while BestHTTP applies them to
        /// the request.
        /// </summary>
        public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            method = methodType;
            this.callback = callback;
        }

        public void AddHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        /// <summary>
        /// In this stub, Send returns nothing, while BestHTTP's Send returns the request itself.
        /// </summary>
        public void Send()
        {
            var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
            if (method != HTTPMethods.Get && RawData != null)
                message.Content = new ByteArrayContent(RawData);
            foreach (var h in headers)
            {
                // Content headers (Content-Type) belong to the body; a GET has none, so they are dropped.
                if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (var reply = await client.SendAsync(message))
                        response = new HTTPResponse(reply, await reply.Content.ReadAsByteArrayAsync());
                }
                catch (Exception)
                {
                    // A failed connection reaches the callback as a null response.
                }
                UnityEngine.EngineLoop.Post(() => callback?.Invoke(this, response));
            });
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public Dictionary<string, List<string>> Headers { get; } = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        internal HTTPResponse(HttpResponseMessage reply, byte[] data)
        {
            StatusCode = (int)reply.StatusCode;
            Message = reply.ReasonPhrase;
            Data = data;
            foreach (var h in reply.Headers) Headers[h.Key] = new List<string>(h.Value);
            foreach (var h in reply.Content.Headers) Headers[h.Key] = new List<string>(h.Value);
        }
    }
}
