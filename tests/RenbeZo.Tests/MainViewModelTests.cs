using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.Helper;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The class timetable of MainViewModel, through the services in the order it calls them (its loading builds
    /// NotScheduleCourseObject, which holds a WPF Grid, and the grid's SectionInfo holds a Thickness: neither type
    /// loads under Mono); its constructor runs, so the weeks after a term load go through it. Week 3 of the term ServiceWorld loads.
    /// </summary>
    [Collection("server")]
    public class MainViewModelTests
    {
        private readonly ManualScheduleService service;

        public MainViewModelTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
            service = new ManualScheduleService();
        }

        /// <summary>
        /// MainViewModel.Search: the week's lessons, the cells of the object.
        /// </summary>
        private List<CourseItemEntity> Timetable(ViewLevelEnum level, string objectId)
        {
            ServiceWorld.Select(level, objectId, 3);
            var courses = service.SearchCourse(ServiceWorld.Term, 3, objectId, level).ToList();
            var cells = ScheduleHelper.ToCourseItemEntity(courses, service.SearchWeekCalendarBan(ServiceWorld.Term), service.SearchWeekCalendar(ServiceWorld.Term),
                "u1", service.SearchScheduleLimitBan(ServiceWorld.Term, objectId, level), level, objectId).ToList();
            ScheduleHelper.RefreshConflict(cells, service.SearchReasons(courses, level, objectId, true));
            var own = courses.Where(n => ScheduleHelper.ViewLevelObject(level, objectId, n)).ToList();
            ScheduleHelper.CourseItemEntityRefresh(cells, service.SearchInvalid(own, objectId).Where(n => n.Week == 3), true);
            return cells;
        }

        private static CourseItemEntity Cell(List<CourseItemEntity> cells, int day, int section)
        {
            return cells.Single(c => c.WeekDay == day && c.Section == section && c.TimeType == TimeTypeEnum.AM);
        }

        /// <summary>
        /// NotScheduleCourseViewModel.Search, after the timetable of the week.
        /// </summary>
        private List<CourseItemEntity> NotScheduled(ViewLevelEnum level, string objectId)
        {
            return ScheduleHelper.ToCourseItemEntity(service.SearchNotScheduleCourse(ServiceWorld.Term, "3", objectId, level)).ToList();
        }

        /// <summary>
        /// Waits for the local writer to run what the services queued without waiting.
        /// </summary>
        private static void Settle()
        {
            GlobalModule.BatchExcuteSql(new List<string> { "select 1" }, "", true);
        }

        /// <summary>
        /// The term picker's LoadSuccess as it leaves the program: the term cached, the clock on the server's time,
        /// TermSelected sent. The grid (opened before) then offers the term's 20 teaching weeks with today's chosen.
        /// </summary>
        [Fact]
        public void AfterATermLoadTheWeeksAreTheTermsAndTheCurrentWeekIsChosen()
        {
            var load = new LoadDataService();
            var vm = new MainViewModel(service);
            var now = global::CommonConst.DtTimeNow;
            try
            {
                global::CommonConst.DtTimeNow = load.GetServerTime();
                var term = load.SearchTerms().Single(t => t.M_ID == ServiceWorld.Term);
                MemoryCacheHelper.Default.Add("term", term, null, null);
                Messenger.Default.Send(term.M_Name, "TermSelected");

                Assert.Equal(Enumerable.Range(1, 20), vm.ViewObject.Weeklys.Select(w => w.KeyId));
                Assert.Equal(20, global::CommonConst.TotalWeek);
                Assert.Equal((global::CommonConst.DtTimeNow.Date - term.M_TeachingPeriodBeginDate.Date).Days / 7 + 1, vm.ViewObject.SelectedWeeklyInfo.KeyId);
            }
            finally
            {
                MemoryCacheHelper.Default.Remove("term");
                global::CommonConst.DtTimeNow = now;
                global::CommonConst.TotalWeek = 18;
                global::CommonConst.CurWeek = 1;
            }
        }

        /// <summary>
        /// RelationCourseViewModel.SearchCellByClassId for the class of a lesson picked in 李娜 t2's grid, up to
        /// the cell object (it holds a Thickness): the class's timetable with its other lessons, and its lesson count.
        /// </summary>
        [Fact]
        public void RelatedTimetableOfALessonListsTheClassesOtherLessons()
        {
            ServiceWorld.Lesson("tc2", 3, 2, 3, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc3", 3, 4, 1, "ac1", "t3", "lab1");
            ServiceWorld.Lesson("tc4", 3, 4, 2, "ac2", "t1", "r102");
            Timetable(ViewLevelEnum.Teacher, "t2");

            var cells = ScheduleHelper.ToCourseItemEntity(CommonDataHelper.Courses, CommonDataHelper.WeekCalendarBans, CommonDataHelper.WeekCalendar, "u1",
                CommonDataHelper.GetLimitBan("ac1", ViewLevelEnum.Class), ViewLevelEnum.Class, "ac1").ToList();
            ScheduleHelper.RefreshConflict(cells, service.SearchReasons(CommonDataHelper.Courses, ViewLevelEnum.Class, "ac1"));
            var courses = CommonDataHelper.Courses.Where(n => ScheduleHelper.ViewLevelObject(ViewLevelEnum.Class, "ac1", n)).ToList();
            ScheduleHelper.CourseItemEntityRefresh(cells, service.SearchInvalid(courses, "ac1", CommonDataHelper.Courses.ToList()).Where(n => n.Week == 3), true);
            var count = service.SearchNotCount("ac1", ViewLevelEnum.Class);

            Assert.Equal("tc2", Cell(cells, 2, 3).Courses.Single().TeachClassId);
            Assert.Equal("tc3", Cell(cells, 4, 1).Courses.Single().TeachClassId);
            Assert.Empty(Cell(cells, 4, 2).Courses);
            Assert.True(count.ContainsKey("scheduledCounr") && count["planCount"] > 0);
        }

        [Fact]
        public void WeekOfAClassShowsItsLessons()
        {
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 3, 2, 3, "ac2", "t1", "r102");
            ServiceWorld.Lesson("tc1", 4, 3, 3, "ac1", "t1", "r101");

            var cells = Timetable(ViewLevelEnum.Class, "ac1");

            Assert.Equal(7 * 7, cells.Count);
            Assert.Equal("tc1", Cell(cells, 1, 3).Courses.Single().TeachClassId);
            Assert.Empty(Cell(cells, 2, 3).Courses);
            Assert.Empty(Cell(cells, 3, 3).Courses);
            Assert.True(cells.Single(c => c.WeekDay == 5 && c.Section == 3 && c.TimeType == TimeTypeEnum.PM).IsForbidSchedule);
        }

        /// <summary>
        /// Teacher t1's list; BeginDrag marks the reasons of each cell, Drop saves only into a cell without reasons.
        /// </summary>
        [Fact]
        public void NotScheduledCourseDroppedOnAClashKeepsTheReasonsAndOnAFreeCellIsSaved()
        {
            ServiceWorld.Lesson("tc2", 3, 3, 1, "ac1", "t2", "r101");
            var cells = Timetable(ViewLevelEnum.Teacher, "t1");
            var chinese = NotScheduled(ViewLevelEnum.Teacher, "t1").Single(c => c.Courses[0].TeachClassId == "tc1");
            int remaining = chinese.Courses[0].CourseCount;

            var reasons = service.SearchReasons(ServiceWorld.Term, 3, "t1", ViewLevelEnum.Teacher, chinese, service.GetThisWeekAllData(ServiceWorld.Term, 3, false), cells);
            ScheduleHelper.CourseItemEntityRefresh(cells, reasons, false, true, false, true, chinese);
            Assert.NotEmpty(Cell(cells, 3, 1).Reasons);
            Assert.Empty(Cell(cells, 4, 2).Reasons);

            var target = Cell(cells, 4, 2).Clone();
            var course = chinese.Courses[0];
            target.Courses = new List<CourseInfo> { course };
            course.WeekDay = 4; course.Section = 2; course.TimeType = TimeTypeEnum.AM;
            bool result;
            var changed = new List<CourseInfo>();
            service.InsertCourse(new AssignCourse { CourseItemEntity = target, CourseInfo = course, ThisSelectWeek = 3, ViewLevel = ViewLevelEnum.Teacher },
                false, ServiceWorld.Term, "u1", "t1", ViewLevelEnum.Teacher, out result, ref changed);

            Assert.True(result);
            Assert.Equal("tc1", Cell(Timetable(ViewLevelEnum.Teacher, "t1"), 4, 2).Courses.Single().TeachClassId);
            Assert.Equal(remaining - 1, NotScheduled(ViewLevelEnum.Teacher, "t1").Single(c => c.Courses[0].TeachClassId == "tc1").Courses[0].CourseCount);
        }

        /// <summary>
        /// The cell's menu: lock (LockSingle) keeps the lesson from a clean (ClearCourse); unlocked, it is cleaned.
        /// </summary>
        [Fact]
        public void LockedLessonSurvivesACleanAndUnlockedIsCleaned()
        {
            ServiceWorld.Lesson("tc2", 3, 2, 1, "ac1", "t2", "r101");
            var cell = Cell(Timetable(ViewLevelEnum.Class, "ac1"), 2, 1);

            Assert.True(service.LockSeciton(cell, true, "ac1", ViewLevelEnum.Class));
            Settle();
            var locked = Cell(Timetable(ViewLevelEnum.Class, "ac1"), 2, 1);
            Assert.Equal(2, locked.Courses.Single().LockType);
            locked.IsCleanLoginUser = true;
            service.CleanCourse(ServiceWorld.Term, locked, false);
            Assert.Contains(ServiceWorld.Week(3), c => c.TeachClassId == "tc2");

            Assert.True(service.LockSeciton(locked, false, "ac1", ViewLevelEnum.Class));
            Settle();
            var unlocked = Cell(Timetable(ViewLevelEnum.Class, "ac1"), 2, 1);
            unlocked.IsCleanLoginUser = true;
            Assert.True(service.CleanCourse(ServiceWorld.Term, unlocked, false));
            Assert.DoesNotContain(ServiceWorld.Week(3), c => c.TeachClassId == "tc2");
        }
    }
}
