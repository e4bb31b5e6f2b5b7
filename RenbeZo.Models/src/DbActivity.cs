/*
 * Describes teaching activities and the rows that link an activity to an administrative class, a
 * week and a term. Values arrive as strings through the data contract. Numeric forms such as
 * numWeek are computed from those strings on every read through Json_FindTeachPlan.TryGetNumber
 * and carry the uppercase Description name. termId and AcivityName stay outside the contract and
 * are set by code.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 教学活动
    /// </summary>
    [DataContract]
    [Description("PK_TEACHING_ACTIVITY")]
    public class Activity
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        [DataMember]
        [Description("ID")]
        public string activityId { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        [DataMember]
        [Description("ACTIVITY_NAME")]
        public string activityName { get; set; }
        /// <summary>
        /// 活动图标 暂无
        /// </summary>
        [DataMember]
        [Description("ACTIVITY_ICO")]
        public string activityIco { get; set; }

        [DataMember]
        [Description("IS_PK")]
        public string isPk { get; set; }

    }
    /// <summary>
    /// 活动计划教室超链接表
    /// </summary>
    [DataContract]
    [Description("pk_teaching_process")]
    public class ActivityAndProcess
    {
        [Description("ID")]
        public string KeyId
        {
            // Guid.NewGuid runs on each access, so two reads give two different IDs. Read it once
            // and keep the value if the same ID is needed again.
            get { return Guid.NewGuid().ToString(); }
        }
        /// <summary>
        /// 活动周
        /// </summary>
        [DataMember]
        public string week { get; set; }

        [Description("ACTIVITY_WEEK")]
        public int numWeek
        {
            get
            {
                // Parsed afresh from week each time, so changing week changes this value with no
                // separate update.
                return Json_FindTeachPlan.TryGetNumber(week);
            }
        }
        /// <summary>
        /// 教学组织ID
        /// </summary>
        [DataMember]
        [Description("TEACHING_ADMIN_CLASS_ID")]
        public string adminClassId { get; set; }

        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        [DataMember]
        [Description("PK_TEACHING_ACTIVITY_ID")]
        public string activityId { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string AcivityName { get; set; }
    }
}
