using System.Collections.Generic;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.Models;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The local timetable on the database made from the shipped schema: the writes the grid makes
    /// through GlobalModule, read back by the grid's DAO, with the change log kept for the upload.
    /// </summary>
    public class ScheduleResultDaoTests
    {
        private static ScheduleResult Lesson(string id, int week, int day, int knob)
        {
            return new ScheduleResult
            {
                id = id, week = week, day = day, knob = knob, timeType = 1, termId = "daoTerm", teachclassId = "tcDao",
                subsectionId = "tcDao", majorTeaIdStr = "t1", classRoomIdStr = "r1", adminClassIdStr = "c1",
                userId = "u1", createTime = "2026-09-01 08:00:00", UpdateTime = "2026-09-01 08:00:00"
            };
        }

        public ScheduleResultDaoTests()
        {
            TestDatabase.Open();
        }

        [Fact]
        public void LessonWrittenMovedLockedAndDeletedReadsBackAsChanged()
        {
            var grid = new ServiceMiddleCourseGridDao();
            Assert.True(GlobalModule.InsertCouresBylist(new[] { Lesson("dao1", 3, 2, 1) }));
            var week3 = grid.QueryResultOneWeek("daoTerm", 3);
            Assert.Contains(week3, c => c.ScheduleResultId == "dao1" && c.WeekDay == 2 && c.Section == 1);

            Assert.True(GlobalModule.InsertCouresBylist(new[] { Lesson("dao1", 4, 5, 2) }));
            Assert.DoesNotContain(grid.QueryResultOneWeek("daoTerm", 3), c => c.ScheduleResultId == "dao1");
            Assert.Contains(grid.QueryResultOneWeek("daoTerm", 4), c => c.ScheduleResultId == "dao1" && c.WeekDay == 5);

            var tool = new ServiceMiddleToolDao();
            tool.UpdateLockCourse("dao1", true);
            Assert.True(tool.BackSQLResult(string.Empty, true));
            Assert.True(grid.QueryResultOneWeek("daoTerm", 4).Single(c => c.ScheduleResultId == "dao1").LockType == 2);

            Assert.True(GlobalModule.DeleteCourseByLits(new List<string> { "dao1" }));
            Assert.DoesNotContain(grid.QueryResultOneWeek("daoTerm", 4), c => c.ScheduleResultId == "dao1");
            Assert.True(grid.QueryOperateHasRecord());
        }
    }
}
