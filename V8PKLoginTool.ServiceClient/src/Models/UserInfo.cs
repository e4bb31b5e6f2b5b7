/*
 * Bindable record of one login: each setter stores a new value and raises PropertyChanged with the
 * property's name only when the value differs, so bound controls get no repeated notifications.
 * Strings start empty rather than null.
 */
using System;
using GalaSoft.MvvmLight;

namespace V8PKLoginTool.Models
{
    public class UserInfo : ViewModelBase
    {
        /// <summary>
        /// Empty defaults keep bindings and comparisons away from null until a caller assigns null
        /// itself.
        /// </summary>
        private string mUserId = string.Empty;
        private string mLoginName = string.Empty;
        private string mLoginPass = string.Empty;
        private bool mIsAutoLogin;
        private bool mIsV8PKlogin;
        /// <summary>
        /// Takes the time the object is built, not the login time, until a caller sets it.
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
                // String == compares content, so assigning an equal string raises no event.
                if (mUserId == value) return;

                mUserId = value;
                // The name passed must match the property exactly, or bound views miss the change.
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
                if (mLoginPass == value) return;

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
                if (mIsAutoLogin == value) return;

                mIsAutoLogin = value;
                RaisePropertyChanged("IsAutoLogin");
            }
        }

        /// <summary>
        /// Set from the login's isSelectRenbeZo flag.
        /// </summary>
        public bool IsV8PKlogin
        {
            get { return mIsV8PKlogin; }
            set
            {
                if (mIsV8PKlogin == value) return;

                mIsV8PKlogin = value;
                RaisePropertyChanged("IsV8PKlogin");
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
                // DateTime == compares ticks only, so a value that differs just in Kind counts as
                // equal and is not stored.
                if (mLoginTime == value) return;

                mLoginTime = value;
                RaisePropertyChanged("LoginTime");
            }
        }
    }
}
