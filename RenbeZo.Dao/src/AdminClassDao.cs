/*
 * Reads admin class data and the login user's management domains from the local SQLite database.
 * The domain lookups key on CommonConst.UserId and CommonConst.TermId, so both must be set before
 * those methods are called. SearchDomainAdminClass maps teaching class ids to admin class ids
 * through pk_teaching_admin_class_middle.
 */
using System;
using CommonHelper;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Dao.DBModels;

namespace RenbeZo.Dao
{
    public static class AdminClassDao
    {



        /// <summary>
        /// 获取所有班级
        /// </summary>
        /// <returns></returns>
        public static List<ClassInfo> SearchAll()
        {
            // DISTINCT applies to the whole id, name and IS_DEL triple, so one id stored with two
            // different names still yields two entries.
            string sql = @"select DISTINCT c.id as Id,c.name as Name, c.IS_DEL as IsDel from course_plan_teaching_admin_class c";

            return Global.SQLiteDBHelper.Instance.SelectTableList<ClassInfo>(sql);
        }

        /// <summary>
        /// 获取所有班级
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> SearchDominAdminClass()
        {
            string sql = @"select DISTINCT cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID as Id from pk_teaching_admin_class_middle cm";

            var table = Global.SQLiteDBHelper.Instance.ExecuteDataTable(sql);

            // Used as a set: the keys are admin class ids found in the middle table and every
            // value is null. Add throws on a repeated key, and the DISTINCT in the query keeps
            // each id to one row.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            foreach (System.Data.DataRow dataR in table.Rows)
            {
                dic.Add(dataR["Id"].ToString(), null);
            }

            return dic;
        }

        /// <summary>
        /// 获取登录用户的管理域
        /// </summary>
        /// <returns>管理域数组</returns>
        public static string[] GetDomainStrings()
        {
            // Starting from an empty string means a missing row returns an array holding one empty
            // string, not an empty array. A stored value of "a,b" gives ["a", "b"].
            string result = string.Empty;
            string sql = @"select DomainID from Login_User_Domain where AdminID=@AdminId and PLATFORM_SYS_TERM_ID=@TermId";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@AdminId",CommonConst.UserId),
                                               new SQLiteParameter("@TermId",CommonConst.TermId)
                                           };
            var table = Global.SQLiteDBHelper.Instance.ExecuteDataTable(sql, parameters);
            if (table.Rows.Count > 0)
            {
                // Only the first row is read if the user has several for the term.
                result = table.Rows[0]["DomainID"].ToString();
            }
            else
            {
                // A missing domain is logged, not thrown, and the caller still gets a result.
                Log.SaveAs(typeof(AdminClassDao),"#####本地数据库缺少管理域 #56#######");
            }
     
            return result.Split(',');
        }


        /// <summary>
        /// Same lookup as GetDomainStrings, but it returns the comma-separated text unsplit, or an
        /// empty string when the row is missing.
        /// </summary>
        public static string GetDomainString()
        {
            string result = string.Empty;
            string sql = @"select DomainID from Login_User_Domain where AdminID=@AdminId AND PLATFORM_SYS_TERM_ID=@TermId";
            SQLiteParameter[] parameters = {
                                               new SQLiteParameter("@AdminId",CommonConst.UserId),
                                               new SQLiteParameter("@TermId",CommonConst.TermId)
                                           };
            var table = Global.SQLiteDBHelper.Instance.ExecuteDataTable(sql, parameters);

            if (table.Rows.Count > 0)
            {
                result = table.Rows[0]["DomainID"].ToString();
            }
            else
            {
                Log.SaveAs(typeof(AdminClassDao), "#####本地数据库缺少管理域 #75#######");
            }
            return result;
        }

        /// <summary>
        /// 查询班级管理域
        /// </summary>
        /// <returns></returns>
        public static string[] SearchDomainAdminClass(string[] teachclassIds)
        {
            string sql = "select * from pk_teaching_admin_class_middle where PK_TEACH_CLASS_ID in ({0})";
            string[] teachIds = teachclassIds ?? new string[0];
            // One named parameter per id keeps the values out of the SQL text. Ids ["x","y"] give
            // "@TeachClassId0,@TeachClassId1" plus the matching parameters. A null or empty array
            // gives "in ()", which matches no rows.
            string teachInStrigg = string.Join(",", teachIds.Select((id, i) => "@TeachClassId" + i));
            SQLiteParameter[] parameters = teachIds.Select((id, i) => new SQLiteParameter("@TeachClassId" + i, id)).ToArray();
            string sqlOk = string.Format(sql, teachInStrigg);
            string[] adminClassIds;

            var list = Global.SQLiteDBHelper.Instance.SelectList<PkTeachingAdminClassMiddle>(sqlOk, parameters);
            // Returns null, not an empty array, when nothing matched. Ids are not de-duplicated,
            // so an admin class linked to two teaching classes appears twice.
            if (list != null && list.Count > 0)
            {
                //取出班级ID
                var ids = list.Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID);
                adminClassIds = ids.ToArray();
                return adminClassIds;
            }

            return null;
            
        }
    }
}
