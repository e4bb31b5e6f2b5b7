/*
 * Loads every ban slot row for the current term, CommonConst.TermId, joined to its parent ban and
 * mapped by column alias onto ScheduleLimitBan.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using RenbeZo.Global;
using RenbeZo.Models.View;

namespace RenbeZo.Dao
{
    public static class LimitBanDao
    {
        public static List<ScheduleLimitBan> SearchAll()
        {
            // One result row per row of pk_schedule_limit_ban_slots_middle, so a ban with several
            // day and KNOB slots appears several times with its settings repeated; BanId is the
            // slot row's ID, not the ban's.
            string sql = @"select m.ID as BanId,
                                  b.CHOOSE_TYPE_NUM as ChooseNum,
                                  b.CHOOSE_TYPE as ChooseType,
                                  b.LIMIT_TYPE as LimitType,
                                  m.KNOB as Knob,
                                  b.LIMIT_TYPE_ID as LimitTypeId,
                                  b.REASON as Reason,
                                  b.SET_TYPE as SetType,
                                  m.TIME_TYPE as TimeType,
                                  m.DAY as WeekDay
                                   from pk_schedule_limit_ban_slots_middle m 
left join pk_schedule_limit_ban b on m.PK_SCHEDULE_LIMIT_BAN_ID=b.ID where PLATFORM_SYS_TERM_ID = @TermId";
            SQLiteParameter[] paramArr = { new SQLiteParameter("@TermId", CommonConst.TermId) };
            return SQLiteDBHelper.Instance.SelectTableList<ScheduleLimitBan>(sql, paramArr);
        }
    }
}
