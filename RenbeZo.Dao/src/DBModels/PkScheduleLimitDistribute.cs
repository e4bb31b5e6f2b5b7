/*
 * Stores one distribute limit for a term as a serializable record whose upper-case properties pass
 * values straight to private fields without validation. Some numeric fields start at -1 or 1
 * instead of 0, the two flags start false, and LimitTypeName is an auto-property beside the stored
 * columns.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    /// <summary>
    /// 适用年级
    /// </summary>
    [Serializable]
    public class PkScheduleLimitDistribute
    {
        private string id;
        /// <summary>
        /// LIMIT_TYPE starts at 1, while the same field in the mutual record starts at 0 and the
        /// priority record keeps its limit type as a string, so comparing them needs a conversion.
        /// </summary>
        private Int32 limit_type = 1;
        private string limit_type_id;
        /// <summary>
        /// DISTRIBUTE_TYPE and EVERY_DAY_MAX_SLOTS start at -1, so a record whose values were never
        /// set reads -1 instead of 0.
        /// </summary>
        private Int32 distribute_type = -1;
        /// <summary>
        /// With no initializer, both flags read false until they are set.
        /// </summary>
        private bool is_every_day;
        private bool is_all_weeks;
        private Int32 every_day_max_slots = -1;
        /// <summary>
        /// Held as a Double, so a fractional value such as 1.5 is kept as given; with no
        /// initializer it starts at 0.0.
        /// </summary>
        private Double cross_area_days;
        private string platform_sys_term_id;
        private string reason;
        /// <summary>
        /// CREATE_TIME is kept as a string, so no date parsing or format check happens in this
        /// class.
        /// </summary>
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

        public Int32 LIMIT_TYPE
        {
            get
            {
                return this.limit_type;
            }
            set
            {
                this.limit_type = value;
            }
        }

        public String LIMIT_TYPE_ID
        {
            get
            {
                return this.limit_type_id;
            }
            set
            {
                this.limit_type_id = value;
            }
        }

        public Int32 DISTRIBUTE_TYPE
        {
            get
            {
                return this.distribute_type;
            }
            set
            {
                this.distribute_type = value;
            }
        }

        public Boolean IS_EVERY_DAY
        {
            get
            {
                return this.is_every_day;
            }
            set
            {
                this.is_every_day = value;
            }
        }

        public Boolean IS_ALL_WEEKS
        {
            get
            {
                return this.is_all_weeks;
            }
            set
            {
                this.is_all_weeks = value;
            }
        }

        public Int32 EVERY_DAY_MAX_SLOTS
        {
            get
            {
                return this.every_day_max_slots;
            }
            set
            {
                this.every_day_max_slots = value;
            }
        }

        public Double CROSS_AREA_DAYS
        {
            get
            {
                return this.cross_area_days;
            }
            set
            {
                this.cross_area_days = value;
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

        public String REASON
        {
            get
            {
                return this.reason;
            }
            set
            {
                this.reason = value;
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

        public String LimitTypeName { get; set; }
    }

}
