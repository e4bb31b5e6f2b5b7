/*
 * Seeds jw1's local timetable with ServiceWorld and reads back the conflict and result lists the
 * services build from it. Server conflicts come from real uploads through ServiceV8 as two users,
 * then a pull with UploadSchoolService; adjusted rows are made by setting IS_ADJUST on
 * PK_SCHEDULE_RESULTS_CLIENT directly. Lesson and Upload build and send one result in week 9,
 * Monday, first section, the cell where the server test makes its clash. Same-time conflicts pair
 * a jw1 lesson with one of jw2's tc4 for teacher t1.
 */
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Enums;
using RenbeZo.ServiceClient;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// What the result windows list for jw1's timetable: broken conditions (PKResultService2), the weeks still short of
    /// lessons (PkUnfinishArrangeService), and conflicts with the server and inside the local timetable (ConflictService).
    /// </summary>
    [Collection("server")]
    public class ConflictServiceTests
    {
        /// <summary>
        /// Kept so the server test can reload the world for jw1 after logging in as jw2.
        /// </summary>
        private readonly ServerFixture server;

        public ConflictServiceTests(ServerFixture server)
        {
            this.server = server;
            ServiceWorld.Load(server);
        }

        [Fact]
        public void LessonInTheElectivesOnlySlotBreaksTheCalendarCondition()
        {
            // Friday afternoon's 3rd section is kept for free electives (the term's calendar ban of type 2).
            ServiceWorld.Lesson("tc1", 3, 5, 3, "ac1", "t1", "r101", 2);
            // tc2 in a plain slot is the control that must not be listed.
            ServiceWorld.Lesson("tc2", 3, 2, 1, "ac1", "t2", "r101");
            var service = new PKResultService2();
            service.Clear();

            // Teacher-level check over the domain's teaching classes.
            var broken = service.GetItemData(ServiceWorld.Term, TreeItemType.Teacher, false, global::CommonConst.AdminDomainTeachClassId).ToList();
            Assert.Contains(broken, m => m.TeachClassId == "tc1" && m.AllPkConditionType.Contains(PkConditionType.周历禁排));
            Assert.DoesNotContain(broken, m => m.TeachClassId == "tc2");
        }

        [Fact]
        public void UnfinishedArrangementsListTheWeeksShortOfLessons()
        {
            // 英语 (tc3) needs 4 lessons a week: week 3 has them, week 4 has one.
            foreach (int knob in new[] { 1, 2, 3, 4 }) ServiceWorld.Lesson("tc3", 3, 1, knob, "ac1", "t3", "r101");
            ServiceWorld.Lesson("tc3", 4, 1, 1, "ac1", "t3", "r101");
            var service = new PkUnfinishArrangeService();

            // Weeks are passed as strings; of weeks 3 and 4 only 4 is short, with 1 lesson of 4.
            var english = service.GetUnfinishArranges2(false, new List<string> { "3", "4" }).Single(s => s.TeachClassId == "tc3");
            Assert.Equal(new[] { 4 }, english.Weeks);
            Assert.Equal("ac1", english.AdminId);
            // true with a null list checks every week: Range(2, 17) is weeks 2-18, and week 3 is
            // the only full one, so it alone drops out.
            var allWeeks = service.GetUnfinishArranges2(true, null).Single(s => s.TeachClassId == "tc3").Weeks;
            Assert.Equal(Enumerable.Range(2, 17).Where(w => w != 3), allWeeks);
        }

        [Fact]
        public void ServerConflictsAreListedWithNoWeekChosenAndTheAdjustedOnesCleared()
        {
            // jw2 has put 高一(1)班 into Monday's first section of week 9 on the server; jw1 uploads two lessons there too,
            // one of them (tc2) adjusted on the platform side (IS_ADJUST 1).
            var other = new ServiceDataSync(SQLiteDBHelper.Instance).GetLoginInfo("jw2", "123456", "V1.0");
            // u2 uploads tc4 into ac1's week-9 Monday cell under a fresh id; Upload gives it
            // teacher t3 since it isn't tc1.
            Assert.True(Upload("u2", "tc4", Lesson(System.Guid.NewGuid().ToString("N"))));
            // Reloaded afterwards so the lessons seeded below are jw1's.
            ServiceWorld.Load(server);
            string mine = ServiceWorld.Lesson("tc1", 9, 1, 1, "ac1", "t1", "r101");
            string adjusted = ServiceWorld.Lesson("tc2", 9, 1, 1, "ac1", "t2", "r101");
            SQLiteDBHelper.Instance.ExecuteNonQuery("update PK_SCHEDULE_RESULTS_CLIENT set IS_ADJUST=1 where ID=@id", new[] { new System.Data.SQLite.SQLiteParameter("@id", adjusted) });
            // Both of u1's lessons go up with their local ids, so the server's conflicts refer
            // back to local rows.
            Assert.True(Upload("u1", "tc1", Lesson(mine)) && Upload("u1", "tc2", Lesson(adjusted)));

            // The panel pulls the server's conflicts each time it opens, with no week chosen (the Shell sends an empty list).
            Assert.True(new UploadSchoolService().GetServiceConflictCat(ServiceWorld.Term, "u1") && new UploadSchoolService().GetServiceConflictCat(ServiceWorld.Term, "u1"));
            var service = new ConflictService();
            // Only mine is listed: tc2, in the same cell, is the adjusted one and is left out
            // here.
            var conflict = service.SearchServerConfliCatByTermId(ServiceWorld.Term, false, new List<string>()).Single();
            Assert.Equal(mine, conflict.ScheduleResultId);
            // A class conflict, on ac1.
            Assert.Equal((int)ScheduleConflictTypeEnum.教班, conflict.ConflictType);
            Assert.Equal("ac1", conflict.ConflictId);
            // Week 8 has no conflicts, so a filter on it returns none.
            Assert.Empty(service.SearchServerConfliCatByTermId(ServiceWorld.Term, false, new List<string> { "8" }));

            // 清除调课, confirmed, removes the adjusted lesson only.
            new UploadConflictListViewModel().UploadClearAdjectCourseCommand.Execute(null);
            MessageBoxExControl.Default.CallbackByPar(MessageBoxResultType.Ok);
            // The adjusted lesson is gone and mine stays.
            Assert.Equal(new[] { mine }, ServiceWorld.Week(9).Select(c => c.ScheduleResultId));

            // Cleaning by the conflict's result ids removes mine, after which week 9 is empty and
            // the all-weeks search (true, null) finds nothing.
            Assert.True(service.CleanCourseByConflictInfo(conflict.ScheduleResltIds));
            Assert.Empty(ServiceWorld.Week(9));
            Assert.Empty(service.SearchServerConfliCatByTermId(ServiceWorld.Term, true, null));
        }

        /// <summary>
        /// The upload tab's marker follows the class list as it is loaded, and a search after the conflicts are gone
        /// brings none of them back.
        /// </summary>
        [Fact]
        public void UploadTabsConflictMarkerAndSearchFollowTheLatestLoad()
        {
            // One class conflict on ac1, enough to turn the marker on.
            var conflicts = new List<ConflictCourseInfo> { new ConflictCourseInfo { ConflictId = "ac1", ConflictType = (int)ScheduleConflictTypeEnum.教班 } };
            var classes = new UploadConflictListViewModel().ClassObject;
            bool? marker = null;
            // Keeps the last value the class list sends for the upload tab's marker.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.RefreshUploadRichTabConflict, b => marker = b);
            try
            {
                classes.UpdateSource(conflicts);
                Assert.True(marker);

                // An empty load and a search with empty text turn the marker off and leave no
                // items.
                classes.UpdateSource(new ConflictCourseInfo[0]);
                classes.SearchCommand.Execute("");
                Assert.False(marker);
                Assert.Empty(classes.ConflictItems);
            }
            finally
            {
                // Unregistered so messages sent in later tests don't reach this handler.
                Messenger.Default.Unregister(this);
            }
        }

        [Fact]
        public void SameTimeConflictIsListedPerObjectAndCleanedWithinTheDomain()
        {
            // 张伟 t1 teaches 高一(1)班 (jw1's tc1) and 高一(2)班 (jw2's tc4) at the same time.
            string mine = ServiceWorld.Lesson("tc1", 9, 2, 1, "ac1", "t1", "r101");
            // tc4 belongs to jw2 and is outside the domain.
            string theirs = ServiceWorld.Lesson("tc4", 9, 2, 1, "ac2", "t1", "r102");
            var service = new ConflictService();

            // The result is keyed by view level and then object id; only Teacher appears, with t1
            // under it.
            var conflicts = service.SearchSameTimeConflict(ServiceWorld.Term, global::CommonConst.AdminDomainTeachClassId, false, false, false, null);
            Assert.Equal(ViewLevelEnum.Teacher, conflicts.Keys.Single());
            var lessons = conflicts[ViewLevelEnum.Teacher]["t1"];
            // Both clashing lessons are listed, but ResultIds carry only the domain's own, so mine
            // alone.
            Assert.Equal(2, lessons.Count);
            Assert.Equal(new[] { mine }, lessons.SelectMany(l => l.ResultIds));

            // Cleaning those ids removes jw1's lesson only, leaving jw2's and no conflict.
            Assert.True(service.CleanCourseByConflictInfo(lessons.SelectMany(l => l.ResultIds).ToList()));
            Assert.Equal(theirs, ServiceWorld.Week(9).Single().ScheduleResultId);
            Assert.Empty(service.SearchSameTimeConflict(ServiceWorld.Term, global::CommonConst.AdminDomainTeachClassId, false, false, false, null));
        }

        [Fact]
        public void AdjustedLessonsAreListedOnlyWhenAskedFor()
        {
            // Two same-time clashes of 张伟 t1; the one in week 10 is adjusted data (IS_ADJUST 1).
            ServiceWorld.Lesson("tc1", 9, 2, 1, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 9, 2, 1, "ac2", "t1", "r102");
            // Week 10's clash involves the adjusted tc2 lesson.
            string adjusted = ServiceWorld.Lesson("tc2", 10, 3, 1, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 10, 3, 1, "ac2", "t1", "r102");
            SQLiteDBHelper.Instance.ExecuteNonQuery("update PK_SCHEDULE_RESULTS_CLIENT set IS_ADJUST=1 where ID=@id", new[] { new System.Data.SQLite.SQLiteParameter("@id", adjusted) });
            var service = new ConflictService();
            // Collects the distinct weeks of every listed conflict for the three flags:
            // showAdjust, onlyAdjust and checkOnly.
            System.Func<bool, bool, bool, List<int>> weeks = (showAdjust, onlyAdjust, checkOnly) => service
                .SearchSameTimeConflict(ServiceWorld.Term, global::CommonConst.AdminDomainTeachClassId, showAdjust, onlyAdjust, checkOnly, null)
                .SelectMany(l => l.Value.Values).SelectMany(v => v).Select(c => c.Week).Distinct().OrderBy(w => w).ToList();

            // Default hides adjusted data (week 9), showAdjust adds week 10, and onlyAdjust keeps
            // week 10 alone.
            Assert.Equal(new[] { 9 }, weeks(false, false, false));
            Assert.Equal(new[] { 9, 10 }, weeks(true, false, false));
            Assert.Equal(new[] { 10 }, weeks(true, true, false));
            // With checkOnly also set, the one view level and the one object hold exactly one
            // item.
            Assert.Single(service.SearchSameTimeConflict(ServiceWorld.Term, global::CommonConst.AdminDomainTeachClassId, true, false, true, null).Single().Value.Single().Value);
            // With a null domain and week list {10}, t1's conflicts come from week 10 only.
            Assert.Equal(new[] { 10 }, service.SearchSameTimeConflict(ServiceWorld.Term, null, true, false, false, new List<int> { 10 })[ViewLevelEnum.Teacher]["t1"].Select(c => c.Week).Distinct());
        }

        /// <summary>
        /// A week-9, Monday, first-section result for ac1 in r101 with both timestamps set to now;
        /// user and teaching class are filled in by Upload.
        /// </summary>
        private static ScheduleResult Lesson(string id)
        {
            return new ScheduleResult
            {
                id = id, week = 9, day = 1, knob = 1, timeType = 1, termId = ServiceWorld.Term, adminClassIdStr = "ac1", classRoomIdStr = "r101",
                createTime = global::CommonConst.StrTimeNow, UpdateTime = global::CommonConst.StrTimeNow
            };
        }

        /// <summary>
        /// Sets user, teaching class and main teacher (t1 for tc1, otherwise t3), then uploads the
        /// single lesson as a JSON list with an empty second list and returns the call's success.
        /// </summary>
        private static bool Upload(string userId, string teachClass, ScheduleResult lesson)
        {
            lesson.userId = userId;
            lesson.teachclassId = teachClass;
            lesson.majorTeaIdStr = teachClass == "tc1" ? "t1" : "t3";
            return new ServiceV8(SQLiteDBHelper.Instance).SyncUploadScheduleResults(ServiceWorld.Term, userId, "V1.0", SerializeHelper.JsonSerialize(new List<ScheduleResult> { lesson }), "[]", "");
        }
    }
}
