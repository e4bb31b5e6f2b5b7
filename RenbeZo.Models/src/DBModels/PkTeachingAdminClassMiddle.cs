/*
 * Holds one link row pairing a teach class ID with an admin class ID, plus two name
 * auto-properties, AdminClassName and ClassName. The accessors only store values, and the names
 * are not looked up from the IDs.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学班与行政班中间表
    /// </summary>
    [Serializable]
    public class PkTeachingAdminClassMiddle
    {
        #region Propertys
        /// <summary>
        /// ID
        /// </summary>
        private string id;
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// PK_TEACH_CLASS_ID
        /// </summary>
        private string pk_teach_class_id;
        public string PK_TEACH_CLASS_ID
        {
            get { return this.pk_teach_class_id; }
            set { this.pk_teach_class_id = value; }
        }
        /// <summary>
        /// COURSE_PLAN_TEACHING_ADMIN_CLASS_ID
        /// </summary>
        private string course_plan_teaching_admin_class_id;
        public string COURSE_PLAN_TEACHING_ADMIN_CLASS_ID
        {
            get { return this.course_plan_teaching_admin_class_id; }
            set { this.course_plan_teaching_admin_class_id = value; }
        }
        #endregion
        #region Propertys
        /// <summary>
        /// An auto-property with no named backing field, set independently of the two IDs above.
        /// </summary>
        public string AdminClassName { get; set; }
        #endregion

        public string ClassName { get; set; }
    }
}
