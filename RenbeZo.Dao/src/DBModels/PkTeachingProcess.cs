/*
 * Places one teaching activity in a given week for an admin class and term, storing the activity
 * and class ids as strings and the week as an integer.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachingProcess
    {
        private string id;
        private string pk_teaching_activity_id;
        /// <summary>
        /// ACTIVITY_WEEK starts at -1, so a record with no week set reads -1 rather than week 0; no
        /// bound check is applied.
        /// </summary>
        private Int32 activity_week = -1;
        private string teaching_admin_class_id;
        private string platform_sys_term_id;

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

        public String PK_TEACHING_ACTIVITY_ID
        {
            get
            {
                return this.pk_teaching_activity_id;
            }
            set
            {
                this.pk_teaching_activity_id = value;
            }
        }

        public Int32 ACTIVITY_WEEK
        {
            get
            {
                return this.activity_week;
            }
            set
            {
                this.activity_week = value;
            }
        }

        public String TEACHING_ADMIN_CLASS_ID
        {
            get
            {
                return this.teaching_admin_class_id;
            }
            set
            {
                this.teaching_admin_class_id = value;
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
        /// TeachingAdminClassName, ActivityName and IsPk are auto-properties that do not follow the
        /// ids; IsPk is a bool, while the activity's IS_PK is an Int32 starting at -1.
        /// </summary>
        public String TeachingAdminClassName { get; set; }
        public String ActivityName { get; set; }
        public Boolean IsPk { get; set; }
    }

}
