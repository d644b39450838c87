// Stand-in for the Unity engine's web requests (UnityEngine.Networking): hands the request on to .NET's
// HttpClient; a coroutine waits for it by yielding the operation that SendWebRequest returns.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandlerBuffer
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url, method;
        public int timeout;
        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler = new DownloadHandlerBuffer();
        public long responseCode { get; private set; }
        /// Set when no answer came (no connection, timeout); an HTTP error code alone leaves it empty.
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url, "GET");

        /// <summary>
        /// Spaces become %20 here, while Unity's EscapeURL writes them as +.
        /// </summary>
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
            System.Threading.Tasks.Task<HttpResponseMessage> sent;
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                    msg.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                sent = client.SendAsync(msg, cts.Token);
            }
            catch (Exception e)
            {
                // an address it cannot use ends the request with an error, as the engine does
                sent = System.Threading.Tasks.Task.FromException<HttpResponseMessage>(e);
            }
            sent.ContinueWith(async t =>
            {
                try
                {
                    var res = t.Result;
                    downloadHandler.text = await res.Content.ReadAsStringAsync();
                    responseCode = (long)res.StatusCode;
                }
                catch (Exception e)
                {
                    // Unity also fills error for an HTTP error status such as 404, which this stub
                    // leaves empty.
                    error = cts.IsCancellationRequested ? "Request timeout" : "Cannot connect to destination host: " + e.GetBaseException().Message;
                }
                op.isDone = true;
            });
            return op;
        }

        /// <summary>
        /// Releases nothing here, while Unity frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
