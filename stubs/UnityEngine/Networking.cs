// Stand-in for Unity's web requests (WWW, WWWForm, UnityWebRequest and its handlers): real HTTP
// calls through one HttpClient, each finished and marked done at the next frame boundary.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public static string EscapeURL(string s) => Web.Escape(s);

        public override bool keepWaiting => !isDone;
        public bool isDone => request.isDone;

        public string error
        {
            get
            {
                if (!request.isDone) return null;
                if (request.isNetworkError) return request.error;
                if (request.responseCode >= 400) return request.responseCode + " " + Web.StatusName((int)request.responseCode, request.reasonPhrase);
                return null;
            }
        }

        public string text => request.isDone ? request.downloadHandler.text : string.Empty;


        public void Dispose() => request.Dispose();
    }

    public class WWWForm
    {
        readonly List<(string name, byte[] data, string fileName, string mimeType)> parts = new List<(string, byte[], string, string)>();
        readonly string boundary = Guid.NewGuid().ToString("N");
        bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            parts.Add((fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\""));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            containsFiles = true;
            parts.Add((fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = containsFiles
                ? "multipart/form-data; boundary=\"" + boundary + "\""
                : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                void Write(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
                if (!containsFiles)
                {
                    Write(string.Join("&", parts.Select(p => Web.Escape(p.name) + "=" + Web.Escape(Encoding.UTF8.GetString(p.data)))));
                    return ms.ToArray();
                }
                foreach (var p in parts)
                {
                    Write("--" + boundary + "\r\n");
                    Write("Content-Type: " + p.mimeType + "\r\n");
                    Write("Content-disposition: form-data; name=\"" + p.name + "\"");
                    if (p.fileName != null) Write("; filename=\"" + p.fileName + "\"");
                    Write("\r\n\r\n");
                    ms.Write(p.data, 0, p.data.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The shared client, the in-flight list and the frame-boundary completion.</summary>
    internal static class Web
    {
        internal const int DefaultTimeout = 30;

        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseCookies = false,
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 32,
            AutomaticDecompression = DecompressionMethods.All,
        })
        { Timeout = Timeout.InfiniteTimeSpan };

        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();

        static Web()
        {
            Lifecycle.BeforeFrame += FinishInFlight;
        }

        internal static void Register(UnityWebRequest request) => inFlight.Add(request);

        /// <summary>Waits (really) for every request sent before this frame, then marks each done.</summary>
        static void FinishInFlight()
        {
            if (inFlight.Count == 0) return;
            var batch = inFlight.ToArray();
            inFlight.Clear();
            foreach (var r in batch)
            {
                try { r.Finish(); }
                catch (Exception e) { Lifecycle.Report(e); }
            }
        }

        internal static string Escape(string s) => HttpUtility.UrlEncode(s ?? string.Empty, Encoding.UTF8);

        /// <summary>The standard name of a status code ("Not Found"), else the server's own phrase.</summary>
        internal static string StatusName(int code, string reason) =>
            Enum.IsDefined(typeof(HttpStatusCode), code) ? SplitWords(((HttpStatusCode)code).ToString()) : reason ?? "Unknown";

        static string SplitWords(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i])) sb.Append(' ');
                sb.Append(name[i]);
            }
            return sb.ToString();
        }
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Unity's Result enum also has DataProcessingError; this stub leaves it out, so no request
        /// here ever ends in that state.
        /// </summary>
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        /// <summary>What the background transfer hands back to the main thread.</summary>
        sealed class Reply
        {
            public long code;
            public string statusLine;
            public string reason;
            public byte[] body;
            public string failure;
        }

        readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        UnityWebRequestAsyncOperation operation;
        Task<Reply> transfer;
        CancellationTokenSource cancel;
        bool aborted;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        /// <summary>Seconds; 0 waits the stand-in's default of 30 s, since a frame cannot wait forever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        internal string reasonPhrase { get; private set; }

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                request.uploadHandler = new UploadHandlerRaw(formData.data);
                foreach (var h in formData.headers)
                {
                    request.SetRequestHeader(h.Key, h.Value);
                    if (h.Key == "Content-Type") request.uploadHandler.contentType = h.Value;
                }
            }
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Starts the transfer now; it is marked done at the start of the next frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            operation = new UnityWebRequestAsyncOperation();
            int seconds = timeout > 0 ? timeout : Web.DefaultTimeout;
            cancel = new CancellationTokenSource(TimeSpan.FromSeconds(seconds));
            HttpRequestMessage message;
            try { message = BuildMessage(); }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                message = null;
                transfer = Task.FromResult(new Reply { failure = "Malformed URL" });
            }
            if (message != null) transfer = Transfer(message, cancel.Token);
            Web.Register(this);
            return operation;
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        public void Abort()
        {
            if (operation == null || isDone) return;
            aborted = true;
            cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
        }

        HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), new Uri(url, UriKind.Absolute));
            byte[] body = uploadHandler?.data;
            if (body != null) message.Content = new ByteArrayContent(body);
            bool typeSet = false;
            foreach (var h in requestHeaders)
            {
                if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                // Content headers (Content-Type and the like) go with the body, an empty one if there is none.
                message.Content ??= new ByteArrayContent(new byte[0]);
                message.Content.Headers.Remove(h.Key);
                message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) typeSet = true;
            }
            if (body != null && !typeSet)
                message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
            return message;
        }

        static async Task<Reply> Transfer(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (var response = await Web.Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    int code = (int)response.StatusCode;
                    string reason = Web.StatusName(code, response.ReasonPhrase);
                    return new Reply
                    {
                        code = code,
                        reason = response.ReasonPhrase,
                        statusLine = "HTTP/1.1 " + code + " " + reason,
                        body = body,
                    };
                }
            }
            catch (OperationCanceledException)
            {
                return new Reply { failure = "Request timeout" };
            }
            catch (HttpRequestException e)
            {
                return new Reply
                {
                    failure = e.HttpRequestError == HttpRequestError.NameResolutionError
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host"
                };
            }
            catch (Exception)
            {
                return new Reply { failure = "Cannot connect to destination host" };
            }
        }

        /// <summary>Called at the frame boundary: waits for the transfer and applies its outcome.</summary>
        internal void Finish()
        {
            // This blocks the main thread until the transfer ends or its timeout cancels it, so
            // each request is done exactly one frame after it was sent. In Unity, the download
            // runs without blocking, and isDone stays false over as many frames as the download
            // takes.
            Reply reply = transfer.GetAwaiter().GetResult();
            if (aborted) reply = new Reply { failure = "Request aborted" };
            if (reply.failure != null)
            {
                responseCode = 0;
                error = reply.failure;
                result = Result.ConnectionError;
            }
            else
            {
                responseCode = reply.code;
                reasonPhrase = reply.reason;
                downloadHandler?.Receive(reply.body);
                if (reply.code >= 400)
                {
                    error = reply.statusLine;
                    result = Result.ProtocolError;
                }
                else result = Result.Success;
            }
            cancel.Dispose();
            isDone = true;
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }

    public abstract class DownloadHandler
    {
        internal byte[] received;

        public virtual byte[] data => received;
        public virtual string text => received == null ? string.Empty : Encoding.UTF8.GetString(received);

        internal virtual void Receive(byte[] bytes) => received = bytes;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public Texture2D texture
        {
            get
            {
                if (decoded == null && received != null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(received);
                }
                return decoded;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;
    }

    public abstract class UploadHandler
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }
}
