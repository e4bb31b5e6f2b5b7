/*
 * Holds one schedule result row in a serializable record with the same columns as the pre result
 * record plus LOCK_TYPE, all strings except TIME_TYPE. Properties store and return their fields
 * unchanged, so parsing, range checks and id lookups are left to the code that fills and reads the
 * rows. Because the column sets match, a pre row can be copied field by field, with LOCK_TYPE
 * supplied separately.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleResultsTemp
    {
        private string id;
        /// <summary>
        /// WEEK, DAY and KNOB are text; a row holding "3" for WEEK matches a client row with WEEK 3
        /// only after one side is converted.
        /// </summary>
        private string week;
        private string day;
        private string knob;
        /// <summary>
        /// TIME_TYPE starts at -1, so an unset row reads -1, while every string field starts null.
        /// </summary>
        private Int32 time_type=-1;
        private string platform_sys_term_id;
        /// <summary>
        /// PK_SUBSECTION_ID, PK_TEACH_CLASS_ID and PK_TEACH_LITTLE_GROUP_ID are independent
        /// strings; setting one does not check or change the others.
        /// </summary>
        private string pk_subsection_id;
        private string pk_teach_class_id;
        private string pk_teach_little_group_id;
        /// <summary>
        /// Each *_ID_STR is one string that is never split here, so whatever list format it carries
        /// passes through unchanged.
        /// </summary>
        private string teaching_admin_class_id_str;
        private string major_tea_id_str;
        private string adjuvant_tea_id_str;
        private string class_room_id_str;
        private string platform_sys_org_no;
        /// <summary>
        /// LOCK_TYPE is a string here but an Int32 on the client result record, so copying it
        /// across means converting, for example "0" to 0; the pre record has no such column.
        /// </summary>
        private string lock_type;
        /// <summary>
        /// IS_AUTO is likewise text here and an integer on the client record.
        /// </summary>
        private string is_auto;
        /// <summary>
        /// PLATFORM_SYS_USER_ID is stored as given, with no lookup or check.
        /// </summary>
        private string platform_sys_user_id;
        /// <summary>
        /// CREATE_TIME is free text; nothing here parses it or sets it when the object is created,
        /// so it stays null until assigned.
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

        public String WEEK
        {
            get
            {
                return this.week;
            }
            set
            {
                this.week = value;
            }
        }

        public String DAY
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

        public String KNOB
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

        public String PK_SUBSECTION_ID
        {
            get
            {
                return this.pk_subsection_id;
            }
            set
            {
                this.pk_subsection_id = value;
            }
        }

        public String PK_TEACH_CLASS_ID
        {
            get
            {
                return this.pk_teach_class_id;
            }
            set
            {
                this.pk_teach_class_id = value;
            }
        }

        public String PK_TEACH_LITTLE_GROUP_ID
        {
            get
            {
                return this.pk_teach_little_group_id;
            }
            set
            {
                this.pk_teach_little_group_id = value;
            }
        }

        public String TEACHING_ADMIN_CLASS_ID_STR
        {
            get
            {
                return this.teaching_admin_class_id_str;
            }
            set
            {
                this.teaching_admin_class_id_str = value;
            }
        }

        public String MAJOR_TEA_ID_STR
        {
            get
            {
                return this.major_tea_id_str;
            }
            set
            {
                this.major_tea_id_str = value;
            }
        }

        public String ADJUVANT_TEA_ID_STR
        {
            get
            {
                return this.adjuvant_tea_id_str;
            }
            set
            {
                this.adjuvant_tea_id_str = value;
            }
        }

        public String CLASS_ROOM_ID_STR
        {
            get
            {
                return this.class_room_id_str;
            }
            set
            {
                this.class_room_id_str = value;
            }
        }

        public String PLATFORM_SYS_ORG_NO
        {
            get
            {
                return this.platform_sys_org_no;
            }
            set
            {
                this.platform_sys_org_no = value;
            }
        }

        public String LOCK_TYPE
        {
            get
            {
                return this.lock_type;
            }
            set
            {
                this.lock_type = value;
            }
        }

        public String IS_AUTO
        {
            get
            {
                return this.is_auto;
            }
            set
            {
                this.is_auto = value;
            }
        }

        public String PLATFORM_SYS_USER_ID
        {
            get
            {
                return this.platform_sys_user_id;
            }
            set
            {
                this.platform_sys_user_id = value;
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
