/*
 * Holds the bindable state of a login and service-address screen as an MVVM Light view model. It
 * covers display flags, result texts and their colors, user and service history collections, the
 * current user, service URL, title and selected service, plus command slots for the view. Each
 * setter ignores an equal value, stores the new one and raises PropertyChanged with the property's
 * name, so views refresh only on real changes. ServiceUrl also runs ServiceChangedCommand with the
 * new address, and CanLogin also switches LoginText between a ready label and a busy label.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using V8PKLoginTool.Models;

namespace V8PKLoginTool.Model
{
    /// <summary>
    /// 资源绑定对象
    /// </summary>
    public class UserLoginObject : ViewModelBase
    {
        /// <summary>
        /// 是否展示登录，默认展示登录
        /// </summary>
        private bool mIsShowLogin = true;
        /// <summary>
        /// Both result colors are plain strings and start with the same value.
        /// </summary>
        private string mLoginResultColor = "Green";
        private string mServiceResultColor = "Green";
        private string mLoginResult = string.Empty;
        /// <summary>
        /// LoginUser starts as an empty UserInfo rather than null, while both history collections
        /// start null until assigned.
        /// </summary>
        private UserInfo mLoginUser = new UserInfo();
        private string mServiceResult = string.Empty;
        /// <summary>
        /// Initially the login part is shown and the service and loading parts are hidden.
        /// </summary>
        private bool mIsShowService = false;
        private bool mIsShowLoading = false;
        private string mServiceUrl = "";
        private ObservableCollection<UserInfo> mUserLoginHistory;
        private ObservableCollection<ServiceInfo> mServiceHistory;

        #region 初始化指令

        /// <summary>
        /// 登录
        /// </summary>
        public ICommand LoginCommand { get; set; }

        /// <summary>
        /// 设置服务地址
        /// </summary>
        public ICommand SetServiceCommand { get; set; }

        /// <summary>
        /// 取消登录设置服务地址操作
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 测试服务
        /// </summary>
        public ICommand TestCommand { get; set; }

        /// <summary>
        /// Like every command slot here, this is a plain settable property; nothing in the class
        /// creates or checks it, so it stays null until assigned.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// 查看登录URL帮助
        /// </summary>
        public ICommand LoginUrlhelperICommand { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public ICommand InitCommand { get; set; }

        /// <summary>
        /// 更改服务地址
        /// </summary>
        public ICommand ServiceChangedCommand { get; set; }

        /// <summary>
        /// 选择服务
        /// </summary>
        public ICommand ServiceSelectedCommand { get; set; }

        #endregion

        #region 绑定属性

        /// <summary>
        /// 登录提示结果颜色
        /// </summary>
        public string LoginResultColor
        {
            get { return mLoginResultColor; }
            set
            {
                // Strings compare by value, so assigning the same color text again raises no
                // notification.
                if (mLoginResultColor == value)
                {
                    return;
                }

                mLoginResultColor = value;
                RaisePropertyChanged("LoginResultColor");
            }
        }

        /// <summary>
        /// 服务提示结果颜色
        /// </summary>
        public string ServiceResultColor
        {
            get { return mServiceResultColor; }
            set
            {
                if (mServiceResultColor == value)
                {
                    return;
                }

                mServiceResultColor = value;
                RaisePropertyChanged("ServiceResultColor");
            }
        }

        /// <summary>
        /// 是否显示登录
        /// </summary>
        public bool IsShowLogin
        {
            get { return this.mIsShowLogin; }
            set
            {
                if (this.mIsShowLogin == value)
                {
                    return;
                }

                this.mIsShowLogin = value;
                RaisePropertyChanged("IsShowLogin");
            }
        }

        /// <summary>
        /// 是否展示服务
        /// </summary>
        public bool IsShowService
        {
            get { return this.mIsShowService; }
            set
            {
                if (this.mIsShowService == value)
                {
                    return;
                }

                this.mIsShowService = value;
                RaisePropertyChanged("IsShowService");
            }
        }

        public bool IsShowLoading
        {
            get { return mIsShowLoading; }
            set
            {
                if (mIsShowLoading == value)
                {
                    return;
                }

                mIsShowLoading = value;
                RaisePropertyChanged("IsShowLoading");
            }
        }

        /// <summary>
        /// 登录用户名历史
        /// </summary>
        public ObservableCollection<UserInfo> UserLoginHistory
        {
            get { return mUserLoginHistory; }
            set
            {
                // Assigning a different collection raises UserLoginHistory, while items added to
                // the current collection reach the view only through ObservableCollection's own
                // change events.
                if (mUserLoginHistory == value)
                {
                    return;
                }

                mUserLoginHistory = value;
                RaisePropertyChanged("UserLoginHistory");
            }
        }

        /// <summary>
        /// 服务地址历史
        /// </summary>
        public ObservableCollection<ServiceInfo> ServiceHistory
        {
            get { return mServiceHistory; }
            set
            {
                if (mServiceHistory == value)
                {
                    return;
                }

                mServiceHistory = value;
                RaisePropertyChanged("ServiceHistory");
            }
        }

        /// <summary>
        /// 页面显示登录结果信息
        /// </summary>
        public string LoginResult
        {
            get { return mLoginResult; }
            set
            {
                if (mLoginResult == value)
                {
                    return;
                }

                mLoginResult = value;
                RaisePropertyChanged("LoginResult");
            }
        }

        /// <summary>
        /// 登录用户
        /// </summary>
        public UserInfo LoginUser
        {
            get { return mLoginUser; }
            set
            {
                // Edits to fields of the current LoginUser do not pass through this setter; only
                // assigning another value is checked and raised here.
                if (mLoginUser == value)
                {
                    return;
                }

                mLoginUser = value;
                RaisePropertyChanged("LoginUser");
            }
        }

        /// <summary>
        /// 页面显示服务结果信息
        /// </summary>
        public string ServiceResult
        {
            get { return mServiceResult; }
            set
            {
                if (mServiceResult == value)
                {
                    return;
                }

                mServiceResult = value;
                RaisePropertyChanged("ServiceResult");
            }
        }

        /// <summary>
        /// 服务地址 绑定的值
        /// </summary>
        public string ServiceUrl
        {
            get { return mServiceUrl; }
            set
            {
                // Assigning the current text, including the starting empty string, skips both the
                // command and the notification.
                if (mServiceUrl == value)
                {
                    return;
                }

                // The field is stored first, so the command sees the new address through the
                // getter as well as through its argument.
                mServiceUrl = value;

                // ServiceChangedCommand must be assigned before ServiceUrl first changes, or this
                // call throws NullReferenceException. It also runs before PropertyChanged, so
                // bindings update after its effects.
                ServiceChangedCommand.Execute(mServiceUrl);

                RaisePropertyChanged("ServiceUrl");
            }
        }

        /// <summary>
        /// 是否可以登录
        /// </summary>
        private bool mCanLogin;

        /// <summary>
        /// mCanLogin starts false while LoginText starts as the ready label, and a first assignment
        /// of false is skipped as unchanged, so the busy label appears only after CanLogin has been
        /// true once.
        /// </summary>
        public bool CanLogin
        {
            get
            {
                return mCanLogin;
            }
            set
            {
                if (mCanLogin == value)
                {
                    return;
                }

                mCanLogin = value;
                // LoginText changes, raising its own notification, before CanLogin is raised: true
                // sets the ready label and false sets the busy label.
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
        /// The starting text equals the label that CanLogin sets for true.
        /// </summary>
        private string mLoginText = "登  录";
        public string LoginText
        {
            get
            {
                return mLoginText;
            }
            set
            {
                if (mLoginText == value)
                {
                    return;
                }

                mLoginText = value;
                RaisePropertyChanged("LoginText");
            }
        }

        /// <summary>
        /// Testing starts enabled, unlike logging in, whose flag starts false.
        /// </summary>
        private bool mCanTest = true;
        /// <summary>
        /// 是否可以测试
        /// </summary>
        public bool CanTest
        {
            get
            {
                return mCanTest;
            }
            set
            {
                if (mCanTest == value)
                {
                    return;
                }

                mCanTest = value;

                RaisePropertyChanged("CanTest");
            }
        }

        private string mTitle = string.Empty;
        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                if (mTitle == value)
                {
                    return;
                }

                mTitle = value;
                RaisePropertyChanged("Title");
            }
        }

        private ServiceInfo mSelectedServiceInfo; 
        public ServiceInfo SelectedServiceInfo
        {
            get
            {
                return mSelectedServiceInfo;
            }
            set
            {
                if (mSelectedServiceInfo == value)
                {
                    return;
                }

                // A selection is only stored and raised; unlike ServiceUrl, it runs no command and
                // does not change ServiceUrl here.
                mSelectedServiceInfo = value;
                RaisePropertyChanged("SelectedServiceInfo");
            }
        }

        #endregion
    }
}
