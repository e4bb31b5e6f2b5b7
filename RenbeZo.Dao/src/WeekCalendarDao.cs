/*
 * Reads a term's timetable settings from local SQLite tables: the weekly calendar, banned
 * sections, teaching time slots and seasons. Each method binds the term id as @TermId and maps the
 * aliased columns onto model properties. Only SearchByTermId caches its result, in a static field
 * shared by all callers and keyed by the cached object's TermId. Every other method queries the
 * database on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Global;
using System.Data.SQLite;

namespace RenbeZo.Dao
{
    /// <summary>
    /// 作息时间控制类
    /// </summary>
    public static class WeekCalendarDao
    {
        /// <summary>
        /// 根据学期查询作息时间信息
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public static SysWeekCalendar SearchByTermId(string termId)
        {
            // The cache is reused only for the same term. Asking for a different term reloads the
            // calendar and replaces the cache.
            if (CatcheWeekCalendar!=null && CatcheWeekCalendar.TermId == termId)
            {
                return CatcheWeekCalendar;
            }
            SQLiteParameter[] sqlParams =
            { 
                new SQLiteParameter("@TermId", termId)
            };
            string cmdText = @"select LOOP_DAYS as LoopDays,
                                  KNOB_TIME as SectionTime,
                                  NIGHT as Night,
                                  AM,PM
                           from pk_teach_week_calendar
                           where PLATFORM_SYS_TERM_ID=@TermId";
            var ret = SQLiteDBHelper.Instance.SelectRecord<SysWeekCalendar>(cmdText, sqlParams);
            // A null result is stored too, and because of the null check the next call for that
            // term queries the database again.
            CatcheWeekCalendar = ret;
            return ret;
        }

        /// <summary>
        /// 作息时间缓存，避免学年改变的时候可能出现的问题
        /// </summary>
        private static SysWeekCalendar CatcheWeekCalendar;
        /// <summary>
        /// This reads the same table as SearchBanByTermId, but without TermId, with DISTINCT
        /// removing repeated rows, and into a List.
        /// </summary>
        public static List<SysWeekCalendarBan> GetWeekCalendarLimits(string termId)
        {
            List<SysWeekCalendarBan> lstWeekCalendar = new List<SysWeekCalendarBan>();
            SQLiteParameter[] sqlParams =
            { 
                new SQLiteParameter("@TermId", termId)
            };
            string cmdText = @"select DISTINCT
                             BAN_TYPE as BanType,
                             REMARK as Remark,
                             KNOB as Section,
                             TIME_TYPE as TimeType,
                             Day as WeekDay
                         from PK_TEACH_WEEK_CLANDAR_BAN
                         where PLATFORM_SYS_TERM_ID=@TermId";
            lstWeekCalendar = SQLiteDBHelper.Instance.SelectTableList<SysWeekCalendarBan>(cmdText, sqlParams);
            return lstWeekCalendar;
        }

        /// <summary>
        /// 查询某天的时间安排
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public static IEnumerable<SysWeekCalendarBan> SearchBanByTermId(String termId)
        {
            SQLiteParameter[] sqlParams =
            { 
                new SQLiteParameter("@TermId", termId)
            };
            // There is no DISTINCT here, so duplicate ban rows are returned as stored, each
            // carrying its TermId.
            string cmdText = @"select DAY as WeekDay,
                                  TIME_TYPE as TimeType,
                                  KNOB as Section,
                                  BAN_TYPE as BanType,
                                  PLATFORM_SYS_TERM_ID as TermId,
                                  REMARK as Remark
                           from PK_TEACH_WEEK_CLANDAR_BAN
                           where PLATFORM_SYS_TERM_ID=@TermId";
            return SQLiteDBHelper.Instance.SelectList<SysWeekCalendarBan>(cmdText, sqlParams);
        }

        /// <summary>
        /// 查询学期内时间类型表中的数据
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public static IEnumerable<TeachingTime> SearchTeachingTime(String termId)
        {
            SQLiteParameter[] sqlParams =
            { 
                new SQLiteParameter("@TermId", termId)
            };
            // The WHERE test on s's term keeps only time slots whose season belongs to the same
            // term. Slots with no linked season have null s columns, so they drop out even though
            // the join is a left join.
            string cmdText = @"select t.ID as TimeId,
                               t.TIME_TYPE as TimeType,
                               t.KNOB as Knob,
                               t.START_TIME as StartTime,
                               t.END_TIME as EndTime,
                               s.TIME_SEASON as SeasonType
	                      from PK_TEACH_WEEK_TIME t
                          left join PK_TEACH_WEEK_SEASON s
                          on t.PK_TEACH_WEEK_SEASON_ID=s.ID
                          where t.PLATFORM_SYS_TERM_ID=@TermId and s.PLATFORM_SYS_TERM_ID=@TermId";
            return SQLiteDBHelper.Instance.SelectList<TeachingTime>(cmdText, sqlParams);
        }

        /// <summary>
        /// 查询学期内季节信息表数据
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public static IEnumerable<SeasonInfo> SearchSeasonInfo(String termId)
        {
            SQLiteParameter[] sqlParams =
            { 
                new SQLiteParameter("@TermId", termId)
            };
            // KeyId is the season ID that PK_TEACH_WEEK_TIME rows link to, so these seasons can be
            // matched to the SeasonType in SearchTeachingTime's results.
            string cmdText = @"select 
	                          s.ID as KeyId,
                              s.TIME_SEASON as SeasonType,
                              s.START_DATE as StartDate,
                              s.END_DATE as EndDate
                            from PK_TEACH_WEEK_SEASON s
                            where s.PLATFORM_SYS_TERM_ID=@TermId";
            return SQLiteDBHelper.Instance.SelectList<SeasonInfo>(cmdText, sqlParams);
        }
    }
}
