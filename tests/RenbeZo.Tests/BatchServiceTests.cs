/*
 * Seeds lessons through ServiceWorld, runs the clear, one-key clear, class-week copy and batch
 * lock jobs, then reads single weeks back with ServiceWorld.Week to see which lessons stayed,
 * moved or changed lock state. Locks are set through ServiceMiddleToolDao and committed with
 * BackSQLResult before any service loads its data. Every test puts tc4 (admin class ac2) beside
 * jw1's own classes or reuses an occupied cell, so the results show both the domain limit and the
 * free-cell rule.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Lock;
using RenbeZo.Services;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The batch jobs of jw1 (teaching classes tc1-tc3) over several weeks: clear, copy and lock, through the services
    /// as the batch windows call them (LoadData first, then the job).
    /// </summary>
    [Collection("server")]
    public class BatchServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so this load runs before every test; the
        /// fixture itself is shared by the "server" collection.
        /// </summary>
        public BatchServiceTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
        }

        [Fact]
        public void ClearingByWeeksKeepsLockedLessonsAndOtherWeeks()
        {
            // Three tc1 lessons in the same cell of weeks 3, 4 and 5, with only week 4's locked:
            // clearing weeks 3-4 must remove week 3, refuse week 4 and leave week 5 alone.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            string locked = ServiceWorld.Lesson("tc1", 4, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc1", 5, 1, 3, "ac1", "t1", "r101");
            var tool = new RenbeZo.Dao.ServiceMiddleToolDao();
            // The lock is written and committed before LoadData, so the service loads the lesson
            // already locked.
            tool.UpdateLockCourse(locked, true);
            tool.BackSQLResult(string.Empty, true);
            var service = new ClearSchoolService();
            service.LoadData();

            // ClearWeekDays 1-7 covers every weekday, so only the week list limits the clear; of
            // the per-type results, only the AdminClass entry is checked.
            var result = service.ClearSchool(new ClearSchoolParamInfo
            {
                TermId = ServiceWorld.Term, ItemType = TreeItemType.AdminClass, ClearIdItems = new List<string> { "tc1" },
                ClearWeekItems = new List<int> { 3, 4 }, ClearWeekDays = Enumerable.Range(1, 7).ToList()
            }).Single(r => r.ItemType == TreeItemType.AdminClass);

            // 1 cleared (week 3) and 1 error (locked week 4); the single hint names 高一(1)班, the
            // class of ac1.
            Assert.Equal(1, result.TotalClearCount);
            Assert.Equal(1, result.ErrorCount);
            Assert.Contains("高一(1)班", result.ErrorHints.Single());
            Assert.Empty(ServiceWorld.Week(3));
            Assert.Equal(locked, ServiceWorld.Week(4).Single().ScheduleResultId);
            Assert.Single(ServiceWorld.Week(5));
        }

        [Fact]
        public void OneKeyClearRemovesTheDomainsUnlockedLessonsOnly()
        {
            // tc1 is an unlocked domain lesson, tc4 lies outside jw1's tc1-tc3, and tc2's week-4
            // lesson is locked, so only tc1 should go.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 3, 2, 3, "ac2", "t1", "r102");
            string locked = ServiceWorld.Lesson("tc2", 4, 1, 3, "ac1", "t2", "r101");
            var tool = new RenbeZo.Dao.ServiceMiddleToolDao();
            tool.UpdateLockCourse(locked, true);
            tool.BackSQLResult(string.Empty, true);

            // As the Shell's one-key clear calls it: all weeks, the login's domain (jw1: tc1-tc3).
            tool.ClearAllUnLockSchool(ServiceWorld.Term, Enumerable.Range(1, 18).ToList(), global::CommonConst.AdminDomainTeachClassId);

            // tc4 surviving shows the clear is limited to the domain's teaching classes.
            Assert.Equal("tc4", ServiceWorld.Week(3).Single().TeachClassId);
            Assert.Equal(locked, ServiceWorld.Week(4).Single().ScheduleResultId);
        }

        [Fact]
        public void CopyingAClassWeekFillsTheOtherWeeksWhereTheCellIsFree()
        {
            // ac1's week 3 holds tc1 on day 1 section 3 and tc2 on day 2 section 1; week 5 already
            // has tc3 in tc1's cell.
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc2", 3, 2, 1, "ac1", "t2", "r101");
            ServiceWorld.Lesson("tc3", 5, 1, 3, "ac1", "t3", "r101");

            // The copy reports true even though one target cell in week 5 is taken.
            Assert.True(new CopySchoolService2().BatchCopySchool(ServiceWorld.Term, new List<string> { "ac1" }, 3, new List<int> { 4, 5 }));

            Assert.Equal(new[] { "tc1", "tc2" }, ServiceWorld.Week(4).Select(c => c.TeachClassId).OrderBy(id => id));
            var week5 = ServiceWorld.Week(5);
            // Week 5's day-1 cell keeps tc3 and tc1 is skipped, while the free day-2 cell gets
            // tc2.
            Assert.Equal("tc3", week5.Single(c => c.WeekDay == 1).TeachClassId);
            Assert.Equal("tc2", week5.Single(c => c.WeekDay == 2).TeachClassId);
        }

        [Fact]
        public void BatchLockLocksTheLessonsAfterTheWeekAndUnlocksChosenWeeks()
        {
            // tc1 in weeks 2, 3 and 4, plus tc4 of ac2, outside the domain, in week 4.
            ServiceWorld.Lesson("tc1", 2, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc1", 4, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 4, 2, 3, "ac2", "t1", "r102");
            var service = new LockService();
            service.LoadData();

            // Offline, the batch lock doesn't wait for the change to be uploaded.
            global::CommonConst.NetworkConnectStatus = false;
            try
            {
                // Locking after week 2 changes 2 lessons: tc1 in weeks 3 and 4; week 2 itself and
                // tc4 are not counted.
                Assert.Equal(2, service.BatchLockSchool(ServiceWorld.Term, 2, true, global::CommonConst.AdminDomainTeachClassId));
            }
            finally
            {
                // Restored in finally because the flag is a static that later tests share.
                global::CommonConst.NetworkConnectStatus = true;
            }
            // Here LockType 2 is what the locked lessons show and 1 what untouched ones keep.
            Assert.Equal(1, ServiceWorld.Week(2).Single().LockType);
            Assert.Equal(2, ServiceWorld.Week(3).Single().LockType);
            Assert.Equal(1, ServiceWorld.Week(4).Single(c => c.TeachClassId == "tc4").LockType);

            // The key gives only ClassId; tc1 maps to week 4, the week to unlock.
            var weeks = new Dictionary<LockWeekItem, List<int>> { { new LockWeekItem { ClassId = "tc1" }, new List<int> { 4 } } };
            // With false the call unlocks: 1 lesson changes, tc1's week 4 returns to 1 and week 3
            // stays at 2.
            Assert.Equal(1, service.LockSchool(weeks, 0, false));
            Assert.Equal(1, ServiceWorld.Week(4).Single(c => c.TeachClassId == "tc1").LockType);
            Assert.Equal(2, ServiceWorld.Week(3).Single().LockType);
        }
    }
}
