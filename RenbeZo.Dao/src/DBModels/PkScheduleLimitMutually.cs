/*
 * Records a relation between two limit ids, A and B, for a term, with one LIMIT_TYPE for the pair
 * and display names held in auto-properties. Properties simply store and return their fields.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    /// <summary>
    /// 相互关系
    /// </summary>
    [Serializable]
    public class PkScheduleLimitMutually
    {
        private string id;
        /// <summary>
        /// No initializer here, so LIMIT_TYPE starts at 0, unlike the distribute record where it
        /// starts at 1.
        /// </summary>
        private Int32 limit_type;
        /// <summary>
        /// The A and B ids are independent strings; the setters do not compare them, so the same id
        /// on both sides is stored as given.
        /// </summary>
        private string limit_type_a_id;
        private string limit_type_b_id;
        private string platform_sys_term_id;
        private string create_time;

        public String ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
            }
        }

        public Int32 LIMIT_TYPE
        {
            get
            {
                return this.limit_type;
            }
            set
            {
                this.limit_type = value;
            }
        }

        public String LIMIT_TYPE_A_ID
        {
            get
            {
                return this.limit_type_a_id;
            }
            set
            {
                this.limit_type_a_id = value;
            }
        }

        public String LIMIT_TYPE_B_ID
        {
            get
            {
                return this.limit_type_b_id;
            }
            set
            {
                this.limit_type_b_id = value;
            }
        }

        public String PLATFORM_SYS_TERM_ID
        {
            get
            {
                return this.platform_sys_term_id;
            }
            set
            {
                this.platform_sys_term_id = value;
            }
        }

        public String CREATE_TIME
        {
            get
            {
                return this.create_time;
            }
            set
            {
                this.create_time = value;
            }
        }

        /// <summary>
        /// These names are not derived from the ids; setting an id leaves its name unchanged.
        /// </summary>
        public String LimitTypeAName { get; set; }
        public String LimitTypeBName { get; set; }
    }

}
