/*
 * Reads the course list and removes courses whose number is outside a given set.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    public static class CourseDao
    {
        public static List<CourseModel> SearchAll()
        {
            string sql = @"SELECT kc.ID as KeyId,
                                  kc.COURSE_NAME as Name,
                                  kc.HOUR_UNIT as HourUnit 
                           from kc_course kc";

            return Global.SQLiteDBHelper.Instance.SelectTableList<CourseModel>(sql);
        }


        /// <summary>
        /// 删除课程库 之外的课程
        /// </summary>
        /// <param name="cids"></param>
        public static void CleanBeyondCKCourse(params string[] cids)
        {
            // Guards the delete: with no ids the filter would read "not in ()", which is true for
            // every row and would empty kc_course.
            if (cids == null || cids.Length == 0)
            {
                return;
            }
            string sql = @"delete from kc_course where COURSE_NO not in (";
            SQLiteParameter[] parameters = new SQLiteParameter[cids.Length];
            int temp = 0;
            // Builds one placeholder per id. ["C1","C2"] gives "not in (@CourseNo0,@CourseNo1)",
            // with the parameters bound to C1 and C2.
            foreach (var cid in cids)
            {
                if (temp > 0)
                {
                    sql += ",";
                }
                sql += "@CourseNo" + temp;
                parameters[temp] = new SQLiteParameter("@CourseNo" + temp, cid);
                temp++;
            }
            sql += ")";
            // The delete runs through ExecuteScalar and its result is ignored.
            Global.SQLiteDBHelper.Instance.ExecuteScalar(sql, parameters);
        }
    }
}
