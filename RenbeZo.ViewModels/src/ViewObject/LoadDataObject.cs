/*
 * Holds the state a data-loading screen binds to: a numeric progress value, a status text and its
 * colour, two button flags, four step image names, and retry, cancel and page-load commands. Every
 * property setter returns early when the new value equals the stored one. Otherwise it stores the
 * value and raises PropertyChanged with the property's name as a literal string, so the view
 * refreshes only on real changes. The commands have no initial value, so the code that creates
 * this object must assign them before the view invokes them.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// Derives from MvvmLight's ViewModelBase, which supplies the RaisePropertyChanged call used by
    /// every setter below.
    /// </summary>
    public class LoadDataObject:ViewModelBase
    {
        public LoadDataObject()
        {
        }
        /// <summary>
        /// Progress starts at 0, and nothing here limits its range, so the caller chooses the scale
        /// the bound view expects.
        /// </summary>
        private int mSuccessRate = 0;
        /// <summary>
        /// Initial status text, shown until something assigns Schedule.
        /// </summary>
        private string mSchedule= "正在加载基表数据";
        /// <summary>
        /// The colour is kept as a plain string and handed to bindings unchanged; no check
        /// restricts which names are accepted.
        /// </summary>
        private string mScheduleColor = "Green";
        /// <summary>
        /// Both button flags start false and change only through their setters.
        /// </summary>
        private bool mCanTryAgain = false;
        private bool mCanCancel= false;
        /// <summary>
        /// All four step images start with the same placeholder name, and each one changes only
        /// when its own property receives a different name.
        /// </summary>
        private string mBasicInfoImage = "Image_LoadData_LoadItemNull";
        private string mTeachingTaskImage= "Image_LoadData_LoadItemNull";
        private string mScheduleTooltipImage= "Image_LoadData_LoadItemNull";
        private string mCompleteImage= "Image_LoadData_LoadItemNull";

        /// <summary>
        /// 重试命令
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand TryAgainCommand { get; set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand CancelCommand { get; set; }
        /// <summary>
        /// 页面加载命令
        /// </summary>
        public System.Windows.Input.ICommand PageLoadCommand { get; set; }

        /// <summary>
        /// 成功率
        /// </summary>
        public int SuccessRate
        {
            get { return mSuccessRate; }
            set
            {
                if (mSuccessRate == value) return;
                mSuccessRate = value;
                // The literal must match the property name exactly; if the property is renamed
                // without updating this string, bindings to SuccessRate stop refreshing.
                RaisePropertyChanged("SuccessRate");
            }
        }
        /// <summary>
        /// 进度
        /// </summary>
        public string Schedule
        {
            get { return mSchedule; }
            set
            {
                if (mSchedule == value) return;
                mSchedule = value;
                RaisePropertyChanged("Schedule");
            }
        }
        /// <summary>
        /// 进度条颜色
        /// </summary>
        public string ScheduleColor
        {
            get { return mScheduleColor; }
            set
            {
                if (mScheduleColor == value) return;
                mScheduleColor = value;
                RaisePropertyChanged("ScheduleColor");
            }
        }
        /// <summary>
        /// 重试按钮是否具备样式
        /// </summary>
        public bool CanTryAgain
        {
            get { return mCanTryAgain; }
            set
            {
                if (mCanTryAgain == value) return;
                mCanTryAgain = value;
                RaisePropertyChanged("CanTryAgain");
            }
        }
        /// <summary>
        /// 取消按钮是否具备样式
        /// </summary>
        public bool CanCancel
        {
            get { return mCanCancel; }
            set
            {
                if (mCanCancel == value) return;
                mCanCancel = value;
                RaisePropertyChanged("CanCancel");
            }
        }
        /// <summary>
        /// 基本信息图片
        /// </summary>
        public string BasicInfoImage
        {
            get { return mBasicInfoImage; }
            set
            {
                if (mBasicInfoImage == value) return;
                mBasicInfoImage = value;
                RaisePropertyChanged("BasicInfoImage");
            }
        }
        /// <summary>
        /// 教学任务图片
        /// </summary>
        public string TeachingTaskImage
        {
            get { return mTeachingTaskImage; }
            set
            {
                if (mTeachingTaskImage == value) return;
                mTeachingTaskImage = value;
                RaisePropertyChanged("TeachingTaskImage");
            }
        }
        /// <summary>
        /// 排课条目
        /// </summary>
        public string ScheduleTooltipImage
        {
            get { return mScheduleTooltipImage; }
            set
            {
                if (mScheduleTooltipImage == value) return;
                mScheduleTooltipImage = value;
                RaisePropertyChanged("ScheduleTooltipImage");
            }
        }
        /// <summary>
        /// 完成条目
        /// </summary>
        public string CompleteImage
        {
            get { return mCompleteImage; }
            set
            {
                if (mCompleteImage == value) return;
                mCompleteImage = value;
                RaisePropertyChanged("CompleteImage");
            }
        }
    }
}
