using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    /// <summary>
    /// One ban on a single weekday, section and time-type slot, with its ban type, set type, choose
    /// type and reason.
    /// </summary>
    public class SysScheduleBan
    {
        /// <summary>
        /// 禁排类型
        /// </summary>
        public RestrictedTypeEnum LimitType { get; set; }

        /// <summary>
        /// 禁排设置类型
        /// </summary>
        public RestrictedSetTypeEnum SetType { get; set; }

        /// <summary>
        /// 禁排选择类型
        /// </summary>
        public RestrictedChooseTypeEnum ChooseType { get; set; }

        /// <summary>
        /// 原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 星期
        /// </summary>
        public int WeekDay { get; set; }

        /// <summary>
        /// 节次
        /// </summary>
        public int Section { get; set; }

        /// <summary>
        /// 时间类型
        /// </summary>
        public TimeTypeEnum TimeType { get; set; }
    }
}
