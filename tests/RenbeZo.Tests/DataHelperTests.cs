using System.Collections.Generic;
using CommonHelper;
using Xunit;

namespace RenbeZo.Tests
{
    public class DataHelperTests
    {
        [Fact]
        public void WeekPromptNamesTheDayFromWeekDays()
        {
            CommonConst.WeekDays = new Dictionary<int, string> { { 3, "星期三" } };
            Assert.Equal(DataHelper.GetTimeTypeStr((int)WeekType.Night), "下午");
            Assert.Equal("星期三", DataHelper.GetWeekDayStr(3));
        }
    }
}
