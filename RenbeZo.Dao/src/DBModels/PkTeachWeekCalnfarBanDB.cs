/*
 * Holds two serializable records for a term's teaching week. PkTeachWeekCalendar keeps loop days,
 * knob time and the AM, PM and NIGHT values, and PkTeachWeekClandarBan ties one day, time type and
 * knob to a ban type and remark. Both expose private fields through plain properties, and every
 * integer field in both starts at -1. The ban record also offers EnumBanType, which reinterprets
 * BAN_TYPE as ElectiveTypeEnum on every read.
 */
using System;
using RenbeZo.Models.Enums;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachWeekCalendar
    {
        private string id;
        /// <summary>
        /// LOOP_DAYS and KNOB_TIME start at -1 and accept any int, including 0 or negatives, since
        /// the setters do no checks.
        /// </summary>
        private Int32 loop_days = -1;
        private Int32 knob_time = -1;
        /// <summary>
        /// AM, PM and NIGHT are independent integers; nothing relates their values to KNOB_TIME or
        /// to each other.
        /// </summary>
        private Int32 am = -1;
        private Int32 pm = -1;
        private Int32 night = -1;
        private string platform_sys_term_id;
        private string create_time;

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

        public Int32 LOOP_DAYS
        {
            get
            {
                return this.loop_days;
            }
            set
            {
                this.loop_days = value;
            }
        }

        public Int32 KNOB_TIME
        {
            get
            {
                return this.knob_time;
            }
            set
            {
                this.knob_time = value;
            }
        }

        public Int32 AM
        {
            get
            {
                return this.am;
            }
            set
            {
                this.am = value;
            }
        }

        public Int32 PM
        {
            get
            {
                return this.pm;
            }
            set
            {
                this.pm = value;
            }
        }

        public Int32 NIGHT
        {
            get
            {
                return this.night;
            }
            set
            {
                this.night = value;
            }
        }

        public String PLATFORM_SYS_TERM_ID
        {
            get
            {
                return this.platform_sys_term_id;
            }
            set
            {
                this.platform_sys_term_id = value;
            }
        }

        public String CREATE_TIME
        {
            get
            {
                return this.create_time;
            }
            set
            {
                this.create_time = value;
            }
        }

    }

    [Serializable]
    public class PkTeachWeekClandarBan
    {
        private string id;
        /// <summary>
        /// DAY, TIME_TYPE and KNOB start at -1, so a ban built without them reads -1 for each,
        /// while the ban slot record starts DAY and KNOB at 1.
        /// </summary>
        private Int32 day = -1;
        private Int32 time_type = -1;
        private Int32 knob = -1;
        /// <summary>
        /// BAN_TYPE is the stored integer; EnumBanType is computed from it on each read and has no
        /// setter, so changing the ban type means setting BAN_TYPE.
        /// </summary>
        private Int32 ban_type = -1;
        private string platform_sys_term_id;
        private string remark;
        private string create_time;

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

        public Int32 BAN_TYPE
        {
            get
            {
                return this.ban_type;
            }
            set
            {
                this.ban_type = value;
            }
        }

        /// <summary>
        /// 课程类型
        /// </summary>
        public ElectiveTypeEnum EnumBanType
        {
            // The cast does not check membership in ElectiveTypeEnum, so the default BAN_TYPE of
            // -1, or any other integer, comes back as an enum value holding that number even when
            // no member has it.
            get
            {
                ElectiveTypeEnum temp = new ElectiveTypeEnum();
                temp = (ElectiveTypeEnum)BAN_TYPE;
                return temp;
            }
        }

        public String PLATFORM_SYS_TERM_ID
        {
            get
            {
                return this.platform_sys_term_id;
            }
            set
            {
                this.platform_sys_term_id = value;
            }
        }

        /// <summary>
        /// REMARK and CREATE_TIME are free text with no checks.
        /// </summary>
        public String REMARK
        {
            get
            {
                return this.remark;
            }
            set
            {
                this.remark = value;
            }
        }

        public String CREATE_TIME
        {
            get
            {
                return this.create_time;
            }
            set
            {
                this.create_time = value;
            }
        }
    }
}
