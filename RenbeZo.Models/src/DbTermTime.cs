using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 教学周时段
    /// </summary>
    [DataContract]
    [Description("PK_TEACH_WEEK_SEASON")]
    public class TeachWeekSeason
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Description("ID")]
        public string timeSeasonId { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
        /// <summary>
        /// 时段
        /// 1：第一学期第一段时间 2:第一学期第二段时间 3:第二学期第一段时间 4:第二学期第二段时间
        /// </summary>
        [DataMember]
        public string timeSeason { get; set; }
        /// <summary>
        /// Int32.Parse throws on a null, empty or non-numeric timeSeason, so any read of this view
        /// needs timeSeason set to a whole number.
        /// </summary>
        [Description("TIME_SEASON")]
        public int DbTimeSeason
        {
            get
            {
                // Parsed again on every read.
                return Int32.Parse(timeSeason);
            }
        }
        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        [Description("START_DATE")]
        public string startTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        [Description("END_DATE")]
        public string endTime { get; set; }
    }
    /// <summary>
    /// 教学周时段具体设置
    /// </summary>
    [DataContract]
    [Description("PK_TEACH_WEEK_TIME")]
    public class TeachWeekTime
    {
        /// <summary>
        /// Each read builds a new Guid. Callers that link rows by ID cannot use this value for
        /// that.
        /// </summary>
        [Description("ID")]
        public string KeyId
        {
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
        /// <summary>
        /// 时间段
        /// 一级校区相同 二级校区不同
        /// 1:上午第1、2节
        /// 2:上午第 3、4节
        /// <para> 3.1:上午 第 2、3节 </para>
        /// 4:下午第 1、2、3节
        /// 5:下午第 4、5、6节
        /// 6: 晚上 1、2、3节
        /// </summary>
        [DataMember]
        [Description("TIME_TYPE")]
        public string timeType { get; set; }

        /// <summary>
        /// 与上课时间类型 对应的对应的节次 数字
        /// </summary>
        [DataMember]
        [Description("KNOB")]
        public int knob { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        public string startTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        public string endTime { get; set; }

        /// <summary>
        /// 教学周季 TeachWeekSeason.timeSeasonId
        /// </summary>
        [DataMember]
        [Description("PK_TEACH_WEEK_SEASON_ID")]
        public string timeSeasonId { get; set; }

        /// <summary>
        /// startTime has no Description, so this view is what gives it the START_TIME column. It
        /// passes the string through unchanged.
        /// </summary>
        [Description("START_TIME")]
        public string DbStartTime
        {
            get
            {
                return startTime;
            }
        }
        /// <summary>
        /// This view gives endTime the END_TIME column, passing the string through unchanged.
        /// </summary>
        [Description("END_TIME")]
        public string DbEndTime
        {
            get
            {
                return endTime;
            }
        }

    }

    
}
