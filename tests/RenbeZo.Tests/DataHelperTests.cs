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
            Assert.Equal("下午", DataHelper.GetTimeTypeStr((int)WeekType.Night));
            Assert.Equal("星期三", DataHelper.GetWeekDayStr(3));
        }
    }
}
