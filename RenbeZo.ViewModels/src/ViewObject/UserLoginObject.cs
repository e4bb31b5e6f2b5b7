/*
 * Holds the bindable state for a login window that also has a service-address panel: which panel
 * is shown, the login user and the histories, result messages and their colors, and the enable
 * flags for logging in and testing. Setters skip unchanged values and raise PropertyChanged. The
 * exception is CanLogin, which also switches LoginText between an idle and an in-progress label.
 * The commands for login, test, save and the rest are set by the code that owns this object, and
 * that code drives the state changes through these properties.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using RenbeZo.Models;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// 用户登陆
    /// </summary>
    public class UserLoginObject : ViewModelBase
    {
        /// <summary>
        /// The login panel starts shown, while the service and loading panels start hidden. Nothing
        /// here keeps the three flags mutually exclusive.
        /// </summary>
        private bool mIsShowLogin = true;
        /// <summary>
        /// 登录是否显示
        /// </summary>
        public bool IsShowLogin
        {
            get { return this.mIsShowLogin; }
            set
            {
                if (this.mIsShowLogin == value)
                    return;

                mIsShowLogin = value;
                RaisePropertyChanged("IsShowLogin");
            }
        }

        private bool mIsShowService = false;
        /// <summary>
        /// 服务是否显示
        /// </summary>
        public bool IsShowService
        {
            get { return this.mIsShowService; }
            set {
                if (this.mIsShowService == value)
                    return;

                mIsShowService = value;
                RaisePropertyChanged("IsShowService");
            }
        }
        private bool mIsShowLoading = false;

        /// <summary>
        /// 加载是否显示
        /// </summary>
        public bool IsShowLoading
        {
            get { return this.mIsShowLoading; }
            set {
                if (this.mIsShowLoading == value)
                    return;

                mIsShowLoading = value;
                RaisePropertyChanged("IsShowLoading");
            }
        }
        /// <summary>
        /// Both result colors start as the color name "Green". They are plain strings, so the view
        /// must convert them.
        /// </summary>
        private string mLoginResultColor = "Green";
        /// <summary>
        /// 登录结果颜色
        /// </summary>
        public string LoginResultColor
        {
            get { return mLoginResultColor; }
            set
            {
                if (mLoginResultColor == value)
                    return;

                mLoginResultColor = value;
                RaisePropertyChanged("LoginResultColor");
            }
        }
        private string mServiceResultColor = "Green";
        /// <summary>
        /// 服务端测试结果颜色
        /// </summary>
        public string ServiceResultColor
        {
            get { return mServiceResultColor; }
            set
            {
                if (mServiceResultColor == value)
                    return;

                mServiceResultColor = value;
                RaisePropertyChanged("ServiceResultColor");
            }
        }
        /// <summary>
        /// Both history collections start null, so bound lists stay empty until a collection is
        /// assigned.
        /// </summary>
        private ObservableCollection<UserInfo> mUserLoginHistory;
        /// <summary>
        /// 用户登陆历史
        /// </summary>
        public ObservableCollection<UserInfo> UserLoginHistory
        {
            get { return this.mUserLoginHistory; }
            set
            {
                if (this.mUserLoginHistory == value)
                    return;

                mUserLoginHistory = value;
                RaisePropertyChanged("UserLoginHistory");
            }
        }
        private ObservableCollection<ServiceInfo> mServiceHistory;
        /// <summary>
        /// 服务历史
        /// </summary>
        public ObservableCollection<ServiceInfo> ServiceHistory
        {
            get { return this.mServiceHistory; }
            set
            {
                if (this.mServiceHistory == value)
                    return;

                mServiceHistory = value;
                RaisePropertyChanged("ServiceHistory");
            }
        }
        /// <summary>
        /// LoginResult starts as string.Empty, not null, so a bound text starts blank.
        /// </summary>
        private string mLoginResult = string.Empty;
        /// <summary>
        /// 用户登陆结果
        /// </summary>
        public string LoginResult
        {
            get { return this.mLoginResult; }
            set
            {
                if (this.mLoginResult == value)
                    return;

                mLoginResult = value;
                RaisePropertyChanged("LoginResult");
            }
        }
        /// <summary>
        /// Starts as a new UserInfo, so input fields bound to its members have an object to write
        /// to before any history entry is chosen.
        /// </summary>
        private UserInfo mLoginUser = new UserInfo();
        /// <summary>
        /// 登陆用户
        /// </summary>
        public UserInfo LoginUser
        {
            get { return this.mLoginUser; }
            set
            {
                if (this.mLoginUser == value)
                    return;

                mLoginUser = value;
                RaisePropertyChanged("LoginUser");
            }
        }
        /// <summary>
        /// ServiceResult pairs with ServiceResultColor, but the two are set separately.
        /// </summary>
        private string mServiceResult = string.Empty;
        /// <summary>
        /// 服务测试结果
        /// </summary>
        public string ServiceResult
        {
            get { return this.mServiceResult; }
            set
            {
                if (this.mServiceResult == value)
                    return;

                mServiceResult = value;
                RaisePropertyChanged("ServiceResult");
            }
        }
        private string mServiceUrl = "";
        /// <summary>
        /// 服务地址
        /// </summary>
        public string ServiceUrl
        {
            get { return this.mServiceUrl; }
            set
            {
                if (this.mServiceUrl == value)
                    return;

                mServiceUrl = value;
                RaisePropertyChanged("ServiceUrl");
            }
        }
        /// <summary>
        /// Acts as the busy switch for login: false disables the button while a login runs.
        /// </summary>
        private bool mCanLogin;
        /// <summary>
        /// 可登录
        /// </summary>
        public bool CanLogin
        {
            get { return this.mCanLogin; }
            set
            {
                if (this.mCanLogin == value)
                    return;

                mCanLogin = value;
                // LoginText is changed before CanLogin is stored and raised. For example, setting
                // false shows "正在登录..." and then notifies CanLogin; setting true shows the idle
                // label again.
                if (value)
                {
                    LoginText = "登  录";
                }
                else
                {
                    LoginText = "正在登录...";
                }
                RaisePropertyChanged("CanLogin");
            }
        }

        /// <summary>
        /// Starts as the idle label. Once CanLogin has changed, this text follows that setter.
        /// </summary>
        private string mLoginText = "登  录";
        /// <summary>
        /// 登陆文本
        /// </summary>
        public string LoginText
        {
            get { return this.mLoginText; }
            set
            {
                if (this.mLoginText == value)
                    return;

                mLoginText = value;
                RaisePropertyChanged("LoginText");
            }
        }

        /// <summary>
        /// Defaults to true, so the service test can run before any other state is set.
        /// </summary>
        private bool mCanTest = true;
        /// <summary>
        /// 可测试
        /// </summary>
        public bool CanTest
        {
            get { return this.mCanTest; }
            set
            {
                if (this.mCanTest == value)
                    return;

                mCanTest = value;
                RaisePropertyChanged("CanTest");
            }
        }

        /// <summary>
        /// Starts empty and is shown as the window title when bound.
        /// </summary>
        private string mTitle = string.Empty;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return this.mTitle;
            }
            set
            {
                if (this.mTitle == value)
                    return;
                mTitle = value;
                RaisePropertyChanged("Title");
            }
        }

        #region 命令
        /// <summary>
        /// 登陆命令
        /// </summary>
        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// 访问url变更事件
        /// </summary>
        public ICommand LoginUrlhelperICommand { get; set; }
        /// <summary>
        /// 设置命令
        /// </summary>
        public ICommand SetServiceCommand { get; set; }
        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand { get; set; }
        /// <summary>
        /// 测试命令
        /// </summary>
        public ICommand TestCommand { get; set; }
        /// <summary>
        /// 保存命令
        /// </summary>
        public ICommand SaveCommand { get; set; }
        /// <summary>
        /// 初始化命令
        /// </summary>
        public ICommand InitCommand { get; set; }
        /// <summary>
        /// 输入服务变更
        /// </summary>
        public ICommand ServiceChangedCommand { get; set; }
        /// <summary>
        /// 服务选择变更
        /// </summary>
        public ICommand ServiceSelectedCommand { get; set; }
        #endregion

        /// <summary>
        /// Unlike SelectTermObject.SelectedTerm, this setter accepts null, so the service selection
        /// can be cleared.
        /// </summary>
        private ServiceInfo mSelectedServiceInfo;
        public ServiceInfo SelectedServiceInfo
        {
            get { return mSelectedServiceInfo; }
            set {
                if (mSelectedServiceInfo == value)
                    return;

                mSelectedServiceInfo = value;
                RaisePropertyChanged("SelectedServiceInfo");
            }
        }
    }
}
