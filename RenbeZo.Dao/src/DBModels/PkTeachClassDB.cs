/*
 * Describes one teaching class for a term, tying a name to a course id, an org number and a group
 * id, with integer codes for weeks, term, teach and elective type, merge, score input, lock and
 * delete state. Every upper-case property stores and returns its private field unchanged. Every
 * integer field starts at -1, so a freshly built object reads -1 for each until values are
 * assigned. The setting and close flags are strings, and REMARK is an auto-property.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachClass
    {
        private string id;
        private string teach_class_name;
        private string platform_sys_term_id;
        /// <summary>
        /// KC_COURSE_ID is a plain string with no lookup behind it, so a course id that matches
        /// nothing is stored as given.
        /// </summary>
        private string kc_course_id;
        /// <summary>
        /// PLAN_WEEKS and EXECUTE_TERM start at -1 and accept any int; no setter checks for
        /// negative values or an upper bound.
        /// </summary>
        private Int32 plan_weeks = -1;
        private Int32 execute_term = -1;
        private string platform_sys_org_no;
        private Int32 teach_type = -1;
        /// <summary>
        /// ELECTIVE_TYPE stays an integer here; the calendar ban record turns its own BAN_TYPE into
        /// ElectiveTypeEnum by a cast, and this class does no such conversion.
        /// </summary>
        private Int32 elective_type = -1;
        private Int32 teach_class_type = -1;
        private string pk_group_id;
        /// <summary>
        /// IS_MERGE, IS_INPUT_MID_SCORE and IS_INPUT_END_SCORE are Int32 codes rather than bools,
        /// so an unset value reads -1 and is neither 0 nor 1.
        /// </summary>
        private Int32 is_merge = -1;
        private Int32 is_input_mid_score = -1;
        private Int32 is_input_end_score = -1;
        private Int32 is_lock = -1;
        /// <summary>
        /// IS_SETTING_OVER and IS_CLOSE are strings while IS_LOCK and IS_DEL are Int32, so code
        /// testing these flags must match each type.
        /// </summary>
        private string is_setting_over;
        private string is_close;
        /// <summary>
        /// IS_DEL is only a stored code; nothing here removes or hides the object when it changes.
        /// </summary>
        private Int32 is_del = -1;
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

        public String TEACH_CLASS_NAME
        {
            get
            {
                return this.teach_class_name;
            }
            set
            {
                this.teach_class_name = value;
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

        public String KC_COURSE_ID
        {
            get
            {
                return this.kc_course_id;
            }
            set
            {
                this.kc_course_id = value;
            }
        }

        public Int32 PLAN_WEEKS
        {
            get
            {
                return this.plan_weeks;
            }
            set
            {
                this.plan_weeks = value;
            }
        }

        public Int32 EXECUTE_TERM
        {
            get
            {
                return this.execute_term;
            }
            set
            {
                this.execute_term = value;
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

        public Int32 TEACH_TYPE
        {
            get
            {
                return this.teach_type;
            }
            set
            {
                this.teach_type = value;
            }
        }

        public Int32 ELECTIVE_TYPE
        {
            get
            {
                return this.elective_type;
            }
            set
            {
                this.elective_type = value;
            }
        }

        public Int32 TEACH_CLASS_TYPE
        {
            get
            {
                return this.teach_class_type;
            }
            set
            {
                this.teach_class_type = value;
            }
        }

        public String PK_GROUP_ID
        {
            get
            {
                return this.pk_group_id;
            }
            set
            {
                this.pk_group_id = value;
            }
        }

        public Int32 IS_MERGE
        {
            get
            {
                return this.is_merge;
            }
            set
            {
                this.is_merge = value;
            }
        }

        public Int32 IS_INPUT_MID_SCORE
        {
            get
            {
                return this.is_input_mid_score;
            }
            set
            {
                this.is_input_mid_score = value;
            }
        }

        public Int32 IS_INPUT_END_SCORE
        {
            get
            {
                return this.is_input_end_score;
            }
            set
            {
                this.is_input_end_score = value;
            }
        }

        public Int32 IS_LOCK
        {
            get
            {
                return this.is_lock;
            }
            set
            {
                this.is_lock = value;
            }
        }

        public String IS_SETTING_OVER
        {
            get
            {
                return this.is_setting_over;
            }
            set
            {
                this.is_setting_over = value;
            }
        }

        public String IS_CLOSE
        {
            get
            {
                return this.is_close;
            }
            set
            {
                this.is_close = value;
            }
        }

        public Int32 IS_DEL
        {
            get
            {
                return this.is_del;
            }
            set
            {
                this.is_del = value;
            }
        }

        /// <summary>
        /// REMARK is free text with no length or null check.
        /// </summary>
        public String REMARK { get; set; }

    }

}
