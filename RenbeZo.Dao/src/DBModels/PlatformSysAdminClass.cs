/*
 * Serializable data holder for one class record: text NAME and CODE, links through GRADE_ID,
 * ORG_ID, ENTERPRICE_ID and FIXED_CLASSROOM_ID, an ENROLL_TYPE, integer flags and a creation time,
 * with nothing beyond getters and setters.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PlatformSysAdminClass
    {
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string name;

        public string NAME
        {
            get { return name; }
            set { name = value; }
        }
        private string code;

        public string CODE
        {
            get { return code; }
            set { code = value; }
        }
        private string grade_id;

        public string GRADE_ID
        {
            get { return grade_id; }
            set { grade_id = value; }
        }
        private string enroll_type;

        public string ENROLL_TYPE
        {
            get { return enroll_type; }
            set { enroll_type = value; }
        }
        private string org_id;

        public string ORG_ID
        {
            get { return org_id; }
            set { org_id = value; }
        }
        /// <summary>
        /// The integer flags IS_ORDER_CLASS, IS_GRADUATE and IS_DEL start at -1, so a flag that was
        /// never assigned reads as -1 rather than as 0.
        /// </summary>
        private int is_order_class = -1;

        public int IS_ORDER_CLASS
        {
            get { return is_order_class; }
            set { is_order_class = value; }
        }
        private string enterprice_id;

        public string ENTERPRICE_ID
        {
            get { return enterprice_id; }
            set { enterprice_id = value; }
        }
        private int is_graduate = -1;

        public int IS_GRADUATE
        {
            get { return is_graduate; }
            set { is_graduate = value; }
        }
        private string fixed_classroom_id;

        public string FIXED_CLASSROOM_ID
        {
            get { return fixed_classroom_id; }
            set { fixed_classroom_id = value; }
        }
        /// <summary>
        /// IS_DEL is an int in this type, whereas PlatformSysClassRoom, PlatformSysTerm and
        /// PlatformSysUser keep IS_DEL as a string, so code copying between them has to convert.
        /// </summary>
        private int is_del=-1;

        public int IS_DEL
        {
            get { return is_del; }
            set { is_del = value; }
        }
        /// <summary>
        /// CREATE_TIME is plain text; nothing here parses or checks its format.
        /// </summary>
        private string create_time;

        public string CREATE_TIME
        {
            get { return create_time; }
            set { create_time = value; }
        }
    }
}
