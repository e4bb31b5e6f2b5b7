/*
 * Checks what the Shell shows after a term load: the class tree, the course tab's filtered tree
 * query and its lesson grid with a teacher clash, and base-data lookups by id. A second class, on
 * its own collection, puts a lesson on the server, clears it from its cell, syncs, and then reads
 * it back from the server's deleted list. The tests share static state, so each one starts by
 * loading the term before it asserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.Helper;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The Shell's class and course tabs after the term load (DownLoadData, then SelectTermViewModel.LoadPageData's
    /// CommonDataHelper.SearchTeachPlan).
    /// </summary>
    [Collection("server")]
    public class TreeAndLevelTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so the data load and then the teaching-plan
        /// search run again before every test, in that order.
        /// </summary>
        public TreeAndLevelTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
            CommonDataHelper.SearchTeachPlan();
        }

        [Fact]
        public void ClassTreeHasYearSpecialityAndClassNodes()
        {
            // Assert.Single fails unless there is exactly one node, and returns it, so a second
            // grade year would fail the test here.
            var year = Assert.Single(CommonDataHelper.TreeAdminClass);
            Assert.StartsWith("2026级", year.Display);
            var speciality = Assert.Single(year.Children);
            Assert.Equal("普通高中", speciality.Display);
            // jw1's teaching classes are all of 高一(1)班's.
            var adminClass = Assert.Single(speciality.Children);
            Assert.Equal("ac1", adminClass.ObjectId);
            Assert.Equal(TreeItemType.班级, adminClass.TreeItemType);
            // Sorting the ids makes the check independent of the order in which the node collects
            // them.
            Assert.Equal(new[] { "tc1", "tc2", "tc3" }, adminClass.TeachClassIds.OrderBy(i => i));
        }

        [Fact]
        public void CourseTabsTreeFilterAndGridShowATeachingClassesLessons()
        {
            // Week 11 is the one the two lessons below go into and the one the grid picks at the
            // end.
            ServiceWorld.Select(ViewLevelEnum.teachTaskLevel, "tc3", 11);
            ServiceWorld.Lesson("tc3", 11, 2, 2, "ac1", "t3", "r101");
            // Same week, day and section and the same teacher t3 as the tc3 lesson, but for class
            // ac2 in room r102; this sets up the clash asserted at the end.
            ServiceWorld.Lesson("tc4", 11, 2, 2, "ac2", "t3", "r102");
            var tree = new TreeViewModel(ViewLevelEnum.teachTaskLevel, "courseTab");
            tree.SearchTree();
            var tab = tree.TreeViewObject;
            // TreeViewModel.SearchSelectCourse's query with the tab's filter (its search-text reset runs a WPF search).
            var items = TreeService.Instance.GetScheduledByCondition(ServiceWorld.Term, tab.ViewLevel.Value,
                (TreeItemState)Convert.ToInt32(tab.SelecCourseDimensionInfo.Id), "1", (TreeItemState)Convert.ToInt32(tab.SelectedStatus.KeyId));

            Assert.Contains(items.SelectItemExtend(n => n.ObjectId == "tc3"), n => n.TreeItemType == TreeItemType.教学班);
            // The course tab's grid.
            var vm = new MainViewModel(new ManualScheduleService());
            vm.ViewObject.ViewLevel = ViewLevelEnum.teachTaskLevel;
            vm.ViewObject.ObjectId = "tc3";
            // Picks the week-11 entry from an 18-week list; Single throws if that week is missing
            // or appears twice.
            vm.ViewObject.SelectedWeeklyInfo = ScheduleHelper.ToWeekly(18).Single(w => w.KeyId == 11);
            vm.Search();
            // The one cell in the slot both lessons share.
            var cell = vm.ViewObject.CourseSource.Items.Single(c => c.WeekDay == 2 && c.Section == 2 && c.TimeType == TimeTypeEnum.AM);
            Assert.Equal("tc3", cell.Courses.Single().TeachClassId);
            // 王芳 t3 teaches 高一(2)班 then too.
            Assert.True(cell.IsClash);
        }

        [Fact]
        public void BaseDataFindsTeachingAndAdminClassesById()
        {
            Assert.Equal("高一(1)班语文", BaseDataService.Instance.GetTeachClass("tc1").TEACH_CLASS_NAME);
            Assert.Equal("ac1", BaseDataService.Instance.GetAdminClass("ac1").ID);
        }
    }

    /// <summary>
    /// The cell's 清除 and the Shell's sync, on the shell jobs' own stand-in.
    /// </summary>
    [Collection("shell jobs")]
    public class CellClearSyncTests
    {
        private readonly ServerFixture server;

        /// <summary>
        /// The server is only kept here, and the test loads the term itself.
        /// </summary>
        public CellClearSyncTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void LessonClearedFromItsCellIsGoneFromTheServerAfterASync()
        {
            ServiceWorld.Load(server);
            ServiceWorld.Select(ViewLevelEnum.Class, "ac1", 13);
            // One minute back, used both as the upload's create and update times and as the lower
            // bound of the later fetch, so the deletion is newer than it.
            string since = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
            string id = ServiceWorld.Lesson("tc3", 13, 2, 2, "ac1", "t3", "r101");
            var service = new ManualScheduleService();
            // The cell below is built from this locally searched lesson, with the same id as the
            // uploaded record.
            var lesson = service.SearchCourse(ServiceWorld.Term, 13, "ac1", ViewLevelEnum.Class).Single(c => c.ScheduleResultId == id);
            // Mirrors the local lesson (week 13, day 2, knob 2, tc3, ac1, t3, r101) so the server
            // holds a record under the same id before it is cleared.
            var upload = new ScheduleResult { id = id, week = 13, day = 2, knob = 2, timeType = 1, termId = ServiceWorld.Term, teachclassId = "tc3", subsectionId = "tc3",
                adminClassIdStr = "ac1", majorTeaIdStr = "t3", classRoomIdStr = "r101", userId = "u1", createTime = since, UpdateTime = since };
            var v8 = new ServiceV8(SQLiteDBHelper.Instance);
            Assert.True(v8.SyncUploadScheduleResults(ServiceWorld.Term, "u1", "V1.0", CommonHelper.SerializeHelper.JsonSerialize(new List<ScheduleResult> { upload }), "[]", ""));

            var cell = new CourseItemEntity { WeekId = 13, WeekDay = 2, Section = 2, TimeType = TimeTypeEnum.AM, Courses = new List<CourseInfo> { lesson }, IsCleanLoginUser = true };
            Assert.True(service.CleanCourse(ServiceWorld.Term, cell, false));
            Assert.True(new ShellService().SyncSchoolTable(ServiceWorld.Term, "u1"));

            JsonSyncGetScheduleResults_Result deleted = null;
            // Fetches as a different user, u2, with the shared token; deleted is filled in through
            // the ref argument.
            Assert.True(v8.SyncGetScheduleResults(ServiceWorld.Term, "u2", 2, 0, 5000, since, "V1.0", global::CommonConst.Token, 1, ref deleted));
            Assert.Contains(id, deleted.Delete);
        }
    }
}
