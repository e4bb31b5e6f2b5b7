/*
 * Pairs a teaching class id with a course plan teaching admin class id, with two display names
 * held as auto-properties.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachingAdminClassMiddle
    {
        private string id;
        private string pk_teach_class_id;
        /// <summary>
        /// The ids are stored as given and never checked, so repeated pairs or null ids are kept.
        /// </summary>
        private string course_plan_teaching_admin_class_id;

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

        public String COURSE_PLAN_TEACHING_ADMIN_CLASS_ID
        {
            get
            {
                return this.course_plan_teaching_admin_class_id;
            }
            set
            {
                this.course_plan_teaching_admin_class_id = value;
            }
        }

        /// <summary>
        /// AdminClassName and ClassName are not derived from the ids and change only when set
        /// directly.
        /// </summary>
        public String AdminClassName { get; set; }
        public String ClassName { get; set; }
    }
}
