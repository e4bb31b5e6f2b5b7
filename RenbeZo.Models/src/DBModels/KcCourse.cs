/*
 * Holds one course-code record as properties over private fields, with no logic in any accessor.
 * Every int field starts at -1 instead of 0 and strings start null, so a freshly built object
 * shows -1 for hours, weeks and term number until they are assigned. The class is marked
 * [Serializable], so runtime binary serialization writes the private fields by name. Renaming a
 * field changes that serialized shape even if the public property keeps its name.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 子项-课程编码
    /// </summary>
    [Serializable]
    public class KcCourse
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
        /// COURSE_NO
        /// </summary>
        private string course_no;

        public string COURSE_NO
        {
            get { return this.course_no; }
            set { this.course_no = value; }
        }
        /// <summary>
        /// COURSE_NAME
        /// </summary>
        private string course_name;

        public string COURSE_NAME
        {
            get { return this.course_name; }
            set { this.course_name = value; }
        }
        /// <summary>
        /// KC_COURSE_SUBJECT_ID
        /// </summary>
        private string kc_course_subject_id;

        public string KC_COURSE_SUBJECT_ID
        {
            get { return this.kc_course_subject_id; }
            set { this.kc_course_subject_id = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_ORG_ID
        /// </summary>
        private string platform_sys_org_id;

        public string PLATFORM_SYS_ORG_ID
        {
            get { return this.platform_sys_org_id; }
            set { this.platform_sys_org_id = value; }
        }
        /// <summary>
        /// TEACHING_WAY
        /// </summary>
        private int teaching_way = -1;

        /// <summary>
        /// An int code with no enum or range check, so any int is stored, and -1 is what an object
        /// reports before this is assigned.
        /// </summary>
        public int TEACHING_WAY
        {
            get { return this.teaching_way; }
            set { this.teaching_way = value; }
        }
        /// <summary>
        /// HOUR_UNIT
        /// </summary>
        private int hour_unit = -1;

        public int HOUR_UNIT
        {
            get { return this.hour_unit; }
            set { this.hour_unit = value; }
        }
        /// <summary>
        /// THEORY_WEEK_HOUR
        /// </summary>
        private int theory_week_hour = -1;

        /// <summary>
        /// Weekly hours are whole ints here, so fractional hours cannot be stored. PkSubsection
        /// keeps its WEEK_HOUR as a string and PkTeachClass keeps its WEEK_HOUR as an int.
        /// </summary>
        public int THEORY_WEEK_HOUR
        {
            get { return this.theory_week_hour; }
            set { this.theory_week_hour = value; }
        }
        /// <summary>
        /// ACTUAL_OPERATION_WEEK_HOUR
        /// </summary>
        private int actual_operation_week_hour = -1;

        public int ACTUAL_OPERATION_WEEK_HOUR
        {
            get { return this.actual_operation_week_hour; }
            set { this.actual_operation_week_hour = value; }
        }
        /// <summary>
        /// TERM_TOTAL_WEEKS
        /// </summary>
        private int term_total_weeks = -1;

        /// <summary>
        /// To test whether this was set, compare it with -1, not 0, because 0 is a value a caller
        /// can assign.
        /// </summary>
        public int TERM_TOTAL_WEEKS
        {
            get { return this.term_total_weeks; }
            set { this.term_total_weeks = value; }
        }
        /// <summary>
        /// TERM_NUMBER
        /// </summary>
        private int term_number = -1;

        public int TERM_NUMBER
        {
            get { return this.term_number; }
            set { this.term_number = value; }
        }
        /// <summary>
        /// TERM_CREDIT
        /// </summary>
        private string term_credit;

        /// <summary>
        /// Stored as a string rather than a number, so any arithmetic on credits needs parsing by
        /// the caller, and null is the unset value.
        /// </summary>
        public string TERM_CREDIT
        {
            get { return this.term_credit; }
            set { this.term_credit = value; }
        }
        /// <summary>
        /// ASSESS_WAY
        /// </summary>
        private string assess_way;

        public string ASSESS_WAY
        {
            get { return this.assess_way; }
            set { this.assess_way = value; }
        }
        /// <summary>
        /// COURSE_STATUS
        /// </summary>
        private string course_status;

        /// <summary>
        /// A string here, unlike the int CLASS_STATUS in CoursePlanTeachingAdminClass, so status
        /// values from the two cannot be compared directly.
        /// </summary>
        public string COURSE_STATUS
        {
            get { return this.course_status; }
            set { this.course_status = value; }
        }
        /// <summary>
        /// COURSE_DESCRIPTION
        /// </summary>
        private string course_description;

        public string COURSE_DESCRIPTION
        {
            get { return this.course_description; }
            set { this.course_description = value; }
        }
        /// <summary>
        /// IS_DEL
        /// </summary>
        private string is_del;

        /// <summary>
        /// A string-typed flag that is null when unset, and the class does not restrict which
        /// strings count as deleted.
        /// </summary>
        public string IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }
        /// <summary>
        /// KC_SYLLABUS_ID
        /// </summary>
        private string kc_syllabus_id;

        public string KC_SYLLABUS_ID
        {
            get { return this.kc_syllabus_id; }
            set { this.kc_syllabus_id = value; }
        }
        #endregion
    }
}
