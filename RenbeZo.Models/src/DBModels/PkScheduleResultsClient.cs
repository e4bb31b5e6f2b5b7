/*
 * Holds one placed schedule entry: the week, day and knob it occupies, the term, subsection, teach
 * class and little group it belongs to, plus strings of class, teacher and room IDs. The accessors
 * store values with no checks. Several members, such as CourseId, CourseName, RecordId,
 * OperateType and UserId, are auto-properties rather than field-backed. The class is marked
 * [Serializable], so runtime binary serialization writes every private field by name, including
 * auto-property backing fields.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// pk 排课结果表
    /// </summary>
    [Serializable]
    public class PkScheduleResultsClient
    {
        #region Properties
        /// <summary>
        /// id
        /// </summary>
        private string id;
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// 周次
        /// </summary>
        private int week;
        /// <summary>
        /// Week, day and knob together place the entry in the timetable. None of them is
        /// range-checked, and all three start at 0.
        /// </summary>
        public int WEEK
        {
            get { return this.week; }
            set { this.week = value; }
        }
        /// <summary>
        /// 天
        /// </summary>
        private int day;
        public int DAY
        {
            get { return this.day; }
            set { this.day = value; }
        }
        /// <summary>
        /// 节次
        /// </summary>
        private int knob;
        public int KNOB
        {
            get { return this.knob; }
            set { this.knob = value; }
        }
        /// <summary>
        /// 大节排课
        /// </summary>
        private int time_type = -1;
        /// <summary>
        /// Starts at -1 while WEEK, DAY and KNOB start at 0, so an untouched entry reads as week 0,
        /// day 0, knob 0 with time type -1.
        /// </summary>
        public int TIME_TYPE
        {
            get { return this.time_type; }
            set { this.time_type = value; }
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
        /// PK_SUBSECTION_ID
        /// </summary>
        private string pk_subsection_id;
        public string PK_SUBSECTION_ID
        {
            get { return this.pk_subsection_id; }
            set { this.pk_subsection_id = value; }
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
        /// PK_TEACH_LITTLE_GROUP_ID
        /// </summary>
        private string pk_teach_little_group_id;
        /// <summary>
        /// Field-backed, while the matching TEACH_LITTLE_GROUP_NAME below is an auto-property. The
        /// class does not look up the name from this ID, so the two are set independently.
        /// </summary>
        public string PK_TEACH_LITTLE_GROUP_ID
        {
            get { return this.pk_teach_little_group_id; }
            set { this.pk_teach_little_group_id = value; }
        }
        /// <summary>
        /// TEACH_LITTLE_GROUP_NAME
        /// </summary>
        public string TEACH_LITTLE_GROUP_NAME { get; set; }
        /// <summary>
        /// TEACH_GROUP_NAME
        /// </summary>
        private string teach_group_name;
        public string TEACH_GROUP_NAME
        {
            get { return this.teach_group_name; }
            set { this.teach_group_name = value; }
        }
        /// <summary>
        /// TEACHING_ADMIN_CLASS_ID_STR
        /// </summary>
        private string teaching_admin_class_id_str;
        /// <summary>
        /// One string for the class IDs, which the class neither splits nor joins, so any list
        /// format is set by whoever fills it. The same holds for the teacher and room ID strings
        /// below.
        /// </summary>
        public string TEACHING_ADMIN_CLASS_ID_STR
        {
            get { return this.teaching_admin_class_id_str; }
            set { this.teaching_admin_class_id_str = value; }
        }
        /// <summary>
        /// MAJOR_TEA_ID_STR
        /// </summary>
        private string major_tea_id_str;
        public string MAJOR_TEA_ID_STR
        {
            get { return this.major_tea_id_str; }
            set { this.major_tea_id_str = value; }
        }
        /// <summary>
        /// ADJUVANT_TEA_ID_STR
        /// </summary>
        private string adjuvant_tea_id_str;
        public string ADJUVANT_TEA_ID_STR
        {
            get { return this.adjuvant_tea_id_str; }
            set { this.adjuvant_tea_id_str = value; }
        }
        /// <summary>
        /// CLASS_ROOM_ID_STR
        /// </summary>
        private string class_room_id_str;
        public string CLASS_ROOM_ID_STR
        {
            get { return this.class_room_id_str; }
            set { this.class_room_id_str = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_ORG_NO
        /// </summary>
        private string platform_sys_org_no;
        public string PLATFORM_SYS_ORG_NO
        {
            get { return this.platform_sys_org_no; }
            set { this.platform_sys_org_no = value; }
        }
        /// <summary>
        /// 锁定类型(0：未锁定；1：手动锁定；2：自动锁定)
        /// </summary>
        private int lock_type;
        /// <summary>
        /// Starts at 0, which the summary above lists as the unlocked state, so a new entry reads
        /// as unlocked.
        /// </summary>
        public int LOCK_TYPE
        {
            get { return this.lock_type; }
            set { this.lock_type = value; }
        }
        /// <summary>
        /// 排课方式：(0:->手动排课; 1:->自动排课;2:->自动匹配)
        /// </summary>
        private int is_auto;

        /// <summary>
        /// Starts at 0, the value the summary maps to manual scheduling, so an entry that never had
        /// this set reads as manually placed.
        /// </summary>
        public int IS_AUTO
        {
            get { return this.is_auto; }
            set { this.is_auto = value; }
        }

        #region 自动匹配
        /// <summary>
        /// CourseId and CourseName are auto-properties grouped in their own region and are not
        /// filled from PK_TEACH_CLASS_ID or PK_SUBSECTION_ID by this class.
        /// </summary>
        public string CourseId { get; set; }

        public string CourseName { get; set; }
        #endregion
        /// <summary>
        /// PLATFORM_SYS_USER_ID
        /// </summary>
        private string platform_sys_user_id;

        /// <summary>
        /// PLATFORM_SYS_USER_ID and the later UserId are separate properties; setting one does not
        /// set the other.
        /// </summary>
        public string PLATFORM_SYS_USER_ID
        {
            get { return this.platform_sys_user_id; }
            set { this.platform_sys_user_id = value; }
        }

        /// <summary>
        /// CREATE_TIME
        /// </summary>
        private object create_time;

        /// <summary>
        /// 操作记录ID
        /// </summary>
        public string RecordId { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public int OperateType { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserId { get; set; }
        #endregion
    }
}
