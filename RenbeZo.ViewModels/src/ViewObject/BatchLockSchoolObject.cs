/*
 * Backs a batch lock screen: choosing a node in the search tree loads lock rows through
 * ILockService, and the user then sends lock or unlock requests for rows, week columns, single
 * cells or the whole table. SelectedWeekChanged and Selected_WeekTypeChange build the visible week
 * range and apply the all, odd or even filter. Each request runs on a background task between
 * lockObject.SetDection(true) and SetDection(false); RefreshSchool then queries the rows again,
 * and RefreshCheck recomputes the row, column and header check states. When code changes a check
 * box, it sets IsRefresh first, and the matching command handler clears that flag and skips one
 * call. Load must run before the week list is read, because it builds WeekInfos.
 */
namespace RenbeZo.ViewModels.ViewObject
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;

    using RenbeZo.IServices;
    using RenbeZo.Models;
    using RenbeZo.Models.Enums;
    using RenbeZo.Models.Lock;
    using RenbeZo.Models.System;
    using RenbeZo.Models.View;
    using RenbeZo.ViewModels.Helper;

    #endregion

    /// <summary>
    /// Holds the rows, week columns and check states for one tree view type, set once in the
    /// constructor.
    /// </summary>
    public class BatchLockSchoolObject : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Used to query rows (SearchWeekItem) and to send lock changes (LockSchool).
        /// </summary>
        private readonly ILockService service;
        private TreeItemType type;
        private string showTitleName;
        private ObservableCollection<LockWeekItem> lockData;
        protected SearchTrewViewModel searchTree;
        /// <summary>
        /// The owning view model; this class only calls SetDection on it, with true before work and
        /// false after.
        /// </summary>
        private BatchLockSchoolViewModel lockObject;
        /// <summary>
        /// Header check box state; its IsRefresh flag makes AllCheck and LockWeekByCondition skip
        /// one call after RefreshCheck has changed IsChecked.
        /// </summary>
        private AllCheckObject allCheckObject;

        /// <summary>
        /// One entry per week from 1 to totalWeek, built by InitColumns; RefreshCheck sets each
        /// entry's IsChecked from the rows' lock status for that week.
        /// </summary>
        private List<LockColumnParam> columnItems;

        private WeeklyInfo startWeek;
        private WeeklyInfo endweek;
        private ObservableCollection<WeeklyInfo> weekItems;
        private ObservableCollection<WeekItem> weekInfos;
        /// <summary>
        /// Week numbers left selected by the last Selected_WeekTypeChange; cleared and refilled on
        /// each call.
        /// </summary>
        private List<int> selectWeekCollection;
        /// <summary>
        /// Reapplied by SelectedWeekChanged, so changing the start or end week keeps the odd or
        /// even filter.
        /// </summary>
        private WeekSelectType SelectWeekType;

        /// <summary>
        /// Set by ItemCheckChanged so that the next CheckChanged call returns early instead of
        /// setting every row; cleared by that call or after 100 ms.
        /// </summary>
        private bool isSingleCheck;
        private bool isCheckAll;

        private bool isAllowOperation;
        private int selectCount;
        private int selectWeekInfo;

        private bool isAllChecked;

        private string butText = "锁定/解锁已选";

        /// <summary>
        /// Starting value only; the constructor and LoadWeekItems replace it with
        /// CommonConst.TotalWeek.
        /// </summary>
        private int totalWeek = 10;
        /// <summary>
        /// ItemCellLock ignores weeks at or before this value; while it is 0, no week is blocked.
        /// </summary>
        private int curWeek;
        private bool isClassLevel;
        /// <summary>
        /// False until the first Load; later calls reload rows for the current tree selection
        /// instead of reloading the tree. Cleanup resets it.
        /// </summary>
        private bool isLoad;
        #endregion

        #region ColumnParam
        public List<LockColumnParam> ColumnItems
        {
            get { return this.columnItems; }
            set
            {
                // Only a new list raises a change; changes made to the same list are announced
                // through RefreshColumn.
                if (this.columnItems == value)
                {
                    return;
                }

                this.columnItems = value;
                this.RefreshColumn();
            }
        }

        /// <summary>
        /// Raises ColumnItems without replacing the list, so bindings read again the column states
        /// that RefreshCheck changed in place.
        /// </summary>
        private void RefreshColumn()
        {
            this.RaisePropertyChanged("ColumnItems");
        }

        public AllCheckObject AllCheckObject
        {
            get
            {
                return this.allCheckObject;
            }

            set
            {
                if (this.allCheckObject == value)
                {
                    return;
                }

                this.allCheckObject = value;

                this.RaisePropertyChanged("AllCheckObject");
            }
        }

        public string ShowTitleName
        {
            get
            {
                return this.showTitleName;
            }

            set
            {
                if (this.showTitleName == value)
                {
                    return;
                }

                this.showTitleName = value;
                this.RaisePropertyChanged("ShowTitleName");
            }
        }

        /// <summary>
        /// 学期课表总周数(注：此总周数并非是学期计算出来的总周数，而是课表需要的总周数)
        /// </summary>
        public int TotalWeek
        {
            get
            {
                return this.totalWeek;
            }

            set
            {
                if (this.totalWeek == value)
                {
                    return;
                }

                this.totalWeek = value;
                this.RaisePropertyChanged("TotalWeek");
            }
        }

        public bool IsCheckAll
        {
            get
            {
                return this.isCheckAll;
            }

            set
            {
                if (isCheckAll == value)
                {
                    return;
                }
                this.isCheckAll = value;
                this.RaisePropertyChanged("IsCheckAll");
            }
        }

        public int CurWeek
        {
            get
            {
                return this.curWeek;
            }

            set
            {
                if (this.curWeek == value)
                {
                    return;
                }

                this.curWeek = value;

                this.RaisePropertyChanged("CurWeek");
            }
        }

        /// <summary>
        /// True only for ClassMangeAdmin, set in the constructor; this class itself only writes it
        /// to the console.
        /// </summary>
        public bool IsClassLevel
        {
            get
            {
                return this.isClassLevel;
            }

            set
            {
                if (this.isClassLevel == value)
                {
                    return;
                }

                this.isClassLevel = value;
                this.RaisePropertyChanged("IsClassLevel");
            }
        }
        #endregion

        #region start To End
        /// <summary>
        /// 学周列表的集合
        /// </summary>
        public ObservableCollection<WeeklyInfo> WeekItems
        {
            get
            {
                return this.weekItems;
            }

            set
            {
                if (this.weekItems == value)
                {
                    return;
                }

                this.weekItems = value;
                this.RaisePropertyChanged("WeekItems");
            }
        }

        /// <summary>
        /// 开始周
        /// </summary>
        public WeeklyInfo StartWeek
        {
            get
            {
                return this.startWeek;
            }

            set
            {
                if (this.startWeek == value)
                {
                    return;
                }

                this.startWeek = value;
                // SelectedWeekChanged runs before the change is raised and returns early until
                // both StartWeek and EndWeek are set.
                this.SelectedWeekChanged();
                this.RaisePropertyChanged("StartWeek");
            }
        }

        /// <summary>
        /// 结束周
        /// </summary>
        public WeeklyInfo EndWeek
        {
            get
            {
                return this.endweek;
            }

            set
            {
                if (this.endweek == value)
                {
                    return;
                }

                this.endweek = value;
                // Rebuilds WeekInfos from the new range, as in the StartWeek setter.
                this.SelectedWeekChanged();
                this.RaisePropertyChanged("EndWeek");
            }
        }
        #endregion

        #region WeekInfos
        /// <summary>
        /// 页面周的集合
        /// </summary>
        public ObservableCollection<WeekItem> WeekInfos
        {
            get { return this.weekInfos; }
            set
            {
                if (this.weekInfos == value)
                {
                    return;
                }

                this.weekInfos = value;
                this.RaisePropertyChanged("WeekInfos");
            }
        }

        public List<int> SelectWeekCollection
        {
            get
            {
                return this.selectWeekCollection;
            }

            set
            {
                if (this.selectWeekCollection == value)
                {
                    return;
                }

                this.selectWeekCollection = value;
                this.RaisePropertyChanged("SelectWeekCollection");
            }
        }
        #endregion

        #region Properties
        public ObservableCollection<LockWeekItem> LockData
        {
            get { return this.lockData; }
            set
            {
                if (this.lockData == value)
                {
                    return;
                }

                this.lockData = value;
                this.RaisePropertyChanged("LockData");
            }
        }

        public SearchTrewViewModel SearchTree
        {
            get
            {
                return this.searchTree;
            }

            set
            {
                if (this.searchTree == value)
                {
                    return;
                }

                this.searchTree = value;
                this.RaisePropertyChanged("SearchTree");
            }
        }

        public ICommand AllCheckCommand { get; set; }

        public ICommand ItemCheckCommand { get; set; }

        public ICommand ColumnCheckCommand { get; set; }

        public ICommand ItemCellLockCommand { get; set; }

        public ICommand ItemLockShowCommand { get; set; }

        public ICommand CheckChangedCommand { get; set; }

        public ICommand ItemCheckChangedCommand { get; set; }

        public ICommand SelectWeekTypeCommand { get; set; }

        public ICommand LockWeekCommand { get; private set; }

        public TreeItemType ViewTypeEnum
        {
            get
            {
                return this.type;
            }

            set
            {
                // No equality check, so each assignment raises a change, even when the value is
                // the same.
                this.type = value;
                this.RaisePropertyChanged("ViewTypeEnum");
            }
        }

        public string ButText
        {
            get
            {
                return this.butText;
            }

            set
            {
                this.butText = value;
                this.RaisePropertyChanged("ButText");
            }
        }

        public bool IsAllowOperation
        {
            get
            {
                return this.isAllowOperation;
            }

            set
            {
                this.isAllowOperation = value;
                this.RaisePropertyChanged("IsAllowOperation");
            }
        }

        public int SelectCount
        {
            get
            {
                return this.selectCount;
            }

            set
            {
                this.selectCount = value;
                // Each count update recomputes IsAllowOperation, which reads WeekInfos, so
                // WeekInfos must already be built.
                this.IsAllowCollection();
                this.RaisePropertyChanged("SelectCount");
            }
        }

        public int SelectWeekInfo
        {
            get
            {
                return this.selectWeekInfo;
            }

            set
            {
                this.selectWeekInfo = value;
                this.RaisePropertyChanged("SelectWeekInfo");
            }
        }
        #endregion

        #region constructors and destructors

        /// <summary>
        /// Order matters: ViewTypeEnum must be set before SearchDisplayTitle, TotalWeek before
        /// InitColumns, and LockData before the tree event is wired, because the handler clears it.
        /// </summary>
        public BatchLockSchoolObject(BatchLockSchoolViewModel lockObject, ILockService service, TreeItemType type)
        {
            this.SelectWeekCollection = new List<int>();
            this.lockObject = lockObject;
            this.service = service;
            this.SearchTree = new SearchTrewViewModel(type);
            this.IsClassLevel = type == TreeItemType.ClassMangeAdmin;
            this.ViewTypeEnum = type;
            this.TotalWeek = CommonConst.TotalWeek;
            // Written to the field directly, so no change notification is raised.
            this.curWeek = 0;

            this.SearchDisplayTitle();
            this.allCheckObject = new AllCheckObject();

            // Reads the field just set through TotalWeek; for example, a CommonConst.TotalWeek of
            // 20 gives columns for weeks 1 to 20.
            this.InitColumns(totalWeek);

            this.AllCheckCommand = new RelayCommand<bool>(this.AllCheck);
            this.ColumnCheckCommand = new RelayCommand<LockColumnParam>(ColumnCheck);
            this.ItemCheckCommand = new RelayCommand<LockWeekItem>(ItemCheck);

            this.ItemCellLockCommand = new RelayCommand<LockColumnParam>(ItemCellLock);
            this.ItemLockShowCommand = new RelayCommand<LockWeekItem>(ItemLockShow);

            this.LockData = new ObservableCollection<LockWeekItem>();
            this.ItemCheckChangedCommand = new RelayCommand<bool>(ItemCheckChanged);
            this.CheckChangedCommand = new RelayCommand<bool>(CheckChanged);

            // Each new tree selection clears the rows and starts a background query through
            // SearchTreeOnSelectTreeItemChanged.
            this.SearchTree.SelectTreeItemChanged += this.SearchTreeOnSelectTreeItemChanged;
            this.SelectWeekTypeCommand =
                new RelayCommand<WeekSelectType>(this.Selected_WeekTypeChange);


            LockWeekCommand = new RelayCommand<bool>(LockWeekByCondition);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// 加载所有的教学周
        /// </summary>
        public void LoadWeekItems()
        {


            // Resets the filter to all weeks, so a reload starts with every week in range
            // selected.
            this.SelectWeekType = WeekSelectType.ALlWeek;

            this.TotalWeek = CommonConst.TotalWeek;

            this.WeekItems = ScheduleHelper.ToWeekly(CommonConst.TotalWeek);

            // Starts at the current week when it is in the list; otherwise falls back to week 1.
            // For example, CurWeek 25 with TotalWeek 20 gives start week 1.
            this.StartWeek =
                this.WeekItems.FirstOrDefault(M => M.KeyId == CommonConst.CurWeek);
            if (this.startWeek == null)
            {
                this.StartWeek =
                    this.WeekItems.FirstOrDefault(M => M.KeyId == 1);
            }

            this.EndWeek =
                this.WeekItems.FirstOrDefault(M => M.KeyId == CommonConst.TotalWeek);

            // Called explicitly because the StartWeek and EndWeek setters skip SelectedWeekChanged
            // when the value is equal, or when the other end is still null.
            this.SelectedWeekChanged();
        }

        public void SearchDisplayTitle()
        {
            // ClassAdmin and ClassMangeAdmin share one title; any other type leaves ShowTitleName
            // unchanged.
            switch (this.ViewTypeEnum)
            {
                case TreeItemType.ClassMangeAdmin:
                case TreeItemType.ClassAdmin:
                    this.ShowTitleName = "所有班级情况";
                    break;
                case TreeItemType.TeacherMangeAdmin:
                    this.ShowTitleName = "所有教师情况";
                    break;
                case TreeItemType.CourseMangeAdmin:
                    this.ShowTitleName = "所有课程情况";
                    break;
                case TreeItemType.ClassRoomMangeAdmin:
                    this.ShowTitleName = "所有教室情况";
                    break;
                default:
                    break;
            }
        }

        public void IsAllowCollection()
        {
            // True only when at least one row is checked and at least one visible week is
            // selected. For example, a range of 3 to 3 with the even-week filter selects no week,
            // so the result is false even with rows checked.
            this.IsAllowOperation = this.SelectCount > 0 && this.WeekInfos.Where(M => M.IsSelected).ToList().Count > 0;
        }

        

        #endregion

        #region Methods

        /// <summary>
        /// Runs the lock (true) or unlock (false) request for the checked rows over the selected
        /// weeks. A call made while allCheckObject.IsRefresh is set only clears the flag.
        /// </summary>
        private void LockWeekByCondition(bool obj)
        {
            if (allCheckObject.IsRefresh)
            {
                allCheckObject.IsRefresh = false;
                return;
            }

            // The dictionary is built inside the worker task, so lockData and WeekInfos are read
            // off the UI thread.
            Task.Factory.StartNew(() =>
            {
                Dictionary<LockWeekItem, List<int>> dict = new Dictionary<LockWeekItem, List<int>>();
              
                foreach (var item in lockData.Where(M => M.IsChecked).ToList())
                {
                    // Every checked row gets the same list: the week numbers currently selected in
                    // WeekInfos.
                    var weeks = WeekInfos.Where(M => M.IsSelected).ToList().Select(G => G.WeekNumber).ToList();
                    dict[item] = weeks.ToList();
                }
                this.lockObject.SetDection(true);
                // The count returned by the service is the number shown in the result dialog.
                var number = LockSchool(dict, obj);
                this.RefreshSchool();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MessageBoxExControl.Default.ShowDialog(obj ? "锁定提示" : "解锁提示",
                        string.Format("已经成功{0}课程{1}个！", obj ? "锁定" : "解锁", number), 370, 170, null, false, 3000);
                });
                
                // The busy state stays on 200 ms longer before SetDection(false).
                Thread.Sleep(200);
                this.lockObject.SetDection(false);
                Thread.Sleep(50);
            });
        }

        private void SelectedWeekChanged()
        {
            // Nothing is built until both ends are set, which happens during the first
            // LoadWeekItems.
            if (endweek == null || startWeek == null) return;
            List<WeekItem> items = new List<WeekItem>();
            foreach (WeeklyInfo week in this.WeekItems)
            {
                WeekItem weekItem = new WeekItem();
                // The range is inclusive: start 3 and end 6 give weeks 3, 4, 5 and 6. If start is
                // after end, the list is empty.
                if (week.KeyId >= StartWeek.KeyId && week.KeyId <= EndWeek.KeyId)
                {
                    // Toggling a week in the view calls IsAllowCollection, so IsAllowOperation
                    // follows the selected weeks.
                    weekItem.CheckAction = IsAllowCollection;
                    weekItem.WeekNumber = week.KeyId;
                    weekItem.IsSelected = true;
                    if (CommonConst.CurWeek == week.KeyId)
                    {
                        weekItem.IsThisWeek = true;
                    }

                    items.Add(weekItem);
                }
            }
            if (WeekInfos != null)
            {
                // The old collection is emptied before being replaced, so anything still bound to
                // it shows no stale weeks.
                WeekInfos.Clear();
            }
            WeekInfos = new ObservableCollection<WeekItem>(items);

            // Every new week starts selected; reapplying the saved filter then narrows the
            // selection to odd or even weeks.
            Selected_WeekTypeChange(SelectWeekType);

            // Recounting the checked rows triggers IsAllowCollection on the new WeekInfos.
            this.SelectCount = this.lockData.Where(M => M.IsChecked).ToList().Count;
        }

        /// <summary>
        /// Selects weeks by parity and records the result in SelectWeekCollection. For example,
        /// weeks 3 to 6 with SingleWeek select 3 and 5; with DoubleWeek they select 4 and 6.
        /// </summary>
        private void Selected_WeekTypeChange(WeekSelectType obj)
        {
            SelectWeekCollection.Clear();
            this.SelectWeekType = obj;

            foreach (WeekItem weekItem in this.WeekInfos)
            {
                // Any other enum value leaves each IsSelected unchanged, but the weeks that are
                // already selected are still collected.
                switch (obj)
                {
                    case WeekSelectType.ALlWeek:
                        weekItem.IsSelected = true;
                        break;
                    case WeekSelectType.SingleWeek:
                        if ((weekItem.WeekNumber % 2) != 0)
                        {
                            weekItem.IsSelected = true;
                        }
                        else
                        {
                            weekItem.IsSelected = false;
                        }
                        break;
                    case WeekSelectType.DoubleWeek:
                        if ((weekItem.WeekNumber % 2) == 0)
                        {
                            weekItem.IsSelected = true;
                        }
                        else
                        {
                            weekItem.IsSelected = false;
                        }
                        break;
                }
                if (weekItem.IsSelected)
                {
                    selectWeekCollection.Add(weekItem.WeekNumber);
                }
            }
        }

        /// <summary>
        /// Handles a single row check box: recounts checked rows and syncs the header. IsCheckAll
        /// is also true when there are no rows, since 0 equals 0.
        /// </summary>
        private void ItemCheckChanged(bool isChecked)
        {

            this.isSingleCheck = true;
            SelectCount = lockData.Where(M => M.IsChecked).Count();
            IsCheckAll = lockData.Count() == SelectCount;
            // Clears the guard after 100 ms, so a later real header click is no longer skipped.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                this.isSingleCheck = false;
            });
        }

        /// <summary>
        /// Handles the header check box by setting every row to the same state, unless the call
        /// came from ItemCheckChanged updating the header.
        /// </summary>
        private void CheckChanged(bool isChecked)
        {
            if (this.isSingleCheck)
            {
                this.isSingleCheck = false;
                return;
            }

            this.IsCheckAll = isChecked;

            foreach (var item in this.lockData)
            {
                item.IsChecked = isChecked;
            }


            this.SelectCount = this.lockData.Where(M => M.IsChecked).ToList().Count;
        }

        /// <summary>
        /// Writes the field directly without notification; a totalWeek of 0 or less gives an empty
        /// list.
        /// </summary>
        private void InitColumns(int totalWeek)
        {
            columnItems = new List<LockColumnParam>();

            for (int i = 1; i <= totalWeek; i++)
            {
                var param = new LockColumnParam();
                param.Week = i;
                param.IsRefresh = false;

                columnItems.Add(param);
            }
        }

        /// <summary>
        /// Clears the rows at once, then loads rows for the new selection on a worker task. A null
        /// selection only blanks the title.
        /// </summary>
        private void SearchTreeOnSelectTreeItemChanged(TreeItem item)
        {
            this.LockData.Clear();

            if (item == null)
            {
                this.ShowTitleName = string.Empty;
                return;
            }


            this.ShowTitleName = item.Display;

            Task.Factory.StartNew(() =>
            {
                SearchCourseInfo(item);
            }).ContinueWith(t => DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.lockObject.SetDection(false);
            }));

        }

        /// <summary>
        /// Queries the rows for a tree item, then fills lockData on the UI thread with 1-based
        /// Index values and refreshes the check states.
        /// </summary>
        private void SearchCourseInfo(TreeItem item)
        {
            Console.WriteLine(isClassLevel);

            IEnumerable<LockWeekItem> result = null;

            // A classroom item is queried as ClassRoomAdmin; any other item is queried with the
            // view's own type.
            var weeklockVms = service.SearchWeekItem(item.TreeItemType != TreeItemType.ClassRoomAdmin ? this.ViewTypeEnum : TreeItemType.ClassRoomAdmin,
                item.ObjectId, CommonConst.TermId, CommonConst.AdminDomainTeachClassId, this.ViewTypeEnum);

            if (weeklockVms != null)
            {
                // In the course view, rows are kept only if their ClassId is in the item's
                // TeachClassIds; a null TeachClassIds keeps none.
                if (this.ViewTypeEnum == TreeItemType.CourseMangeAdmin && item.TreeItemType != TreeItemType.ClassRoomAdmin)
                {
                    result =
                        weeklockVms.Where(m => item.TeachClassIds != null && item.TeachClassIds.Contains(m.ClassId))
                            .ToList();
                }
                else
                {
                    result = weeklockVms;
                }
            }
            
            if (result != null && result.Any())
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    // Cleared again on the UI thread just before filling, in case rows were added
                    // after the caller's Clear.
                    lockData.Clear();
                    var i = 0;
                    foreach (var weekItem in result)
                    {
                        i++;
                        weekItem.Index = i;
                        lockData.Add(weekItem);
                    }

                    RefreshCheck();

                    sw.Stop();

                    // Timing for the fill is written to the console only.
                    Console.WriteLine("搜索并展示当前item下的课程及每周的锁定情况耗时："+sw.ElapsedMilliseconds);
                    this.SelectCount = this.lockData.Where(M => M.IsChecked).ToList().Count;
                    IsAllowCollection();
                });
                return;
            }
            // With no rows, the count drops to 0, so IsAllowOperation becomes false.
            this.SelectCount = 0;
            IsAllowCollection();
        }

        /// <summary>
        /// Depth-first search for the first node of the given type that has no children. A node
        /// that has children is never returned itself, even when its type matches.
        /// </summary>
        private TreeItem GetChild(TreeItem item, TreeItemType itemType)
        {
            if (item == null)
            {
                return null;
            }

            if (item.Children != null && item.Children.Any())
            {
                foreach (var child in item.Children)
                {
                    var temp = GetChild(child, itemType);
                    if (temp != null)
                    {
                        return temp;
                    }
                }

                return null;
            }

            if (item.TreeItemType == itemType)
            {
                return item;
            }

            return null;
        }
        public void Load()
        {
            // Week items are rebuilt on every Load, before rows are loaded.
            LoadWeekItems();
            if (isLoad)
            {
                // A repeat Load keeps the tree and loads the rows for the current selection again.
                SearchTreeOnSelectTreeItemChanged(searchTree.SelectItem);
                return;
            }
            isLoad = true;
            // The first Load loads the tree; rows arrive through the selection event.
            this.SearchTree.LoadTree(true);

            foreach (var weekItem in WeekInfos)
            {
                weekItem.IsSelected = true;
            }
        }
        #endregion

        /// <summary>
        /// Also resets isLoad, so the next Load loads the tree again instead of reusing the
        /// selection.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            this.LockData.Clear();
            isLoad = false;
        }

        private void ItemLockShow(LockWeekItem obj)
        {
            // Passes the row to whatever is registered for this token; nothing else happens here.
            Messenger.Default.Send(obj, MessengerTokenEnum.LockSchoolItemDetail);
        }

        /// <summary>
        /// Handles a click on one cell: the cell's UserState must be a LockWeekItem, and weeks at
        /// or before curWeek are ignored.
        /// </summary>
        private void ItemCellLock(LockColumnParam param)
        {
            if (param == null)
            {
                return;
            }

            var item = param.UserState as LockWeekItem;
            if (item == null)
            {
                return;
            }

            if (param.Week <= curWeek)
            {
                return;
            }

            var weekItem = item.LockWeeks.FirstOrDefault(m => m.Week == param.Week);

            if (weekItem == null)
            {
                return;
            }
            var dict = new Dictionary<LockWeekItem, List<int>>();
            // The request covers only this row and this one week.
            dict[item] = new List<int>(){param.Week};
            // The flag passed to the service is false for an UnLock cell and true for a SystemLock
            // or PersonalLock cell. Any other status sends nothing.
            switch (weekItem.LockStatus)
            {
                case LockStatus.UnLock:
                {
                    lockObject.SetDection(true);
                    Task.Factory.StartNew(() =>
                    {
                        LockSchool(dict, false);
                        this.RefreshSchool();
                        Thread.Sleep(200);
                        this.lockObject.SetDection(false);
                    });
                    break;
                }
                case LockStatus.SystemLock:
                case LockStatus.PersonalLock:
                {
                    lockObject.SetDection(true);
                    Task.Factory.StartNew(() =>
                    {
                        LockSchool(dict, true);
                        this.RefreshSchool();
                        Thread.Sleep(200);
                        this.lockObject.SetDection(false);
                    });
                    break;
                }
            }
        }

        /// <summary>
        /// Queries the lock state again after a change and copies it onto the existing rows,
        /// matched by ClassId. Rows with no match keep their old data.
        /// </summary>
        private void RefreshSchool()
        {
            // Uses the first matching leaf under the selected node; if there is none, nothing is
            // refreshed.
            var child = GetChild(this.searchTree.SelectItem, this.ViewTypeEnum);
            if (child == null)
            {
                return;
            }
            var weeklockVms = service.SearchWeekItem(this.ViewTypeEnum,
                child.ObjectId, CommonConst.TermId, CommonConst.AdminDomainTeachClassId, TreeItemType.ClassMangeAdmin);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (var it in this.lockData)
                {
                    var temp = weeklockVms.FirstOrDefault(m => m.ClassId == it.ClassId);
                    if (temp != null)
                    {
                        it.LockWeeks = temp.LockWeeks;
                        it.Refresh();
                        // IsRefresh is set before IsChecked so that ItemCheck skips the call
                        // caused by this change and sends no new request.
                        if (it.IsChecked != temp.IsChecked)
                        {
                            it.IsRefresh = true;
                            it.IsChecked = temp.IsChecked;
                        }
                        else
                        {
                            it.IsRefresh = false;
                        }
                    }
                }
                RefreshCheck();
            });
        }

        /// <summary>
        /// Recomputes the header and column check states from the rows, setting IsRefresh wherever
        /// a state changes so the matching handler skips it.
        /// </summary>
        private void RefreshCheck()
        {
            // All returns true on an empty list, so the header becomes checked when there are no
            // rows.
            bool isAllChecked = lockData.All(m => m.IsChecked);

            if (allCheckObject.IsChecked != isAllChecked)
            {
                allCheckObject.IsRefresh = true;
                allCheckObject.IsChecked = isAllChecked;
            }

            foreach (var clumn in columnItems)
            {
                List<LockWeek> check = new List<LockWeek>();
                // Gathers each row's entry for this column's week; rows without that week are left
                // out.
                check = (from item in lockData
                    select new { item, Week = item.LockWeeks.FirstOrDefault(n => n.Week == clumn.Week) }
                    into c
                    where c.Week != null
                    select c.Week).ToList();

                bool isLocked = false;

                if (check.Any())
                {
                    // A column is checked only when at least one row has the week and all of those
                    // entries are UnLock. For example, UnLock plus PersonalLock gives false, and
                    // no entries gives false.
                    isLocked = check.All(m => m.LockStatus == LockStatus.UnLock);
                }

                if (clumn.IsChecked != isLocked)
                {
                    clumn.IsRefresh = true;
                    clumn.IsChecked = isLocked;
                }
                else
                {
                    clumn.IsRefresh = false;
                }
            }
            this.RefreshColumn();
        }


        /// <summary>
        /// Handles a row check box by sending a request for all weeks of that row; the new
        /// IsChecked value is the flag. A call caused by RefreshSchool only clears IsRefresh.
        /// </summary>
        private void ItemCheck(LockWeekItem obj)
        {

            if (obj == null)
            {
                return;
            }

            if (obj.IsRefresh)
            {
                obj.IsRefresh = false;
                return;
            }

            var isLock = obj.IsChecked;
            lockObject.SetDection(true);


            var dict = new Dictionary<LockWeekItem, List<int>>();

            dict[obj] = GetWeeks(CommonConst.TotalWeek).ToList();

            Task.Factory.StartNew(() =>
            {
                LockSchool(dict, isLock);
                RefreshSchool();
                Thread.Sleep(200);
                lockObject.SetDection(false);
            });
        }

        /// <summary>
        /// Yields 1 to totalWeek lazily; for example, 3 gives 1, 2, 3. A value of 0 gives nothing.
        /// </summary>
        private IEnumerable<int> GetWeeks(int totalWeek)
        {
            for (int i = 1; i <= totalWeek; i++)
            {
                yield return i;
            }
        }

        /// <summary>
        /// 根据决定在课表上锁定与解锁
        /// </summary>
        /// <returns></returns>
        private IEnumerable<string> SetItemWeekLock(LockWeek item, bool isLock)
        {
            // Weeks still marked Processing return null, which the ids overload of LockSchool
            // treats as nothing to send.
            if (item.LockStatus == LockStatus.Processing)
            {
                return null;
            }

            if (isLock)
            {
                // ToList runs the iterator in full, because the status changes below happen only
                // while it is enumerated.
                return SetItemWeekLock(item, LockStatus.UnLock).ToList();
            }
            return SetItemWeekLock(item, LockStatus.PersonalLock).ToList();
        }

        /// <summary>
        /// 根据情况来解锁
        /// </summary>
        /// <param name="item"></param>
        /// <param name="lockStatus"></param>
        /// <returns></returns>
        private IEnumerable<string> SetItemWeekLock(LockWeek item, LockStatus lockStatus)
        {
            switch (lockStatus)
            {
                case LockStatus.SystemLock:
                    break;
                case LockStatus.UnLock:
                    // The week becomes UnLock, and each course not already SystemLock or
                    // SystemLockAndPersonalLock is set to SystemLock, with its id yielded.
                    item.LockStatus = lockStatus;
                    foreach (var course in item.CourseInfos)
                    {
                        if (course.LockType != (int)LockTypeEnum.SystemLockAndPersonalLock
                            && course.LockType != (int)LockTypeEnum.SystemLock)
                        {
                            course.LockType = (int)LockTypeEnum.SystemLock;
                            yield return course.ScheduleResultId;
                        }
                    }

                    break;
                case LockStatus.PersonalLock:
                    // SystemLockAndPersonalLock courses drop to PersonalLock and their ids are
                    // yielded; plain SystemLock courses only set the flag.
                    var isSystemLock = false;

                    var count = 0;
                    foreach (var course in item.CourseInfos)
                    {
                        if (course.LockType == (int)LockTypeEnum.SystemLock)
                        {
                            isSystemLock = true;
                        }
                        else if (course.LockType == (int)LockTypeEnum.SystemLockAndPersonalLock)
                        {
                            course.LockType = (int)LockTypeEnum.PersonalLock;
                            count++;
                            yield return course.ScheduleResultId;
                        }
                    }

                    // For example, courses [SystemLock, SystemLockAndPersonalLock] yield one id
                    // and leave the week SystemLock; courses where none changed leave it UnLock.
                    if (count == 0)
                    {
                        item.LockStatus = LockStatus.UnLock;
                    }
                    else
                    {
                        item.LockStatus = isSystemLock ? LockStatus.SystemLock : LockStatus.PersonalLock;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handles a column header check: it sends a request for that week across every row that
        /// has it, with the column's checked state as the flag.
        /// </summary>
        private void ColumnCheck(LockColumnParam obj)
        {
            if (obj == null)
            {
                return;
            }

            var column = columnItems.First(m => m.Week == obj.Week);

            if (column == null)
            {
                return;
            }

            // The state is copied before the IsRefresh check, so a call caused by RefreshCheck
            // still keeps the column in sync.
            column.IsChecked = obj.IsChecked;

            if (column.IsRefresh)
            {
                column.IsRefresh = false;
                return;
            }
            Dictionary<LockWeekItem, List<int>> dict = new Dictionary<LockWeekItem, List<int>>();

            foreach (var item in lockData)
            {
                var temp = item.LockWeeks.FirstOrDefault(m => m.Week == obj.Week);

                if (temp != null)
                {
                    dict[item] = new List<int>(){obj.Week};
                }
            }

            // When no row has this week, nothing is sent and the busy state is not turned on.
            if (!dict.Any())
            {
                return;
            }

            lockObject.SetDection(true);
            Task.Factory.StartNew(() =>
            {
                LockSchool(dict, obj.IsChecked);
                RefreshSchool();
                Thread.Sleep(200);
                lockObject.SetDection(false);
            });
        }

        #region Methods
        /// <summary>
        /// Handles the header check box: it sends a request for all weeks of every row, with the
        /// header's state as the flag. A call caused by RefreshCheck only clears IsRefresh.
        /// </summary>
        private void AllCheck(bool obj)
        {
            if (allCheckObject.IsRefresh)
            {
                allCheckObject.IsRefresh = false;
                return;
            }

            Task.Factory.StartNew(() =>
            {
                Dictionary<LockWeekItem, List<int>> dict = new Dictionary<LockWeekItem, List<int>>();

                // With no rows, the service is still called with an empty dictionary.
                foreach (var item in this.lockData)
                {
                    dict[item] = GetWeeks(CommonConst.TotalWeek).ToList();
                }
                this.lockObject.SetDection(true);
                LockSchool(dict, obj);
                RefreshSchool();
                Thread.Sleep(200);
                this.lockObject.SetDection(false);
                Thread.Sleep(50);
            });
        }

        private int LockSchool(Dictionary<LockWeekItem, List<int>> dict, bool isLock)
        {
            // Returns the service's count, which LockWeekByCondition shows to the user.
            return service.LockSchool(dict, 0, isLock);
        }

        private void LockSchool(IEnumerable<string> ids, bool isLock)
        {
            // A null or empty id list skips the service call.
            if (ids == null || !ids.Any())
            {
                return;
            }
            service.LockSchool(ids, isLock);
        }
        #endregion
    }
}
