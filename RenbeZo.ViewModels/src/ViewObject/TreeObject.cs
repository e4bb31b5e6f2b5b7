/*
 * Holds the bindable state for a tree panel with search: the tree items, the search text and its
 * watermark, the grade and status lists with their selections, and the course and teacher
 * dimension lists with their selected entries. Most setters skip unchanged values and raise
 * PropertyChanged, but ToKen, ViewLevel, IsRelevant and CanRelevant only store the value and raise
 * nothing. SearchName is the one setter with a side effect: it runs SearchCommand with the new
 * text, if that command has been assigned. The commands carry no behaviour here and are wired by
 * the code that assigns them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Models;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.Models.Enums;


namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// 树结构
    /// </summary>
    public class TreeObject : ViewModelBase
    {
        /// <summary>
        /// Starts null, so the tree is empty until a collection is assigned to TreeItem.
        /// </summary>
        private ObservableCollection<TreeItem> mTreeItems;
        /// <summary>
        /// 树
        /// </summary>
        public ObservableCollection<TreeItem> TreeItem
        {
            get { return this.mTreeItems; }
            set
            {
                if (this.mTreeItems == value)
                    return;

                mTreeItems = value;
                // The lambda overload of RaisePropertyChanged takes the name from the expression,
                // so a rename keeps the notification in step. The string overload used elsewhere
                // in this class does not.
                RaisePropertyChanged(() => TreeItem);
            }
        }

        private string mSearchName = string.Empty;
        /// <summary>
        /// 搜索名称
        /// </summary>
        public string SearchName
        {
            get { return mSearchName; }
            set
            {
                if (mSearchName == value)
                    return;

                // The new text is stored before SearchCommand runs, so the command sees it when
                // reading SearchName. PropertyChanged is raised only after the search returns. The
                // command is executed without checking CanExecute. Typing the same text again is
                // stopped by the guard above, so it triggers no new search.
                mSearchName = value;
                if (SearchCommand != null)
                    SearchCommand.Execute(value);

                RaisePropertyChanged("SearchName");
            }
        }
        /// <summary>
        /// No change notification is raised here, so a binding to ToKen does not refresh when code
        /// changes it.
        /// </summary>
        private string mToKen = string.Empty;

        /// <summary>
        /// 令牌
        /// </summary>
        public string ToKen
        {
            get { return mToKen; }
            set { mToKen = value; }
        }

        /// <summary>
        /// Nullable, where null means no level is set. Like ToKen, the setter stores the value
        /// without raising PropertyChanged.
        /// </summary>
        private ViewLevelEnum? mViewLevel;
        public ViewLevelEnum? ViewLevel
        {
            get { return mViewLevel; }
            set { mViewLevel = value; }
        }

        /// <summary>
        /// 年级
        /// </summary>
        private ObservableCollection<SysGrade> mGrades = new ObservableCollection<SysGrade>();
        /// <summary>
        /// Starts as an empty collection, not null, so a bound list has a target from the start.
        /// </summary>
        public ObservableCollection<SysGrade> Grades
        {
            get { return mGrades; }
            set
            {
                if (mGrades == value)
                    return;

                mGrades = value;
                RaisePropertyChanged("Grades");
            }
        }
        /// <summary>
        /// 当前状态
        /// </summary>
        private ObservableCollection<KeyValueEntity> mStatusEntities = new ObservableCollection<KeyValueEntity>();
        /// <summary>
        /// Also starts empty. SelectedStatus is expected to be an item from this collection, but
        /// nothing here checks that.
        /// </summary>
        public ObservableCollection<KeyValueEntity> StatusEntities
        {
            get { return mStatusEntities; }
            set
            {
                if (mStatusEntities == value)
                    return;

                mStatusEntities = value;
                RaisePropertyChanged("StatusEntities");
            }
        }
        /// <summary>
        /// Defaults to true, so the grade selector starts visible.
        /// </summary>
        private bool mGradeVisible = true;
        /// <summary>
        /// 年级是否可见
        /// </summary>
        public bool GradeVisible
        {
            get { return this.mGradeVisible; }
            set
            {
                if (this.mGradeVisible == value)
                    return;

                this.mGradeVisible = value;

                RaisePropertyChanged("GradeVisible");
            }
        }
        /// <summary>
        /// Both this flag and CanRelevant default to false and are stored without notification.
        /// CanRelevant is not checked when IsRelevant is set.
        /// </summary>
        private bool mIsRelevant = false;
        /// <summary>
        /// 是否开启紧密关联
        /// </summary>
        public bool IsRelevant
        {
            get { return mIsRelevant; }
            set
            {
                mIsRelevant = value;
            }
        }
        private bool mCanRelevant = false;
        /// <summary>
        /// 能否紧密关联
        /// </summary>
        public bool CanRelevant
        {
            get { return mCanRelevant; }
            set { mCanRelevant = value; }
        }

        private KeyValueEntity mSelectedStatus;
        public KeyValueEntity SelectedStatus
        {
            get { return this.mSelectedStatus; }
            set
            {
                if (this.mSelectedStatus == value)
                    return;

                this.mSelectedStatus = value;
                RaisePropertyChanged(() => SelectedStatus);
            }
        }

        /// <summary>
        /// 选择的树节点
        /// </summary>
        private TreeItem mSelectedTreeItem;
        /// <summary>
        /// Bound to the tree's selection. Nothing here checks that the item belongs to the current
        /// TreeItem collection.
        /// </summary>
        public TreeItem SelectedTreeItem
        {
            get { return mSelectedTreeItem; }
            set
            {
                if (mSelectedTreeItem == value)
                    return;

                mSelectedTreeItem = value;
                RaisePropertyChanged("SelectedTreeItem");
            }
        }

        /// <summary>
        /// 是否课程维度选中
        /// </summary>
        private bool isCourseDimension=false;
        /// <summary>
        /// The course and teacher dimension flags are independent; setting one does not clear the
        /// other.
        /// </summary>
        public bool IsCourseDimension
        {
            get { return isCourseDimension; }
            set
            {
                if (isCourseDimension == value)
                    return;

                isCourseDimension = value;
                RaisePropertyChanged("IsCourseDimension");
            }
        }

        /// <summary>
        /// 是否教师维度选中
        /// </summary>
        private bool isTeacherDimension;
        public bool IsTeacherDimension
        {
            get { return isTeacherDimension; }
            set
            {
                if (isTeacherDimension == value)
                    return;

                isTeacherDimension = value;
                
                RaisePropertyChanged("IsTeacherDimension");
            }
        }

        /// <summary>
        /// 维度选择
        /// </summary>
        private TeacherDimensionInfo selecTeacherDimensionInfo;
        /// <summary>
        /// The teacher and course selections share the TeacherDimensionInfo type, as do their two
        /// lists, so both dimensions use the same element type.
        /// </summary>
        public TeacherDimensionInfo SelecTeacherDimensionInfo
        {
            get { return selecTeacherDimensionInfo; }
            set {
                if (selecTeacherDimensionInfo == value)
                    return;
                selecTeacherDimensionInfo = value;
               
                RaisePropertyChanged("SelecTeacherDimensionInfo");
            }
        }

        /// <summary>
        /// 维度选择
        /// </summary>
        private TeacherDimensionInfo selecCourseDimensionInfo;
        public TeacherDimensionInfo SelecCourseDimensionInfo
        {
            get { return selecCourseDimensionInfo; }
            set
            {
                if (selecCourseDimensionInfo == value)
                    return;
                selecCourseDimensionInfo = value;

                RaisePropertyChanged("SelecCourseDimensionInfo");
            }
        }

        /// <summary>
        /// 课程维度
        /// </summary>
        private ObservableCollection<TeacherDimensionInfo> courseDimensionInfos=new ObservableCollection<TeacherDimensionInfo>();
        /// <summary>
        /// Both dimension lists start empty rather than null.
        /// </summary>
        public ObservableCollection<TeacherDimensionInfo> CourseDimensionInfos
        {
            get { return courseDimensionInfos; }
            set {
                if (courseDimensionInfos == value)
                    return;

                courseDimensionInfos = value;
                RaisePropertyChanged("CourseDimensionInfos");
            }
        }

        /// <summary>
        /// 教师维度值
        /// </summary>
        private ObservableCollection<TeacherDimensionInfo> teacherDimensionInfos=new ObservableCollection<TeacherDimensionInfo>();
        public ObservableCollection<TeacherDimensionInfo> TeacherDimensionInfos
        {
            get { return teacherDimensionInfos; }
            set {
                if (teacherDimensionInfos == value)
                    return;
                teacherDimensionInfos = value;
               
                RaisePropertyChanged("TeacherDimensionInfos");
            }
        }

        /// <summary>
        /// 搜索水印
        /// </summary>
        private string searchWateMark = "搜索";
        /// <summary>
        /// Starts with a fixed placeholder text shown in the empty search box.
        /// </summary>
        public string SearchWateMark
        {
            get { return searchWateMark; }
            set {
                if (searchWateMark == value)
                    return;

                searchWateMark = value;
                RaisePropertyChanged("SearchWateMark");
            }
        }

        private ObservableCollection<TreeItem> mInitData = new ObservableCollection<TreeItem>();

        #region 命令
        /// <summary>
        /// 搜索
        /// </summary>
        public ICommand SearchCommand { get; set; }
        /// <summary>
        /// 排班搜索
        /// </summary>
        public ICommand SchduleSearchCommand { get; set; }

        /// <summary>
        /// 教师维度变更
        /// </summary>
        public ICommand TeacherDimensionsChangedCommand { get; set; }
        /// <summary>
        /// 课程维度变更
        /// </summary>
        public ICommand CourseDimensionsChangedCommand { get; set; }
        /// <summary>
        /// 选择变更
        /// </summary>
        public ICommand SelectedChangedCommand { get; set; }
        /// <summary>
        /// 界面加载触发命令
        /// </summary>
        public ICommand OnLoadCommmand { get; set; }
        /// <summary>
        /// 展开折叠
        /// </summary>
        public RelayCommand<bool> IsExpandedAllCommand { get; set; }

        /// <summary>
        /// 紧密关联命令
        /// </summary>
        public ICommand RelevantCommand { get; set; }
        #endregion
    }
}
