using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The RenbeZo client (ServiceV8 / ServiceDataSync) against the platform-server stand-in.
    /// </summary>
    [Collection("server")]
    public class ServiceClientTests
    {
        private const string Term = "term1";

        public ServiceClientTests(ServerFixture server)
        {
            global::CommonConst.Url = server.Url;
            global::CommonConst.Version = "V1.0";
            TestDatabase.Open();
        }

        private static ServiceV8 LogIn(string loginName)
        {
            var sync = new ServiceDataSync(SQLiteDBHelper.Instance);
            var login = sync.GetLoginInfo(loginName, "123456", "V1.0");
            Assert.Equal("1", login.status);
            global::CommonConst.UserId = login.result.loginInfo.userId;
            global::CommonConst.TermId = Term;
            return new ServiceV8(SQLiteDBHelper.Instance);
        }

        private static ScheduleResult Lesson(string userId, int week, string adminClass, string teacher)
        {
            return new ScheduleResult
            {
                id = Guid.NewGuid().ToString("N"), week = week, day = 1, knob = 1, timeType = 1, termId = Term,
                teachclassId = "tc1", adminClassIdStr = adminClass, majorTeaIdStr = teacher, classRoomIdStr = "r101",
                userId = userId, createTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), UpdateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
        }

        private static bool Upload(ServiceV8 service, params ScheduleResult[] lessons)
        {
            return service.SyncUploadScheduleResults(Term, global::CommonConst.UserId, "V1.0", SerializeHelper.JsonSerialize(lessons.ToList()), "[]", "");
        }

        private static List<ScheduleResult> Added(ServiceV8 service, string since)
        {
            JsonSyncGetScheduleResults_Result result = null;
            Assert.True(service.SyncGetScheduleResults(Term, global::CommonConst.UserId, 1, 0, 5000, since, "V1.0", global::CommonConst.Token, 1, ref result));
            Assert.False(string.IsNullOrEmpty(result.curTime));
            return result.ResultStr;
        }

        [Fact]
        public void LogsInWithTheRightPasswordOnly()
        {
            var sync = new ServiceDataSync(SQLiteDBHelper.Instance);
            var wrong = sync.GetLoginInfo("jw1", "bad", "V1.0");
            Assert.Equal("0", wrong.status);
            Assert.Equal("登录失败，账号或密码错误！", wrong.message);

            var right = sync.GetLoginInfo("jw1", "123456", "V1.0");
            Assert.Equal("1", right.status);
            Assert.Equal("u1", right.result.loginInfo.userId);
            Assert.False(string.IsNullOrEmpty(global::CommonConst.Token));
        }

        [Fact]
        public void ListsTheTermsAndDownloadsBaseDataAndTeachingPlan()
        {
            LogIn("jw1");
            var sync = new ServiceDataSync(SQLiteDBHelper.Instance);
            var terms = sync.GetNextTerms("V1.0", null);
            Assert.Contains(terms.result.term, t => t.termId == Term && t.termState == 1);

            var service = new ServiceV8(SQLiteDBHelper.Instance);
            string domain = null;
            Json_FindBaseInfo baseInfo;
            Assert.True(service.FindBaseInfo("V1.0", null, ref domain, Term, "u1", out baseInfo));
            Json_FindTeachPlan plan;
            Assert.True(service.FindTechPlan(Term, "u1", "V1.0", domain, out plan));
            Assert.Equal(new[] { "tc1", "tc2", "tc3" }, global::CommonConst.AdminDomainTeachClassId);

            var db = SQLiteDBHelper.Instance;
            Assert.Equal(2L, Convert.ToInt64(db.ExecuteScalar("select count(*) from course_plan_teaching_admin_class")));
            Assert.Equal("张伟", db.ExecuteScalar("select NAME from platform_sys_user where ID='t1'"));
            Assert.Equal(5L, Convert.ToInt64(db.ExecuteScalar("select count(*) from pk_subsection where PLATFORM_SYS_TERM_ID='term1'")));
        }

        [Fact]
        public void ChangeUploadedByOneUserArrivesForAnother()
        {
            string since = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            var lesson = Lesson("u1", 5, "ac1", "t1");
            Assert.True(Upload(LogIn("jw1"), lesson));

            var got = Added(LogIn("jw2"), since);
            Assert.Contains(got, r => r.id == lesson.id && r.week == 5 && r.userId == "u1");
        }

        [Fact]
        public void ClashBetweenTwoUsersIsAServerConflict()
        {
            Assert.True(Upload(LogIn("jw1"), Lesson("u1", 7, "ac2", "t2")));
            var mine = Lesson("u2", 7, "ac2", "t3");
            var service = LogIn("jw2");
            Assert.True(Upload(service, mine));

            var conflicts = service.FindServiceConflict(Term, "u2", "V1.0", null).ToList();
            Assert.Contains(conflicts, c => c.resultId == mine.id && c.conflictId == "ac2");
        }

        [Fact]
        public void ClearsUploadedWeeks()
        {
            string since = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            var service = LogIn("jw1");
            var lesson = Lesson("u1", 12, "ac1", "t4");
            Assert.True(Upload(service, lesson));
            Assert.True(service.ClearScheduleResults(Term, "u1", "V1.0", global::CommonConst.Token, new List<int> { 12 }));

            var other = LogIn("jw2");
            Assert.DoesNotContain(Added(other, since), r => r.id == lesson.id);
            JsonSyncGetScheduleResults_Result deleted = null;
            Assert.True(other.SyncGetScheduleResults(Term, "u2", 2, 0, 5000, since, "V1.0", global::CommonConst.Token, 1, ref deleted));
            Assert.Contains(lesson.id, deleted.Delete);
        }

        [Fact]
        public void SecondLoginReplacesTheLoginRecord()
        {
            var service = LogIn("jw1");
            var sync = new ServiceDataSync(SQLiteDBHelper.Instance);
            Assert.True(sync.SaveLoginResult("u1", Term, "first-session"));
            Assert.True(sync.SaveLoginResult("u1", Term, "second-session"));

            LoginRecordInfo record;
            Assert.True(service.GetLoginRecordByUserId("u1", out record));
            Assert.Equal("second-session", record.LoginCheckId);
        }
    }
}
