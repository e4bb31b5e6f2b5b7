using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.Helper;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The class timetable of MainViewModel in week 3 of the term ServiceWorld loads. Its constructor and Search run
    /// here, Search up to the grid's cells (ViewObject.CourseSource); the cell object after them holds WPF types
    /// (SectionInfo's Thickness), which don't load under Mono, and Search logs that and ends. Its ViewLoad builds
    /// NotScheduleCourseObject, which holds a WPF Grid, and doesn't run here.
    /// </summary>
    [Collection("server")]
    public class MainViewModelTests
    {
        public MainViewModelTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
        }

        /// <summary>
        /// The term picker's LoadSuccess as it leaves the program: the term cached, the clock on the server's time,
        /// TermSelected sent. The grid (opened before) then offers the term's 20 teaching weeks with today's chosen.
        /// </summary>
        [Fact]
        public void AfterATermLoadTheWeeksAreTheTermsAndTheCurrentWeekIsChosen()
        {
            var load = new LoadDataService();
            var vm = new MainViewModel(new ManualScheduleService());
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
                // The loaded dictionary entries are normal (STATUS 0), not closed.
                Assert.Equal(0L, System.Convert.ToInt64(SQLiteDBHelper.Instance.ExecuteScalar("select max(STATUS) from PLATFORM_COMMON_DICTIONARY where DICT_TYPE_KEY is not null")));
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
        /// The related timetables (RelationCourseViewModel) count a class's lessons through SearchNotCount, which reads
        /// the recycle bin; at start and after a teaching-task sync nothing has read it yet.
        /// </summary>
        [Fact]
        public void RelatedTimetableCountsAClassesLessonsBeforeTheRecycleBinIsRead()
        {
            ServiceWorld.Select(ViewLevelEnum.Teacher, "t2", 3);
            CommonDataHelper.RecycleBin = null;

            var count = new ManualScheduleService().SearchNotCount("ac1", ViewLevelEnum.Class);

            Assert.True(count["planCount"] > 0);
        }

        /// <summary>
        /// The term picker asks the server's time after the term list, also when the server can't be reached.
        /// </summary>
        [Fact]
        public void ServerTimeIsTheLocalTimeWhenTheServerCantBeReached()
        {
            string url = global::CommonConst.Url;
            try
            {
                global::CommonConst.Url = "http://127.0.0.1:" + ServerFixture.FreePort();
                var before = System.DateTime.Now;
                Assert.InRange(new LoadDataService().GetServerTime(), before, System.DateTime.Now);
            }
            finally
            {
                global::CommonConst.Url = url;
            }
        }

        [Fact]
        public void GridWithoutAViewLevelShowsEveryLesson()
        {
            ServiceWorld.Lesson("tc4", 3, 2, 3, "ac2", "t1", "r102");
            var service = new ManualScheduleService();
            var courses = service.SearchCourse(ServiceWorld.Term, 3, "ac1", ViewLevelEnum.Class);

            var cells = ScheduleHelper.ToCourseItemEntity(courses, service.SearchWeekCalendarBan(ServiceWorld.Term), service.SearchWeekCalendar(ServiceWorld.Term),
                global::CommonConst.UserId, new System.Collections.Generic.List<RenbeZo.Models.View.ScheduleLimitBan>());

            Assert.Equal("tc4", cells.Single(c => c.WeekDay == 2 && c.Section == 3 && c.TimeType == TimeTypeEnum.AM).Courses.Single().TeachClassId);
        }

        [Fact]
        public void WeekOfAClassShowsItsLessons()
        {
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 3, 2, 3, "ac2", "t1", "r102");
            ServiceWorld.Lesson("tc1", 4, 3, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc1", 3, 4, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc2", 3, 4, 3, "ac1", "t2", "r102");

            var vm = new MainViewModel(new ManualScheduleService());
            vm.ViewObject.ViewLevel = ViewLevelEnum.Class;
            vm.ViewObject.ObjectId = "ac1";
            vm.ViewObject.SelectedWeeklyInfo = ScheduleHelper.ToWeekly(18).Single(w => w.KeyId == 3);
            vm.Search();
            var cells = vm.ViewObject.CourseSource.Items.ToList();

            System.Func<int, int, CourseItemEntity> cell = (day, section) => cells.Single(c => c.WeekDay == day && c.Section == section && c.TimeType == TimeTypeEnum.AM);
            Assert.Equal(7 * 7, cells.Count);
            Assert.Equal("tc1", cell(1, 3).Courses.Single().TeachClassId);
            Assert.Empty(cell(2, 3).Courses);
            Assert.Empty(cell(3, 3).Courses);
            Assert.Equal(new[] { "tc1", "tc2" }, cell(4, 3).Courses.Select(c => c.TeachClassId).OrderBy(id => id));
            Assert.True(cells.Single(c => c.WeekDay == 5 && c.Section == 3 && c.TimeType == TimeTypeEnum.PM).IsForbidSchedule);
        }
    }
}
