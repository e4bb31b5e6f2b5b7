/*
 * Holds one entry with a string ID, day, time type, knob, ban type, term ID, remark and creation
 * time, each in a private field behind a plain get/set property. The Serializable attribute lets
 * field-based serializers copy the private fields, and EnumBanType is the only derived member.
 */
using System;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PkTeachWeekClandarBan
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        /// <summary>
        /// The int fields start at -1 instead of 0, so a value that was never set can be told apart
        /// from a stored zero.
        /// </summary>
        private int day = -1;
        private int time_type = -1;
        private int knob = -1;
        private int ban_type = -1;
        private string platform_sys_term_id;
        private string remark;
        private string create_time;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public int DAY
        {
            get { return this.day; }
            set { this.day = value; }
        }

        public int TIME_TYPE
        {
            get { return this.time_type; }
            set { this.time_type = value; }
        }

        public int KNOB
        {
            get { return this.knob; }
            set { this.knob = value; }
        }

        public int BAN_TYPE
        {
            get { return this.ban_type; }
            set { this.ban_type = value; }
        }

        /// <summary>
        /// Read-only cast with no range check: a BAN_TYPE of 3 reads as RandomOptional, whose
        /// aliases share that value, while the default -1 gives an enum value with no named member.
        /// </summary>
        public ElectiveTypeEnum EnumBanType
        {
            get { return (ElectiveTypeEnum)ban_type; }
        }

        public string PLATFORM_SYS_TERM_ID
        {
            get { return this.platform_sys_term_id; }
            set { this.platform_sys_term_id = value; }
        }

        public string REMARK
        {
            get { return this.remark; }
            set { this.remark = value; }
        }

        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
