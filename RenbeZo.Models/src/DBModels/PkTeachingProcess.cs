/*
 * Holds one scheduled teaching activity: the activity ID, the week, the admin class ID and the
 * term. TeachingAdminClassName, ActivityName and IsPk are extra auto-properties that the class
 * does not fill from those IDs. Accessors only store values.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学活动安排
    /// </summary>
    [Serializable]
    public class PkTeachingProcess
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
        /// PK_TEACHING_ACTIVITY_ID
        /// </summary>
        private string pk_teaching_activity_id;
        public string PK_TEACHING_ACTIVITY_ID
        {
            get { return this.pk_teaching_activity_id; }
            set { this.pk_teaching_activity_id = value; }
        }
        /// <summary>
        /// ACTIVITY_WEEK
        /// </summary>
        private int activity_week = -1;
        /// <summary>
        /// Starts at -1, so an unfilled object has no usable week, whereas
        /// NewPkTeachingActivity.ACTIVITY_WEEK is an auto-property that starts at 0.
        /// </summary>
        public int ACTIVITY_WEEK
        {
            get { return this.activity_week; }
            set { this.activity_week = value; }
        }
        /// <summary>
        /// TEACHING_ADMIN_CLASS_ID
        /// </summary>
        private string teaching_admin_class_id;
        public string TEACHING_ADMIN_CLASS_ID
        {
            get { return this.teaching_admin_class_id; }
            set { this.teaching_admin_class_id = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_TERM_ID
        /// </summary>
        private string platform_sys_term_id;
        public string PLATFORM_SYS_TERM_ID
        {
            get { return this.platform_sys_term_id; }
            set { this.platform_sys_term_id = value; }
        }
        /// <summary>
        /// 行政班名称
        /// </summary>
        public string TeachingAdminClassName { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 是否PK
        /// </summary>
        public bool IsPk { get; set; }
        #endregion
    }
}
