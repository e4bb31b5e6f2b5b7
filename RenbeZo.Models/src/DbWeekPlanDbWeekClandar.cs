using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 教学周计划
    /// </summary>
    [DataContract]
    [Description("pk_teach_week_calendar")]
    public class WeekCalendar
    {

        /// <summary>
        /// Each read builds a new Guid, so read it once per row.
        /// </summary>
        [Description("ID")]
        public string KeyId
        {
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// 循环一周的天数
        /// </summary>
        [DataMember]
        public string loopDays { get; set; }

        /// <summary>
        /// The LOOP_DAYS number is derived from loopDays.
        /// </summary>
        [Description("LOOP_DAYS")]
        public int numLoopDays
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(loopDays);
            }
        }
        /// <summary>
        /// 上午开课次数  上午本周均开课时 传 1 否 传 0
        /// </summary>
        [DataMember]
        public string morning { get; set; }
        /// <summary>
        /// 同 morning（上午节数）
        /// </summary>
        public string am { get { return morning; } }
        /// <summary>
        /// The AM column is fed from morning, whose name differs from the column. Renaming one does
        /// not rename the other.
        /// </summary>
        [Description("AM")]
        public int numAm
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(morning);
            }
        }
        /// <summary>
        /// 下午开课次数 下午本周均开课时 传 1 否 传 0
        /// </summary>
        [DataMember]
        public string pm { get; set; }

        /// <summary>
        /// The PM number is derived from pm.
        /// </summary>
        [Description("PM")]
        public int numPm
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(pm);
            }
        }
        /// <summary>
        /// 晚上开课次数 晚上本周均开课时 传 1 否 传 0
        /// </summary>
        [DataMember]
        public string night { get; set; }

        /// <summary>
        /// The NIGHT number is derived from night.
        /// </summary>
        [Description("NIGHT")]
        public int numNight
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(night);
            }
        }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
    /// <summary>
    /// 一周教学 日计划之 休息日
    /// </summary>
    [DataContract]
    [Description("pk_teach_week_clandar_ban")]
    public class WeekCalendarBan
    {
        /// <summary>
        /// Each read builds a new Guid, so read it once per row.
        /// </summary>
        [Description("ID")]
        public string KeyId
        {
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// 天
        /// 1：星期一 2：星期二 3：星期三 4：星期四 5 ：星期五 6：星期六 7：星期日
        /// </summary>
        [DataMember]
        public string day { get; set; }

        /// <summary>
        /// The DAY number is derived from day (1 to 7, Monday to Sunday).
        /// </summary>
        [Description("DAY")]
        public int numDay
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(day);
            }
        }
        /// <summary>
        /// 上课时间类型
        /// </summary>
        [DataMember]
        [Description("TIME_TYPE")]
        public string timeType { get; set; }
        /// <summary>
        /// 与上课时间类型 对应的 节次
        /// </summary>
        [DataMember]
        public string knob { get; set; }

        /// <summary>
        /// The KNOB number is derived from knob.
        /// </summary>
        [Description("KNOB")]
        public int numKnob
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(knob);
            }
        }
        /// <summary>
        /// 禁排类型
        /// 1:全校禁排 2：按校区禁排 3教室禁排
        /// </summary>
        [DataMember]
        public string banType { get; set; }

        /// <summary>
        /// The BAN_TYPE number is derived from banType (1 whole school, 2 campus, 3 classroom).
        /// </summary>
        [Description("BAN_TYPE")]
        public int numBanType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(banType);
            }
        }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        [Description("REMARK")]
        public string remark { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
}
