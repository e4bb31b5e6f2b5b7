/*
 * Holds one priority slot for a scheduling limit: a day and knob pair, a time type, and the ID of
 * the limit it belongs to. Unlike PkScheduleLimitBan, DAY and KNOB start at 0. TIME_TYPE has no
 * enum companion here, so the int is the only form kept.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 约束条件 优先待排条件
    /// </summary>
    [Serializable]
    public class PkScheduleLimitPrioritySlotsMiddle
    {
        #region Propertys
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        /// <summary>
        /// PK_SCHEDULE_LIMIT_PRIORITY_ID
        /// </summary>
        private string pk_schedule_limit_priority_id;
        public string PK_SCHEDULE_LIMIT_PRIORITY_ID
        {
            get { return this.pk_schedule_limit_priority_id; }
            set { this.pk_schedule_limit_priority_id = value; }
        }
        /// <summary>
        /// DAY
        /// </summary>
        private int day;
        /// <summary>
        /// Starts at 0, whereas PkScheduleLimitBan.DAY starts at 1, so code copying between the two
        /// cannot rely on matching defaults.
        /// </summary>
        public int DAY
        {
            get { return this.day; }
            set { this.day = value; }
        }
        /// <summary>
        /// KNOB
        /// </summary>
        private int knob;
        public int KNOB
        {
            get { return this.knob; }
            set { this.knob = value; }
        }
        /// <summary>
        /// TIME_TYPE
        /// </summary>
        private int time_type = -1;
        public int TIME_TYPE
        {
            get { return this.time_type; }
            set { this.time_type = value; }
        }

        /// <summary>
        /// LimitType
        /// </summary>
        public int LimitType { get; set; }

        /// <summary>
        /// LimitTypeId
        /// </summary>
        public string LimitTypeId { get; set; }

        /// <summary>
        /// Reason
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// A plain auto-property not tied to PK_SCHEDULE_LIMIT_PRIORITY_ID; setting one does not
        /// update the other.
        /// </summary>
        public string PriorId { get; set; }

        public string LimitTypeName { get; set; }
        #endregion
    }
}
