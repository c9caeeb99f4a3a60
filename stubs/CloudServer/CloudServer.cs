// Stand-in for the SelnoRa cloud server, which can't be had here. A small HTTP server on 127.0.0.1 that keeps
// what the program sends (in memory, with files and state.json in its data folder) and answers from it.
// The program reaches it through SELNORA_SERVER (WebServer). Licence requests (/web/license/) are always
// refused and client/post never grants a trial or a licence. auth/token takes any code as the user's name.
// Usage: mono CloudServer.exe [port (8080)] [datadir (temp folder)]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelnoRa.Stubs
{
    public class CloudServer
    {
        public class Client { public int cid; public string lic, ver; }
        public class User { public string name, hash; }
        public class Race
        {
            public int raceid, cid, rgid, seq, mintilex, maxtilex, mintiley, maxtiley;
            public long firstutc, startutc, endutc;
            public string owner, name, comment, state, evttype, lic, file;
            public bool locked, isPrivate, replace;
        }
        public class Track { public int id; public string owner, name, file; public long firstutc, endutc; public bool isPrivate; public int[] raceids; }
        public class State
        {
            public int NextCid = 1, NextRaceId = 1, NextTrackId = 1;
            public List<Client> Clients = new List<Client>();
            public List<User> Users = new List<User>();
            public Dictionary<string, string> Sessions = new Dictionary<string, string>();
            public List<Race> Races = new List<Race>();
            public List<Track> Tracks = new List<Track>();
            public Dictionary<int, string> Schedules = new Dictionary<int, string>();
        }
        struct Pt { public DateTime utc; public double lat, lon; }

        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        static readonly string[] States = { "ONLINE", "HIDDEN", "POSTPONED" };
        readonly HttpListener _listener = new HttpListener();
        readonly string _dir;
        readonly State _state = new State();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            string dir = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "SelnoRaCloud");
            new CloudServer(port, dir).Start();
            Console.WriteLine("SelnoRa cloud stand-in on http://127.0.0.1:{0}/, data in {1}", port, dir);
            Thread.Sleep(Timeout.Infinite);
        }

        public CloudServer(int port, string dir)
        {
            _dir = dir;
            Directory.CreateDirectory(Path.Combine(dir, "reports"));
            string statePath = Path.Combine(dir, "state.json");
            if (File.Exists(statePath))
                _state = JsonConvert.DeserializeObject<State>(File.ReadAllText(statePath));
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Run) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        void Run()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception e) { Reply(ctx, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message)); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var files = new Dictionary<string, byte[]>();
            var form = ReadForm(ctx.Request, files);
            Func<string, string> f = k => form.ContainsKey(k) ? form[k] : "";
            string path = ctx.Request.Url.AbsolutePath, user = UserOf(ctx.Request);
            string svc = path.StartsWith("/cloud/service/") ? path.Substring(15) : null;

            if (path.StartsWith("/web/license/"))
                Text(ctx, "Licence requests are refused", 403);
            else if (path.StartsWith("/web/update/error_report/"))
            {
                File.WriteAllText(Path.Combine(_dir, "reports", Path.GetFileName(f("name"))), f("report"));
                Text(ctx, "ok");
            }
            else if (path.StartsWith("/api/maptiles/"))
                Reply(ctx, 200, "image/png", Picture(512, Color.LightSteelBlue));
            else if (path == "/cloud/auth/login")
            {
                string hash = Hash(f("password"));
                User u = _state.Users.Find(x => x.name == f("username"));
                if (f("username") == "" || (u != null && u.hash != hash)) { Text(ctx, "Login refused", 403); return; }
                if (u == null) _state.Users.Add(new User { name = f("username"), hash = hash });
                ctx.Response.AppendCookie(new Cookie("tt8473", NewSession(f("username")), "/cloud/"));
                Save();
                Text(ctx, "ok");
            }
            else if (path == "/cloud/auth/token")
            {
                if (f("code") == "") { Text(ctx, "No code", 403); return; }
                if (_state.Users.Find(x => x.name == f("code")) == null) _state.Users.Add(new User { name = f("code") });
                string token = NewSession(f("code"));
                Save();
                Json(ctx, new { token, expires = DateTime.UtcNow.AddDays(30).ToString("o"), username = f("code") });
            }
            else if (svc == "client/get")
            {
                var c = new Client { cid = _state.NextCid++, lic = f("lic"), ver = f("ver") };
                _state.Clients.Add(c);
                Save();
                Json(ctx, new { c.cid });
            }
            else if (svc == "client/post")
            {
                int cid = Int(f("cid"));
                Client c = _state.Clients.Find(x => x.cid == cid);
                if (c == null) _state.Clients.Add(c = new Client { cid = cid });
                c.lic = f("lic"); c.ver = f("ver");
                _state.NextCid = Math.Max(_state.NextCid, cid + 1);
                Save();
                Json(ctx, new { cid, tlic = 0, days = 0, appcode = 0, newlic = 0, first = "", last = "", expiry = "", error = "" });
            }
            else if (svc == "logout")
            {
                foreach (var key in _state.Sessions.Where(s => s.Value == user).Select(s => s.Key).ToList())
                    _state.Sessions.Remove(key);
                Save();
                Text(ctx, "ok");
            }
            else if (svc == "profile/get" || svc == "mugshot/get")
            {
                int uid = _state.Users.FindIndex(x => x.name == user) + 1;
                if (uid == 0 && f("uid") == "") Text(ctx, "Not logged in", 403);
                else if (svc == "mugshot/get") Reply(ctx, 200, "image/png", Picture(64, Color.Gray));
                else Json(ctx, new { uid, username = user, firstname = "", lastname = "", country = "", club = "" });
            }
            else if (svc == "upload_race/put")
            {
                int id = Int(f("raceid"));
                Race r = _state.Races.Find(x => x.raceid == id);
                if (r == null) _state.Races.Add(r = new Race { raceid = _state.NextRaceId++, owner = user });
                r.cid = Int(f("cid")); r.lic = f("lic"); r.rgid = Int(f("rgid")); r.seq = Int(f("seq"));
                r.firstutc = Long(f("firstutc")); r.startutc = Long(f("startutc")); r.endutc = Long(f("endutc"));
                r.mintilex = Int(f("mintilex")); r.maxtilex = Int(f("maxtilex")); r.mintiley = Int(f("mintiley")); r.maxtiley = Int(f("maxtiley"));
                r.name = f("name"); r.comment = f("comment"); r.state = f("state"); r.evttype = f("evttype");
                r.locked = f("locked") == "1"; r.isPrivate = f("private") == "1"; r.replace = f("replace") == "1";
                if (files.ContainsKey("racettz"))
                    File.WriteAllBytes(r.file = Path.Combine(_dir, "race_" + r.raceid + ".ttz"), files["racettz"]);
                Save();
                Text(ctx, "Race saved (" + r.raceid + ")");
            }
            else if (svc == "regatta_data/get")
            {
                int rgid = Int(f("rgid"));
                var regattas = _state.Races.Where(r => r.rgid != 0 && (rgid == 0 || r.rgid == rgid)).GroupBy(r => r.rgid)
                    .Select(g => new
                    {
                        rgmeta = new { name = "Regatta " + g.Key, startdate = FromUx(g.Min(r => r.startutc)).ToString("yyyy-MM-dd"), comment = "", tags = "", lockimage = false, rgid = g.Key },
                        races = g.OrderBy(r => r.seq).Select(RaceMeta).ToArray()
                    }).ToArray();
                Json(ctx, new { regattas });
            }
            else if (svc == "race_ttz/get")
            {
                Race r = _state.Races.Find(x => x.raceid == Int(f("raceid")));
                if (r == null || r.file == null) Text(ctx, "No such race", 404);
                else Reply(ctx, 200, "application/x-gzip", File.ReadAllBytes(r.file));
            }
            else if (svc == "scheduled_race_data")
                Json(ctx, new { races = _state.Races.Where(r => r.owner == user && FromUx(r.endutc) >= DateTime.UtcNow).Select(RaceMeta).ToArray() });
            else if (svc != null && svc.StartsWith("upload_schedule/"))
            {
                int id = Int(f("raceid"));
                if (svc == "upload_schedule/delete") _state.Schedules.Remove(id);
                else _state.Schedules[id] = f("schedule");
                Save();
                Text(ctx, "ok");
            }
            else if (svc == "upload_track")
            {
                var t = new Track
                {
                    id = _state.NextTrackId++, owner = user, firstutc = Long(f("firstutc")), endutc = Long(f("endutc")),
                    isPrivate = f("privacy") == "1", raceids = JsonConvert.DeserializeObject<int[]>(f("raceids"))
                };
                File.WriteAllBytes(t.file = Path.Combine(_dir, "track_" + t.id + ".tfz"), files["tfz"]);
                ReadTfz(t.file, out t.name);
                _state.Tracks.Add(t);
                Save();
                Text(ctx, "ok");
            }
            else if (svc == "matching_races")
            {
                var metas = JObject.Parse(f("trackmeta"))["trackmeta"].ToList();
                var races = _state.Races.Select(r => new
                {
                    r.raceid, r.name, r.mintilex, r.maxtilex, r.mintiley, r.maxtiley,
                    tracks = metas.Where(m => Long((string)m["start"]) <= r.endutc && Long((string)m["end"]) >= r.firstutc).Select(m => (string)m["filename"]).ToArray(),
                    startutc = r.startutc.ToString()
                }).Where(r => r.tracks.Length > 0).ToArray();
                Json(ctx, new { races });
            }
            else if (svc == "get_tracks/get" || svc == "get_my_tracks/get")
            {
                DateTime from = DateTime.Parse(f("utc"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                DateTime to = from.AddSeconds(Int(f("span")));
                bool mine = svc == "get_my_tracks/get";
                int tx = Int(f("tilex")), ty = Int(f("tiley")), rad = Int(f("tileradius"));
                Ttz(ctx, _state.Tracks.Where(t => mine ? t.owner == user : (!t.isPrivate || t.owner == user)), from, to,
                    p => mine || p.Any(q => Math.Abs(TileX(q.lon) - tx) <= rad && Math.Abs(TileY(q.lat) - ty) <= rad));
            }
            else if (svc != null && svc.StartsWith("race_update_ttz/"))
            {
                int id = Int(svc.Split('/')[1]);
                DateTime from = DateTime.Parse(f("updateutc"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                Ttz(ctx, _state.Tracks.Where(t => t.raceids.Contains(id)), from, DateTime.MaxValue, p => true);
            }
            else
                Text(ctx, "Not found", 404);
        }

        static object RaceMeta(Race r)
        {
            return new { r.seq, r.name, startutc = r.startutc.ToString(), endutc = r.endutc.ToString(), r.rgid, r.raceid, state = Math.Max(0, Array.IndexOf(States, r.state)), updateinterval = 0, updatewindow = 0 };
        }

        string UserOf(HttpListenerRequest req)
        {
            Cookie cookie = req.Cookies["tt8473"];
            string auth = req.Headers["Authorization"], key = cookie != null ? cookie.Value : null, user;
            if (key == null && auth != null && auth.StartsWith("Bearer ")) key = auth.Substring(7);
            return key != null && _state.Sessions.TryGetValue(key, out user) ? user : "";
        }

        string NewSession(string user)
        {
            string key = Guid.NewGuid().ToString("N");
            _state.Sessions[key] = user;
            return key;
        }

        void Save()
        {
            File.WriteAllText(Path.Combine(_dir, "state.json"), JsonConvert.SerializeObject(_state, Newtonsoft.Json.Formatting.Indented));
        }

        // Multipart parts may have header lines ending in LF only (Mono); urlencoded bodies come from WebClient.
        static Dictionary<string, string> ReadForm(HttpListenerRequest req, Dictionary<string, byte[]> files)
        {
            var form = new Dictionary<string, string>();
            byte[] body;
            using (var ms = new MemoryStream()) { req.InputStream.CopyTo(ms); body = ms.ToArray(); }
            string type = req.ContentType ?? "";
            if (type.StartsWith("application/x-www-form-urlencoded"))
            {
                var nvc = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                foreach (string key in nvc.AllKeys) form[key] = nvc[key];
            }
            else if (type.StartsWith("multipart/form-data"))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Trim('"');
                foreach (string raw in Latin1.GetString(body).Split(new[] { boundary }, StringSplitOptions.None).Skip(1))
                {
                    if (raw.StartsWith("--")) break;
                    string part = raw.TrimStart('\r', '\n');
                    int crlf = part.IndexOf("\r\n\r\n"), lf = part.IndexOf("\n\n");
                    bool isCrlf = crlf >= 0 && (lf < 0 || crlf < lf);
                    int end = isCrlf ? crlf : lf;
                    if (end < 0) continue;
                    string headers = part.Substring(0, end), data = part.Substring(end + (isCrlf ? 4 : 2));
                    data = data.EndsWith("\r\n") ? data.Substring(0, data.Length - 2) : data.TrimEnd('\n');
                    string name = Regex.Match(headers, "\\bname=\"([^\"]*)\"").Groups[1].Value;
                    if (headers.Contains("filename=")) files[name] = Latin1.GetBytes(data);
                    else form[name] = Encoding.UTF8.GetString(Latin1.GetBytes(data));
                }
            }
            return form;
        }

        // TFZ: gzip of 48-byte blocks: a tag block, the name blocks (4-char length, then the name), then one
        // record per point: 24-char UTC, 11-char lat, 11-char lon, POI flag, filler.
        static List<Pt> ReadTfz(string file, out string name)
        {
            byte[] b;
            using (var gz = new GZipStream(File.OpenRead(file), CompressionMode.Decompress))
            using (var ms = new MemoryStream()) { gz.CopyTo(ms); b = ms.ToArray(); }
            int len = int.Parse(Encoding.ASCII.GetString(b, 48, 4).Trim());
            name = Encoding.UTF8.GetString(b, 52, len);
            var pts = new List<Pt>();
            for (int i = 48 * (1 + Math.Max(2, (4 + len + 47) / 48)); i + 48 <= b.Length; i += 48)
            {
                string rec = Encoding.ASCII.GetString(b, i, 48);
                pts.Add(new Pt
                {
                    utc = DateTime.Parse(rec.Substring(0, 24), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                    lat = double.Parse(rec.Substring(24, 11), CultureInfo.InvariantCulture),
                    lon = double.Parse(rec.Substring(35, 11), CultureInfo.InvariantCulture)
                });
            }
            return pts;
        }

        // TTZ: gzip of a Ttx document holding one gpx TrackData per track with points inside [from, to].
        static void Ttz(HttpListenerContext ctx, IEnumerable<Track> tracks, DateTime from, DateTime to, Func<List<Pt>, bool> near)
        {
            var list = new List<KeyValuePair<string, List<Pt>>>();
            foreach (var t in tracks)
            {
                string name;
                var pts = ReadTfz(t.file, out name).Where(p => p.utc >= from && p.utc <= to).ToList();
                if (pts.Count > 0 && near(pts)) list.Add(new KeyValuePair<string, List<Pt>>(name, pts));
            }
            var all = list.SelectMany(t => t.Value).ToList();
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress, true))
                using (var x = XmlWriter.Create(gz, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    x.WriteStartElement("Ttx");
                    x.WriteAttributeString("version", "1.0");
                    x.WriteAttributeString("creator", "SelnoRa");
                    x.WriteAttributeString("eventType", "Null");
                    x.WriteAttributeString("startUtc", Utc(all.Count > 0 ? all.Min(p => p.utc) : from));
                    x.WriteAttributeString("count", list.Count.ToString());
                    x.WriteAttributeString("event", "");
                    if (all.Count > 0) Bounds(x, "Bounds", all, false);
                    foreach (var t in list)
                    {
                        x.WriteStartElement("TrackData");
                        x.WriteStartElement("gpx");
                        x.WriteAttributeString("version", "1.1");
                        x.WriteAttributeString("creator", "SelnoRa");
                        x.WriteStartElement("metadata");
                        Bounds(x, "bounds", t.Value, true);
                        x.WriteStartElement("extensions");
                        x.WriteElementString("trackee", t.Key);
                        x.WriteElementString("count", t.Value.Count.ToString());
                        x.WriteElementString("firstTime", Utc(t.Value[0].utc));
                        x.WriteElementString("lastTime", Utc(t.Value[t.Value.Count - 1].utc));
                        x.WriteElementString("startTime", Utc(t.Value[0].utc));
                        x.WriteEndElement();
                        x.WriteEndElement();
                        x.WriteStartElement("trk");
                        x.WriteElementString("name", t.Key);
                        x.WriteStartElement("trkseg");
                        foreach (var p in t.Value)
                        {
                            x.WriteStartElement("trkpt");
                            x.WriteAttributeString("lat", p.lat.ToString("F8", CultureInfo.InvariantCulture));
                            x.WriteAttributeString("lon", p.lon.ToString("F8", CultureInfo.InvariantCulture));
                            x.WriteElementString("time", Utc(p.utc));
                            x.WriteEndElement();
                        }
                        x.WriteEndElement();
                        x.WriteEndElement();
                        x.WriteEndElement();
                        x.WriteEndElement();
                    }
                    x.WriteEndElement();
                }
                Reply(ctx, 200, "application/x-gzip", ms.ToArray());
            }
        }

        static void Bounds(XmlWriter x, string element, List<Pt> pts, bool lower)
        {
            x.WriteStartElement(element);
            foreach (var v in new[] { Tuple.Create("MinLat", pts.Min(p => p.lat)), Tuple.Create("MinLon", pts.Min(p => p.lon)),
                                      Tuple.Create("MaxLat", pts.Max(p => p.lat)), Tuple.Create("MaxLon", pts.Max(p => p.lon)) })
                x.WriteAttributeString(lower ? v.Item1.ToLower() : v.Item1, v.Item2.ToString("F8", CultureInfo.InvariantCulture));
            x.WriteEndElement();
        }

        static string Utc(DateTime t)
        {
            return t.ToString(t.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ssZ" : "yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        // Web-Mercator tile index at the program's tile zoom (WebServer.TileZoom = 15).
        static int TileX(double lon) { return (int)Math.Floor((lon + 180) / 360 * (1 << 15)); }
        static int TileY(double lat)
        {
            double r = lat * Math.PI / 180;
            return (int)Math.Floor((1 - Math.Log(Math.Tan(r) + 1 / Math.Cos(r)) / Math.PI) / 2 * (1 << 15));
        }

        static DateTime FromUx(long s) { return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(s); }
        static int Int(string s) { int v; int.TryParse(s, out v); return v; }
        static long Long(string s) { long v; long.TryParse(s, out v); return v; }

        static string Hash(string s)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "");
        }

        static byte[] Picture(int size, Color color)
        {
            using (var bmp = new Bitmap(size, size))
            using (var ms = new MemoryStream())
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        static void Json(HttpListenerContext ctx, object o)
        {
            Reply(ctx, 200, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)));
        }

        static void Text(HttpListenerContext ctx, string s, int status = 200)
        {
            Reply(ctx, status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(s));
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
