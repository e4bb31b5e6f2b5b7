/*
 * Records and reads the times of automatic schedule syncs in Auto_Sync_Schedule_Record. Each row
 * carries a term, a user, a sync time and an integer type. Lookups select by term and type, or by
 * user and type, and return the first mapped row or null. Saves and searches must pass the same
 * type value to reach the same records.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Global;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    public class AutoSyncScheduleDao
    {
        public static AutoSyncScheuleTimeRecordInfo SearchAutoSyncScheudleRecord(string termId, string userId, int type)
        {


            //根据学期编号 获取 自动更新课表的时间

            string sql = @"
select
record.ID as Id,
record.PLATFORM_SYS_TERM_ID as TermId,
record.PLATFORM_SYS_USER_ID as UserId,
record.SYNC_TIME as SyncTime
from Auto_Sync_Schedule_Record record 
where record.PLATFORM_SYS_TERM_ID=@TermId and Type=@Type";
            // A null term is bound as '', which matches only rows saved with an empty term.
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@TermId",termId ?? string.Empty),
                                               new SQLiteParameter("@Type",type)
                                           };

            var list = SQLiteDBHelper.Instance.SelectList<AutoSyncScheuleTimeRecordInfo>(sql, parameters);

            // There is no ORDER BY, so when several rows match, SQLite decides which one comes
            // first.
            if (list != null && list.Any())
            {
                //返回第一个数据
                return list.First();
            }

            return null;
        }

        /// <summary>
        /// Looks up any record for the user and type regardless of term. A null result means no
        /// such record exists.
        /// </summary>
        public static AutoSyncScheuleTimeRecordInfo GetUserIsinitialLogin(string uid, int type)
        {
            string sql = @"
select
record.ID as Id,
record.PLATFORM_SYS_TERM_ID as TermId,
record.PLATFORM_SYS_USER_ID as UserId,
record.SYNC_TIME as SyncTime
from Auto_Sync_Schedule_Record record 
where record.PLATFORM_SYS_USER_ID=@UserId and Type=@Type";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@UserId",uid ?? string.Empty),
                                               new SQLiteParameter("@Type",type)
                                           };

            var list = SQLiteDBHelper.Instance.SelectList<AutoSyncScheuleTimeRecordInfo>(sql, parameters);

            if (list != null && list.Any())
            {
                //返回第一个数据
                return list.First();
            }

            return null;
        }


        public static void SaveAutoSyncScheudleRecord(string termId, string userId, string time, int type)
        {
            // Every call binds a new Guid as ID, so the replace overwrites a row only when another
            // unique constraint on the table conflicts. Otherwise each save adds a row, and the
            // searches may then see several.
            string sql = @"
                replace into Auto_Sync_Schedule_Record
                (
                ID,
                PLATFORM_SYS_TERM_ID,
                PLATFORM_SYS_USER_ID,
                SYNC_TIME,
                Type
                )
                values
                (
                @Id,
                @TermId,
                @UserId,
                @SyncTime,
                @Type
                )
                ";
            // Nulls become empty strings, matching the same substitution the lookups above make
            // when binding.
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@Id",Guid.NewGuid().ToString()),
                                               new SQLiteParameter("@TermId",termId ?? string.Empty),
                                               new SQLiteParameter("@UserId",userId ?? string.Empty),
                                               new SQLiteParameter("@SyncTime",time ?? string.Empty),
                                               new SQLiteParameter("@Type",type)
                                           };
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql, parameters);
        }
    }
}
