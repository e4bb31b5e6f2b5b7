/*
 * Drives the login screen. Init loads the history and the last server address and requests an
 * update check. The reply, on DORMERIX_UpdateLoginButton, either blocks login with a reason or
 * enables it, and for an external start or auto login it logs in at once. Login calls the service
 * on a thread-pool thread and shows the outcome in green or red. On success it stores the user id
 * and the cached user, then announces the login and asks for term selection on the UI thread. The
 * service panel tests an address before saving it and requesting a new check.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Threading;
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.ViewObject;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 登录界面：账号登录、服务地址的测试与保存、登录历史与自动登录
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private readonly ILoginService mLoginService;
        private readonly ILoginInfoService mLoginInfoService;

        private UserLoginObject mViewObject = new UserLoginObject();
        /// <summary>
        /// The change is raised only when the reference differs, so assigning the same object does
        /// nothing.
        /// </summary>
        public UserLoginObject ViewObject
        {
            get { return this.mViewObject; }
            set
            {
                if (this.mViewObject == value) { return; }
                this.mViewObject = value;
                RaisePropertyChanged("ViewObject");
            }
        }

        /// <summary>
        /// Commands are created at construction. The update-check registration is never removed
        /// here, so every later reply runs the handler again, for example after a service address
        /// is saved.
        /// </summary>
        public LoginViewModel(ILoginService loginService, ILoginInfoService loginInfoService)
        {
            mLoginService = loginService;
            mLoginInfoService = loginInfoService;
            RegisterEvent();
            // 登录时的升级检测应答：null 可登录（外部启动或自动登录随即登录），字符串为不能登录的原因
            Messenger.Default.Register<string>(this, MessengerTokenEnum.DORMERIX_UpdateLoginButton, m =>
            {
                if (m != null)
                {
                    // 不能登录：登录按钮不可用（文字仍为登录），外部启动的隐藏登录界面带原因显示
                    ViewObject.CanLogin = false;
                    ViewObject.LoginText = "登  录";
                    ShowLoginResult(m, false);
                    EndExternalStart();
                    return;
                }
                // A null reply also clears any earlier result text before a login is attempted.
                ViewObject.CanLogin = true;
                ViewObject.LoginResult = string.Empty;
                // External start takes precedence over the remembered auto-login user; with
                // neither, the user must press the login button.
                if (CommonConst.IsExternalStartEXE)
                    Login(CommonConst.ExternalLoginName, CommonConst.ExternalLoginPassWord, false);
                else if (ViewObject.LoginUser.IsAutoLogin)
                    Login(ViewObject.LoginUser.LoginName, ViewObject.LoginUser.LoginPass, true);
            });
        }

        private void RegisterEvent()
        {
            ViewObject.InitCommand = new RelayCommand(Init);
            ViewObject.LoginCommand = new RelayCommand(() => Login(ViewObject.LoginUser.LoginName, ViewObject.LoginUser.LoginPass, ViewObject.LoginUser.IsAutoLogin));
            ViewObject.SetServiceCommand = new RelayCommand(() => ShowService(true));
            // The help command reuses the same command instance, so both open the service panel.
            ViewObject.LoginUrlhelperICommand = ViewObject.SetServiceCommand;
            ViewObject.CancelCommand = new RelayCommand(() => ShowService(false));
            ViewObject.TestCommand = new RelayCommand(() => TestService(ViewObject.ServiceUrl));
            ViewObject.SaveCommand = new RelayCommand(SaveService);
            // Test is enabled only while the address text is non-empty.
            ViewObject.ServiceChangedCommand = new RelayCommand(() => ViewObject.CanTest = !string.IsNullOrEmpty(ViewObject.ServiceUrl));
            // Picking a history entry copies its UseUrl into the address box; a null selection
            // leaves the box unchanged.
            ViewObject.ServiceSelectedCommand = new RelayCommand(() =>
            {
                if (ViewObject.SelectedServiceInfo != null)
                    ViewObject.ServiceUrl = ViewObject.SelectedServiceInfo.UseUrl;
            });
        }

        /// <summary>
        /// 读取登录历史与上次的服务地址，并做登录时的升级检测
        /// </summary>
        public void Init()
        {
            // A missing title key in appSettings yields null.
            ViewObject.Title = ConfigurationManager.AppSettings["title"];
            ViewObject.UserLoginHistory = mLoginService.SearchHistory();
            ViewObject.ServiceHistory = mLoginService.SearchServiceHistory();
            // An address already in CommonConst.Url, for example one saved earlier, wins over the
            // stored last address.
            if (string.IsNullOrEmpty(CommonConst.Url))
                CommonConst.Url = mLoginService.SearchLastService();
            ViewObject.ServiceUrl = CommonConst.Url;
            // The first history entry is taken as the most recent user; an empty history keeps the
            // current LoginUser.
            UserInfo last = ViewObject.UserLoginHistory.FirstOrDefault();
            if (last != null)
                ViewObject.LoginUser = last;
            // The answer to this request arrives on DORMERIX_UpdateLoginButton and is handled by
            // the constructor's registration.
            Messenger.Default.Send(true, MessengerTokenEnum.DetectionUpdate);
        }

        /// <summary>
        /// 登录：成功后缓存用户，关闭登录界面并打开学期选择
        /// </summary>
        public void Login(string loginName, string loginPass, bool isAutoLogin)
        {
            // This check runs before the button is disabled, so the form stays usable after the
            // message.
            if (string.IsNullOrEmpty(loginName) || string.IsNullOrEmpty(loginPass))
            {
                ShowLoginResult("请输入账号和密码", false);
                return;
            }
            // The button stays disabled and loading stays shown until the worker finishes, so a
            // second login cannot start meanwhile.
            ViewObject.CanLogin = false;
            ViewObject.IsShowLoading = true;
            // The service call runs on a thread-pool thread. The ViewObject properties below are
            // set from that thread, and only the two messages are marshalled to the UI thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                UserLoginResult result;
                try
                {
                    result = mLoginService.Login(loginName, loginPass, isAutoLogin);
                }
                catch (Exception ex)
                {
                    // Any exception becomes a failed result with a fixed reason, so the code below
                    // always has a result to show.
                    Log.SaveAs(GetType(), "登录失败", ex);
                    result = new UserLoginResult() { Result = false, Reason = "登录失败，请检查服务地址" };
                }
                ViewObject.IsShowLoading = false;
                ViewObject.CanLogin = true;
                ShowLoginResult(result.Reason, result.Result);
                // On failure an external start is ended, so its hidden login window appears with
                // the reason.
                if (!result.Result)
                {
                    EndExternalStart();
                    return;
                }
                // The user id goes into CommonConst and the user object into the memory cache
                // under the key user, both before the UI messages are posted.
                CommonConst.UserId = result.User.M_ID;
                MemoryCacheHelper.Default.Add("user", result.User);
                // CheckBeginInvokeOnUI queues the sends on the UI thread because this code runs on
                // a worker.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<bool>(true, "UserLogin");
                    Messenger.Default.Send<string>(null, "OpenTermSelect");
                });
            });
        }

        /// <summary>
        /// 外部启动未能登录：结束外部启动，显示隐藏的登录界面与原因
        /// </summary>
        private static void EndExternalStart()
        {
            // A normal start does nothing here. The flag is cleared first, so a later failure does
            // not send ShowLoginView again.
            if (!CommonConst.IsExternalStartEXE)
                return;
            CommonConst.IsExternalStartEXE = false;
            Messenger.Default.Send(true, "ShowLoginView");
        }

        private void ShowLoginResult(string reason, bool result)
        {
            ViewObject.LoginResult = reason;
            // The colour is passed as the name Green for success and Red otherwise.
            ViewObject.LoginResultColor = result ? "Green" : "Red";
        }

        /// <summary>
        /// The service panel and the login panel are mutually exclusive: showing one hides the
        /// other.
        /// </summary>
        private void ShowService(bool isShow)
        {
            ViewObject.IsShowService = isShow;
            ViewObject.IsShowLogin = !isShow;
        }

        /// <summary>
        /// 测试服务地址是否可用
        /// </summary>
        public bool TestService(string url)
        {
            // An exception from CheckLogin counts as a failed connection; either outcome is shown
            // as text and colour and returned.
            bool result;
            try
            {
                result = mLoginService.CheckLogin(url);
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "服务地址测试失败", ex);
                result = false;
            }
            ViewObject.ServiceResult = result ? "连接成功" : "连接失败";
            ViewObject.ServiceResultColor = result ? "Green" : "Red";
            return result;
        }

        private void SaveService()
        {
            // Saving needs a passing test first. If the test or the save fails, the global
            // address, the history and the open panel stay as they are.
            if (!TestService(ViewObject.ServiceUrl) || !mLoginService.SaveService(ViewObject.ServiceUrl))
                return;
            // The global address changes only after a successful save, then the history is
            // reloaded and the panel closes.
            CommonConst.Url = ViewObject.ServiceUrl;
            ViewObject.ServiceHistory = mLoginService.SearchServiceHistory();
            ShowService(false);
            // A new address triggers the update check again, and its reply re-enables or blocks
            // login.
            Messenger.Default.Send(true, MessengerTokenEnum.DetectionUpdate);
        }
    }
}
