/*
 * Serializable entry that ties a term ID to a season number and a start and end month, each in a
 * private field behind a plain get/set property; no member checks or converts the values.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PkTeachWeekSeason
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string platform_sys_term_id;
        /// <summary>
        /// These ints default to -1, so an unset season or month differs from 0; TIME_SEASON is a
        /// plain int, not a SeasonTypeEnum, so any number is accepted.
        /// </summary>
        private int time_season = -1;
        private int start_month = -1;
        private int end_month = -1;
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

        public int TIME_SEASON
        {
            get { return this.time_season; }
            set { this.time_season = value; }
        }

        public int START_MONTH
        {
            get { return this.start_month; }
            set { this.start_month = value; }
        }

        public int END_MONTH
        {
            get { return this.end_month; }
            set { this.end_month = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
