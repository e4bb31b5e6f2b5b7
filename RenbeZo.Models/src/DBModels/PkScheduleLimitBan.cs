/*
 * Describes one banned scheduling slot as a day, a knob value and a time type, plus limit and
 * choice fields. Only TIME_TYPE has logic: its setter also converts the int into TimeTypeEnum and
 * stores it in TimeType, so the two stay paired whenever the int is assigned.
 * PkScheduleLimitBanSlotsMiddle derives from this class and adds BanId, so it inherits the same
 * pairing.
 */
using System;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 约束条件 禁排条件
    /// </summary>
    [Serializable]
    public class PkScheduleLimitBan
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
        /// PK_SCHEDULE_LIMIT_BAN_ID
        /// </summary>
        private string pk_schedule_limit_ban_id;
        public string PK_SCHEDULE_LIMIT_BAN_ID
        {
            get { return this.pk_schedule_limit_ban_id; }
            set { this.pk_schedule_limit_ban_id = value; }
        }
        /// <summary>
        /// DAY
        /// </summary>
        private int day = 1;
        /// <summary>
        /// DAY and KNOB start at 1, not 0 or -1, so an unfilled object already points at a concrete
        /// slot rather than an unset one.
        /// </summary>
        public int DAY
        {
            get { return this.day; }
            set { this.day = value; }
        }
        /// <summary>
        /// KNOB
        /// </summary>
        private int knob = 1;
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
            set 
            {
                this.time_type = value;
                // Enum.ToObject accepts any int, so a value with no named enum member, such as the
                // -1 default, still converts and is kept without error. The sync runs one way
                // only: assigning TimeType directly leaves TIME_TYPE unchanged. Before TIME_TYPE
                // is first set, TimeType holds the enum's zero value while TIME_TYPE reads -1.
                this.TimeType = (TimeTypeEnum)Enum.ToObject(typeof(TimeTypeEnum), value);
            }
        }
        /// <summary>
        /// 时间类型
        /// </summary>
        public TimeTypeEnum TimeType { get; set; }

        /// <summary>
        /// LimitType
        /// </summary>
        public int LimitType { get; set; }

        /// <summary>
        /// SetType
        /// </summary>
        public int SetType { get; set; }

        /// <summary>
        /// ChooseType
        /// </summary>
        public int ChooseType { get; set; }

        /// <summary>
        /// ChooseTypeNum
        /// </summary>
        public int ChooseTypeNum { get; set; }

        /// <summary>
        /// LimitTypeId
        /// </summary>
        public string LimitTypeId { get; set; }

        /// <summary>
        /// Reason
        /// </summary>
        public string Reason { get; set; }
        #endregion
    }
}
