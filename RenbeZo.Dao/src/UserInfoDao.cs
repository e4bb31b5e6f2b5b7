/*
 * Stores, reads and prunes local SQLite records of past logins and of the current service address,
 * all through the shared SQLiteDBHelper.Instance. InsertUserHistory writes or overwrites a login
 * row and first saves CommonConst.Url through ServiceDao. SearchUserHistory and
 * UpdateLastHistoryAutoLogin depend on Login_Time sorting as text, newest first.
 * UpdateUserInitDataColumn first tags the newest Service_Address_History row and then deletes
 * older rows for the same URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using RenbeZo.Global;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    /// <summary>
    /// 用户登录处理
    /// </summary>
    public static class UserInfoDao
    {
        /// <summary>
        /// 通过用户和password删除历史登录记录
        /// </summary>
        /// <param name="userLogin"></param>
        /// <param name="userPass"></param>
        /// <returns></returns>
        public static int DeleteByLogin(string userLogin, string userPass)
        {
            // A row is removed only when both the login name and the password match, and the
            // method returns the helper's affected-row count, so 0 means nothing matched.
            SQLiteParameter[] sqlParams = new SQLiteParameter[] 
            {
                new SQLiteParameter("@LoginName", userLogin),
                new SQLiteParameter("@PassWord",userPass)
            };
            string cmdText = @"delete from Login_User_History where login_name=@LoginName and PassWord = @PassWord";
            return Convert.ToInt32(SQLiteDBHelper.Instance.ExecuteNonQuery(cmdText, sqlParams));
        }

        /// <summary>
        ///  插入用户最后访问时间
        /// </summary>
        /// <param name="userLogin"></param>
        /// <param name="userPass"></param>
        /// <param name="userId"></param>
        /// <param name="isAutoLogin"></param>
        /// <returns></returns>
        public static int InsertUserHistory(string userLogin, string userPass, string userId, bool isAutoLogin)
        {
            // The time is written as "yyyy-MM-dd HH:mm:ss" text so that ordering by Login_Time as
            // a string is also ordering by time. The flag is written as "True" or "False", the
            // form that UpdateLastHistoryAutoLogin writes back.
            SQLiteParameter[] sqlParams = new SQLiteParameter[] 
            {
                new SQLiteParameter("@ID", userId),
                new SQLiteParameter("@login_Name", userLogin),
                new SQLiteParameter("@passWord", userPass),
                new SQLiteParameter("@Login_Time",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@isAutoLogin", isAutoLogin.ToString())
            };
            // SQLite REPLACE deletes any row that conflicts on a unique constraint before it
            // inserts, so a repeated ID overwrites the old row instead of adding a new one.
            string cmdText = @"Replace into Login_User_History(ID,login_Name,Password,Login_Time, isAutoLogin) 
                           values(@ID,@login_Name,@passWord,@Login_Time, @isAutoLogin)";

            // The service URL is saved before the history row is written, and its result does not
            // affect the returned count.
            bool b=ServiceDao.SaveUserLoginUrl(CommonConst.Url, true) > 0 ;
            if (b)
            {
                Console.WriteLine();
            }
            return Convert.ToInt32(SQLiteDBHelper.Instance.ExecuteNonQuery(cmdText, sqlParams));
        }

        /// <summary>
        /// 查询登录历史记录
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<UserInfo> SearchUserHistory()
        {
            string cmdText = @"select id as UserId, LOGIN_NAME as LoginName, PASSWORD as LoginPass, Login_Time as LoginTime, 
                           IsAutoLogin from Login_User_History order by Login_Time desc";
            return SQLiteDBHelper.Instance.SelectList<UserInfo>(cmdText, null);
        }

        /// <summary>
        /// 更新上一条数据的自动登录
        /// </summary>
        /// <returns></returns>
        public static bool UpdateLastHistoryAutoLogin()
        {
            // The subquery picks the ID of the newest row. On an empty table it yields NULL,
            // nothing is updated, and the method returns false.
            string cmdText = @"update Login_User_History set IsAutoLogin='False' where ID=(select ID FROM Login_User_History order by Login_Time desc LIMIT 1)";
            if (SQLiteDBHelper.Instance.ExecuteNonQuery(cmdText, null) != 0)
            {
                return true;
            }
            return false;
        }

        public static List<TeacherInfo> SearchAllTeacher()
        {
            // Because of the left joins, a user with no org assignment still appears, with a null
            // Dimension. DISTINCT then leaves one row for each user and distinct dimension pair.
            string cmdText = @"SELECT DISTINCT u.[id] as KeyId, 
                                           u.name as Name,
                                           o.PLATFORM_SYS_DIMENSION_ID as Dimension
                           FROM PLATFORM_SYS_USER u 
                           left join PLATFORM_SYS_ORG_ASSIGN a on u.id=a.PLATFORM_SYS_USER_id LEFT JOIN 
                           PLATFORM_SYS_ORG o on a.PLATFORM_SYS_ORG_NO=o.id";
            return SQLiteDBHelper.Instance.SelectTableList<TeacherInfo>(cmdText, null);
        }

        /// <summary>
        /// 更新初始化列
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="isInit"></param>
        /// <returns></returns>
        public static bool UpdateUserInitDataColumn(string uid, bool isInit)
        {
            try
            {
                // Every row that shares the newest Create_Time is updated, and ret counts only
                // these rows.
                string cmdText = @"update Service_Address_History set UseUserID=@userId,IsInitData=@isInit where Create_Time=(select Create_Time FROM Service_Address_History order by Create_Time desc LIMIT 1)";
                SQLiteParameter[] sqlParams = new SQLiteParameter[] 
                { 
                    new SQLiteParameter("@userId",uid),
                    new SQLiteParameter("@isInit",isInit.ToString())
                };
                var ret = SQLiteDBHelper.Instance.ExecuteNonQuery(cmdText, sqlParams);
                //删除冗余数据
                var cmdTextDel = @"delete from Service_Address_History where UseUrl =@UseUrl and KeyId != (select KeyId from Service_Address_History order by Create_Time desc LIMIT 1)";
                SQLiteParameter[] delParams = new SQLiteParameter[] 
                { 
                    new SQLiteParameter("@UseUrl",CommonConst.Url)
                };
                SQLiteDBHelper.Instance.ExecuteNonQuery(cmdTextDel, delParams);
                return ret > 0 ? true : false;
            }
            catch (Exception)
            {   
                throw;
            }
        }

        /// <summary>
        /// 测试环境搜索登录用户ID
        /// </summary>
        /// <param name="loginName"></param>
        /// <returns></returns>
        public static string GetUserId(string loginName)
        {
            string cmdText = @"select ID from Login_User_History where LOGIN_NAME=@LoginName";
            SQLiteParameter[] sqlParams = new SQLiteParameter[] 
            { 
                new SQLiteParameter("@LoginName", loginName)
            };
            // ExecuteScalar gives the first column of the first matching row, so if the name
            // occurs several times only one ID comes back.
            return SQLiteDBHelper.Instance.ExecuteScalar(cmdText, sqlParams).ToString();
        }
    }
}
