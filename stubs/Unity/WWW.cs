// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm over real HTTP (HttpClient). Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        /// <summary>
        /// Unity's WWW has no timeout of its own, while this stub gives up after 60 seconds and
        /// then reports "Request timeout" as the error.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(60) };
        private static int pending;

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;
        private bool disposed;
        private byte[] body = new byte[0];
        private string errorText;
        private Dictionary<string, string> headersReceived = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // Requests still in flight (host-facing; Host.Frame paces game time by the real clock while any is).
        public static int Pending { get { return Volatile.Read(ref pending); } }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request;
            try
            {
                request = BuildRequest(url, postData, headers);
            }
            catch (Exception e)
            {
                errorText = e.Message;
                done = true;
                return;
            }
            Interlocked.Increment(ref pending);
            Task.Run(() => Send(request));
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? errorText : null; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
        public Dictionary<string, string> responseHeaders { get { return done ? headersReceived : new Dictionary<string, string>(); } }

        // A coroutine that yields the request waits until it is done or disposed.
        internal bool keepWaiting { get { return !done && !disposed; } }

        private static HttpRequestMessage BuildRequest(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            if (headers == null) return request;
            foreach (KeyValuePair<string, string> h in headers)
            {
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null) request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                }
                else if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                {
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            return request;
        }

        // Any answer (whatever its status) fills text and headers, with a STATUS line; error is set only with no answer.
        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (request)
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token).ConfigureAwait(false);
                    var received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers) received[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in response.Content.Headers) received[h.Key] = string.Join(", ", h.Value);
                    received["STATUS"] = "HTTP/" + response.Version.Major + "." + response.Version.Minor + " " + (int)response.StatusCode + " " + (response.ReasonPhrase ?? "");
                    body = data;
                    headersReceived = received;
                    errorText = null;
                }
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested)
            {
                errorText = "Request aborted";
            }
            catch (OperationCanceledException e)
            {
                errorText = e.InnerException is TimeoutException ? "Request timeout" : e.Message;
            }
            catch (Exception e)
            {
                errorText = e.Message;
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref pending);
            }
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (!done) cancel.Cancel();
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        // url-encoded body: k=v&k2=v2
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }
}
