/*
 * Runs one automatic timetable job through an external Java service on the local machine.
 * AutoScheduling first stops any running instance with a stop script. It then rewrites the
 * service's application.properties with the SQLite path, a free port and the teaching class ids,
 * and starts the service with a start script. It posts the request and polls a progress endpoint
 * on the calling thread until the run finishes, fails or passes the configured timeout. Each
 * status change is parsed into an AutoCyclePlanResult for ActionProgressInject; the final status
 * also feeds ActionSaveToDbInject, and the service is stopped again when monitoring ends.
 */
namespace RenbeZo.Services
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.IO;
    using System.Diagnostics;
    using CommonHelper;
    using RenbeZo.Global.Helper;
    using RenbeZo.Models;
    using RenbeZo.Models.Enums;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// 排课服务
    /// </summary>
    public class AutoSchedulingService
    {
        /// <summary>
        /// Static and rewritten by every AutoScheduling call with the port chosen in
        /// ModifyPropertiesFile, so all instances send requests to whichever service was configured
        /// last.
        /// </summary>
        private static string BaseUrl = "http://localhost:8088/timetable";
        private const string AutoArrangeMethod = "/allocateCourse";
        private const string ProgressMethod = "/outPutMessage";
        private const string EmptyStart = "{\"message\":\"\",\"status\":\"null\",\"result\":null}";
        private const string EmptyOver = "{\"message\":\"\",\"status\":\"5\",\"result\":null}";
        /// <summary>
        /// StartService replaces this with a path built from JAVA_HOME before using it.
        /// </summary>
        private string strJavaPath = "\"C:\\Program Files\\Java\\jre1.8.0_51\\bin\\java.exe \"";
        private string argRunning = " -jar " + System.Environment.CurrentDirectory + "\\timetable-1.0-SNAPSHOT.jar";
        /// <summary>
        /// Holds -1 until StartService stores the launched java process id; CloseJarDeployed looks
        /// the process up by this value.
        /// </summary>
        private int myProcessID = -1;
        /// <summary>
        /// Loop flag for TestMonitorProgress: set true before each run and cleared in
        /// InvokeInjection once the final result has been handed to ActionSaveToDbInject.
        /// </summary>
        private bool isStartProgress = true;
        /// <summary>
        /// A new GUID per run, sent with the start request and with every progress poll so the
        /// polls are matched to this run.
        /// </summary>
        private string sessionId = "";
        /// <summary>
        /// Folder under the application base directory holding start.bat, stop.bat and
        /// application.properties; BaseDirectory ends with a separator, so none is added here.
        /// </summary>
        private string jarDictory = string.Format("{0}AutoPkJar", AppDomain.CurrentDomain.BaseDirectory);
        private Process p;
        private Thread tDeployPackage;
        private Thread tMonitorProgress;
        private int arrangeCount;
        /// <summary>
        /// 排课超时时间
        /// </summary>
        private int scheduleTimeout;

        public AutoSchedulingService()
        {
            // Compared with Stopwatch milliseconds, so the setting is in milliseconds, e.g.
            // "600000" allows ten minutes; a missing or non-numeric setting leaves 0, and the
            // first poll then times out.
            int.TryParse(new ConfigService().ReadSetting("AutoPlanCouseTime"), out scheduleTimeout);
        }

        /// <summary>
        /// Receives the parsed result each time the polled status changes; while it is null no
        /// result is built, so the polling loop can only end by timeout.
        /// </summary>
        public Action<AutoCyclePlanResult> ActionProgressInject
        {
            get;
            set;
        }
        /// <summary>
        /// Called with the run time in whole seconds and the success rate when status "5" arrives;
        /// both this and ActionProgressInject must be set for the polling loop to be told to stop.
        /// </summary>
        public Action<int, int> ActionSaveToDbInject
        {
            get;
            set;
        }

        /// <summary>
        /// 自动排课调用接口
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="userId"></param>
        /// <param name="adminDomain"></param>
        /// <param name="weeks"></param>
        /// <param name="pkTime"></param>
        public void AutoScheduling(string termId, string userId, string[] adminDomain, int[] weeks, string pkTime)
        {
            string strTermId = termId;
            string userid = userId;
            string strWeeks = "";
            // The session id must exist before the start request; every later poll reuses it.
            sessionId = Guid.NewGuid().ToString();
            // Stopping first keeps an earlier instance from holding the port while the properties
            // are rewritten; ProcessFile blocks until the script exits.
            EndServiceNew();
            // Must run before StartServiceNew so the service reads the new port, database path and
            // class ids when it starts.
            int validPort = ModifyPropertiesFile(adminDomain);
            AutoSchedulingService.BaseUrl = string.Format("http://localhost:{0}/timetable", validPort);
            StartServiceNew();
            // Weeks travel as one comma string, e.g. {3,4,5} becomes "3,4,5".
            strWeeks = string.Join(",", weeks);
            Hashtable ht = new Hashtable();
            ht.Add("termId", strTermId);
            ht.Add("weeks", strWeeks);
            ht.Add("userId", userid);
            ht.Add("nowDate", pkTime);
            ht.Add("sessionId", sessionId);
            isStartProgress = true;
            // Runs on the calling thread, so AutoScheduling returns only after the run ends, fails
            // or times out and the service has been stopped again.
            TestMonitorProgress(ht);
        }

        #region 启/关jar组件
        /// <summary>
        /// 启动jar
        /// </summary>
        /// <param name="isDisplay">是否显示cmd命令</param>
        private void StartJarDeployed(bool isDisplay)
        {
            // Runs StartServiceNew on a pool thread and returns without waiting for it.
            Task.Factory.StartNew(StartServiceNew);
        }

        /// <summary>
        /// 关闭当前的jar进程
        /// </summary>
        private void CloseJarDeployed()
        {
            Process p = null;
            try
            {
                // Throws when no process has that id, including the initial -1; the empty catch
                // leaves p null, so nothing is killed.
                p = Process.GetProcessById(myProcessID);
            }
            catch (Exception ex) { }
            if (p != null)
            {
                p.Kill();
            }
        }
        #endregion

        #region  监测进度
        private void TestMonitorProgress(Hashtable ht)
        {
            try
            {
                //线程休眠2秒，等待jar启动完成
                System.Threading.Thread.Sleep(2000);
                string strValue = string.Empty;
                // Up to 16 attempts with two seconds between failures; counting the first
                // two-second wait, the service has about 34 seconds to accept the request before
                // the last error is rethrown to the outer catch.
                for (int i = 0; i <= 15; i++)
                {
                    try
                    {
                        AutoSchedulingService.BaseUrl.QueryStrGetWebService(AutoArrangeMethod, out strValue, ht, false, true);
                        break;
                    }
                    catch (Exception ex)
                    {
                        System.Threading.Thread.Sleep(2000);
                        if (i == 15)
                        {
                            throw ex;
                        }
                    }
                }
                // Timing starts only after the request is accepted, so startup retries do not
                // count toward scheduleTimeout.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Starting from "0" means the first reported status other than "0" counts as a
                // change and reaches the callbacks.
                string prevStatus = "0";
                while (isStartProgress)
                {
                    // Each poll returns the status it saw, which becomes the baseline for the next
                    // one, so callbacks fire only on changes; polls are about 200 ms apart plus
                    // request time.
                    prevStatus = GetProgressStatus(prevStatus);
                    System.Threading.Thread.Sleep(200);
                    long timeLong = stopwatch.ElapsedMilliseconds;
                    if (timeLong > scheduleTimeout)
                    {
                        throw new TimeoutException("排课时间超时,超时值为：" + scheduleTimeout);
                    }
                }
            }
            catch (Exception ex)
            {
                // Startup failures and timeouts end here and are only logged; the caller receives
                // no exception.
                Log.SaveAs(GetType(), "####################自动排课出现异常：" + ex.Message + "############", null);
            }
            finally
            {
                // Stops the service whatever way the loop ended.
                EndServiceNew();
            }
        }

        /// <summary>
        /// 读取排课进程接口返回的进度
        /// </summary>
        /// <param name="prevStatus"></param>
        /// <returns></returns>
        private string GetProgressStatus(string prevStatus)
        {
            //发送入参
            Hashtable hash = new Hashtable();
            hash.Add("sessionId", this.sessionId);
            AutoCyclePlanResult displayEntity = null;

            // A failed request or an exception while parsing lands in the empty catch and the
            // previous status is returned unchanged, so a bad poll is simply retried on the next
            // pass.
            try
            {
                string strValue = string.Empty;
                string strProgress = AutoSchedulingService.BaseUrl.QueryStrGetWebService(ProgressMethod, out strValue, hash, false, true);
                prevStatus = InvokeInjection(prevStatus, strProgress, out displayEntity);
                Console.WriteLine("---AutoSchedulingService#320#---" + DateTime.Now + ",Progress=" + strProgress);
            }
            catch (Exception exceptionReadProgress)
            {
            }
            return prevStatus;
        }

        private string InvokeInjection(string oldStatus, string strProgress, out AutoCyclePlanResult displayEntity)
        {
            string prevStatus = oldStatus;
            displayEntity = null;
            // The status field of the deserialized progress decides everything that follows.
            JsonAutoArrangeItem jsonArrangeItem = strProgress.JsonDeserialize<JsonAutoArrangeItem>();
            if (jsonArrangeItem != null)
            {
                bool isInvoked = false;
                string strStatus = jsonArrangeItem.status;
                // Same status twice does nothing, e.g. "2" then "2"; "2" then "5" goes on to the
                // callbacks.
                if (!strStatus.Equals(prevStatus))
                {
                    isInvoked = true;
                }
                if (isInvoked)
                {
                    prevStatus = strStatus;
                    //显示进度
                    if (this.ActionProgressInject != null)
                    {
                        AutoCyclePlanResult displayEntityTmp = ConvertJsonobjToDisplayEntity(jsonArrangeItem);
                        this.ActionProgressInject.Invoke(displayEntityTmp);
                        // "5" is the final state; the same entity supplies the time and success
                        // rate parsed by ConvertJsonobjToDisplayEntity.
                        if (strStatus == "5")
                        {
                            if (this.ActionSaveToDbInject != null)
                            {
                                displayEntity = displayEntityTmp;
                                // Time was built from whole seconds, so this cast loses nothing.
                                int timeSeconds = (int)displayEntity.Time.TotalSeconds;
                                int pkRate = displayEntity.SuccessRate;
                                this.ActionSaveToDbInject(timeSeconds, pkRate);
                                // The only place the polling loop is told to stop.
                                isStartProgress = false;
                            }
                        }
                    }
                }
            }
            return prevStatus;
        }

        /// <summary>
        /// 转化为显示用的实体
        /// </summary>
        /// <param name="jsonItem"></param>
        /// <returns></returns>
        private AutoCyclePlanResult ConvertJsonobjToDisplayEntity(JsonAutoArrangeItem jsonItem)
        {
            // Returned with default values when the result text is empty or the status is not one
            // handled below.
            AutoCyclePlanResult cyclePlanTmp = new AutoCyclePlanResult();
            if (jsonItem != null)
            {

                string status = jsonItem.status;
                string msg = jsonItem.result;

                if (!string.IsNullOrEmpty(msg))
                {

                    // The result is read as a flat key:value list: braces removed, then split on
                    // commas, e.g. "{a:1,rate:87.5,time:42.9}" gives "a:1", "rate:87.5",
                    // "time:42.9".
                    string resultMsg = msg.Replace("{", "").Replace("}", "");
                    string[] msgArr = resultMsg.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (msgArr != null)
                    {
                        // Statuses "2", "3" and "4" only set Status; every other field stays at
                        // its default.
                        if (status == "2")
                        {
                            cyclePlanTmp.Status = AutoCyclePlanStatus.ExistDataConflict;
                        }
                        else if (status == "3")
                        {
                            cyclePlanTmp.Status = AutoCyclePlanStatus.TimeLimitConflict;
                        }
                        else if (status == "4")
                        {
                            cyclePlanTmp.Status = AutoCyclePlanStatus.DataExhuastNotCompleteFinifsh;
                        }
                        if (status == "5")
                        {
                            var props = typeof(AutoCyclePlanResult).GetProperties();
                            // Fields are filled by position, not by key: entry 0 is skipped and
                            // entries 1 to 11 give rate, time and the class, teacher and classroom
                            // counts, so the service must keep this order.
                            for (int i = 0; i < msgArr.Length; i++)
                            {
                                string msgItem = msgArr[i];
                                if (!string.IsNullOrEmpty(msgItem))
                                {
                                    // Only the first two pieces are used; an entry without a colon
                                    // makes detailArr[1] throw, which GetProgressStatus discards,
                                    // keeping the old status so the next "5" poll is processed
                                    // again.
                                    string[] detailArr = msgItem.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                                    string key = detailArr[0];
                                    string vlaue = detailArr[1];
                                    if (i == 1)
                                    {
                                        // The fraction is truncated, e.g. "87.9" gives 87.
                                        cyclePlanTmp.SuccessRate = (int)Convert.ToDouble(vlaue);
                                    }
                                    else if (i == 2)
                                    {
                                        // E.g. "42.9" gives a 42-second span.
                                        int seconds = (int)Convert.ToDouble(vlaue);
                                        cyclePlanTmp.Time = new TimeSpan(0, 0, seconds);
                                    }
                                    else if (i == 3)
                                    {
                                        cyclePlanTmp.ClassCount = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 4)
                                    {
                                        cyclePlanTmp.ExhaustedClass = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 5)
                                    {
                                        cyclePlanTmp.NotExhaustedClass = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 6)
                                    {
                                        cyclePlanTmp.TeacherCount = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 7)
                                    {
                                        cyclePlanTmp.ExhaustedTeacher = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 8)
                                    {
                                        cyclePlanTmp.NotExhaustedTeacher = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 9)
                                    {
                                        cyclePlanTmp.ClassRoomCount = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 10)
                                    {
                                        cyclePlanTmp.ExhaustedClassRoom = Convert.ToInt32(vlaue);
                                    }
                                    else if (i == 11)
                                    {
                                        cyclePlanTmp.NotExhaustedClassRoom = Convert.ToInt32(vlaue);
                                    }
                                }
                            }
                            // Set after the loop, so Over is reached only when every entry parsed.
                            cyclePlanTmp.Status = AutoCyclePlanStatus.Over;
                        }
                    }
                }
            }
            return cyclePlanTmp;
        }
        #endregion

        #region 启停服务与配置
        private void StartServiceNew()
        {
            string batFile = string.Format("{0}\\start.bat", this.jarDictory);
            ProcessFile(batFile);
        }
        private void EndServiceNew()
        {
            string batFile = string.Format("{0}\\stop.bat", this.jarDictory);
            ProcessFile(batFile);
        }
        /// <summary>
        /// Runs a script from its own folder with a hidden window and blocks until it exits; paths
        /// inside the script resolve against that folder.
        /// </summary>
        private void ProcessFile(string fileName)
        {
            FileInfo file = new FileInfo(fileName);
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = fileName;
            psi.WorkingDirectory = file.DirectoryName;
            Process p = new Process();
            p.StartInfo = psi;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        private void StartService(bool isDisplay)
        {
            //获取jar的文件路径
            string javapath = EnvironmentHelper.EnvironmentVariables("JAVA_HOME");
            // Refuses to start without JAVA_HOME, since the java executable path is built from it.
            if (string.IsNullOrEmpty(javapath))
            {
                throw new Exception(this.GetType() + ", 未在系统环境变量中找到JAVA_HOME配置！code=400");
            }
            // Quoted so spaces in JAVA_HOME stay part of one file name.
            strJavaPath = "\"" + javapath + "\\bin\\java.exe \"";
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = strJavaPath;
            info.Arguments = argRunning;
            info.UseShellExecute = false;
            // Shell execution is used when the window should be shown.
            if (isDisplay)
            {
                info.UseShellExecute = true;
            }
            p = new Process();
            p.StartInfo = info;
            p.Start();
            // Kept so CloseJarDeployed can find and kill this exact process.
            myProcessID = p.Id;
        }

        /// <summary>
        /// 修改配置文件,host端口
        /// </summary>
        /// <returns></returns>
        private int ModifyPropertiesFile(string[] adminDomain)
        {
            string appFilePath = string.Format("{0}\\application.properties", jarDictory);
            //修改配置文件
            FileProperties fp = new FileProperties(appFilePath);
            // Points the service at this application's SQLite file on every run.
            fp["druid.datasource.url"] = string.Format("jdbc:sqlite://{0}", this.GetDbPath());
            int validPort = -1;
            // A missing key leaves -1 and a non-numeric value leaves 0; GetVaidPort then searches
            // for a free port.
            object objPort = fp["server.port"];
            if (objPort != null)
            {
                int.TryParse(objPort.ToString(), out validPort);
            }
            validPort = GetVaidPort(validPort);
            // Written back so the service listens on the same port BaseUrl is built from.
            fp["server.port"] = validPort.ToString();
            // With a null adminDomain the teaclassIds entry from an earlier run is left as it was.
            if (adminDomain != null)
            {
                string key = "teaclassIds";
                string strDomain = string.Join(",", adminDomain);
                // An existing key is overwritten, otherwise a new entry is added.
                if (fp.Keys.Cast<string>().Contains(key))
                {
                    fp[key] = strDomain;
                }
                else
                {
                    fp.Add(key, strDomain);
                }
            }
            fp.Save(appFilePath);
            return validPort;
        }

        /// <summary>
        /// 取得正确的数据库文件路径
        /// </summary>
        /// <returns></returns>
        private string GetDbPath()
        {
            // Forward slashes and lower case are used in the JDBC URL, e.g. base "C:\App\" gives
            // "c:/app/sqlitedb/zenmedor.db".
            string validDbPath = string.Format("{0}SQLiteDB\\ZenmeDor.db", AppDomain.CurrentDomain.BaseDirectory);
            validDbPath = validDbPath.Replace("\\", "/");
            validDbPath = validDbPath.ToLower();
            return validDbPath;
        }

        /// <summary>
        /// 获取有效port
        /// </summary>
        /// <returns></returns>
        private int GetVaidPort(int srcPort)
        {
            // Busy ports combine TCP listeners, UDP listeners and the local ends of active TCP
            // connections; duplicates in the list are harmless.
            IPGlobalProperties ipProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] ipEndPointsTcp = ipProperties.GetActiveTcpListeners();
            IPEndPoint[] ipEndPointsUdp = ipProperties.GetActiveUdpListeners();
            TcpConnectionInformation[] tcpConnInfoArray = ipProperties.GetActiveTcpConnections();
            IList<int> listPort = new List<int>();
            foreach (IPEndPoint endPoint in ipEndPointsTcp)
            {
                listPort.Add(endPoint.Port);
            }
            foreach (IPEndPoint endPoint in ipEndPointsUdp)
            {
                listPort.Add(endPoint.Port);
            }
            foreach (TcpConnectionInformation tcpConnInfo in tcpConnInfoArray)
            {
                listPort.Add(tcpConnInfo.LocalEndPoint.Port);
            }
            // A free configured port is kept, e.g. 8088 unused gives 8088; otherwise the first
            // free port from 8001 up to 65534 is used.
            if (srcPort > 0)
            {
                if (!listPort.Contains(srcPort)) return srcPort;
            }
            for (int i = 8001; i < 65535; i++)
            {
                if (!listPort.Contains(i)) return i;
            }
            // Reached only when every port in that range is busy.
            throw new Exception("获取有效端口失败");
        }

        /// <summary>
        /// 修改数据库路径
        /// </summary>
        private void MofifyToCorrectDbPath()
        {
            // Works on config\application.properties under the current directory, not the jar
            // folder used elsewhere.
            string fileAppConfig = "application.properties";
            string dbUrl = "druid.datasource.url=jdbc:sqlite://";

            string cfgPath = System.Environment.CurrentDirectory + "\\config";
            DirectoryInfo diCfg = new DirectoryInfo(cfgPath);
            if (diCfg == null)
            {
                return;
            }
            FileInfo[] fCfgArr = diCfg.GetFiles();
            string fileCfg = fCfgArr.Cast<FileInfo>().Where(fItem =>
            {
                return fItem.Name == fileAppConfig;
            }).Select(fItem =>
            {
                return fItem.FullName;
            }).FirstOrDefault();
            if (string.IsNullOrEmpty(fileCfg))
            {
                return;
            }
            string fileAppConfigPath = fileCfg;
            string fileStr = File.ReadAllText(fileAppConfigPath);
            // Splitting on CRLF with RemoveEmptyEntries drops blank lines, so the rewritten file
            // has none; a file using bare LF is read as one line.
            string[] arrLine = fileStr.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (arrLine == null)
            {
                return;
            }
            for (int i = 0; i < arrLine.Length; i++)
            {
                string strItem = arrLine[i];
                // Every line containing the URL prefix is replaced.
                if (strItem.Contains(dbUrl))
                {
                    string validDbPath = System.Environment.CurrentDirectory + "\\SQLiteDB\\ZenmeDor.db";
                    validDbPath = validDbPath.Replace("\\", "/");
                    // Puts a backslash before the drive-letter colon, the escaped form Java
                    // properties files use for ':', e.g. "C:/app/..." becomes "C\:/app/...".
                    validDbPath = validDbPath.Insert(1, "\\");
                    validDbPath = string.Format("{0}{1}", dbUrl, validDbPath);
                    arrLine[i] = validDbPath;
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (string item in arrLine)
            {
                sb.Append(string.Format("{0}\r\n", item));
            }
            //写入配置文件
            StreamWriter sw = new StreamWriter(fileAppConfigPath);
            sw.Write(sb.ToString());
            sw.Close();
        }
        #endregion
    }
}
