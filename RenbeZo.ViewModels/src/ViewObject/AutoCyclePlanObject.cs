/*
 * Holds the bindable state of an automatic scheduling screen: visibility flags, progress and
 * status text, error details, the week list and command slots. It has no logic of its own, and
 * every value here is set from outside the class. Each value property raises PropertyChanged only
 * when the new value differs, so writing the same value again causes no view refresh. Command
 * properties raise nothing when assigned, so they must be set before the view reads them.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using RenbeZo.Models;
using RenbeZo.Models.View;

namespace RenbeZo.ViewModels.ViewObject
{
    public class AutoCyclePlanObject : ViewModelBase
    {
        private bool mCanAutoCyclePlan;
        private ObservableCollection<WeekItem> weekInfos;
        private bool mIsBusy;
        private bool mIsCheckClear;
        private bool isAutoPKPlanControl;
        private bool autoPKPlanViewIsEnabled;
        private int mProgress;
        private bool isAutoPking;
        private bool isCheckAll;
        private System.Windows.Input.ICommand mSelectAllCommand;
        private System.Windows.Input.ICommand mStartCommand;
        private System.Windows.Input.ICommand mTryAgainCommand;
        private System.Windows.Input.ICommand mCancelScheduleCommand;
        private System.Windows.Input.ICommand mSeeScheduleCommand;
        private System.Windows.Input.ICommand mResultCommand;
        private System.Windows.Input.ICommand mInitCommand;
        private System.Windows.Input.ICommand openTechPlanInfoCommand;
        /// <summary>
        /// Starts true, so anything bound to InitTextIsShow is shown until it is set to false.
        /// </summary>
        private bool initTextIsShow = true;
        private System.Windows.Input.ICommand mIsCanContinuePKCommand;

        /// <summary>
        /// A plain slot with no change notification, like every command property here. A command
        /// assigned after a binding has read the property does not reach the view.
        /// </summary>
        public ICommand SelectAllCommand
        {
            get
            {
                return mSelectAllCommand;
            }
            set
            {
                mSelectAllCommand = value;
            }
        }

        public ICommand StartCommand
        {
            get
            {
                return mStartCommand;
            }
            set
            {
                mStartCommand = value;
            }
        }

        public ICommand TryAgainCommand
        {
            get
            {
                return mTryAgainCommand;
            }
            set
            {
                mTryAgainCommand = value;
            }
        }

        public ICommand CancelScheduleCommand
        {
            get
            {
                return mCancelScheduleCommand;
            }
            set
            {
                mCancelScheduleCommand = value;
            }
        }

        public ICommand SeeScheduleCommand
        {
            get
            {
                return mSeeScheduleCommand;
            }
            set
            {
                mSeeScheduleCommand = value;
            }
        }
        public ICommand ResultCommand
        {
            get
            {
                return mResultCommand;
            }
            set
            {
                mResultCommand = value;
            }
        }

        public ICommand InitCommand
        {
            get
            {
                return mInitCommand;
            }
            set
            {
                mInitCommand = value;
            }
        }

        public ICommand OpenTechPlanInfoCommand
        {
            get
            {
                return openTechPlanInfoCommand;
            }

            set
            {
                openTechPlanInfoCommand = value;
            }
        }

        public ICommand IsCanContinuePKCommand
        {
            get
            {
                return mIsCanContinuePKCommand;
            }

            set
            {
                mIsCanContinuePKCommand = value;
            }
        }

        private bool pkResultIsShow;
        public bool PkResultIsShow
        {
            get
            {
                return pkResultIsShow;
            }
            set
            {
                if (pkResultIsShow == value) return;
                pkResultIsShow = value;
                RaisePropertyChanged("PkResultIsShow");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null, so a bound text shows nothing before a value
        /// is set. String equality compares content, so assigning equal text raises nothing.
        /// </summary>
        private string techPlanlimitsText = String.Empty;
        public string TechPlanlimitsText
        {
            get
            {
                return techPlanlimitsText;
            }
            set
            {
                if (techPlanlimitsText == value) return;
                techPlanlimitsText = value;
                RaisePropertyChanged("TechPlanlimitsText");
            }
        }

        /// <summary>
        /// ErrorString, ErrorType and ErrorIsShow are independent. Changing one never touches the
        /// others, so showing or clearing an error means setting each of them.
        /// </summary>
        private string errorString = String.Empty;

        public string ErrorString
        {
            get
            {
                return errorString;
            }

            set
            {
                if (errorString == value) return;
                errorString = value;
                RaisePropertyChanged("ErrorString");
            }
        }



        private string errorType = String.Empty;

        public string ErrorType
        {
            get
            {
                return errorType;
            }

            set
            {
                if (errorType == value) return;
                errorType = value;
                RaisePropertyChanged("ErrorType");
            }
        }

        private bool autoPKTextIsShow;
        public bool AutoPKTextIsShow
        {
            get
            {
                return autoPKTextIsShow;
            }
            set
            {
                if (autoPKTextIsShow == value) return;
                autoPKTextIsShow = value;
                RaisePropertyChanged("AutoPKTextIsShow");
            }
        }

        private bool techPlanlimitsIsShow;
        public bool TechPlanlimitsIsShow
        {
            get
            {
                return techPlanlimitsIsShow;
            }
            set
            {
                if (techPlanlimitsIsShow == value) return;
                techPlanlimitsIsShow = value;
                RaisePropertyChanged("TechPlanlimitsIsShow");
            }
        }

        private bool errorIsShow;

        public bool ErrorIsShow
        {
            get
            {
                return errorIsShow;
            }

            set
            {
                if (errorIsShow == value) return;
                errorIsShow = value;
                RaisePropertyChanged("ErrorIsShow");
            }
        }

        public bool InitTextIsShow
        {
            get
            {
                return initTextIsShow;
            }

            set
            {
                if (initTextIsShow == value) return;
                initTextIsShow = value;
                RaisePropertyChanged("InitTextIsShow");
            }
        }

        /// <summary>
        /// Starts true, unlike the other flags, so a control bound to it is enabled until it is set
        /// to false.
        /// </summary>
        private bool isCanCancelSchedule = true;
        public bool IsCanCancelSchedule
        {
            get
            {
                return isCanCancelSchedule;
            }

            set
            {
                if (isCanCancelSchedule == value) return;
                isCanCancelSchedule = value;
                RaisePropertyChanged("IsCanCancelSchedule");
            }
        }

        /// <summary>
        /// Only stores the flag. It does not change WeekInfos or its items, so selecting every week
        /// has to be done where SelectAllCommand is handled.
        /// </summary>
        public bool IsCheckAll
        {
            get
            {
                return isCheckAll;
            }
            set
            {
                if (isCheckAll == value) return;
                isCheckAll = value;
                RaisePropertyChanged("IsCheckAll");
            }
        }
        /// <summary>
        /// Starts false. Nothing here derives it from WeekInfos, IsBusy or Progress, so it changes
        /// only when assigned.
        /// </summary>
        public bool CanAutoCyclePlan
        {
            get
            {
                return mCanAutoCyclePlan;
            }
            set
            {
                if (mCanAutoCyclePlan == value) return;
                mCanAutoCyclePlan = value;
                RaisePropertyChanged("CanAutoCyclePlan");
            }
        }

        /// <summary>
        /// Null until assigned. Replacing the collection raises WeekInfos, while item additions and
        /// removals are reported by the ObservableCollection itself. Assigning the same instance
        /// raises nothing.
        /// </summary>
        public ObservableCollection<WeekItem> WeekInfos
        {
            get
            {
                return weekInfos;
            }
            set
            {
                if (weekInfos == value) return;
                weekInfos = value;
                RaisePropertyChanged("WeekInfos");
            }
        }


        public bool IsBusy
        {
            get
            {
                return mIsBusy;
            }
            set
            {
                if (mIsBusy == value) return;
                mIsBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsCheckClear
        {
            get
            {
                return mIsCheckClear;
            }
            set
            {
                if (mIsCheckClear == value) return;
                mIsCheckClear = value;
                // 通知数据发生变化
                RaisePropertyChanged("IsCheckClear");
            }
        }

        /// <summary>
        /// IsAutoPKPlanControl and AutoPKPlanViewIsEnabled both start false. Neither is tied to
        /// IsBusy or IsAutoPking, so each changes only when assigned.
        /// </summary>
        public bool IsAutoPKPlanControl
        {
            get { return isAutoPKPlanControl; }
            set
            {
                if (isAutoPKPlanControl == value) return;
                isAutoPKPlanControl = value;
                RaisePropertyChanged("IsAutoPKPlanControl");
            }
        }

        public bool AutoPKPlanViewIsEnabled
        {
            get { return autoPKPlanViewIsEnabled; }
            set
            {
                if (autoPKPlanViewIsEnabled == value) return;
                autoPKPlanViewIsEnabled = value;
                RaisePropertyChanged("AutoPKPlanViewIsEnabled");
            }
        }

        /// <summary>
        /// Starts with a non-empty default text, so the status line is not blank before the first
        /// update.
        /// </summary>
        private string mStatus = "正在准备排课";       // 结果
        private bool mShowCyclePlan = true;
        /// <summary>
        /// Stored as a preformatted string, so any time formatting happens where it is assigned. It
        /// stays empty until then.
        /// </summary>
        private string lastPkTime = string.Empty;
        /// <summary>
        /// Starts true, and this class never changes it on its own.
        /// </summary>
        private bool isFirstAutoPk = true;

        /// <summary>
        /// Accepts any int without clamping. A bound WPF ProgressBar coerces the value into its own
        /// Minimum to Maximum range.
        /// </summary>
        public int Progress
        {
            get
            {
                return mProgress;
            }
            set
            {
                if (mProgress == value) return;
                mProgress = value;
                // 通知进度条更新
                RaisePropertyChanged("Progress");
            }
        }

        /// <summary>
        /// Equal text raises nothing, so repeating the same message on each progress step causes no
        /// extra refresh.
        /// </summary>
        public string Status
        {
            get
            {
                return mStatus;
            }
            set
            {
                if (mStatus == value) return;
                mStatus = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// 是否显示CyclePlan, 如果为false,将显示DataGrid
        /// </summary>
        public bool ShowCyclePlan
        {
            get
            {
                return mShowCyclePlan;
            }
            set
            {
                if (mShowCyclePlan == value) return;
                mShowCyclePlan = value;
                RaisePropertyChanged("ShowCyclePlan");
            }
        }

        public bool IsAutoPking
        {
            get
            {
                return isAutoPking;
            }
            set
            {
                if (isAutoPking == value) return;
                isAutoPking = value;
                RaisePropertyChanged("IsAutoPking");
            }
        }

        public string LastPkTime
        {
            get
            {
                return lastPkTime;
            }

            set
            {
                if (lastPkTime == value) return;
                lastPkTime = value;
                RaisePropertyChanged("LastPkTime");
            }
        }

        public bool IsFirstAutoPk
        {
            get
            {
                return isFirstAutoPk;
            }

            set
            {
                if (isFirstAutoPk == value) return;
                isFirstAutoPk = value;
                RaisePropertyChanged("IsFirstAutoPk");
            }
        }

        //周课表排课界面属性刷新方法
        public void WeekItemsChanged()
        {
            // Changes no state. It raises a notification under the name "Weeklys" so that bindings
            // on that path read their source again. Nothing in this class calls it.
            RaisePropertyChanged("Weeklys");
        }
    }
}
