/*
 * Drives a dialog that copies scheduled courses for checked classes or course nodes into a chosen
 * set of weeks. Load fills the full tree and the displayed tree from TreeService, builds the week
 * list from CommonConst.TotalWeek, sets the source, start and end weeks, then fills the two filter
 * combo boxes, whose setters rebuild the displayed tree at the JXB2Major level. Checking,
 * searching and expanding walk the displayed tree recursively and refresh SelectCount. IsCanCopy
 * gathers checked ids into lstClassId, which Copy sends with the selected week numbers to
 * ICopySchoolService on a background task. The result returns on the UI thread, which broadcasts
 * the copied weeks on success, closes the window through the messenger token and shows a result
 * dialog.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 批量复制班级课程
    /// </summary>
    public class BatchCopySchoolItemViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// Button label; Copy switches it to the busy text and the UI callback after the task
        /// restores this default.
        /// </summary>
        private string copyText = "开始复制";
        public string CopyText
        {
            get { return copyText; }
            set
            {
                if (copyText == value)
                {
                    return;
                }
                copyText = value;
                RaisePropertyChanged(() => CopyText);
            }
        }

        /// <summary>
        /// 班级 专业
        /// </summary>
        public TreeItemType copyViewLevel;
        /// <summary>
        /// 复制的级别
        /// </summary>
        public TreeItemType CopyViewLevel
        {
            get { return copyViewLevel; }
            set
            {
                if (copyViewLevel == value)
                {
                    return;
                }
                copyViewLevel = value;
                RaisePropertyChanged(() => CopyViewLevel);
            }
        }

        private int selectedCount;
        public int SelectedCount
        {
            get { return selectedCount; }
            set
            {
                if (selectCount == value)
                {
                    return;
                }
                selectCount = value;
                RaisePropertyChanged(() => SelectedCount);
            }
        }

        /// <summary>
        /// Term id read by Load from CommonConst.TermId and passed to the service by Copy.
        /// </summary>
        private string curTerm;
        /// <summary>
        /// Messenger token that Close sends its bool under, so only the receiver registered with
        /// this key reacts.
        /// </summary>
        private string key;
        private ICopySchoolService service;
        /// <summary>
        /// Unfiltered tree filled by Load. Search rebuilds showTree from it, so clearing showTree
        /// never loses nodes.
        /// </summary>
        private ObservableCollection<TreeItem> tree;
        /// <summary>
        /// Number of checked nodes at CopyViewLevel, set by SetCheckCount; IsCanCopy refuses to
        /// copy while it is zero or below.
        /// </summary>
        private int selectCount;
        /// <summary>
        /// Displayed tree. Checking, expanding and GetCheckedClass all work on it, and at JXB2Major
        /// level the filter combo boxes replace it with a new collection.
        /// </summary>
        private ObservableCollection<TreeItem> showTree;
        private ObservableCollection<WeekItem> weekInfos;
        /// <summary>
        /// Last week filter (all, odd or even) applied by Selected_WeekTypeChange.
        /// </summary>
        private WeekSelectType pageSelectType;
        private ObservableCollection<WeeklyInfo> weekItems;
        /// <summary>
        /// Source week: its KeyId is the week the service copies from.
        /// </summary>
        private WeeklyInfo selectWeek;
        private WeeklyInfo startWeek;
        private WeeklyInfo endweek;
        private int totalWeek;
        /// <summary>
        /// True while a copy task runs; Load resets it and the UI callback clears it when the task
        /// ends.
        /// </summary>
        private bool isDection;

        /// <summary>
        /// 是否正在复制中
        /// </summary>
        public bool IsDection
        {
            get { return isDection; }
            set
            {
                if (isDection == value)
                {
                    return;
                }
                isDection = value;
                RaisePropertyChanged(() => IsDection);
            }
        }

        /// <summary>
        /// Set by SelectedWeekChanged only when CommonConst.CurWeek falls inside the start to end
        /// range; otherwise it keeps its previous value.
        /// </summary>
        private int thisTimeWeek;
        /// <summary>
        /// 当前时间周
        /// </summary>
        public int ThisTimeWeek
        {
            get { return thisTimeWeek; }
            set
            {
                if (thisTimeWeek == value)
                {
                    return;
                }
                thisTimeWeek = value;
                RaisePropertyChanged(() => ThisTimeWeek);
            }
        }

        /// <summary>
        /// 已选单选个数
        /// </summary>
        public int SelectCount
        {
            get { return selectCount; }
            set
            {
                if (selectCount == value)
                {
                    return;
                }
                selectCount = value;
                RaisePropertyChanged(() => SelectCount);
            }
        }

        /// <summary>
        /// 开始周
        /// </summary>
        public WeeklyInfo StartWeek
        {
            get { return startWeek; }
            set
            {
                if (startWeek == value)
                {
                    return;
                }
                startWeek = value;
                // Every real change rebuilds WeekInfos and resets the odd/even filter to all weeks
                // before notifying the view.
                SelectedWeekChanged();
                RaisePropertyChanged(() => StartWeek);
            }
        }

        /// <summary>
        /// 结束周
        /// </summary>
        public WeeklyInfo EndWeek
        {
            get { return endweek; }
            set
            {
                // No equality guard here, so assigning the same week again still rebuilds
                // WeekInfos and reselects every week.
                endweek = value;
                SelectedWeekChanged();
                RaisePropertyChanged(() => EndWeek);
            }
        }

        /// <summary>
        /// Number of teaching weeks; the constructor seeds 1 and Load replaces it with
        /// CommonConst.TotalWeek before building WeekItems.
        /// </summary>
        public int TotalWeek
        {
            get { return totalWeek; }
            set
            {
                if (totalWeek == value)
                {
                    return;
                }
                totalWeek = value;
                RaisePropertyChanged(() => TotalWeek);
            }
        }



        public ICommand InitCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        public ICommand CheckChangedCommand { get; set; }

        public ICommand IsExpandedAllCommand { get; set; }

        public ICommand ItemCheckChangedCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        public ICommand CopyCommand { get; set; }

        public ObservableCollection<TreeItem> ShowTree
        {
            get { return showTree; }
            set
            {
                if (showTree == value)
                {
                    return;
                }
                showTree = value;
                RaisePropertyChanged(() => ShowTree);
            }
        }

        public ObservableCollection<WeekItem> WeekInfos
        {
            get { return weekInfos; }
            set
            {
                if (weekInfos == value)
                {
                    return;
                }
                weekInfos = value;
                RaisePropertyChanged(() => WeekInfos);
            }
        }


        public ICommand WeekChangedCommand { get; set; }

        public ObservableCollection<WeeklyInfo> WeekItems
        {
            get { return weekItems; }
            set
            {
                if (weekItems == value)
                {
                    return;
                }
                weekItems = value;
                RaisePropertyChanged(() => WeekItems);
            }
        }


        public WeeklyInfo SelectWeek
        {
            get { return selectWeek; }
            set
            {
                if (selectWeek == value)
                {
                    return;
                }
                selectWeek = value;
                RaisePropertyChanged(() => SelectWeek);
            }
        }



        public ICommand SelectWeekTypeCommand { get; set; }

        /// <summary>
        /// Maps each combo box label to a TreeItemState filter; LoadComboBoxData fills it with four
        /// entries, the first standing for all course types.
        /// </summary>
        public Dictionary<string, TreeItemState> CourseTypeKeyValue
        {
            get { return courseTypeKeyValue; }
            set
            {
                if (courseTypeKeyValue == value)
                {
                    return;
                }
                courseTypeKeyValue = value;
                RaisePropertyChanged(() => CourseTypeKeyValue);
            }
        }

        private Dictionary<string, TreeItemState> courseTypeKeyValue;

        public Dictionary<string, TreeItemState> TeachTypeKeyValue
        {
            get { return teachTypeKeyValue; }
            set
            {
                if (teachTypeKeyValue == value)
                {
                    return;
                }
                teachTypeKeyValue = value;
                RaisePropertyChanged(() => TeachTypeKeyValue);
            }
        }


        private Dictionary<string, TreeItemState> teachTypeKeyValue;
        public KeyValuePair<string, TreeItemState> SelectCourseType
        {
            get { return selectCourseType; }
            set
            {
                // The filter runs before the field is stored, so SelectCourseTypeChange gets the
                // new value as an argument and reads only the teach type from its property.
                SelectCourseTypeChange(value);
                selectCourseType = value;
                RaisePropertyChanged(() => SelectCourseType);
            }
        }
        private KeyValuePair<string, TreeItemState> selectCourseType;

        public KeyValuePair<string, TreeItemState> SelectTeachType
        {
            get { return selectTeachType; }
            set
            {
                // Here the field is stored first, but SelectTeachTypeChange still receives the new
                // value directly.
                selectTeachType = value;
                SelectTeachTypeChange(value);
                RaisePropertyChanged(() => SelectTeachType);
            }
        }
        private KeyValuePair<string, TreeItemState> selectTeachType;

        public ICommand SelectCourseTypeCommand { get; private set; }

        public ICommand SelectTeachTypeCommand { get; private set; }
        #endregion

        /// <summary>
        /// Gate for ItemCheckChanged. CheckChanged clears it while checking or unchecking every
        /// node, so the per-node events skip recounting and one SetCheckCount runs afterward.
        /// </summary>
        private bool isCheck = true;

        /// <summary>
        /// Checked node ids, rebuilt whenever IsCanCopy is evaluated and read later by the
        /// background task in Copy.
        /// </summary>
        private List<string> lstClassId;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchCopySchoolItemViewModel"/> class.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="viewLevel"></param>
        public BatchCopySchoolItemViewModel(string key, TreeItemType viewLevel = TreeItemType.JXB2Major)
        {
            // The level must be set first: Load switches on it to pick a tree, and
            // SetIsCheckVisible compares nodes against it.
            this.CopyViewLevel = viewLevel;
            this.key = key;
            this.service = new CopySchoolService2();
            totalWeek = 1;
            // These collections must exist before Load, which adds nodes to tree and showTree
            // directly.
            tree = new ObservableCollection<TreeItem>();
            weekItems = new ObservableCollection<WeeklyInfo>();
            showTree = new ObservableCollection<TreeItem>();
            selectCount = 0;
            // The commands below are created only after Load returns.
            Load();
            SearchCommand = new RelayCommand<string>(Search);

            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);

            IsExpandedAllCommand = new RelayCommand<bool>(IsExpandedAll);

            ItemCheckChangedCommand = new RelayCommand<TreeItem>(ItemCheckChanged);

            CancelCommand = new RelayCommand(Cancel);

            // IsCanCopy also refreshes lstClassId, so Copy uses the ids checked when the command
            // last queried whether it could run.
            CopyCommand = new RelayCommand(Copy, IsCanCopy);

            WeekChangedCommand = new RelayCommand(WeekChanged);

            SelectWeekTypeCommand = new RelayCommand<WeekSelectType>(Selected_WeekTypeChange);
        }

        #endregion

        /// <summary>
        /// 起止周改变事件
        /// </summary>
        private void WeekChanged()
        {
            // Nothing to set up until a source week exists.
            if (selectWeek == null)
            {
                return;
            }

            var week = selectWeek.KeyId;

            // The start week defaults to week 1 and falls back to the source week only if no KeyId
            // is 1. With 18 weeks and source week 3, the range becomes 1 to 18.
            StartWeek = WeekItems.FirstOrDefault(M => M.KeyId == 1);

            if (StartWeek == null)
            {
                StartWeek = WeekItems.FirstOrDefault(M => M.KeyId == week);
            }

            // The end week is the last week, found by KeyId equal to TotalWeek.
            EndWeek = WeekItems.FirstOrDefault(M => M.KeyId == TotalWeek);
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        public void Load()
        {
            IsDection = false;

            // Term and week count come from global state on each call.
            curTerm = CommonConst.TermId;

            TotalWeek = CommonConst.TotalWeek;

            // Only Class and JXB2Major load a tree; any other level leaves tree and showTree as
            // they were.
            switch (CopyViewLevel)
            {
                case TreeItemType.Class:
                    // An always-true predicate yields the whole tree. The same node objects go
                    // into both tree and showTree, so checking a node in one shows in the other.
                    var trees = TreeService.adminClassTree.FilterExtend(m => true);
                    if (trees != null)
                    {
                        foreach (var tr in trees)
                        {
                            tree.Add(tr);
                            showTree.Add(tr);
                        }

                        // Checkboxes become visible only on nodes at CopyViewLevel.
                        SetIsCheckVisible(showTree);
                        SetIsCheckVisible(tree);
                    }

                    break;
                case TreeItemType.JXB2Major:
                    var trees2 = TreeService.mainCourseTree.FilterExtend(m => true);
                    if (trees2 != null)
                    {
                        foreach (var tr in trees2)
                        {
                            tree.Add(tr);
                            showTree.Add(tr);
                        }

                        SetIsCheckVisible(showTree);
                        SetIsCheckVisible(tree);
                    }

                    break;
            }
            WeekItems = ScheduleHelper.ToWeekly(TotalWeek);

            // The backing field is set directly because SelectedWeekChanged reads EndWeek.KeyId:
            // the end week must exist before WeekChanged assigns StartWeek through its setter.
            endweek = WeekItems.FirstOrDefault(M => M.KeyId == TotalWeek);

            // The source week defaults to the first week in the list.
            SelectWeek = WeekItems.FirstOrDefault();

            WeekChanged();

            // Setting the two selections through their properties runs the tree filter at
            // JXB2Major level, which replaces showTree with the service result.
            LoadComboBoxData();
        }

        /// <summary>
        /// 加载课程性质列表，授课方式列表
        /// </summary>
        private void LoadComboBoxData()
        {
            {
                CourseTypeKeyValue = new Dictionary<string, TreeItemState>();
                courseTypeKeyValue.Add("课程性质", TreeItemState.All);
                courseTypeKeyValue.Add("必修课", TreeItemState.BX);
                courseTypeKeyValue.Add("指定选修", TreeItemState.ANZHUAN);
                courseTypeKeyValue.Add("任意选修", TreeItemState.BK);

                // Selecting runs SelectCourseTypeChange while the teach type is still the default
                // KeyValuePair; the assignment below queries again with both filters set.
                SelectCourseType = courseTypeKeyValue.First();
            }
            {
                TeachTypeKeyValue = new Dictionary<string, TreeItemState>();

                TeachTypeKeyValue.Add("理论/实操", TreeItemState.LLANDSC);
                TeachTypeKeyValue.Add("理论", TreeItemState.LL);
                TeachTypeKeyValue.Add("实操", TreeItemState.SC);

                SelectTeachType = TeachTypeKeyValue.First();
            }
        }


        /// <summary>
        /// 根据起止周生成周次列表
        /// </summary>
        private void SelectedWeekChanged()
        {
            if (StartWeek == null)
            {
                return;
            }

            // Builds one selected WeekItem for each week whose KeyId lies in the inclusive start
            // to end range. Example: start 3, end 5 yields weeks 3, 4 and 5.
            var LstBetween = new List<WeekItem>();

            foreach (var item in WeekItems)
            {
                var model = new WeekItem();

                // Relies on EndWeek being non-null whenever StartWeek is set, which is why Load
                // sets endweek first.
                if (item.KeyId >= StartWeek.KeyId && item.KeyId <= EndWeek.KeyId)
                {
                    model.WeekNumber = item.KeyId;
                    model.IsSelected = true;

                    if (CommonConst.CurWeek == item.KeyId)
                    {
                        //当前周次
                        ThisTimeWeek = item.KeyId;
                        model.IsThisWeek = true;
                    }

                    LstBetween.Add(model);
                }
            }

            // The old collection is emptied before the new one replaces it.
            if (WeekInfos != null)
            {
                WeekInfos.Clear();
            }
            WeekInfos = new ObservableCollection<WeekItem>(LstBetween);

            // Any change of range resets the odd/even choice so that every week in the range is
            // selected again.
            Selected_WeekTypeChange(WeekSelectType.All);
        }


        /// <summary>
        /// 能否开始复制
        /// </summary>
        /// <returns></returns>
        private bool IsCanCopy()
        {
            // Checks run in order: some node counted, some week selected, a non-empty id list, and
            // a source week.
            if (selectCount <= 0)
            {
                return false;
            }

            if (weekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList().Count <= 0)
            {
                return false;
            }

            var selectCountLst = WeekInfos.ToList();

            //获取选中的班级ID
            lstClassId = GetCheckedClass(showTree);

            if (lstClassId == null || lstClassId.Count == 0)
            {
                // When no usable id is found, for example checked nodes without an ObjectId,
                // SelectCount is recounted from the tree.
                SetCheckCount();
                return false;
            }

            if (selectWeek == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 开始复制
        /// </summary>
        private void Copy()
        {
            // The three weeks are objects from the same WeekItems list, so this compares
            // instances. With range 5 to 5 and source week 5 there is nothing to copy.
            if (startWeek == EndWeek && startWeek == selectWeek)
            {
                MessageBoxExControl.Default.ShowDialog("复制提示", "无需复制", MessageType.Loading, MessageBoxButtonType.OnlyConfirm, 320, 160, null, false, 3000);
                return;
            }

            // The busy state is set on the UI thread before the task starts.
            CopyText = "正在复制...";
            IsDection = true;
            //开启任务
            Task.Factory.StartNew(() =>
            {
                // Selected week numbers are read when the task runs, not when the command fired.
                var lst = weekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList();

                bool isTrue = false;
                try
                {
                    if (CopyViewLevel == TreeItemType.Class)
                    {
                        // IsStartSyncTask is false only while the service call runs; the catch
                        // block sets it back to true if the call throws.
                        CommonConst.IsStartSyncTask = false;

                        // Class level calls BatchCopySchool; every other level calls
                        // CourseCopySchool with the same arguments: term, checked ids, source week
                        // and target week numbers.
                        isTrue = service.BatchCopySchool(curTerm, lstClassId, selectWeek.KeyId, lst);

                        CommonConst.IsStartSyncTask = true;
                    }
                    else
                    {
                        CommonConst.IsStartSyncTask = false;
                        isTrue = service.CourseCopySchool(curTerm, lstClassId, selectWeek.KeyId, lst);

                        CommonConst.IsStartSyncTask = true;
                    }
                }
                catch (Exception ex)
                {
                    CommonConst.IsStartSyncTask = true;
                    isTrue = false;
                    // A thrown exception is logged and reported to the user as a failed copy.
                    Log.SaveAs(GetType(), "批量复制课表失败:", ex);
                }

                // Property changes, messenger sends and dialogs are marshalled back to the UI
                // dispatcher because the task runs on a pool thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CopyText = "开始复制";
                    IsDection = false;
                    if (isTrue)
                    {
                        //复制成功，发消息
                        Messenger.Default.Send(lst, MessengerTokenEnum.NotifyCopyScheduled);
                        Close(true);
                    }
                    var showStr = isTrue ? "复制课表成功。" : "复制课表失败。";

                    ShowDialog(showStr, isTrue);
                });
            });
        }

        /// <summary>
        /// 获取选中班级的ID
        /// </summary>
        /// <param name="showTree"></param>
        /// <returns></returns>
        private List<string> GetCheckedClass(IEnumerable<TreeItem> showTree)
        {
            // Depth-first walk. A node adds its ObjectId when it is at CopyViewLevel, checked and
            // has an id; children are searched whatever the parent's state.
            var lst = new List<string>();

            if (showTree != null)
            {
                foreach (var treeItem in showTree)
                {
                    if (treeItem.TreeItemType == CopyViewLevel && treeItem.IsChecked)
                    {
                        if (string.IsNullOrEmpty(treeItem.ObjectId))
                        {
                            // continue also skips the recursion below, so the children of a
                            // checked node at this level with an empty ObjectId are not searched.
                            continue;
                        }
                        lst.Add(treeItem.ObjectId);
                    }

                    if (treeItem.Children != null && treeItem.Children.Count() > 0)
                    {
                        lst.AddRange(GetCheckedClass(treeItem.Children));
                    }
                }
            }

            return lst;
        }

        /// <summary>
        /// 全部、单周、双周
        /// </summary>
        /// <param name="obj"></param>
        private void Selected_WeekTypeChange(WeekSelectType obj)
        {
            // Example: Odd on weeks 1 to 4 selects 1 and 3 and clears 2 and 4; Even does the
            // reverse.
            pageSelectType = obj;

            foreach (var item in WeekInfos)
            {
                switch (obj)
                {
                    case WeekSelectType.All:
                        item.IsSelected = true;
                        break;
                    case WeekSelectType.Odd:
                        if (item.WeekNumber % 2 != 0)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                        break;
                    case WeekSelectType.Even:
                        if (item.WeekNumber % 2 == 0)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            // Sends false under the token, so the receiver closes without a copy result.
            Close(false);
        }

        private void SelectTeachTypeChange(KeyValuePair<string, TreeItemState> obj)
        {
            // The filter combo boxes rebuild the tree only at JXB2Major; at Class level showTree
            // is left as it is.
            if (CopyViewLevel != TreeItemType.JXB2Major)
            {
                return;
            }
            //刷新过滤树
            ShowTree = TreeService.Instance.GetScheduledByCondition(CommonConst.TermId, ViewLevelEnum.JXB2Major,
                SelectCourseType.Value, "1", obj.Value);
            SetIsCheckVisible(ShowTree);
        }

        private void SelectCourseTypeChange(KeyValuePair<string, TreeItemState> obj)
        {
            if (CopyViewLevel != TreeItemType.JXB2Major)
            {
                return;
            }
            //刷新过滤树
            ShowTree = TreeService.Instance.GetScheduledByCondition(CommonConst.TermId, ViewLevelEnum.JXB2Major, obj.Value,
                "1", SelectTeachType.Value);
            SetIsCheckVisible(ShowTree);
        }



        private void ItemCheckChanged(TreeItem obj)
        {
            if (!isCheck)
            {
                return;
            }

            // Runs for single node checks; skipped while CheckChanged updates every node.
            SetCheckCount();
        }

        private void IsExpandedAll(bool obj)
        {
            Expanded(showTree, obj);
        }

        private void CheckChanged(bool obj)
        {
            isCheck = false;
            // The gate stays closed only during the bulk update; one recount follows it.
            AllChecked(showTree, obj);
            isCheck = true;

            SetCheckCount();
        }

        private void Search(string obj)
        {
            Search(showTree, tree, obj);

            // The count is taken over the filtered tree, so hidden checked nodes are not counted.
            SetCheckCount();
        }

        /// <summary>
        /// 根据关键字搜索
        /// </summary>
        /// <param name="showTree"></param>
        /// <param name="tree"></param>
        /// <param name="text"></param>
        private void Search(ObservableCollection<TreeItem> showTree, IEnumerable<TreeItem> tree, string text)
        {
            // Empty text keeps every node. Otherwise only nodes at CopyViewLevel whose Display,
            // EnDisplay or FristEnDisplay contains the text pass; string.Contains is
            // case-sensitive.
            showTree.Clear();

            foreach (var item in tree.FilterExtend(m =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
                else if (m.TreeItemType == CopyViewLevel)
                {
                    if (!string.IsNullOrEmpty(m.Display) && m.Display.Contains(text))
                    {
                        return true;
                    }
                    if (!string.IsNullOrEmpty(m.EnDisplay) && m.EnDisplay.Contains(text))
                    {
                        return true;
                    }
                    if (!string.IsNullOrEmpty(m.FristEnDisplay) && m.FristEnDisplay.Contains(text))
                    {
                        return true;
                    }

                    return false;
                }
                return false;
            }))
            {
                showTree.Add(item);
            }

            // Expands every node that has children so the matches are visible.
            Expanded(showTree, true);
        }

        private void SetIsCheckVisible(IEnumerable<TreeItem> showTree)
        {
            if (showTree == null)
            {
                return;
            }

            foreach (var item in showTree)
            {
                // Only nodes at CopyViewLevel are touched, and only the Class and JXB2Major cases
                // show a checkbox; the other listed levels leave the flag unchanged.
                if (item.TreeItemType == CopyViewLevel)
                {
                    switch (item.TreeItemType)
                    {
                        case TreeItemType.College:
                        case TreeItemType.Grade:
                        case TreeItemType.Major2Class:
                            break;
                        case TreeItemType.Class:
                            item.IsShowChecked = true;
                            break;
                        case TreeItemType.JXB2Major:
                            item.IsShowChecked = true;
                            break;
                    }
                }

                // Recursion ends through the null guard when a node has no children collection.
                SetIsCheckVisible(item.Children);
            }
        }

        /// <summary>
        /// 展开或折叠树节点
        /// </summary>
        /// <param name="showTree"></param>
        /// <param name="isExpanded"></param>
        private void Expanded(IEnumerable<TreeItem> showTree, bool isExpanded)
        {
            if (showTree == null)
            {
                return;
            }

            foreach (var item in showTree)
            {
                // Only nodes with children change their expanded state; leaves are left alone.
                if (item.Children != null && item.Children.Count > 0)
                {
                    item.IsExpanded = isExpanded;
                }

                Expanded(item.Children, isExpanded);
            }
        }

        /// <summary>
        /// 全部选中
        /// </summary>
        /// <param name="showTree"></param>
        /// <param name="isChecked"></param>
        private void AllChecked(IEnumerable<TreeItem> showTree, bool isChecked)
        {
            if (showTree == null)
            {
                return;
            }

            foreach (var item in showTree)
            {
                // Only nodes at the copy level change; parents keep their check state.
                if (item.TreeItemType == CopyViewLevel)
                {
                    item.IsChecked = isChecked;
                }

                AllChecked(item.Children, isChecked);
            }
        }

        /// <summary>
        /// 计算选中的个数
        /// </summary>
        private void SetCheckCount()
        {
            // CountExtend adds up io over the tree; io gives 1 for a checked node at CopyViewLevel
            // and 0 for any other node.
            SelectCount = showTree.CountExtend(io);
        }

        private int io(TreeItem item)
        {
            if (!item.IsChecked)
            {
                return 0;
            }
            if (item.TreeItemType != CopyViewLevel)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="val"></param>
        private void Close(bool val)
        {
            // The owning window listens under this token; true means a copy succeeded, false means
            // it was cancelled.
            Messenger.Default.Send(val, key);
        }

        private void LoadStartWeek()
        {
        }

        /// <summary>
        /// 弹框封装
        /// </summary>
        /// <param name="text"></param>
        /// <param name="isTrue"></param>
        private void ShowDialog(string text, bool isTrue)
        {
            // The message type is success or failure depending on isTrue; the other arguments are
            // fixed.
            MessageBoxExControl.Default.ShowDialog("提示", text, isTrue ? MessageType.Success : MessageType.Fail,
                300, 200, null, true, 3000);
        }
    }
}
