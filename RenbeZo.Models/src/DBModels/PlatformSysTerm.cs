/*
 * Serializable entry for a term with a name, two begin/end date pairs, a week count for each span,
 * a year, type and status codes, a deletion marker and a creation time, each in a private field
 * behind a plain get/set property. The week totals are stored values, not computed ones, so
 * nothing here keeps them in step with the dates.
 */
using System;

namespace RenbeZo.Models.DBModels
{
    [Serializable]
    public class PlatformSysTerm
    {
        #region STATICS
        #endregion

        #region FIELDS
        private string id;
        private string term_name;
        /// <summary>
        /// All four dates are strings, so ordering them or counting weeks between them needs them
        /// parsed first.
        /// </summary>
        private string term_begin_date;
        private string term_end_date;
        private string teaching_period_begin_date;
        private string teaching_period_end_date;
        /// <summary>
        /// TERM_TOTAL_WEEK and TEACHING_PERIOD_TOTAL_WEEK start at -1; a loop such as for (w = 1; w
        /// &lt;= TERM_TOTAL_WEEK; w++) runs zero times on an entry whose total was never set.
        /// </summary>
        private int term_total_week = -1;
        private int teaching_period_total_week = -1;
        private string term_year;
        /// <summary>
        /// TERM_TYPE and STATUS also default to -1, while IS_DEL below is a string that starts as
        /// null.
        /// </summary>
        private int term_type = -1;
        private int status = -1;
        private string is_del;
        private string create_time;
        #endregion

        #region CONSTRUCTIONS
        #endregion

        #region PROPERTIES
        public string ID
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string TERM_NAME
        {
            get { return this.term_name; }
            set { this.term_name = value; }
        }

        public string TERM_BEGIN_DATE
        {
            get { return this.term_begin_date; }
            set { this.term_begin_date = value; }
        }

        public string TERM_END_DATE
        {
            get { return this.term_end_date; }
            set { this.term_end_date = value; }
        }

        public string TEACHING_PERIOD_BEGIN_DATE
        {
            get { return this.teaching_period_begin_date; }
            set { this.teaching_period_begin_date = value; }
        }

        public string TEACHING_PERIOD_END_DATE
        {
            get { return this.teaching_period_end_date; }
            set { this.teaching_period_end_date = value; }
        }

        public int TERM_TOTAL_WEEK
        {
            get { return this.term_total_week; }
            set { this.term_total_week = value; }
        }

        public int TEACHING_PERIOD_TOTAL_WEEK
        {
            get { return this.teaching_period_total_week; }
            set { this.teaching_period_total_week = value; }
        }

        public string TERM_YEAR
        {
            get { return this.term_year; }
            set { this.term_year = value; }
        }

        public int TERM_TYPE
        {
            get { return this.term_type; }
            set { this.term_type = value; }
        }

        public int STATUS
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public string IS_DEL
        {
            get { return this.is_del; }
            set { this.is_del = value; }
        }

        public string CREATE_TIME
        {
            get { return this.create_time; }
            set { this.create_time = value; }
        }
        #endregion

        #region DELEGATES & EVENTS
        #endregion
    }
}
