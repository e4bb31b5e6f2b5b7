/*
 * Serializable entry made of string identifiers, a name and code, three int flags and a creation
 * time string, all private fields behind plain get/set properties. No property validates or
 * derives anything, so whatever a caller assigns is stored as is.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PlatformSysAdminClass
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string name;
        private string code;
        private string grade_id;
        private string enroll_type;
        private string org_id;
        /// <summary>
        /// IS_ORDER_CLASS, IS_GRADUATE and IS_DEL start at -1, so a flag that was never set reads
        /// -1 rather than 0; for example, a test such as IS_DEL == 0 is false for an entry whose
        /// IS_DEL was never assigned.
        /// </summary>
        private int is_order_class = -1;
        private string enterprice_id;
        private int is_graduate = -1;
        private string fixed_classroom_id;
        private int is_del = -1;
        private string create_time;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string NAME
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string CODE
        {
            get { return this.code; }
            set { this.code = value; }
        }

        public string GRADE_ID
        {
            get { return this.grade_id; }
            set { this.grade_id = value; }
        }

        public string ENROLL_TYPE
        {
            get { return this.enroll_type; }
            set { this.enroll_type = value; }
        }

        public string ORG_ID
        {
            get { return this.org_id; }
            set { this.org_id = value; }
        }

        public int IS_ORDER_CLASS
        {
            get { return this.is_order_class; }
            set { this.is_order_class = value; }
        }

        public string ENTERPRICE_ID
        {
            get { return this.enterprice_id; }
            set { this.enterprice_id = value; }
        }

        public int IS_GRADUATE
        {
            get { return this.is_graduate; }
            set { this.is_graduate = value; }
        }

        public string FIXED_CLASSROOM_ID
        {
            get { return this.fixed_classroom_id; }
            set { this.fixed_classroom_id = value; }
        }

        /// <summary>
        /// IS_DEL is an int here, but PlatformSysClassRoom, PlatformSysTerm and PlatformSysUser
        /// keep IS_DEL as a string, so one comparison cannot serve all of these types.
        /// </summary>
        public int IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }

        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
