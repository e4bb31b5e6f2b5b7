/*
 * Holds one slot of a ban limit as a plain serializable record. The upper-case properties read and
 * write private fields one to one with no checks, and the Pascal-case auto-properties carry
 * further limit details beside them. Nothing here loads or saves data, so whatever sets the
 * properties decides every value, including null strings.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleLimitBanSlotsMiddle
    {
        private string id;
        private string pk_schedule_limit_ban_id;
        /// <summary>
        /// DAY and KNOB start at 1, not 0, so a slot built without setting them points at day 1,
        /// knob 1; the priority slot record starts both at 0.
        /// </summary>
        private Int32 day = 1;
        private Int32 knob = 1;
        /// <summary>
        /// TIME_TYPE starts at -1 rather than the int default 0, so an unset slot reads -1.
        /// </summary>
        private Int32 time_type = -1;

        public String ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public String PK_SCHEDULE_LIMIT_BAN_ID
        {
            get
            {
                return this.pk_schedule_limit_ban_id;
            }
            set
            {
                this.pk_schedule_limit_ban_id = value;
            }
        }

        public Int32 DAY
        {
            get
            {
                return this.day;
            }
            set
            {
                this.day = value;
            }
        }

        public Int32 KNOB
        {
            get
            {
                return this.knob;
            }
            set
            {
                this.knob = value;
            }
        }

        public Int32 TIME_TYPE
        {
            get
            {
                return this.time_type;
            }
            set
            {
                this.time_type = value;
            }
        }

        public Int32 LimitType { get; set; }
        public Int32 SetType { get; set; }
        public Int32 ChooseType { get; set; }
        public Int32 ChooseTypeNum { get; set; }
        public String LimitTypeName { get; set; }
        /// <summary>
        /// 学科班级id
        /// </summary>
        public String LimitTypeId { get; set; }
        public String Reason { get; set; }
        public String BanId { get; set; }
        


    }

}
