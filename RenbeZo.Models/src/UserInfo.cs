/*
 * Bindable login state: user id, login name, password, auto-login flag and login time. Each setter
 * returns early on an equal value and otherwise raises a change notification under the property's
 * name.
 */
#region

using System;
using GalaSoft.MvvmLight;

#endregion

namespace RenbeZo.Models
{
    public class UserInfo : ViewModelBase
    {
        /// <summary>
        /// Strings start empty instead of null, so bindings and comparisons see an empty value
        /// before a login is filled in.
        /// </summary>
        private string mUserId = string.Empty;
        private string mLoginName = string.Empty;
        private string mLoginPass = string.Empty;
        private bool mIsAutoLogin;
        /// <summary>
        /// Defaults to the moment the instance is constructed, not to the actual login, until a
        /// caller sets it.
        /// </summary>
        private DateTime mLoginTime = DateTime.Now;

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId
        {
            get { return mUserId; }
            set
            {
                if (mUserId == value) return;

                mUserId = value;
                RaisePropertyChanged("UserId");
            }
        }

        /// <summary>
        /// 用户登陆名
        /// </summary>
        public string LoginName
        {
            get { return mLoginName; }
            set
            {
                if (mLoginName == value) return;

                mLoginName = value;
                RaisePropertyChanged("LoginName");
            }
        }

        /// <summary>
        /// 用户登陆密码
        /// </summary>
        public string LoginPass
        {
            get { return mLoginPass; }
            set
            {
                if(mLoginPass == value) return;

                mLoginPass = value;
                RaisePropertyChanged("LoginPass");
            }
        }

        /// <summary>
        /// 是否自动登录
        /// </summary>
        public bool IsAutoLogin
        {
            get { return mIsAutoLogin; }
            set
            {
                // A repeated assignment of the same flag is ignored and raises no notification.
                if(mIsAutoLogin == value) return;

                mIsAutoLogin = value;
                RaisePropertyChanged("IsAutoLogin");
            }
        }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime LoginTime
        {
            get { return mLoginTime; }
            set
            {
                // DateTime equality compares ticks only, so a time differing just in Kind is
                // treated as unchanged.
                if(mLoginTime == value) return;

                mLoginTime = value;
                RaisePropertyChanged("LoginTime");
            }
        }
    }
}
