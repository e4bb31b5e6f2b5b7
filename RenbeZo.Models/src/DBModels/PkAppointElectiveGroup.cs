/*
 * Carries one elective-group record as plain properties over private fields, with no accessor
 * logic. Both count fields start at -1, so an unfilled object reports -1 rather than 0.
 * CREATE_TIME is kept as a string, so no date parsing or validation happens here.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// PK预约选修课分组
    /// </summary>
    [Serializable]
    public class PkAppointElectiveGroup
    {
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
        /// CHOOSE_TOTAL_NUM
        /// </summary>
        private int choose_total_num = -1;
        /// <summary>
        /// No relation to CHOOSE_NUM is enforced: either can be larger, or one can stay at -1 while
        /// the other is set.
        /// </summary>
        public int CHOOSE_TOTAL_NUM
        {
            get { return this.choose_total_num; }
            set { this.choose_total_num = value; }
        }
        /// <summary>
        /// CHOOSE_NUM
        /// </summary>
        private int choose_num = -1;
        public int CHOOSE_NUM
        {
            get { return this.choose_num; }
            set { this.choose_num = value; }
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
    }
}
