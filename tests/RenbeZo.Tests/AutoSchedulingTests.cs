using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using log4net.Appender;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ServiceClient;
using RenbeZo.Services;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// Auto-scheduling as AutoCyclePlanViewModel starts it (AutoCyclePlanService.StartAutoPk, then
    /// AutoSchedulingService), with the platform stand-in and the engine stand-in (stubs/AutoPkEngine) on 127.0.0.1,
    /// on the term as the program loads it. The view model's Process can't run under Mono (its DispatcherHelper posts
    /// from a worker thread), so the statuses are read as Process reads them.
    /// The service looks for AutoPkJar and SQLiteDB at BaseDirectory + name; the test host's base directory has no
    /// trailing separator, so the shipped AutoPkJar folder is laid out at that path, and the program's own SQLiteDB
    /// folder is linked there for the engine, which reads the program's database. start.bat and stop.bat are
    /// Windows batch files that cannot run on Linux (marked executable, Mono's start of them fails at once), so the
    /// test starts the engine stand-in itself on the port the service chose and wrote to application.properties.
    /// </summary>
    [Collection("server")]
    public class AutoSchedulingTests
    {
        private static readonly MemoryAppender Logged = new MemoryAppender();
        private static readonly string Jar = AppDomain.CurrentDomain.BaseDirectory + "AutoPkJar";
        private static readonly string Properties = Path.Combine(Jar, "application.properties");

        static AutoSchedulingTests()
        {
            log4net.Config.BasicConfigurator.Configure(Logged);
        }

        public AutoSchedulingTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
            // The program reads it from its App.config (milliseconds).
            new ConfigService().AddSetting("AutoPlanCouseTime", "60000");
            string shipped = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(shipped, "RenbeZo", "AutoPkJar"))) shipped = Path.GetDirectoryName(shipped);
            shipped = Path.Combine(shipped, "RenbeZo", "AutoPkJar");
            Directory.CreateDirectory(Jar);
            foreach (string file in Directory.GetFiles(shipped))
            {
                File.Copy(file, Path.Combine(Jar, Path.GetFileName(file)), true);
                if (file.EndsWith(".bat") && Path.DirectorySeparatorChar == '/')
                    Process.Start("chmod", "+x \"" + Path.Combine(Jar, Path.GetFileName(file)) + "\"").WaitForExit();
            }
            string engineDb = AppDomain.CurrentDomain.BaseDirectory + "SQLiteDB", programDb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLiteDB");
            if (engineDb != programDb)
            {
                Process.Start("rm", "-rf \"" + engineDb + "\"").WaitForExit();
                Process.Start("ln", "-s \"" + programDb + "\" \"" + engineDb + "\"").WaitForExit();
            }
        }

        /// <summary>
        /// What start.bat does on Windows: the engine starts once the service has rewritten application.properties.
        /// </summary>
        private static Task<AutoPkEngine.Engine> EngineWhenStarted()
        {
            DateTime shipped = File.GetLastWriteTimeUtc(Properties);
            return Task.Run(() =>
            {
                for (int i = 0; i < 600 && File.GetLastWriteTimeUtc(Properties) == shipped; i++) Thread.Sleep(100);
                Thread.Sleep(300);
                return new AutoPkEngine.Engine(Properties);
            });
        }

        private static List<AutoCyclePlanResult> Run(IEnumerable<int> weeks, bool isClear)
        {
            var reported = new BlockingCollection<AutoCyclePlanResult>();
            new AutoCyclePlanService().StartAutoPk(global::CommonConst.TermId, global::CommonConst.UserId, weeks, isClear, reported.Add);
            var seen = new List<AutoCyclePlanResult>();
            AutoCyclePlanResult r;
            while (reported.TryTake(out r, TimeSpan.FromSeconds(90)))
            {
                seen.Add(r);
                if (r.Status == AutoCyclePlanStatus.流程结束) break;
            }
            return seen;
        }

        private static int Runs()
        {
            return Convert.ToInt32(SQLiteDBHelper.Instance.ExecuteScalar("select count(*) from AutoPkResult where UserNo=@u",
                new[] { new SQLiteParameter("@u", global::CommonConst.UserId) }));
        }

        [Fact]
        public void AutoSchedulingRunEndsWithTheRateOfTheClientsLessons()
        {
            // jw1's teaching classes are tc1, tc2 and tc3; two of them have lessons in the chosen weeks.
            ServiceWorld.Lesson("tc1", 11, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc2", 12, 2, 3, "ac1", "t2", "r101");
            var engine = EngineWhenStarted();
            List<AutoCyclePlanResult> seen;
            try
            {
                seen = Run(new List<int> { 11, 12 }, false);
            }
            finally
            {
                engine.Result.Dispose();
            }

            // Process's steps: start, queue done, writing, the statistics, the end.
            Assert.Equal(new[] { AutoCyclePlanStatus.启动成功, AutoCyclePlanStatus.数据同步, AutoCyclePlanStatus.执行成功,
                AutoCyclePlanStatus.数据保存成功, AutoCyclePlanStatus.流程结束 }, seen.Select(r => r.Status).ToArray());
            var over = seen[3];
            Assert.Equal(3, over.ClassCount);
            Assert.Equal(66, over.SuccessRate);
            var row = SQLiteDBHelper.Instance.ExecuteDataTable("select PkTime, SuccessRate, Weeks from AutoPkResult where UserNo=@u order by id desc limit 1",
                new[] { new SQLiteParameter("@u", global::CommonConst.UserId) }).Rows[0];
            Assert.Equal((long)over.Time.TotalSeconds, Convert.ToInt64(row["PkTime"]));
            Assert.Equal(66L, Convert.ToInt64(row["SuccessRate"]));
            Assert.Equal("11,12", row["Weeks"]);
            DateTime last;
            Assert.False(new AutoCyclePlanService().IsFirstAutoPk(global::CommonConst.UserId, out last));
        }

        [Fact]
        public void AutoSchedulingEngineUnreachableLogsTheErrorAndEnds()
        {
            int before = Runs();
            // No engine: allocateCourse is tried 16 times, 2 s apart, then the error is logged.
            var seen = Run(new List<int> { 3 }, false);

            Assert.Equal(AutoCyclePlanStatus.End, seen.Last().Status);
            Assert.DoesNotContain(seen, r => r.Status == AutoCyclePlanStatus.Over);
            Assert.Equal(before, Runs());
            Assert.Contains(Logged.GetEvents(), e => e.LoggerName == typeof(AutoSchedulingService).FullName && e.RenderedMessage.Contains("自动排课出现异常"));
        }
    }
}
