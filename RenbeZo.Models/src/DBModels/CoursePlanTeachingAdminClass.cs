/*
 * Holds one course-plan class record as read/write properties, each over a private field, with no
 * checks or conversions in any accessor. A new instance has null strings, false flags and zero
 * counts until a caller fills it. Unlike most model classes beside it, it is not marked
 * [Serializable], so it is not set up for runtime binary serialization the way they are. Adding
 * that attribute would make the private field names part of the serialized form.
 */
namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 教学班
    /// </summary>
    public class CoursePlanTeachingAdminClass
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
        /// PLATFORM_SYS_ORG_NO
        /// </summary>
        private string platform_sys_org_no;
        public string PLATFORM_SYS_ORG_NO
        {
            get { return this.platform_sys_org_no; }
            set { this.platform_sys_org_no = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_GRADE_ID
        /// </summary>
        private string platform_sys_grade_id;
        public string PLATFORM_SYS_GRADE_ID
        {
            get { return this.platform_sys_grade_id; }
            set { this.platform_sys_grade_id = value; }
        }
        /// <summary>
        /// ENROLL_TYPE_ID
        /// </summary>
        private string enroll_type_id;
        public string ENROLL_TYPE_ID
        {
            get { return this.enroll_type_id; }
            set { this.enroll_type_id = value; }
        }
        /// <summary>
        /// NAME
        /// </summary>
        private string name;
        public string NAME
        {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// IS_ORDER_CLASS
        /// </summary>
        private bool is_order_class;
        /// <summary>
        /// A real bool here, so it starts as false. The flag members in sibling models such as
        /// PkTeachClass are ints or strings, so values cannot be copied between them without an
        /// explicit conversion.
        /// </summary>
        public bool IS_ORDER_CLASS
        {
            get { return this.is_order_class; }
            set { this.is_order_class = value; }
        }
        /// <summary>
        /// PLATFORM_ORDER_COMPANY_ID
        /// </summary>
        private string platform_order_company_id;
        public string PLATFORM_ORDER_COMPANY_ID
        {
            get { return this.platform_order_company_id; }
            set { this.platform_order_company_id = value; }
        }
        /// <summary>
        /// PLATFORM_SYS_SPECIALTY_ID
        /// </summary>
        private string platform_sys_specialty_id;
        public string PLATFORM_SYS_SPECIALTY_ID
        {
            get { return this.platform_sys_specialty_id; }
            set { this.platform_sys_specialty_id = value; }
        }
        /// <summary>
        /// CLASS_STATUS
        /// </summary>
        private int class_status;
        /// <summary>
        /// Starts at 0, not at -1 like the int fields in KcCourse or PkTeachClass, so a status that
        /// was never set cannot be told apart from an explicit 0.
        /// </summary>
        public int CLASS_STATUS
        {
            get { return this.class_status; }
            set { this.class_status = value; }
        }
        /// <summary>
        /// PLAN_STU_NUMBER
        /// </summary>
        private int plan_stu_number;
        /// <summary>
        /// A planned count held as an int with no range check, so a negative value is stored as
        /// assigned.
        /// </summary>
        public int PLAN_STU_NUMBER
        {
            get { return this.plan_stu_number; }
            set { this.plan_stu_number = value; }
        }
        /// <summary>
        /// IS_DEL
        /// </summary>
        private bool is_del;
        /// <summary>
        /// A bool that starts as false, while KcCourse keeps IS_DEL as a string and PkTeachClass as
        /// an int starting at -1.
        /// </summary>
        public bool IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }
        #endregion
    }
}
