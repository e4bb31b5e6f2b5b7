/*
 * Signs users in against a remote service and keeps local login, server-address and schema-update
 * records in step with the result. Login first applies any pending schema update SQL and then
 * either returns a fixed user in dummy-data mode or calls the server through the shared
 * ServiceDataSync. After a successful server reply it rewrites the stored login history and saves
 * the user and server URL. The other public methods read that stored history, test the server or
 * network connection, and run update SQL, mostly through ILoginInfoService resolved from SimpleIoc
 * on each call.
 */
using GalaSoft.MvvmLight.Ioc;
using Log = CommonHelper;
using System;
using System.Collections.ObjectModel;
using RenbeZo.Dao;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Bit flags that InternetGetConnectedState sets in its output argument; GetConnectedState
        /// tests each one separately.
        /// </summary>
        const int INTERNET_CONNECTION_MODEM = 1;
        const int INTERNET_CONNECTION_LAN = 2;
        const int INTERNET_CONNECTION_PROXY = 4;
        const int INTERNET_CONNECTION_MODEM_BUSY = 8;

        /// <summary>
        /// WinINet call that returns whether the machine has a connection and fills dwFlag with the
        /// connection-type bits.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// Server client built once per LoginService, over the global SQLite helper instance, and
        /// used only by Login.
        /// </summary>
        private ServiceDataSync serviceDataSync;
        public LoginService()
        {
            serviceDataSync = new ServiceDataSync(RenbeZo.Global.SQLiteDBHelper.Instance);
        }

        /// <summary>
        /// The result is returned on server rejection; success returns only after the history row,
        /// user info and service URL are all saved, otherwise an exception is thrown.
        /// </summary>
        public UserLoginResult Login(string loginName, string loginPass, bool isAutoLogin)
        {
            UserLoginResult result = new UserLoginResult();
            try
            {
                // Pending schema updates run before any login path; if this throws, the error is
                // logged and login continues regardless, and the later steps overwrite Result and
                // Reason.
                ExecuteUpdateSql();
            }
            catch (Exception ex)
            {
                result.Result = false;
                result.Reason = "系统内部错误";
                Log.Log.SaveAs(this.GetType(), "执行更新SQL失败,请检查配置文件是否正常", ex);
            }
            // Dummy-data mode skips the server and all local writes and returns a user carrying
            // only a fixed id.
            if (CommonConst.IsDummyData)
            {
                result.Result = true;
                result.User = new SysUserInfo() { M_ID = "7b2c1a01-1416-4b03-9b71-0594f94b89e4" };
                return result;
            }

            Log.Log.SaveAs(this.GetType(), "#Login#" + loginName + ",url=" + CommonConst.Url, null);
            Json_LoginResult json_result = serviceDataSync.GetLoginInfo(loginName, loginPass, CommonConst.Version);

            // A null reply from the server is reported as a wrong name or password.
            if (json_result == null)
            {
                result.Result = false;
                result.Reason = "登录失败，账号或密码错误！";
                return result;
            }
            // Only a status of "1" counts as success; the server message, with colons removed,
            // becomes Reason in both cases.
            result.Result = json_result.status == "1";
            result.Reason = json_result.message.Replace(":", "");
            if (result.Result == false)
            {
                return result;
            }
            // The user is copied field by field from the reply's loginInfo; userType is converted
            // to an int.
            result.User = new SysUserInfo();
            result.User.M_ID = json_result.result.loginInfo.userId;
            result.User.M_Name = json_result.result.loginInfo.userName;
            result.User.M_Type = Convert.ToInt32(json_result.result.loginInfo.userType);
            result.User.M_Number = json_result.result.loginInfo.userNum;
            result.User.M_Token = json_result.result.loginInfo.token;
            if (result.Result == false)
            {
                return result;
            }

            // Any stored record for these credentials is removed first, so the insert below writes
            // a fresh row.
            UserInfoDao.DeleteByLogin(loginName, loginPass);

            int i = -1;
            i = UserInfoDao.InsertUserHistory(loginName, loginPass, result.User.M_ID, isAutoLogin);

            // Only a positive count from the insert leads on to saving user info and then the
            // service URL.
            if (i > 0)
            {
                ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();
                if (loginInfoService.SaveUserInfo(new UserInfo()
                {
                    IsAutoLogin = isAutoLogin,
                    LoginName = loginName,
                    LoginPass = loginPass,
                    UserId = result.User.M_ID,
                    LoginTime = DateTime.Now
                }))
                {
                    if (loginInfoService.SaveService(CommonConst.Url))
                    {
                        return result;
                    }
                }
            }
            // Reached when the insert count is not positive or either save returns false.
            throw new Exception("登录历史插入失败");
        }

        /// <summary>
        /// 检查与服务器的连接是否畅通
        /// </summary>
        /// <returns></returns>
        public bool CheckLogin(string testUrl)
        {
            // Returns true whenever UserAuthenticate returns without throwing, so failure reaches
            // the caller only as an exception.
            ServiceV8 serv = new ServiceV8();
            serv.UserAuthenticate(testUrl);

            return true;
        }

        /// <summary>
        /// 查询登录历史信息
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<UserInfo> SearchHistory()
        {
            // In dummy-data mode the history is a single entry taken from ILoadDataService instead
            // of the stored records.
            if (CommonConst.IsDummyData)
            {
                ILoadDataService loadDataService = SimpleIoc.Default.GetInstance<ILoadDataService>();
                UserInfo item = loadDataService.GetUserLoginInfo();

                return new ObservableCollection<UserInfo>()
                {
                    item
                };
            }

            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();
            ObservableCollection<UserInfo> result = new ObservableCollection<UserInfo>();
            // Entries are copied into a new ObservableCollection so callers get a collection they
            // can bind to.
            foreach (UserInfo item in loginInfoService.SearchUserHistory())
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 查询IP地址登录历史
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<ServiceInfo> SearchServiceHistory()
        {
            // Same copy pattern as SearchHistory, over stored server addresses, with no dummy-data
            // branch.
            ObservableCollection<ServiceInfo> result = new ObservableCollection<ServiceInfo>();
            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();
            foreach (ServiceInfo item in loginInfoService.SearchServiceHistory())
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// 保存Service的IP地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool SaveService(string url)
        {
            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();

            return loginInfoService.SaveService(url);
        }

        /// <summary>
        /// 获取网络连接方式
        /// </summary>
        /// <returns></returns>
        public bool GetConnectedState(out string remarks)
        {
            remarks = "";
            bool result = false;
            int desc = 0;
            string r = "";
            // When not connected, remarks is set and the flag bits are ignored.
            if (InternetGetConnectedState(ref desc, 0) == false)
            {
                result = false;
                remarks = "未联网！";
            }
            else
            {
                // Each set bit adds one line; for example desc = 6 (LAN 2 + proxy 4) yields the
                // network-card and proxy lines, and a connection with no known bits returns true
                // with empty remarks.
                if ((desc & INTERNET_CONNECTION_MODEM) != 0)
                {
                    r += " 采用调治解调器上网 \n";
                }
                if ((desc & INTERNET_CONNECTION_LAN) != 0)
                {
                    r += " 采用网卡上网  \n";
                }
                if ((desc & INTERNET_CONNECTION_PROXY) != 0)
                {
                    r += " 采用代理上网  \n";
                }
                if ((desc & INTERNET_CONNECTION_MODEM_BUSY) != 0)
                {
                    r += " MODEM被其他非INTERNET连接占用  \n";
                }
                result = true;
                remarks = r;
            }
            return result;
        }

        /// <summary>
        /// 查询上次登录成功的Url
        /// </summary>
        /// <returns></returns>
        public string SearchLastService()
        {
            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();
            return loginInfoService.SearchLastService();
        }

        /// <summary>
        /// Any exception from the lookup is turned into a null return.
        /// </summary>
        public string GetUserIdFromDb(string loginName)
        {
            try
            {
                return UserInfoDao.GetUserId(loginName);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 执行数据库更新SQL
        /// </summary>
        /// <returns></returns>
        public bool ExecuteUpdateSql()
        {
            // When no update is pending, this reports success without touching the database.
            if (!UpdateDao.IsUpdate())
            {
                return true;
            }
            var sqls = UpdateDao.Search();
            // Statements run in the order returned; the first failure returns false and leaves the
            // pending updates undeleted.
            foreach (var sql in sqls)
            {
                if (!ExecuteSql(sql))
                {
                    return false;
                }
            }
            // Pending updates are cleared only after every statement succeeded.
            UpdateDao.Delete();
            return true;
        }

        /// <summary>
        /// 执行指定SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool ExecuteSql(UpdateSql sql)
        {
            // ADD is skipped as already done when the object exists, and DELETE when it is already
            // gone; both count as success.
            if (sql.OperateType == OperateTypeEnum.ADD)
            {
                if (UpdateDao.IsExists(sql.ObjectType, sql.ObjectName, sql.TableName))
                {
                    return true;
                }
            }
            else if (sql.OperateType == OperateTypeEnum.DELETE)
            {
                if (!UpdateDao.IsExists(sql.ObjectType, sql.ObjectName, sql.TableName))
                {
                    return true;
                }
            }
            else if (sql.OperateType == OperateTypeEnum.MODIFY)
            {
                // MODIFY needs the object to exist, otherwise it fails without executing.
                if (!UpdateDao.IsExists(sql.ObjectType, sql.ObjectName, sql.TableName))
                {
                    return false;
                }
            }
            // Reached by ADD on a missing object, DELETE or MODIFY on an existing one, and any
            // other operate type unconditionally.
            UpdateDao.Execute(sql.Sql);
            return true;
        }

    }
}
