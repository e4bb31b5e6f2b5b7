/*
 * Holds the bindable state for a term selection and data-loading window: the list of terms, the
 * chosen term, load progress and status text, button and enable flags, and one image key per
 * loading stage. Almost every setter returns early when the value is unchanged and otherwise
 * stores it and raises PropertyChanged under the property's name, so bound controls refresh only
 * on real changes. ImgIsEnabled is the one setter that also changes another property, GridColor.
 * The commands are plain settable properties with no behaviour here, so the load, retry, cancel
 * and confirm steps are carried out by whatever code assigns them and then sets these properties.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using RenbeZo.Models;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// 选择学期
    /// </summary>
    public class SelectTermObject : ViewModelBase
    {
        /// <summary>
        /// Starts null, so a bound list shows nothing until a collection is assigned.
        /// </summary>
        private ObservableCollection<TermInfo> mItemsSource;
        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableCollection<TermInfo> ItemsSource
        {
            get { return this.mItemsSource; }
            set
            {
                // This is a reference comparison, so assigning the same collection instance again
                // raises nothing. Items added to or removed from the current collection are
                // reported by the collection's own change events, not by this setter.
                if (this.mItemsSource == value)
                    return;

                mItemsSource = value;
                // The string must match the property name exactly. If the property is renamed and
                // this string is not, bindings stop updating without any error.
                RaisePropertyChanged("ItemsSource");
            }
        }
        /// <summary>
        /// 加载控件
        /// </summary>
        private System.Windows.Visibility isShowLoadGrid = System.Windows.Visibility.Collapsed;
        /// <summary>
        /// Starts as Collapsed. It is typed as the WPF Visibility enum, so a Visibility property
        /// can bind to it directly without a converter.
        /// </summary>
        public System.Windows.Visibility IsShowLoadGrid
        {
            get { return isShowLoadGrid; }
            set {
                if (isShowLoadGrid == value)
                    return;

                 
                isShowLoadGrid= value;
                RaisePropertyChanged("IsShowLoadGrid");
            }
        }
        /// <summary>
        /// win窗体高度
        /// </summary>
        private double winHeight = 170;
        /// <summary>
        /// Defaults to 170. The guard uses exact double equality, so only an identical value is
        /// skipped.
        /// </summary>
        public double WinHeight
        {
            get
            {
                return winHeight;
            }
            set
            {
                if (winHeight == value)
                    return;
                winHeight = value;
                RaisePropertyChanged("WinHeight");
            }
        }
        /// <summary>
        /// 按钮文本
        /// </summary>
        private string butText = "开始加载";
        /// <summary>
        /// Starts with a fixed label text. The setter accepts any string, including null.
        /// </summary>
        public string ButText
        {
            get { return butText; }
            set
            {
                if (butText == value)
                    return;

                butText = value;
                RaisePropertyChanged("ButText");
            }
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        private bool comIsEnabled;
        /// <summary>
        /// Defaults to false, so a control bound to it starts disabled until code sets it.
        /// </summary>
        public bool ComIsEnabled
        {
            get { return comIsEnabled; }
            set {
                if (comIsEnabled == value)
                    return;
                
                comIsEnabled= value;
                RaisePropertyChanged("ComIsEnabled");
            }
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        private bool imgIsEnabled;
        /// <summary>
        /// Defaults to false, which matches GridColor's initial "#F4F4F4". The grid therefore
        /// already shows the disabled color before the setter first runs.
        /// </summary>
        public bool ImgIsEnabled
        {
            get { return imgIsEnabled; }
            set
            {
                if (imgIsEnabled == value)
                    return;

                // GridColor is assigned before the field is stored and before ImgIsEnabled is
                // notified, so listeners see the GridColor change first. For example, going from
                // false to true sets GridColor to an empty string and then raises ImgIsEnabled;
                // going back restores "#F4F4F4".
                if (value)
                {
                    GridColor = "";
                }
                else
                {
                    GridColor = "#F4F4F4";
                }
                imgIsEnabled = value;
                RaisePropertyChanged("ImgIsEnabled");
            }
        }
        /// <summary>
        /// Held as a color string, not a brush, so the view must turn it into a color when binding.
        /// </summary>
        private string gridColor = "#F4F4F4";
        public string GridColor
        {
            get { return gridColor; }
            set
            {
                if (gridColor == value)
                    return;

                gridColor = value;
                RaisePropertyChanged("GridColor");
            }
        }
        /// <summary>
        /// No range check is made, so any int is stored and raised as given.
        /// </summary>
        private int mSuccessRate;
        /// <summary>
        /// 加载进度
        /// </summary>
        public int SuccessRate
        {
            get { return mSuccessRate; }
            set
            {
                if (this.mSuccessRate == value)
                    return;

                mSuccessRate = value;
                RaisePropertyChanged("SuccessRate");
            }
        }
        private string mText = string.Empty;
        /// <summary>
        /// 文本
        /// </summary>
        public string Text
        {
            get { return this.mText; }
            set
            {
                if (this.mText == value)
                    return;

                mText = value;
                RaisePropertyChanged("Text");
            }
        }
        /// <summary>
        /// Starts with a fixed status text. ScheduleColor starts as "Green". The two are set
        /// separately, and nothing here keeps them consistent.
        /// </summary>
        private string mSchedule = "未开始";
        public string Schedule
        {
            get { return mSchedule; }
            set
            {
                if (mSchedule == value)
                    return;

                mSchedule = value;
                RaisePropertyChanged("Schedule");
            }
        }
        private string mScheduleColor = "Green";
        public string ScheduleColor
        {
            get { return mScheduleColor; }
            set
            {
                if (mScheduleColor == value)
                    return;

                mScheduleColor = value;
                RaisePropertyChanged("ScheduleColor");
            }
        }
        /// <summary>
        /// Like CanCancel and CanOk, this defaults to false, so these buttons start disabled.
        /// </summary>
        private bool mCanTryAgain;
        /// <summary>
        /// 可重新加载
        /// </summary>
        public bool CanTryAgain
        {
            get { return mCanTryAgain; }
            set
            {
                if (this.mCanTryAgain == value)
                    return;

                mCanTryAgain = value;
                RaisePropertyChanged("CanTryAgain");
            }
        }
        private bool mCanCancel;
        /// <summary>
        /// 可取消
        /// </summary>
        public bool CanCancel
        {
            get { return this.mCanCancel; }
            set
            {
                if (this.mCanCancel == value)
                    return;
                this.mCanCancel = value;
                RaisePropertyChanged("CanCancel");
            }
        }
        private bool mCanOk;
        /// <summary>
        /// 可点击进入进去
        /// </summary>
        public bool CanOk
        {
            get { return this.mCanOk; }
            set
            {
                if (this.mCanOk == value)
                    return;

                this.mCanOk = value;
                RaisePropertyChanged("CanOk");
            }
        }
        /// <summary>
        /// Starts as true, unlike the other flags in this class, so the busy state shows from the
        /// first binding.
        /// </summary>
        private bool mTermBusy = true;
        /// <summary>
        /// 系统繁忙
        /// </summary>
        public bool TermBusy
        {
            get { return this.mTermBusy; }
            set
            {
                if (this.mTermBusy == value)
                    return;

                this.mTermBusy = value;
                RaisePropertyChanged("TermBusy");
            }
        }
        private object mSelectedTerm;
        public object SelectedTerm
        {
            get { return this.mSelectedTerm; }
            set
            {
                // A null value is ignored, so once a term is selected it cannot be cleared through
                // this setter. No equality check is made, so assigning the same non-null object
                // again still raises PropertyChanged.
                if (value == null)
                    return;

                this.mSelectedTerm = value;
                RaisePropertyChanged("SelectedTerm");
            }
        }
        /// <summary>
        /// TermLoadComplete and TermFailure are independent flags; nothing here stops both from
        /// being true at once.
        /// </summary>
        private bool mTermLoadComplete;
        /// <summary>
        /// 加载完成
        /// </summary>
        public bool TermLoadComplete
        {
            get { return this.mTermLoadComplete; }
            set
            {
                if (this.mTermLoadComplete == value)
                    return;

                this.mTermLoadComplete = value;
                RaisePropertyChanged("TermLoadComplete");
            }
        }
        private bool mTermFailure;
        /// <summary>
        /// 加载失败
        /// </summary>
        public bool TermFailure
        {
            get { return this.mTermFailure; }
            set
            {
                if (this.mTermFailure == value)
                    return;

                this.mTermFailure = value;
                RaisePropertyChanged("TermFailure");
            }
        }
        /// <summary>
        /// This and the next three image properties share the same default key and the same setter
        /// pattern. Each holds a resource key string rather than an image, which the view resolves.
        /// </summary>
        private string mBasicInfoImage = "Image_LoadData_LoadItemNull";
        //基础信息图片
        public string BasicInfoImage
        {
            get { return mBasicInfoImage; }
            set {
                if (mBasicInfoImage == value)
                    return;

                mBasicInfoImage = value;
                RaisePropertyChanged("BasicInfoImage");
            }
        }
          private string mTeachingTaskImage = "Image_LoadData_LoadItemNull";
        /// <summary>
        /// 教学任务
        /// </summary>
        public string TeachingTaskImage
        {
            get { return mTeachingTaskImage; }
            set
            {
                if (mTeachingTaskImage == value)
                    return;

                mTeachingTaskImage = value;
                RaisePropertyChanged("TeachingTaskImage");
            }
        }
        private string mScheduleTooltipImage = "Image_LoadData_LoadItemNull";
        /// <summary>
        /// 排课监测
        /// </summary>
        public string ScheduleTooltipImage
        {
            get { return mScheduleTooltipImage; }
            set
            {
                if (mScheduleTooltipImage == value)
                    return;

                mScheduleTooltipImage = value;
                RaisePropertyChanged("ScheduleTooltipImage");
            }
        }
        /// <summary>
        /// Same pattern as the other image keys. Changing one stage's key does not affect the
        /// others.
        /// </summary>
        private string mCompleteImage = "Image_LoadData_LoadItemNull";
        /// <summary>
        /// 专业完成图片
        /// </summary>
        public string CompleteImage
        {
            get { return mCompleteImage; }
            set {
                if (mCompleteImage == value)
                    return;

                mCompleteImage = value;
                RaisePropertyChanged("CompleteImage");
            }
        }

        #region 命令
        /// <summary>
        /// 确认命令
        /// </summary>
        public ICommand OkCommand { get; set; }
        /// <summary>
        /// 刷新学期
        /// </summary>
        public ICommand RefreshCommand { get; set; }
        /// <summary>
        /// 选择学期
        /// </summary>
        public RelayCommand SelectTremCommand { get; set; }
        /// <summary>
        /// 重新加载
        /// </summary>
        public RelayCommand TryAgainCommand { get; set; }
        /// <summary>
        /// 取消并退出
        /// </summary>
        public RelayCommand CancelCommand { get; set; }
        /// <summary>
        /// 界面加载触发命令
        /// </summary>
        public ICommand PageLoadCommand { get; set; }
        #endregion
    }
}
