/*
 * Holds distribution limits and mutual-ban pairs for a term. Distribute stores, for each limited
 * object, the distribution type, the every-day and all-weeks flags, the slot cap and the
 * cross-area days. These arrive as strings through the data contract, and the num properties parse
 * them on each read, all to int except numCrossAreaDays, which goes through TryGetDoubleNumber.
 * mutually pairs a subject object A with a space object B under one limit type.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    /// <summary>
    /// 共同分布设置
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_distribute")]
    public class Distribute
    {
        [Description("ID")]
        public string KeyId
        {
            // Distribute has no stored ID. Each read of KeyId makes a fresh Guid, so an ID must be
            // read once and reused if more than one statement needs it.
            get { return Guid.NewGuid().ToString(); }
        }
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
        /// limitTypeId names the limited object; its kind is given by limitType.
        /// </summary>
        [DataMember]
        [Description("LIMIT_TYPE_ID")]
        public string limitTypeId { get; set; }

        /// <summary>
        /// 共抑分布设置类型
        /// 1单位每天最多安排数 2单位每周最多安排数 3单位周末最多安排数
        /// 4单位跨周最多安排数 5单位周数
        /// </summary>
        [DataMember]
        public string type { get; set; }

        [Description("DISTRIBUTE_TYPE")]
        public int numType
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(type);
            }

        }
        /// <summary>
        /// 每天  是否每天最大 课时数 0：不是 1：是
        /// </summary>
        [DataMember]
        public string isEveryDay { get; set; }

        [Description("IS_EVERY_DAY")]
        public int numIsEveryDay
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isEveryDay);
            }
        }
        /// <summary>
        /// 每周  是否每周最大 课时数0：不是  1：是
        /// </summary>
        [DataMember]
        public string isAllWeeks { get; set; }

        [Description("IS_ALL_WEEKS")]
        public int numIsAllWeeks
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(isAllWeeks);
            }
        }

        /// <summary>
        /// 每天 获 每周 最多排课时数
        /// -100:时数不限
        /// </summary>
        [DataMember]
        public string maxSlots { get; set; }

        /// <summary>
        /// Built from maxSlots on every read. The value -100, meaning no limit, passes through as a
        /// plain number, so any comparison against a slot count has to treat it apart.
        /// </summary>
        [Description("EVERY_DAY_MAX_SLOTS")]
        public int numMaxSlots
        {
            get
            {
                return Json_FindTeachPlan.TryGetNumber(maxSlots);
            }
        }
        /// <summary>
        /// 跨周数 详见 DbDistributeCrossAreaDays.cs
        /// </summary>
        [DataMember]
        public string crossAreaDays { get; set; }

        /// <summary>
        /// The only double-typed column here. It is filled through TryGetDoubleNumber rather than
        /// TryGetNumber.
        /// </summary>
        [Description("CROSS_AREA_DAYS")]
        public double numCrossAreaDays
        {
            get
            {
                return Json_FindTeachPlan.TryGetDoubleNumber(crossAreaDays);
            }

        }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
    /// <summary>
    /// 共同禁排设置 作废
    /// </summary>
    [DataContract]
    [Description("pk_schedule_limit_mutually")]
    public class mutually
    {
        /// <summary>
        /// Same per-read Guid as Distribute.KeyId.
        /// </summary>
        [Description("ID")]
        public string KeyId
        {
            get { return Guid.NewGuid().ToString(); }
        }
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
        /// 限制对象A方 主体对象
        /// </summary>
        [DataMember]
        [Description("LIMIT_TYPE_A_ID")]
        public string limitTypeAId { get; set; }
        /// <summary>
        /// 限制对象B方 空间对象
        /// </summary>
        [DataMember]
        [Description("LIMIT_TYPE_B_ID")]
        public string limitTypeBId { get; set; }
        /// <summary>
        /// 学期ID
        /// </summary>
        [Description("PLATFORM_SYS_TERM_ID")]
        public string termId { get; set; }
    }
}
