namespace RenbeZo.Models
{
    using Enums;

    /// <summary>
    /// One section's start and end time for a time type, knob number and season.
    /// </summary>
    public class TeachingTime
    {
        /// <summary>
        /// 时段编号
        /// </summary>
        public string TimeId { get; set; }

        /// <summary>
        /// 时段类型
        /// </summary>
        public TimeTypeEnum TimeType { get; set; }

        /// <summary>
        /// 节次
        /// </summary>
        public int Knob { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public string StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 时段类型(冬季/夏季)
        /// </summary>
        public SeasonTypeEnum SeasonType { get; set; }
    }
}
