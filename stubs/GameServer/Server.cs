// Stand-in for the game server and the coupon service: a plain loopback HTTP server, no accounts, answers from the request and the shipped tables.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
    public class Server
    {
        // The coupon codes that exist, with their rewards in the service's "KIND,count:KIND,count" form.
        static readonly Dictionary<string, string> Coupons = new Dictionary<string, string> { { "WELCOME", "GOLD,100:CASH,10" } };

        // The game's field cipher (3DES of the MD5 of this key, ECB, base64), on as the shipped config sets EncryptSend and EncryptReceive.
        const string EncryptKey = "ENCRYPTION_KEY_PLACEHOLDER";

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        HttpListener m_Listener;
        internal bool Verbose;
        // The fields of the last request to each path, as they came.
        readonly ConcurrentDictionary<string, Dictionary<string, string>> m_Received = new ConcurrentDictionary<string, Dictionary<string, string>>();

        public int Port { get; private set; }

        // Port 0 picks a free port.
        public void Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            m_Listener = new HttpListener();
            m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            m_Listener.Start();
            Port = port;
            Task.Run(Loop);
        }

        public void Stop()
        {
            if (m_Listener == null) return;
            m_Listener.Close();
            m_Listener = null;
        }

        async Task Loop()
        {
            HttpListener listener = m_Listener;
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string body;
            string path = ctx.Request.Url.AbsolutePath;
            try
            {
                Dictionary<string, string> form = ReadForm(ctx.Request);
                m_Received[path] = form;
                body = Answer(path, form);
                if (body == null) { status = 404; body = "Not Found"; }
            }
            catch (Exception e) { status = 500; body = e.Message; }
            if (Verbose) Console.Error.WriteLine(ctx.Request.HttpMethod + " " + path + " -> " + status + " " + body);
            if (status == 200 && path != CouponPath) body = "\"" + WebUtility.UrlEncode(Cipher(body, true)) + "\"";
            byte[] data = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        // A field of the last ciphered request to PATH, deciphered; null when none came (a test reads what the game sent).
        public string Received(string path, string key)
        {
            Dictionary<string, string> form;
            string v;
            if (!m_Received.TryGetValue(path, out form) || !form.TryGetValue(key, out v)) return null;
            return Cipher(v, false);
        }

        // Query string and url-encoded form body together; the last value of a repeated key wins.
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            string text = req.Url.Query.TrimStart('?');
            if (req.HasEntityBody)
                using (StreamReader reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    text += "&" + reader.ReadToEnd();
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                form[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return form;
        }

        // The reply body for a path, or null when the path is not served.
        static string Answer(string path, Dictionary<string, string> form)
        {
            string Arg(string key) { string v; return form.TryGetValue(key, out v) ? (path == CouponPath ? v : Cipher(v, false)) : ""; }
            JsonObject message = new JsonObject();
            JsonObject top = new JsonObject();
            string result = "SUCCESS";
            switch (path)
            {
                case CouponPath:
                    string rewards;
                    return Coupons.TryGetValue(Arg("Code").Trim().ToUpperInvariant(), out rewards) ? "SUCCESS;" + rewards : "FAIL;NOT_EXIST";
                case "/Unit/UnitEvolution":
                    message["NewUnitNo"] = EvolvedUnitNo();
                    break;
                case "/Login/ChangePassword":
                    message["NewPassword"] = Arg("newPassword");
                    break;
                case "/Login/CheckHeart2":
                    // No accounts: a success without the account's UserInfo (keys, a new dtLastHeart2Gen) makes the client ask again at
                    // once, forever. The keys refill locally at the day's attendance check (AttendanceTable.OpenAttendance).
                    result = "FAIL";
                    break;
                case "/Login/GetUserInfo":
                    message["CHARACTER"] = new JsonObject { ["sCharacterNo"] = "CHAR0001", ["iCharacterLevel"] = 1,
                        ["sCharacterName"] = Rows("TB_BaseCharacter").Where(r => Field(r, "sCharacterNo") == "CHAR0001").Select(r => Field(r, "sCharacterName")).FirstOrDefault() ?? "" };
                    message["TOWER_LEVEL"] = 0;
                    message["USER_NICKNAME"] = Arg("UserID");
                    message["USER_COMMENT"] = "";
                    message["PROFILE_URL"] = "";
                    message["STAGE_RECORD"] = new JsonObject { ["iScore"] = 0, ["iArea"] = 1 };
                    message["INFINITY_RECORD"] = new JsonObject { ["iScore"] = 0, ["iLastLevel"] = 1 };
                    message["SLOT"] = new JsonArray((JsonNode)null);
                    break;
                case "/Message/SendHeart":
                    message["FriendList"] = new JsonArray(new JsonObject { ["sFriend"] = Arg("friendID"),
                        ["dtLastSend"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["bAllowKakaoMessage"] = false });
                    break;
                case "/Login/LoginConfirm":
                    top["Comment"] = "";
                    break;
                case "/Play/StartEventStage":
                    message["PlayID"] = Guid.NewGuid().ToString("N");
                    message["TicketCount"] = 0;
                    message["StageInfo"] = new JsonObject { ["sScript"] = "", ["bAutoLevel"] = true };
                    break;
                case "/Message/SetComment":
                case "/Login/Secede":
                case "/Message/SendUserReport":
                case "/Login/Invite":
                    break;
                default:
                    return null;
            }
            JsonObject envelope = new JsonObject { ["Result"] = result, ["Message"] = message };
            foreach (KeyValuePair<string, JsonNode> kv in top.ToList()) { top.Remove(kv.Key); envelope[kv.Key] = kv.Value; }
            return envelope.ToJsonString(JsonOptions);
        }

        const string CouponPath = "/code/activeCode.php";

        static string Cipher(string text, bool encrypt)
        {
            using (TripleDES des = TripleDES.Create())
            {
                byte[] key = MD5.HashData(Encoding.UTF8.GetBytes(EncryptKey));
                des.Key = key.Concat(key.Take(8)).ToArray();   // the 16-byte key as two-key 3DES (K1 K2 K1)
                if (encrypt) return Convert.ToBase64String(des.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
                return text.Length == 0 ? text : Encoding.UTF8.GetString(des.DecryptEcb(Convert.FromBase64String(text.Replace(' ', '+')), PaddingMode.PKCS7));
            }
        }

        // The unit is not known here (unitID is the client's own row id), so: the first player unit of the lowest grade
        // above the lowest in TB_BaseUnit, else the first player unit.
        static string EvolvedUnitNo()
        {
            List<XElement> units = Rows("TB_BaseUnit").Where(r => !string.IsNullOrEmpty(Field(r, "sUnitNo")) && Field(r, "bUse") != "0"
                && !(Field(r, "sSlotTypeString") ?? "").StartsWith("M_")).ToList();
            if (units.Count == 0) return "U0000001";
            int Grade(XElement r) { int g; return int.TryParse(Field(r, "sGrade"), out g) ? g : 0; }
            int low = units.Min(Grade);
            return (units.Where(r => Grade(r) > low).OrderBy(Grade).FirstOrDefault() ?? units[0]).Element("sUnitNo").Value.Trim();
        }

        static string Field(XElement row, string tag) { XElement e = row.Element(tag); return e == null ? null : e.Value.Trim(); }

        // The rows of a shipped table, Resources/Xml/NAME.xml, looked for beside the program and above it; none when missing or unreadable.
        static IEnumerable<XElement> Rows(string table)
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string file = Path.Combine(dir.FullName, "Resources", "Xml", table + ".xml");
                    if (!File.Exists(file)) continue;
                    try { return XDocument.Load(file).Root.Elements().ToList(); }
                    catch (Exception) { return new XElement[0]; }
                }
            return new XElement[0];
        }
    }
}
