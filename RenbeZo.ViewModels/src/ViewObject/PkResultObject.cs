/*
 * Builds one tab of a scheduling-result view for a single tree object type (Major, SchoolClass,
 * TeachAdminClass, Teacher, Course or Classroom). It takes result items from a service, filters
 * them by a set of condition types, loads the matching ids into a search tree, and groups the
 * items under the selected tree node into PKResultDissatisfyItemModel rows bound to Collection.
 * The usual order is GetData to fetch ConditionTree and RequestTree, then RefreshResult, which
 * stores the items, rebuilds pkConditionTypes, reloads the tree through Shown and regroups through
 * SearchTreeOnSelectTreeItemChanged. The tree's selection event runs that same regrouping.
 * thisViewLevel, set by RefreshResult, switches between week-by-week rows grouped by teaching
 * class and rows grouped by the object's name. Commands check rows, jump to a calendar view
 * through MvvmLight Messenger, and clear results through the service, after which a refresh
 * message is sent and pkModel.Detection runs.
 */
using CommonHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using RenbeZo.Models.PkCondition;
using RenbeZo.ViewModels;
using RenbeZo.Models;
using RenbeZo.Models.View;
using RenbeZo.Services;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.ViewModels.Helper;
using RenbeZo.Models.Enums;
using RenbeZo.IServices;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models.Courses;
using RenbeZo.Models.System;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// View model for one object-type tab; the type passed to the constructor is fixed for the
    /// instance's lifetime and picks every type-dependent branch below.
    /// </summary>
    public class PkResultObject : ViewModelBase
    {
        /// <summary>
        /// 标注选中数据的最早一周
        /// </summary>
        public string SelectedWeek { get; set; }
        /// <summary>
        /// Number of grouped rows in Collection after the last regroup; reset to 0 at the start of
        /// each regroup and set to the row count at its end.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                if (totalCount != value)
                {
                    totalCount = value;
                    RaisePropertyChanged("TotalCount");
                }
            }
        }

        /// <summary>
        /// Running 1-based row number for grouped rows; reset to 0 on each GetViewLevelGroup call
        /// and pre-incremented, so the first row gets 1.
        /// </summary>
        private int ThisViewNumber;

        private string _ViewContentStringFormat;
        /// <summary>
        /// Count label with a {0} placeholder, chosen once in the constructor from the tree type;
        /// for a type the constructor's switch does not list, it stays null.
        /// </summary>
        public string ViewContentStringFormat
        {
            get { return _ViewContentStringFormat; }
            set
            {
                if (_ViewContentStringFormat != value)
                {
                    _ViewContentStringFormat = value;
                    RaisePropertyChanged("ViewContentStringFormat");
                }
            }
        }
        /// <summary>
        /// Number of distinct object ids that Shown loaded into the tree; a tree type that Shown
        /// collects no ids for gives 0.
        /// </summary>
        public int TotalTreeCount
        {
            get { return totalTreeCount; }
            set
            {
                if (totalTreeCount != value)
                {
                    totalTreeCount = value;
                    RaisePropertyChanged("TotalTreeCount");
                }
            }
        }
        /// <summary>
        /// Number of checked rows in Collection; ClearCommand can execute only while this is above
        /// zero.
        /// </summary>
        public int SelectCount
        {
            get { return selectCount; }
            set
            {
                if (selectCount != value)
                {
                    selectCount = value;
                    RaisePropertyChanged("SelectCount");
                }
            }
        }

        /// <summary>
        /// Created in the constructor for this tab's type; its SelectTreeItemChanged event drives
        /// regrouping of Collection.
        /// </summary>
        private SearchTrewViewModel searchTree;

        /// <summary>
        /// Active condition-type filter. ResultThisLoadPKType rebuilds it, and Shown, the
        /// regrouping, SearchThisTypeReslut and Clear all read it, so it must be rebuilt before
        /// those run.
        /// </summary>
        protected List<PkConditionType> pkConditionTypes = new List<PkConditionType>();

        /// <summary>
        /// Set to the constructor's type each time Shown runs, so bindings on it refresh then.
        /// </summary>
        public TreeItemType TreeItemType
        {
            get { return treeItemType; }
            set
            {
                if (treeItemType == value)
                    return;
                treeItemType = value;
                RaisePropertyChanged("TreeItemType");
            }
        }
        /// <summary>
        /// The setter raises a change only when a new instance is assigned. Grouping adds rows to
        /// the existing instance through the field, so the view updates through
        /// ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<PKResultDissatisfyItemModel> Collection
        {
            get { return collection; }
            set
            {
                if (collection == value)
                    return;
                collection = value;
                RaisePropertyChanged("Collection");
            }
        }

        /// <summary>
        /// Exposes the tree for binding; the constructor subscribes to the instance it creates, so
        /// a replacement assigned here is not subscribed by this class.
        /// </summary>
        public SearchTrewViewModel SearchTree
        {
            get { return searchTree; }
            set
            {
                if (searchTree == value)
                    return;
                searchTree = value;
                RaisePropertyChanged("SearchTree");
            }
        }

        /// <summary>
        /// Term id read once from CommonConst at construction and passed to every GetData call.
        /// </summary>
        private readonly string termId;

        private ObservableCollection<PKResultDissatisfyItemModel> collection = new ObservableCollection<PKResultDissatisfyItemModel>();

        /// <summary>
        /// 存储所有的
        /// </summary>
        public List<PkResultItemModel> thisViewList = new List<PkResultItemModel>();

        /// <summary>
        /// Items fetched by GetData with the request flag false; Shown uses them when called with
        /// isrequest false.
        /// </summary>
        public IEnumerable<PkResultItemModel> ConditionTree;

        /// <summary>
        /// Items fetched by GetData with the request flag true; Shown uses them when called with
        /// isrequest true, and GetAllInValidSchool returns their ids.
        /// </summary>
        public IEnumerable<PkResultItemModel> RequestTree;

        /// <summary>
        /// Items most recently passed to RefreshResult. Regrouping filters them per tree node, and
        /// Clear searches them by name to collect result ids.
        /// </summary>
        private IEnumerable<PkResultItemModel> curResultItems;

        /// <summary>
        /// Created in the constructor as a PKResultService2; it fetches the item data and clears
        /// courses.
        /// </summary>
        private IPkResultService service;
        /// <summary>
        /// Owning view model; Clear calls its Detection after every clear attempt.
        /// </summary>
        private PkResultViewModel pkModel;

        /// <summary>
        /// Clears a single row's results; a null parameter is ignored.
        /// </summary>
        public ICommand ItemClearCommand { get; set; }

        /// <summary>
        /// Jumps the calendar to the clicked item's view and earliest week.
        /// </summary>
        public ICommand ItemShowCommand { get; set; }

        //行分组选择事件
        public ICommand CheckChangedCommand { get; set; }


        //行中选择框变化事件
        public ICommand ItemCheckChangedCommand { get; set; }

        //左侧角色选择按钮
        public ICommand SelectedCommand { get; private set; }

        //得到机构的类型
        private TreeItemType type;

        /// <summary>
        /// Backing field for TreeItemType.
        /// </summary>
        private TreeItemType treeItemType;

        /// <summary>
        /// True when the last RefreshResult had isRequest true. It selects week-by-week grouping by
        /// teaching class in GetViewLevelGroup and the matching id collection in Clear.
        /// </summary>
        private bool thisViewLevel;

        /// <summary>
        /// Set to false while CheckChanged checks or unchecks every row, and set back to true
        /// afterwards.
        /// </summary>
        private bool isChecked = true;

        /// <summary>
        /// Condition chosen by the left-side radio button, or the type passed to RefreshResult when
        /// isRequest is true. ResultThisLoadPKType expands it into pkConditionTypes.
        /// </summary>
        private PkConditionType pkSelectedTypes;

        private int totalCount;
        private int totalTreeCount;
        private int selectCount;

        /// <summary>
        /// Clears the results of every checked row, passing null to Clear.
        /// </summary>
        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// Builds the instance's fixed state for one tree type: the label format, the service, an
        /// empty item set, and a search tree of the same type whose events are wired to this
        /// instance.
        /// </summary>
        public PkResultObject(TreeItemType type, PkResultViewModel pkModel)
        {
            // Major, SchoolClass and TeachAdminClass share the class-count label; the other listed
            // types have their own label.
            switch (type)
            {
                case TreeItemType.Major:
                case TreeItemType.SchoolClass:
                case TreeItemType.TeachAdminClass:
                    ViewContentStringFormat = "共有{0}个班级";
                    break;
                case TreeItemType.Teacher:
                    ViewContentStringFormat = "共有{0}个教师";
                    break;
                case TreeItemType.Course:
                    ViewContentStringFormat = "共有{0}教学班";
                    break;
                case TreeItemType.Classroom:
                    ViewContentStringFormat = "共有{0}教室";
                    break;
            }
            // Assigned before any command can run, because Clear calls pkModel.Detection.
            this.pkModel = pkModel;
            service = new PKResultService2();
            collection = new ObservableCollection<PKResultDissatisfyItemModel>();
            curResultItems = new List<PkResultItemModel>();
            // The tree is built for the same type as this tab, so its selected nodes can be
            // matched against item ids in CheckObject.
            searchTree = new SearchTrewViewModel(type);
            // Handlers are attached to the tree created just above, so selecting a node regroups
            // this instance's Collection.
            searchTree.SelectTreeItemChanged += SearchTreeOnSelectTreeItemChanged;
            searchTree.TreeChanged += SearchTreeOnTreeChanged;
            // Captured now; GetData reuses this value on every call.
            termId = CommonConst.TermId;
            this.type = type;
            // A null row is dropped here, so that Clear(info) never falls back to the
            // clear-all-checked-rows path from a single-row click.
            ItemClearCommand = new RelayCommand<PkResultItemModel>(info =>
                                                              {
                                                                  if (info == null)
                                                                      return;
                                                                  Clear(info);
                                                              });
            ItemShowCommand = new RelayCommand<PkResultItemModel>(ItemShow);

            // The bool parameter is the new checked state applied to every row.
            CheckChangedCommand = new RelayCommand<bool>(CheckChanged);

            // The bool parameter is the new state of one row's checkbox.
            ItemCheckChangedCommand = new RelayCommand<bool>(ItemCheckChanged);

            // Stores the chosen condition; the filter itself is rebuilt later.
            SelectedCommand = new RelayCommand<PkConditionType>(RdbutSelectedChanged);

            // Clear(null) clears the results of every checked row; CanExecute requires a
            // collection and at least one checked row.
            ClearCommand = new RelayCommand(() => { Clear(null); }, () => collection != null && selectCount > 0);
        }

        /// <summary>
        /// Only stores the choice and sends this tab's type with token "ConditionSelect".
        /// pkConditionTypes is not rebuilt here; the choice takes effect at the next
        /// ResultThisLoadPKType call.
        /// </summary>
        private void RdbutSelectedChanged(PkConditionType obj)
        {
            pkSelectedTypes = obj;
            Messenger.Default.Send(type, "ConditionSelect");
        }

        /// <summary>
        /// Subscribed to the tree's TreeChanged event and takes no action, so regrouping happens
        /// only on selection changes or RefreshResult.
        /// </summary>
        private void SearchTreeOnTreeChanged()
        {

        }

        /// <summary>
        /// Regroups curResultItems for the selected tree node. Each item that passes the condition
        /// filter and belongs to the node goes into thisViewList. Those items are numbered, grouped
        /// into Collection, and the counts are updated.
        /// </summary>
        private void SearchTreeOnSelectTreeItemChanged(TreeItem item)
        {
            // Clearing comes before the null check, so deselecting the tree leaves an empty list
            // with TotalCount 0.
            collection.Clear();
            TotalCount = 0;
            if (item == null)
                return;
            // Descendant nodes for a Major selection, computed lazily at most once per call and
            // reused for every item.
            List<TreeItem> items = null;
            // thisViewList is shared public state, rebuilt from scratch on each selection.
            thisViewList.Clear();
            // The outer loop runs over items and the inner loop over active conditions. An item
            // matching several conditions is added once per condition, so thisViewList can hold
            // the same item more than once.
            foreach (PkResultItemModel value in curResultItems)
            {
                foreach (PkConditionType pkType in pkConditionTypes)
                {
                    // Passing null for types makes IsType test pkType against the item's Weeks
                    // keys. Stu and StuCourse pass every item.
                    bool isType = IsType(pkType, types: null, pkTypes: value.Weeks.Keys.ToList());
                    if (!isType)
                        continue;
                    isType = false;

                    // A SchoolClass node accepts every filtered item without checking ids.
                    if (item.TreeItemType == TreeItemType.SchoolClass)
                    {
                        isType = true;
                    }
                    else if (item.TreeItemType == TreeItemType.Major)
                    {
                        // A Major node is matched through its descendants of this tab's type, via
                        // SelectItemExtend, instead of through its own ObjectId.
                        if (items == null)
                        {
                            items = item.SelectItemExtend(it => it.TreeItemType == type).ToList();
                        }
                        foreach (var treeItem in items)
                        {
                            // The item belongs to the Major node as soon as any one descendant
                            // matches it.
                            isType = CheckObject(treeItem, value.TreeItemObjectId, value.TeachClassId);
                            if (isType)
                                break;
                        }
                    }
                    else
                    {
                        // Other node types are matched directly on their own ObjectId.
                        isType = CheckObject(item, value.TreeItemObjectId, value.TeachClassId);
                    }
                    if (isType)
                    {
                        thisViewList.Add(value);
                    }
                }
            }

            // Numbers entries from 1 in list order. An item listed twice keeps the later number;
            // for example, list [X, X] sets X.Index to 1 and then to 2.
            int index = 0;  // 顺序编号
            foreach (PkResultItemModel pkResultItemModel in thisViewList)
            {
                index++;
                pkResultItemModel.Index = index;
            }

            //班级状态
            GetViewLevelGroup(thisViewList.Distinct().ToList(), thisViewLevel);

            // Counted after grouping, so the count reflects the IsChecked state the new rows start
            // with.
            SelectCount = GetCheckCount(Collection);
            TotalCount = Collection.Count();
        }
        /// <summary>
        ///     在考核视图下用来分组
        /// </summary>
        /// <param name="resultlist"></param>
        /// <param name="IsInvalid"></param>
        public void GetViewLevelGroup(List<PkResultItemModel> resultlist, bool IsInvalid = false)
        {
            // In week mode, collects one clone per source item and active condition; these clones
            // are grouped into rows further below.
            List<PkResultItemModel> lsNew = new List<PkResultItemModel>();
            // Numbering restarts for each regroup, so row numbers always run 1, 2, 3 within the
            // current Collection.
            ThisViewNumber = 0;
            // An empty or null input adds no rows; the caller has already cleared Collection.
            if (resultlist == null || resultlist.Count() <= 0)
            {
                return;
            }
            // Week mode: only items with a non-empty NotReason are expanded, and each one can
            // yield several clones.
            if(IsInvalid)
            {
                foreach (var item in resultlist)
                {
                    if (!string.IsNullOrEmpty(item.NotReason))
                    {
                        // The source item's own WeekEntities is replaced with an empty collection;
                        // only the clones made below carry week entries.
                        item.WeekEntities = new ObservableCollection<UnfinishWeekEnitiy>();
                        string viewObjId = string.Empty;
                        // The jump target defaults to the Major level with an empty id, which is
                        // what a SchoolClass tab keeps, since the switch has no case for it.
                        ViewLevelEnum eumViewLevel = ViewLevelEnum.Major;
                        TreeItemType curTreeItemType = this.type;
                        // Picks the calendar level and the object id that a week click will jump
                        // to; the id is the first id in the list that matches the tab type, or
                        // empty if that list is null or empty.
                        switch (curTreeItemType)
                        {
                            // Major and TeachAdminClass tabs both jump to the TeachAdminClass
                            // level.
                            case TreeItemType.Major:
                                eumViewLevel = ViewLevelEnum.TeachAdminClass;
                                if (item.TeachAdminClassIds != null && item.TeachAdminClassIds.Count > 0)
                                {
                                    viewObjId = item.TeachAdminClassIds.First();
                                }

                                break;
                            case TreeItemType.TeachAdminClass:
                                eumViewLevel = ViewLevelEnum.TeachAdminClass;
                                if (item.TeachAdminClassIds != null && item.TeachAdminClassIds.Count > 0)
                                {
                                    viewObjId = item.TeachAdminClassIds.First();
                                }

                                break;
                            case TreeItemType.Teacher:
                                eumViewLevel = ViewLevelEnum.Teacher;
                                if (item.TeacherIds != null && item.TeacherIds.Count > 0)
                                {
                                    viewObjId = item.TeacherIds.First();
                                }

                                break;
                            case TreeItemType.Course:
                                eumViewLevel = ViewLevelEnum.TeachClass;
                                // For a Course tab, CourseInfo is dereferenced here, so it must be
                                // non-null.
                                if (item.CourseInfo.TeachClassIds != null && item.CourseInfo.TeachClassIds.Count > 0)
                                {
                                    viewObjId = item.CourseInfo.TeachClassIds.First();
                                }

                                break;
                            case TreeItemType.Classroom:
                                eumViewLevel = ViewLevelEnum.Classroom;
                                if (item.ClassRoomIds != null && item.ClassRoomIds.Count > 0)
                                {
                                    viewObjId = item.ClassRoomIds.First();
                                }

                                break;
                        }
                        // One clone per condition key that is in the active filter; keys outside
                        // the filter produce nothing.
                        foreach (KeyValuePair<PkConditionType, List<int>> pair in item.Weeks)
                        {
                            if (pkConditionTypes.Contains(pair.Key))
                            {
                                // Distinct week count. It is taken before the SelectedWeek filter
                                // and decides whether separators are inserted.
                                int countWeek = pair.Value.Distinct().Count();
                                // The clone is tied to one condition, so one source item can
                                // appear under several conditions in the same row.
                                PkResultItemModel newItem = item.Clone();
                                newItem.WeekEntities = new ObservableCollection<UnfinishWeekEnitiy>();
                                newItem.PkConditionType = pair.Key;
                                // Weeks are shown once each, in ascending order; for example, [5,
                                // 3, 5] becomes 3, 5.
                                foreach (int week in pair.Value.Distinct().OrderBy(m => m).ToArray())
                                {
                                    // SelectedWeek must be non-null and either the literal
                                    // compared here, which passes every week, or an integer
                                    // string; int.Parse throws on anything else.
                                    if (SelectedWeek.Equals("全部") || int.Parse(SelectedWeek) == week)
                                    {
                                        var weekEnitity = new UnfinishWeekEnitiy();
                                        // The week is shown in double quotes;
                                        // UnfinishNodeEventHandler strips them before parsing the
                                        // number back.
                                        weekEnitity.DisplayName = string.Format("\"{0}\"",week.ToString());
                                        weekEnitity.IsWeek = true;
                                        weekEnitity.ViewObjectId = viewObjId;
                                        weekEnitity.UnfinishEntityViewLevel = eumViewLevel;
                                        // Clicking a week entry calls UnfinishNodeEventHandler
                                        // with the entry and its text.
                                        weekEnitity.OnClickEvevtHandle = UnfinishNodeEventHandler;
                                        newItem.WeekEntities.Add(weekEnitity);

                                        // With two or more distinct weeks, a separator follows
                                        // every kept week. Weeks [3, 5] give "3", sep, "5", sep,
                                        // and the trailing separator is removed below.
                                        if ((countWeek - 1) != 0)
                                        {
                                            UnfinishWeekEnitiy splitter = new UnfinishWeekEnitiy();
                                            splitter.DisplayName = "、";
                                            splitter.IsWeek = false;
                                            newItem.WeekEntities.Add(splitter);
                                        }
                                    }

                                }
                                // Clones whose weeks were all filtered out by SelectedWeek are
                                // dropped.
                                if (newItem.WeekEntities.Count > 0)
                                {
                                    if (newItem.WeekEntities.Count > 1)
                                    {
                                        // Removes the trailing separator. If SelectedWeek keeps
                                        // only 5 from [3, 5], the entries "5", sep become just
                                        // "5".
                                        newItem.WeekEntities.Remove(newItem.WeekEntities[newItem.WeekEntities.Count - 1]);

                                    }
                                    // The clone's displayed reasons are the distinct conflict
                                    // texts stored under the same condition key.
                                    newItem.ResultInfo = newItem.ConflictStrs[pair.Key].Distinct().ToList();
                                    lsNew.Add(newItem);
                                }
                            }
                        }
                    }
                }
            }

            // Week mode: one row per TeachingClassName, holding every clone for that teaching
            // class across all conditions.
            if (IsInvalid)
            {
                List<IGrouping<string, PkResultItemModel>> listResultItem = lsNew.GroupBy(M => M.TeachingClassName).ToList();
                foreach (var items in listResultItem)
                {
                    PKResultDissatisfyItemModel dissatisfyTemp = new PKResultDissatisfyItemModel();
                    string courseInfo = string.Empty;
                    PkResultItemModel firstResultItem = items.First();
                    // Course and teaching-class details come from the first clone in the group;
                    // the helper lookups are keyed by its CourseId and TeachClassId.
                    CourseModel course = CommonDataHelper.GetCourseInfo(firstResultItem.CourseInfo.CourseId);
                    PkTeachClass teachClassEntity = CommonDataHelper.GetTeachClass(firstResultItem.TeachClassId);
                    // Course text is filled in only when both lookups succeed; otherwise it stays
                    // empty.
                    if (teachClassEntity != null && course != null)
                    {
                        // Produces Name(No)EXECUTE_TERM/TermNumber; for example, course "Algebra",
                        // number "A1", term "1" and TermNumber 2 give "Algebra(A1)1/2".
                        courseInfo = course.Name + "(" + course.No + ")" + teachClassEntity.EXECUTE_TERM + "/" + course.TermNumber;
                    }
                    dissatisfyTemp.IndexNumber = ++ThisViewNumber;
                    // The label has three lines: course text, teaching class name and admin class
                    // name. The first line is empty when the lookups failed.
                    dissatisfyTemp.ViewLevelName = courseInfo + "\n" + items.First().TeachingClassName + "\n" + items.First().TeachAdminClassName;
                    dissatisfyTemp.CollectionItems = new ObservableCollection<PkResultItemModel>(items.ToList());
                    collection.Add(dissatisfyTemp);
                }
            }
            else
            {
                // Reason mode: rows are keyed by the name field that matches the tab type, and
                // each row's children are deduplicated by SearchThisTypeReslut.
                switch (this.type)
                {
                    case TreeItemType.Major:
                    case TreeItemType.TeachAdminClass:
                    case TreeItemType.SchoolClass:
                        // Major, TeachAdminClass and SchoolClass tabs all group by
                        // TeachAdminClassName. Key.ToString() is called on each key, so these
                        // names must be non-null.
                        foreach (var group in resultlist.GroupBy(M => M.TeachAdminClassName))
                        {
                            // Reduces the group to one clone per condition and reason text, sorted
                            // by condition.
                            List<PkResultItemModel> list = SearchThisTypeReslut(group);
                            var dissatisfy = new PKResultDissatisfyItemModel();
                            dissatisfy.ViewLevelName = group.Key.ToString();
                            dissatisfy.CollectionItems = new ObservableCollection<PkResultItemModel>(list);
                            // The row number is taken before the row is added, so it matches the
                            // row's 1-based position.
                            dissatisfy.IndexNumber = ++ThisViewNumber;
                            this.collection.Add(dissatisfy);
                        }
                        break;
                    case TreeItemType.Teacher:
                        // Teacher tabs group by TeacherName; Clear later matches a row back to
                        // items by this same name.
                        foreach (var group in resultlist.GroupBy(M => M.TeacherName))
                        {
                            List<PkResultItemModel> list = SearchThisTypeReslut(group);
                            var dissatisfy = new PKResultDissatisfyItemModel();
                            dissatisfy.ViewLevelName = group.Key.ToString();
                            dissatisfy.CollectionItems = new ObservableCollection<PkResultItemModel>(list);
                            dissatisfy.IndexNumber = ++ThisViewNumber;
                            this.collection.Add(dissatisfy);
                        }
                        break;
                    case TreeItemType.Course:
                        // Course tabs group by CourseName.
                        foreach (var group in resultlist.GroupBy(M => M.CourseName))
                        {
                            List<PkResultItemModel> list = SearchThisTypeReslut(group);
                            var dissatisfy = new PKResultDissatisfyItemModel();
                            dissatisfy.ViewLevelName = group.Key.ToString();
                            dissatisfy.CollectionItems = new ObservableCollection<PkResultItemModel>(list);
                            dissatisfy.IndexNumber = ++ThisViewNumber;
                            this.collection.Add(dissatisfy);
                        }
                        break;
                    case TreeItemType.Classroom:
                        // Classroom tabs group by ClassRoomName.
                        foreach (var group in resultlist.GroupBy(M => M.ClassRoomName))
                        {
                            List<PkResultItemModel> list = SearchThisTypeReslut(group);
                            var dissatisfy = new PKResultDissatisfyItemModel();
                            dissatisfy.ViewLevelName = group.Key.ToString();
                            dissatisfy.CollectionItems = new ObservableCollection<PkResultItemModel>(list);
                            dissatisfy.IndexNumber = ++ThisViewNumber;
                            this.collection.Add(dissatisfy);
                        }
                        break;
                }
            }


        }

        /// <summary>
        /// 未安排原因各项点击处理的分发方法
        /// </summary>
        /// <param name="objUnfinish">被点击节点UnfinishWeekEnitiy类</param>
        /// <param name="strWeek">被点击节点周次信息</param>
        private void UnfinishNodeEventHandler(object objUnfinish, string strWeek)
        {
            // Both the clicked object and its text are required; otherwise the click is ignored.
            if (objUnfinish != null
                && !string.IsNullOrEmpty(strWeek))
            {
                // The text is run through DataHelper.GetString with the quote character and parsed
                // as an int; for example, "\"7\"" gives week 7. Text that does not parse sends
                // nothing.
                int week = 0;
                if (!int.TryParse(CommonHelper.DataHelper.GetString(strWeek, "\"", true), out week))
                {
                    return;
                }
                // The jump target is read from the clicked week entry, which GetViewLevelGroup
                // filled in.
                UnfinishWeekEnitiy unfinishedNode = objUnfinish as UnfinishWeekEnitiy;
                if (unfinishedNode == null)
                {
                    return;
                }
                var viewLevel = unfinishedNode.UnfinishEntityViewLevel;
                var viewObjId = unfinishedNode.ViewObjectId;

                //改变到未安排视图，并将匹配视图中的课程调整到本周显示
                var courseItemGoToPar = new CourseItemGoToParm();
                // The jump carries the entry's level, object id and the clicked week.
                courseItemGoToPar.JumpToView = viewLevel;
                courseItemGoToPar.KeyId = viewObjId;
                courseItemGoToPar.Week = week;

                // The level change is sent before the week jump, so receivers switch views first
                // and then go to the week.
                Messenger.Default.Send<ViewLevelEnum>(viewLevel, MessengerTokenEnum.Course_To_Level_View);
                Messenger.Default.Send<CourseItemGoToParm>(courseItemGoToPar, MessengerTokenEnum.Course_To_Week_Num);

            }
        }
        /// <summary>
        ///  在班级的不满足的原因分类中，根据班级的查询结果，返回集合
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<PkResultItemModel> SearchThisTypeReslut(IGrouping<string, PkResultItemModel> list)
        {
            // temlist holds the first item for each distinct NotReason; a later item with an equal
            // NotReason is skipped entirely. NotReason must be non-null, because Equals is called
            // on it.
            List<PkResultItemModel> temlist = new List<PkResultItemModel>();
            List<PkResultItemModel> newlist = new List<PkResultItemModel>();
            foreach (PkResultItemModel classItem in list)
            {
                var contain = temlist.FirstOrDefault(M => M.NotReason.Equals(classItem.NotReason));
                if (contain == null)
                {
                    temlist.Add(classItem);

                    // Each pair is one condition key and its reason text for the item.
                    foreach (var pktItem in classItem.AllPkConditionTypesString)
                    {
                        // An existing clone with the same key and the same text; when one exists,
                        // the first clause below adds nothing.
                        var item = newlist.FirstOrDefault(m => m.PkConditionType == pktItem.Key && m.NotReason.Equals(pktItem.Value.ToString()));
                        //只有含有分组的原因才进行更改
                        if ((item == null && pkConditionTypes.Contains(pktItem.Key))
                                 || (pkConditionTypes.Contains(PkConditionType.StuCourse) && newlist.FirstOrDefault(m => m.PkConditionType == pktItem.Key && !m.NotReason.Equals(pktItem.Value.ToString())) == null))
                        {
                            // The clone is narrowed to one condition and takes that condition's
                            // text as its NotReason. For example, with StuCourse active, the pair
                            // (K, "r1") is added to an empty list even when K is not active; a
                            // later (K, "r2") is then added only if K itself is active, because a
                            // clone with key K and a different text exists.
                            var classItem_cloen = classItem.Clone();
                            classItem_cloen.PkConditionType = pktItem.Key;
                            classItem_cloen.NotReason = pktItem.Value;
                            newlist.Add(classItem_cloen);
                        }
                    }
                }
            }
            // Sorted by the condition enum's order, so rows list reasons in condition order.
            return newlist = newlist.OrderBy(M => M.PkConditionType).ToList();
        }

        /// <summary>
        /// 判断是否属于当前分类
        /// </summary>
        /// <param name="treeItem"></param>
        /// <param name="treeObjects"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        private bool CheckObject(TreeItem treeItem, string treeObjects, string classId)
        {
            // Decides whether one item, given its object-id string and teaching-class id, belongs
            // to a tree node.
            bool isType = false;
            // Course nodes use the part of ObjectId before the first "_", for example "T01_x"
            // gives "T01". The ObjectId must contain "_", or Substring throws.
            if (type == TreeItemType.Course)
            {
                int firstIndex = treeItem.ObjectId.IndexOf("_");
                string teachClassId = treeItem.ObjectId.Substring(0, firstIndex);
                // treeObjects is a single string, so Contains is a substring test. The node's
                // TeachClassIds must also contain the item's class id.
                if (treeObjects.Contains(teachClassId) && treeItem.TeachClassIds.Contains(classId))
                {
                    isType = true;
                }
            }
            else
            {
                // For other tab types, the node matches when its ObjectId occurs in the item's id
                // string.
                if (treeObjects.Contains(treeItem.ObjectId))
                {
                    isType = true;
                }
            }
            return isType;
        }

        private void ItemShow(PkResultItemModel info)
        {
            // Jumps the calendar to the clicked item: it picks a view level and an object id from
            // the tab type, then sends level, week and context-menu messages.
            if (info == null)
                return;
            // Major and SchoolClass tabs have no case below, so they keep the Major level and an
            // empty id.
            var eumViewLevel = ViewLevelEnum.Major;
            string viewObjId = string.Empty;
            switch (type)
            {
                //跳转视图要指向新详情视图中左侧树中选定视图中
                case TreeItemType.TeachAdminClass:
                    eumViewLevel = ViewLevelEnum.TeachAdminClass;
                    // The selected tree node's id is preferred when the node has the tab's own
                    // type; otherwise the item's first id is used, which is null when the list is
                    // empty.
                    if (searchTree.SelectItem != null && searchTree.SelectItem.TreeItemType == TreeItemType.TeachAdminClass)
                    {
                        viewObjId = searchTree.SelectItem.ObjectId;
                    }
                    if (string.IsNullOrEmpty(viewObjId))
                    {
                        viewObjId = info.TeachAdminClassIds.FirstOrDefault();
                    }
                    break;
                case TreeItemType.Classroom:
                    eumViewLevel = ViewLevelEnum.Classroom;
                    if (searchTree.SelectItem != null && searchTree.SelectItem.TreeItemType == TreeItemType.Classroom)
                    {
                        viewObjId = searchTree.SelectItem.ObjectId;
                    }
                    if (string.IsNullOrEmpty(viewObjId))
                    {
                        viewObjId = info.ClassRoomIds.FirstOrDefault();
                    }
                    break;
                case TreeItemType.Teacher:
                    eumViewLevel = ViewLevelEnum.Teacher;
                    if (searchTree.SelectItem != null && searchTree.SelectItem.TreeItemType == TreeItemType.Teacher)
                    {
                        viewObjId = searchTree.SelectItem.ObjectId;
                    }
                    if (string.IsNullOrEmpty(viewObjId))
                    {
                        viewObjId = info.TeacherIds.FirstOrDefault();
                    }
                    break;
                case TreeItemType.Course:
                    eumViewLevel = ViewLevelEnum.TeachClass;
                    // Course tabs always jump to the item's class id, ignoring the tree selection.
                    viewObjId = info.CourseInfo.ClassId;
                    break;
            }
            // The level message goes out first so the view switches before the week jump.
            Messenger.Default.Send(eumViewLevel, MessengerTokenEnum.Course_To_Level_View);
            /*如果指向管理班级树课程行或指向教室树课程行，则定位日历到课程第一个排课周*/

            int week = info.Weeks[info.PkConditionType].OrderBy(mc => mc).First();
            // The week sent is the smallest week listed under the item's own condition, for
            // example 4 from [9, 4, 6]. Weeks must hold that key with at least one week, or First
            // throws.
            var courseItemGoToPar = new CourseItemGoToParm();    // 课程子项的视图跳转参数
            courseItemGoToPar.JumpToView = eumViewLevel;
            courseItemGoToPar.KeyId = viewObjId;
            courseItemGoToPar.Week = week;
            // After the week jump, the code above sends viewObjId again to request the calendar's
            // context menu for that course.
            Messenger.Default.Send<CourseItemGoToParm>(courseItemGoToPar, MessengerTokenEnum.Course_To_Week_Num);

            /*如果是班级行则定位课表到班级课表太麻烦，就不做班级定位处理了，所以给课表中班级视图课程行一次右键显示菜单请求*/
            Messenger.Default.Send<string>(viewObjId, MessengerTokenEnum.Request_CalendarContextMenu_ViewCourse_Selected);
        }


        /// <summary>
        /// Fetches both data sets for this term and tab type; the third argument selects conflict
        /// data (false) or unmatched-request data (true).
        /// </summary>
        public void GetData(bool IsGetCurWeekLater)
        {

            //isRequest = false 冲突数据
            this.ConditionTree = service.GetItemData(this.termId, this.type, false, CommonConst.AdminDomin, IsGetCurWeekLater);
            // Both fetches always run, so ConditionTree and RequestTree come from the same call.
            this.RequestTree = service.GetItemData(this.termId, this.type, true, CommonConst.AdminDomin, IsGetCurWeekLater);//isRequest = true 匹配不上
        }
        /// <summary>
        /// Ids of every RequestTree item, duplicates kept; returns an empty list before GetData has
        /// filled RequestTree.
        /// </summary>
        public List<string> GetAllInValidSchool()
        {
            if (this.RequestTree != null)
                return this.RequestTree.Select(m => m.Id).ToList();
            else
                return new List<string>();
        }
        /// <summary>
        /// Reloads the search tree with the objects that have at least one active condition, taken
        /// from ConditionTree or RequestTree depending on isrequest.
        /// </summary>
        public void Shown(bool isrequest = false)
        {
            List<string> ids = new List<string>();
            IEnumerable<PkResultItemModel> items = new List<PkResultItemModel>();
            TreeItemType = type;
            // If the chosen set is null, items stays empty and the tree is loaded with no ids.
            if (isrequest == false)
            {
                if (ConditionTree != null)
                    items = ConditionTree;
            }
            else if (RequestTree != null)
                items = RequestTree;
            List<PkResultItemModel> filterItems = new List<PkResultItemModel>();
            // The loop runs over conditions first, so an item matching several conditions is added
            // to filterItems once per match.
            foreach (PkConditionType pkConditionType in pkConditionTypes)
            {
                foreach (PkResultItemModel item in items)
                {
                    if (IsType(pkConditionType, null, item.Weeks.Keys.ToList()))
                    {
                        filterItems.Add(item);
                        // Major and SchoolClass tabs collect no ids here, so the tree is loaded
                        // with an empty id list for them.
                        switch (type)
                        {
                            case TreeItemType.TeachAdminClass:
                                ids.AddRange(item.TeachAdminClassIds);
                                break;
                            case TreeItemType.Teacher:
                                ids.AddRange(item.TeacherIds);
                                break;
                            case TreeItemType.Classroom:
                                ids.AddRange(item.ClassRoomIds);
                                break;
                            case TreeItemType.Course:
                                ids.AddRange(item.CourseIds);
                                break;
                        }
                    }
                }
            }
            // Duplicate ids from repeated or overlapping items are removed before loading; for
            // example, teacher ids [t1, t2] and [t2] give 2.
            ids = ids.Distinct().ToList();
            // Teaching-class ids are passed without deduplication.
            List<string> teachClassIds = filterItems.Select(m => m.TeachClassId).ToList();
            SearchTree.LoadTree(true, true, ids, teachClassIds);
            // The tree count is the distinct id count computed above.
            TotalTreeCount = ids.Count;
        }

        /// <summary>
        /// 根据考核窗体中的视图类型和选中的radiobutton的状态判断是否是冲突结果
        /// </summary>
        /// <param name="thisType"></param>
        public void ResultThisLoadPKType(bool thisType, bool IsLoadAllCourse = true)
        {
            // The filter is rebuilt from scratch on every call, so conditions from the previous
            // selection never carry over.
            pkConditionTypes.Clear();
            // Conflict mode: Stu and StuCourse expand to a fixed list, StuCourseRationality to its
            // own list, and any other choice is mapped through GetTKCourseType.
            if (thisType)//true为冲突类型
            {
                // Without IsLoadAllCourse, only the six per-day and per-week statistic conditions
                // are used, and the method returns early.
                if (pkSelectedTypes == PkConditionType.Stu || pkSelectedTypes == PkConditionType.StuCourse)
                {
                    if (!IsLoadAllCourse)
                    {
                        pkConditionTypes.Add(PkConditionType.StuCourseOneWeek);
                        pkConditionTypes.Add(PkConditionType.StuCourseOneDayLong);//学生单日课程数量统计
                        pkConditionTypes.Add(PkConditionType.StuCourseOneDayCount);//学生单日课时统计
                        pkConditionTypes.Add(PkConditionType.StuCourseOneWeekLong);//学生单周课程数量统计
                        pkConditionTypes.Add(PkConditionType.StuCourseOneWeekCount);//学生单周课时统计
                        pkConditionTypes.Add(PkConditionType.StuCourseOneDayMorning);//上午课程数量统计
                        return;
                    }
                    // With IsLoadAllCourse, the full list covers StuCourse, the Forward variants,
                    // their base types and the course-rationality conditions.
                    pkConditionTypes.Add(PkConditionType.StuCourse);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekForward);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayLongForward);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayCountForward);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekLongForward);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekCountForward);
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeek);//学生单周课程数量统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayLong);//学生单日课程数量统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayCount);//学生单日课时统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekLong);//学生单周课程数量统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekCount);//学生单周课时统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayMorning);//上午课程数量统计
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayMorningForward);
                    pkConditionTypes.Add(PkConditionType.TeachCourseTeachclass);//教学班教师冲突 = 33
                    pkConditionTypes.Add(PkConditionType.ClassRoomTeachClass);//教学班大小教室配置 = 35
                    pkConditionTypes.Add(PkConditionType.MajorCourseTimes);
                    pkConditionTypes.Add(PkConditionType.TaskFollowMajor);
                    pkConditionTypes.Add(PkConditionType.COWConflict);
                    pkConditionTypes.Add(PkConditionType.CORConflict);
                    pkConditionTypes.Add(PkConditionType.FirstWeekConflict);
                }
                else if (pkSelectedTypes == PkConditionType.StuCourseRationality)//课程合理性
                {
                    // The course-rationality choice uses the same five conditions that end the
                    // full list above.
                    pkConditionTypes.Add(PkConditionType.MajorCourseTimes);
                    pkConditionTypes.Add(PkConditionType.TaskFollowMajor);
                    pkConditionTypes.Add(PkConditionType.COWConflict);
                    pkConditionTypes.Add(PkConditionType.CORConflict);
                    pkConditionTypes.Add(PkConditionType.FirstWeekConflict);
                }
                else
                {
                    // A Forward choice maps to its base type. With IsLoadAllCourse the choice
                    // itself is added too; for example, StuCourseOneWeekForward gives
                    // [StuCourseOneWeek, StuCourseOneWeekForward]. A non-Forward choice adds
                    // nothing through GetTKCourseType.
                    if (IsLoadAllCourse)
                    {
                        GetTKCourseType(pkSelectedTypes);
                        pkConditionTypes.Add(pkSelectedTypes);
                    }
                    else
                    {
                        GetTKCourseType(pkSelectedTypes);
                    }
                }
            }
            else
            {
                // Non-conflict mode: Stu or StuCourse expands to a type-specific list, and any
                // other choice is used alone. RefreshResult sets pkSelectedTypes only in conflict
                // mode, so here it is the last radio-button choice.
                switch (type)
                {

                    // Major and TeachAdminClass tabs share one list.
                    case TreeItemType.Major:
                    case TreeItemType.TeachAdminClass:

                        var TeachAdminClass = new List<PkConditionType>();
                        if (pkSelectedTypes == PkConditionType.Stu || pkSelectedTypes == PkConditionType.StuCourse)
                        {
                            TeachAdminClass.Add(PkConditionType.StuCourseUpdate);
                            TeachAdminClass.Add(PkConditionType.StuCourseSchedule);
                            TeachAdminClass.Add(PkConditionType.StuCourseTeachPlan);
                            TeachAdminClass.Add(PkConditionType.StuPartTimeUnfinish);
                        }
                        else
                        {
                            TeachAdminClass.Add(pkSelectedTypes);
                        }
                        //班级不冲突
                        pkConditionTypes.AddRange(TeachAdminClass);
                        break;



                    // Teacher tabs get the teacher-specific conditions.
                    case TreeItemType.Teacher:
                        var teacher = new List<PkConditionType>();
                        if (pkSelectedTypes == PkConditionType.Stu || pkSelectedTypes == PkConditionType.StuCourse)
                        {
                            teacher.Add(PkConditionType.TeachCourseConflict);
                            teacher.Add(PkConditionType.UnEffectiveTask);
                            teacher.Add(PkConditionType.TeacherTaskCountConflict);
                            teacher.Add(PkConditionType.TeacherTaskTimesConflict);
                            teacher.Add(PkConditionType.TeachCourseUpdate);
                            teacher.Add(PkConditionType.TeachTime);
                            teacher.Add(PkConditionType.TeachCourseSchedule);


                        }
                        else
                        {
                            teacher.Add(pkSelectedTypes);
                        }
                        pkConditionTypes.AddRange(teacher);
                        break;

                    // Course tabs get the teaching-class conditions.
                    case TreeItemType.Course:
                        var teachclass = new List<PkConditionType>();
                        if (pkSelectedTypes == PkConditionType.Stu || pkSelectedTypes == PkConditionType.StuCourse)
                        {
                            teachclass.Add(PkConditionType.StuCourseUpdate);
                            teachclass.Add(PkConditionType.TaskConflict);
                            teachclass.Add(PkConditionType.TeachcourseMapRelation);

                        }
                        else
                        {
                            teachclass.Add(pkSelectedTypes);
                        }
                        pkConditionTypes.AddRange(teachclass);
                        break;
                    // Classroom tabs get the classroom conditions.
                    case TreeItemType.Classroom:
                        var classroom = new List<PkConditionType>();
                        if (pkSelectedTypes == PkConditionType.Stu || pkSelectedTypes == PkConditionType.StuCourse)
                        {
                            classroom.Add(PkConditionType.TaskNoClassRoom);
                            classroom.Add(PkConditionType.CourseClassLimit);
                            classroom.Add(PkConditionType.StuPartTimeUnfinish);
                        }
                        else
                        {
                            classroom.Add(pkSelectedTypes);
                        }
                        pkConditionTypes.AddRange(classroom);
                        break;
                    // SchoolClass tabs leave the filter empty in this mode, so Shown and
                    // regrouping match nothing except through the Stu and StuCourse shortcut in
                    // IsType, which is never reached with an empty filter.
                    case TreeItemType.SchoolClass:
                        Console.WriteLine("空");
                        break;

                }
            }
        }
        /// <summary>
        /// 刷新结果
        /// </summary>
        public void RefreshResult(IEnumerable<PkResultItemModel> model, PkConditionType type, bool isRequest, bool IsLoadAllCourse = true)
        {
            // Stores the new items before anything reads curResultItems.
            curResultItems = model;
            // Only request mode overwrites the stored selection; otherwise the radio-button choice
            // stays in effect.
            if (isRequest)
            {
                pkSelectedTypes = type;
            }
            thisViewLevel = isRequest;
            // The filter must be rebuilt before Shown and the regroup, because both read
            // pkConditionTypes.
            ResultThisLoadPKType(isRequest, IsLoadAllCourse);

            //有新的选择刷新树
            Shown(isRequest);
            SetTreeTotalCount();
            SearchTreeOnSelectTreeItemChanged(searchTree.SelectItem);
        }

        /// <summary>
        /// 设置树总数
        /// </summary>
        private void SetTreeTotalCount()
        {

        }

        /// <summary>
        /// 判断是否是可以处理的约束类型
        /// </summary>
        /// <returns></returns>
        private bool IsType(PkConditionType fiterType, Dictionary<PkConditionType, string> types, List<PkConditionType> pkTypes = null)
        {

            /*判断处理的班级约束类型*/
            if (fiterType == PkConditionType.Stu || fiterType == PkConditionType.StuCourse)
            {
                // Stu and StuCourse accept any item regardless of its conditions.
                return true;
            }
            /*判断处理的班级分配约束类型*/
            if (types != null)
            {
                // When a types map is given, only its keys are tested; pkTypes is ignored.
                List<PkConditionType> tkTypes = new List<PkConditionType>();
                foreach (KeyValuePair<PkConditionType, string> pair in types)
                {
                    tkTypes.Add(pair.Key);
                }
                return tkTypes.Contains(fiterType);
            }
            // Without a types map, pkTypes must be non-null; callers pass an item's Weeks keys.
            return pkTypes.Contains(fiterType);
        }

        /// <summary>
        /// 判断是否是可以处理的约束类型
        /// </summary>
        /// <returns></returns>
        private bool IsType(PkConditionType fiterType, PkConditionType type)
        {

            /*判断处理的班级约束类型*/
            switch (fiterType)
            {
                // Stu matches itself and the listed teacher, schedule, class-limit and mapping
                // conditions.
                case PkConditionType.Stu:
                    return type == PkConditionType.Stu || type == PkConditionType.StuTeacher
                         || type == PkConditionType.TeacherTaskCountConflict
                         || type == PkConditionType.TeacherTaskTimesConflict
                         || type == PkConditionType.TeachCourseSchedule
                         || type == PkConditionType.CourseClassLimit
                         || type == PkConditionType.TeachcourseMapRelation;
                // StuCourse matches itself and four of its Forward variants; for example,
                // StuCourseOneWeekForward matches and StuCourseOneWeek does not.
                case PkConditionType.StuCourse:
                    return type == PkConditionType.StuCourse
                         || type == PkConditionType.StuCourseOneDayCountForward
                         || type == PkConditionType.StuCourseOneWeekCountForward
                         || type == PkConditionType.StuCourseOneWeekLongForward
                         || type == PkConditionType.StuCourseOneWeekForward;
                // Any other filter matches only the identical condition.
                default:
                    return type == fiterType;
            }
        }

        /// <summary>
        /// Clears only the rows; SelectCount and TotalCount keep their values until the next
        /// regroup.
        /// </summary>
        public virtual void Clear()
        {
            this.collection.Clear();
        }

        /// <summary>
        /// Adds the base condition for a Forward condition to pkConditionTypes; any other input
        /// adds nothing and is logged.
        /// </summary>
        public void GetTKCourseType(PkConditionType pktype)
        {
            switch (pktype)
            {
                case PkConditionType.StuCourseOneWeekForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeek);
                    break;
                case PkConditionType.StuCourseOneDayLongForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayLong);
                    break;
                case PkConditionType.StuCourseOneDayCountForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayCount);
                    break;
                case PkConditionType.StuCourseOneWeekLongForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekLong);
                    break;
                case PkConditionType.StuCourseOneWeekCountForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneWeekCount);
                    break;
                case PkConditionType.StuCourseOneDayMorningForward:
                    pkConditionTypes.Add(PkConditionType.StuCourseOneDayMorning);
                    break;
                default:
                    // Reached for every non-Forward choice that ResultThisLoadPKType sends here.
                    Log.SaveAs(this.GetType(), "行1032，数据算法出现异常！");
                    break;
            }
        }

        /// <summary>
        /// Applies one checked state to every row and recounts, so SelectCount is either 0 or the
        /// row count.
        /// </summary>
        private void CheckChanged(bool isChecked)
        {
            // The flag is false only while the rows are being updated in bulk.
            this.isChecked = false;
            foreach (var item in collection)
            {
                item.IsChecked = isChecked;
            }
            SelectCount = GetCheckCount(collection);
            this.isChecked = true;
        }

        /// <summary>
        /// Unchecking subtracts one without recounting; checking recounts all rows.
        /// </summary>
        private void ItemCheckChanged(bool isChecked)
        {
            if (isChecked == false)
                SelectCount -= 1;
            else
                SelectCount = GetCheckCount(collection);
        }

        /// <summary>
        /// Returns 0 for a null or empty collection, otherwise the number of checked rows.
        /// </summary>
        private int GetCheckCount(ObservableCollection<PKResultDissatisfyItemModel> info)
        {
            var count = 0;
            if (info == null || info.Count == 0)
                count = 0;
            else
                count = info.Count(m => m.IsChecked);
            return count;
        }

        /// <summary>
        /// Collects result ids and sends them to service.ClearCourse2. A non-null info clears one
        /// row's condition; null clears every checked row.
        /// </summary>
        private void Clear(PkResultItemModel info = null)
        {
            // Any exception is logged, and the refresh message and Detection below still run
            // whether or not the clear succeeded.
            try
            {
                //检查含有冲突的数据
                List<PkResultItemModel> selectClasses = new List<PkResultItemModel>();
                if (info != null)
                {
                    List<PkResultItemModel> tmepList = new List<PkResultItemModel>();
                    // Reason mode: every current item that shares the clicked row's name field
                    // under the tab type is examined; a SchoolClass tab matches none.
                    if (!thisViewLevel)
                    {//第一层，是所有的不满足原因
                        switch (type)
                        {
                            case TreeItemType.Major:
                            case TreeItemType.TeachAdminClass:
                                tmepList = curResultItems.Where(M => M.TeachAdminClassName == info.TeachAdminClassName).ToList();
                                break;
                            case TreeItemType.Teacher:
                                tmepList = curResultItems.Where(M => M.TeacherName == info.TeacherName).ToList();
                                break;
                            case TreeItemType.Course:
                                tmepList = curResultItems.Where(M => M.CourseName == info.CourseName).ToList();
                                break;
                            case TreeItemType.Classroom:
                                tmepList = curResultItems.Where(M => M.ClassRoomName == info.ClassRoomName).ToList();
                                break;
                        }

                        /*当在班级不满足视图模式下的处理*/
                        foreach (PkResultItemModel item in tmepList)
                        {
                            List<string> values = item.AllPkConditionTypesString.Values.ToList();
                            // An item contributes the ids stored under the clicked condition,
                            // provided the clicked reason text appears among any of the item's
                            // reason texts.
                            foreach (KeyValuePair<PkConditionType, List<string>> pair in item.allPKScheduleResultIds)
                            {
                                if (pair.Key == info.PkConditionType && values.Contains(info.NotReason))
                                {
                                    //清除班级下的。
                                    PkResultItemModel newPkResultItemModel = new PkResultItemModel();
                                    // A new model carries only the teaching-class id and the
                                    // distinct result ids, so the service gets nothing else from
                                    // the item.
                                    newPkResultItemModel.TeachClassId = item.TeachClassId;
                                    newPkResultItemModel.ResultIds = pair.Value.Distinct().ToList();
                                    selectClasses.Add(newPkResultItemModel);
                                }
                            }
                        }
                    }

                    // Week mode: the clicked clone itself is sent, with its ResultIds replaced by
                    // the distinct ids stored under its condition.
                    if (thisViewLevel)
                    {
                        //清除班级选中数据
                        info.ResultIds = info.ScheduleResultIds[info.PkConditionType].Distinct().ToList();
                        selectClasses = new List<PkResultItemModel> { info };
                    }
                    // In reason mode with no matches, this sends an empty list.
                    service.ClearCourse2(selectClasses);
                }
                else
                {
                    /*全部点击清除时的处理，哪些对象中不满足的原因选中，则对班级中是而进行清除*/
                    List<PkResultItemModel> selectClasses1 = new List<PkResultItemModel>();

                    //选中的当前类型
                    foreach (PKResultDissatisfyItemModel item in collection.Where(item => item.IsChecked))
                    {
                        // Week mode: every clone under a checked row is cleared.
                        if (thisViewLevel)//教学班在冲突模式下的清除处理。
                        {
                            selectClasses1.AddRange(item.CollectionItems);
                        }
                        else
                        {
                            // Reason mode: a checked row's ViewLevelName is its group key, so
                            // items are matched back by the same name field that grouped them.
                            switch (type)
                            {
                                case TreeItemType.Major:
                                case TreeItemType.TeachAdminClass:
                                    selectClasses1.AddRange(curResultItems.Where(M => M.TeachAdminClassName == item.ViewLevelName).ToList());
                                    break;
                                case TreeItemType.Teacher:
                                    selectClasses1.AddRange(curResultItems.Where(M => M.TeacherName == item.ViewLevelName).ToList());
                                    break;
                                case TreeItemType.Course:
                                    selectClasses1.AddRange(curResultItems.Where(M => M.CourseName == item.ViewLevelName).ToList());
                                    break;
                                case TreeItemType.Classroom:
                                    selectClasses1.AddRange(curResultItems.Where(M => M.ClassRoomName == item.ViewLevelName).ToList());
                                    break;
                            }
                        }
                    }
                    // Items reached through more than one checked row are sent once.
                    selectClasses1 = selectClasses1.Distinct().ToList();
                    //返回去的冲突ID进行处理
                    foreach (PkResultItemModel items in selectClasses1)
                    {
                        if (thisViewLevel)//冲突的班级分组状态
                        {
                            // Ids are appended to whatever ResultIds already holds;
                            // ScheduleResultIds must contain the item's condition key.
                            items.ResultIds.AddRange(items.ScheduleResultIds[items.PkConditionType].ToList());
                        }
                        else
                        {
                            // Ids from every active condition are appended to the item's own
                            // ResultIds and then deduplicated.
                            foreach (KeyValuePair<PkConditionType, List<string>> pair in items.allPKScheduleResultIds)
                            {
                                if (pkConditionTypes.Contains(pair.Key))
                                {
                                    items.ResultIds.AddRange(pair.Value);
                                }
                            }
                            items.ResultIds = items.ResultIds.Distinct().ToList();
                        }
                    }
                    // The items sent are the objects from Collection or curResultItems, with their
                    // ResultIds changed above.
                    service.ClearCourse2(selectClasses1);
                }
            }
            catch (Exception ex)
            {
                // The log records only the exception message.
                Log.SaveAs(this.GetType(), "行：1240。清除数据异常：" + ex.Message);
            }
            // Sent with payload 0 after every clear attempt, so receivers refresh even after a
            // failure.
            Messenger.Default.Send<int>(0, MessengerTokenEnum.RefreshCourseApartByPkResult);
            // Hands the status text to the owning view model's Detection.
            pkModel.Detection("正在更新数据...");
        }

        /// <summary>
        /// Sends the text with token "error" for a registered receiver to display.
        /// </summary>
        private void ShowDialog(string text)
        {
            Messenger.Default.Send(text, "error");
        }
    }
}
