/*
 * Stores one row per automatic scheduling run in AutoPkResult and reads back the start time of a
 * user's latest run.
 */
using System.Linq;
using System.Data.SQLite;
using RenbeZo.Global;

namespace RenbeZo.Dao
{
    public sealed class AutoPkResultDao
    {
        public static void Insert(string userNo, int pkTime, string weeks, int rate, string time)
        {
            string sql = @"
insert into AutoPkResult(UserNo,PkTime,SuccessRate,StartTime,Weeks) 
values(@UserNo,@PkTime,@SuccessRate,@StartTime,@Weeks)";
            // Null strings are stored as empty text, so later lookups by UserNo compare against ''
            // rather than NULL.
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@UserNo",userNo ?? string.Empty),
                                               new SQLiteParameter("@PkTime",pkTime),
                                               new SQLiteParameter("@SuccessRate",rate),
                                               new SQLiteParameter("@StartTime",time ?? string.Empty),
                                               new SQLiteParameter("@Weeks",weeks ?? string.Empty)
                                           };
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql, parameters);
        }

        public static string GetLastPkTime(string userNo)
        {
            // In dummy-data mode no database is touched and an empty string comes back. A real
            // lookup that finds no rows gives null instead.
            if (CommonConst.IsDummyData)
            {
                return "";
            }
            // The row with the highest id is taken as the latest run, and StartTime is returned as
            // text without parsing.
            string sql = "select StartTime from AutoPkResult where UserNo=@UserNo order by id desc limit 1";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@UserNo",userNo ?? string.Empty)
                                           };
            var data = SQLiteDBHelper.Instance.ExecuteScalar(sql, parameters);
            if (data != null)
            {
                return data.ToString();
            }
            return null;
        }
    }
}
