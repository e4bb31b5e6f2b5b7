/*
 * Serializable row model with a key, two choose counts, a term link and a creation time. It only
 * stores values.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable()]
    public class PkAppointElectiveGroup
    {
        private string id;
        /// <summary>
        /// Both counts start at -1 as the not-set marker. This class enforces no relation between
        /// CHOOSE_NUM and CHOOSE_TOTAL_NUM.
        /// </summary>
        private int choose_total_num = -1;
        private int choose_num =-1;
        /// <summary>
        /// Links the group to a term by id only, and no term object is loaded.
        /// </summary>
        private string platform_sys_term_id;
        /// <summary>
        /// The creation time is kept as text with no parsing or format check.
        /// </summary>
        private string create_time;

        /// <summary>
        /// 主键
        /// </summary>
        public string ID
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        /// <summary>
        /// 班选总人数
        /// </summary>
        public int CHOOSE_TOTAL_NUM
        {
            get
            {
                return choose_total_num;
            }

            set
            {
                choose_total_num = value;
            }
        }

        /// <summary>
        /// 可选人数
        /// </summary>
        public int CHOOSE_NUM
        {
            get
            {
                return choose_num;
            }

            set
            {
                choose_num = value;
            }
        }

        /// <summary>
        /// 学期关联
        /// </summary>
        public string PLATFORM_SYS_TERM_ID
        {
            get
            {
                return platform_sys_term_id;
            }

            set
            {
                platform_sys_term_id = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string CREATE_TIME
        {
            get
            {
                return create_time;
            }

            set
            {
                create_time = value;
            }
        }
    }
}
