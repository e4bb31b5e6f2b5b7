/*
 * Tests how CourseService and ClassRoomService judge the courses, teachers and rooms on offer for
 * Monday's 3rd section of week 3, then save a changed teacher and room. Each test loads
 * ServiceWorld from the shared server fixture, selects t2's week-3 teacher grid and places tc1 in
 * that cell. Monday3 builds the cell a choice is made for, and RecycleBin supplies the unscheduled
 * courses. Results are read as AnalyseResult marks; saved changes are checked by reading the week
 * back and counting operate records.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// Arranging a course into a cell, and changing a lesson's teacher and room, in 李娜 t2's grid of
    /// week 3 where 高一(1)班 already has 语文 (张伟 t1, room 101) on Monday's 3rd section.
    /// </summary>
    [Collection("server")]
    public class CourseServiceTests
    {
        /// <summary>
        /// xUnit builds a new test class per test, so each test gets its own service.
        /// </summary>
        private readonly ManualScheduleService schedule;

        public CourseServiceTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
            ServiceWorld.Select(ViewLevelEnum.Teacher, "t2", 3);
            // Class ac1 is now busy in this cell, which makes other ac1 courses clash there.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            schedule = new ManualScheduleService();
        }

        /// <summary>
        /// With no courses this is the empty target cell; with one course it wraps that course as a
        /// single unscheduled item.
        /// </summary>
        private CourseItemEntity Monday3(params CourseInfo[] courses)
        {
            return new CourseItemEntity { WeekId = 3, WeekDay = 1, Section = 3, TimeType = TimeTypeEnum.AM, Courses = courses.ToList() };
        }

        private List<CourseInfo> RecycleBin()
        {
            // SearchCourse runs before SearchNotScheduleCourse on every call; the latter takes the
            // week as the string "3".
            schedule.SearchCourse(ServiceWorld.Term, 3, "t2", ViewLevelEnum.Teacher);
            return schedule.SearchNotScheduleCourse(ServiceWorld.Term, "3", "t2", ViewLevelEnum.Teacher).ToList();
        }

        [Fact]
        public void AssignCourseOffersTheCoursesThatFitTheCell()
        {
            var service = new CourseService();
            // Each unscheduled course is offered in its own Monday3 cell, giving one candidate per
            // course.
            var candidates = service.GetCourseInfoByCurWeek(ServiceWorld.Term, new AssignCourse
            {
                CourseItemEntity = Monday3(), NotSchduleCourse = RecycleBin().Select(c => Monday3(c)).ToList()
            });

            var math = candidates.Single(c => c.CourseInfo.TeachClassId == "tc2");
            // tc2 belongs to class ac1, which already has tc1 here, so it is No and its remark
            // names 高一(1)班.
            Assert.Equal(AnalyseResult.No, math.AnalyseResult);
            Assert.Contains("高一(1)班", string.Join(",", math.Remark));
            var lab = candidates.Single(c => c.CourseInfo.TeachClassId == "tc5");
            // tc5 clashes with nothing in the cell, so it is Yes and its only remark is 可排.
            Assert.Equal(AnalyseResult.Yes, lab.AnalyseResult);
            Assert.Equal(new[] { "可排" }, lab.Remark);
        }

        [Fact]
        public void TeacherChoiceMarksTheLessonsTeacherAndTeachersBusyThenAndChangeIsSaved()
        {
            // Places tc2 in section 4 and returns its result id; the test then offers that lesson
            // in the section-3 cell.
            string id = ServiceWorld.Lesson("tc2", 3, 1, 4, "ac1", "t2", "r101");
            var lesson = ServiceWorld.Week(3).Single(c => c.ScheduleResultId == id);
            var cell = new CourseItemEntity { WeekId = 3, WeekDay = 1, Section = 3, TimeType = TimeTypeEnum.AM, Courses = new List<CourseInfo> { lesson } };

            var teachers = new CourseService().GetTeacherInfoByCurWeek(ServiceWorld.Term, new AssignCourse { CourseItemEntity = cell, CourseInfo = lesson });
            // t2 already teaches this lesson (Equal); t1 is busy with tc1 in section 3 (No); t3 is
            // free (Yes).
            Assert.Equal(AnalyseResult.Equal, teachers.Single(t => t.KeyId == "t2").AnalyseResult);
            Assert.Equal(AnalyseResult.No, teachers.Single(t => t.KeyId == "t1").AnalyseResult);
            Assert.Equal(AnalyseResult.Yes, teachers.Single(t => t.KeyId == "t3").AnalyseResult);
            // t1's single week-3 lesson is the tc1 one.
            Assert.Equal(1, teachers.Single(t => t.KeyId == "t1").ScheduleWeekHour);

            var rooms = new ClassRoomService().GetClassRoomByCourseInfo(cell, lesson);
            // The class's grade org (0101) uses the rooms of the school's (01) buildings.
            Assert.Equal(new[] { "r101", "r102" }, rooms.Select(r => r.KeyId).OrderBy(r => r));
            lesson.MajorTeacherIds = "t3";
            lesson.ClassRoomIds = "r102";
            // Once the change is saved, the week read back shows t3 and r102, and exactly one
            // operate record is written for this result id.
            new ClassRoomService().ChangeClassRoomAndTeacher(lesson);
            var saved = ServiceWorld.Week(3).Single(c => c.ScheduleResultId == id);
            Assert.Equal("t3", saved.MajorTeacherIds);
            Assert.Equal("r102", saved.ClassRoomIds);
            Assert.Equal(1L, System.Convert.ToInt64(SQLiteDBHelper.Instance.ExecuteScalar("select count(*) from PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD where PK_SCHEDULE_RESULTS_CLIENT_ID=@id",
                new[] { new System.Data.SQLite.SQLiteParameter("@id", id) })));
        }

        /// <summary>
        /// 高一(2)班语文 also has Monday's 3rd section, in room 102; the room choice leaves that teaching class out.
        /// </summary>
        [Fact]
        public void RoomChoiceLeavesTheExcludedTeachingClassOutInEveryRoom()
        {
            // tc4 now holds room r102 in the same cell.
            ServiceWorld.Lesson("tc4", 3, 1, 3, "ac2", "t3", "r102");
            string id = ServiceWorld.Lesson("tc2", 3, 1, 4, "ac1", "t2", "r101");
            var lesson = ServiceWorld.Week(3).Single(c => c.ScheduleResultId == id);

            // RemovalTcIds leaves tc4 out, so r102 is Normal instead of InUse, while r101 stays
            // InUse because of tc1.
            var rooms = new ClassRoomService { RemovalTcIds = new List<string> { "tc4" } }.GetClassRoomByCourseInfo(Monday3(lesson), lesson);

            Assert.Equal(AnalyseResult.InUse, rooms.Single(r => r.KeyId == "r101").AnalyseResult);
            Assert.Equal(AnalyseResult.Normal, rooms.Single(r => r.KeyId == "r102").AnalyseResult);
        }
    }
}
