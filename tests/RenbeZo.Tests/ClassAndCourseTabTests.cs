/*
 * Drives ManualScheduleService, CopySchoolService2 and TreeService in the order the tabs call them
 * and checks the local timetable with ServiceWorld.Week. A tab view is chosen with
 * ServiceWorld.Select and loaded with SearchCourse before the not-scheduled list, a placement or a
 * reservation is asked for. Cell builds the grid cells these calls take, and the service is built
 * once per test after the world is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The class and course tabs' jobs after the term load: the not-scheduled list, copy by week, the teach-type filter,
    /// batch copy of teaching classes, and a reservation in a room grid.
    /// </summary>
    [Collection("server")]
    public class ClassAndCourseTabTests
    {
        /// <summary>
        /// Kept so a test can reload the world for another login (jw2).
        /// </summary>
        private readonly ServerFixture server;
        private readonly ManualScheduleService service;

        public ClassAndCourseTabTests(ServerFixture server)
        {
            this.server = server;
            ServiceWorld.Load(server);
            // Created after Load, so each test gets a service built over the freshly loaded world.
            service = new ManualScheduleService();
        }

        /// <summary>
        /// A morning cell at the given week, day and section holding the given lessons; passed no
        /// lessons it is an empty cell, as the room reservation uses. IsCleanLoginUser is set on
        /// every cell built here.
        /// </summary>
        private static CourseItemEntity Cell(int week, int day, int knob, params CourseInfo[] courses)
        {
            return new CourseItemEntity { WeekId = week, WeekDay = day, Section = knob, TimeType = TimeTypeEnum.AM, Courses = courses.ToList(), IsCleanLoginUser = true };
        }

        [Fact]
        public void ClassAndCourseTabsListTheirUnplacedLessonsAndOneIsPlaced()
        {
            // Select then SearchCourse load ac1's week 3 before the not-scheduled query, in the
            // order the class tab runs them.
            ServiceWorld.Select(ViewLevelEnum.Class, "ac1", 3);
            service.SearchCourse(ServiceWorld.Term, 3, "ac1", ViewLevelEnum.Class);
            var notScheduled = service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "ac1", ViewLevelEnum.Class).ToList();
            // With nothing placed yet, all three of ac1's teaching classes are listed.
            Assert.Equal(new[] { "tc1", "tc2", "tc3" }, notScheduled.Select(c => c.TeachClassId).OrderBy(id => id));

            var math = notScheduled.Single(c => c.TeachClassId == "tc2");
            // The lesson takes the target cell's day, section and time type so it matches the Cell
            // it is inserted with.
            math.WeekDay = 2; math.Section = 3; math.TimeType = TimeTypeEnum.AM;
            bool result;
            var changed = new List<CourseInfo>();
            // Inserts into week 3 as user u1; result reports success and the lesson must then be
            // the only one in week 3.
            service.InsertCourse(new AssignCourse { CourseItemEntity = Cell(3, 2, 3, math), ThisSelectWeek = 3 }, false, ServiceWorld.Term, "u1", "ac1", ViewLevelEnum.Class, out result, ref changed);
            Assert.True(result);
            Assert.Equal("tc2", ServiceWorld.Week(3).Single().TeachClassId);
            service.SearchCourse(ServiceWorld.Term, 3, "ac1", ViewLevelEnum.Class);
            // After a fresh SearchCourse, tc2 stays on the list with CourseCount 4 following its
            // one placement.
            Assert.Equal(4, service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "ac1", ViewLevelEnum.Class).Single(c => c.TeachClassId == "tc2").CourseCount);

            // On the course tab for tc3, the list holds tc3 alone.
            ServiceWorld.Select(ViewLevelEnum.Course, "tc3", 3);
            service.SearchCourse(ServiceWorld.Term, 3, "tc3", ViewLevelEnum.Course);
            Assert.Equal("tc3", service.SearchNotScheduleCourse(ServiceWorld.Term, "3", "tc3", ViewLevelEnum.Course).Single().TeachClassId);
        }

        [Fact]
        public void CopyByWeekOfAClassListsAndCopiesItsLessons()
        {
            // Only tc1 has a lesson in week 3.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            service.SearchCourse(ServiceWorld.Term, 3, "ac1", ViewLevelEnum.Class);
            var copy = new CopySchoolService2();

            // The week listing gives all three of ac1's teaching classes, not only the placed one;
            // these ids are passed on as the lessons to copy.
            var lessons = copy.GetCourseInfoByWeek(ServiceWorld.Term, 3, ViewLevelEnum.Class, "ac1").Select(c => c.TeachClassId).ToList();
            Assert.Equal(new[] { "tc1", "tc2", "tc3" }, lessons.OrderBy(id => id));
            // Copying those ids into week 4 yields tc1 only, the one that had a lesson in week 3.
            Assert.True(copy.CopySchoolByWeek(ServiceWorld.Term, 3, ViewLevelEnum.Class, "ac1", lessons, new List<int> { 4 }));
            Assert.Equal("tc1", ServiceWorld.Week(4).Single().TeachClassId);
        }

        /// <summary>
        /// The course tab's 理论 (11) and 实操 (10), as TreeViewModel offers them, after jw2 (tc4 理论, tc5 实操) loads the
        /// term; the term picker's reload drops the cached trees first (ClearBaseData), and so does the end of the test.
        /// </summary>
        [Fact]
        public void CourseTabsTeachTypeFilterKeepsOnlyThatTeachType()
        {
            // Lists the teaching-class nodes of the course tree for a teach type, passed as a
            // TreeItemState cast, and returns their ObjectIds.
            Func<int, IEnumerable<string>> filtered = teachType => TreeService.Instance.GetScheduledByCondition(ServiceWorld.Term, ViewLevelEnum.Course,
                TreeItemState.All, "1", (TreeItemState)teachType).SelectItemExtend(n => n.TreeItemType == TreeItemType.教学班).Select(n => n.ObjectId);
            try
            {
                // Log in as jw2, drop the cached trees, then reload the teach plans, the same
                // order the term picker uses.
                ServiceWorld.Load(server, "jw2");
                Messenger.Default.Send<string>(null, "ClearBaseData");
                CommonDataHelper.SearchTeachPlan();

                Assert.Equal(new[] { "tc5" }, filtered(10));
                Assert.Equal(new[] { "tc4" }, filtered(11));
            }
            finally
            {
                Messenger.Default.Send<string>(null, "ClearBaseData");
            }
        }

        [Fact]
        public void BatchCopyOfTwoTeachingClassesCopiesEachLessonOnceAndSkipsAClash()
        {
            // Same seed as the batch copy test: tc3 already holds tc1's day-1 cell in week 5.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc2", 3, 2, 1, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc3", 5, 1, 3, "ac1", "t3", "r101");

            // Copies by teaching class rather than admin class: tc1 and tc2 from week 3 into weeks
            // 4 and 5.
            Assert.True(new CopySchoolService2().CourseCopySchool(ServiceWorld.Term, new List<string> { "tc1", "tc2" }, 3, new List<int> { 4, 5 }));

            Assert.Equal(new[] { "tc1", "tc2" }, ServiceWorld.Week(4).Select(c => c.TeachClassId).OrderBy(id => id));
            // In week 5 tc1 is skipped for tc3's cell and tc2 appears once, though both classes
            // belong to ac1.
            Assert.Equal(new[] { "tc2", "tc3" }, ServiceWorld.Week(5).Select(c => c.TeachClassId).OrderBy(id => id));
        }

        [Fact]
        public void ReservationInARoomGridIsCancelled()
        {
            ServiceWorld.Select(ViewLevelEnum.ClassRoom, "r102", 3);
            string id;
            // true reserves the empty cell (day 3, section 2) and puts out the new row's id, which
            // is then the only lesson in week 3.
            Assert.True(service.PreLockSection(Cell(3, 3, 2), true, "r102", ViewLevelEnum.ClassRoom, out id));
            Assert.Equal(id, ServiceWorld.Week(3).Single().ScheduleResultId);

            // false cancels the reservation: week 3 is empty again and a fresh room search shows
            // nothing in that cell.
            Assert.True(service.PreLockSection(Cell(3, 3, 2), false, "r102", ViewLevelEnum.ClassRoom, out id));
            Assert.Empty(ServiceWorld.Week(3));
            Assert.DoesNotContain(service.SearchCourse(ServiceWorld.Term, 3, "r102", ViewLevelEnum.ClassRoom), c => c.WeekDay == 3 && c.Section == 2);
        }
    }
}
