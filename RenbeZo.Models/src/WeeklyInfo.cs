/*
 * View model holding the flags and labels of a single week, built on MVVM Light's ViewModelBase so
 * that bound views learn of changes. Each bindable property stores its value and raises
 * PropertyChanged with its own name only when the new value differs, so assigning the same value
 * twice notifies once. OnCheck is a command that forwards to CheckAction, which the owner assigns.
 * KeyId and IsCurrentWeek are plain auto-properties that raise no notification, and Tooltip and
 * IsCanPk ignore any state set on the object.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;

namespace RenbeZo.Models
{
    public class WeeklyInfo : ViewModelBase
    {
        private bool isThisWeek;

        public System.Action CheckAction { get; set; }

        public ICommand OnCheck { get; set; }

        /// <summary>
        /// OnCheck is created once here. The delegate reads CheckAction each time it runs, so
        /// CheckAction can be set or replaced after construction, and running the command while
        /// CheckAction is null does nothing.
        /// </summary>
        public WeeklyInfo()
        {
            OnCheck = new RelayCommand(delegate
            {
                if (CheckAction != null)
                {
                    CheckAction();
                }
            });
        }

        /// <summary>
        /// Plain auto-property that raises no PropertyChanged, so changes made after binding are
        /// not pushed to the view.
        /// </summary>
        public int KeyId { get; set; }

        #region 界面绑定属性



        #region 周数显示

        private string mDisplayName;
        public string DisplayName
        {
            get { return mDisplayName; }
            set
            {
                // Equal values return early, so no PropertyChanged is raised. The string passed to
                // RaisePropertyChanged has to match the property name; if the property is renamed
                // without it, bindings stop updating.
                if (mDisplayName == value)
                {
                    return;
                }
                mDisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        #endregion

        #region 勾选
        private bool mIsCheck;
        public bool IsCheck
        {
            get { return mIsCheck; }
            set
            {
                if (mIsCheck == value)
                {
                    return;
                }
                mIsCheck = value;
                RaisePropertyChanged("IsCheck");
            }
        }

        private bool mIsAllCheck;

        public bool IsAllCheck
        {
            get { return mIsAllCheck; }
            set
            {
                if (mIsAllCheck == value)
                {
                    return;
                }
                mIsAllCheck = value;
                RaisePropertyChanged("IsAllCheck");
            }
        }
        #endregion

        #region 活动周排程
        private bool mIsActivity;
        public bool IsActivity
        {
            get { return mIsActivity; }
            set
            {
                if (mIsActivity == value)
                {
                    return;
                }
                mIsActivity = value;
                RaisePropertyChanged("IsActivity");
            }
        }

        private bool mIsActivitySchedule;
        public bool IsActivitySchedule
        {
            get { return mIsActivitySchedule; }
            set
            {
                if (mIsActivitySchedule == value)
                {
                    return;
                }
                mIsActivitySchedule = value;
                RaisePropertyChanged("IsActivitySchedule");
            }
        }
        
        private bool mIsExpire;
        /// <summary>
        /// 能否操作本周排程 | 过去周
        /// </summary>
        public bool IsExpire
        {
            get { return mIsExpire; }
            set
            {
                if (mIsExpire == value)
                {
                    return;
                }
                mIsExpire = value;
                RaisePropertyChanged("IsExpire");
            }
        }

        public bool IsThisWeek
        {
            get { return isThisWeek; }
            set {
                if (isThisWeek == value)
                {
                    return;
                }
                isThisWeek = value;
                RaisePropertyChanged("IsThisWeek");
            }
        }

        private bool mIsSelect;
        public bool IsSelect
        {
            get { return mIsSelect; }
            set
            {
                if (mIsSelect == value)
                {
                    return;
                }
                mIsSelect = value;
                RaisePropertyChanged("IsSelect");
            }
        }

        private string mActivityName;
        public string ActivityName
        {
            get { return mActivityName; }
            set
            {
                if (mActivityName == value)
                {
                    return;
                }
                mActivityName = value;
                RaisePropertyChanged("ActivityName");
            }
        }

        private string mActivityIco;
        public string ActivityIco
        {
            get { return mActivityIco; }
            set
            {
                if (mActivityIco == value)
                {
                    return;
                }
                mActivityIco = value;
                RaisePropertyChanged("ActivityIco");
            }
        }
        #endregion

        #region 周排程
        /// <summary>
        /// Starts true, while every other bool flag in this class starts false.
        /// </summary>
        private bool mIsSchedule = true;
        public bool IsSchedule
        {
            get { return mIsSchedule; }
            set
            {
                if (mIsSchedule == value)
                {
                    return;
                }
                mIsSchedule = value;
                RaisePropertyChanged("IsSchedule");
            }
        }
        #endregion

        #region 周次安排
        private bool mIsWeekCourse;
        public bool IsWeekCourse
        {
            get { return mIsWeekCourse; }
            set
            {
                if (mIsWeekCourse == value)
                {
                    return;
                }
                mIsWeekCourse = value;
                RaisePropertyChanged("IsWeekCourse");
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, unlike DisplayName, ActivityName and
        /// ActivityIco.
        /// </summary>
        private string mWeekCourseName = string.Empty;
        public string WeekCourseName
        {
            get { return mWeekCourseName; }
            set
            {
                if (mWeekCourseName == value)
                {
                    return;
                }
                mWeekCourseName = value;
                RaisePropertyChanged("WeekCourseName");
            }
        }
        #endregion

        /// <summary>
        /// Raises no PropertyChanged, unlike IsThisWeek, so changes made after binding are not
        /// pushed to the view.
        /// </summary>
        public bool IsCurrentWeek { get; set; }

        /// <summary>
        /// Returns its fixed text only when IsCanPk is false. IsCanPk as written returns true, so
        /// this getter returns null, and Tooltip raises no PropertyChanged of its own.
        /// </summary>
        public string Tooltip
        {
            get {
                if (!IsCanPk)
                {
                    return "当前周和过去周不允许排课";
                }
                return null;
            }
        }

        /// <summary>
        /// The getter returns true and the setter discards its value, so assignments have no effect
        /// and bindings see no change.
        /// </summary>
        public bool IsCanPk
        {
            get { return true; }
            set
            {
            }
        }

        #endregion
    }
}
