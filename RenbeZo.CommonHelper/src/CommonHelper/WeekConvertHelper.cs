/*
 * Maps time-of-day codes and ban types to Chinese display text.
 */
namespace CommonHelper
{
    /// <summary>
    /// 节次时段、禁排类型的中文描述
    /// </summary>
    public static class WeekConvertHelper
    {
        /// <summary>
        /// 1上午 2下午 3晚上
        /// </summary>
        public static string DayTypeToString(int timeType)
        {
            switch (timeType)
            {
                case 1: return "上午";
                case 2: return "下午";
                case 3: return "晚上";
                // Any code outside 1 to 3, including 0, gives an empty string rather than an
                // error.
                default: return string.Empty;
            }
        }

        /// <summary>
        /// 教学周历禁排的原因：类型 2 为任意选修时段，其余取备注
        /// </summary>
        public static string BanToString(int banType, string remark)
        {
            // Only type 2 has a fixed label; every other type returns remark, which may be null.
            return banType == 2 ? "任意选修" : remark;
        }
    }
}
