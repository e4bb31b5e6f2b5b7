/*
 * Serializable data holder for one timing record tied to a term by PLATFORM_SYS_TERM_ID: integer
 * TIME_TYPE, KNOB, KNOB_AFTER and TIME_MODULE plus START_TIME, END_TIME and TIME_NAME as text; it
 * only stores values.
 */
using System;
namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachWeekTime
    {
        private string id;
        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string platform_sys_term_id;
        public string PLATFORM_SYS_TERM_ID
        {
            get { return platform_sys_term_id; }
            set { platform_sys_term_id = value; }
        }
        /// <summary>
        /// Each integer field defaults to -1, so an instance built without setting it reports -1
        /// instead of 0.
        /// </summary>
        private int time_type =-1;
        public int TIME_TYPE
        {
            get { return time_type; }
            set { time_type = value; }
        }
        private int knob=-1;
        public int KNOB
        {
            get { return knob; }
            set { knob = value; }
        }
        private int knob_after=-1;
        public int KNOB_AFTER
        {
            get { return knob_after; }
            set { knob_after = value; }
        }
        private int time_module=-1;
        public int TIME_MODULE
        {
            get { return time_module; }
            set { time_module = value; }
        }
        /// <summary>
        /// Times are kept as strings, so any parsing or comparison of START_TIME and END_TIME is
        /// left to the caller.
        /// </summary>
        private string start_time;
        public string START_TIME
        {
            get { return start_time; }
            set { start_time = value; }
        }
        private string end_time;
        public string END_TIME
        {
            get { return end_time; }
            set { end_time = value; }
        }
        private string time_name;
        public string TIME_NAME
        {
            get { return time_name; }
            set { time_name = value; }
        }
    }
}
