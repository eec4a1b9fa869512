// The plain stand-in for the game's HTTP servers: answers METHOD /a/b/c with <data>/METHOD/a/b/c.json (or, for a
// query that holds k=v, <data>/METHOD/a/b/c@k=v.json; for a body that holds the JSON string "WORD",
// <data>/METHOD/a/b/c@WORD.json, or the field "k":v, c@k=v.json) and records each request.
// It also answers the chat's translation calls (TranslationStandIn).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    // One request as the server received it.
    public sealed class RecordedRequest
    {
        public string Method { get; init; }
        public string Path { get; init; }
        public string Query { get; init; }
        public IReadOnlyDictionary<string, string> Headers { get; init; }
        public string Body { get; init; }

        public override string ToString() => Query.Length == 0 ? $"{Method} {Path}" : $"{Method} {Path}?{Query}";
    }

    public sealed class StandInServer : IDisposable
    {
        static readonly byte[] NotFoundBody = Encoding.UTF8.GetBytes("{\"status\":404,\"message\":\"not found\"}");

        readonly string dataFolder;
        readonly TextWriter log;
        readonly List<RecordedRequest> requests = new List<RecordedRequest>();
        HttpListener listener;

        // log, when given, gets one line per request.
        public StandInServer(string dataFolder, TextWriter log = null)
        {
            this.dataFolder = System.IO.Path.GetFullPath(dataFolder);
            this.log = log;
        }

        public string DataFolder => dataFolder;
        public string BaseUrl { get; private set; }

        // A snapshot of the requests received so far, in arrival order.
        public IReadOnlyList<RecordedRequest> Requests
        {
            get { lock (requests) return requests.ToArray(); }
        }

        public void Start(int port = 0)
        {
            if (listener != null) throw new InvalidOperationException("The server is already started.");
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var l = new HttpListener();
                l.Prefixes.Add($"http://127.0.0.1:{p}/");
                try
                {
                    l.Start();
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    l.Close();
                    continue;
                }
                listener = l;
                BaseUrl = $"http://127.0.0.1:{p}/";
                break;
            }
            var running = listener;
            Task.Run(() => AcceptLoop(running));
        }

        /// <summary>The address that the sample data and the game's settings name for this server.</summary>
        public const string DefaultBaseUrl = "http://127.0.0.1:5080/";

        public void Stop()
        {
            var l = listener;
            listener = null;
            if (l == null) return;
            try { l.Stop(); } catch (ObjectDisposedException) { }
            l.Close();
        }

        public void Dispose() => Stop();

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int p = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return p;
        }

        async Task AcceptLoop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext context;
                try { context = await l.GetContextAsync().ConfigureAwait(false); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = Record(context.Request);
                int status = 404;
                byte[] body = NotFoundBody;
                string file = ForBody(ForQuery(FileFor(request.Method, request.Path), request.Query), request.Body);
                if (request.Method == "GET" && request.Path == TranslationStandIn.Path)
                {
                    status = 200;
                    body = TranslationStandIn.Answer(request.Query);
                }
                else if (file != null && File.Exists(file + ".json"))
                {
                    status = 200;
                    body = File.ReadAllBytes(file + ".json");
                    // The sample data names this server at its default address; it answers with the one it listens on.
                    if (BaseUrl != DefaultBaseUrl && Array.IndexOf(body, (byte)0) < 0)
                        body = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(body).Replace(DefaultBaseUrl, BaseUrl));
                    if (File.Exists(file + ".status") && int.TryParse(File.ReadAllText(file + ".status").Trim(), out int s))
                        status = s;
                }
                log?.WriteLine($"{request} -> {status}");
                response.StatusCode = status;
                response.ContentType = "application/json";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away or the server stopped.
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        RecordedRequest Record(HttpListenerRequest r)
        {
            string raw = r.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in r.Headers.AllKeys)
                if (key != null) headers[key] = r.Headers[key];
            string body;
            using (var reader = new StreamReader(r.InputStream, r.ContentEncoding ?? Encoding.UTF8))
                body = reader.ReadToEnd();
            var recorded = new RecordedRequest
            {
                Method = r.HttpMethod,
                Path = q < 0 ? raw : raw.Substring(0, q),
                Query = q < 0 ? "" : raw.Substring(q + 1),
                Headers = headers,
                Body = body,
            };
            lock (requests) requests.Add(recorded);
            return recorded;
        }

        // A reply that depends on the query: <c>@k=v.json (or @k=v&k2=v2) beside <c>.json answers a request
        // whose query holds those pairs; the file with the most pairs wins.
        static string ForQuery(string file, string query)
        {
            if (file == null || query.Length == 0 || !Directory.Exists(System.IO.Path.GetDirectoryName(file))) return file;
            var pairs = new HashSet<string>(query.Split('&'));
            string prefix = System.IO.Path.GetFileName(file) + "@", best = file;
            int most = 0;
            foreach (string f in Directory.GetFiles(System.IO.Path.GetDirectoryName(file), prefix + "*.json"))
            {
                string[] wanted = System.IO.Path.GetFileNameWithoutExtension(f).Substring(prefix.Length).Split('&');
                if (wanted.Length > most && Array.TrueForAll(wanted, pairs.Contains)) { best = f.Substring(0, f.Length - 5); most = wanted.Length; }
            }
            return best;
        }

        // A reply that depends on what was posted: <c>@WORD.json beside <c>.json answers a request whose body
        // holds the JSON string "WORD" (one address, several kinds of item).
        static string ForBody(string file, string body)
        {
            if (file == null || body.Length == 0 || !Directory.Exists(System.IO.Path.GetDirectoryName(file))) return file;
            string prefix = System.IO.Path.GetFileName(file) + "@";
            foreach (string f in Directory.GetFiles(System.IO.Path.GetDirectoryName(file), prefix + "*.json"))
            {
                string word = System.IO.Path.GetFileNameWithoutExtension(f).Substring(prefix.Length);
                // A word k=v stands for the JSON field "k":v (a number or a flag that the body holds).
                string text = word.Contains('=') ? "\"" + word.Replace("=", "\":") : "\"" + word + "\"";
                if (body.Contains(text, StringComparison.Ordinal)) return f.Substring(0, f.Length - 5);
            }
            return file;
        }

        // <data>/METHOD/a/b/c without the extension, or null when the path could leave the data folder.
        string FileFor(string method, string path)
        {
            if (string.IsNullOrEmpty(method)) return null;
            foreach (char c in method)
                if (!char.IsAsciiLetter(c)) return null;
            if (!path.StartsWith("/")) return null;
            var parts = new List<string> { dataFolder, method };
            foreach (string segment in path.Substring(1).Split('/'))
            {
                string s = Uri.UnescapeDataString(segment);
                if (s.Length == 0 || s == "." || s == ".." || s.IndexOfAny(new[] { '/', '\\', ':', '\0' }) >= 0) return null;
                parts.Add(s);
            }
            string full = System.IO.Path.GetFullPath(System.IO.Path.Combine(parts.ToArray()));
            return full.StartsWith(dataFolder + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal) ? full : null;
        }
    }
}
