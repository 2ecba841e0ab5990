// Stand-in for the game's PHP game server (and its master server): a minimal HTTP/1.1 server on
// 127.0.0.1 that serves the /Server/... paths the client calls, routed by path
// whatever the Host header says, and keeps the game's state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServer
{
    public sealed partial class Server : IDisposable
    {
        public int Port { get; private set; }
        public string Url { get; private set; }
        // Accepted client versions (getStart Version/NextVersion): env GAME_SERVER_VERSION (default "1.0")
        // and GAME_SERVER_NEXT_VERSION (default the version).
        public string Version { get; set; }
        public string NextVersion { get; set; }
        // Maintenance: getStart answers Server "false" while it is set.
        public bool Repair { get; set; }

        TcpListener listener, listener6;
        volatile bool disposed;
        readonly object sync = new object();

        public static Server Start(int port = 0)
        {
            Server s = new Server();
            s.Version = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? "1.0";
            s.NextVersion = Environment.GetEnvironmentVariable("GAME_SERVER_NEXT_VERSION") ?? s.Version;
            s.listener = new TcpListener(IPAddress.Loopback, port);
            s.listener.Start();
            s.Port = ((IPEndPoint)s.listener.LocalEndpoint).Port;
            s.Url = "http://127.0.0.1:" + s.Port;
            // "localhost" may resolve to ::1 first; answer there too when the same port is free.
            try { s.listener6 = new TcpListener(IPAddress.IPv6Loopback, s.Port); s.listener6.Start(); }
            catch (Exception) { s.listener6 = null; }
            s.AcceptLoop(s.listener);
            if (s.listener6 != null) s.AcceptLoop(s.listener6);
            return s;
        }

        public void Dispose()
        {
            disposed = true;
            listener.Stop();
            if (listener6 != null) listener6.Stop();
        }

        void AcceptLoop(TcpListener l)
        {
            Thread t = new Thread(() =>
            {
                while (!disposed)
                {
                    TcpClient c;
                    try { c = l.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(c));
                }
            });
            t.IsBackground = true;
            t.Start();
        }

        sealed class Req
        {
            public string Method, Path;
            public readonly Dictionary<string, string> Form = new Dictionary<string, string>();
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public string this[string key] { get { string v; return Form.TryGetValue(key, out v) ? v : ""; } }
            public bool Has(string key) { return Form.ContainsKey(key); }
        }

        sealed class Reply
        {
            public int Status = 200;
            public byte[] Body;
            public string Type;
            public Reply(byte[] body, string type) { Body = body; Type = type; }
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                try
                {
                    c.ReceiveTimeout = c.SendTimeout = 30000;
                    NetworkStream ns = c.GetStream();
                    Req r = Read(new BufferedStream(ns), ns);
                    if (r == null) return;
                    Reply rep;
                    try { lock (sync) rep = Route(r); }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("GameServer: " + r.Path + ": " + e);
                        rep = new Reply(Encoding.UTF8.GetBytes(e.Message), "text/plain") { Status = 500 };
                    }
                    string head = "HTTP/1.1 " + rep.Status + (rep.Status == 200 ? " OK" : " Error") + "\r\nContent-Type: " + rep.Type +
                        "\r\nContent-Length: " + rep.Body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] h = Encoding.ASCII.GetBytes(head);
                    ns.Write(h, 0, h.Length);
                    if (r.Method != "HEAD") ns.Write(rep.Body, 0, rep.Body.Length);
                    ns.Flush();
                }
                catch (IOException) { }
                catch (SocketException) { }
            }
        }

        static string ReadLine(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') sb.Append((char)b);
            return b < 0 && sb.Length == 0 ? null : sb.ToString();
        }

        static Req Read(Stream s, Stream raw)
        {
            string line = ReadLine(s);
            if (string.IsNullOrEmpty(line)) return null;
            string[] first = line.Split(' ');
            if (first.Length < 2) return null;
            Req r = new Req { Method = first[0].ToUpperInvariant() };
            string target = first[1];
            if (target.StartsWith("http://") || target.StartsWith("https://")) target = new Uri(target).PathAndQuery;
            int q = target.IndexOf('?');
            r.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            if (q >= 0) ParseUrlEncoded(target.Substring(q + 1), r);

            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (!string.IsNullOrEmpty(line = ReadLine(s)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string v;
            if (headers.TryGetValue("Expect", out v) && v.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                raw.Write(cont, 0, cont.Length);
            }
            MemoryStream body = new MemoryStream();
            if (headers.TryGetValue("Transfer-Encoding", out v) && v.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                int size;
                while ((line = ReadLine(s)) != null && (size = Convert.ToInt32(line.Split(';')[0].Trim(), 16)) > 0)
                {
                    Copy(s, body, size);
                    ReadLine(s);
                }
                while (!string.IsNullOrEmpty(ReadLine(s))) { }
            }
            else if (headers.TryGetValue("Content-Length", out v))
                Copy(s, body, int.Parse(v));

            string type = headers.TryGetValue("Content-Type", out v) ? v : "";
            byte[] data = body.ToArray();
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase)) ParseMultipart(data, type, r);
            else if (data.Length > 0) ParseUrlEncoded(Encoding.UTF8.GetString(data), r);
            return r;
        }

        static void Copy(Stream s, Stream to, int count)
        {
            byte[] buf = new byte[8192];
            while (count > 0)
            {
                int n = s.Read(buf, 0, Math.Min(buf.Length, count));
                if (n <= 0) throw new IOException("connection closed in body");
                to.Write(buf, 0, n);
                count -= n;
            }
        }

        static void ParseUrlEncoded(string text, Req r)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq), val = eq < 0 ? "" : pair.Substring(eq + 1);
                r.Form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(val.Replace('+', ' '));
            }
        }

        // Every part is kept by its name: as bytes in Files and as UTF-8 text in Form.
        static void ParseMultipart(byte[] data, string type, Req r)
        {
            int bi = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (bi < 0) return;
            string boundary = type.Substring(bi + 9).Split(';')[0].Trim().Trim('"');
            byte[] delim = Encoding.ASCII.GetBytes("--" + boundary);
            int pos = IndexOf(data, delim, 0);
            while (pos >= 0)
            {
                int start = pos + delim.Length;
                if (start + 1 < data.Length && data[start] == '-' && data[start + 1] == '-') break;
                int headEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd < 0) break;
                int next = IndexOf(data, delim, headEnd + 4);
                if (next < 0) break;
                string partHead = Encoding.UTF8.GetString(data, start, headEnd - start);
                int end = next;
                if (end >= 2 && data[end - 2] == '\r' && data[end - 1] == '\n') end -= 2;
                byte[] content = new byte[Math.Max(0, end - (headEnd + 4))];
                Array.Copy(data, headEnd + 4, content, 0, content.Length);
                int ni = partHead.IndexOf("name=", StringComparison.OrdinalIgnoreCase);
                while (ni > 0 && char.IsLetter(partHead[ni - 1])) ni = partHead.IndexOf("name=", ni + 5, StringComparison.OrdinalIgnoreCase); // skip filename=
                if (ni >= 0)
                {
                    string name = partHead.Substring(ni + 5).Split(';', '\r', '\n')[0].Trim().Trim('"');
                    r.Files[name] = content;
                    r.Form[name] = Encoding.UTF8.GetString(content);
                }
                pos = next;
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        Reply Route(Req r)
        {
            switch (r.Path)
            {
                case "/": return Text("OK");
                case "/Server/masterConfig.php": return MasterConfig();
                case "/Server/Json/data.json": return JsonFile("data.json");
                case "/Server/Json/dataImp.json": return JsonFile("dataImp.json");
                case "/Server/getStart.php": return GetStart(r);
                case "/Server/getBanName.php": return GetBanName(r);
                case "/Server/ServerTime/getUTC.php": return Json(O("date", UnixNow()));
                case "/Server/ProfilePlayer/createPlayer.php": return CreatePlayer(r);
                case "/Server/ProfilePlayer/setSave.php": return SetSave(r);
                case "/Server/ProfilePlayer/getSave.php": return GetSave(r);
                case "/Server/ProfilePlayer/setValue.php": return SetValue(r);
                case "/Server/ProfilePlayer/getAllData.php": return GetAllData(r);
                case "/Server/ProfilePlayer/getProfile.php": return GetProfile(r);
                case "/Server/ProfilePlayer/setAllInfo.php": return SetAllInfo(r);
                case "/Server/ProfilePlayer/setLocked.php": return SetLocked(r);
                case "/Server/ProfilePlayer/Stat/setPurchase.php": return SetPurchase(r);
                case "/Server/ProfilePlayer/Stat/setLevelCard.php": return SetLevelCard(r);
                case "/Server/ProfilePlayer/setBan.php": return SetBan(r);
                case "/Server/ProfilePlayer/setMail.php": return SetMail(r);
                case "/Server/ProfilePlayer/setBase.php": return SetBase(r, true);
                case "/Server/ProfilePlayer/setBaseData.php": return SetBase(r, false);
                case "/Server/ProfilePlayer/getBase.php": return GetBase(r);
                case "/Server/ProfilePlayer/getBaseData.php": return Json(new List<object> { Summary(Find(r["idPlayer"])) });
                case "/Server/ProfilePlayer/getListEnemy.php": return GetListEnemy(r);
                case "/Server/ProfilePlayer/setAfterHacking.php": return SetAfterHacking(r);
                case "/Server/ProfilePlayer/setTakeRevenge.php": return SetTakeRevenge(r);
                case "/Server/Alliance/setAlliance.php": return SetAlliance(r);
                case "/Server/Alliance/get.php": return GetAlliances(r);
                case "/Server/Alliance/getDataAlliance.php": return GetDataAlliance(r);
                case "/Server/Alliance/getListToJoin.php": return GetListToJoin(r);
                case "/Server/Alliance/changeAlliance.php": return ChangeAlliance(r);
                case "/Server/Alliance/joinToAlliance.php": return JoinAlliance(r);
                case "/Server/Alliance/setRequest.php": return SetRequest(r);
                case "/Server/Alliance/setInvite.php": return SetInvite(r);
                case "/Server/Alliance/leaveAlliance.php": return LeaveAlliance(r, r["idPlayer"]);
                case "/Server/Alliance/setRemoveUser.php": return LeaveAlliance(r, r["idPlayer"]);
                case "/Server/Alliance/getListInvite.php": return GetListInvite(r);
                case "/Server/Alliance/setListInvite.php": return RemoveInvite(r);
                case "/Server/Alliance/getBank.php": return Json(BankJson(FindAlliance(r["idAlliance"])));
                case "/Server/Alliance/setBank.php": return SetBank(r);
                case "/Server/Chat/setMessage.php": return SetMessage(r);
                case "/Server/Chat/get.php": return GetChat(r);
                case "/Server/Chat/setComplaint.php": return SetComplaint(r);
                case "/Server/Leaderboards/getPlayer.php": return LeaderboardPlayers(r, false);
                case "/Server/Leaderboards/getShadow.php": return LeaderboardPlayers(r, true);
                case "/Server/Leaderboards/getAlliance.php": return LeaderboardAlliances(r);
                case "/Server/League/getAlliance.php": return LeagueAlliance(r);
                case "/Server/League/getDataBattle.php": return LeagueBattle(r);
                case "/Server/Statistics/setFeedback.php": return SetFeedback(r);
            }
            Console.Error.WriteLine("GameServer: unknown path " + r.Method + " " + r.Path);
            return new Reply(Encoding.UTF8.GetBytes("Not found"), "text/plain") { Status = 404 };
        }

        Reply MasterConfig()
        {
            // Two spellings of this server: the game host must differ textually from the leaderboard host.
            return Json(O("main", "127.0.0.1:" + Port, "leaderboard", "localhost:" + Port));
        }

        static Reply JsonFile(string name)
        {
            string dir = Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location) ?? "", "Json");
            if (!Directory.Exists(dir)) dir = Path.Combine(AppContext.BaseDirectory, "Json");
            string path = Path.Combine(dir, name);
            if (!File.Exists(path)) return new Reply(Encoding.UTF8.GetBytes("Not found"), "text/plain") { Status = 404 };
            return new Reply(File.ReadAllBytes(path), "application/json");
        }

        static Reply Text(string s) { return new Reply(Encoding.UTF8.GetBytes(s), "text/plain"); }
        static Reply Bytes(byte[] b) { return new Reply(b ?? new byte[0], "application/octet-stream"); }
        static Reply Json(object o) { return new Reply(Encoding.UTF8.GetBytes(LitJson.JsonMapper.ToJson(o)), "application/json"); }

        static Dictionary<string, object> O(params object[] kv)
        {
            Dictionary<string, object> d = new Dictionary<string, object>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            int port;
            string p = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            if (!int.TryParse(p, out port)) port = 5080;
            using (Server server = Server.Start(port))
            {
                Console.WriteLine(server.Url);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
