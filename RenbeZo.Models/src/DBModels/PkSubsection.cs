/*
 * Holds one class-session record for a teach class in a term: a week range and type, hours, knob
 * layout, a planned count, room and teacher ID strings, and status flags. All accessors only store
 * and return values. The int defaults are split: WEEK_BEGIN, WEEK_END, WEEK_TYPE and KNOB_ROW
 * start at 0, while KNOB_ROW_NUM, PLAN_NUM and IS_LOCK start at -1. The class is marked
 * [Serializable], so runtime binary serialization writes the private fields by name.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 课次表
    /// </summary>
    [Serializable]
    public class PkSubsection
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
        /// PLATFORM_SYS_TERM_ID
        /// </summary>
        private string platform_sys_term_id;
        public string PLATFORM_SYS_TERM_ID
        {
            get { return this.platform_sys_term_id; }
            set { this.platform_sys_term_id = value; }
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
        /// WEEK_BEGIN
        /// </summary>
        private int week_begin;
        /// <summary>
        /// No check ties WEEK_BEGIN to WEEK_END, so an end before the begin, or both left at 0, is
        /// stored as given.
        /// </summary>
        public int WEEK_BEGIN
        {
            get { return this.week_begin; }
            set { this.week_begin = value; }
        }
        /// <summary>
        /// WEEK_END
        /// </summary>
        private int week_end;
        public int WEEK_END
        {
            get { return this.week_end; }
            set { this.week_end = value; }
        }
        /// <summary>
        /// 周次，参考代码表：WEEK_TYPE
        /// </summary>
        public string TEACH_WEEKS { get; set; }

        /// <summary>
        /// WEEK_TYPE
        /// </summary>
        private int week_type;
        /// <summary>
        /// An int code that the TEACH_WEEKS summary points to as the WEEK_TYPE code table. The two
        /// are separate properties, and neither updates the other.
        /// </summary>
        public int WEEK_TYPE
        {
            get { return this.week_type; }
            set { this.week_type = value; }
        }
        /// <summary>
        /// WEEK_HOUR
        /// </summary>
        private string week_hour;
        /// <summary>
        /// String-typed here but an int in PkTeachClass, so copying between them needs parsing and
        /// a rule for null or non-numeric text.
        /// </summary>
        public string WEEK_HOUR
        {
            get { return this.week_hour; }
            set { this.week_hour = value; }
        }
        /// <summary>
        /// KNOB_ROW
        /// </summary>
        private int knob_row;
        public int KNOB_ROW
        {
            get { return this.knob_row; }
            set { this.knob_row = value; }
        }
        /// <summary>
        /// KNOE_ROW_NUM
        /// </summary>
        private int knob_row_num = -1;
        /// <summary>
        /// Starts at -1 while KNOB_ROW starts at 0, so an unfilled object shows KNOB_ROW 0
        /// alongside KNOB_ROW_NUM -1.
        /// </summary>
        public int KNOB_ROW_NUM
        {
            get { return this.knob_row_num; }
            set { this.knob_row_num = value; }
        }
        /// <summary>
        /// 安排课次数
        /// </summary>
        private int plan_num = -1;
        /// <summary>
        /// Stays -1 until set, so "no sessions planned" (0) and "never filled" (-1) are different
        /// values.
        /// </summary>
        public int PLAN_NUM
        {
            get { return this.plan_num; }
            set { this.plan_num = value; }
        }
        /// <summary>
        /// MATCH_ROOM_TYPE
        /// </summary>
        private string match_room_type;
        public string MATCH_ROOM_TYPE
        {
            get { return this.match_room_type; }
            set { this.match_room_type = value; }
        }
        /// <summary>
        /// ROOM_TYPE
        /// </summary>
        private string room_type;
        public string ROOM_TYPE
        {
            get { return this.room_type; }
            set { this.room_type = value; }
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
        /// IS_SETTING_OVER
        /// </summary>
        private string is_setting_over;
        /// <summary>
        /// IS_SETTING_OVER and IS_CLOSE are string flags that are null when unset. The class does
        /// not limit which strings mean true.
        /// </summary>
        public string IS_SETTING_OVER
        {
            get { return this.is_setting_over; }
            set { this.is_setting_over = value; }
        }
        /// <summary>
        /// IS_CLOSE
        /// </summary>
        private string is_close;
        public string IS_CLOSE
        {
            get { return this.is_close; }
            set { this.is_close = value; }
        }
        /// <summary>
        /// 锁定状态，0：未锁定，1:已开启锁定
        /// </summary>
        private int is_lock = -1;
        /// <summary>
        /// The summary names 0 and 1, but the field starts at -1, so a new object is in neither of
        /// those states until assigned.
        /// </summary>
        public int IS_LOCK
        {
            get { return is_lock; }
            set { is_lock = value; }
        }
        /// <summary>
        /// CREATE_TIME
        /// </summary>
        private string create_time;
        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }

        /// <summary>
        /// An auto-property outside the field-backed members; this class does not derive it from
        /// PK_TEACH_CLASS_ID.
        /// </summary>
        public string CourseId { get; set; }
        #endregion
    }
}
