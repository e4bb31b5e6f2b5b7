/*
 * Holds banned-time settings. A Ban names what is limited (teacher, class or place, per limitType)
 * within a term, and each BanAndSlots row ties a banId to one day, time type and knob. Fields
 * travel as strings through the data contract, and the num properties parse them on each read
 * through Json_FindTeachPlan.TryGetNumber. The slot rows link back to their Ban only through the
 * shared banId value.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 禁止时段设置
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_ban")]
    public class Ban
    {
        [DataMember]
        [Description("ID")]
        public string banId { get; set; }
        /// <summary>
        /// 限制类型
        /// 老师1 地班级2 地点3
        /// </summary>
        [DataMember]
        public string limitType { get; set; }

        [Description("LIMIT_TYPE")]
        public int numLimitType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(limitType);
            }
        }
        /// <summary>
        /// 限制对象id
        /// </summary>
        [DataMember]
        [Description("LIMIT_TYPE_ID")]
        public string limitTypeId { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
        [DataMember]
        [Description("CHOOSE_TYPE")]
        public string chooseType { get; set; }
        /// <summary>
        /// chooseTypeNum, reason and setType travel through the data contract but have no
        /// Description, so they carry no column name of their own.
        /// </summary>
        [DataMember]
        public string chooseTypeNum { get; set; }
        [DataMember]
        public string reason { get; set; }
        [DataMember]
        public string setType { get; set; }
    }

    /// <summary>
    /// 禁止时段设置 中表 数据Slots段
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_ban_slots_middle")]
    public class BanAndSlots
    {
        [Description("ID")]
        public string KeyId
        {
            // A new Guid on every read, as with the other KeyId properties, so two reads never
            // agree.
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Description("PK_SCHEDULE_LIMIT_BAN_ID")]
        public string banId { get; set; }
        /// <summary>
        /// 星期
        /// </summary>
        [DataMember]
        public string day { get; set; }

        [Description("DAY")]
        public int numDay
        {
            get
            {
                // day and knob stay strings on the wire; numDay and numKnob are their parsed forms
                // under the DAY and KNOB names.
                return Json_FindTeachPlan.TryGetNumber(day);
            }
        }
        [DataMember]
        [Description("TIME_TYPE")]
        public string timeType { get; set; }
        /// <summary>
        /// 节次
        /// </summary>
        [DataMember]
        public string knob { get; set; }

        [Description("KNOB")]
        public int numKnob
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(knob);
            }
        }
        /// <summary>
        /// 原因
        /// </summary>
        [DataMember]
        [Description("REASON")]
        public string reason { get; set; }
    }
}
