/*
 * Reads and writes the service-address and login history kept in a local SQLite database, with
 * every query going through SQLiteDBHelper.Instance. Address rows live in Service_Address_History;
 * readers pick the newest row by sorting Create_Time descending. Create_Time is written as
 * "yyyy-MM-dd HH:mm:ss" text, so text order matches time order. Booleans are stored as the strings
 * "True" or "False" and compared as text. Insert first looks up UseUrl and adds a row only when
 * none exists, while SaveUserLoginUrl always adds one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;

namespace RenbeZo.Dao
{
    using RenbeZo.Global;
    using RenbeZo.Models;

    /// <summary>
    /// 数据访问配置
    /// </summary>
    public static class ServiceDao
    {
        /// <summary>
        /// 获取地址历史记录
        /// </summary>
        /// <returns>地址历史记录</returns>
        public static IEnumerable<ServiceInfo> Search()
        {
            // Create_Time is renamed CreateTime in the result set, and rows come back newest
            // first.
            var strSql = "select KeyId,UseUrl,IsCurrent,Create_Time as CreateTime from Service_Address_History order by Create_Time desc ";
            return SQLiteDBHelper.Instance.SelectList<ServiceInfo>(strSql, null);
        }

        /// <summary>
        /// 保存登录地址
        /// </summary>
        /// <param name="url">地址</param>
        /// <param name="isCurrent"></param>
        /// <returns></returns>
        public static int SaveUserLoginUrl(string url, bool isCurrent)
        {
            var strSql = @"insert into Service_Address_History(KeyId,InternetUrl,IsCurrent,Create_Time,UseUrl,LANUrl,InternetUrl,IsInitData,UseUserID) 
                           values(@KeyId,@Inturl,@IsCurrent,@Create_Time,@UseUrl,@LANUrl,@InternetUrl,@IsInitData,@UseUserID);";
            // The one url fills Inturl, UseUrl and LANUrl. InternetUrl and UseUserID are empty,
            // and IsInitData is fixed to "False", so GetNewlyLoginInfo never selects these rows.
            var parameters = new SQLiteParameter[]{
                    new SQLiteParameter("@KeyId",Guid.NewGuid().ToString()),
                    new SQLiteParameter("@Inturl",url),
                    new SQLiteParameter("@IsCurrent",isCurrent.ToString()),
                    new SQLiteParameter("@Create_Time",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SQLiteParameter("@UseUrl",url),
                    new SQLiteParameter("@LANUrl",url),
                    new SQLiteParameter("@InternetUrl",string.Empty),
                    new SQLiteParameter("@IsInitData","False"),
                    new SQLiteParameter("@UseUserID",string.Empty)
                };
            return SQLiteDBHelper.Instance.ExecuteNonQuery(strSql, parameters);
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="url"></param>
        /// <param name="isCurrent"></param>
        /// <returns></returns>
        public static int Insert(string url, bool isCurrent)
        {
            int nResult = 0;
            string strSql = @"select KeyId from Service_Address_History where UseUrl =@UseUrl";
            // The lookup matches UseUrl exactly, and a null result is taken to mean no row has
            // that address.
            object obj = SQLiteDBHelper.Instance.ExecuteScalar(strSql, new SQLiteParameter[] { new SQLiteParameter("@UseUrl", url) });
            if (obj == null)
            {

                strSql = @"insert into Service_Address_History(KeyId,InternetUrl,IsCurrent,Create_Time,UseUrl,LANUrl,InternetUrl,IsInitData,UseUserID) 
                           values(@KeyId,@Inturl,@IsCurrent,@Create_Time,@UseUrl,@LANUrl,@InternetUrl,@IsInitData,@UseUserID);";
                var parameters = new SQLiteParameter[]{
                new SQLiteParameter("@KeyId",Guid.NewGuid().ToString()),
                new SQLiteParameter("@Inturl",url),
                new SQLiteParameter("@IsCurrent",isCurrent.ToString()),
                new SQLiteParameter("@Create_Time",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                new SQLiteParameter("@UseUrl",url),
                new SQLiteParameter("@LANUrl",url),
                new SQLiteParameter("@InternetUrl",string.Empty),
                new SQLiteParameter("@IsInitData","False"),
                new SQLiteParameter("@UseUserID",string.Empty)
            };
                nResult = SQLiteDBHelper.Instance.ExecuteNonQuery(strSql, parameters);
            }
            else {
                // An existing address reports 1 without writing anything, so its IsCurrent and
                // Create_Time stay as first saved and no duplicate row is made.
                nResult = 1;
            }

            return nResult;
        }

        /// <summary>
        /// 是否第一次使用
        /// </summary>
        /// <returns>最近使用的地址</returns>
        public static string IsFirstUse()
        {
            string url = null;
            // The LIMIT 1 and descending sort give the UseUrl of the most recently created row.
            string sql = "select UseUrl from Service_Address_History order by Create_Time desc LIMIT 1";
            try
            {

                object obj = SQLiteDBHelper.Instance.ExecuteScalar(sql, null);
                // An empty table gives null, which tells the caller this is the first use.
                // Otherwise the newest address is returned as text.
                if (obj == null)
                {
                    return url;
                }

                return obj.ToString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 获取最近(绑定/试用)的账户
        /// </summary>
        /// <returns>账户及地址</returns>
        public static Dictionary<string, object> GetNewlyLoginInfo()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            //查找最新的账户
            var strSql = @"select * from Service_Address_History where IsInitData='True' Order by Create_Time DESC limit 1";
            var dt = SQLiteDBHelper.Instance.ExecuteDataTable(strSql, null);
            // With no qualifying row the method returns null rather than an empty dictionary.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return null;
            }
            // The two values are stored as strings under the keys "UseUserID" and "UseUrl".
            dic.Add("UseUserID", dt.Rows[0]["UseUserID"].ToString());
            dic.Add("UseUrl", dt.Rows[0]["UseUrl"].ToString());
            return dic;
        }

        /// <summary>
        /// 获取最近登录的账户
        /// </summary>
        /// <returns>用户实体</returns>
        public static UserInfo GetLatelyUserLoginInfo()
        {
            UserInfo info = new UserInfo();
            // The LEFT JOIN keeps the newest login even when no platform_sys_user has that NAME.
            // In that case u.ID is DBNull, and its ToString gives an empty UserId.
            string sql = @"select h.Login_Time, h.PASSWORD, h.LOGIN_NAME,
u.NAME, u.ID
from Login_User_History as h
LEFT JOIN platform_sys_user as u ON u.NAME == h.LOGIN_NAME
ORDER BY h.Login_Time DESC limit 1";
            var dt = SQLiteDBHelper.Instance.ExecuteDataTable(sql, null);
            info.LoginName = dt.Rows[0]["LOGIN_NAME"].ToString();
            info.LoginPass = dt.Rows[0]["PASSWORD"].ToString();
            // DateTime.Parse reads the stored text with the current culture and throws
            // FormatException if it cannot parse it.
            info.LoginTime = DateTime.Parse(dt.Rows[0]["Login_Time"].ToString());
            info.UserId = dt.Rows[0]["ID"].ToString();
            return info;
        }

    }
}
