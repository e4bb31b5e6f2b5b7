using System.Linq;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.Helper;
using Xunit;

namespace RenbeZo.Tests
{
    /// <summary>
    /// The class timetable of MainViewModel in week 3 of the term ServiceWorld loads. Its Search runs here up to the
    /// grid's cells (ViewObject.CourseSource); the cell object after them holds WPF types (SectionInfo's Thickness),
    /// which don't load under Mono, and Search logs that and ends.
    /// </summary>
    [Collection("server")]
    public class MainViewModelTests
    {
        public MainViewModelTests(ServerFixture server)
        {
            ServiceWorld.Load(server);
        }

        [Fact]
        public void WeekOfAClassShowsItsLessons()
        {
            ServiceWorld.Lesson("tc1", 3, 1, 3, "ac1", "t1", "r101");
            ServiceWorld.Lesson("tc4", 3, 2, 3, "ac2", "t1", "r102");
            ServiceWorld.Lesson("tc1", 4, 3, 3, "ac1", "t1", "r101");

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
            Assert.True(cells.Single(c => c.WeekDay == 5 && c.Section == 3 && c.TimeType == TimeTypeEnum.PM).IsForbidSchedule);
        }
    }
}
