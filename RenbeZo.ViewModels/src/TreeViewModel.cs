/*
 * Builds and drives one navigation tree for a schedule view level (class, teacher, classroom or
 * course): it loads the nodes, filters them by text, status or relation, and reports the chosen
 * leaf to listeners. The constructor sets flags that depend on the level, wires the UI commands
 * and subscribes to messenger notifications that trigger reloads. The load paths put the displayed
 * roots in TreeViewObject.TreeItem and a copy of that root list in mTreeItems, which the text
 * search and FindTree filter from. The relation filter keeps its own backup in mBackUpsTreeItems.
 * Selection resolves in SelectedChanged, which raises SelectedChangedEvent only when the leaf
 * differs from the last one; a jump requested before OnLoad is parked in mObjectId and replayed by
 * OnLoad.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 树视图模型
    /// </summary>
    public class TreeViewModel : ViewModelBase
    {
        #region 页面对象

        /// <summary>
        /// Backing object for all bindable state: roots, search text, status and dimension lists,
        /// and the commands. The commands from RegisterEvent are set on whichever instance is
        /// current when it runs, so a replacement object carries only the commands it already has.
        /// </summary>
        TreeObject mTreeViewObject = new TreeObject();
        /// <summary>
        /// 视图对象
        /// </summary>
        public TreeObject TreeViewObject
        {
            get
            {
                return mTreeViewObject;
            }
            set
            {
                // Reference comparison, so assigning the same instance raises no change
                // notification.
                if (mTreeViewObject == value)
                    return;
                mTreeViewObject = value;
                // The property name is passed as a literal, so renaming the property means
                // updating this string too.
                RaisePropertyChanged("TreeViewObject");
            }
        }
        #endregion

        #region 成员变量

        /// <summary>
        /// Snapshot of the root list from the last load or status query. Search and FindTree start
        /// from it rather than from the filtered display, so each new search text filters the full
        /// set. The snapshot is a new collection holding the same node instances, so expansion or
        /// selection set on displayed nodes is visible here too.
        /// </summary>
        ObservableCollection<TreeItem> mTreeItems = new ObservableCollection<TreeItem>();

        /// <summary>
        /// Roots that were displayed before Relevant(true) narrowed them; Relevant(false) puts this
        /// collection back.
        /// </summary>
        ObservableCollection<TreeItem> mBackUpsTreeItems = new ObservableCollection<TreeItem>();

        /// <summary>
        /// 服务接口
        /// </summary>
        TreeService mDataService;

        /// <summary>
        /// 当前视图
        /// </summary>
        ViewLevelEnum curView;

        /// <summary>
        /// Id of a node still waiting to be selected. It is set by a jump that arrives before
        /// OnLoad, or through ObjectId, and it is cleared at the start of every SelectedChanged.
        /// While it is non-empty, SetSelectedItem calls without isJump do nothing.
        /// </summary>
        string mObjectId = string.Empty;

        /// <summary>
        /// Plain accessor without change notification; a value set before OnLoad makes OnLoad
        /// select that node.
        /// </summary>
        public string ObjectId
        {
            get { return mObjectId; }
            set { mObjectId = value; }
        }

        /// <summary>
        /// 第一次选中DOME
        /// </summary>
        Boolean IsSelectfirstDom = true;

        /// <summary>
        /// 当前选中节点
        /// </summary>
        TreeItem mSelectedItem;

        /// <summary>
        /// True while the relation filter is on. SearchTree and FindTree call Relevant(true) again
        /// after they rebuild the roots, so the filter survives a reload.
        /// </summary>
        Boolean IsSelectmBack;

        /// <summary>
        /// Set once by OnLoad. Besides blocking repeated loads, it decides whether a jump in
        /// SetSelectedItem runs now or is deferred.
        /// </summary>
        bool mIsLoad;

        bool isSelected;

        /// <summary>
        /// Only SearchTree takes this lock, so reloads started by several messenger notifications
        /// run one at a time; the other methods that replace TreeItem do not take it.
        /// </summary>
        readonly object islock = new object();

        #endregion
        #region 构造方法

        /// <summary>
        /// Sets the level flags, stores the token, takes the shared TreeService instance and wires
        /// commands and messages. The flags end up as follows. Teacher: grade hidden, relation on,
        /// teacher dimension shown. ClassRoom: grade hidden, relation on. Course: grade hidden,
        /// relation off, course dimension shown. Class keeps whatever defaults TreeObject has.
        /// </summary>
        public TreeViewModel(ViewLevelEnum viewLevel, string toKen)
        {
            TreeViewObject.ViewLevel = viewLevel;

            #region 创建视图
            // Order matters: this block clears CanRelevant for every level except Class, and the
            // later blocks turn it back on for Teacher and ClassRoom. Moving this block below them
            // would leave relation off for those two levels.
            if (viewLevel != ViewLevelEnum.Class)
            {
                TreeViewObject.GradeVisible = false;
                TreeViewObject.CanRelevant = false;
            }
            if (viewLevel == ViewLevelEnum.Teacher)
            {
                TreeViewObject.IsTeacherDimension = true;
                TreeViewObject.CanRelevant = true;
            }
            if (viewLevel == ViewLevelEnum.ClassRoom)
            {
                TreeViewObject.CanRelevant = true;
            }
            if (viewLevel == ViewLevelEnum.Course)
            {
                TreeViewObject.IsCourseDimension = true;
                TreeViewObject.CanRelevant = false;
            }
            #endregion

            TreeViewObject.ToKen = toKen;

            // Every TreeViewModel gets the same service instance, so state the service keeps, such
            // as the remembered node per level, is shared across levels.
            mDataService = TreeService.Instance;

            RegisterEvent();

            RegisterMessenger();
        }

        #endregion
        #region 消息传递

        /// <summary>
        /// Unregistering this recipient first removes any earlier handlers, so calling this more
        /// than once does not stack duplicate subscriptions.
        /// </summary>
        void RegisterMessenger()
        {
            //注销
            Messenger.Default.Unregister(this);
            // Level-change messages reach every tree model. Each one records the new level, but
            // only the model whose own level matches re-resolves its selection and refreshes node
            // tags.
            Messenger.Default.Register<ViewLevelEnum>(this, "ViewLevelChanged", m =>
            {
                curView = m; //当前视图类型
                if (TreeViewObject.ViewLevel == m)
                {
                    // SelectedChanged returns early when the resolved node is the same instance as
                    // before, so switching back to this view raises SelectedChangedEvent only if
                    // the selection changed meanwhile.
                    SelectedChanged();
                    RefreshStatus();
                }
            });

            // A term change reloads every level except Class.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.TermChanged, m =>
            {
                if (TreeViewObject.ViewLevel.Value != ViewLevelEnum.Class)
                {
                    SearchTree();
                }
            });

            // Both tree edits and class-size changes trigger a full reload; the message payload is
            // not used.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.EditTreeChanged, m =>
            {
                SearchTree();
            });
            //班级班额调整后，需要刷新数据
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.ClassScaleChange, m =>
            {
                SearchTree();
            });
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        public void RegisterEvent()
        {
            // The search runs as an operation queued on the UI dispatcher rather than inline in
            // the command. A null search text becomes an empty string, which Search treats as
            // matching every node.
            TreeViewObject.SearchCommand = new RelayCommand(() =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Search(TreeViewObject.SearchName == null ? "" : TreeViewObject.SearchName.Trim());
                }));
            });
            TreeViewObject.SelectedChangedCommand = new RelayCommand(SelectedChanged);
            TreeViewObject.TeacherDimensionsChangedCommand = new RelayCommand(TeacherDimensionsChanged);
            TreeViewObject.CourseDimensionsChangedCommand = new RelayCommand(CourseDimensionsChanged);
            TreeViewObject.SchduleSearchCommand = new RelayCommand(SchduleSearch);
            TreeViewObject.OnLoadCommmand = new RelayCommand(OnLoad);

            // The bool comes from the command parameter: true expands or turns the relation filter
            // on, false collapses or restores the unfiltered roots.
            TreeViewObject.IsExpandedAllCommand = new RelayCommand<bool>(IsExpandedAll);

            TreeViewObject.RelevantCommand = new RelayCommand<Boolean>(Relevant);
        }

        /// <summary>
        /// Runs at most once. If a jump arrived before loading, SetSelectedItem("X", true) stored
        /// "X" in mObjectId; this call repeats it now that mIsLoad is true, so the node can be
        /// found and selected.
        /// </summary>
        private void OnLoad()
        {
            if (mIsLoad)
                return;

            mIsLoad = true;
            if (!string.IsNullOrEmpty(mObjectId))
            {
                SetSelectedItem(mObjectId, true);

                // Handles the case where the stored id was not found: the selection still resolves
                // from whatever node is marked selected, and mObjectId is cleared either way. When
                // the jump did succeed, this second call returns early because mSelectedItem
                // already holds the node.
                SelectedChanged();
            }
        }

        #endregion

        #region 搜索树

        /// <summary>
        /// 搜索树
        /// </summary>
        public void SearchTree()
        {
            // Full reload of the current level, all inside the lock. It rebuilds the status
            // choices, loads the roots, reports every leaf to SearchCompleteEvent and re-applies
            // the relation filter if it was on. Finally it selects a starting node, expanding that
            // node and all its ancestors so it is visible. The starting node is the one whose id
            // the service remembers for this level (looked up by the level's name), or else the
            // first node with an id in depth-first order.
            try
            {
                lock (islock)
                {
                    if (TreeViewObject.ViewLevel == null)
                        return;

                    // Runs before loading, so SelectedStatus is back on the level's first entry
                    // whenever the tree is reloaded.
                    SearchStatus();

                    switch (TreeViewObject.ViewLevel.Value)
                    {
                        case ViewLevelEnum.Class:
                            {
                                SearchClass();
                            }; break;
                        case ViewLevelEnum.Teacher:
                            {
                                // The dimension list is loaded and its first entry selected before
                                // the teacher tree itself is loaded.
                                SearchTeacherDimension(); //查询教师维度
                                SearchTeacher();
                            }; break;
                        case ViewLevelEnum.ClassRoom:
                            {
                                SearchClassRoom();
                            }; break;
                        case ViewLevelEnum.Course:
                            {
                                SearchCourseDomension();
                                SearchCourses();
                            }; break;
                        default:
                            break;
                    }

                    // Listeners receive leaves only. For roots A(children B with id b, and C with
                    // no id and no children) and D(id d, no children), the list is [b, d]: C
                    // contributes nothing and A itself is not listed.
                    if (SearchCompleteEvent != null)
                    {
                        List<KeyValueEntity> dropEntityList = new List<KeyValueEntity>();
                        if (TreeViewObject.TreeItem != null)
                        {
                            foreach (TreeItem b in TreeViewObject.TreeItem)
                            {
                                List<KeyValueEntity> drops = ExtractionComboBox(b);
                                if (drops != null && drops.Count > 0)
                                {
                                    dropEntityList.AddRange(drops);
                                }
                            }
                        }
                        SearchCompleteEvent(dropEntityList);
                    }
                    // Relevant(true) backs up the freshly loaded roots before narrowing them, so
                    // turning the filter off later restores this reload, not an older tree.
                    if (IsSelectmBack && TreeViewObject.TreeItem != null)
                    {
                        Relevant(true);
                    }
                    if (TreeViewObject.TreeItem != null && TreeViewObject.TreeItem.Count > 0)
                    {
                        // An id for this level stored by the service. If it is empty or not found
                        // in the new tree, the depth-first fallback below is used.
                        String val = mDataService.GetNodeValue(TreeViewObject.ViewLevel.Value.ToString());
                        //默认显示第一行
                        TreeItem firstNode = null;
                        if (!string.IsNullOrEmpty(val))
                        {
                            firstNode = FindTreeItemByObjectId(val);
                        }
                        if (firstNode == null)
                        {
                            firstNode = GetFristTree();
                            if (firstNode == null)
                            {
                                // No node in the tree has an id, so nothing is selected and the
                                // method stops here after logging.
                                Log.SaveAs(this.GetType(), TreeViewObject.ViewLevel + "维度，得到树结构的第一条数据失败");
                                return;
                            }
                        }
                        if (firstNode != null)//判断选中当前行的父节点
                        {
                            // Expanded(firstNode) opens only the ancestors, so the node's own
                            // expansion is set separately first.
                            firstNode.IsExpanded = true;
                            Expanded(firstNode);
                            firstNode.IsSelected = true;
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 查询教师维度
        /// </summary>
        private void SearchTeacherDimension()
        {
            // A null result leaves the previous dimension list and selection unchanged. An
            // exception is logged and swallowed, so SearchTree still goes on to load the teacher
            // tree.
            try
            {

                var teacherDimensions = mDataService.SearchTeacherDimension();
                if (teacherDimensions == null)
                {
                    return;
                }
                this.TreeViewObject.TeacherDimensionInfos = teacherDimensions;
                // FirstOrDefault yields null for an empty list, which leaves no dimension
                // selected.
                TreeViewObject.SelecTeacherDimensionInfo = teacherDimensions.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "查询教师维度异常", ex);
            }
        }
        /// <summary>
        /// 查询课程维度
        /// </summary>
        private void SearchCourseDomension()
        {
            // Same pattern as the teacher dimension: a null result keeps the old list, and errors
            // are logged without stopping the reload.
            try
            {

                var CourseDimensions = mDataService.SearchCourseDimension();
                if (CourseDimensions == null)
                {
                    return;
                }
                this.TreeViewObject.CourseDimensionInfos = CourseDimensions;
                TreeViewObject.SelecCourseDimensionInfo = CourseDimensions.FirstOrDefault();
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "查询课程维度异常", ex);
            }
        }

        /// <summary>
        /// Walks up the Parent chain and expands every ancestor but not ti itself; the recursion
        /// depth equals the node's depth.
        /// </summary>
        private void Expanded(TreeItem ti)
        {
            if (ti.Parent != null)
            {
                ti.Parent.IsExpanded = true;
                Expanded(ti.Parent);
            }
        }

        /// <summary>
        /// 全部展开或全部关闭
        /// </summary>
        private void IsExpandedAll(bool result)
        {
            IsExpandedAll(TreeViewObject.TreeItem, result);
        }
        /// <summary>
        /// Sets the flag on the root nodes and on their immediate children only. Deeper levels keep
        /// their state, unlike Expanded(IEnumerable, bool), which recurses through every level.
        /// </summary>
        private void IsExpandedAll(ObservableCollection<TreeItem> list, bool result = true)
        {
            if (list == null)
                return;
            foreach (TreeItem ti in list)
            {
                ti.IsExpanded = result;
                if (ti.Children.Count > 0)
                {
                    foreach (TreeItem child in ti.Children)
                    {
                        child.IsExpanded = result;
                    }
                }
            }
        }

        /// <summary>
        /// Recursive leaf collector. A node without children but with an id yields one entry (id
        /// and display text). A node with children yields its descendants' entries but never
        /// itself, even if it has an id. A leaf without an id yields an empty list.
        /// </summary>
        private List<KeyValueEntity> ExtractionComboBox(TreeItem treeItem)
        {
            if (treeItem == null) return null;
            List<KeyValueEntity> dropEntity = new List<KeyValueEntity>();
            if (treeItem.Children == null || treeItem.Children.Count == 0)
            {
                if (!string.IsNullOrEmpty(treeItem.ObjectId))
                {
                    KeyValueEntity keyValue = new KeyValueEntity();
                    keyValue.KeyId = treeItem.ObjectId;
                    keyValue.DisplayName = treeItem.Display;
                    dropEntity.Add(keyValue);
                    return dropEntity;
                }
            }
            foreach (TreeItem child in treeItem.Children)
            {
                List<KeyValueEntity> drops = ExtractionComboBox(child);
                if (drops != null && drops.Count > 0)
                {
                    dropEntity.AddRange(drops);
                }
            }
            return dropEntity;
        }

        /// <summary>
        /// Depth-first, in display order, and a node is tested before its children: the first node
        /// with a non-empty ObjectId wins, even if it has children. Example: roots [G (no id, child
        /// S with id s), T (id t)] gives S, because G is searched before T is reached. Returns null
        /// when no node has an id.
        /// </summary>
        private TreeItem GetFristTree(TreeItem ti = null)
        {
            if (ti == null)
            {
                foreach (TreeItem tree in TreeViewObject.TreeItem)
                {
                    if (!string.IsNullOrEmpty(tree.ObjectId))
                    {
                        return tree;
                    }
                    else
                    {
                        TreeItem tt = GetFristTree(tree);
                        if (tt != null)
                        {
                            return tt;
                        }
                    }
                }
            }
            else
            {
                if (ti.Children != null && ti.Children.Count > 0)
                {
                    foreach (TreeItem tree in ti.Children)
                    {
                        if (!string.IsNullOrEmpty(tree.ObjectId))
                        {
                            return tree;
                        }
                        else
                        {
                            TreeItem tt = GetFristTree(tree);
                            if (tt != null)
                            {
                                return tt;
                            }
                        }
                    }
                }
            }
            return null;
        }



        /// <summary>
        /// 查询班级
        /// </summary>
        private void SearchClass()
        {
            // Loads class roots. When IsDummyData is false they are copied from the prebuilt
            // CommonDataHelper cache into a new collection; otherwise the service is queried. A
            // null cache returns early and leaves the previous tree displayed. mTreeItems gets its
            // own copy of the root list, with the same node instances.
            try
            {
                ObservableCollection<TreeItem> classItems;

                if (!CommonConst.IsDummyData)
                {
                    if (CommonDataHelper.TreeAdminClass == null)
                        return;

                    ObservableCollection<TreeItem> adminClassTree = new ObservableCollection<TreeItem>();

                    var treeAdminClass = CommonDataHelper.TreeAdminClass;
                    foreach (TreeItem classTreeItem in treeAdminClass)
                    {
                        adminClassTree.Add(classTreeItem);
                    }

                    mTreeItems = new ObservableCollection<TreeItem>(adminClassTree.ToList());
                    TreeViewObject.TreeItem = adminClassTree;
                }
                else
                {
                    classItems = mDataService.SearchClassInfo(CommonConst.TermId, CommonConst.AdminDomin, false);
                    mTreeItems = new ObservableCollection<TreeItem>(classItems.ToList());
                    TreeViewObject.TreeItem = classItems;
                }

            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(TreeViewModel), "查询班级失败", ex);
            }
        }

        /// <summary>
        /// 查询教师
        /// </summary>
        private void SearchTeacher()
        {
            try
            {
                ObservableCollection<TreeItem> teacherItems;

                if (!CommonConst.IsDummyData)
                {
                    if (CommonDataHelper.TreeTeachers == null)
                        return;

                    // Reads the cache entry stored under "1", the same id the service branch below
                    // passes to SearchTeacher.
                    List<TreeItem> treeTeacher = CommonDataHelper.TreeTeachers["1"];

                    ObservableCollection<TreeItem> item = new ObservableCollection<TreeItem>();
                    foreach (TreeItem m in treeTeacher)
                    {
                        item.Add(m);
                    }
                    mTreeItems = new ObservableCollection<TreeItem>(item.ToList());
                    TreeViewObject.TreeItem = item;
                    return;
                }

                // Service branch. An empty result is only logged, and the result is still bound.
                teacherItems = mDataService.SearchTeacher("1", false);
                if (teacherItems == null || teacherItems.Count <= 0)
                {
                    Log.SaveAs(this.GetType(), @"查询教师,未获取到老师数据！  行474.");
                }
                mTreeItems = new ObservableCollection<TreeItem>(teacherItems.ToList());
                TreeViewObject.TreeItem = teacherItems;

            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(TreeViewModel), "查询教师失败", ex);
            }
        }

        /// <summary>
        /// 查询课程
        /// </summary>
        private void SearchCourses(bool IsInit = false)
        {
            try
            {
                ObservableCollection<TreeItem> mainCourse;

                if (!CommonConst.IsDummyData)
                {
                    if (CommonDataHelper.TreeTeachers == null)
                        return;

                    var treeCourse = CommonDataHelper.TreeCourses;
                    ObservableCollection<TreeItem> item = new ObservableCollection<TreeItem>();
                    foreach (TreeItem m in treeCourse)
                    {
                        item.Add(m);
                    }
                    mTreeItems = new ObservableCollection<TreeItem>(item.ToList());
                    TreeViewObject.TreeItem = item;
                    return;
                }

                mainCourse = mDataService.SearchMainCourse(IsInit);
                mTreeItems = new ObservableCollection<TreeItem>(mainCourse.ToList());
                TreeViewObject.TreeItem = mainCourse;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(TreeViewModel), "查询课程失败", ex);
            }
        }

        /// <summary>
        /// 查询教室
        /// </summary>
        private void SearchClassRoom()
        {
            try
            {
                ObservableCollection<TreeItem> classroom;

                // Cache branch for classrooms: a null cache returns early and keeps the previous
                // tree; otherwise the cached roots are copied into a new bound collection.
                if (!CommonConst.IsDummyData)
                {
                    if (CommonDataHelper.TreeClassRoom == null)
                        return;

                    var treeClassroom = CommonDataHelper.TreeClassRoom;

                    ObservableCollection<TreeItem> item = new ObservableCollection<TreeItem>();
                    foreach (TreeItem m in treeClassroom)
                    {
                        item.Add(m);
                    }
                    mTreeItems = new ObservableCollection<TreeItem>(item.ToList());
                    TreeViewObject.TreeItem = item;
                    return;
                }

                classroom = mDataService.SearchClassRoom(false);
                mTreeItems = new ObservableCollection<TreeItem>(classroom.ToList());
                TreeViewObject.TreeItem = classroom;

            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(TreeViewModel), "查询教室失败", ex);
            }
        }
        /// <summary>
        /// Rebuilds the status choices for the level and selects the first one. The KeyIds are
        /// later passed through Convert.ToInt32 and cast to TreeItemState in SearchSelect and
        /// SearchSelectCourse, so they must stay numeric strings. Class gets 0, 2 and 4. Teacher
        /// and ClassRoom add the elective variants 1, 3 and 5. Course gets 9, 11 and 10.
        /// </summary>
        private void SearchStatus()
        {
            ObservableCollection<KeyValueEntity> entities = new ObservableCollection<KeyValueEntity>();
            // The switch is on the nullable level, so a null level matches no case: the list stays
            // empty and SelectedStatus becomes null.
            switch (TreeViewObject.ViewLevel)
            {
                case ViewLevelEnum.Class:
                    {

                        entities.Add(new KeyValueEntity() { DisplayName = "所有课表", KeyId = "0" });
                        entities.Add(new KeyValueEntity() { DisplayName = "已排完", KeyId = "2" });
                        entities.Add(new KeyValueEntity() { DisplayName = "未排完", KeyId = "4" });
                    }
                    break;
                case ViewLevelEnum.Teacher:
                case ViewLevelEnum.ClassRoom:
                    {
                        entities.Add(new KeyValueEntity() { DisplayName = "所有课表", KeyId = "0" });
                        entities.Add(new KeyValueEntity() { DisplayName = "所有课表(任意选修课)", KeyId = "1" });

                        entities.Add(new KeyValueEntity() { DisplayName = "已排完", KeyId = "2" });
                        entities.Add(new KeyValueEntity() { DisplayName = "已排完(任意选修课)", KeyId = "3" });

                        entities.Add(new KeyValueEntity() { DisplayName = "未排完", KeyId = "4" });
                        entities.Add(new KeyValueEntity() { DisplayName = "未排完(任意选修课)", KeyId = "5" });
                    }
                    break;
                case ViewLevelEnum.Course:
                    {
                        entities.Add(new KeyValueEntity() { DisplayName = "理论/实操", KeyId = "9" });
                        entities.Add(new KeyValueEntity() { DisplayName = "理论", KeyId = "11" });
                        entities.Add(new KeyValueEntity() { DisplayName = "实操", KeyId = "10" });
                    }
                    break;
                default:
                    break;
            }
            TreeViewObject.SelectedStatus = entities.FirstOrDefault();
            TreeViewObject.StatusEntities = entities;
        }

        /// <summary>
        /// 树搜索指定的objectid
        /// </summary>
        /// <param name="objectId"></param>
        private void FindTree(string objectId = null)
        {
            // Rebuilds the display from mTreeItems. With objectId given, it selects the leaf with
            // that id; otherwise it selects the first leaf whose Display contains SearchName and
            // marks matches for expansion. Roots and their children are collapsed first, and
            // IsSelectfirstDom is reset so only one text match gets selected per run.
            IsExpandedAll(false);
            IsSelectfirstDom = true;
            // A new collection over the same node instances, so the expansion and selection set
            // during the walk also show up in mTreeItems.
            ObservableCollection<TreeItem> item = new ObservableCollection<TreeItem>(mTreeItems.ToList());
            try
            {

                foreach (TreeItem treeItems in item)
                {
                    var obj = false;
                    bool obj1 = false;
                    FindSelectTreeItem(treeItems, ref obj, ref obj1, objectId);

                    // obj is set when any child of the root returned a node, which happens for a
                    // matching leaf and also for any child that has children of its own.
                    if (obj)
                    {
                        treeItems.IsExpanded = true;
                    }
                }
                TreeViewObject.TreeItem = item;

                if (IsSelectmBack)
                {
                    Relevant(true);
                }

                //当搜索之前选中的节点不见了，刷新树，选中第一节点
                if (mSelectedItem != null && FindTreeItemByObjectId(mSelectedItem.ObjectId) == null)
                {
                    TreeItem node = GetFristTree();
                    if (node != null)
                    {
                        node.IsSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(MainViewModel), "搜索树形菜单失败", ex);
            }
        }

        /// <summary>
        /// 查询选定的树
        /// </summary>
        /// <param name="ti"></param>
        /// <param name="rootIsExpanded"></param>
        /// <param name="nodeIsExpanded"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        private TreeItem FindSelectTreeItem(TreeItem ti, ref bool rootIsExpanded, ref bool nodeIsExpanded, string objectId = null)
        {
            // Returns ti for any node that has children, and returns a leaf only if it matches.
            // The two flags shift by one level at each call: a child's rootIsExpanded is its
            // parent's nodeIsExpanded, and its nodeIsExpanded is a fresh local. So a matching leaf
            // sets both of its flags, and the parent then expands the child that led to it.
            if (ti.Children != null)
            {
                foreach (var child in ti.Children)
                {
                    var flag = false;
                    var nodeisexp = FindSelectTreeItem(child, ref nodeIsExpanded, ref flag, objectId);
                    if (nodeisexp != null && rootIsExpanded == false)
                    {
                        rootIsExpanded = true;
                    }
                    if (nodeisexp != null && flag)//当子节点搜索后有结果，则展开子节点
                    {
                        child.IsExpanded = true;
                    }
                }
            }
            // Branches are never rejected here; only leaves are tested against the search text or
            // id.
            if (ti.Children != null && ti.Children.Count > 0)
            {
                return ti;
            }

            var nodeFound = 0;
            // With no search text and no id, every leaf counts as found.
            if (string.IsNullOrEmpty(TreeViewObject.SearchName) && string.IsNullOrEmpty(objectId))
            {
                nodeFound++;
            }
            else if (string.IsNullOrEmpty(objectId))
            {
                // Case-insensitive match, because both sides are lowercased. Only a Display match
                // selects (first match only), expands and sets the flags; EnDisplay and
                // FristEnDisplay matches just make the leaf count as found.
                if (ti.Display.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    if (IsSelectfirstDom)
                    {
                        IsSelectfirstDom = false;
                        ti.IsSelected = true;
                    }
                    ti.IsExpanded = true;
                    rootIsExpanded = true;
                    nodeIsExpanded = true;
                    nodeFound++;
                }
                else
                {
                    ti.IsExpanded = false;
                }
                if (ti.EnDisplay.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    nodeFound++;
                }
                if (ti.FristEnDisplay.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    nodeFound++;
                }
            }
            else if (ti.ObjectId != null && ti.ObjectId.Equals(objectId))
            {
                // An id match selects the leaf but expands nothing; SetSelectedItem expands the
                // ancestors afterwards through Expanded.
                nodeFound++;
                ti.IsSelected = true;//选中之前节点
            }
            if (nodeFound <= 0)
            {
                return null;
            }
            return ti;
        }

        /// <summary>
        /// 查找treeitem
        /// </summary>
        /// <param name="ti"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        private TreeItem FindTreeItem(TreeItem ti, string objectId = null)
        {
            // Prunes a subtree. Each child is cloned, the clone is searched, and ti's own child
            // list is replaced in place with the clones that returned a node. A node that ends up
            // with children is returned as itself; a leaf is kept only if it matches the search
            // text (case-insensitive) or the id. Because ti's children are rewritten, callers that
            // need the original intact must pass a clone.
            if (ti.Children != null)
            {
                List<TreeItem> list = new List<TreeItem>();

                foreach (var childrenItems in ti.Children)
                {
                    var clone = childrenItems.Clone();
                    var treeItem = FindTreeItem(clone, objectId);
                    if (treeItem == null) continue;
                    if ((ti.Children != null && ti.Children.Count > 0) || !string.IsNullOrEmpty(ti.ObjectId))
                    {
                        list.Add(treeItem);
                    }
                }

                ti.Children.Clear();
                list.ForEach(o =>
                {
                    ti.Children.Add(o);
                });
            }
            if (ti.Children != null && ti.Children.Count > 0)
            {
                return ti;
            }

            var nodeFound = 0;
            if (string.IsNullOrEmpty(TreeViewObject.SearchName) && string.IsNullOrEmpty(objectId))
            {
                nodeFound++;
            }
            else if (string.IsNullOrEmpty(objectId))
            {
                if (ti.Display.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    nodeFound++;
                }
                if (ti.EnDisplay.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    nodeFound++;
                }
                if (ti.FristEnDisplay.ToLower().Contains(TreeViewObject.SearchName.ToLower()))
                {
                    nodeFound++;
                }
            }
            else if (ti.ObjectId != null && ti.ObjectId.Equals(objectId))
            {
                nodeFound++;
            }

            if (nodeFound <= 0)
            {
                return null;
            }
            return ti;
        }
        #endregion

        #region 获取选中的节点及设置选中的节点
        /// <summary>
        /// 选中节点改变事件
        /// </summary>
        public event Action<TreeItem> SelectedChangedEvent;
        /// <summary>
        /// 搜索完成事件
        /// </summary>
        public event Action<List<KeyValueEntity>> SearchCompleteEvent;

        /// <summary>
        /// 获取选中的菜单项
        /// </summary>
        /// <returns></returns>
        public TreeItem GetSelectedItem()
        {
            // Returns the first node, depth-first over the displayed roots, that is selected and
            // has an id, or null when there is none or no tree is displayed.
            if (TreeViewObject.TreeItem != null)
            {
                foreach (var ti in TreeViewObject.TreeItem)
                {
                    if (GetSelectedItem(ti) != null)
                    {
                        return GetSelectedItem(ti);
                    }
                }
            }
            return null;
        }
        public TreeItem GetSelectedItem(TreeItem ti)
        {
            // A selected node without an id, such as a group header, is passed over and its
            // children are searched instead.
            if (ti.IsSelected && !string.IsNullOrEmpty(ti.ObjectId))
                return ti;
            if (ti.Children != null && ti.Children.Count > 0)
            {
                foreach (var child in ti.Children)
                {
                    if (GetSelectedItem(child) != null)
                    {
                        return GetSelectedItem(child);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 设置选中的菜单项
        /// </summary>
        /// <returns></returns>
        public void SetSelectedItem(string objectId, bool isJump = false)
        {
            // A pending id blocks ordinary selection requests; only a jump may replace it.
            if (!string.IsNullOrEmpty(mObjectId) && !isJump)
            {
                return;
            }
            if (isJump)
            {
                // A jump resets the status filter to the entry with KeyId "0". SearchStatus adds
                // that entry first for Class, Teacher and ClassRoom; the Course list has no such
                // entry, so the status becomes null there. FindTree then rebuilds the display and
                // marks the target node.
                TreeViewObject.SelectedStatus = TreeViewObject.StatusEntities.FirstOrDefault(n => n.KeyId.Equals("0"));
                FindTree(objectId);
            }
            //选中树节点
            if (TreeViewObject.SelectedTreeItem != null && TreeViewObject.SelectedTreeItem.ObjectId == objectId)
            {
                return;
            }
            if (string.IsNullOrEmpty(objectId))
            {
                return;
            }
            //未初始化完成
            if (!mIsLoad && isJump)
            {
                mObjectId = objectId;
                return;
            }
            // The node is found in the displayed tree, its ancestors are expanded, and it becomes
            // SelectedTreeItem. Only a jump raises SelectedChanged right away; an unknown id is
            // just logged.
            var objectItem = FindTreeItemByObjectId(objectId);
            if (objectItem != null)
            {
                Expanded(objectItem);
                objectItem.IsSelected = true;
                TreeViewObject.SelectedTreeItem = objectItem;
                if (isJump)
                {
                    SelectedChanged();
                }
            }
            else
                Log.SaveAs(this.GetType(), string.Concat("########树图ID无效ObjectID:", objectId), null);
        }

        #endregion
        /// <summary>
        /// 事件
        /// </summary>
        private void CourseDimensionsChanged()
        {
            // Applies only on the course level, and reuses the status query path for courses after
            // showing a progress bubble.
            if (TreeViewObject.ViewLevel == ViewLevelEnum.Course)
            {
                BubbleEx.Show("正在执行查询操作...", 0, 2000);
                SearchSelectCourse();
            }
        }
        /// <summary>
        /// 教师维度查询触发
        /// </summary>
        private void TeacherDimensionsChanged()
        {
            // Resets the status to the first entry, then, on the teacher level, reloads the
            // teacher tree synchronously for the newly selected dimension and replaces the
            // mTreeItems snapshot.
            this.TreeViewObject.SelectedStatus = this.TreeViewObject.StatusEntities[0];
            if (TreeViewObject.ViewLevel == ViewLevelEnum.Teacher)
            {
                ObservableCollection<TreeItem> teacherItems = mDataService.SearchTeacher(TreeViewObject.SelecTeacherDimensionInfo.Id, false);
                TreeViewObject.TreeItem = teacherItems;
                mTreeItems = new ObservableCollection<TreeItem>(teacherItems.ToList());
            }
        }
        /// <summary>
        /// 查询状态改变时，根据查询条件显示结果
        /// </summary>
        private void SchduleSearch()
        {
            // Called when the status choice changes. Course has its own query because it combines
            // the course dimension with the status; every other level goes through SearchSelect,
            // which shows the bubble again itself.
            BubbleEx.Show("正在执行查询操作...", 0, 2000);
            if (TreeViewObject.ViewLevel != ViewLevelEnum.Course)
            {
                SearchSelect();
            }
            else
            {
                SearchSelectCourse();
            }
        }
        /// <summary>
        /// 查询选额的课程
        /// </summary>
        private void SearchSelectCourse()
        {
            // Runs on a task-pool thread. It clears the search text and casts both the course
            // dimension id and the status KeyId to TreeItemState: for example, status KeyId "11"
            // gives (TreeItemState)11 as the scheduled argument. The result replaces the display
            // and mTreeItems. A null result leaves the tree unchanged, and the bubble is hidden on
            // both success and failure.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    TreeViewObject.SearchName = null;
                    TreeItemState state = (TreeItemState)Convert.ToInt32(TreeViewObject.SelecCourseDimensionInfo.Id);
                    TreeItemState scheduled = (TreeItemState)Convert.ToInt32(TreeViewObject.SelectedStatus.KeyId);

                    ObservableCollection<TreeItem> items = null;
                    Stopwatch Time = new Stopwatch();
                    Time.Start();
                    // The stopwatch only feeds the console timing line; it does not affect the
                    // result.
                    items = mDataService.GetScheduledByCondition(CommonConst.TermId, TreeViewObject.ViewLevel.Value, state, "1", scheduled);
                    Time.Stop();
                    Console.WriteLine("查询树导航耗时:" + Time.ElapsedMilliseconds);

                    if (items != null)
                    {
                        TreeViewObject.TreeItem = items;
                        mTreeItems = new ObservableCollection<TreeItem>(items.ToList());
                    }

                    BubbleEx.Hide();
                }
                catch (Exception e)
                {
                    BubbleEx.Hide();
                    Log.SaveAs(this.GetType(), "查询导航树状态发生异常", e);
                }
            });
        }

        /// <summary>
        /// 搜索左侧树状态查询
        /// </summary>
        private void SearchSelect()
        {
            BubbleEx.Show("正在执行查询操作...", 0, 2000);

            // Runs on a task-pool thread. For the TreeItemState.全部 status, each level rebinds its
            // full tree: the service's static trees for class, classroom and course, and a fresh
            // teacher query for the selected dimension. Any other status queries
            // GetScheduledByCondition. Example on the teacher level: KeyId "2" gives state
            // (TreeItemState)2, so istate is true and the query passes the selected dimension id;
            // the other levels pass "1".
            Task.Factory.StartNew(() =>
            {
                try
                {
                    TreeViewObject.SearchName = null;
                    TreeItemState state = (TreeItemState)Convert.ToInt32(TreeViewObject.SelectedStatus.KeyId);
                    bool istate = (state != TreeItemState.全部);
                    if (TreeViewObject.ViewLevel == ViewLevelEnum.Class)
                    {
                        if (state == TreeItemState.全部)
                        {
                            // Binds the service's static collection object itself rather than a
                            // copy of it.
                            TreeViewObject.TreeItem = TreeService.adminClassTree;
                            mTreeItems = new ObservableCollection<TreeItem>(TreeViewObject.TreeItem.ToList());
                        }
                    }
                    else if (TreeViewObject.ViewLevel == ViewLevelEnum.Teacher)
                    {
                        if (state == TreeItemState.全部 && TreeViewObject.SelecTeacherDimensionInfo != null)
                        {
                            TreeViewObject.TreeItem = mDataService.SearchTeacher(TreeViewObject.SelecTeacherDimensionInfo.Id, false);
                            mTreeItems = new ObservableCollection<TreeItem>(TreeViewObject.TreeItem);
                        }
                    }
                    else if (TreeViewObject.ViewLevel == ViewLevelEnum.ClassRoom)
                    {
                        if (state == TreeItemState.全部)
                        {
                            var classroom = CommonDataHelper.TreeClassRoom;
                            TreeViewObject.TreeItem = TreeService.classRoomTree;
                            // mTreeItems is replaced only when the cached classroom tree exists;
                            // otherwise the display becomes null while the old snapshot remains.
                            if (TreeService.classRoomTree != null)
                            {
                                mTreeItems = new ObservableCollection<TreeItem>(TreeViewObject.TreeItem);
                            }
                        }
                    }
                    else if (TreeViewObject.ViewLevel == ViewLevelEnum.Course)
                    {
                        if (state == TreeItemState.全部)
                        {
                            TreeViewObject.TreeItem = TreeService.mainCourseTree;
                            mTreeItems = new ObservableCollection<TreeItem>(TreeViewObject.TreeItem);
                        }
                    }
                    // Any status other than 全部 replaces whatever was bound above with the filtered
                    // query result; a null result leaves the tree as it is.
                    if (istate)
                    {
                        ObservableCollection<TreeItem> items = null;
                        if (TreeViewObject.ViewLevel == ViewLevelEnum.Teacher)
                        {
                            items = mDataService.GetScheduledByCondition(CommonConst.TermId, TreeViewObject.ViewLevel.Value, state, TreeViewObject.SelecTeacherDimensionInfo.Id, TreeItemState.全部);
                        }
                        else
                        {
                            Stopwatch Time = new Stopwatch();
                            Time.Start();
                            items = mDataService.GetScheduledByCondition(CommonConst.TermId, TreeViewObject.ViewLevel.Value, state, "1", TreeItemState.全部);
                            Time.Stop();
                            Console.WriteLine("查询树导航耗时:" + Time.ElapsedMilliseconds);
                        }

                        if (items != null)
                        {
                            TreeViewObject.TreeItem = items;
                            mTreeItems = new ObservableCollection<TreeItem>(items.ToList());
                        }
                    }
                    BubbleEx.Hide();
                }
                catch (Exception e)
                {
                    BubbleEx.Hide();
                    Log.SaveAs(this.GetType(), "查询导航树状态发生异常", e);
                }
            });
        }
        /// <summary>
        /// 搜索功能
        /// </summary>
        /// <param name="text"></param>
        private void Search(String text)
        {

            // The predicate treats empty text as matching every node. Otherwise it tests Display,
            // EnDisplay and FristEnDisplay for a case-sensitive substring, skipping null or empty
            // fields: text "Li" matches "Lin" but not "lin", unlike the lowercased comparison in
            // FindSelectTreeItem. The filtering itself is done by FilterExtend over the snapshot
            // in mTreeItems.
            var expandlist = mTreeItems.ToList().FilterExtend(m =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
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
            });

            // Search does nothing when no tree is displayed. Otherwise the result is bound, every
            // branch is expanded, and the first node with an id is selected.
            if (TreeViewObject.TreeItem != null)
            {
                // The bound collection is replaced by a new one and then filled, so a shared
                // collection that was bound before stays intact. mTreeItems is a separate
                // collection and is unaffected.
                TreeViewObject.TreeItem = new ObservableCollection<TreeItem>();
                isSelected = false;

                foreach (var treeItem in expandlist)
                {
                    TreeViewObject.TreeItem.Add(treeItem);
                }
                Expanded(TreeViewObject.TreeItem, true);
                TreeItem node = GetFristTree();
                if (node != null)
                {
                    node.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Recurses through every level and sets the flag only on nodes that have children. A null
        /// child list ends the recursion.
        /// </summary>
        private void Expanded(IEnumerable<TreeItem> showTree, bool isExpanded)
        {
            if (showTree == null)
                return;
            foreach (TreeItem ti in showTree)
            {
                if (ti.Children != null && ti.Children.Count > 0)
                {
                    ti.IsExpanded = isExpanded;
                }
                Expanded(ti.Children, isExpanded);
            }
        }

        /// <summary>
        /// 更改选中节点后显示选中状态信息
        /// </summary>
        public void SelectedChanged()
        {
            // Clearing the pending id here means any evaluation of the selection consumes a
            // deferred jump, whether or not it succeeds.
            mObjectId = null;
            TreeItem node = null;

            // The bound SelectedTreeItem takes precedence; the IsSelected flags are scanned only
            // when nothing is bound.
            if (TreeViewObject.SelectedTreeItem != null)
            {
                node = TreeViewObject.SelectedTreeItem;
            }
            else
            {
                node = GetSelectedItem();
            }

            // A missing node, or a node without an id such as a group header, is not reported to
            // listeners.
            if (node == null || string.IsNullOrEmpty(node.ObjectId))
            {
                Console.WriteLine("***********************************************未获取到TreeItem");
                return;
            }
            else
            {
                Console.WriteLine("***********************************************" + node.Display);
            }

            // The comparison is by reference. After a reload, the same id arrives as a new node
            // instance and the event fires again.
            if (mSelectedItem == node)
                return;

            mSelectedItem = node;

            if (SelectedChangedEvent != null)
            {
                SelectedChangedEvent(node);
            }
        }

        /// <summary>
        /// 刷新状态
        /// </summary>
        private void RefreshStatus()
        {
            // Refreshes node tags without rebuilding the displayed tree. A fresh tree for the
            // level is fetched from the service, and each displayed node with an id copies
            // TagTNode from the fetched node with the same id; expansion, selection and filtering
            // stay as they are.
            ObservableCollection<TreeItem> newTreeItems = new ObservableCollection<TreeItem>();
            string termId = CommonConst.TermId;

            try
            {
                // A null level makes .Value throw inside the try, so the error is logged.
                // newTreeItems then stays the empty collection, no node matches, and every tag is
                // left unchanged.
                switch (TreeViewObject.ViewLevel.Value)
                {
                    case ViewLevelEnum.Class:
                        newTreeItems = mDataService.SearchClassInfo(termId, CommonConst.AdminDomin, false);
                        break;
                    case ViewLevelEnum.ClassRoom:
                        newTreeItems = mDataService.SearchClassRoom(false);
                        break;
                    case ViewLevelEnum.Teacher:
                        newTreeItems = mDataService.SearchTeacher("1", false);
                        break;
                    case ViewLevelEnum.Course:
                        newTreeItems = mDataService.SearchMainCourse(false);
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(TreeViewModel), "刷新树图状态失败", ex);
            }

            if (TreeViewObject.TreeItem != null && TreeViewObject.TreeItem.Count() > 0)
            {
                foreach (TreeItem ti in TreeViewObject.TreeItem)
                {
                    RefreshStatus(ti, newTreeItems);
                }
            }
        }

        /// <summary>
        /// Children are handled before their parent. Each lookup scans the fetched tree from its
        /// roots, and nodes whose id is missing there keep their old tag.
        /// </summary>
        private void RefreshStatus(TreeItem ti, ObservableCollection<TreeItem> list)
        {
            if (ti == null)
            {
                return;
            }
            if (ti.Children != null && ti.Children.Count > 0) {
                foreach (var childrenItems in ti.Children) {
                    RefreshStatus(childrenItems, list);
                }
            }
            if (!string.IsNullOrEmpty(ti.ObjectId))
            {
                TreeItem treeitem = FindTreeItemByObjectId(ti.ObjectId, null, list);
                if (treeitem != null)
                {
                    ti.TagTNode = treeitem.TagTNode;
                }
            }
        }

        /// <summary>
        /// false restores the roots saved before filtering and turns the flag off. true saves the
        /// current roots and fetches from TreeService a dictionary whose keys are the ids to keep.
        /// It then clones each root and keeps those whose pruned clone still contains a key.
        /// mTreeItems is not touched, so a text search afterwards starts from the unfiltered
        /// snapshot.
        /// </summary>
        private void Relevant(Boolean obj)
        {
            if (!obj)
            {
                TreeViewObject.TreeItem = mBackUpsTreeItems;
                IsSelectmBack = false;
                return;
            }

            IsSelectmBack = true;
            mBackUpsTreeItems = TreeViewObject.TreeItem;
            // Only the dictionary keys are used, through ContainsKey; the values are not read
            // here.
            var dic = TreeService.Relevant(TreeViewObject.ViewLevel.Value);

            List<TreeItem> treeItemList = new List<TreeItem>();
            foreach (var treeItem in TreeViewObject.TreeItem)
            {
                treeItemList.Add(treeItem.Clone());
            }

            ObservableCollection<TreeItem> collection = new ObservableCollection<TreeItem>();
            foreach (var t in treeItemList)
            {
                if (FindTreeItemByObjectId(t, dic) != null)
                {
                    collection.Add(t);
                }
            }
            TreeViewObject.TreeItem = collection;
        }

        private TreeItem FindTreeItemByObjectId(TreeItem treeItem, Dictionary<string, string> dic)
        {
            // A node whose id is a key is kept whole, with its subtree unpruned. Otherwise its
            // children are cloned, filtered recursively and assigned back to treeItem.Children,
            // which changes treeItem itself; this is why Relevant passes clones. Example: R (no
            // id) with children A (id a, a key) and B (id b, not a key, no children) ends with
            // R.Children = [A clone], and R is returned. A node with no qualifying descendant
            // gives null.
            if (!string.IsNullOrEmpty(treeItem.ObjectId))
            {
                if (dic.ContainsKey(treeItem.ObjectId))
                {
                    return treeItem;
                }
            }
            if (treeItem.Children != null && treeItem.Children.Count > 0)
            {
                List<TreeItem> treeItemsList = new List<TreeItem>();
                foreach (var t in treeItem.Children)
                {
                    treeItemsList.Add(t.Clone());
                }
                ObservableCollection<TreeItem> childrenNew = new ObservableCollection<TreeItem>();

                foreach (var t in treeItemsList)
                {
                    lis.AddRange(t.Children);

                    if (FindTreeItemByObjectId(t, dic) != null)
                    {
                        childrenNew.Add(t);
                    }
                }
                if (childrenNew.Count > 0)
                {
                    treeItem.Children = childrenNew;
                    return treeItem;
                }

            }

            return null;
        }

        List<TreeItem> lis = new List<TreeItem>();

        /// <summary>
        /// Three modes. With ti and list both null, it searches the displayed roots. With ti null
        /// and a list given, it searches that list. With ti given, it searches ti's subtree,
        /// testing the children before the node itself and returning the first match by string
        /// equality. The outer condition requires a displayed tree even when a list is passed, so
        /// with nothing displayed the result is null.
        /// </summary>
        private TreeItem FindTreeItemByObjectId(string objectId, TreeItem ti = null, ObservableCollection<TreeItem> list = null)
        {
            if (ti == null && TreeViewObject.TreeItem != null)
            {
                if (list == null)
                {
                    foreach (var tiroot in TreeViewObject.TreeItem)
                    {
                        var tinode = FindTreeItemByObjectId(objectId, tiroot);
                        if (tinode != null)
                        {
                            return tinode;
                        }
                    }
                }
                else
                {
                    foreach (var tiroot in list)
                    {
                        var tinode = FindTreeItemByObjectId(objectId, tiroot);
                        if (tinode != null)
                        {
                            return tinode;
                        }
                    }
                }
            }
            else if (ti != null)
            {
                if (ti.Children != null && ti.Children.Count > 0)
                {
                    foreach (var tiroot in ti.Children)
                    {
                        var tinode = FindTreeItemByObjectId(objectId, tiroot);
                        if (tinode != null)
                        {
                            return tinode;
                        }
                    }
                }
                if (ti.ObjectId != null)
                {
                    if (ti.ObjectId.Equals(objectId))
                    {
                        return ti;
                    }
                }
            }

            return null;
        }

    }
}
