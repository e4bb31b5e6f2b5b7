/*
 * Plain serializable data holder for one record linked to a term by PLATFORM_SYS_TERM_ID, carrying
 * TIME_SEASON with a START_MONTH and END_MONTH; it has no logic of its own.
 */
using System;
namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PkTeachWeekSeason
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
        /// Integer fields start at -1 rather than 0, so a value never assigned can be told apart
        /// from an explicit zero.
        /// </summary>
        private int time_season=-1;
        public int TIME_SEASON
        {
            get { return time_season; }
            set { time_season = value; }
        }
        private int start_month=-1;
        public int START_MONTH
        {
            get { return start_month; }
            set { start_month = value; }
        }
        private int end_month=-1;
        public int END_MONTH
        {
            get { return end_month; }
            set { end_month = value; }
        }
    }
}
