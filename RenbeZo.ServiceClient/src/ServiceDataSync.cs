/*
 * Forwards login, company code, login record and next-term queries to one ServiceV8 instance built
 * over the SQLite helper given to the constructor. Login runs the authentication step with null
 * before the login call, then replaces one exact server password message with a shorter one.
 * Saving a login record logs the GUID and resolves a local IPv4 address to send along.
 */
using System;
using System.Net;
using CommonHelper;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.JsonData;

namespace RenbeZo.ServiceClient
{
    public class ServiceDataSync
    {
        ServiceV8 serviceV8;

        public  Action<Json_FindBaseInfo> NoticeGetBaseInfo;
        public  Action<Json_FindTeachPlan> NoticeGetTechPlan;
        public  Action<Json_FindClassInfo> NoticeGetClassInfo;

        public ServiceDataSync(SQLiteDBHelper db)
        {
            serviceV8 = new ServiceV8(db);
        }


        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="password"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public Json_LoginResult GetLoginInfo(string loginName, string password, string version)
        {
            Json_LoginResult jsonData = null;
            try
            {
                // The authentication call precedes Login inside the same try, so an exception from
                // either step leaves the catch block.
                serviceV8.UserAuthenticate(null);
                jsonData = serviceV8.Login(loginName, password, version);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            string message = jsonData.message;

            // Only an exact match of the server text, including its leading colon, is replaced;
            // any other message is returned unchanged.
            if (message == ":您输入的密码和登录账号不匹配，请重新输入！")
            {
                jsonData.message = "登录失败，账号或密码错误！";
            }

            return jsonData;
        }

        /// <summary>
        /// 获取单位代码 
        /// </summary>
        /// <returns></returns>
        public Json_CompanyCodeInfo GetCompanyCodeInfo()
        {
            return serviceV8.GetCompanyCodeInfo();
        }

        /// <summary>
        /// 登录保存登录记录
        /// </summary>
        /// <param name="loginName"></param>
        /// <param name="tid"></param>
        /// <param name="guid"></param>
        /// <returns></returns>
        public bool SaveLoginResult(string loginName, string tid, string guid)
        {
            // SaveLoginRecord below takes tid before loginName, the reverse of this method's
            // parameter order.
            Log.SaveAs(GetType(), "Save【GUID】:" + guid);
            //获取本地ip
            string ip = GetLocalIp();
            //保存用户最近一次登录记录
            return serviceV8.SaveLoginRecord(tid, loginName, guid, ip);
        }

        /// <summary>
        /// 获取本地IP地址
        /// </summary>
        /// <returns></returns>
        string GetLocalIp()
        {
            // Returned as an empty string when the host lists no IPv4 address.
            string strIp = string.Empty;
            string name = Dns.GetHostName();
            IPAddress[] ipadrlist = Dns.GetHostEntry(name).AddressList;
            foreach (IPAddress ipa in ipadrlist)
            {
                // InterNetwork is the IPv4 family; the loop never breaks, so with several IPv4
                // addresses the last one listed wins.
                if (ipa.AddressFamily.ToString() == "InterNetwork")
                {
                    strIp = ipa.ToString();
                }
            }
            return strIp;
        }

        #region 获取下一学期

        public Json_FindScheduleTerm GetNextTerms(string version, string token)
        {
            return serviceV8.FindTermInfo(version, token);
        }

        #endregion
    }
}
