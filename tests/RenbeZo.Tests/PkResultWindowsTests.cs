using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.ViewObject;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The lists of the PK results and unfinished-arrangement windows (PkResultObject, PkUnfinishResultObject) as their
    /// view models fill them, on jw1's timetable of the term as the program loads it. The view models themselves post
    /// from worker threads (DispatcherHelper), so their steps are called in their order.
    /// </summary>
    [Collection("server")]
    public class PkResultWindowsTests
    {
        public PkResultWindowsTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
        }

        [Fact]
        public void PkResultsListALessonInATeachersBanAndGroupTheUselessOnes()
        {
            // 张伟 (t1) is banned on Monday's first two morning sections; 王芳 (t3), not 李娜 (t2), teaches 英语 (tc3).
            ServiceWorld.Lesson("tc1", 13, 1, 1, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc3", 13, 2, 2, "ac1", "t2", "r101");
            new PKResultService2().Clear();
            var results = new PkResultObject(TreeItemType.Teacher, null);
            results.GetData(false);

            Assert.Contains(results.ConditionTree, m => m.TeachClassId == "tc1" && m.Weeks.ContainsKey(PkConditionType.禁排老师));
            // 无用结果: the reason chosen, the rows a click on a tree node groups.
            var useless = results.RequestTree.Single(m => m.TeachClassId == "tc3");
            results.SelectedWeek = "全部";
            results.SelectedCommand.Execute(useless.PkConditionType);
            results.ResultThisLoadPKType(true);
            results.GetViewLevelGroup(results.RequestTree.ToList(), true);
            Assert.Contains(results.Collection.SelectMany(g => g.CollectionItems), m => m.TeachClassId == "tc3" && m.ResultInfo.Any());
        }

        [Fact]
        public void UnfinishedRowsCarryTheirWeeksAndLessons()
        {
            // 英语 (tc3) needs 4 lessons a week: week 13 has one.
            string lesson = ServiceWorld.Lesson("tc3", 13, 1, 1, "ac1", "t3", "r101");
            var unfinished = new PkUnfinishResultObject(TreeItemType.Teacher, null);
            unfinished.Clear();
            unfinished.GetData(TreeItemType.Teacher, null, false, new List<string> { "13" });

            var english = unfinished.unarrangeStatistics.Single(m => m.TeachClassId == "tc3");
            Assert.Equal(new[] { 13 }, english.Weeks.Values.Single());
            Assert.Equal(new[] { lesson }, english.ResultIds);
            // 查看 goes to the row's first week.
            CourseItemGoToParm shown = null;
            Messenger.Default.Register<CourseItemGoToParm>(this, MessengerTokenEnum.CourseItemGoTo, p => shown = p);
            unfinished.ItemShowCommand.Execute(english);
            Messenger.Default.Unregister(this);
            Assert.Equal(13, shown.Week);
        }

        /// <summary>
        /// 排课条件 takes teaching-class rows (TreeItemType.TeachClass) apart from course rows (CourseInfo); the term's
        /// course condition (数学上午优先, course c2) is a course row, which the course tab matches by its course id.
        /// </summary>
        [Fact]
        public void PkConditionsOfTheTermAreCourseRowsNotTeachingClassRows()
        {
            var conditions = PkConditionService.Instance.GetPkCondition(ServiceWorld.Term).ToList();

            Assert.Equal(TreeItemType.CourseInfo, conditions.Single(c => c.ViewObjectId == "c2").ViewLevelEnum);
            Assert.DoesNotContain(conditions, c => c.ViewLevelEnum == TreeItemType.TeachClass);
            // The term's 期末考试 of 高一(1)班 in week 20 names its week.
            Assert.Contains(conditions, c => c.ViewLevelEnum == TreeItemType.Class && c.Remark == "高一(1)班第20周的教学活动期末考试中不允许排课");
        }

        /// <summary>
        /// The window's first load (its class list first, with 所有班级 chosen) refreshes each list with the filter it
        /// holds before ConditionChanged(1) runs.
        /// </summary>
        [Fact]
        public void UnfinishedWindowsFirstLoadListsTheRows()
        {
            ServiceWorld.Lesson("tc3", 13, 1, 1, "ac1", "t3", "r101");
            var window = new PkUnfinishArrangeViewModel();
            var filter = (PkConditionType)typeof(PkUnfinishArrangeViewModel).GetField("pkConditionType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            var classes = window.ClassObject;
            classes.GetData(TreeItemType.CLASS, null, false, new List<string> { "13" });

            classes.RefreshResult(classes.unarrangeStatistics, filter);
            Assert.Contains(classes.Collection, m => m.TeachClassId == "tc3");
        }
    }
}
