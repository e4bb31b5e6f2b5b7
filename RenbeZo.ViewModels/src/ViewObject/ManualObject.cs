/*
 * Holds the bindable state of a manual scheduling view: schedule cells, weeks, course needs,
 * toolbar drop-down sources and selections, view flags, child view models and many commands. Most
 * setters skip equal values and raise PropertyChanged by literal name, while ScheduleLimitBans,
 * CollectionId, SelectedTreeItem and ObjectId store values silently. State shared beyond the
 * instance lives in CommonConst. IsAutoCopy is mirrored there, and ViewLevelToKens maps the
 * level's hash code to this object's lazily created GUID token. Commands have no initial value and
 * must be assigned by the code that builds this object.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using RenbeZo.Models.View;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.ViewModels.ViewObject
{
    public class ManualObject : ViewModelBase
    {
        /// <summary>
        /// Plain storage with no change notification, so replacing the sequence does not update
        /// anything bound to it.
        /// </summary>
        private IEnumerable<ScheduleLimitBan> mScheduleLimitBans;

        /// <summary>
        /// 排课禁排禁调
        /// </summary>
        public IEnumerable<ScheduleLimitBan> ScheduleLimitBans
        {
            get { return mScheduleLimitBans; }
            set { mScheduleLimitBans = value; }
        }

        /// <summary>
        /// Starts empty and, like ScheduleLimitBans, is replaced without notifying the view.
        /// </summary>
        private string mCollectionId = string.Empty;

        public string CollectionId
        {
            get { return mCollectionId; }
            set { mCollectionId = value; }
        }

        /// <summary>
        /// These collections start empty rather than null, so bound lists can be read before
        /// anything is loaded. Replacing an instance raises a notification, while adds and removes
        /// rely on ObservableCollection's own events.
        /// </summary>
        private ObservableCollection<ScheduleInfo> mScheduleInfos = new ObservableCollection<ScheduleInfo>();
        private ObservableCollection<KeyValueEntity> mCleanSource = new ObservableCollection<KeyValueEntity>();

        public ObservableCollection<KeyValueEntity> CleanSource
        {
            get { return mCleanSource; }
            set
            {
                if (mCleanSource == value) return;
                mCleanSource = value;
                RaisePropertyChanged("CleanSource");
            }
        }

        private ObservableCollection<DisplayEntity> mDisplays = new ObservableCollection<DisplayEntity>();

        public ObservableCollection<DisplayEntity> Displays
        {
            get { return mDisplays; }
            set
            {
                if (mDisplays == value) return;
                mDisplays = value;
                RaisePropertyChanged("Displays");
            }
        }

        private DisplayEntity selectShowObject;
        /// <summary>
        /// 选择的视图条目
        /// </summary>
        public DisplayEntity SelectShowObject
        {
            get { return selectShowObject; }
            set
            {
                if (selectShowObject == value) return;
                selectShowObject = value;
                RaisePropertyChanged("SelectShowObject");
            }
        }
            

        private ObservableCollection<KeyValueEntity> mLockSource = new ObservableCollection<KeyValueEntity>();
        /// <summary>
        /// 锁定下拉数据源
        /// </summary>
        public ObservableCollection<KeyValueEntity> LockSource
        {
            get
            {
                return mLockSource;
            }
            set
            {
                if (mLockSource == value) return;
                mLockSource = value;
                RaisePropertyChanged("LockSource");
            }
        }

        /// <summary>
        /// The toolbar combo box has its own source and selection, separate from the clean and lock
        /// lists above.
        /// </summary>
        private ObservableCollection<KeyValueEntity> mComboBoxSource = new ObservableCollection<KeyValueEntity>();
        /// <summary>
        /// 锁定下拉数据源
        /// </summary>
        public ObservableCollection<KeyValueEntity> ComboBoxSource
        {
            get
            {
                return mComboBoxSource;
            }
            set
            {
                if (mComboBoxSource == value) return;
                mComboBoxSource = value;
                RaisePropertyChanged("ComboBoxSource");
            }
        }

        private KeyValueEntity mSelectedCleanItem;
        /// <summary>
        /// 选中的选项
        /// </summary>
        public KeyValueEntity SelectedCleanItem
        {
            get { return mSelectedCleanItem; }
            set
            {
                if (mSelectedCleanItem == value) return;
                mSelectedCleanItem = value;
                RaisePropertyChanged("SelectedCleanItem");
            }
        }

        private KeyValueEntity mSelectedLockItem;

        public KeyValueEntity SelectedLockItem
        {
            get { return mSelectedLockItem; }
            set
            {
                if (mSelectedLockItem == value) return;
                mSelectedLockItem = value;
                RaisePropertyChanged("SelectedLockItem");
            }
        }
        private KeyValueEntity mComboBoxSelectedItem;
        /// <summary>
        /// 工具栏选中的选项
        /// </summary>
        public KeyValueEntity ComboBoxSelectedItem
        {
            get { return mComboBoxSelectedItem; }
            set
            {
                if (mComboBoxSelectedItem == value) return;
                mComboBoxSelectedItem = value;
                RaisePropertyChanged("ComboBoxSelectedItem");
            }
        }

        /// <summary>
        /// Auto-property without notification, so the view is not told when the tree selection
        /// stored here changes.
        /// </summary>
        public RenbeZo.Models.System.TreeItem SelectedTreeItem { get; set; }

       

        /// <summary>
        /// Starts true. The shared CommonConst.IsAutoCopy is written only inside the setter, when
        /// the value actually changes.
        /// </summary>
        private bool mIsAutoCopy = true;
        /// <summary>
        /// 自动复制
        /// </summary>
        public bool IsAutoCopy
        {
            get { return mIsAutoCopy; }
            set
            {
                if (mIsAutoCopy == value) return;
                mIsAutoCopy = value;
                // Writes the flag into shared static state before raising the notification, so
                // handlers of IsAutoCopy already see the updated shared value.
                CommonConst.IsAutoCopy = mIsAutoCopy;
                RaisePropertyChanged("IsAutoCopy");
            }
        }

       

        private bool mIsScheduleCondition = false;
        /// <summary>
        /// 自动排课条件
        /// </summary>
        public bool IsScheduleCondition
        {
            get { return mIsScheduleCondition; }
            set
            {
                if (mIsScheduleCondition == value) return;
                mIsScheduleCondition = value;
                RaisePropertyChanged("IsScheduleCondition");
            }
        }

        private bool mIsCollection;
        /// <summary>
        /// 是否选择自动复制
        /// </summary>
        public bool IsCollection
        {
            get { return mIsCollection; }
            set
            {
                if (mIsCollection == value) return;
                mIsCollection = value;
                RaisePropertyChanged("IsCollection");
            }
        }
        private bool mCollectionIsEnabled;

        public bool CollectionIsEnabled
        {
            get { return mCollectionIsEnabled; }
            set
            {
                if (mCollectionIsEnabled == value) return;
                mCollectionIsEnabled = value;
                RaisePropertyChanged("CollectionIsEnabled");
            }
        }
        /// <summary>
        /// The equality check compares references, so assigning the same collection again raises
        /// nothing even if its contents were edited.
        /// </summary>
        public ObservableCollection<ScheduleInfo> ScheduleInfos
        {
            get { return mScheduleInfos; }
            set
            {
                if (mScheduleInfos == value) return;
                mScheduleInfos = value;
                RaisePropertyChanged("ScheduleInfos");
            }
        }
        /// <summary>
        /// 排课之前重新复制一下对象
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// No initial collection: Weeklys stays null until assigned, unlike ScheduleInfos.
        /// </summary>
        private ObservableCollection<WeeklyInfo> mWeeklys;
        public ObservableCollection<WeeklyInfo> Weeklys
        {
            get { return mWeeklys; }
            set
            {
                if (mWeeklys == value) return;
                mWeeklys = value;
                RaisePropertyChanged("Weeklys");
            }
        }

        /// <summary>
        /// 课程需求信息
        /// </summary>
        private CourseEntity mCourseSource = new CourseEntity();

        public CourseEntity CourseSource
        {
            get { return mCourseSource; }
            set
            {
                if (mCourseSource == value) return;
                mCourseSource = value;
                RaisePropertyChanged("CourseSource");
            }

        }

       
        /// <summary>
        /// 排课结果合并
        /// </summary>
        private string mObjectid = string.Empty;
        /// <summary>
        /// The token is read-only from outside. The getter creates a GUID string on first read and
        /// keeps it for the life of the object.
        /// </summary>
        public string ToKen
        {
            get
            {
                // An empty token means none has been created yet. Because the field starts as
                // string.Empty, the first read always generates one.
                if (string.IsNullOrEmpty(mToKen))
                {
                    mToKen = System.Guid.NewGuid().ToString();
                    // With no level set, the token is only generated. It is registered later when
                    // ViewLevel is assigned, because that setter reads ToKen.
                    if (ViewLevel != null)
                    {
                        if(CommonConst.ViewLevelToKens==null)
                            CommonConst.ViewLevelToKens = new Dictionary<int, string>();
                        // The indexer replaces an entry already present for this level, for example
                        // from the ViewLevel setter or from another instance with the same level.
                        CommonConst.ViewLevelToKens[ViewLevel.GetHashCode()] = mToKen;
                    }
                }
                return mToKen;
            }
        }

        private bool mIsBusy = false;

        public bool IsBusy
        {
            get { return mIsBusy; }
            set
            {
                if (mIsBusy == value) return;
                mIsBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Backing field for ToKen, declared apart from its property; string.Empty marks that no
        /// token exists yet.
        /// </summary>
        private string mToKen = string.Empty;

        /// <summary>
        /// 选择周信息
        /// </summary>
        private WeeklyInfo mSelectedWeeklyInfo;
        public WeeklyInfo SelectedWeeklyInfo
        {
            get { return mSelectedWeeklyInfo; }
            set
            {
                if (mSelectedWeeklyInfo == value) return;
                // Only non-null selections are logged. The log call runs before the field is
                // updated and records the incoming week's KeyId.
                if (value != null)
                    Log.SaveAs(this.GetType(), "选中的周信息：" + value.KeyId, null);
                mSelectedWeeklyInfo = value;
                RaisePropertyChanged("SelectedWeeklyInfo");


            }
        }
        /// <summary>
        /// Pointer-event commands for the view; like every ICommand property here, each stays null
        /// until assigned.
        /// </summary>
        public System.Windows.Input.ICommand RightCommand { get; set; }
        public System.Windows.Input.ICommand MouseLeaveCommand { get; set; }
        public System.Windows.Input.ICommand MouseEnterCommand { get; set; }
        public System.Windows.Input.ICommand MouseMoveCommand { get; set; }

        /// <summary>
        /// 周切换
        /// </summary>
        public System.Windows.Input.ICommand WeeklySelectedCommand { get; set; }
        /// <summary>
        /// 视图加载完成命令
        /// </summary>
        public System.Windows.Input.ICommand ViewLoadCommand { get; set; }
        /// <summary>
        /// 压缩命令
        /// </summary>
        public System.Windows.Input.ICommand ShortForCommand { get; set; }
        /// <summary>
        /// 锁定命令
        /// </summary>
        public System.Windows.Input.ICommand ToolsLockCommand { get; set; }
        /// <summary>
        /// 删除命令
        /// </summary>
        public System.Windows.Input.ICommand ToolsCleanCommand { get; set; }
        /// <summary>
        /// 选择命令
        /// </summary>
        public System.Windows.Input.ICommand ToolsDisplayCommand { get; set; }

        /// <summary>
        /// 选项的事件
        /// </summary>
        public System.Windows.Input.ICommand ComboBoxSelectedCommand { get; set; }
        /// <summary>
        /// 单周复制命令
        /// </summary>
        public System.Windows.Input.ICommand CopyByWeekCommand { get; set; }
        /// <summary>
        /// 更新至集控
        /// </summary>
        public System.Windows.Input.ICommand UpdateUpResources { get; set; }
        /// <summary>
        /// 自动复制
        /// </summary>
        public System.Windows.Input.ICommand AutoCopyCommand { get; set; }
        /// <summary>
        /// 排课条件
        /// </summary>
        public System.Windows.Input.ICommand ScheduleConditionCommand { get; set; }
        /// <summary>
        /// 刷新当前周
        /// </summary>
        public System.Windows.Input.ICommand RefreshCurrentWeekCommand { get; set; }
        /// <summary>
        /// 清空所有周
        /// </summary>
        public System.Windows.Input.ICommand CleanAllWeekCommand { get; set; }
        /// <summary>
        /// 清空当前周
        /// </summary>
        public System.Windows.Input.ICommand CleanWeekCommand { get; set; }

        /// <summary>
        /// 选择了粘贴复制的方式后的命令
        /// </summary>
        public System.Windows.Input.ICommand CollectionCommand { get; set; }

        /// <summary>
        /// 当前级别【班级，老师，班主任】
        /// </summary>
        private ViewLevelEnum? mViewLevel;
        /// <summary>
        /// Nullable, so the object can exist before a level is chosen.
        /// </summary>
        public ViewLevelEnum? ViewLevel
        {
            get { return mViewLevel; }
            set
            {
                // The nullable comparison means that assigning the same level, or null when
                // already null, returns here and leaves the token registry untouched.
                if (mViewLevel == value) return;
                if (CommonConst.ViewLevelToKens == null)
                    CommonConst.ViewLevelToKens = new Dictionary<int, string>();
                // Stores the new level, then registers it with this object's token. This runs on
                // every change, including a change to null; reading ToKen creates the token if it
                // does not exist yet, and an entry already present for the level is replaced.
                mViewLevel = value;
                // For a null level, Nullable's GetHashCode returns 0, so clearing the level
                // registers the token under key 0.
                CommonConst.ViewLevelToKens[value.GetHashCode()] = ToKen;
                RaisePropertyChanged("ViewLevel");
            }
        }

        /// <summary>
        /// 主单元
        /// </summary>
        private CellObject mMainCell;
        /// <summary>
        /// The main cell is replaced by reference, and the view is notified only when a different
        /// object is assigned.
        /// </summary>
        public CellObject MainCell
        {
            get { return mMainCell; }
            set
            {
                if (mMainCell == value) return;
                mMainCell = value;
                RaisePropertyChanged("MainCell");
            }
        }
        /// <summary>
        /// 是否压缩
        /// </summary>
        private bool mIsShortFor;

        public bool IsShortFor
        {
            get { return mIsShortFor; }
            set
            {
                if (mIsShortFor == value) return;
                mIsShortFor = value;
                RaisePropertyChanged("IsShortFor");
            }
        }

        /// <summary>
        /// 是否排课完成
        /// </summary>
        private bool mIsScheduleComplete;
        public bool IsScheduleComplete
        {
            get { return mIsScheduleComplete; }
            set
            {
                if (mIsScheduleComplete == value) return;
                mIsScheduleComplete = value;
                RaisePropertyChanged("IsScheduleComplete");
            }
        }

        /// <summary>
        /// Tree, related-course and unscheduled-course child view models are held by reference.
        /// Each setter notifies only when a different instance is assigned.
        /// </summary>
        TreeViewModel mTreeVm;
        /// <summary>
        /// 树状控件绑定对象
        /// </summary>
        public TreeViewModel TreeVm
        {
            get { return mTreeVm; }
            set
            {
                if (mTreeVm == value) return;
                mTreeVm = value;
                RaisePropertyChanged("TreeVm");
            }
        }

        RelationCourseViewModel mCellMinisVm;
        /// <summary>
        /// 细胞视图
        /// </summary>
        public RelationCourseViewModel CellMinisVm
        {
            get { return mCellMinisVm; }
            set
            {
                if (mCellMinisVm == value) return;
                mCellMinisVm = value;
                RaisePropertyChanged("CellMinisVm");
            }
        }

        NotScheduleCourseViewModel mNotScheduleVm;
        /// <summary>
        /// 未排课视图
        /// </summary>
        public NotScheduleCourseViewModel NotScheduleVm
        {
            get { return mNotScheduleVm; }
            set
            {
                if (mNotScheduleVm == value) return;
                mNotScheduleVm = value;
                RaisePropertyChanged("NotScheduleVm");
            }
        }
    }
}
