/*
 * Runs the Shell's jobs against the fixture's server and the shared local SQLite database:
 * uploading chosen weeks, syncing, clearing uploaded weeks, updating from the server, the
 * teaching-task sync and favourites. Each test first calls LogIn, which sets CommonConst's user,
 * term and total weeks and loads the term's base data and teaching plan; later calls read those
 * static values. Lesson builds ScheduleResult rows. Some rows go into the local table and others
 * are uploaded as user u2, so that a sync by u1 has to bring them down. Background work is awaited
 * by polling through WaitFor or through a ManualResetEventSlim, because the view models report
 * back through callbacks.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using CommonHelper;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The Shell's jobs through the view models (where they run without WPF) and services the program joins them to.
    /// Their own stand-in and no parallel tests, since the update from the server replaces the whole local timetable.
    /// </summary>
    [CollectionDefinition("shell jobs", DisableParallelization = true)]
    public class ShellJobsCollection : ICollectionFixture<ServerFixture>
    {
    }

    [Collection("shell jobs")]
    public class ShellJobsTests
    {
        /// <summary>
        /// Every login, lesson, upload and sync call in this class uses this one term id.
        /// </summary>
        private const string Term = "term1";

        public ShellJobsTests(ServerFixture server)
        {
            // The fixture's URL must be set before any service call. TestDatabase.Open deletes the
            // database only on its first call in a run, so all these tests share its rows.
            global::CommonConst.Url = server.Url;
            global::CommonConst.Version = "V1.0";
            TestDatabase.Open();
        }

        /// <summary>Logs in and loads the term's base data and teaching plan into the local database.</summary>
        private static void LogIn(string loginName)
        {
            // The login name and password go to the server, and the test accepts only status "1".
            var login = new ServiceDataSync(SQLiteDBHelper.Instance).GetLoginInfo(loginName, "123456", "V1.0");
            Assert.Equal("1", login.status);
            global::CommonConst.UserId = login.result.loginInfo.userId;
            global::CommonConst.TermId = Term;
            global::CommonConst.TotalWeek = 18;
            var service = new ServiceV8(SQLiteDBHelper.Instance);
            // FindBaseInfo fills domain through ref, and FindTechPlan then receives it; because of
            // the &&, the plan is requested only if the base info loaded.
            string domain = null;
            Json_FindBaseInfo baseInfo;
            Json_FindTeachPlan plan;
            Assert.True(service.FindBaseInfo("V1.0", null, ref domain, Term, global::CommonConst.UserId, out baseInfo) && service.FindTechPlan(Term, global::CommonConst.UserId, "V1.0", domain, out plan));
        }

        private static ScheduleResult Lesson(string userId, int week, string teachClass, string teacher)
        {
            // This timestamp format matches the since strings passed to SyncGetScheduleResults
            // below.
            string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Every lesson is placed at day 3, knob 2, timeType 1, class ac9, room r101. Only
            // week, teaching class, teacher and user vary, and a fresh dashless Guid keeps ids
            // apart across tests that share the database.
            return new ScheduleResult
            {
                id = Guid.NewGuid().ToString("N"), week = week, day = 3, knob = 2, timeType = 1, termId = Term, teachclassId = teachClass,
                subsectionId = teachClass, adminClassIdStr = "ac9", majorTeaIdStr = teacher, classRoomIdStr = "r101", userId = userId, createTime = now, UpdateTime = now
            };
        }

        /// <summary>Another user's lesson, uploaded as that user's client syncs it.</summary>
        private static ScheduleResult OtherUsersLesson(int week)
        {
            var lesson = Lesson("u2", week, "tc4", "t1");
            // The row is uploaded as u2, with "[]" in the argument after the lesson list, so it
            // exists only on the server until a sync by u1.
            Assert.True(new ServiceV8(SQLiteDBHelper.Instance).SyncUploadScheduleResults(Term, "u2", "V1.0", SerializeHelper.JsonSerialize(new List<ScheduleResult> { lesson }), "[]", ""));
            return lesson;
        }

        private static object Local(string column, string id)
        {
            // The id is bound as a parameter and the column name is concatenated. The result is
            // null when no local row has the id, which is what the assertion in
            // SyncBringsAnotherUsersChange depends on.
            return SQLiteDBHelper.Instance.ExecuteScalar("select " + column + " from PK_SCHEDULE_RESULTS_CLIENT where ID=@id", new[] { new SQLiteParameter("@id", id) });
        }

        private static void WaitFor(Func<bool> done)
        {
            // Polls up to 300 times at 100 ms, about 30 seconds. The assertion after the loop
            // turns a timeout into a failed test.
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        /// <summary>The upload service with the statuses recorded: the view model's own callback posts to the WPF dispatcher.</summary>
        private class RecordedUpload : IUploadSchoolService
        {
            private readonly UploadSchoolService service = new UploadSchoolService();
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
            public List<int> Weeks;
            public UploadSchoolStatus Status;

            public bool UploadSchool(string termId, string userId, List<int> weeks, Action<UploadSchoolParamInfo> action)
            {
                // Records the week list the view model passes, for the assertion in
                // UploadSendsTheChosenWeeksToTheServer.
                Weeks = weeks;
                return service.UploadSchool(termId, userId, weeks, info =>
                {
                    Status = info.Status;
                    // Finished is set on the first status other than 准备上课 and 验证冲突, so a waiter
                    // wakes only when one of the other statuses arrives.
                    if (info.Status != UploadSchoolStatus.准备上课 && info.Status != UploadSchoolStatus.验证冲突) Finished.Set();
                });
            }

            public void CancelUpload() { service.CancelUpload(); }

            public bool GetServiceConflictCat(string termId, string userId) { return service.GetServiceConflictCat(termId, userId); }
        }

        [Fact]
        public void UploadSendsTheChosenWeeksToTheServer()
        {
            LogIn("jw1");
            var chosen = new[] { Lesson("u1", 14, "tc1", "t1"), Lesson("u1", 15, "tc1", "t1") };
            var left = Lesson("u1", 16, "tc1", "t1");
            foreach (var l in chosen.Concat(new[] { left }))
            {
                // Three local rows for u1 in weeks 14, 15 and 16 have the same ids as the
                // ScheduleResults built above, so they can be found on the server afterwards.
                SQLiteDBHelper.Instance.ExecuteNonQuery("insert into PK_SCHEDULE_RESULTS_CLIENT(ID,WEEK,DAY,KNOB,TIME_TYPE,PLATFORM_SYS_TERM_ID,PK_SUBSECTION_ID,PK_TEACH_CLASS_ID,MAJOR_TEA_ID_STR,PLATFORM_SYS_USER_ID) values(@id,@week,3,2,1,@term,'tc1','tc1','t1','u1')",
                    new[] { new SQLiteParameter("@id", l.id), new SQLiteParameter("@week", l.week), new SQLiteParameter("@term", Term) });
            }
            var upload = new RecordedUpload();
            var vm = new UploadSchoolViewModel(upload);
            // The upload view model is opened through the ShowUpload message, and only then is
            // week 16 deselected in its week list.
            Messenger.Default.Send(true, MessengerTokenEnum.ShowUpload);
            vm.WeekItems.Single(w => w.WeekNumber == 16).IsSelected = false;

            vm.RetryUploadCommand.Execute(null);

            Assert.True(upload.Finished.Wait(30000));
            Assert.Equal(UploadSchoolStatus.上课完毕, upload.Status);
            // LogIn set TotalWeek to 18, so the expected list is weeks 1 to 18 without week 16.
            Assert.Equal(Enumerable.Range(1, 18).Where(w => w != 16), upload.Weeks);
            JsonSyncGetScheduleResults_Result onServer = null;
            // Reads as u2 over the last five minutes. The Intersect keeps only this test's three
            // ids, so lessons from other tests don't affect the comparison, and only weeks 14 and
            // 15 should be there.
            Assert.True(new ServiceV8(SQLiteDBHelper.Instance).SyncGetScheduleResults(Term, "u2", 1, 0, 5000, DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss"), "V1.0", global::CommonConst.Token, 1, ref onServer));
            Assert.Equal(chosen.Select(l => l.id).OrderBy(i => i), onServer.ResultStr.Select(r => r.id).Intersect(chosen.Concat(new[] { left }).Select(l => l.id)).OrderBy(i => i));
        }

        [Fact]
        public void SyncBringsAnotherUsersChange()
        {
            LogIn("jw1");
            // What the Shell's sync (its button, the timed tick with local changes, the exit) calls.
            var shell = new ShellService();
            // The first sync runs before u2's change exists, so the later assertion shows that the
            // second sync is what brings it down.
            Assert.True(shell.SyncSchoolTable(Term, "u1"));
            var lesson = OtherUsersLesson(9);
            Assert.Null(Local("ID", lesson.id));

            Assert.True(shell.SyncSchoolTable(Term, "u1"));

            Assert.Equal("u2", Local("PLATFORM_SYS_USER_ID", lesson.id));
        }

        [Fact]
        public void ClearUploadedTakesTheWeekOffTheServer()
        {
            LogIn("jw1");
            // The cutoff is taken before the upload, so the clearing falls inside the window that
            // is read back.
            string since = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            var lesson = Lesson("u1", 12, "tc1", "t4");
            var service = new ServiceV8(SQLiteDBHelper.Instance);
            Assert.True(service.SyncUploadScheduleResults(Term, "u1", "V1.0", SerializeHelper.JsonSerialize(new List<ScheduleResult> { lesson }), "[]", ""));

            Assert.True(new ShellService().ClearUploadedSchool(Term, "u1", new List<int> { 12 }));

            JsonSyncGetScheduleResults_Result deleted = null;
            // Passing 2 where the other reads pass 1 returns a result whose Delete list should
            // hold the cleared lesson's id.
            Assert.True(service.SyncGetScheduleResults(Term, "u2", 2, 0, 5000, since, "V1.0", global::CommonConst.Token, 1, ref deleted));
            Assert.Contains(lesson.id, deleted.Delete);
        }

        [Fact]
        public void UpdateFromTheServerLoadsTheTermsTimetable()
        {
            LogIn("jw1");
            var lesson = OtherUsersLesson(10);
            var vm = new UpResourcesViewModel(new UpResourcesService());

            // The update runs in the background after this message, and UpdateResult stays null
            // until it finishes.
            Messenger.Default.Send(ViewLevelEnum.classLevel, MessengerTokenEnum.OpenUpdateResources);

            WaitFor(() => vm.UpdateResult.HasValue);
            Assert.True(vm.UpdateResult.Value);
            Assert.Equal(10L, Convert.ToInt64(Local("WEEK", lesson.id)));
        }

        [Fact]
        public void TeachingTaskSyncRewritesTheTeacherOfScheduledLessonsAndSendsThemOnce()
        {
            LogIn("jw1");
            // The program's clock as the term window's timer keeps it, and the Shell's first tick, which records the sync time.
            global::CommonConst.DtTimeNow = DateTime.Now;
            var shell = new ShellService();
            shell.DetectionPCIsData();
            CommonDataHelper.SearchSubsection();
            // The cached subsection's teacher is overwritten in memory only. A lesson inserted in
            // its first week with that old teacher then differs from the server's teaching task,
            // which gives the sync something to rewrite.
            var sub = CommonDataHelper.Subsections.First(s => s.PK_TEACH_CLASS_ID == "tc1");
            string teacher = sub.MAJOR_TEA_ID_STR;
            sub.MAJOR_TEA_ID_STR = "tOld";
            var lesson = Lesson("u1", sub.WEEK_BEGIN, "tc1", "tOld");
            Assert.True(GlobalModule.InsertCouresBylist(new[] { lesson }));

            new SyncTeachTaskViewModel("syncTeachTask").StartSyncCommand.Execute(null);

            // Waits until the local lesson carries the subsection's original teacher again.
            WaitFor(() => teacher.Equals(Local("MAJOR_TEA_ID_STR", lesson.id)));
            // The rewritten lesson is pending: the timed tick (ShellViewModel) syncs only then.
            shell.DetectionPCIsData();
            Assert.True(global::CommonConst.IsHaveOpraRecord);
            // By the next sync the program's clock (SelectTermViewModel's timer) is past the upload's two-minute overlap.
            global::CommonConst.DtTimeNow = global::CommonConst.DtTimeNow.AddMinutes(3);
            Assert.True(shell.SyncSchoolTable(Term, "u1"));
            JsonSyncGetScheduleResults_Result onServer = null;
            Assert.True(new ServiceV8(SQLiteDBHelper.Instance).SyncGetScheduleResults(Term, "u2", 1, 0, 5000, DateTime.Now.AddMinutes(-5).ToString("yyyy-MM-dd HH:mm:ss"), "V1.0", global::CommonConst.Token, 1, ref onServer));
            // After the sync, the server copy holds the rewritten teacher.
            Assert.Equal(teacher, onServer.ResultStr.Single(r => r.id == lesson.id).majorTeaIdStr);
            shell.DetectionPCIsData();
            // With no pending record after the sync, the next tick won't send the lesson again.
            Assert.False(global::CommonConst.IsHaveOpraRecord);
        }

        [Fact]
        public void FavouriteAddedIsListedAndDeleted()
        {
            LogIn("jw1");
            string key;
            // Insert returns the new favourite's key, which is checked against the service's list
            // at the end.
            Assert.True(CollectionService.Insert(ViewLevelEnum.Teacher, "t2", out key));
            var vm = new CollectionItemViewModel(ViewLevelEnum.Teacher, "收藏的老师课表");
            vm.Search();
            // Status reaches 2 once the asynchronous search has loaded the list. After the only
            // favourite is deleted, it is expected to be 1.
            WaitFor(() => vm.Status == 2);

            vm.Collections.Single(c => c.ViewLevelId == "t2").DeleteCommand.Execute(null);

            Assert.Empty(vm.Collections);
            Assert.Equal(1, vm.Status);
            // Search may return null, so the check falls back to an empty list.
            Assert.DoesNotContain(CollectionService.Search(ViewLevelEnum.Teacher) ?? new List<CollectionInfo>(), c => c.ID == key);
        }
    }
}
