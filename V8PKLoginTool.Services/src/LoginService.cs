/*
 * Serves the login screen: it reads history through ILoginInfoService, resolved from
 * SimpleIoc.Default on every call, and copies it into ObservableCollections. It also runs remote
 * login through ServiceV8 and maps the reply into a UserLoginResult. After a successful login it
 * saves the user record and then CommonConst.Url; if either save fails it throws instead of
 * returning. ILoginInfoService must be registered in SimpleIoc.Default before any of these methods
 * is called.
 */
using System;
using V8PKLoginTool.IServices;
using GalaSoft.MvvmLight.Ioc;
using V8PKLoginTool.ServiceClient;
using System.Collections.ObjectModel;
using V8PKLoginTool.Models;
using CommonHelper;

namespace V8PKLoginTool.Services
{
    public class LoginService : ILoginService
    {


        public ObservableCollection<Models.UserInfo> SearchHistory()
        {
            // SearchUserHistory catches its own errors, so this yields an empty collection rather
            // than an exception when the file is missing or broken.
            var loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();

            ObservableCollection<Models.UserInfo> result = new ObservableCollection<Models.UserInfo>();
            foreach (var tmpUser in loginInfoService.SearchUserHistory())
            {
                result.Add(tmpUser);
            }

            return result;
        }

        public string SearchLastService()
        {
            return SimpleIoc.Default.GetInstance<ILoginInfoService>().SearchLastService();
        }

        public ObservableCollection<ServiceInfo> SearchServiceHistory()
        {
            var loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();

            ObservableCollection<Models.ServiceInfo> result = new ObservableCollection<Models.ServiceInfo>();
            foreach (var tmpServer in loginInfoService.SearchServiceHistory())
            {
                result.Add(tmpServer);
            }

            return result;
        }

        /// <summary>
        /// 验证登录服务器地址是否正确
        /// </summary>
        public bool CheckLogin(string testUrl)
        {
            // Any exception from UserAuthenticate reaches the caller; otherwise the result is
            // true.
            ServiceV8 serviceV8 = new ServiceV8();
            serviceV8.UserAuthenticate(testUrl);
                       
            return true;
        }

        /// <summary>
        /// 保存服务端地址
        /// </summary>
        public bool SaveService(string url)
        {
            return SimpleIoc.Default.GetInstance<ILoginInfoService>().SaveService(url);
        }

        /// <summary>
        /// 进行登录验证
        /// </summary>
        /// <returns></returns>
        public UserLoginResult Login(string loginName, string loginPass, bool isAutoLogin, bool isSelectRenbeZo)
        {
            UserLoginResult loginResult = new UserLoginResult();

            ServiceV8 serviceV8 = new ServiceV8();
            serviceV8.UserAuthenticate(null);
            var result = serviceV8.Login(loginName, loginPass, CommonConst.Version);

            // Rewrites one specific server message; the null test guards this check because it
            // runs before the null branch below.
            if (result != null && result.message == ":您输入的密码和登录账号不匹配，请重新输入！")
            {
                result.message = "登录失败，账号或密码错误！";
            }

            if (result == null)
            {
                loginResult.Result = false;
                loginResult.Reason = "登录失败，账号或密码错误！";
                return loginResult;
            }
            // Only status "1" counts as success; every other status returns the server message
            // with all colons removed, e.g. ":a:b" becomes "ab".
            loginResult.Result = result.status == "1";
            loginResult.Reason = result.message.Replace(":", "");

            if (!loginResult.Result)
            {
                return loginResult;
            }

            //登录服务端返回的用户信息
            loginResult.User = new SysUserInfo();
            loginResult.User.M_ID = result.result.loginInfo.userId;
            loginResult.User.M_Name = result.result.loginInfo.userName;
            // Convert.ToInt32 throws if userType cannot be converted, and that exception is not
            // caught here.
            loginResult.User.M_Type = Convert.ToInt32(result.result.loginInfo.userType);
            loginResult.User.M_Number = result.result.loginInfo.userNum;
            loginResult.User.M_Token = result.result.loginInfo.token;

            if (!loginResult.Result)
            {
                return loginResult;
            }

            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();

            // The password is passed in plain form and encoded inside SaveUserInfo; because of ||,
            // SaveService runs only after SaveUserInfo succeeds.
            if (!loginInfoService.SaveUserInfo(new UserInfo()
            {
                IsAutoLogin = isAutoLogin,
                LoginName = loginName,
                LoginPass = loginPass,
                UserId = loginResult.User.M_ID,
                LoginTime = DateTime.Now,
                IsV8PKlogin = isSelectRenbeZo
            })
            || !loginInfoService.SaveService(CommonConst.Url))
            {
                // Thrown after the server has already accepted the login, so the caller gets an
                // exception instead of the successful result.
                throw new Exception("登录历史插入失败");
            }
            else
            {
                return loginResult;
            }
        }
        /// <summary>
         /// 进行登录验证
         /// </summary>
         /// <returns></returns>
        public UserLoginResult ZWZXLogin(string loginName, string loginPass, bool isAutoLogin, bool isSelectRenbeZo)
         {
             // Same flow as Login but calls ZWZXLogin on the client and does not rewrite the
             // mismatch message, so the server's text is only stripped of colons.
             ServiceV8 serviceV8 = new ServiceV8();
             serviceV8.UserAuthenticate(null);

             UserLoginResult loginResult = new UserLoginResult();

             var result = serviceV8.ZWZXLogin(loginName, loginPass, CommonConst.Version);
             if (result == null)
             {
                 loginResult.Result = false;
                 loginResult.Reason = "登录失败，账号或密码错误！";
                 return loginResult;
             }
             // Success again means status "1"; on failure the server message is returned without
             // any user data.
             loginResult.Result = result.status == "1";
             loginResult.Reason = result.message.Replace(":", "");

             if (!loginResult.Result)
             {
                 return loginResult;
             }

             //登录服务端返回的用户信息
             loginResult.User = new SysUserInfo();
             loginResult.User.M_ID = result.result.loginInfo.userId;
             loginResult.User.M_Name = result.result.loginInfo.userName;
             loginResult.User.M_Type = Convert.ToInt32(result.result.loginInfo.userType);
             loginResult.User.M_Number = result.result.loginInfo.userNum;
             loginResult.User.M_Token = result.result.loginInfo.token;

             if (!loginResult.Result)
             {
                 return loginResult;
             }

             ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();

             // Saves the same history as Login, so both login paths overwrite the single stored
             // user record and refresh CommonConst.Url in the server list.
             if (!loginInfoService.SaveUserInfo(new UserInfo()
             {
                 IsAutoLogin = isAutoLogin,
                 LoginName = loginName,
                 LoginPass = loginPass,
                 UserId = loginResult.User.M_ID,
                 LoginTime = DateTime.Now,
                 IsV8PKlogin = isSelectRenbeZo
             })
             || !loginInfoService.SaveService(CommonConst.Url))
             {
                 throw new Exception("登录历史插入失败");
             }
             else
             {
                 return loginResult;
             }         
         }
    }
}
