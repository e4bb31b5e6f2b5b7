/*
 * Stores one priority limit for a term as a serializable record of six string fields, each exposed
 * through a property that stores and returns the value unchanged.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    /// <summary>
    /// 优先级
    /// </summary>
    [Serializable]
    public class PkScheduleLimitPriority
    {
        private string id;
        /// <summary>
        /// The limit type is a string here, while the distribute and mutual records and both slot
        /// records hold it as an integer, so a priority's type must be converted before it is
        /// compared with theirs.
        /// </summary>
        private string limit_type;
        private string limit_type_id;
        private string platform_sys_term_id;
        /// <summary>
        /// REASON and CREATE_TIME accept any string, including null or empty, since no setter
        /// checks its input.
        /// </summary>
        private string reason;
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

        /// <summary>
        /// LimitTypeEnum
        /// 限制类型，以学科班级为主，例如：禁排班级，禁排老师，禁排场地
        /// </summary>
        public String LIMIT_TYPE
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

        /// <summary>
        /// 限制id   如果是老师， 则是老师表的课程主键     
        /// </summary>
        public String LIMIT_TYPE_ID
        {
            get
            {
                return this.limit_type_id;
            }
            set
            {
                this.limit_type_id = value;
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

        public String REASON
        {
            get
            {
                return this.reason;
            }
            set
            {
                this.reason = value;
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

    }

}
