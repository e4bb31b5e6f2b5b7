/*
 * Holds one slot of a priority limit: the id of a priority record, a DAY, KNOB and TIME_TYPE
 * position, and auto-properties with further limit details. The properties store and return values
 * without checks.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleLimitPrioritySlotsMiddle
    {
        /// <summary>
        /// TIME_TYPE starts at -1, but DAY and KNOB have no initializer and start at 0, unlike the
        /// ban slot record where both start at 1.
        /// </summary>
        private Int32 time_type = -1;
        private string id;
        private string pk_schedule_limit_priority_id;
        private Int32 day;
        private Int32 knob;
        public string ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string PK_SCHEDULE_LIMIT_PRIORITY_ID
        {
            get
            {
                return pk_schedule_limit_priority_id;
            }

            set
            {
                pk_schedule_limit_priority_id = value;
            }
        }

        public int DAY
        {
            get
            {
                return day;
            }

            set
            {
                day = value;
            }
        }

        public int KNOB
        {
            get
            {
                return knob;
            }

            set
            {
                knob = value;
            }
        }

        public int TIME_TYPE
        {
            get
            {
                return time_type;
            }

            set
            {
                time_type = value;
            }
        }

        public int LimitType { get; set; }
        /// <summary>
        /// 学科班级id
        /// </summary>
        public String LimitTypeId { get; set; }
        public String Reason { get; set; }
        /// <summary>
        /// PriorId is separate from PK_SCHEDULE_LIMIT_PRIORITY_ID; setting one leaves the other
        /// unchanged.
        /// </summary>
        public String PriorId { get; set; }
        public String LimitTypeName { get; set; }
        public int ChooseType { get; set; }
        public int ChooseTypeNum { get; set; }


    }

}
