// Stand-in for the school platform server at CommonConst.Url that RenbeZo (RenbeZo.ServiceClient's ServiceV8),
// V8PKLoginTool (V8PKLoginTool.ServiceClient's ServiceV8) and UpdateDetection call: oauth/token.htm,
// third/pkClient/*.htm, third/version/*.htm, two browser pages and the update service's update/*.htm. School, terms, base data, teaching plan and the program's versions with their packages come from
// data.json; everything users send is kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlatformServer
{
    public class Server : IDisposable
    {
        class Row { public JObject R; public string Term, By; public DateTime Added; public DateTime? Updated, Deleted; }
        class Upload { public string User, Term, Status; public HashSet<int> Weeks; public List<JObject> Rows; public JArray Conflicts = new JArray(); }
        class Waiter { public string User; public DateTime Seen; }

        static readonly string[] Ints = { "week", "day", "knob", "timeType", "lockType", "isAuto", "isAdjust" };
        static readonly string[] Strs = { "id", "termId", "teachclassId", "littleGroupId", "teachGroupName", "adminClassIdStr", "teaIdStr", "majorTeaIdStr",
            "adjuvantTeaIdStr", "classRoomIdStr", "orgNo", "userId", "createTime", "UpdateTime", "teachLittleGroupName" };
        // Keys of the uploaded timetable file (CourseResult.txt) -> ScheduleResult members.
        static readonly string[][] FileKeys = "id:id wk:week dy:day kb:knob ty:timeType tc:teachclassId lg:littleGroupId og:adminClassIdStr mt:majorTeaIdStr gn:teachGroupName at:adjuvantTeaIdStr ln:teachLittleGroupName rm:classRoomIdStr ar:orgNo IS_ADJUST:isAdjust"
            .Split(' ').Select(s => s.Split(':')).ToArray();

        readonly HttpListener listener = new HttpListener();
        readonly JObject data;
        readonly object gate = new object();
        readonly Dictionary<string, Row> rows = new Dictionary<string, Row>();
        readonly Dictionary<string, JObject> loginRecords = new Dictionary<string, JObject>();
        readonly Dictionary<string, Upload> uploads = new Dictionary<string, Upload>();
        readonly List<Upload> uploadQueue = new List<Upload>();
        readonly List<Waiter> autoQueue = new List<Waiter>();

        public Server(string dataPath, int port)
        {
            data = JObject.Parse(File.ReadAllText(dataPath));
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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

        public void Stop() { if (listener.IsListening) listener.Stop(); listener.Close(); }

        public void Dispose() { Stop(); }

        void Serve(HttpListenerContext c)
        {
            int code = 200;
            string type = "application/json;charset=UTF-8", text;
            byte[] bytes = null;
            string path = Regex.Replace(c.Request.Url.AbsolutePath, "/{2,}", "/");
            try
            {
                string file;
                var p = ReadParams(c.Request, out file);
                object r;
                lock (gate) r = Handle(Regex.Match(path, "(oauth|third|pages|update)/.*$").Value, p, file);
                if (r == null) { code = 404; text = "not found"; type = "text/plain"; }
                else if (r is string) { text = (string)r; type = "text/html;charset=UTF-8"; }
                else if (r is byte[]) { bytes = (byte[])r; text = ""; type = "application/octet-stream"; }
                else text = ((JToken)r).ToString(Formatting.None);
            }
            catch (Exception e) { code = 500; text = e.Message; type = "text/plain;charset=UTF-8"; }
            Console.WriteLine("{0} {1} -> {2}", c.Request.HttpMethod, path, code);
            var b = bytes ?? Encoding.UTF8.GetBytes(text);
            try
            {
                c.Response.StatusCode = code;
                c.Response.ContentType = type;
                c.Response.ContentLength64 = b.Length;
                c.Response.OutputStream.Write(b, 0, b.Length);
                c.Response.Close();
            }
            catch (Exception e) { Console.WriteLine("reply failed: " + e.Message); }
        }

        // Query string, then x-www-form-urlencoded body or multipart/form-data (file part -> file).
        static Dictionary<string, string> ReadParams(HttpListenerRequest q, out string file)
        {
            var p = new Dictionary<string, string>();
            file = null;
            int i = q.RawUrl.IndexOf('?');
            if (i >= 0) ParseForm(q.RawUrl.Substring(i + 1).TrimStart('?'), p);
            string body;
            using (var rd = new StreamReader(q.InputStream, Encoding.UTF8)) body = rd.ReadToEnd();
            string ct = q.ContentType ?? "";
            if (!ct.StartsWith("multipart/form-data")) { ParseForm(body, p); return p; }
            string boundary = "--" + ct.Substring(ct.IndexOf("boundary=") + 9).Trim('"');
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                int h = part.IndexOf("\r\n\r\n");
                if (h < 0) continue;
                string head = part.Substring(0, h), value = part.Substring(h + 4);
                if (value.EndsWith("\r\n")) value = value.Substring(0, value.Length - 2);
                if (head.Contains("filename=")) file = value;
                else p[Regex.Match(head, "name=\"([^\"]*)\"").Groups[1].Value] = value;
            }
            return p;
        }

        static void ParseForm(string s, Dictionary<string, string> p)
        {
            foreach (var pair in s.Split('&').Where(x => x.Length > 0))
            {
                int i = pair.IndexOf('=');
                p[WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? "" : WebUtility.UrlDecode(pair.Substring(i + 1));
            }
        }

        static JObject Env(JToken status, string message, JToken result = null)
        {
            var o = new JObject { ["message"] = message, ["status"] = status };
            if (result != null) o["result"] = result;
            return o;
        }

        static string Now(string format) { return DateTime.Now.ToString(format, CultureInfo.InvariantCulture); }

        static DateTime ParseTime(string s)
        {
            DateTime d;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue;
        }

        static HashSet<int> Weeks(string s)
        {
            int w;
            return new HashSet<int>(s.Split(',').Where(x => int.TryParse(x, out w)).Select(int.Parse));
        }

        static IEnumerable<string> Ids(JObject r, params string[] keys)
        {
            return keys.SelectMany(k => ((string)r[k] ?? "").Split(',')).Where(x => x.Length > 0).Distinct();
        }

        static JArray Page<T>(IEnumerable<T> items, string page, string size)
        {
            int n, s;
            int.TryParse(page, out n);
            if (!int.TryParse(size, out s) || s <= 0) s = int.MaxValue;
            return new JArray(items.Skip((int)Math.Min((long)n * s, int.MaxValue)).Take(s));
        }

        JObject Term(string termId) { return data["terms"].FirstOrDefault(t => (string)t["termId"] == termId) as JObject; }

        JToken Account(string userId) { return data["accounts"].FirstOrDefault(a => (string)a["userId"] == userId); }

        string UserName(string userId)
        {
            return (string)data["base"]["user"].FirstOrDefault(u => (string)u["userId"] == userId)?["userName"] ?? userId;
        }

        static string Owner(Row r) { return (string)r.R["userId"] ?? r.By; }

        IEnumerable<Row> Live(string term) { return rows.Values.Where(r => r.Term == term && r.Deleted == null); }

        // Keeps the ScheduleResult members only, ints as numbers, other values as non-empty strings.
        static JObject Normalize(JObject src, string term, string user)
        {
            var r = new JObject();
            int v;
            foreach (var k in Ints) if (int.TryParse((string)src[k], out v)) r[k] = v;
            foreach (var k in Strs) if (!string.IsNullOrEmpty((string)src[k])) r[k] = (string)src[k];
            r["termId"] = term;
            if (r["userId"] == null) r["userId"] = user;
            return r;
        }

        void Put(JObject r, string term, string by)
        {
            Row row;
            string id = (string)r["id"];
            if (id == null) return;
            if (!rows.TryGetValue(id, out row) || row.Deleted != null || row.Term != term)
                rows[id] = new Row { R = r, Term = term, By = by, Added = DateTime.Now };
            else { row.R = r; row.By = by; row.Updated = DateTime.Now; }
        }

        int Delete(IEnumerable<Row> del, string by)
        {
            var list = del.ToList();
            foreach (var r in list) { r.Deleted = DateTime.Now; r.By = by; }
            return list.Count;
        }

        // The given rows of user vs other users' stored rows at the same week, day, time type and knob sharing a class or a teacher.
        JArray Conflicts(IEnumerable<JObject> mine, string user, string term)
        {
            var others = Live(term).Where(o => Owner(o) != user).ToList();
            var result = new JArray();
            foreach (var m in mine)
            {
                var same = others.Where(o => Ints.Take(4).All(k => (int?)o.R[k] == (int?)m[k])).ToList();
                foreach (var kind in new[] { new[] { "1", "adminClassIdStr" }, new[] { "2", "majorTeaIdStr", "adjuvantTeaIdStr" } })
                    foreach (var id in Ids(m, kind.Skip(1).ToArray()))
                    {
                        var hits = same.Where(o => Ids(o.R, kind.Skip(1).ToArray()).Contains(id)).ToList();
                        if (hits.Count == 0) continue;
                        result.Add(new JObject
                        {
                            ["resultId"] = (string)m["id"], ["conflictType"] = kind[0], ["conflictId"] = id,
                            ["reason"] = new JArray(hits.Select(o => string.Format("与{0}第{1}周星期{2}第{3}节的课冲突", UserName(Owner(o)), o.R["week"], o.R["day"], o.R["knob"])))
                        });
                    }
            }
            return result;
        }

        void Process(Upload u)
        {
            uploadQueue.Remove(u);
            u.Conflicts = Conflicts(u.Rows, u.User, u.Term);
            if (u.Conflicts.Count > 0) { u.Status = "3"; return; }
            var ids = new HashSet<string>(u.Rows.Select(r => (string)r["id"]));
            Delete(Live(u.Term).Where(r => Owner(r) == u.User && u.Weeks.Contains((int?)r.R["week"] ?? 0) && !ids.Contains((string)r.R["id"])), u.User);
            foreach (var r in u.Rows)
            {
                Row old;
                if (rows.TryGetValue((string)r["id"], out old) && old.Deleted == null)
                    foreach (var prop in old.R.Properties()) if (r[prop.Name] == null) r[prop.Name] = prop.Value;
                Put(r, u.Term, u.User);
            }
            u.Status = "4";
        }

        // Over-limit counts: weekly hours of each teacher, room and class in the plan vs the free slots of a week.
        int[] Rationality(JObject plan)
        {
            var cal = plan["weekCalendar"].FirstOrDefault();
            int slots = cal == null ? 0 : ((int)cal["loopDays"] - 2) * ((int)cal["morning"] + (int)cal["pm"] + (int)cal["night"]) - plan["weekCalendarBan"].Count();
            Func<string, string, int> free = (type, id) => slots - plan["banAndSlots"].Count(s =>
                plan["ban"].Any(b => (string)b["banId"] == (string)s["banId"] && (string)b["limitType"] == type && (string)b["limitTypeId"] == id));
            var kinds = new[] { "2", "4", "1" };
            var need = kinds.ToDictionary(k => k, k => new Dictionary<string, int>());
            foreach (JObject sub in plan["subsection"])
            {
                int h;
                int.TryParse((string)sub["weekHour"], out h);
                var keys = Ids(sub, "majorTeaIdStr", "adjuvantTeaIdStr").Select(x => new[] { "2", x })
                    .Concat(Ids(sub, "classRoomIdStr").Select(x => new[] { "4", x }))
                    .Concat(plan["teaclassAndAdminClass"].Where(t => (string)t["teachClassId"] == (string)sub["teachClassId"]).Select(t => new[] { "1", (string)t["adminClassId"] }));
                foreach (var k in keys) { int n; need[k[0]].TryGetValue(k[1], out n); need[k[0]][k[1]] = n + h; }
            }
            return kinds.Select(t => need[t].Count(kv => kv.Value > free(t, kv.Key))).ToArray();
        }

        object Handle(string route, Dictionary<string, string> p, string file)
        {
            Func<string, string> P = k => { string v; return p.TryGetValue(k, out v) ? v : ""; };
            string term = P("termId"), user = P("userId");
            switch (route)
            {
                case "oauth/token.htm":
                    // Any request gets a fresh random token here, with no check of client or user
                    // credentials or of the grant type, while an OAuth 2.0 token endpoint answers
                    // a request with invalid credentials or an invalid grant with an error instead
                    // of a token.
                    return new JObject { ["access_token"] = Guid.NewGuid().ToString("N"), ["token_type"] = "bearer", ["expires_in"] = "43199", ["scope"] = "read write" };
                case "third/pkClient/login.htm":
                case "third/pkClient/loginZWZX.htm":
                {
                    var acc = data["accounts"].FirstOrDefault(a => (string)a["loginName"] == P("loginName") && (string)a["password"] == P("loginPassword"));
                    if (acc == null) return Env("0", ":您输入的密码和登录账号不匹配，请重新输入！");
                    var u = data["base"]["user"].First(x => (string)x["userId"] == (string)acc["userId"]);
                    return Env("1", "登录成功", new JObject { ["loginInfo"] = new JObject {
                        ["userId"] = u["userId"], ["userName"] = u["userName"], ["userType"] = (string)u["userType"], ["userNum"] = u["userNum"], ["token"] = Guid.NewGuid().ToString("N") } });
                }
                case "third/version/getCurVersion.htm":
                    return new JObject { ["message"] = "", ["status"] = 1, ["result"] = new JObject { ["code"] = data["code"] } };
                case "third/version/getCurrentVersion.htm":
                    return new JObject { ["message"] = "", ["status"] = 1, ["version"] = data["version"], ["result"] = data["version"] };
                case "third/pkClient/getTerm.htm":
                    return Env("1", "", new JObject { ["term"] = new JArray(data["terms"].Select(t => { var c = (JObject)t.DeepClone(); c.Remove("plan"); return c; })) });
                case "third/pkClient/getBase.htm":
                    return Term(term) == null ? Env("0", "学期不存在") : Env("1", "", data["base"].DeepClone());
                case "third/pkClient/getTeachPlan.htm":
                {
                    var t = Term(term);
                    if (t == null) return Env("0", "学期不存在");
                    var plan = (JObject)t["plan"].DeepClone();
                    plan["manageTeaClassStr"] = (string)Account(user)?["manageTeaClassStr"] ?? "";
                    return Env("1", "", plan);
                }
                case "third/pkClient/findScheduleResultsByTermId.htm":
                case "third/pkClient/findScheduleResultsByUserId.htm":
                {
                    var found = Live(term).Where(r => route.EndsWith("ByTermId.htm") || Owner(r) != user).Select(r => r.R);
                    var filter = new[] { "orgClassIds:adminClassIdStr", "teaIds:majorTeaIdStr", "teaIds:adjuvantTeaIdStr", "roomIds:classRoomIdStr", "teaClassIds:teachclassId" }
                        .Select(f => f.Split(':')).Where(f => P(f[0]).Length > 0).ToList();
                    if (filter.Count > 0) found = found.Where(r => filter.Any(f => Ids(r, f[1]).Intersect(P(f[0]).Split(',')).Any()));
                    var list = found.ToList();
                    int page;
                    int.TryParse(P("pageNumber"), out page);
                    return new JObject { ["msg"] = "", ["status"] = "1", ["count"] = list.Count, ["pageNumber"] = page, ["result"] = Page(list, P("pageNumber"), P("pageSize")) };
                }
                case "third/pkClient/syncGetScheduleResults.htm":
                {
                    bool all = user.EndsWith("getallId");
                    if (all) user = user.Substring(0, user.Length - 8);
                    DateTime since = ParseTime(P("lastGetDate"));
                    var mine = rows.Values.Where(r => r.Term == term && (all || r.By != user));
                    string op = P("operateType");
                    var changed = op == "1" ? mine.Where(r => r.Deleted == null && r.Added >= since)
                        : op == "3" ? mine.Where(r => r.Deleted == null && r.Updated >= since)
                        : Enumerable.Empty<Row>();
                    return Env("1", "", new JObject
                    {
                        ["resultStr"] = Page(changed.Select(r => r.R), P("pageNumber"), P("pageSize")),
                        ["deleteStr"] = op == "2" ? Page(mine.Where(r => r.Deleted >= since).Select(r => (string)r.R["id"]), P("pageNumber"), P("pageSize")) : new JArray(),
                        ["curTime"] = Now("yyyy-MM-dd HH:mm:ss")
                    });
                }
                case "third/pkClient/getCurTime.htm":
                    return Env("1", "", Now("yyyy-MM-dd HH:mm:ss,fff"));
                case "third/pkClient/syncUploadScheduleResults.htm":
                {
                    List<JObject> upserts;
                    try { upserts = new[] { "addStr", "updateStr" }.Where(k => P(k).Trim().Length > 0).SelectMany(k => JArray.Parse(P(k)).Cast<JObject>()).ToList(); }
                    catch (JsonException) { return Env("0", "数据格式错误"); }
                    foreach (var r in upserts) Put(Normalize(r, term, user), term, user);
                    var del = new HashSet<string>(P("deleteStr").Split(','));
                    Delete(Live(term).Where(r => del.Contains((string)r.R["id"])), user);
                    return Env("1", "上传成功");
                }
                case "third/pkClient/uploadScheduleResultsByFile.htm":
                {
                    Upload u;
                    string uuid = P("uuid");
                    if (P("state") == "0")
                    {
                        if (file == null || Term(term) == null) return Env("-1", "没有上传文件或学期不存在", new JArray());
                        List<JObject> list;
                        try { list = JArray.Parse(file).Cast<JObject>().Select(o => Normalize(new JObject(FileKeys.Where(k => o[k[0]] != null).Select(k => new JProperty(k[1], o[k[0]]))), term, user)).ToList(); }
                        catch (JsonException) { return Env("-1", "文件格式错误", new JArray()); }
                        u = new Upload { User = user, Term = term, Status = "0", Weeks = Weeks(P("weeks")), Rows = list };
                        uploads[uuid] = u;
                        uploadQueue.Add(u);
                        return Env("0", (uploadQueue.Count - 1) + "/" + uploadQueue.Count, new JArray());
                    }
                    if (!uploads.TryGetValue(uuid, out u)) return Env("-1", "上传任务不存在", new JArray());
                    if (P("state") == "2")
                    {
                        uploadQueue.Remove(u);
                        uploads.Remove(uuid);
                        if (u.Status == "4") Delete(Live(u.Term).Where(r => u.Rows.Any(x => (string)x["id"] == (string)r.R["id"])), user);
                        return Env("1", "已取消", new JArray());
                    }
                    if (u.Status == "1") Process(u);
                    else if (u.Status == "0")
                    {
                        if (uploadQueue.IndexOf(u) > 0) Process(uploadQueue[0]);
                        int ahead = uploadQueue.IndexOf(u);
                        if (ahead > 0) return Env("0", ahead + "/" + uploadQueue.Count, new JArray());
                        u.Status = "1";
                    }
                    return Env(u.Status, u.Status == "1" ? "正在验证冲突" : u.Status == "3" ? "存在冲突" : "上传完成", u.Conflicts);
                }
                case "third/pkClient/findMessageByUpload.htm":
                {
                    Upload u;
                    if (!uploads.TryGetValue(P("uploadId"), out u)) return Env("1", "上传任务不存在");
                    int ahead = uploadQueue.IndexOf(u);
                    return ahead > 0 ? Env("0", uploadQueue[0].User) : Env(u.Status == "0" || u.Status == "1" ? "2" : u.Status == "3" ? "3" : "4", "");
                }
                case "third/pkClient/findServiceConflict.htm":
                    return Env("1", "", Conflicts(Live(term).Where(r => Owner(r) == user).Select(r => r.R).ToList(), user, term));
                case "third/pkClient/clearScheduleResults.htm":
                case "third/pkClient/batchClearScheduleResults.htm":
                {
                    var weeks = Weeks(P("weeks"));
                    bool batch = route.Contains("batch");
                    int n = Delete(Live(term).Where(r => Owner(r) == user && weeks.Contains((int?)r.R["week"] ?? 0) && (!batch || (int?)r.R["lockType"] != 2)), user);
                    return batch ? Env("1", "清除成功", n.ToString()) : Env("1", "清除成功");
                }
                case "third/pkClient/saveLoginRecord.htm":
                    loginRecords[user] = new JObject { ["platformSysUserId"] = user, ["loginIP"] = P("ip"), ["loginUUID"] = P("uuid"), ["loginDate"] = Now("yyyy-MM-dd HH:mm:ss") };
                    return Env("1", "保存成功");
                case "third/pkClient/getLoginRecordByUserId.htm":
                {
                    JObject rec;
                    return loginRecords.TryGetValue(user, out rec) ? Env("1", "", rec) : Env("1", "");
                }
                case "third/pkClient/updateTimeTableState.htm":
                {
                    // 0 reset and queue, 1 poll ("2" = your turn, "1" + "N/M" = N ahead), 2 heartbeat, 3 finished; silent for 30 s = gone.
                    autoQueue.RemoveAll(w => w.User != user && (DateTime.Now - w.Seen).TotalSeconds > 30);
                    string state = P("state");
                    if (state == "0" || state == "3") autoQueue.RemoveAll(w => w.User == user);
                    var me = autoQueue.FirstOrDefault(w => w.User == user);
                    if (me == null && state != "3") autoQueue.Add(me = new Waiter { User = user });
                    if (me != null) me.Seen = DateTime.Now;
                    int ahead = autoQueue.IndexOf(me);
                    if (state != "1") return Env("1", "");
                    return ahead == 0 ? Env("2", "") : Env("1", ahead + "/" + autoQueue.Count);
                }
                case "third/pkClient/rationalityCheckCount.htm":
                {
                    var t = Term(term);
                    if (t == null) return Env("1", "学期不存在");
                    var c = Rationality((JObject)t["plan"]);
                    return Env("0", "", new JObject { ["teacher"] = c[0], ["classroom"] = c[1], ["adminClass"] = c[2] });
                }
                case "pages/third/anonymous/rationalityCheck.html":
                {
                    var t = Term(term);
                    var c = t == null ? new int[3] : Rationality((JObject)t["plan"]);
                    return string.Format("<html><body>超课时教师 {0}，教室 {1}，行政班 {2}</body></html>", c[0], c[1], c[2]);
                }
                case "update/getUpdateInfo.htm":
                {
                    // 0 newer version (mandatory if any skipped one is), 2 current, 4 version unknown, 5 local version above the newest.
                    string mine = P("proVersionCode");
                    var versions = data["update"].Where(v => (string)v["productCode"] == P("productCode")).OrderBy(v => (int)v["proVersionCode"]).ToList();
                    int code;
                    if (versions.Count > 0 && int.TryParse(mine, out code) && code > (int)versions.Last()["proVersionCode"])
                        return Env(5, "本地版本高于服务器版本", new JObject { ["newesProVersionCode"] = versions.Last()["proVersionCode"] });
                    if (!versions.Any(v => (string)v["proVersionCode"] == mine)) return Env(4, "当前版本不存在");
                    var newer = versions.SkipWhile(v => (string)v["proVersionCode"] != mine).Skip(1).ToList();
                    if (newer.Count == 0) return Env(2, "已是最新版本");
                    var last = newer.Last();
                    return Env(0, "", new JObject { ["fileSize"] = Convert.FromBase64String((string)last["package"]).Length, ["attachmentId"] = last["attachmentId"],
                        ["newesProVersionCode"] = last["proVersionCode"], ["isMustUpdate"] = newer.Any(v => (bool?)v["isMustUpdate"] == true),
                        ["changeNote"] = string.Join("\r\n", newer.Select(v => (string)v["changeNote"])) });
                }
                case "update/downloadFile.htm":
                {
                    var v = data["update"].FirstOrDefault(x => (string)x["attachmentId"] == P("attachmentId") && x["package"] != null);
                    return v == null ? null : Convert.FromBase64String((string)v["package"]);
                }
                case "third/auth/forwardPage.htm":
                    return "<html><body>" + WebUtility.HtmlEncode(UserName(P("openId")) + " " + P("urlStr")) + "</body></html>";
            }
            return null;
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 1) { Console.WriteLine("usage: PlatformServer.exe PORT [data.json]"); return; }
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            using (new Server(dataPath, int.Parse(args[0])))
            {
                Console.WriteLine("listening on http://127.0.0.1:" + args[0] + "/ (Enter or Ctrl+C stops)");
                var quit = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                new Thread(() => { if (Console.ReadLine() != null) quit.Set(); }) { IsBackground = true }.Start();
                quit.WaitOne();
            }
        }
    }
}
