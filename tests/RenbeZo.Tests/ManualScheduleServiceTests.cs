/*
 * Each test loads the term the way the program does, then drives ManualScheduleService's timetable
 * jobs against the local SQLite database: placing a course from the recycle bin, moving, clash
 * reasons, cleaning, locking and auto-copy. ServiceWorld.Load logs in, downloads the term, empties
 * the client timetable and resets the global week and copy settings. ServiceWorld.Lesson writes
 * single lesson rows, and ServiceWorld.Week reads a week back once queued writes have run. The
 * program keeps the selection and the copy switch in CommonConst, so tests call Select and set
 * IsAutoCopy before the jobs that work in another grid or week.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.ServiceClient;
using RenbeZo.Services;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The term as the program loads it (login as jw1, LoadDataService.DownLoadData from the platform stand-in: base data,
    /// teaching plan, the calendar's Friday afternoon 3rd section kept for free electives), with the local timetable
    /// emptied, so each test writes the lessons it needs.
    /// </summary>
    internal static class ServiceWorld
    {
        public const string Term = "term1";

        /// <summary>
        /// The password 123456 and version V1.0 are fixed, so any account passed here logs in with
        /// that password. The order matters: the URL and database come before the login, the user
        /// id before DownLoadData, and the delete after the download.
        /// </summary>
        public static void Load(ServerFixture server, string account = "jw1")
        {
            global::CommonConst.Url = server.Url;
            global::CommonConst.Version = "V1.0";
            TestDatabase.Open();
            // The program keeps the user's teaching classes in Config\DomainTeachClass.txt beside itself.
            System.IO.Directory.CreateDirectory(System.AppDomain.CurrentDomain.BaseDirectory + "Config");
            // This login calls ServiceDataSync directly and returns its answer at once, without
            // the polling LogIn needs.
            var login = new ServiceDataSync(SQLiteDBHelper.Instance).GetLoginInfo(account, "123456", "V1.0");
            global::CommonConst.UserId = login.result.loginInfo.userId;
            global::CommonConst.TermId = Term;
            // Clearing DomainDic first means the download doesn't start from entries left by an
            // earlier Load.
            global::CommonConst.DomainDic.Clear();
            // The callback discards each step's outcome, so Load checks nothing here. A failed
            // step shows up only when a test finds data missing.
            new LoadDataService().DownLoadData(Term, global::CommonConst.UserId, (step, ok) => { });
            // Only this term's rows go, with the term id passed as a parameter.
            SQLiteDBHelper.Instance.ExecuteNonQuery("delete from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID=@t", new[] { new SQLiteParameter("@t", Term) });
            // These are the defaults other tests restore in their finally blocks: copying off, 18
            // weeks, current week 1.
            global::CommonConst.IsAutoCopy = false;
            global::CommonConst.TotalWeek = 18;
            global::CommonConst.CurWeek = 1;
            // The default grid is class ac1 in week 3; the constructor of
            // ManualScheduleServiceTests switches it to teacher t2.
            Select(ViewLevelEnum.Class, "ac1", 3);
        }

        /// <summary>
        /// Select only writes the three globals and checks none of them; ViewLevel keeps the enum
        /// as its int value.
        /// </summary>
        public static void Select(ViewLevelEnum level, string objectId, int week)
        {
            global::CommonConst.ViewLevel = (int)level;
            global::CommonConst.SelectedObjectID = objectId;
            global::CommonConst.SelectWeek = week;
        }

        /// <summary>
        /// A lesson of the teaching class (its subsection has the teaching class's id) written as the grid writes it.
        /// </summary>
        public static string Lesson(string teachClass, int week, int day, int knob, string adminClass, string teacher, string room, int timeType = 1)
        {
            // A new GUID (format "N", 32 hex digits) keeps two lessons in the same cell as
            // separate rows. Callers use it to find the row again by ScheduleResultId.
            string id = System.Guid.NewGuid().ToString("N");
            // The assert stops at a failed write instead of at a later missing lesson.
            Assert.True(GlobalModule.InsertCouresBylist(new[] { new ScheduleResult
            {
                // Every row gets userId u1 and lockType 1. The locking test shows LockSeciton and
                // LockWeekly raise lockType to 2 and unlocking returns it to 1.
                id = id, week = week, day = day, knob = knob, timeType = timeType, termId = Term, teachclassId = teachClass,
                subsectionId = teachClass, adminClassIdStr = adminClass, majorTeaIdStr = teacher, classRoomIdStr = room,
                userId = "u1", createTime = global::CommonConst.StrTimeNow, UpdateTime = global::CommonConst.StrTimeNow, lockType = 1
            } }));
            return id;
        }

        /// <summary>
        /// The week's lessons once the writes queued before (some jobs don't wait for theirs) have run.
        /// </summary>
        public static List<CourseInfo> Week(int week)
        {
            // The query does nothing on its own; the call lets writes that jobs queued without
            // waiting finish before the read.
            GlobalModule.BatchExcuteSql(new[] { "select 1" }, "", true);
            // The result holds the week's lessons of every grid, not only t2's: after t2's week is
            // cleaned, t1's tc1 is still returned.
            return GlobalModule.QueryMainGridAfterWeek(week, false);
        }
    }

    /// <summary>
    /// The timetable jobs in 李娜 t2's grid of week 3, through ManualScheduleService as MainViewModel and
    /// NotScheduleCourseViewModel call it.
    /// </summary>
    [Collection("server")]
    public class ManualScheduleServiceTests
    {
        private readonly ManualScheduleService service;

        /// <summary>
        /// xUnit builds a new instance for each test, so Load runs and the timetable is emptied
        /// before every test.
        /// </summary>
        public ManualScheduleServiceTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
            ServiceWorld.Select(ViewLevelEnum.Teacher, "t2", 3);
            service = new ManualScheduleService();
        }

        /// <summary>
        /// The cell is always a morning cell with IsCleanLoginUser set. With no courses it stands
        /// for a free target cell.
        /// </summary>
        private CourseItemEntity Cell(int week, int day, int knob, params CourseInfo[] courses)
        {
            return new CourseItemEntity { WeekId = week, WeekDay = day, Section = knob, TimeType = TimeTypeEnum.AM, Courses = courses.ToList(), IsCleanLoginUser = true };
        }

        private CourseInfo OnGrid(string teachClass, int week = 3)
        {
            // First throws if the teaching class has no lesson in that week's t2 grid. With two
            // lessons it takes whichever comes first.
            return service.SearchCourse(ServiceWorld.Term, week, "t2", ViewLevelEnum.Teacher).First(c => c.TeachClassId == teachClass);
        }

        [Fact]
        public void ClosingAReaderLeavesTheLocalDatabaseOpen()
        {
            // Disposing the reader must not close the connection SQLiteDBHelper.Instance keeps;
            // the scalar after the block shows it still answers.
            using (var reader = SQLiteDBHelper.Instance.ExecuteReader("select 1"))
            {
                Assert.True(reader.Read());
            }

            Assert.Equal(1L, System.Convert.ToInt64(SQLiteDBHelper.Instance.ExecuteScalar("select 1")));
        }

        [Fact]
        public void CourseFromTheRecycleBinGoesIntoAFreeCell()
        {
            // As the view does, the grid is searched before the recycle bin is read, and searched
            // again before the count is read a second time.
            service.SearchCourse(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher);
            var math = service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "t2", ViewLevelEnum.Teacher).Single(c => c.TeachClassId == "tc2");
            // With nothing placed, tc2 has 5 unplaced lessons in week 3; placing one leaves 4.
            Assert.Equal(5, math.CourseCount);
            math.WeekDay = 2; math.Section = 3; math.TimeType = TimeTypeEnum.AM;
            bool result;
            var changed = new List<CourseInfo>();
            // The job reports through the out flag rather than an exception, and the list of
            // changed lessons comes back by ref.
            service.InsertCourse(new AssignCourse { CourseItemEntity = Cell(3, 2, 3, math), ThisSelectWeek = 3 }, false, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher, out result, ref changed);

            Assert.True(result);
            Assert.Contains(ServiceWorld.Week(3), c => c.TeachClassId == "tc2" && c.WeekDay == 2 && c.Section == 3 && c.TimeType == TimeTypeEnum.AM);
            service.SearchCourse(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher);
            Assert.Equal(4, service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "t2", ViewLevelEnum.Teacher).Single(c => c.TeachClassId == "tc2").CourseCount);
        }

        [Fact]
        public void LessonMovesToAnotherCell()
        {
            ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            var from = Cell(3, 2, 3, OnGrid("tc2"));

            Assert.True(service.ChangedCourse(from, Cell(3, 4, 1), false, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher));
            // Single shows the lesson was moved, not copied: week 3 still has one tc2 lesson, now
            // on day 4, section 1.
            var week = ServiceWorld.Week(3).Where(c => c.TeachClassId == "tc2").ToList();
            Assert.Single(week);
            Assert.Equal(4, week[0].WeekDay);
            Assert.Equal(1, week[0].Section);
        }

        [Fact]
        public void DraggingALessonMarksTheCellsWhereItClashes()
        {
            // In room 102's grid: the dragged math lesson (李娜, 高一(1)班, room 101) against lessons of the same
            // teacher, the same class and the same room, and the week calendar's ban on Friday afternoon's 3rd section.
            ServiceWorld.Select(ViewLevelEnum.ClassRoom, "r102", 3);
            ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc5", 3, 3, 1, "ac2", "t2", "lab1");
            ServiceWorld.Lesson("tc3", 3, 4, 2, "ac1", "t3", "lab1");
            ServiceWorld.Lesson("tc4", 3, 5, 1, "ac2", "t1", "r101");
            // The dragged lesson is taken from all of week 3's lessons, because tc2 is in room
            // 101, not the room 102 grid on screen.
            var math = Cell(3, 2, 3, service.GetThisWeekAllData(ServiceWorld.Term, 3, false).First(c => c.TeachClassId == "tc2"));
            // Only day, section and time are set; the ban comes from the week calendar loaded with
            // the term.
            var friday = new CourseItemEntity { WeekDay = 5, Section = 3, TimeType = TimeTypeEnum.PM };

            var reasons = service.SearchReasons(ServiceWorld.Term, 3, "r102", ViewLevelEnum.ClassRoom, math,
                service.GetThisWeekAllData(ServiceWorld.Term, 3, false), new[] { friday, Cell(3, 1, 4) }).ToList();
            System.Func<int, int, TimeTypeEnum, Enum_ConflictType> at = (day, knob, time) =>
                reasons.Single(r => r.WeekDay == day && r.Knob == knob && r.TimeType == time).Confilicts.Single().ConflictType;
            Assert.Equal(Enum_ConflictType.Teacher, at(3, 1, TimeTypeEnum.AM));
            Assert.Equal(Enum_ConflictType.Adminclass, at(4, 2, TimeTypeEnum.AM));
            Assert.Equal(Enum_ConflictType.ClassRoom, at(5, 1, TimeTypeEnum.AM));
            Assert.Equal(Enum_ConflictType.WeekClandarBan, at(5, 3, TimeTypeEnum.PM));
            // Tracing the dragged lesson tc2 (ac1, t2, r101): tc5 shares t2 (day 3 section 1), tc3
            // shares ac1 (day 4 section 2), tc4 shares r101 (day 5 section 1), and Friday PM
            // section 3 is banned. Cell(3, 1, 4) clashes with nothing, so the count is 4.
            Assert.Equal(4, reasons.Count);
        }

        [Fact]
        public void CleaningACellAWeekAndAllWeeksRemovesOnlyThoseLessons()
        {
            // Trace: week 3 starts with three lessons, then two after the cell is cleaned and only
            // tc1 after the week is cleaned. Weeks 4 and 6 keep one each until CleanAllWeekly
            // removes t2's lessons from every week.
            ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 3, 4, 1, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 4, 4, 1, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 6, 4, 1, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc1", 3, 4, 2, "ac1", "t1", "r101");

            Assert.True(service.CleanCourse(ServiceWorld.Term, Cell(3, 2, 3, OnGrid("tc2")), false));
            Assert.DoesNotContain(ServiceWorld.Week(3), c => c.WeekDay == 2 && c.Section == 3);
            Assert.Contains(ServiceWorld.Week(3), c => c.TeachClassId == "tc2" && c.WeekDay == 4);

            Assert.True(service.CleanWeekly(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher, "u1"));
            Assert.Equal(new[] { "tc1" }, ServiceWorld.Week(3).Select(c => c.TeachClassId));
            Assert.Single(ServiceWorld.Week(4));

            Assert.True(service.CleanAllWeekly(ServiceWorld.Term, "t2", ViewLevelEnum.Teacher, "u1"));
            Assert.Empty(ServiceWorld.Week(4).Concat(ServiceWorld.Week(6)));
            Assert.Single(ServiceWorld.Week(3));
        }

        [Fact]
        public void LockedLessonAndLockedWeekStayWhenTheWeekIsCleaned()
        {
            ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 4, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 4, 3, 3, "ac1", "t2", "r101");

            // The locked lesson (lockType 2) survives CleanWeekly, so week 3 keeps its one lesson.
            Assert.True(service.LockSeciton(Cell(3, 2, 3, OnGrid("tc2")), true, "t2", ViewLevelEnum.Teacher));
            Assert.Equal(2, ServiceWorld.Week(3).Single().LockType);
            Assert.True(service.CleanWeekly(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher, "u1"));
            Assert.Single(ServiceWorld.Week(3));

            // Locking week 4 covers both t2 lessons there. Once they are unlocked, CleanWeekly
            // removes both.
            Assert.True(service.LockWeekly(ServiceWorld.Term, 4, "t2", true, "u1", ViewLevelEnum.Teacher));
            Assert.All(ServiceWorld.Week(4), c => Assert.Equal(2, c.LockType));
            Assert.True(service.LockWeekly(ServiceWorld.Term, 4, "t2", false, "u1", ViewLevelEnum.Teacher));
            Assert.All(ServiceWorld.Week(4), c => Assert.Equal(1, c.LockType));
            Assert.True(service.CleanWeekly(ServiceWorld.Term, 4, "t2", ViewLevelEnum.Teacher, "u1"));
            Assert.Empty(ServiceWorld.Week(4));
        }

        [Fact]
        public void InsertWithAutoCopyFillsTheLaterWeeksButNotACellTheCourseHolds()
        {
            // 数学 is already in the target cell in week 5: copying skips it, and inserting there again fails.
            ServiceWorld.Lesson("tc2", 5, 2, 3, "ac1", "t2", "r101");
            // Copying starts from week 3 and reaches week 18. Week 5 already holds tc2 in day 2
            // section 3, so it keeps one lesson, not two.
            service.SearchCourse(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher);
            var math = service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "t2", ViewLevelEnum.Teacher).Single(c => c.TeachClassId == "tc2");
            math.WeekDay = 2; math.Section = 3; math.TimeType = TimeTypeEnum.AM;
            bool result;
            var changed = new List<CourseInfo>();
            // The global switch and the true argument are both set here. The switch is turned off
            // again before the plain insert.
            global::CommonConst.IsAutoCopy = true;
            service.InsertCourse(new AssignCourse { CourseItemEntity = Cell(3, 2, 3, math), ThisSelectWeek = 3 }, true, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher, out result, ref changed);
            Assert.True(result);
            Assert.All(new[] { 3, 4, 5, 18 }, w => Assert.Single(ServiceWorld.Week(w)));

            // The selection moves to week 5 to match ThisSelectWeek. The math object read from
            // week 3's recycle bin is reused.
            global::CommonConst.IsAutoCopy = false;
            ServiceWorld.Select(ViewLevelEnum.Teacher, "t2", 5);
            service.InsertCourse(new AssignCourse { CourseItemEntity = Cell(5, 2, 3, math), ThisSelectWeek = 5 }, false, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher, out result, ref changed);
            Assert.False(result);
            Assert.Single(ServiceWorld.Week(5));
        }

        /// <summary>
        /// 自动复制 on: math (高一(1)班) put in week 8 is not copied into week 9, where the class has English in that cell.
        /// </summary>
        [Fact]
        public void AutoCopySkipsAWeekWhereTheCellClashes()
        {
            ServiceWorld.Select(ViewLevelEnum.Teacher, "t2", 8);
            // Week 9's English lesson shares class ac1 and the target cell, day 1 section 1.
            ServiceWorld.Lesson("tc3", 9, 1, 1, "ac1", "t3", "lab1");
            service.SearchCourse(ServiceWorld.Term, 8, "t2", ViewLevelEnum.Teacher);
            var math = service.SearchNotScheduleCourse(ServiceWorld.Term, "8", "t2", ViewLevelEnum.Teacher).Single(c => c.TeachClassId == "tc2");
            math.WeekDay = 1; math.Section = 1; math.TimeType = TimeTypeEnum.AM;
            bool result;
            var changed = new List<CourseInfo>();
            global::CommonConst.IsAutoCopy = true;
            service.InsertCourse(new AssignCourse { CourseItemEntity = Cell(8, 1, 1, math), ThisSelectWeek = 8 }, true, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher, out result, ref changed);
            // The switch is reset right after the job, so the reads below don't run with copying
            // on.
            global::CommonConst.IsAutoCopy = false;

            Assert.True(result);
            Assert.Contains(ServiceWorld.Week(8), c => c.TeachClassId == "tc2");
            Assert.Equal(new[] { "tc3" }, ServiceWorld.Week(9).Select(c => c.TeachClassId));
            // A clashing week is skipped without ending the copy: week 10 still gets math.
            Assert.Contains(ServiceWorld.Week(10), c => c.TeachClassId == "tc2");
        }

        [Fact]
        public void LessonDoesNotMoveOntoALockedLesson()
        {
            // The returned id finds this lesson again after the failed move.
            string from = ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc2", 3, 4, 1, "ac1", "t2", "r101");
            var locked = Cell(3, 4, 1, ServiceWorld.Week(3).Single(c => c.WeekDay == 4));
            Assert.True(service.LockSeciton(locked, true, "t2", ViewLevelEnum.Teacher));
            // Called only so the lock's queued writes run before the source lesson is read.
            ServiceWorld.Week(3);

            // Moving onto the locked cell returns false and leaves the source lesson on day 2.
            Assert.False(service.ChangedCourse(Cell(3, 2, 3, ServiceWorld.Week(3).Single(c => c.ScheduleResultId == from)), locked, false, ServiceWorld.Term, "u1", "t2", ViewLevelEnum.Teacher));
            Assert.Equal(2, ServiceWorld.Week(3).Single(c => c.ScheduleResultId == from).WeekDay);
        }
    }
}
