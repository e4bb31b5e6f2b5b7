/*
 * Reads terms from platform_sys_term, counts them to detect first use, and saves and reads
 * per-user G_ID rows in Login_User_Gid. Instance methods query through db1. The parameterless
 * constructor sets it to SQLiteDBHelper.Instance, and the other constructor can swap in a supplied
 * helper. Term queries return raw DataTables in which null dates are replaced by a placeholder
 * date string. DropUniqueIndex is static and always uses the shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Global;
using System.Data;
using System.Data.SQLite;
using RenbeZo.Models;
using CommonHelper;

namespace RenbeZo.Dao
{
    /// <summary>
    /// 学期、周次 的数据访问
    /// </summary>
    public class TermDao
    {
        /// <summary>
        /// The helper that every instance method of this class queries through.
        /// </summary>
        SQLiteDBHelper db1;
        public TermDao() {
            // The field is still null here, since no initializer sets it, so this branch always
            // runs.
            if (db1 == null)
            {
                try
                {
                    db1 = SQLiteDBHelper.Instance;

                }
                catch
                { }
            }
        }
        /// <summary>
        /// Runs the parameterless constructor first, so passing null keeps SQLiteDBHelper.Instance
        /// and passing a helper replaces it. A call with no arguments binds to the other
        /// constructor, not to this one.
        /// </summary>
        public TermDao(SQLiteDBHelper otherDb =null):this()
        {
            db1 = otherDb ?? db1;
        }
        /// <summary>
        /// 是否是首次使用
        /// </summary>
        public  bool GetIsFirstUse()
        {
            bool flag = false;
            string sql = @"select IFNULL(COUNT(id), 0) from PLATFORM_SYS_TERM where 1=1; ";
            Int32 count = 0;
            try
            {
                count = Convert.ToInt32(db1.ExecuteScalar(sql));
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // First use means the term table has no rows at all.
            if (count == 0) { flag = true; }
            return flag;
        }

        /// <summary>
        /// 获取学期表数据
        /// </summary>
        /// <returns></returns>
        public  DataTable GetTermTable(string termId)
        {
            DataTable table = new DataTable();
            // Null dates come back as the string '0001-01-01', the date of DateTime.MinValue, so
            // readers of these columns never see DBNull. The table is empty when no term has that
            // id.
            string sql = @"SELECT id, name, 
IFNULL(begin_date, '0001-01-01') as begin_date, 
IFNULL(end_date, '0001-01-01') as end_date, 
IFNULL(TEACHING_PERIOD_BEGIN_DATE, '0001-01-01') as TEACHING_PERIOD_BEGIN_DATE, 
IFNULL(TEACHING_PERIOD_END_DATE, '0001-01-01') as TEACHING_PERIOD_END_DATE, 
TOTAL_WEEK, TEACHING_PERIOD_TOTAL_WEEK, YEAR, TYPE, STATUS from platform_sys_term where ID = @termId";
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@termId", termId) };
            try
            {
                table = db1.ExecuteDataTable(sql, parameters);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return table;
        }

        /// <summary>
        /// 获取所有学期数据
        /// </summary>
        /// <returns></returns>
        public  DataTable GetAll()
        {
            DataTable table = new DataTable();
            // Same columns and placeholder dates as GetTermTable, but for every term and with no
            // ordering.
            string sql = @"SELECT id, name, 
IFNULL(begin_date, '0001-01-01') as begin_date, 
IFNULL(end_date, '0001-01-01') as end_date, 
IFNULL(TEACHING_PERIOD_BEGIN_DATE, '0001-01-01') as TEACHING_PERIOD_BEGIN_DATE, 
IFNULL(TEACHING_PERIOD_END_DATE, '0001-01-01') as TEACHING_PERIOD_END_DATE, 
TOTAL_WEEK, TEACHING_PERIOD_TOTAL_WEEK, YEAR, TYPE, STATUS from platform_sys_term";
            try
            {
                table = db1.ExecuteDataTable(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return table;
        }
        /// <summary>
        /// 获取用户的班级
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public  string GetUserGridByTremIdAndUid(string uid)
        {
            string gid = string.Empty;
            string sql = @"select G_ID from Login_User_Gid where User_ID=@uid order by rowid desc limit 1";
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@uid", uid) };
            // The most recently saved G_ID for the user is returned, whatever the term, and an empty
            // string is returned when there is none. SaveLoginUserGid inserts without removing old
            // rows, so repeated saves leave several rows for one user.
            object obj = db1.ExecuteScalar(sql, parameters);
            if (obj != null)
            {
                gid = obj.ToString();
            }
            return gid;
        }
        /// <summary>
        /// 保存班级
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="tid"></param>
        /// <param name="gid"></param>
        /// <returns></returns>
        public  bool SaveLoginUserGid(string uid, string tid, string gid)
        {
            string sql = @"insert into Login_User_Gid(USER_ID,TREM_ID,G_ID) VALUES(@uid,@tid,@gid)";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@uid", uid),
                new SQLiteParameter("@tid", tid),
                new SQLiteParameter("@gid", gid)
            };
            // Each call adds a new row even for the same user and term; true means the insert
            // reported at least one affected row.
            int result = db1.ExecuteNonQuery(sql, parameters);
            if (result <= 0) { return false; }
            return true;
        }

        public List<Dao.DBModels.PlatformSysTerm> GetAllTeams()
        {
            List<Dao.DBModels.PlatformSysTerm> trem = new List<Dao.DBModels.PlatformSysTerm>();
            return trem;

        }
        /// <summary>
        /// 删除指定的索引
        /// </summary>
        public static void DropUniqueIndex()
        {
            // Without IF EXISTS, SQLite rejects this statement when the index is absent.
            string sql = @"DROP INDEX unique_index_PK_SCHEDULE_RESULTS_CLIENT_ID";
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql);

        }
    }
}
