/*
 * Serializable entry for one time slot of a term: a type, a knob and knob-after number, a time
 * module, string start and end times and a name, each in a private field behind a plain get/set
 * property. The times stay strings here, so comparing them as times needs them parsed first.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PkTeachWeekTime
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string platform_sys_term_id;
        /// <summary>
        /// TIME_TYPE, KNOB, KNOB_AFTER and TIME_MODULE start at -1, so an unassigned number is
        /// distinguishable from 0, while the string fields start as null.
        /// </summary>
        private int time_type = -1;
        private int knob = -1;
        private int knob_after = -1;
        private int time_module = -1;
        private string start_time;
        private string end_time;
        private string time_name;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string PLATFORM_SYS_TERM_ID
        {
            get { return this.platform_sys_term_id; }
            set { this.platform_sys_term_id = value; }
        }

        public int TIME_TYPE
        {
            get { return this.time_type; }
            set { this.time_type = value; }
        }

        public int KNOB
        {
            get { return this.knob; }
            set { this.knob = value; }
        }

        public int KNOB_AFTER
        {
            get { return this.knob_after; }
            set { this.knob_after = value; }
        }

        public int TIME_MODULE
        {
            get { return this.time_module; }
            set { this.time_module = value; }
        }

        public string START_TIME
        {
            get { return this.start_time; }
            set { this.start_time = value; }
        }

        public string END_TIME
        {
            get { return this.end_time; }
            set { this.end_time = value; }
        }

        public string TIME_NAME
        {
            get { return this.time_name; }
            set { this.time_name = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
