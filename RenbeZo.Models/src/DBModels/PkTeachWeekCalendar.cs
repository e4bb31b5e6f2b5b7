/*
 * Holds one term calendar setting: loop days, knob time, morning, afternoon and night counts, the
 * term ID, and a creation time string. Accessors only store values. Every int starts at -1, so an
 * unfilled object reads -1 in each of them.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    /// <summary>
    /// 学期考勤日历
    /// </summary>
    [Serializable]
    public class PkTeachWeekCalendar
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
        /// LOOP_DAYS
        /// </summary>
        private int loop_days = -1;
        public int LOOP_DAYS
        {
            get { return this.loop_days; }
            set { this.loop_days = value; }
        }
        /// <summary>
        /// KNOB_TIME
        /// </summary>
        private int knob_time = -1;
        /// <summary>
        /// An int with no unit or range enforced here; the class stores whatever int it is given.
        /// </summary>
        public int KNOB_TIME
        {
            get { return this.knob_time; }
            set { this.knob_time = value; }
        }
        /// <summary>
        /// AM
        /// </summary>
        private int am = -1;
        /// <summary>
        /// AM, PM and NIGHT are independent, and nothing checks that they sum to any total or that
        /// none is negative.
        /// </summary>
        public int AM
        {
            get { return this.am; }
            set { this.am = value; }
        }
        /// <summary>
        /// PM
        /// </summary>
        private int pm = -1;
        public int PM
        {
            get { return this.pm; }
            set { this.pm = value; }
        }
        /// <summary>
        /// NIGHT
        /// </summary>
        private int night = -1;
        public int NIGHT
        {
            get { return this.night; }
            set { this.night = value; }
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
        #endregion
    }
}
