/*
 * Holds one schedule result row as a serializable record in which every column except TIME_TYPE is
 * a string, including week, day, knob and the auto flag. Each upper-case property stores and
 * returns its private field unchanged, with no parsing or range check, so the strings keep
 * whatever format the writer used. Its columns match the temp result record except that it has no
 * lock type.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkScheduleResultsPre
    {
        private string id;
        /// <summary>
        /// WEEK, DAY and KNOB are strings here, so comparing them as text orders "10" before "2";
        /// the client record holds the same three as Int32.
        /// </summary>
        private string week;
        private string day;
        private string knob;
        /// <summary>
        /// TIME_TYPE is the only integer field and starts at -1; all string fields start null.
        /// </summary>
        private Int32 time_type=-1;
        private string platform_sys_term_id;
        private string pk_subsection_id;
        /// <summary>
        /// PK_SUBSECTION_ID and PK_TEACH_CLASS_ID are independent strings; nothing here checks them
        /// against each other or against stored records.
        /// </summary>
        private string pk_teach_class_id;
        private string pk_teach_little_group_id;
        /// <summary>
        /// The four *_ID_STR values are single strings that this class never splits, so any list
        /// format inside them is left to the code that writes and reads them.
        /// </summary>
        private string teaching_admin_class_id_str;
        private string major_tea_id_str;
        private string adjuvant_tea_id_str;
        private string class_room_id_str;
        /// <summary>
        /// PLATFORM_SYS_ORG_NO and PLATFORM_SYS_USER_ID are plain strings with no lookup behind
        /// them.
        /// </summary>
        private string platform_sys_org_no;
        /// <summary>
        /// IS_AUTO is a string here but an Int32 on the client result record, so a value copied
        /// across needs conversion, for example "1" to 1.
        /// </summary>
        private string is_auto;
        private string platform_sys_user_id;
        /// <summary>
        /// CREATE_TIME is kept as text, so no date format is imposed, and an empty string is stored
        /// as is.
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
