// Stand-in for the app's backend (accounts, free games, version, promotion, bundle files, images),
// its telemetry endpoint and the version register: a small
// HTTP server on 127.0.0.1 that answers the calls CacheHelper makes, with JSON, and serves the
// bundles as zip files made from the resource folder. Start() points UnityWebRequest.Server at it.
// Its state (accounts and sessions) is in memory, and kept in StateFile when that is set.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandIn
{
    public static class Backend
    {
        public class Account
        {
            public int account_id { get; set; }
            public bool is_paid { get; set; }
            public bool is_trial { get; set; } = true;
            public bool show_promotion { get; set; }
            public List<int> perms { get; set; } = new List<int>();
            public string product { get; set; }
            public string expire { get; set; }
        }
        public class Order
        {
            public string order_serial { get; set; }
            public long order_id { get; set; }
            public int account_id { get; set; }
            public string product { get; set; }
            public long price { get; set; }
            public bool paid { get; set; }
        }
        class State
        {
            public Dictionary<int, Account> accounts { get; set; } = new Dictionary<int, Account>();
            public Dictionary<string, int> sessions { get; set; } = new Dictionary<string, int>();
            /// QR logins: the session token once a phone has scanned, else empty.
            public Dictionary<string, string> logins { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, Order> orders { get; set; } = new Dictionary<string, Order>();
        }
        static readonly Dictionary<string, (long price, string name, int days)> s_products = new Dictionary<string, (long, string, int)>
        {
            { "OTT4_1", (2900, "29元/一个月", 30) },
            { "OTT4_2", (6900, "69元/三个月", 90) },
        };

        static HttpListener s_listener;
        static State s_state = new State();
        static readonly object s_lock = new object();

        public static string Address { get; private set; }
        /// The folder whose subfolders become the res bundles (Common -> res/common.ab).
        public static string ResourceDir { get; set; }
        public static string StateFile { get; set; }
        /// Downloads are answered 503 while this is set.
        public static bool RefuseDownloads { get; set; }
        /// The version register (auth/app/version/register) is answered 403 while this is set.
        public static bool RefuseVersionRegister { get; set; }
        /// The notice of a newer version, or null when this one is the newest.
        public static string NewVersionNotice { get; set; }
        /// The units free to try, and free once logged in (the first ones by default).
        public static List<int> TrialUnits { get; set; } = new List<int> { 1, 2 };
        public static List<int> LoginUnits { get; set; } = new List<int> { 3, 4 };
        /// Every request path served, in order.
        public static readonly List<string> Requests = new List<string>();
        /// The telemetry uploads received (their JSON bodies).
        public static readonly List<string> Traces = new List<string>();
        /// The version registrations received (their JSON bodies).
        public static readonly List<string> Versions = new List<string>();
        /// The image served at images/NAME: a 3x2 PNG.
        static readonly byte[] c_image = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAMAAAACCAIAAAASFvFNAAAAEElEQVR4nGP438AAQQxwFgBf0gj7joAKVQAAAABJRU5ErkJggg==");

        public static void Start(string resource_dir)
        {
            ResourceDir = resource_dir;
            if (s_listener == null)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Address = "http://127.0.0.1:" + port;
                s_listener = new HttpListener();
                s_listener.Prefixes.Add(Address + "/");
                s_listener.Start();
                new Thread(Serve) { IsBackground = true, Name = "backend stand-in" }.Start();
            }
            UnityEngine.Networking.UnityWebRequest.Server = Address;
        }

        /// Back to a fresh backend: settings and, unless kept in StateFile, the accounts.
        public static void Reset()
        {
            lock (s_lock)
            {
                RefuseDownloads = false; RefuseVersionRegister = false; NewVersionNotice = null;
                TrialUnits = new List<int> { 1, 2 }; LoginUnits = new List<int> { 3, 4 };
                Requests.Clear(); Traces.Clear(); Versions.Clear();
                s_state = StateFile != null && File.Exists(StateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(StateFile)) : new State();
            }
        }

        /// A new account with a signed-in session; returns the session token.
        public static string OpenSession(Account account)
        {
            lock (s_lock)
            {
                if (account.account_id == 0) account.account_id = 10000 + s_state.accounts.Count + 1;
                s_state.accounts[account.account_id] = account;
                var token = Guid.NewGuid().ToString("N");
                s_state.sessions[token] = account.account_id;
                Save();
                return token;
            }
        }
        /// A phone scans the newest login QR code: a new account signs in there. Returns its id, or 0
        /// when no login is waiting.
        public static int ScanLogin()
        {
            lock (s_lock)
            {
                var waiting = s_state.logins.Where(kv => kv.Value == "").Select(kv => kv.Key).LastOrDefault();
                if (waiting == null) return 0;
                var token = OpenSession(new Account());
                s_state.logins[waiting] = token;
                Save();
                return s_state.sessions[token];
            }
        }

        /// The payment of an order arrives (only a test calls this: billing here never pays).
        public static void PayOrder(string order_serial)
        {
            lock (s_lock)
            {
                var order = s_state.orders[order_serial];
                var account = s_state.accounts[order.account_id];
                order.paid = true;
                account.is_paid = true;
                account.is_trial = false;
                account.product = s_products[order.product].name;
                account.expire = DateTime.Today.AddDays(s_products[order.product].days).ToString("yyyy-MM-dd");
                Save();
            }
        }


        static void Save()
        {
            if (StateFile != null) File.WriteAllText(StateFile, JsonSerializer.Serialize(s_state));
        }

        static void Serve()
        {
            while (s_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = s_listener.GetContext(); } catch (HttpListenerException) { return; }
                try { Handle(ctx); }
                catch (Exception e) { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            }
        }

        static void Handle(HttpListenerContext ctx)
        {
            var path = ctx.Request.Url.AbsolutePath;
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            lock (s_lock) Requests.Add(path);
            const string api = "/ott/v1/";
            if (path == "/tracer/v1/upload2_h")
            {
                lock (s_lock) Traces.Add(body);
                Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes("{}"));
                return;
            }
            if (path == "/auth/app/version/register")
            {
                lock (s_lock) Versions.Add(body);
                if (RefuseVersionRegister) Reply(ctx, 403, "application/json", Encoding.UTF8.GetBytes("{\"error\":\"refused\"}"));
                else Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes("{\"registered\":true}"));
                return;
            }
            if (!path.StartsWith(api)) { Reply(ctx, 404, "text/plain", new byte[0]); return; }
            var name = path.Substring(api.Length);
            if (name.StartsWith("bundles/"))
            {
                if (RefuseDownloads) { Reply(ctx, 503, "text/plain", Encoding.UTF8.GetBytes("refused")); return; }
                var bundle = Bundle(name.Substring("bundles/".Length));
                if (bundle == null) Reply(ctx, 404, "text/plain", new byte[0]);
                else Reply(ctx, 200, "application/octet-stream", bundle);
                return;
            }
            if (name.StartsWith("images/")) { Reply(ctx, 200, "image/png", c_image); return; }
            var req = string.IsNullOrEmpty(body) ? new JsonObject() : JsonNode.Parse(body).AsObject();
            JsonNode answer;
            lock (s_lock) answer = Api(name, req);
            if (answer == null) Reply(ctx, 401, "application/json", Encoding.UTF8.GetBytes("{\"error\":\"unauthorized\"}"));
            else Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(answer.ToJsonString()));
        }

        /// The JSON answer to an API call, or null for 401 (no such session).
        static JsonNode Api(string name, JsonObject req)
        {
            Account Session()
            {
                var token = (string)req["session_token"];
                return token != null && s_state.sessions.TryGetValue(token, out var id) ? s_state.accounts[id] : null;
            }
            switch (name)
            {
                case "free_games":
                    return new JsonObject { ["trial_units"] = ToNode(TrialUnits), ["login_units"] = ToNode(LoginUnits) };
                case "check_version":
                    return new JsonObject { ["notice"] = NewVersionNotice };
                case "promotion":
                    return new JsonObject { ["bundle"] = null };
                case "relogin":
                    { var a = Session(); return a == null ? null : new JsonObject { ["account_id"] = a.account_id }; }
                case "account_info":
                    { var a = Session(); return a == null ? null : ToNode(a); }
                case "login_qr":
                    {
                        var id = Guid.NewGuid().ToString("N");
                        s_state.logins[id] = "";
                        return new JsonObject { ["login_id"] = id, ["url"] = Address + "/ott/v1/scan?login_id=" + id };
                    }
                case "login_poll":
                    {
                        s_state.logins.TryGetValue((string)req["login_id"] ?? "", out var token);
                        var signed_in = !string.IsNullOrEmpty(token);
                        return new JsonObject { ["session_token"] = signed_in ? token : null, ["account_id"] = signed_in ? s_state.sessions[token] : 0 };
                    }
                case "logout":
                    s_state.sessions.Remove((string)req["session_token"] ?? "");
                    Save();
                    return new JsonObject();
                case "create_order":
                    {
                        var a = Session();
                        if (a == null) return null;
                        var order = new Order { order_serial = Guid.NewGuid().ToString("N"), order_id = s_state.orders.Count + 1, account_id = a.account_id,
                            product = (string)req["product"], price = s_products[(string)req["product"]].price };
                        s_state.orders[order.order_serial] = order;
                        Save();
                        return new JsonObject { ["order_serial"] = order.order_serial, ["order_id"] = order.order_id, ["price"] = order.price,
                            ["total_price"] = order.price, ["code_url"] = Address + "/ott/v1/pay?order=" + order.order_serial };
                    }
                case "order_status":
                    {
                        var a = Session();
                        return a == null ? null : new JsonObject { ["paid"] = s_state.orders.TryGetValue((string)req["order_serial"] ?? "", out var o) && o.paid };
                    }
                case "apply_promotion":
                    { var a = Session(); return a == null ? null : new JsonObject { ["code"] = "D11-" + a.account_id }; }
            }
            return new JsonObject { ["error"] = "unknown call " + name };
        }
        static JsonNode ToNode(object o) => JsonSerializer.SerializeToNode(o);

        /// res/NAME.ab: a zip of ResourceDir/NAME (any case); scene/NAME.scene: an empty zip.
        static byte[] Bundle(string asset)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                var file = Path.GetFileName(asset);
                if (asset.Contains("/res/") && file.EndsWith(".ab"))
                {
                    var dir = !Directory.Exists(ResourceDir) ? null : Directory.GetDirectories(ResourceDir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), Path.GetFileNameWithoutExtension(file), StringComparison.OrdinalIgnoreCase));
                    if (dir != null)
                        foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                            zip.CreateEntryFromFile(f, Path.GetRelativePath(ResourceDir, f).Replace('\\', '/'));
                }
                else if (!(asset.Contains("/scene/") && file.EndsWith(".scene"))) return null;
            }
            return ms.ToArray();
        }

        static void Reply(HttpListenerContext ctx, int status, string type, byte[] data)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }
    }
}
