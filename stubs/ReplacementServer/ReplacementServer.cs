// Stand-in for the servers the app and its plugins call, which are outside this machine: the push
// backend (api/ApplicationTokenAdd.php), the shop's AddDeviceToken.php and the analytics collector
// (v1/logging.php, collect, debug/collect). Not the real servers. One HttpListener on 127.0.0.1
// does their work: it checks signatures, keeps identifiers and records everything that arrived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telralia.Replacement
{
    /// <summary>One request as it arrived, and what was answered.</summary>
    public class Arrival
    {
        public DateTime Time { get; set; }
        public string Method { get; set; }
        public string Path { get; set; }
        public List<KeyValuePair<string, string>> Query { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string Body { get; set; }
        public List<KeyValuePair<string, string>> Form { get; set; }
        public JToken Json { get; set; }
        public int StatusCode { get; set; }
        public string Response { get; set; }
    }

    public class ReplacementServer
    {
        static readonly string[] HeadersOfInterest = { "Validation", "Content-Type", "x-authtoken" };
        // Values are kept as sent: no date conversion, decimals keep their digits.
        static readonly JsonSerializerSettings AsSent = new JsonSerializerSettings
            { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };

        readonly object _lock = new object();
        readonly List<Arrival> _arrivals = new List<Arrival>();
        readonly Dictionary<string, string> _identifiers = new Dictionary<string, string>();
        readonly List<KeyValuePair<string, string>> _memberTokens = new List<KeyValuePair<string, string>>();
        HttpListener _listener;
        string _secret;

        public int Port { get; private set; }
        public string BaseAddress => $"http://127.0.0.1:{Port}/";

        /// <summary>Everything that arrived so far (a copy).</summary>
        public Arrival[] Arrivals { get { lock (_lock) return _arrivals.ToArray(); } }

        /// <summary>(DeviceToken, MemberID) pairs the shop received (a copy).</summary>
        public KeyValuePair<string, string>[] MemberTokens { get { lock (_lock) return _memberTokens.ToArray(); } }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port). The secret signs push requests.</summary>
        public void Start(int port, string secret)
        {
            if (string.IsNullOrEmpty(secret)) throw new ArgumentException("A push secret is needed.", nameof(secret));
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _secret = secret;
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseAddress);
            _listener.Start();
            _ = Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null && listener.IsListening) listener.Close();
        }

        async Task AcceptLoop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { break; } // closed by Stop
                _ = Task.Run(() => Handle(context));
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var arrival = new Arrival
            {
                Time = DateTime.UtcNow,
                Method = request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Query = ParsePairs(request.Url.Query.TrimStart('?')),
                Headers = new Dictionary<string, string>(),
            };
            foreach (var name in HeadersOfInterest)
                if (request.Headers[name] != null) arrival.Headers[name] = request.Headers[name];
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                arrival.Body = reader.ReadToEnd();

            int status = 200;
            string answer, contentType = "application/json";
            try
            {
                switch (arrival.Path)
                {
                    case "/received" when arrival.Method == "GET":
                        answer = JsonConvert.SerializeObject(Arrivals, Formatting.Indented);
                        Reply(context, 200, contentType, answer);
                        return; // reading the list is not an arrival
                    case "/api/ApplicationTokenAdd.php" when arrival.Method == "POST":
                        answer = AddApplicationToken(arrival);
                        break;
                    case "/Application/Member/Actions/AddDeviceToken.php" when arrival.Method == "GET":
                        answer = AddDeviceToken(arrival);
                        break;
                    case "/v1/logging.php" when arrival.Method == "POST":
                        ReadPrivateRecord(arrival);
                        answer = "{\"Status\":\"ok\"}";
                        break;
                    case "/collect" when arrival.Method == "POST":
                    // The Measurement Protocol's /collect answers with an image and its
                    // /debug/collect answers with a JSON report on each hit's validity; this stub
                    // answers 200 with an empty text/plain body on both paths and checks nothing.
                    case "/debug/collect" when arrival.Method == "POST":
                        arrival.Form = ParsePairs(arrival.Body);
                        answer = string.Empty;
                        contentType = "text/plain";
                        break;
                    default:
                        status = 404;
                        answer = JsonConvert.SerializeObject(new { Status = false, Error = $"No {arrival.Method} {arrival.Path} here" });
                        break;
                }
            }
            catch (Exception e)
            {
                status = 500;
                answer = JsonConvert.SerializeObject(new { Status = false, Error = e.Message });
            }

            arrival.StatusCode = status;
            arrival.Response = answer;
            lock (_lock) _arrivals.Add(arrival);
            Console.WriteLine(Describe(arrival));
            Reply(context, status, contentType, answer);
        }

        /// <summary>Push backend: checks the Validation header, answers an identifier kept per token.</summary>
        string AddApplicationToken(Arrival arrival)
        {
            JObject body;
            try { body = JsonConvert.DeserializeObject<JObject>(arrival.Body, AsSent); arrival.Json = body; }
            catch (JsonException) { body = null; }
            if (body == null) return "{\"Status\":false}";

            arrival.Headers.TryGetValue("Validation", out var validation);
            var token = (string)body["Token"];
            if (string.IsNullOrEmpty(token) || validation != Sign(body, _secret))
                return "{\"Status\":false}";

            string identifier;
            lock (_lock)
            {
                if (!_identifiers.TryGetValue(token, out identifier))
                    _identifiers[token] = identifier = Guid.NewGuid().ToString();
            }
            return JsonConvert.SerializeObject(new { Status = true, Identifier = identifier });
        }

        /// <summary>
        /// The plugin's RestService.AddVerificationHeader done again on the JSON it sent: the
        /// properties sorted by name as "Name=value" joined by '&amp;' (an array's element values
        /// joined by ','), then "&amp;secret=" + secret, SHA-1 in lower-case hex.
        /// </summary>
        public static string Sign(JObject body, string secret)
        {
            var parts = body.Properties().OrderBy(p => p.Name).Select(p => p.Name + "=" + (p.Value is JArray array
                ? string.Join(",", array.Children<JObject>().SelectMany(o => o.Properties()).Select(ap => Text(ap.Value)))
                : Text(p.Value))).ToList();
            parts.Add("secret=" + secret);
            var hash = SHA1.HashData(Encoding.UTF8.GetBytes(string.Join("&", parts)));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        static string Text(JToken value) =>
            value is JValue v ? string.Format("{0}", v.Value) : value.ToString(Formatting.None);

        /// <summary>The shop: records the token for the member and answers a WebClientResult.</summary>
        string AddDeviceToken(Arrival arrival)
        {
            var token = arrival.Query.FirstOrDefault(p => p.Key.Equals("DeviceToken", StringComparison.OrdinalIgnoreCase)).Value;
            var member = arrival.Query.FirstOrDefault(p => p.Key.Equals("MemberID", StringComparison.OrdinalIgnoreCase)).Value;
            if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(member))
                return JsonConvert.SerializeObject(new { Status = false, Error = "DeviceToken and MemberID are required" });
            lock (_lock) _memberTokens.Add(new KeyValuePair<string, string>(token, member));
            return JsonConvert.SerializeObject(new { Status = true, Data = true });
        }

        /// <summary>Private records come as the JSON of a DataObject, or as form fields.</summary>
        static void ReadPrivateRecord(Arrival arrival)
        {
            var text = arrival.Body.TrimStart();
            if (text.StartsWith("{") || text.StartsWith("["))
            {
                try { arrival.Json = JsonConvert.DeserializeObject<JToken>(text, AsSent); return; }
                catch (JsonException) { }
            }
            arrival.Form = ParsePairs(arrival.Body);
        }

        /// <summary>Decodes "a=1&amp;b=x+y" into ordered pairs; a key may repeat.</summary>
        static List<KeyValuePair<string, string>> ParsePairs(string text)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (var entry in (text ?? string.Empty).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = entry.Split('=', 2);
                pairs.Add(new KeyValuePair<string, string>(WebUtility.UrlDecode(kv[0]), kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty));
            }
            return pairs;
        }

        static string Describe(Arrival a)
        {
            var line = new StringBuilder($"{a.Time:HH:mm:ss.fff} {a.Method} {a.Path}");
            foreach (var q in a.Query) line.Append($" {q.Key}={q.Value}");
            if (a.Headers.TryGetValue("Validation", out var v)) line.Append($" Validation={v}");
            if (a.Form != null) line.Append(" form:").Append(string.Concat(a.Form.Select(f => $" {f.Key}={f.Value}")));
            else if (a.Body.Length > 0) line.Append(" body: ").Append(a.Body.Replace("\r", " ").Replace("\n", " "));
            line.Append($" -> {a.StatusCode} {a.Response}");
            return line.ToString();
        }

        static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
