// Stand-in for UnityEngine.Networking: UnityWebRequest over .NET's HttpClient. The request is sent
// when SendWebRequest is called and its handlers and isDone are served on the next frame (or when
// the operation's isDone is read before then). The setting UnityWebRequest.Server (environment
// OTT_SERVER, e.g. http://127.0.0.1:5000) sends every request, whatever host the code names, to
// that address instead: the player and the tests point it at the backend stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// UnityWebRequest holds the request and its result, SendWebRequest fills them, and the
    /// download handlers take the body in chunks once the operation is served.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public static string Server = Environment.GetEnvironmentVariable("OTT_SERVER");
        // No proxy, and no Nagle delay on the small requests to the local backend stand-in.
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false, ConnectCallback = async (ctx, ct) =>
        {
            var socket = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) { NoDelay = true };
            await socket.ConnectAsync(ctx.DnsEndPoint, ct);
            return new System.Net.Sockets.NetworkStream(socket, true);
        } }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        Dictionary<string, string> _response_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong uploadedBytes { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };
        public void SetRequestHeader(string k, string v) => _headers[k] = v;
        public string GetResponseHeader(string k) => _response_headers.TryGetValue(k, out var v) ? v : null;
        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));

        /// The address the request really goes to: the code's own, or the Server setting's.
        public static string Target(string url)
        {
            if (string.IsNullOrEmpty(Server)) return url;
            var u = new Uri(url);
            return Server.TrimEnd('/') + u.PathAndQuery;
        }

        /// <summary>
        /// SendWebRequest blocks its caller until the whole response has come or failed, unlike
        /// Unity, which sends in the background and returns at once; only the completion waits for
        /// a frame.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            byte[] body = null;
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), Target(url));
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    var ct = _headers.TryGetValue("Content-Type", out var h) ? h : uploadHandler.contentType;
                    if (ct != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    uploadedBytes = (ulong)(uploadHandler.data?.Length ?? 0);
                }
                foreach (var kv in _headers.Where(kv => kv.Key != "Content-Type")) msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : System.Threading.Timeout.InfiniteTimeSpan))
                using (var resp = s_client.SendAsync(msg, cts.Token).GetAwaiter().GetResult())
                {
                    responseCode = (long)resp.StatusCode;
                    foreach (var hh in resp.Headers.Concat(resp.Content.Headers)) _response_headers[hh.Key] = string.Join(", ", hh.Value);
                    body = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is UriFormatException)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : e.Message;
            }
            // Served on the next frame, or when the operation's isDone is read first: the transfer
            // is over, as a busy wait sees it with Unity's transfer thread.
            Action serve = () =>
            {
                if (isDone) return;
                if (body != null)
                {
                    downloadedBytes = (ulong)body.Length;
                    downloadHandler?.Receive(body);
                }
                isDone = true;
                op.Finish();
            };
            op._poll = serve;
            Engine.After(0, serve);
            return op;
        }
        /// <summary>
        /// Dispose does nothing in this stub, while Unity's frees the request and, by default, its
        /// upload and download handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; contentType = "application/octet-stream"; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        public bool isDone { get; private set; }
        public virtual byte[] data => GetData();
        public virtual string text => data == null ? null : Encoding.UTF8.GetString(data);
        protected virtual byte[] GetData() => null;
        protected virtual void ReceiveContentLength(int contentLength) { }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        internal void Receive(byte[] body)
        {
            ReceiveContentLength(body.Length);
            // In chunks, as a download arrives.
            for (int off = 0; off < body.Length; off += 16384)
            {
                int n = Math.Min(16384, body.Length - off);
                var chunk = new byte[n];
                Buffer.BlockCopy(body, off, chunk, 0, n);
                if (!ReceiveData(chunk, n)) break;
            }
            isDone = true;
            CompleteContent();
        }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler
    {
        readonly System.IO.MemoryStream _ms = new System.IO.MemoryStream();
        protected override bool ReceiveData(byte[] d, int n) { _ms.Write(d, 0, n); return true; }
        protected override byte[] GetData() => _ms.ToArray();
    }
    public abstract class DownloadHandlerScript : DownloadHandler
    {
        protected DownloadHandlerScript() { }
        /// <summary>
        /// The preallocated buffer is ignored: ReceiveData gets a new array for each 16384-byte
        /// chunk, where Unity hands the script handler's own buffer back on each call.
        /// </summary>
        protected DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }
    public class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        public Texture2D texture { get { var t = new Texture2D(1, 1); t.LoadImage(data); return t; } }
    }
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerTexture() };
    }
}
