/*
 * Holds one mutual-exclusion limit as a pair of IDs, A and B, tagged with a LIMIT_TYPE code and a
 * term ID. The accessors only store values, and nothing checks that the two IDs differ or that the
 * pair is unique. LimitTypeAName and LimitTypeBName are auto-properties, so runtime serialization
 * writes them through compiler-generated backing fields; renaming them changes those serialized
 * names.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 约束条件 互斥限制
    /// </summary>
    [Serializable]
    public class PkScheduleLimitMutually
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
        /// LIMIT_TYPE
        /// </summary>
        private int limit_type;
        public int LIMIT_TYPE
        {
            get { return this.limit_type; }
            set { this.limit_type = value; }
        }
        /// <summary>
        /// LIMIT_TYPE_A_ID
        /// </summary>
        private string limit_type_a_id;
        public string LIMIT_TYPE_A_ID
        {
            get { return this.limit_type_a_id; }
            set { this.limit_type_a_id = value; }
        }
        /// <summary>
        /// LIMIT_TYPE_B_ID
        /// </summary>
        private string limit_type_b_id;
        public string LIMIT_TYPE_B_ID
        {
            get { return this.limit_type_b_id; }
            set { this.limit_type_b_id = value; }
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
        /// CREATE_TIME
        /// </summary>
        private string create_time;
        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }

        /// <summary>
        /// Display names for the A and B sides. Nothing here derives them from LIMIT_TYPE_A_ID or
        /// LIMIT_TYPE_B_ID, so they stay null until set.
        /// </summary>
        public string LimitTypeAName { get; set; }
        public string LimitTypeBName { get; set; }
        #endregion
    }
}
