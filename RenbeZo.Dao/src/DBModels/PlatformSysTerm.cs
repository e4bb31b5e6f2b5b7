/*
 * Serializable data holder for one term: name and year, begin and end dates for the whole term and
 * for its teaching period, week counts for each, integer TERM_TYPE and STATUS, and text IS_DEL and
 * CREATE_TIME.
 */
using System;

namespace RenbeZo.Dao.DBModels
{
    [Serializable]
    public class PlatformSysTerm
    {
        private string id;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }
        private string term_name;

        public string TERM_NAME
        {
            get { return term_name; }
            set { term_name = value; }
        }
        /// <summary>
        /// All dates are stored as strings; nothing in this type parses them or checks that a begin
        /// date precedes its end date.
        /// </summary>
        private string term_begin_date;

        public string TERM_BEGIN_DATE
        {
            get { return term_begin_date; }
            set { term_begin_date = value; }
        }
        private string term_end_date;

        public string TERM_END_DATE
        {
            get { return term_end_date; }
            set { term_end_date = value; }
        }
        private string teaching_period_begin_date;

        public string TEACHING_PERIOD_BEGIN_DATE
        {
            get { return teaching_period_begin_date; }
            set { teaching_period_begin_date = value; }
        }
        private string teaching_period_end_date;

        public string TEACHING_PERIOD_END_DATE
        {
            get { return teaching_period_end_date; }
            set { teaching_period_end_date = value; }
        }
        /// <summary>
        /// Week counts default to -1, so a term whose counts were never filled in shows -1 rather
        /// than 0 weeks.
        /// </summary>
        private int term_total_week = -1;

        public int TERM_TOTAL_WEEK
        {
            get { return term_total_week; }
            set { term_total_week = value; }
        }
        /// <summary>
        /// TEACHING_PERIOD_TOTAL_WEEK is stored independently of TERM_TOTAL_WEEK and of the
        /// teaching period dates; no rule here keeps them consistent.
        /// </summary>
        private int teaching_period_total_week = -1;

        public int TEACHING_PERIOD_TOTAL_WEEK
        {
            get { return teaching_period_total_week; }
            set { teaching_period_total_week = value; }
        }
        private string term_year;

        public string TERM_YEAR
        {
            get { return term_year; }
            set { term_year = value; }
        }
        /// <summary>
        /// TERM_TYPE and STATUS also hold -1 until assigned.
        /// </summary>
        private int term_type = -1;

        public int TERM_TYPE
        {
            get { return term_type; }
            set { term_type = value; }
        }
        private int status = -1;

        public int STATUS
        {
            get { return status; }
            set { status = value; }
        }
        private string is_del;

        public string IS_DEL
        {
            get { return is_del; }
            set { is_del = value; }
        }
        private string create_time;

        public string CREATE_TIME
        {
            get { return create_time; }
            set { create_time = value; }
        }
    }
}
