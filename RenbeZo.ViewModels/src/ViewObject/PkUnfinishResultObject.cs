/*
 * Builds the list of unfinished course arrangements for one tree dimension (admin class, room,
 * course or teacher), and lets the user jump to an item or clear it. GetData fills a static cache
 * of statistics that all instances share and turns it into PkResultItemModel rows. Shown then
 * loads the search tree with the ids those rows refer to, and RefreshResult stores the rows to
 * filter and the condition type before it re-runs the tree-selection filter. Selecting a tree node
 * fills Collection with the matching rows, each with clickable week entries that send Messenger
 * navigation messages. Clearing calls IPkResultService and then asks the owning
 * PkUnfinishArrangeViewModel to detect again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows;
using CommonHelper;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Courses;
using RenbeZo.Models.System;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;
using RenbeZo.Dao;
using RenbeZo.Models.View;
using System.Collections.Concurrent;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// 未安排结果展示对象
    /// </summary>
    public class PkUnfinishResultObject : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// 搜索对象
        /// </summary>
        private SearchTrewViewModel searchTree;
        /// <summary>
        /// 当前学期Id
        /// </summary>
        private string termId;
        /// <summary>
        /// 未完成安排算法服务
        /// </summary>
        private static PkUnfinishArrangeService treeService = new PkUnfinishArrangeService();
        /// <summary>
        /// 移除算法服务
        /// </summary>
        private IPkResultService service;
        /// <summary>
        /// PkUnfinishArrangeViewModel
        /// </summary>
        private PkUnfinishArrangeViewModel pkModel;
        /// <summary>
        /// 树节点类型
        /// </summary>
        private TreeItemType type;
        /// <summary>
        /// Backing field of the public TreeItemType property, kept apart from the private type
        /// field. Shown copies type into it, and the week-entry builder reads it to decide IsWeek.
        /// </summary>
        private TreeItemType treeItemType;
        /// <summary>
        /// 编排类型
        /// </summary>
        protected PkConditionType pkConditionType;

        /// <summary>
        /// 结果展示表格集合
        /// </summary>
        private ObservableCollection<PkResultItemModel> collection = new ObservableCollection<PkResultItemModel>();

        /// <summary>
        /// 班级总数量
        /// </summary>
        private int totalCount;

        /// <summary>
        /// Leaf count of the search tree after the last Shown call, exposed through TotalTreeCount.
        /// </summary>
        private int totalTreeCount;

        /// <summary>
        /// 选中班级的数量
        /// </summary>
        private int selectCount;

        /// <summary>
        /// Number of rows currently in Collection; SearchTreeOnSelectTreeItemChanged sets it after
        /// each refill.
        /// </summary>
        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                // Returning on an equal value means no PropertyChanged event is raised when
                // nothing changed; the other properties below follow the same pattern.
                if (totalCount == value)
                {
                    return;
                }
                totalCount = value;
                this.RaisePropertyChanged("TotalCount");
            }
        }

        public int TotalTreeCount
        {
            get { return totalTreeCount; }
            set
            {
                if (totalTreeCount == value)
                {
                    return;
                }
                totalTreeCount = value;
                this.RaisePropertyChanged("TotalTreeCount");
            }
        }

        /// <summary>
        /// Number of checked rows in Collection. The ClearCommand can-execute check reads the
        /// selectCount field, so clearing is only enabled while this is above zero.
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
                this.RaisePropertyChanged("SelectCount");
            }
        }

        /// <summary>
        /// The dimension this object displays, as seen by the view; it equals the constructor's
        /// type once Shown has run.
        /// </summary>
        public TreeItemType TreeItemType
        {
            get { return treeItemType; }
            set
            {
                if (treeItemType == value)
                {
                    return;
                }
                treeItemType = value;
                this.RaisePropertyChanged("TreeItemType");
            }
        }

        /// <summary>
        /// Rows shown in the result grid. SearchTreeOnSelectTreeItemChanged clears and refills this
        /// same instance, so bindings to it stay valid.
        /// </summary>
        public ObservableCollection<PkResultItemModel> Collection
        {
            get { return collection; }
            set
            {
                if (collection == value)
                {
                    return;
                }
                collection = value;
                this.RaisePropertyChanged("Collection");
            }
        }

        /// <summary>
        /// 搜索对象
        /// </summary>
        public SearchTrewViewModel SearchTree
        {
            get { return searchTree; }
            set
            {
                if (searchTree == value)
                {
                    return;
                }
                searchTree = value;
                this.RaisePropertyChanged("SearchTree");
            }
        }

        /// <summary>
        /// 清除命令
        /// </summary>
        public ICommand ItemClearCommand { get; set; }
        /// <summary>
        /// (定位)命令
        /// </summary>
        public ICommand ItemShowCommand { get; set; }
        /// <summary>
        /// 选中改变
        /// </summary>
        public ICommand CheckChangedCommand { get; set; }

        /// <summary>
        /// Bound to a single row's check box; it passes the new checked state to ItemCheckChanged.
        /// </summary>
        public ICommand ItemCheckChangedCommand { get; set; }

        /// <summary>
        /// Clears every checked row; it can only execute while a collection exists and at least one
        /// row is checked.
        /// </summary>
        public ICommand ClearCommand { get; set; }

        /// <summary>
        /// 是否选中判断
        /// </summary>
        private bool isChecked = true;

        public PkUnfinishResultObject(TreeItemType type, PkUnfinishArrangeViewModel pkModel)
        {
            // The search tree is built for the same dimension as this object, and its selection
            // event drives all filtering of Collection.
            this.pkModel = pkModel;
            this.service = new PKResultService2();
            this.collection = new ObservableCollection<PkResultItemModel>();
            this.curResultItems = new List<PkResultItemModel>();
            this.searchTree = new SearchTrewViewModel(type);
            this.searchTree.SelectTreeItemChanged += SearchTreeOnSelectTreeItemChanged;
            this.searchTree.TreeChanged += SearchTreeOnTreeChanged;
            // The term id is read once from CommonConst when the object is built, so a later term
            // change is not seen by this instance.
            this.termId = CommonConst.TermId;
            this.type = type;

            //clear
            this.ItemClearCommand = new RelayCommand<PkResultItemModel>(info =>
            {
                // A clear request without a row is ignored. Clear(null) means "all checked rows",
                // so a null here must not reach it.
                if (info == null)
                {
                    return;
                }
                this.Clear(info);
            });
            //show
            this.ItemShowCommand = new RelayCommand<PkResultItemModel>(this.ItemShow);
            this.CheckChangedCommand = new RelayCommand<bool>(this.CheckChanged);

            this.ItemCheckChangedCommand = new RelayCommand<bool>(this.ItemCheckChanged);
            // Passing null makes Clear work on every checked row in Collection instead of a single
            // row.
            this.ClearCommand = new RelayCommand(() => { this.Clear(null); }, () => { return this.collection != null && this.selectCount > 0; });
        }

        /// <summary>
        /// Subscribed in the constructor; its empty body means tree changes on their own trigger no
        /// refresh here.
        /// </summary>
        private void SearchTreeOnTreeChanged()
        {
        }

        /// <summary>
        /// 搜索树选中项改变事件
        /// </summary>
        /// <param name="item">选中项</param>
        private void SearchTreeOnSelectTreeItemChanged(TreeItem item)
        {
            // The grid is always emptied first, so selecting nothing (null) leaves an empty grid
            // with unchanged counters.
            this.collection.Clear();
            if (item == null)
            {
                return;
            }
            List<TreeItem> lstItem = null;
            // Where is lazy: the predicate runs during the foreach below, and lstItem is filled on
            // the first row that needs it, then reused for the later rows.
            var lst = this.curResultItems.Where(m =>
            {
                // Rows whose condition types do not match the current pkConditionType are dropped
                // before any tree matching happens.
                var isTemp = IsType(this.pkConditionType, m.AllPkConditionType);
                if (!isTemp)
                {
                    return false;
                }
                isTemp = false;
                // A node of type AdjInsetumStudent2 matches every row that passed the condition
                // filter.
                if (item.TreeItemType == TreeItemType.AdjInsetumStudent2)
                {
                    isTemp = true;
                }
                else if (item.TreeItemType == TreeItemType.Term)
                {
                    if (lstItem == null)
                    {
                        // For a term node, the descendants of this object's dimension are
                        // collected, and a row matches if any of them matches.
                        lstItem = item.SelectItemExtend(n => n.TreeItemType == this.type).ToList();
                    }
                    foreach (TreeItem it in lstItem)
                    {
                        isTemp = this.CheckObject(it, m.TreeItemObjectId, m.TeachClassId);
                        if (isTemp)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    isTemp = this.CheckObject(item, m.TreeItemObjectId, m.TeachClassId);
                }
                return isTemp;
            });
            // Rows are numbered from 1 in display order, and numbering restarts on every selection
            // change.
            int i = 0;

            foreach (var info in lst)
            {
                i++;
                info.Index = i;
                // NotReason holds the unfinished weeks joined with '、' by CastToResultItemModel.
                // Each piece must parse as an int, because int.Parse is used. For example, "3、5、3"
                // becomes [3, 5] after Distinct.
                if (!string.IsNullOrEmpty(info.NotReason))
                {
                    info.WeekEntities = new ObservableCollection<UnfinishWeekEnitiy>();
                    List<int> temp = new List<int>();
                    info.NotReason.Split('、').Distinct().ToList().ForEach(M =>
                        {
                            temp.Add(int.Parse(M));
                        });
                    // Every week entry of a row carries the row's joined TreeItemObjectId and a
                    // view level derived from the row's dimension. A course row keeps
                    // ViewLevelEnum.None.
                    string viewObjectId =info.TreeItemObjectId;

                    ViewLevelEnum viewLevel = ViewLevelEnum.None;

                    if (info.TreeItemType == TreeItemType.AdminClass)
                    {
                        viewLevel = ViewLevelEnum.AdminClass;
                    }
                    else if (info.TreeItemType == TreeItemType.Room)
                    {
                        viewLevel = ViewLevelEnum.Room;
                    }
                    else if (info.TreeItemType == TreeItemType.Teacher)
                    {
                        viewLevel = ViewLevelEnum.Teacher;
                    }
                    for (int j = 0; j < temp.Count; j++)
                    {
                        UnfinishWeekEnitiy week = new UnfinishWeekEnitiy();
                        week.DisplayName = temp[j].ToString();
                        // A week entry counts as a week unless the displayed dimension is Course.
                        week.IsWeek = (this.TreeItemType != TreeItemType.Course);
                        week.ViewObjectId = viewObjectId;
                        week.UnfinishEntityViewLevel = viewLevel;
                        // Clicking a week entry calls UnfinishNodeEventHandler with the entry and
                        // its week text.
                        week.OnClickEvevtHandle = UnfinishNodeEventHandler;
                        info.WeekEntities.Add(week);
                        // A '、' separator entry goes between weeks but not after the last one. For
                        // [3, 5] this produces "3", "、", "5".
                        if (j != temp.Count - 1)
                        {
                            UnfinishWeekEnitiy divsion = new UnfinishWeekEnitiy();
                            divsion.DisplayName = "、";
                            divsion.IsWeek = false;
                            info.WeekEntities.Add(divsion);
                        }
                    }
                }

                this.collection.Add(info);
            }
            // Counters are updated after the refill: SelectCount counts rows whose IsChecked is
            // already set, and TotalCount is the number of rows shown.
            this.SelectCount = this.GetCheckCount(this.collection);
            this.TotalCount = this.Collection.Count();
        }

        /// <summary>
        /// 未完成安排周点击时间
        /// </summary>
        /// <param name="objUnfinish">未完成信息</param>
        /// <param name="strWeek">周次</param>
        private void UnfinishNodeEventHandler(object objUnfinish, string strWeek)
        {
            // A click without an entry or with week text that is not a number does nothing.
            if (objUnfinish == null || string.IsNullOrEmpty(strWeek))
            {
                return;
            }
            int week = 0;
            if (!int.TryParse(strWeek, out week))
            {
                return;
            }
            UnfinishWeekEnitiy enitiy = objUnfinish as UnfinishWeekEnitiy;
            if (enitiy == null)
            {
                return;
            }
            // The target view and the object to focus come from the week entry itself, as filled
            // in by SearchTreeOnSelectTreeItemChanged.
            ViewLevelEnum viewLevel=enitiy.UnfinishEntityViewLevel;
            string viewObjectId = enitiy.ViewObjectId;
            CourseItemGoToParm parm = new CourseItemGoToParm();

            #region 切换到对应的视图
            parm.JumpToView = viewLevel;
            parm.KeyId = viewObjectId;
            parm.Week = week;

            // The view switch is sent before the go-to message, so the target view is active when
            // it receives the week and key to show.
            Messenger.Default.Send(viewLevel, MessengerTokenEnum.JumpToView);
            Messenger.Default.Send(parm, MessengerTokenEnum.CourseItemGoTo);
            #endregion
        }

        /// <summary>
        /// 检查对象
        /// </summary>
        /// <param name="it">当前检查的对象</param>
        /// <param name="treeObjects"></param>
        /// <param name="classId"></param>
        /// <returns></returns>
        private bool CheckObject(TreeItem it, string treeObjects, string classId)
        {
            // treeObjects is a joined id string (see SetNavItemObjectId), so the test is a
            // substring search for the node's ObjectId, not a list lookup.
            bool result = false;
            if (treeObjects.Contains(it.ObjectId))
            {
                // For the course dimension a course id alone is not enough: the tree node must
                // also list the row's teaching class.
                if (this.type != TreeItemType.Course)
                {
                    result = true;
                }
                else
                {
                    if (it.TeachClassIds.Contains(classId))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 定位
        /// </summary>
        /// <param name="info">单项展示</param>
        private void ItemShow(PkResultItemModel info)
        {
            // A null row leaves the views unchanged.
            if (info == null)
            {
                return;
            }

            ViewLevelEnum viewType = ViewLevelEnum.None;
            string selectObjectId = string.Empty;
            // Picks the view to open and the object to focus in it. The selected tree node is used
            // when it has the same dimension; otherwise the row's first id of that dimension is
            // used. Any other type keeps ViewLevelEnum.None and an empty id.
            switch (this.type)
            {
                case TreeItemType.AdminClass:
                    {
                        viewType = ViewLevelEnum.AdminClass;
                        if (this.searchTree.SelectItem != null && this.searchTree.SelectItem.TreeItemType == TreeItemType.AdminClass)
                        {
                            selectObjectId = this.searchTree.SelectItem.ObjectId;
                        }
                        if (string.IsNullOrEmpty(selectObjectId))
                        {
                            selectObjectId = info.TeachAdminClassIds.FirstOrDefault();
                        }
                        break;
                    }
                case TreeItemType.Room:
                    {
                        viewType = ViewLevelEnum.Room;
                        if (this.searchTree.SelectItem != null && this.searchTree.SelectItem.TreeItemType == TreeItemType.Room)
                        {
                            selectObjectId = this.searchTree.SelectItem.ObjectId;
                        }
                        if (string.IsNullOrEmpty(selectObjectId))
                        {
                            selectObjectId = info.ClassRoomIds.FirstOrDefault();
                        }
                        break;
                    }
                case TreeItemType.Teacher:
                    {
                        viewType = ViewLevelEnum.Teacher;
                        if (this.searchTree.SelectItem != null && this.searchTree.SelectItem.TreeItemType == TreeItemType.Teacher)
                        {
                            selectObjectId = this.searchTree.SelectItem.ObjectId;
                        }
                        if (string.IsNullOrEmpty(selectObjectId))
                        {
                            selectObjectId = info.TeacherIds.FirstOrDefault();
                        }
                        break;
                    }
                case TreeItemType.Course:
                    {
                        // In the course dimension the admin class view is preferred; a row without
                        // admin classes opens the teacher view of its first teacher.
                        if (info.TeachAdminClassIds.Any())//优先显示行政班视图
                        {
                            viewType = ViewLevelEnum.AdminClass;
                            selectObjectId = info.TeachAdminClassIds.FirstOrDefault();
                        }
                        else//显示教师视图
                        {
                            viewType = ViewLevelEnum.Teacher;
                            selectObjectId = info.TeacherIds.FirstOrDefault();
                        }
                        break;
                    }
                default:
                    break;
            }
            //切换树视图
            Messenger.Default.Send(viewType, MessengerTokenEnum.JumpToView);

            //获得显示周次
            var weeks = info.Weeks.OrderBy(week => week).Select(week => week.Value).First();

            // The target week is the first week of the first Weeks entry, so Weeks must hold at
            // least one entry with at least one week, or First throws. The go-to and tree-focus
            // messages follow the view switch.
            CourseItemGoToParm parm = new CourseItemGoToParm();
            parm.JumpToView = viewType;
            parm.KeyId = selectObjectId;
            parm.Week = weeks.First();
            Messenger.Default.Send(parm, MessengerTokenEnum.CourseItemGoTo);
            Messenger.Default.Send<string>(selectObjectId, MessengerTokenEnum.TreeItemFound);

        }

        /// <summary>
        /// base parm
        /// </summary>
        /// <param name="pType">树选择TreeItemType类型</param>
        /// <param name="dictsHide"></param>
        /// <param name="isSelectAllWeek"></param>
        /// <param name="AssignWeeks"></param>
        public void GetData(TreeItemType pType, Dictionary<string, int> dictsHide, bool isSelectAllWeek, List<string> AssignWeeks = null)
        {
            // enumStatistics is static, so the first call fetches with its isSelectAllWeek and
            // AssignWeeks. Later calls on any instance reuse that data until Clear() sets it back
            // to null.
            string curObjId = CommonConst.SelectedObjectID;
            if (enumStatistics == null)
            {
                enumStatistics = treeService.GetUnfinishArranges2(isSelectAllWeek, AssignWeeks);
            }
            if (enumStatistics != null)
            {
                // pType chooses the dimension the rows are built for, and the result replaces
                // unarrangeStatistics, which Shown reads.
                List<PkResultItemModel> lstModels = CastToResultItemModel(enumStatistics, pType);
                this.unarrangeStatistics = lstModels;
            }
        }

        /// <summary>
        /// Converts statistic entities to grid rows for dimension pType. Null or empty input gives
        /// an empty list, never null.
        /// </summary>
        private List<PkResultItemModel> CastToResultItemModel(List<PkArrangeStatisticEntity> lists, TreeItemType pType)
        {
            List<PkResultItemModel> results = new List<PkResultItemModel>();
            if (lists == null || lists.Count < 1)
            {
                return results;
            }

            foreach (PkArrangeStatisticEntity statisItem in lists)
            {
                PkResultItemModel model = null;
                model = GenerateModelFromEntity(statisItem, pType);
                //设置text
                model.NotReason = DataHelper.ConcatListData(statisItem.Weeks, "、");
                // Rows that have no id in the displayed dimension are skipped, so a room list
                // never shows rows without rooms and an admin class list never shows rows without
                // admin classes. Course and teacher rows are not filtered here.
                if (pType == TreeItemType.Room)//上课班级
                {
                    //未排统计过滤掉没有班级的教室
                    if (model.ClassRoomIds.Count < 1)
                    {
                        continue;
                    }
                }
                else if (pType == TreeItemType.AdminClass)//行政班
                {
                    //未排统计过滤掉没有行政班的班级
                    if (model.TeachAdminClassIds.Count < 1)
                    {
                        continue;
                    }
                }

                results.Add(model);
            }


            return results;
        }

        /// <summary>
        /// For the admin class dimension only, removes every group whose first entity's teaching
        /// class is a key of the dictionary returned by GetDimensionidsWithOptionalDirectly. The
        /// dictionary is changed in place.
        /// </summary>
        private void FilterRandomCoursesInAdminView(TreeItemType itemType, Dictionary<int, List<PkArrangeStatisticEntity>> dictOri)
        {
            if (dictOri == null)
            {
                return;
            }
            if (itemType == TreeItemType.AdminClass)
            {
                // Other dimensions, a null dictOri or a null lookup leave dictOri unchanged.
                var dicts = ServiceLeftTreeDao2.Instance.GetDimensionidsWithOptionalDirectly();
                if (dicts != null)
                {
                    // Keys to remove are collected first, because removing from the dictionary
                    // while its Keys are being enumerated would throw.
                    List<int> elements = new List<int>();
                    foreach (var key in dictOri.Keys)
                    {
                        var lst = dictOri[key];
                        if (lst != null && lst.Count > 0)
                        {
                            string teachId = lst.FirstOrDefault().TeachClassId;
                            if (dicts.ContainsKey(teachId))//当前班级是随机班
                            {
                                elements.Add(key);
                            }
                        }
                    }
                    if (elements.Count > 0)
                    {
                        for (int i = 0; i < elements.Count; i++)
                        {
                            var ele = elements[i];
                            dictOri.Remove(ele);
                        }
                    }
                    elements.Clear();
                    elements = null;
                }
                if (dicts != null)
                {
                    dicts.Clear();
                    dicts = null;
                }
            }
        }

        /// <summary>
        /// 根据bean生产页面展示item
        /// </summary>
        /// <param name="statisItem"></param>
        /// <returns></returns>
        private PkResultItemModel GenerateModelFromEntity(PkArrangeStatisticEntity statisItem, TreeItemType pType)
        {
            // Returns null for a null entity; otherwise every id field of the entity is split into
            // a list, and empty splits leave the lists empty rather than null.
            PkResultItemModel model = null;
            if (statisItem != null)
            {
                model = new PkResultItemModel();
                model.TeachClassId = statisItem.TeachClassId;
                // The unfinished weeks are stored under PkConditionTypeUnfinished. ItemShow later
                // reads them back to pick the week to jump to.
                model.Weeks.Add(PkConditionType.PkConditionTypeUnfinished, statisItem.Weeks);
                model.ResultIds.AddRange(statisItem.ResultIds);
                model.TeachingClassName = CommonDataHelper.GetTeachClassName(statisItem.TeachClassId);
                model.CourseIds = new List<string>();
                var courseArr = DataHelper.SpliteData(statisItem.CourseId);
                if (courseArr != null)
                {
                    model.CourseIds.AddRange(courseArr);
                    // The course name comes from the first course id only, even when several are
                    // listed.
                    model.CourseName = CommonDataHelper.GetCourseName(courseArr[0]);
                }
                model.ClassRoomIds = new List<string>();
                var roomIds = DataHelper.SpliteData(statisItem.ClassroomId);
                if (roomIds != null && roomIds.Count > 0)
                {
                    model.ClassRoomIds.AddRange(roomIds);
                }
                model.TeachAdminClassIds = new List<string>();
                var adminIds = DataHelper.SpliteData(statisItem.AdminId);
                if (adminIds != null)
                {
                    model.TeachAdminClassIds.AddRange(adminIds);
                }
                model.TeacherIds = new List<string>();
                // TeacherIds holds the main teachers followed by the adjunct teachers, so the
                // first teacher used by ItemShow is a main teacher whenever one exists.
                var teacherIds = DataHelper.SpliteData(statisItem.MajorId);
                var adjTeacherIds = DataHelper.SpliteData(statisItem.AdjId);
                if (teacherIds != null)
                {
                    model.TeacherIds.AddRange(teacherIds);
                }
                if (adjTeacherIds != null)
                {
                    model.TeacherIds.AddRange(adjTeacherIds);
                }
                // This sets ItemName, TreeItemType and TreeItemObjectId;
                // SearchTreeOnSelectTreeItemChanged filters on them.
                this.GetDimensionInfo(statisItem, pType, model);
            }
            return model;
        }

        /// <summary>
        /// Writes the display name for dimension pType into model.ItemName, sets model.TreeItemType
        /// and TreeItemObjectId, and returns the same name. It returns an empty string when either
        /// argument is null or the dimension has no ids.
        /// </summary>
        private string GetDimensionInfo(PkArrangeStatisticEntity itemModel, TreeItemType pType, PkResultItemModel model)
        {
            string dimension = "";
            TreeItemType curItemKind = pType;
            if (itemModel != null && model != null)
            {
                model.TreeItemType = pType;
                var curDimensionArr = new List<string>();
                if (curItemKind == TreeItemType.AdminClass)
                {
                    curDimensionArr = DataHelper.SpliteData(itemModel.AdminId);
                    if (curDimensionArr != null)
                    {
                        dimension = CommonDataHelper.GetAdminClassName(curDimensionArr);
                    }

                }
                else if (curItemKind == TreeItemType.Room)
                {
                    curDimensionArr = DataHelper.SpliteData(itemModel.ClassroomId);
                    if (curDimensionArr != null)
                    {
                        dimension = CommonDataHelper.GetClassRoomName(curDimensionArr);
                    }

                }
                else if (curItemKind == TreeItemType.Course)
                {
                    // For courses only the first course id's name is shown; the other dimensions
                    // pass the whole id list to the name lookup.
                    curDimensionArr = DataHelper.SpliteData(itemModel.CourseId);
                    if (curDimensionArr != null && curDimensionArr.Count > 0)
                    {
                        dimension = CommonDataHelper.GetCourseName(curDimensionArr[0]);
                    }

                }
                else if (curItemKind == TreeItemType.Teacher)
                {
                    // Teacher names cover both main and adjunct teacher ids, in that order,
                    // matching TeacherIds.
                    var major = DataHelper.SpliteData(itemModel.MajorId);
                    var adjs = DataHelper.SpliteData(itemModel.AdjId);
                    if (major != null)
                    {
                        curDimensionArr.AddRange(major);
                    }
                    if (adjs != null)
                    {
                        curDimensionArr.AddRange(adjs);
                    }
                    if (curDimensionArr != null)
                    {
                        dimension = CommonDataHelper.GetTeacherName(curDimensionArr);
                    }
                }
                model.ItemName = dimension;//数学;等等
                this.SetNavItemObjectId(model);
                if (curDimensionArr != null)
                {
                    curDimensionArr.Clear();
                    curDimensionArr = null;
                }
            }
            return dimension;
        }

        /// <summary>
        /// Joins the id list of the model's own dimension into TreeItemObjectId, which CheckObject
        /// searches and week entries use as their view object id. Other dimensions leave it unset.
        /// </summary>
        private void SetNavItemObjectId(PkResultItemModel model)
        {
            if (model != null)
            {
                switch (model.TreeItemType)
                {
                    case TreeItemType.AdminClass:
                        {
                            model.TreeItemObjectId = DataHelper.ConcatListData(model.TeachAdminClassIds);
                            break;
                        }
                    case TreeItemType.Room:
                        {
                            model.TreeItemObjectId = DataHelper.ConcatListData(model.ClassRoomIds);
                            break;
                        }
                    case TreeItemType.Course:
                        {
                            model.TreeItemObjectId = DataHelper.ConcatListData(model.CourseIds);
                            break;
                        }
                    case TreeItemType.Teacher:
                        {
                            model.TreeItemObjectId = DataHelper.ConcatListData(model.TeacherIds);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 获得所有item项的树节点个数
        /// </summary>
        /// <param name="items">树节点根项集合</param>
        /// <returns>树节点个数</returns>
        private int GetnSubnodesCount(ObservableCollection<TreeItem> items)
        {
            // Counts every node under the given roots, level by level: each pass adds the size of
            // the current level and then replaces it with all children of that level. For example,
            // a root with two children, one of which has three children, counts 1 + 2 + 3 = 6.
            int count = 0;
            //角标开始循环
            List<TreeItem> treeLists = new List<TreeItem>();
            for (int k = 0; k < items.Count; k++)
            {
                TreeItem item = items[k];
                //加载根目录
                treeLists.Add(item);
                while (true)
                {
                    if (treeLists.Count == 0)
                    {
                        break;
                    }
                    if (treeLists != null)
                    {
                        count += treeLists.Count;
                    }

                    TreeItem[] preItem = treeLists.ToArray();
                    //在遍历前清空队列
                    treeLists.Clear();
                    for (int ik = 0; ik < preItem.Length; ik++)
                    {
                        TreeItem p = preItem[ik];
                        if (p != null)
                        {
                            //重新添加下级节点集合
                            treeLists.AddRange(p.Children);
                        }
                    }
                    preItem = null;
                }
            }
            treeLists.Clear();
            treeLists = null;
            return count;
        }

        /// <summary>
        /// 获得入校时间不对应的教师集合
        /// </summary>
        public List<string> GetAllInValidSchool()
        {
            // Builds the list and returns it empty, so callers always get an empty list.
            List<string> invalidTeacherIds = new List<string>();

            return invalidTeacherIds;
        }

        /// <summary>
        /// 对应展示视图被展示
        /// </summary>
        public void Shown()
        {
            // Prepares the search tree from the rows GetData stored; if GetData has not produced
            // rows yet, only TreeItemType is updated.
            List<string> ids = new List<string>();
            List<PkResultItemModel> result = new List<PkResultItemModel>();
            this.TreeItemType = this.type;


            if ((this.unarrangeStatistics) != null)
            {
                result.AddRange(this.unarrangeStatistics);

                foreach (PkResultItemModel single in result)
                {
                    IEnumerable<string> tempIds = null;
                    // Only the ids of this object's dimension are passed to the tree. Duplicates
                    // are kept, while class ids are made distinct below.
                    if (this.type == TreeItemType.AdminClass)
                    {
                        tempIds = single.TeachAdminClassIds;
                    }
                    else if (this.type == TreeItemType.Room)
                    {
                        tempIds = single.ClassRoomIds;
                    }
                    else if (this.type == TreeItemType.Course)
                    {
                        tempIds = single.CourseIds;
                    }
                    else if (this.type == TreeItemType.Teacher)
                    {
                        tempIds = single.TeacherIds;
                    }
                    if (tempIds != null)
                    {
                        ids.AddRange(tempIds);
                    }
                }
                List<string> classIds = result.Select(m => m.TeachClassId).Distinct().ToList();
                // The tree is reloaded with the collected object ids and the distinct teaching
                // class ids of the rows, and its leaf count becomes TotalTreeCount.
                this.searchTree.LoadTree(true, true, ids, classIds);
                this.TotalTreeCount = this.searchTree.LeafCount;
            }
        }

        /// <summary>
        /// 重新刷新结果
        /// </summary>
        /// <param name="model"></param>
        /// <param name="type"></param>
        public void RefreshResult(IEnumerable<PkResultItemModel> model, PkConditionType type)
        {
            // model becomes the set the selection filter works on. Shown still rebuilds the tree
            // from unarrangeStatistics, and the current tree selection is then filtered again so
            // the grid reflects the new data.
            this.curResultItems = model;
            this.pkConditionType=type;
            this.Shown();
            this.SearchTreeOnSelectTreeItemChanged(this.searchTree.SelectItem);
        }

        

        /// <summary>
        /// 判断班级是否对应编排过滤条件(班级)
        /// </summary>
        /// <param name="fiterType"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool IsType(PkConditionType fiterType, IEnumerable<PkConditionType> type)
        {
            /*PkConditionTypeAll 和 PkConditionTypeUnfinished为相应数据的汇总并不做真实的过滤条件*/
            if (fiterType == PkConditionType.PkConditionTypeAll || fiterType == PkConditionType.PkConditionTypeUnfinished)
            {
                // All and Unfinished are summary types: they let every row through instead of
                // filtering.
                return true;
            }
            return type.Contains(fiterType);
        }

        /// <summary>
        /// Single-value match: All accepts its listed group of types, Unfinished accepts its own
        /// group, and any other filter accepts only the same type. For example, filter Unfinished
        /// with type PkConditionTypeAslant returns true.
        /// </summary>
        private bool IsType(PkConditionType fiterType, PkConditionType type)
        {
            switch (fiterType)
            {
                case PkConditionType.PkConditionTypeAll:
                    {
                        if (type == PkConditionType.PkConditionTypeAll || type == PkConditionType.PkConditionClassToSingle || type == PkConditionType.PkConditionSingleToClass
                            || type == PkConditionType.PkConditionTypeRoom || type == PkConditionType.PkConditionTypeTeacher || type == PkConditionType.PkConditionTypeCourse
                            || type == PkConditionType.PkConditionUnfinishedClass)
                        {
                            return true;
                        }
                        return false;
                    }
                case PkConditionType.PkConditionTypeUnfinished:
                    {
                        if (type == PkConditionType.PkConditionTypeUnfinished || type == PkConditionType.PkConditionTypeArgDouble || type == PkConditionType.PkConditionTypeAslant
                            || type == PkConditionType.PkConditionAslantFaculty || type == PkConditionType.PkConditionUnfinishedClassToWhole)
                        {
                            return true;
                        }
                        return false;
                    }
                default:
                    {
                        return (type == fiterType);

                    }
            }
        }

        #region 静态数据
        /// <summary>
        /// 算法统计存储对象
        /// </summary>
        private static List<PkArrangeStatisticEntity> enumStatistics;
        /// <summary>
        /// 未排结果集合
        /// </summary>
        public IEnumerable<PkResultItemModel> unarrangeStatistics;

        /// <summary>
        /// The rows the tree-selection filter draws from, set by RefreshResult and starting as an
        /// empty list.
        /// </summary>
        private IEnumerable<PkResultItemModel> curResultItems;
        #endregion

        /// <summary>
        /// Also sets the shared static statistics cache to null, which affects every instance: the
        /// next GetData call fetches again with its own week arguments.
        /// </summary>
        public virtual void Clear()
        {
            this.collection.Clear();
            if (enumStatistics != null)
            {
                enumStatistics.Clear();
                enumStatistics = null;
            }
        }
        #region Command实现
        /// <summary>
        /// 选中改变
        /// </summary>
        /// <param name="isChecked"></param>
        private void CheckChanged(bool isChecked)
        {
            // The isChecked field is set to false while all rows are updated and back to true
            // afterwards; the count is updated once at the end instead of per row.
            this.isChecked = false;
            foreach (var item in this.collection)
            {
                item.IsChecked = isChecked;
            }
            this.SelectCount = this.GetCheckCount(this.collection);
            this.isChecked = true;
        }
        /// <summary>
        /// 班级选中改变
        /// </summary>
        /// <param name="isChecked"></param>
        private void ItemCheckChanged(bool isChecked)
        {
            // Only a change to checked recounts; unchecking a row returns without updating
            // SelectCount.
            if (!isChecked)
            {
                return;
            }
            this.SelectCount = this.GetCheckCount(this.collection);
        }
        /// <summary>
        /// 获得班级选中数量
        /// </summary>
        /// <param name="info">班级集合</param>
        /// <returns></returns>
        private int GetCheckCount(ObservableCollection<PkResultItemModel> info)
        {
            // Gives 0 for a null or empty collection, otherwise the number of rows with IsChecked
            // set.
            int count = 0;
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
        /// 移除
        /// </summary>
        /// <param name="info">班级行</param>
        private void Clear(PkResultItemModel info = null)
        {
            // A given row is cleared on its own; with null, every checked row in Collection is
            // passed in one call.
            try
            {
                if (info != null)
                {
                    this.service.ClearCourse2(new List<PkResultItemModel>() { info });
                }
                else
                {
                    // The query is lazy, so Collection is read when ClearCourse2 enumerates it.
                    IEnumerable<PkResultItemModel> nf = this.collection.Where(item => item.IsChecked);
                    this.service.ClearCourse2(nf);
                }
            }
            catch (Exception)
            {
            }
            // Exceptions from the service are ignored, so the name-count refresh and the new
            // detection always run after a clear, whatever its result.
            Messenger.Default.Send<int>(0, MessengerTokenEnum.RefreshNameCountInfo);
            this.pkModel.Detection("正在更新数据...");

        }
        #endregion

        /// <summary>
        /// 警告提示
        /// </summary>
        /// <param name="text"></param>
        private void ShowDialog(string text)
        {
            // Sends the text with the "error" token; showing it is left to whatever is registered
            // for that token.
            Messenger.Default.Send(text, "error");
        }
    }
}
