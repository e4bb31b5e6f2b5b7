/*
 * Drives the login window through UserLoginObject: the constructor wires commands and handles the
 * update check's verdict, Init loads history and the last server and asks for that check, and
 * Login calls the service on a worker thread, then starts RenbeZo.exe. Worker results return to
 * the UI thread through DispatcherHelper, and the static CommonConst.Url follows the chosen
 * server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Models.Enums;
using V8PKLoginTool.IServices;
using V8PKLoginTool.Model;
using V8PKLoginTool.Models;

namespace V8PKLoginTool.ViewModel
{
    /// <summary>
    /// 登录：账号登录后启动RenbeZo，服务地址的测试与保存，登录历史与自动登录
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private readonly ILoginService mLoginService;
        private readonly ILoginInfoService mLoginInfoService;

        /// <summary>
        /// Created inline so RegisterEvent, called from the constructor, has an object to attach
        /// commands to; an object assigned later through the setter lacks those commands unless
        /// they are set again.
        /// </summary>
        private UserLoginObject mUserLoginObject = new UserLoginObject();
        public UserLoginObject UserLoginObject
        {
            get { return mUserLoginObject; }
            set
            {
                if (mUserLoginObject == value)
                    return;
                mUserLoginObject = value;
                RaisePropertyChanged("UserLoginObject");
            }
        }

        public LoginViewModel(ILoginService loginService, ILoginInfoService loginInfoService)
        {
            mLoginService = loginService;
            mLoginInfoService = loginInfoService;
            RegisterEvent();
            // The login-time update check answers here: null lets the login go on, a string tells why not.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.DORMERIX_UpdateLoginButton, m =>
            {
                if (m != null)
                {
                    UserLoginObject.CanLogin = false;
                    // Disabled, not logging in: the label stays the one the window starts with.
                    UserLoginObject.LoginText = "登  录";
                    ShowLoginResult(m, false);
                    return;
                }
                UserLoginObject.CanLogin = true;
                UserLoginObject.LoginResult = string.Empty;
                // LoginUser is the history entry Init selected or the user's later choice, so a
                // remembered auto-login user is logged in as soon as the check passes.
                if (UserLoginObject.LoginUser.IsAutoLogin)
                    Login();
            });
        }

        public void RegisterEvent()
        {
            UserLoginObject.InitCommand = new RelayCommand(Init);
            UserLoginObject.LoginCommand = new RelayCommand(Login);
            UserLoginObject.SetServiceCommand = new RelayCommand(() => ShowService(true));
            UserLoginObject.CancelCommand = new RelayCommand(() => ShowService(false));
            UserLoginObject.TestCommand = new RelayCommand(TestService);
            UserLoginObject.SaveCommand = new RelayCommand(SaveService);
            UserLoginObject.LoginUrlhelperICommand = new RelayCommand(() => Messenger.Default.Send(true, MessengerTokenEnum.LoginUrlEdit));
            // Editing the address clears the last test or save message, which would otherwise
            // describe a different address.
            UserLoginObject.ServiceChangedCommand = new RelayCommand(() => UserLoginObject.ServiceResult = string.Empty);
            UserLoginObject.ServiceSelectedCommand = new RelayCommand(() =>
            {
                if (UserLoginObject.SelectedServiceInfo != null)
                    UserLoginObject.ServiceUrl = UserLoginObject.SelectedServiceInfo.UseUrl;
            });
        }

        /// <summary>
        /// 读取登录历史与上次的服务地址，然后做登录时的升级检测
        /// </summary>
        private void Init()
        {
            // Started with False (注销 in RenbeZo): the last user is filled in, not logged in again.
            if (CommonHelper.CommonConst.IsExternalStartEXE && !CommonHelper.CommonConst.ExternalSelectedType)
                mLoginInfoService.CancelAutoLogin();
            UserLoginObject.UserLoginHistory = mLoginService.SearchHistory();
            UserLoginObject.ServiceHistory = mLoginService.SearchServiceHistory();
            // The chained assignment gives the static CommonConst.Url and the bound ServiceUrl the
            // same saved address, which LoginRenbeZo later passes on.
            UserLoginObject.ServiceUrl = CommonHelper.CommonConst.Url = mLoginService.SearchLastService();
            if (UserLoginObject.UserLoginHistory.Any())
                UserLoginObject.LoginUser = UserLoginObject.UserLoginHistory[0];
            // Sent last, after the address is loaded; the verdict returns through the
            // constructor's handler and sets CanLogin.
            Messenger.Default.Send(true, MessengerTokenEnum.CheckUpdate);
        }

        private void Login()
        {
            // CanLogin is cleared before the worker starts and restored only in the UI callback,
            // so it covers the whole request.
            UserLoginObject.CanLogin = false;
            UserLoginObject.IsShowLoading = true;
            Task.Factory.StartNew(() =>
            {
                string args = LoginRenbeZo();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    UserLoginObject.IsShowLoading = false;
                    UserLoginObject.CanLogin = true;
                    // Arguments exist only on success, so a failed login restores the controls
                    // without starting RenbeZo.
                    if (args != null)
                        StartRenbeZo(args);
                });
            });
        }

        /// <summary>
        /// 登录；成功时返回RenbeZo的启动参数 name,password,url,version，失败时返回null
        /// </summary>
        public string LoginRenbeZo()
        {
            UserInfo user = UserLoginObject.LoginUser;
            UserLoginResult result;
            // Service exceptions are logged and replaced by a failed result with a fixed message
            // about the address.
            try
            {
                result = mLoginService.Login(user.LoginName, user.LoginPass, user.IsAutoLogin, user.IsV8PKlogin);
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "登录失败", ex);
                result = new UserLoginResult() { Result = false, Reason = "登录失败，请检查服务地址" };
            }
            ShowLoginResult(result.Reason, result.Result);
            if (!result.Result)
                return null;
            // Example: name "a", password "b", url "u", version "1.0" yields "a,b,u,1.0", joined
            // in that order.
            return string.Join(",", user.LoginName, user.LoginPass, CommonHelper.CommonConst.Url, CommonHelper.CommonConst.ShowVersion);
        }

        /// <summary>
        /// 启动子目录App下的RenbeZo.exe并关闭登录窗口
        /// </summary>
        private void StartRenbeZo(string args)
        {
            string dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App"));
            try
            {
                // The whole list is wrapped in one pair of quotes so RenbeZo receives it as a
                // single argument, with App as its working directory.
                Process.Start(new ProcessStartInfo(Path.Combine(dir, "RenbeZo.exe"), "\"" + args + "\"") { WorkingDirectory = dir });
                // Sent only after Process.Start returns without throwing, so a failed start keeps
                // the window open and shows the error instead.
                Messenger.Default.Send(true, "UserLogin");
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "启动RenbeZo失败", ex);
                ShowLoginResult("启动RenbeZo失败：" + ex.Message, false);
            }
        }

        /// <summary>
        /// Shared by the login, launch and update-check paths to show one message line coloured for
        /// success or failure.
        /// </summary>
        private void ShowLoginResult(string reason, bool result)
        {
            UserLoginObject.LoginResult = reason;
            UserLoginObject.LoginResultColor = result ? "Green" : "Red";
        }

        private void ShowService(bool isShow)
        {
            UserLoginObject.IsShowService = isShow;
            UserLoginObject.IsShowLogin = !isShow;
        }

        private void TestService()
        {
            // Copied before the worker starts, so editing during the test does not change the
            // address tested.
            string url = UserLoginObject.ServiceUrl;
            UserLoginObject.CanTest = false;
            Task.Factory.StartNew(() =>
            {
                bool result;
                try
                {
                    // An exception counts as a failed test, the same as a false answer.
                    result = mLoginService.CheckLogin(url);
                }
                catch (Exception ex)
                {
                    Log.SaveAs(GetType(), "服务地址测试失败", ex);
                    result = false;
                }
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    UserLoginObject.CanTest = true;
                    UserLoginObject.ServiceResult = result ? "连接成功" : "连接失败";
                    UserLoginObject.ServiceResultColor = result ? "Green" : "Red";
                });
            });
        }

        /// <summary>
        /// 保存服务地址，用它做升级检测
        /// </summary>
        private void SaveService()
        {
            // Saved on the UI thread, unlike the test; on failure the panel stays open and
            // CommonConst.Url keeps its previous address.
            if (!mLoginService.SaveService(UserLoginObject.ServiceUrl))
            {
                UserLoginObject.ServiceResult = "保存失败";
                UserLoginObject.ServiceResultColor = "Red";
                return;
            }
            CommonHelper.CommonConst.Url = UserLoginObject.ServiceUrl;
            UserLoginObject.ServiceHistory = mLoginService.SearchServiceHistory();
            ShowService(false);
            // A new check runs through the same handler as in Init, so its verdict can change
            // CanLogin for the newly saved server.
            Messenger.Default.Send(true, MessengerTokenEnum.CheckUpdate);
        }
    }
}
