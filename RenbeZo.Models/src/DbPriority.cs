/*
 * Holds preferred-time settings. A Priorty row names the limited object and a reason for a term,
 * and each PriortyAndSlots row attaches one day, time type and knob to it through priorityId.
 * Strings come through the data contract, and the num properties parse them with
 * Json_FindTeachPlan.TryGetNumber on each read.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 优先时段设置
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_priority")]
    public class Priorty
    {
        /// <summary>
        /// Unlike the slot rows' KeyId, this ID is a settable value, so it stays stable and can be
        /// copied into PriortyAndSlots.priorityId.
        /// </summary>
        [DataMember]
        [Description("ID")]
        public string priorityId { get; set; }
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
        [DataMember]
        [Description("LIMIT_TYPE_ID")]
        public string limitTypeId { get; set; }
        /// <summary>
        /// 禁上原因/描述
        /// </summary>
        [DataMember]
        [Description("REASON")]
        public string reason { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
    /// <summary>
    /// 优先时段设置 中表 数据Slots段
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_priority_slots_middle")]
    public class PriortyAndSlots
    {

        [Description("ID")]
        public string KeyId
        {
            // Generated anew on each read, so a slot row's ID is never stable across two reads.
            get { return Guid.NewGuid().ToString(); }
        }
        [DataMember]
        [Description("PK_SCHEDULE_LIMIT_PRIORITY_ID")]
        public string priorityId { get; set; }
        [DataMember]
        public string day { get; set; }

        [Description("DAY")]
        public int numDay
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(day);
            }
        }
        [DataMember]
        [Description("TIME_TYPE")]
        public string timeType { get; set; }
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
    }
}
