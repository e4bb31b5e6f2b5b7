// Stand-in for the separate scheduling engine (the timetable jar in RenbeZo's AutoPkJar folder), which is not rebuilt.
// AutoSchedulingService starts it with start.bat and calls http://localhost:{server.port}/timetable: allocateCourse
// (termId, weeks, userId, nowDate, sessionId), then outPutMessage (sessionId). It places no lessons: it counts the
// term's teaching classes (teaclassIds) and those with lessons in the weeks, in the client's own database
// (YNEdut8.db in the folder of druid.datasource.url, which names SQLiteDB\ZenmeDor.db beside it).
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace AutoPkEngine
{
    public class Engine : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Queue<string[]>> sessions = new Dictionary<string, Queue<string[]>>();
        readonly string db;
        readonly string[] classIds;

        public Engine(string propertiesPath)
        {
            var p = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(propertiesPath).Where(l => l.IndexOf('=') > 0 && !l.StartsWith("#")))
                p[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            string url = p["druid.datasource.url"].Substring("jdbc:sqlite://".Length);
            db = Path.Combine(Path.GetDirectoryName(OnDisk(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(propertiesPath)), url))), "YNEdut8.db");
            string ids;
            classIds = p.TryGetValue("teaclassIds", out ids) ? ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            listener.Prefixes.Add("http://localhost:" + p["server.port"] + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = listener.GetContext(); } catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(c));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { if (listener.IsListening) listener.Stop(); listener.Close(); }

        // The client lower-cases the path, as on a case-insensitive file system: each part is taken as it is on disk.
        static string OnDisk(string path)
        {
            string parent = Path.GetDirectoryName(path);
            if (parent == null) return path;
            parent = OnDisk(parent);
            string name = Path.GetFileName(path);
            return (Directory.Exists(parent) ? Directory.GetFileSystemEntries(parent) : new string[0])
                .FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) ?? Path.Combine(parent, name);
        }

        void Serve(HttpListenerContext c)
        {
            int code = 200;
            string text;
            try
            {
                var p = new Dictionary<string, string>();
                using (var rd = new StreamReader(c.Request.InputStream, Encoding.UTF8))
                    foreach (var pair in rd.ReadToEnd().Split('&').Where(x => x.Contains("=")))
                        p[WebUtility.UrlDecode(pair.Substring(0, pair.IndexOf('=')))] = WebUtility.UrlDecode(pair.Substring(pair.IndexOf('=') + 1));
                string path = Regex.Replace(c.Request.Url.AbsolutePath, "/{2,}", "/");
                if (path == "/timetable/allocateCourse") text = Reply(Allocate(p), "0", null);
                else if (path == "/timetable/outPutMessage") text = Progress(p["sessionId"]);
                else { code = 404; text = "not found"; }
            }
            catch (Exception e) { code = 500; text = e.Message; }
            var b = Encoding.UTF8.GetBytes(text);
            c.Response.StatusCode = code;
            // No connection is kept for a next request, which a stopped engine would still answer.
            c.Response.KeepAlive = false;
            c.Response.ContentType = "application/json;charset=UTF-8";
            c.Response.ContentLength64 = b.Length;
            c.Response.OutputStream.Write(b, 0, b.Length);
            c.Response.Close();
        }

        static string Reply(string message, string status, string result)
        {
            return "{\"message\":\"" + message + "\",\"status\":\"" + status + "\",\"result\":" + (result == null ? "null" : "\"" + result + "\"") + "}";
        }

        // The result is read by position: rate (percent of the classes with lessons), time (seconds since the
        // request's nowDate), class count. "4" (not every class placed) comes before "5" when classes lack lessons.
        string Allocate(Dictionary<string, string> p)
        {
            var weeks = p["weeks"].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
            var classes = new List<string>();
            var placed = new HashSet<string>();
            using (var c = Open())
            {
                Read(c, "select ID from PK_TEACH_CLASS where PLATFORM_SYS_TERM_ID=@term", p["termId"], r => classes.Add(r.GetString(0)));
                Read(c, "select PK_TEACH_CLASS_ID, WEEK from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID=@term", p["termId"],
                    r => { if (weeks.Contains(Convert.ToInt32(r[1]))) placed.Add(Convert.ToString(r[0])); });
            }
            if (classIds.Length > 0) classes = classes.Intersect(classIds).ToList();
            int done = classes.Count(placed.Contains);
            DateTime start;
            int seconds = DateTime.TryParse(p["nowDate"], out start) ? Math.Max(0, (int)(DateTime.Now - start).TotalSeconds) : 0;
            string result = string.Format("{{sessionId:{0},rate:{1},time:{2},classCount:{3}}}", p["sessionId"],
                classes.Count == 0 ? 0 : done * 100 / classes.Count, seconds, classes.Count);
            var statuses = new Queue<string[]>();
            if (done < classes.Count) statuses.Enqueue(new[] { "4", result });
            statuses.Enqueue(new[] { "5", result });
            lock (sessions) sessions[p["sessionId"]] = statuses;
            return "";
        }

        string Progress(string sessionId)
        {
            lock (sessions)
            {
                Queue<string[]> q;
                if (!sessions.TryGetValue(sessionId, out q)) return Reply("", "null", null);
                var s = q.Count > 1 ? q.Dequeue() : q.Peek();
                return Reply("", s[0], s[1]);
            }
        }

        SQLiteConnection Open()
        {
            var c = new SQLiteConnection("Data Source=" + db);
            c.Open();
            return c;
        }

        static void Read(SQLiteConnection c, string sql, string term, Action<SQLiteDataReader> row)
        {
            using (var cmd = new SQLiteCommand(sql, c))
            {
                cmd.Parameters.AddWithValue("@term", term);
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) row(r);
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            using (new Engine(args.Length > 0 ? args[0] : "application.properties"))
                Thread.Sleep(Timeout.Infinite);
        }
    }
}
