/*
 * Holds one teach class for a term. It carries the class name, course ID, plan weeks and execute
 * term, type codes, status and score-entry flags, and a week range and pattern. It also carries
 * hour and knob layout, room and teacher ID strings, and auto-properties for rotation, self-study
 * and remarks. Accessors only store values. Most int codes start at -1, but WEEK_BEGIN, WEEK_END,
 * WEEK_TYPE, WEEK_HOUR and KNOB_ROW start at 0, and the auto-properties start at their C#
 * defaults. Many members reuse PkSubsection's names, yet some types differ.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学班表
    /// </summary>
    [Serializable]
    public class PkTeachClass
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
        /// TEACH_CLASS_NAME
        /// </summary>
        private string teach_class_name;
        public string TEACH_CLASS_NAME
        {
            get { return this.teach_class_name; }
            set { this.teach_class_name = value; }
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
        /// KC_COURSE_ID
        /// </summary>
        private string kc_course_id;
        public string KC_COURSE_ID
        {
            get { return this.kc_course_id; }
            set { this.kc_course_id = value; }
        }
        /// <summary>
        /// PLAN_WEEKS
        /// </summary>
        private int plan_weeks = -1;
        /// <summary>
        /// Not derived from WEEK_BEGIN and WEEK_END; the class keeps all three independently, so
        /// they can disagree.
        /// </summary>
        public int PLAN_WEEKS
        {
            get { return this.plan_weeks; }
            set { this.plan_weeks = value; }
        }
        /// <summary>
        /// EXECUTE_TERM
        /// </summary>
        private int execute_term = -1;
        public int EXECUTE_TERM
        {
            get { return this.execute_term; }
            set { this.execute_term = value; }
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
        /// TEACH_TYPE
        /// </summary>
        private int teach_type = -1;
        /// <summary>
        /// TEACH_TYPE, ELECTIVE_TYPE and TEACH_CLASS_TYPE are bare int codes with no enum or range
        /// check. A value of -1 marks an object where they were never set.
        /// </summary>
        public int TEACH_TYPE
        {
            get { return this.teach_type; }
            set { this.teach_type = value; }
        }
        /// <summary>
        /// ELECTIVE_TYPE
        /// </summary>
        private int elective_type = -1;
        public int ELECTIVE_TYPE
        {
            get { return this.elective_type; }
            set { this.elective_type = value; }
        }
        /// <summary>
        /// TEACH_CLASS_TYPE
        /// </summary>
        private int teach_class_type = -1;
        public int TEACH_CLASS_TYPE
        {
            get { return this.teach_class_type; }
            set { this.teach_class_type = value; }
        }
        /// <summary>
        /// PK_GROUP_ID
        /// </summary>
        private string pk_group_id;
        public string PK_GROUP_ID
        {
            get { return this.pk_group_id; }
            set { this.pk_group_id = value; }
        }
        /// <summary>
        /// IS_MERGE
        /// </summary>
        private int is_merge = -1;
        /// <summary>
        /// The yes/no members here are ints starting at -1, so each has an unset reading (-1)
        /// besides 0 and whatever nonzero value a caller stores.
        /// </summary>
        public int IS_MERGE
        {
            get { return this.is_merge; }
            set { this.is_merge = value; }
        }
        /// <summary>
        /// IS_INPUT_MID_SCORE
        /// </summary>
        private int is_input_mid_score = -1;
        public int IS_INPUT_MID_SCORE
        {
            get { return this.is_input_mid_score; }
            set { this.is_input_mid_score = value; }
        }
        /// <summary>
        /// IS_INPUT_END_SCORE
        /// </summary>
        private int is_input_end_score = -1;
        public int IS_INPUT_END_SCORE
        {
            get { return this.is_input_end_score; }
            set { this.is_input_end_score = value; }
        }
        /// <summary>
        /// IS_LOCK
        /// </summary>
        private int is_lock = -1;
        /// <summary>
        /// Starts at -1, as PkSubsection.IS_LOCK does, but the two are separate values, and setting
        /// one does not change the other.
        /// </summary>
        public int IS_LOCK
        {
            get { return this.is_lock; }
            set { this.is_lock = value; }
        }
        /// <summary>
        /// IS_SETTING_OVER
        /// </summary>
        private string is_setting_over;
        /// <summary>
        /// IS_SETTING_OVER and IS_CLOSE are strings, while IS_LOCK and IS_DEL in the same class are
        /// ints, so tests on these flags must match each one's type.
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
        /// IS_DEL
        /// </summary>
        private int is_del = -1;
        /// <summary>
        /// An int starting at -1, whereas CoursePlanTeachingAdminClass uses a bool and KcCourse a
        /// string for a member of the same name.
        /// </summary>
        public int IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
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
        /// WEEK_BEGIN
        /// </summary>
        private int week_begin;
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
        public int WEEK_TYPE
        {
            get { return this.week_type; }
            set { this.week_type = value; }
        }
        /// <summary>
        /// WEEK_HOUR
        /// </summary>
        private int week_hour;
        /// <summary>
        /// An int here, while PkSubsection.WEEK_HOUR is a string, and it starts at 0 rather than
        /// -1.
        /// </summary>
        public int WEEK_HOUR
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
        /// Starts at -1 while KNOB_ROW starts at 0, matching the pairing in PkSubsection.
        /// </summary>
        public int KNOB_ROW_NUM
        {
            get { return this.knob_row_num; }
            set { this.knob_row_num = value; }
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
        /// TEA_ID_STR
        /// </summary>
        private string major_tea_id_str;
        /// <summary>
        /// Reads and writes the field named major_tea_id_str. There is a single teacher string
        /// here, while PkSubsection and PkScheduleResultsClient keep MAJOR_TEA_ID_STR and
        /// ADJUVANT_TEA_ID_STR apart, so mapping between them needs a rule for the second string.
        /// </summary>
        public string TEA_ID_STR
        {
            get { return this.major_tea_id_str; }
            set { this.major_tea_id_str = value; }
        }
        /// <summary>
        /// CLASS_ROOM_ID_STR
        /// </summary>
        private string class_room_id_str;
        /// <summary>
        /// One string that the class neither splits nor validates, so its format is set by whoever
        /// fills it.
        /// </summary>
        public string CLASS_ROOM_ID_STR
        {
            get { return this.class_room_id_str; }
            set { this.class_room_id_str = value; }
        }
        /// <summary>
        /// 是否集中轮转
        /// </summary>
        public int IS_ROUND_ROW { get; set; }
        /// <summary>
        /// 集中轮转时长
        /// </summary>
        public int ROUND_ROW { get; set; }
        /// <summary>
        /// 自习类型
        /// </summary>
        public int SELF_STUDY_TYPE { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string REMARK { get; set; }
        #endregion
    }
}
