/*
 * Drives a batch schedule-clearing view. Picking a node in a search tree fetches the matching
 * schedule rows for the chosen item type from IClearSchoolService into Collection. The user checks
 * rows and narrows the clear rule by a start and end week, an all/odd/even week filter and a set
 * of weekdays. Any change of either end week rebuilds WeekInfos and resets the filter to all
 * weeks. Clearing one row or all checked rows builds a ClearSchoolParamInfo, sends it through the
 * MVVM Light messenger with the BatchClear token, then calls Load to refresh the list. Use the
 * two-argument constructor, since the parameterless one leaves the service, tree, week lists and
 * commands null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.ClearSchool;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.ViewModels.Helper;
using RenbeZo.Models.System;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    ///  班级批量清除课表处理模型
    /// </summary>
    public class BatchClearSchoolObject : ViewModelBase
    {
        /// <summary>
        /// Gate for ItemCheckChanged. It is false while CheckChanged writes every row's check
        /// state, and a background task sets it back to true about 100 ms later. It starts true so
        /// row clicks count from the first one.
        /// </summary>
        private bool isChecked = true;
        private IClearSchoolService service;
        /// <summary>
        /// Rows shown for the selected tree node. TreeItemSelect clears and refills this same
        /// instance rather than replacing it.
        /// </summary>
        private ObservableCollection<ClearSchoolItemInfo> collection=new ObservableCollection<ClearSchoolItemInfo>();
        /// <summary>
        /// Weekday choices, filled by GetWeekDayList with every day selected.
        /// </summary>
        private WeekDayListSelectedModel weekdays=new WeekDayListSelectedModel();
        private TreeItemType viewType;
        /// <summary>
        /// Distinct ObjectId count of viewType nodes in the tree, set on the first Load only.
        /// </summary>
        private int totalCount;
        private int selectCount;
        private bool isCheckAll;
        private WeeklyInfo startWeek;
        private WeeklyInfo endweek;
        private ObservableCollection<WeekItem> weekInfos;
        private ObservableCollection<WeeklyInfo> weekItems;
        /// <summary>
        /// Week numbers left selected by the last Selected_WeekTypeChange, rebuilt from scratch on
        /// each call.
        /// </summary>
        private List<int> selectWeekCollection;
        /// <summary>
        /// True after the first Load has built the tree; Cleanup resets it so the next Load builds
        /// it again.
        /// </summary>
        private bool isLoad;
        private SearchTrewViewModel searchTree;

        /// <summary>
        /// Simple row holder with an id, name, teaching-class id and a checked flag that notifies
        /// only on real changes; the three-argument constructor leaves IsChecked at its default
        /// false.
        /// </summary>
        public class ViewInfo : ViewModelBase
        {
            private bool isChecked;

            public ViewInfo() { isChecked = false; }
            public ViewInfo(string id, string name, string teachid)
            {
                Id = id;
                Name = name;
                TeachClassId = teachid;
            }

            public string Id { get; set; }
            public string Name { get; set; }
            public string AdminClassName { get; set; }
            public string TeachClassId { get; set; }
            public bool IsChecked
            {
                get { return isChecked; }
                set
                {
                    if (isChecked == value) return;
                    isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
            }
        }

        public TreeItemType ViewTypeEnum
        {
            get { return viewType; }
            set
            {
                if (viewType == value) return;
                viewType = value;
                RaisePropertyChanged("ViewTypeEnum");
            }
        }
        public bool IsCheckAll
        {
            get { return isCheckAll; }
            set
            {
                if (isCheckAll == value) return;
                isCheckAll = value;
                RaisePropertyChanged("IsCheckAll");
            }
        }
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                if (totalCount == value) return;
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        public int SelectCount
        {
            get { return selectCount; }
            set
            {
                if (selectCount == value) return;
                selectCount = value;
                RaisePropertyChanged("SelectCount");
            }
        }
        /// <summary>
        /// Set by ItemCheckChanged so that one CheckChanged call arriving within about 100 ms is
        /// skipped instead of pushing its value onto every row; CheckChanged clears it when it
        /// skips.
        /// </summary>
        private bool isSingleCheck;

        public WeeklyInfo StartWeek
        {
            get { return startWeek; }
            set
            {
                if (startWeek == value) return;
                startWeek = value;
                // Changing the start week rebuilds WeekInfos, which also resets the week filter to
                // all weeks.
                SelectedWeekChanged();
                RaisePropertyChanged("StartWeek");
            }
        }
        public WeeklyInfo EndWeek
        {
            get { return endweek; }
            set
            {
                // Assigning the same value still rebuilds WeekInfos and raises the notification,
                // since there is no equality check here.
                endweek = value;
                SelectedWeekChanged();
                RaisePropertyChanged("EndWeek"); 
            }
        }
        public ObservableCollection<WeekItem> WeekInfos
        {
            get { return weekInfos; }
            set
            {
                if (weekInfos == value) return;
                weekInfos = value;
                RaisePropertyChanged("WeekInfos");
            }
        }
        public ObservableCollection<WeeklyInfo> WeekItems
        {
            get { return weekItems; }
            set { if (weekItems == value) return; weekItems = value;
                RaisePropertyChanged("WeekItems");
            }
        }
        public ObservableCollection<ClearSchoolItemInfo> Collection
        {
            get { return collection; }
            set
            {
                if (collection == value) return;
                collection = value;
                RaisePropertyChanged("Collection");
            }
        }
        public SearchTrewViewModel SearchTree
        {
            get { return searchTree; }
            set
            {
                if (searchTree == value) return;
                searchTree = value;
                RaisePropertyChanged("SearchTree");
            }
        }
        public WeekDayListSelectedModel Weekdays
        {
            get { return weekdays; }
            set
            {
                if (weekdays == value) return;
                weekdays = value;
                RaisePropertyChanged("Weekdays");
            }
        }
        public List<int> SelectWeekCollection
        {
            get { return selectWeekCollection; }
            set
            {
                if (selectWeekCollection == value) return;
                selectWeekCollection = value;
                RaisePropertyChanged("SelectWeekCollection");
            }
        }

        public ICommand ItemClearCommand { get; set; }
        public ICommand CheckChangedCommand { get; set; }
        public ICommand ItemCheckChangedCommand { get; set; }
        public ICommand ClearCommand { get; set; }
        public ICommand SelectWeekTypeCommand { get; set; }

        /// <summary>  
        /// 初始化  
        /// </summary>  
        public BatchClearSchoolObject()
        {
            
        }
        public BatchClearSchoolObject(TreeItemType type,IClearSchoolService service)
        {
            // Must exist before SelectedWeekChanged runs, because Selected_WeekTypeChange clears
            // and fills it.
            SelectWeekCollection = new List<int>();
            this.service = service;
            ViewTypeEnum = type;
            WeekItems = ScheduleHelper.ToWeekly(CommonConst.TotalWeek);
            // Both ends are set on the fields, not the properties, because each setter calls
            // SelectedWeekChanged. That method reads StartWeek.KeyId and EndWeek.KeyId and would
            // fail while the other end is still null. Defaults span week 1 to
            // CommonConst.TotalWeek.
            endweek = WeekItems.FirstOrDefault(M => M.KeyId == CommonConst.TotalWeek);
            startWeek = WeekItems.FirstOrDefault(M => M.KeyId == 1);
            SelectedWeekChanged();
            GetWeekDayList();
            // The tree uses the same item type and its selection events feed ItemSelected; it is
            // only loaded by the first Load call.
            searchTree = new SearchTrewViewModel(viewType);
            searchTree.SelectTreeItemChanged += SearchTreeOnSelectTreeItemChanged;
            
            ItemClearCommand = new RelayCommand<ClearSchoolItemInfo>((info) =>
            {
                // A null row argument is ignored rather than falling through to clearing all
                // checked rows.
                if (info == null) return;
                Clear(info);
            });
            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);
            ItemCheckChangedCommand = new RelayCommand<bool>(ItemCheckChanged);
            ClearCommand = new RelayCommand(() =>
            {
                if (selectCount <= 0)
                {
                    MessageBoxExControl.Default.ShowDialog("清除提示", "请选择需要清除的课表");
                    return;
                }
                // Besides at least one checked row, the rule needs at least one selected week and
                // one selected weekday, otherwise nothing is sent.
                if (WeekInfos.Where(M => M.IsSelected).ToList().Count <= 0|| Weekdays.Items.Where(M=>M.IsSelected).ToList().Count<=0)
                {
                    MessageBoxExControl.Default.ShowDialog("清除提示", "请设置清除的规则");
                    return;
                }
                Clear();
            });

            SelectWeekTypeCommand = new RelayCommand<WeekSelectType>(Selected_WeekTypeChange);
        }

        private void SearchTreeOnSelectTreeItemChanged(TreeItem item)
        {
            ItemSelected(item);
        }

        /// <summary>
        /// Rebuilds the weekday list from CommonConst.WeekDays, one selected entry per pair, with
        /// the key as WeekDayValue and the value as display name. IsLarge is true above seven
        /// entries, so eight entries give true.
        /// </summary>
        private void GetWeekDayList()
        {
            weekdays.Items=new List<WeekDayItemModel>();
            weekdays.IsLarge = CommonConst.WeekDays.Count>7;
            foreach (var item in CommonConst.WeekDays)
            {
                var ni = new WeekDayItemModel();
                ni.IsSelected = true;
                ni.ViewName = item.Value;
                ni.WeekDayValue = item.Key;
                weekdays.Items.Add(ni);
            }
        }

        /// <summary>  
        /// 加载树  
        /// </summary>  
        public void Load()
        {
            // Later calls skip the tree rebuild and only refill rows for the currently selected
            // node, which is how Clear refreshes the list after sending its request.
            if (isLoad)
            {
                SearchTreeOnSelectTreeItemChanged(searchTree.SelectItem); 
                return;
            }
            isLoad = true;
            searchTree.LoadTree(true);
            var children = searchTree.ShowTree.SelectItemExtend(m => m.TreeItemType == viewType);
            TotalCount = children.Select(m => m.ObjectId).Distinct().Count();
        }

        /// <summary>  
        /// 清除资源  
        /// </summary>  
        public override void Cleanup()
        {
            // Resetting the flag makes the next Load rebuild the tree and recompute TotalCount.
            base.Cleanup();
            isLoad = false;
        }

        /// <summary>  
        /// 选择周  
        /// </summary>  
        private void SelectedWeekChanged()
        {
            // Only weeks from StartWeek to EndWeek inclusive become entries. With start 3 and end
            // 5 the list holds weeks 3, 4 and 5, and the one equal to CommonConst.CurWeek is
            // flagged IsThisWeek. If start is after end, the list is empty.
            var items = new List<WeekItem>();
            foreach (var item in WeekItems)
            {
                var ss = new WeekItem();
                if (item.KeyId >= StartWeek.KeyId && item.KeyId <= EndWeek.KeyId)
                {
                    ss.WeekNumber = item.KeyId;
                    ss.IsSelected = true;
                    if (CommonConst.CurWeek == item.KeyId)
                    {
                        ss.IsThisWeek = true;
                    }
                    items.Add(ss);
                }
            }
            if (WeekInfos!=null)
            {
                // The old collection is emptied before being replaced, so anything still holding
                // the previous instance sees it empty.
                WeekInfos.Clear();
            }
            WeekInfos = new ObservableCollection<WeekItem>(items);
            // Every rebuild starts from the all-weeks filter, which also refills
            // SelectWeekCollection.
            Selected_WeekTypeChange(WeekSelectType.All);
        }

        /// <summary>  
        /// 选择周类型  
        /// </summary>  
        /// <param name="obj"></param>  
        private void Selected_WeekTypeChange(WeekSelectType obj)
        {
            // Sets each entry's IsSelected by the chosen filter and records selected week numbers
            // in list order; any other filter value leaves IsSelected as it was and still records
            // the selected ones.
            SelectWeekCollection.Clear();
            foreach (var item in WeekInfos)
            {
                switch (obj)
                {
                    case WeekSelectType.All:
                        item.IsSelected = true;
                        break;
                    case WeekSelectType.Even:
                        if (item.WeekNumber % 2 != 0)
                        {
                            item.IsSelected = true;
                        }
                        else
                        {
                            item.IsSelected = false;
                        }
                        break;
                    case WeekSelectType.Odd:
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
                if (item.IsSelected)
                {
                    selectWeekCollection.Add(item.WeekNumber);
                }
            }
        }

        private int GetCount(IEnumerable<TreeItem> children, TreeItemType viewType)
        {
            // Counts distinct ObjectIds among the viewType nodes SelectItemExtend returns, so a
            // node appearing twice counts once.
            return children.SelectItemExtend(it => it.TreeItemType == viewType).Select(item => item.ObjectId).Distinct().Count();
        }

        /// <summary>  
        /// 单机选项改变事件  
        /// </summary>  
        /// <param name="item"></param>  
        private void ItemSelected(TreeItem item)
        {
            // The row list is replaced, so the checked count is recomputed from the new rows and
            // the select-all box is cleared.
            TreeItemSelect(collection, searchTree.ShowTree, item, viewType);
            
            SelectCount = GetCheckCount(collection);
            IsCheckAll = false;
        }

        private void TreeItemSelect(ObservableCollection<ClearSchoolItemInfo> collection, ObservableCollection<TreeItem> treeItem, TreeItem item, TreeItemType viewType)
        {
            // Rows are cleared first, so a null node leaves an empty list.
            collection.Clear();
            if (item == null) return;
            if (item.TreeItemType == TreeItemType.School)
            {
                // The school node fetches every row of viewType by passing null ids and numbers
                // them from 1 in the order returned, without sorting.
                var values = service.GetItemObjectValues(viewType, null);
                var count = 0;
                foreach (var vm in values)
                {
                    count++;
                    vm.Index = count;
                    collection.Add(vm);
                }
                return;
            }
            // Any other node makes one service call per matching node found by SelectItemExtend;
            // with none, the list stays empty.
            var treeItemChildren = item.SelectItemExtend(it => it.TreeItemType == viewType).ToList();
            if (!treeItemChildren.Any())
            {
                return;
            }
            var models = new List<ClearSchoolItemInfo>();
            foreach (var it in treeItemChildren)
            {
                var list=service.GetItemObjectValues(viewType, new[] { it.ObjectId });
                if (viewType == TreeItemType.Class)
                {
                    // For classes, only rows whose TeachClassId is listed on that tree node are
                    // kept, so a class node adds just its own teaching classes.
                    models.AddRange(list.Where(m=>it.TeachClassIds.Contains(m.TeachClassId)));
                }
                else
                {
                    models.AddRange(list);
                }
                
            }
            // Rows are sorted by ItemName then AdminClassName and numbered from 1, so three rows
            // get Index 1, 2 and 3 in sorted order.
            models =
                models.OrderBy(it => it.ItemName).ThenBy(it => it.AdminClassName).ToList();
            var i = 0;
            foreach (var model in models)
            {
                i++;
                model.Index = i;
                collection.Add(model);
            }
        }

        /// <summary>  
        /// 全选  
        /// </summary>  
        /// <param name="isChecked"></param>  
        private void CheckChanged(bool isChecked)
        {
            // A select-all call that follows a row click is ignored once, because ItemCheckChanged
            // set isSingleCheck while updating IsCheckAll.
            if (isSingleCheck)
            {
                isSingleCheck = false;
                return;
            }
            // Closing the gate keeps ItemCheckChanged from recounting and changing IsCheckAll
            // while each row's IsChecked is written below.
            this.isChecked = false;

            foreach (var info in collection)
            {
                info.IsChecked = isChecked;
            }
            SelectCount = GetCheckCount(collection);

            // The gate reopens on a thread-pool task after roughly 100 ms rather than immediately.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                this.isChecked = true;
            });
        }

        private void ItemCheckChanged(bool isChecked)
        {
            // Ignored while CheckChanged is writing all rows.
            if (!this.isChecked)
            {
                return;
            }
            isSingleCheck = true;
            SelectCount = GetCheckCount(collection);
            // Select-all follows the count. If it was on, it stays on while any row is checked; a
            // count of zero turns it off; otherwise it turns on only when every row is checked,
            // for example 5 of 5.
            if (IsCheckAll)
            {
                IsCheckAll = SelectCount > 0;
            }
            else if (SelectCount == 0)
            {
                IsCheckAll = false;
            }
            else
            {
                IsCheckAll = SelectCount == collection.Count;
            }
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(100);
                isSingleCheck = false;
            });
        }

        private int GetCheckCount(ObservableCollection<ClearSchoolItemInfo> info)
        {
            var count = 0;

            // A null or empty list counts as zero checked rows.
            if (info == null || info.Count == 0)
            {
                count = 0;
            }
            else
            {
                count = info.Count(m => m.IsChecked);
            }

            return count;
        }

        /// <summary>
        /// Recursively sets IsExpanded on every node that has children. Null nodes and leaves are
        /// skipped and keep their state, and a null collection does nothing.
        /// </summary>
        private void ExpandedAll(IEnumerable<TreeItem> collection, bool isExpand)
        {
            if (collection == null)
            {
                return;
            }

            foreach (var item in collection)
            {
                if (item == null || item.Children == null || item.Children.Count == 0) continue;
                item.IsExpanded = isExpand;
                ExpandedAll(item.Children, isExpand);
            }
        }

        private void Clear(ClearSchoolItemInfo info=null)
        {
            var ps=new ClearSchoolParamInfo();
            ps.ItemType = viewType;
            ps.ClearIdItems=new List<string>();
            // With a row given, only its TeachClassId is cleared; with none, every checked row's
            // TeachClassId is collected.
            if (info != null)
            {
                ps.ClearIdItems.Add(info.TeachClassId);
            }
            else
            {
                foreach (var item in collection)
                {
                    if (item.IsChecked)
                    {
                        ps.ClearIdItems.Add(item.TeachClassId);
                    }
                }
            }
            // Selected weekdays and weeks are read from the current UI lists at send time, not
            // from SelectWeekCollection.
            ps.ClearWeekDays =
                Weekdays.Items.Where(M => M.IsSelected).Select(M => M.WeekDayValue).ToList();
            ps.ClearWeekItems = WeekInfos.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList();
            // The request is only published under the BatchClear token; the receiver registered
            // for it does the clearing, and Load then refreshes rows from the service.
            Messenger.Default.Send(ps,MessengerTokenEnum.BatchClear);
            Load();
        }

        private void ShowDialog(string text)
        {
            // Publishes the text on the default messenger with the "error" token.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(text, "error");
        }
    }
}
