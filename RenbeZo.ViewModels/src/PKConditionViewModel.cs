/*
 * Builds the contents of four tabs (class, classroom, teacher, course) from the condition records
 * of the current term, for a set of course entries received as a PkConditionParamer. A parameter
 * arrives through the MvvmLight messenger under the PkCondition token. The view model then loads
 * every PkConditionItem for CommonConst.TermId from IPkConditionService into conditionCollection.
 * It collects teacher, class, classroom, course and teach-class ids from the first course of each
 * not-arranged entry. It then filters conditionCollection into each tab's grid according to the
 * parameter's ViewLevelEnum. Each grid is grouped by ViewObjectId into display rows, tabs with
 * rows are shown, and the first visible tab is checked.
 */
namespace RenbeZo.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using RenbeZo.Dao.DBModels;
    using RenbeZo.IServices;
    using RenbeZo.Models.Enums;
    using RenbeZo.Models.PkCondition;
    using RenbeZo.Services;
    using RenbeZo.Models;
    using System.Windows;
    using System;

    /// <summary>
    /// Derives from MvvmLight ViewModelBase, so each property setter below raises a change
    /// notification that WPF bindings pick up.
    /// </summary>
    public class PkConditionViewModel : ViewModelBase
    {
        /// <summary>
        /// Source of condition records, queried with CommonConst.TermId on every reload of
        /// conditionCollection.
        /// </summary>
        private IPkConditionService service;

        /// <summary>
        /// Last parameter received from the messenger, read by Init. It is overwritten even when
        /// the message carries null, and then a later Init does nothing.
        /// </summary>
        private PkConditionParamer param;
        /// <summary>
        /// Every condition of the term, kept as one list instance for the life of the view model.
        /// It is cleared and refilled by LoadPkConditionInfo(bool), and every tab filter reads from
        /// it.
        /// </summary>
        private List<PkConditionItem> conditionCollection;

        /// <summary>
        /// Backing field for ConditionItems; starts as an empty list so bindings never see null.
        /// </summary>
        private List<string> _conditionItems;

        /// <summary>
        /// Combox条件控件集合
        /// </summary>
        public List<string> ConditionItems
        {
            get { return _conditionItems; }
            set
            {
                // List is compared by reference, so assigning the same list instance raises no
                // notification even if its contents changed.
                if (_conditionItems == value)
                {
                    return;
                }

                _conditionItems = value;
                this.RaisePropertyChanged("ConditionItems");
            }
        }

        /// <summary>
        /// Bound by the view; wired to Init in the constructor.
        /// </summary>
        public ICommand InitCommand { get; set; }

        /// <summary>
        /// Tab model for classes, created once in the constructor and then only refilled, never
        /// replaced.
        /// </summary>
        private PKConditionItemVModel classObject;

        public PKConditionItemVModel ClassObject
        {
            get
            {
                return classObject;
            }
            set
            {
                // Notifies on every assignment, even when the same instance is set again.
                classObject = value;
                RaisePropertyChanged(() => ClassObject);
            }
        }

        /// <summary>
        /// Tab model for classrooms, created once with TreeItemType.ClassRoom.
        /// </summary>
        private PKConditionItemVModel classRoomObject;

        public PKConditionItemVModel ClassRoomObject
        {
            get
            {
                return classRoomObject;
            }
            set
            {
                classRoomObject = value;
                RaisePropertyChanged(() => ClassRoomObject);
            }
        }

        /// <summary>
        /// Tab model for teachers, created once with TreeItemType.Teacher.
        /// </summary>
        private PKConditionItemVModel teacherObject;

        public PKConditionItemVModel TeacherObject
        {
            get
            {
                return teacherObject;
            }
            set
            {
                teacherObject = value;
                RaisePropertyChanged(() => TeacherObject);
            }
        }

        /// <summary>
        /// Tab model for courses, created once with TreeItemType.CourseInfo.
        /// </summary>
        private PKConditionItemVModel courseObject;

        public PKConditionItemVModel CourseObject
        {
            get
            {
                return courseObject;
            }
            set
            {
                courseObject = value;
                RaisePropertyChanged(() => CourseObject);
            }
        }

        /// <summary>
        /// 是否显示Tab控件
        /// </summary>
        private bool isDispalyTabControl;

        /// <summary>
        /// 获取或设置值，是否显示TabControl
        /// </summary>
        public bool IsDispalyTabControl
        {
            get
            {
                // False after an empty parameter or when all four tabs end up hidden; true as soon
                // as any tab has rows.
                return this.isDispalyTabControl;
            }

            set
            {
                this.isDispalyTabControl = value;
                this.RaisePropertyChanged(() => IsDispalyTabControl);
            }
        }
        /// <summary>
        /// Guards the one-time load of conditionCollection before the first tab build. Either Init
        /// or the first non-empty LoadPkConditionInfo(PkConditionParamer) call sets it.
        /// </summary>
        private bool isInit;

        /// <summary>
        /// The tab objects are created before the messenger handlers are registered, because the
        /// handlers go straight into code that clears their grids.
        /// </summary>
        public PkConditionViewModel(IPkConditionService service)
        {
            this.service = service;
           
            // Both lists exist before any handler can run, so LoadPkConditionInfo never meets a
            // null collection.
            conditionCollection = new List<PkConditionItem>();
            _conditionItems = new List<string>();

            InitCommand = new RelayCommand(Init);

            // Each tab model is told which TreeItemType it stands for.
            ClassObject = new PKConditionItemVModel(TreeItemType.Class);
            ClassRoomObject = new PKConditionItemVModel(TreeItemType.ClassRoom);
            TeacherObject = new PKConditionItemVModel(TreeItemType.Teacher);
            CourseObject = new PKConditionItemVModel(TreeItemType.CourseInfo);

            // Messages are matched by both the PkConditionParamer type and the PkCondition token.
            // Other senders of the same type under another token do not reach this handler.
            Messenger.Default.Register<PkConditionParamer>(this, MessengerTokenEnum.PkCondition, param =>
            {
                if (param != null)
                {
                    // Only a non-null parameter rebuilds the tabs. A null message leaves the
                    // current grids as they are.
                    LoadPkConditionInfo(param);
                }
                // Stored after the rebuild, so the rebuild works on the message argument rather
                // than the previous field value.
                this.param = param;
            });
            // The bool carried by the refresh message is ignored. Only conditionCollection is
            // reloaded, and the tabs keep showing their old rows until the next parameter message
            // or Init.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.PkConditionRefresh, param =>
            {
                LoadPkConditionInfo(false);
            });
            
        }
        /// <summary>
        /// Set to a fresh GUID each time LoadPkConditionInfo(PkConditionParamer) passes its
        /// empty-input check.
        /// </summary>
        private string loadId = string.Empty;
        /// <summary>
        /// Command handler: does nothing until a parameter has been received. It then reloads the
        /// condition list and rebuilds the tabs from the stored parameter.
        /// </summary>
        private void Init()
        {
            if (param == null)
            {
                return;
            }
            isInit = true;
            LoadPkConditionInfo();
        }
        /// <summary>
        /// Refills conditionCollection from the service; a null or empty result leaves it empty.
        /// With the default flag it then rebuilds the tabs from the stored param field. With false
        /// it only refreshes the list.
        /// </summary>
        private void LoadPkConditionInfo(bool isLoadPKCondition = true)
        {
            // Cleared first so a reload replaces the cached conditions instead of appending
            // duplicates.
            conditionCollection.Clear();
            var conditionList = service.GetPkCondition(CommonConst.TermId);
            if (conditionList != null && conditionList.Any())
            {
                foreach (var item in conditionList)
                {
                    conditionCollection.Add(item);
                }
            }
            if (isLoadPKCondition)
            {
                // Uses the param field. When it is null, the tab builder hides every tab and turns
                // off the tab control.
                LoadPkConditionInfo(param);
            }
            
        }


        /// <summary>
        /// Clears all four grids right away and hides everything when there are no not-arranged
        /// entries. Otherwise it queues the filtering and grouping on the WPF dispatcher, so the
        /// grids and IsDisplay flags change after this method returns. The method parameter hides
        /// the param field inside this body and the lambda.
        /// </summary>
        private void LoadPkConditionInfo(PkConditionParamer param)
        {
            // Grids are emptied before the empty-input check, so a hidden tab never keeps rows
            // from a previous parameter.
            ClassObject.PkConditionDataGrid.Clear();
            ClassRoomObject.PkConditionDataGrid.Clear();
            CourseObject.PkConditionDataGrid.Clear();
            TeacherObject.PkConditionDataGrid.Clear();

            // Any of a null parameter, a null entry list or an empty entry list counts as nothing
            // to show.
            if (param == null || param.NotArrangeCourseEntityItems == null || !param.NotArrangeCourseEntityItems.Any())
            {
                ClassObject.IsDisplay = false;
                CourseObject.IsDisplay = false;
                TeacherObject.IsDisplay = false;
                ClassRoomObject.IsDisplay = false;
                IsDispalyTabControl = false;
                return;
            }
            // On the first build without a prior Init, the condition list is loaded here without
            // recursing back into this method, because the flag passed is false.
            if (!isInit)
            {
                isInit = true;
                LoadPkConditionInfo(false);
            }
            var guid = System.Guid.NewGuid().ToString();
            loadId = guid;

            // These fixes change the caller's parameter object itself: missing lists are replaced
            // with empty ones.
            if (param.NotArrangeCourseEntityItems == null)
            {
                param.NotArrangeCourseEntityItems = new List<CourseItemEntity>();
            }
            if (param.ArrangeCourseEntityItems == null)
            {
                param.ArrangeCourseEntityItems = new List<CourseItemEntity>();
            }
            // BeginInvoke queues the work asynchronously on the UI thread's dispatcher. The lambda
            // reads conditionCollection when it runs, not when it is queued, so a reload in
            // between changes what it sees.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(
            (System.Action)(() =>
            {

                // Id sets gathered from the entries; they drive every filter below. prepareIds
                // holds teach-class ids that are later resolved through
                // CommonDataHelper.GetTeachClass.
                var teacherIds = new List<string>();
                var courseIds = new List<string>();
                var classIds = new List<string>();
                var classRoomIds = new List<string>();
                var prepareIds = new List<string>();
                bool isTwoCourse = false;
                var lstAdd = new List<PkConditionItem>();
                // Only the first course of each entry contributes ids. Entries with Courses [A, B]
                // and [C] yield the ids of A and C only, and entries with no courses are skipped.
                foreach (var nacourse in param.NotArrangeCourseEntityItems)
                {
                    if (nacourse.Courses != null && nacourse.Courses.Any())
                    {
                        var courseT = nacourse.Courses.First();
                        teacherIds.AddRange(courseT.TeacherId);
                        classIds.AddRange(courseT.AdminClassIds);
                        classRoomIds.AddRange(courseT.ClassRoomId);
                        // Fewer than two CouserInfos means a single CourseId is taken. Otherwise
                        // every CourseId in CouserInfos is taken and isTwoCourse is set. For
                        // example, three CouserInfos add three course ids and turn on isTwoCourse.
                        if (courseT.CouserInfos == null || courseT.CouserInfos.Count < 2)
                        {
                            courseIds.Add(courseT.CourseId);
                            prepareIds.AddRange(courseT.TeachClassIds);
                        }
                        else
                        {
                            isTwoCourse = true;
                            courseIds.AddRange(courseT.CouserInfos.Select(m => m.CourseId).ToList());
                            prepareIds.AddRange(courseT.TeachClassIds);
                        }
                        
                    }
                        
                }

                // Duplicates are dropped so later Contains checks and the classroom and teacher
                // loops see each id once. A teacher listed by two entries counts once.
                teacherIds = teacherIds.Distinct().ToList();
                courseIds = courseIds.Distinct().ToList();
                classIds = classIds.Distinct().ToList();
                classRoomIds = classRoomIds.Distinct().ToList();
                prepareIds = prepareIds.Distinct().ToList();

                // Pairs every course of the first entry with every cached condition and collects
                // the TeachClass-level ones. The condition objects are changed in place. A
                // condition added for several courses therefore appears several times in lstAdd,
                // and every reference holds the name and id from the last course processed. Those
                // values stay in conditionCollection until the next reload.
                foreach (var courseItem in param.NotArrangeCourseEntityItems.ToList()[0].Courses)
                {
                    foreach (var itemCondition in conditionCollection)
                    {
                       
                        // In a class view, courses whose ClassId is the viewed class contribute
                        // nothing.
                        if (param.ViewLevelEnum == ViewLevelEnum.Class && courseItem.ClassId.Equals(param.ViewObjectId))
                            continue;
                        if (itemCondition.ViewLevelEnum == TreeItemType.TeachClass)
                        {
                            // AdminClassId is split on commas, so "c1,c2" is passed as the list
                            // [c1, c2] to CommonDataHelper.GetAdminClassName.
                            itemCondition.ViewObjectName = CommonDataHelper.GetAdminClassName(courseItem.AdminClassId.Split(',').ToList());
                            itemCondition.ViewObjectId = courseItem.ViewObjectId;
                            lstAdd.Add(itemCondition);
                        }
                        

                    }
                   
                }
               

                // Each view level fills the four grids by its own rules. lstAdd is replaced with a
                // fresh list between grids so that no grid shares a list with another.
                switch (param.ViewLevelEnum)
                {
                    // Class view: the TeachClass conditions gathered above are kept only when some
                    // entry had two or more CouserInfos. Class conditions for the other collected
                    // classes are then appended.
                    case ViewLevelEnum.Class: 
                        if (!isTwoCourse)
                        {
                            lstAdd = new List<PkConditionItem>();
                        }
                        if (isTwoCourse)
                        {
                           
                                if (lstAdd != null)
                                {
                                    ClassObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                                    
                                }
                        }
                        // With classIds [c1, c2, c3] and ViewObjectId c2, only c1 and c3 are
                        // visited. The grid is rebuilt after each one, so it ends up holding
                        // everything appended.
                        foreach(var classItem in classIds.Where(M => !M.Equals(param.ViewObjectId)).ToList())
                        {
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Class && item.ViewObjectId != null&&item.ViewObjectId.Equals(classItem)).ToList().ForEach(lstAdd.Add);
                            ClassObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                                
                        }

                        lstAdd = new List<PkConditionItem>();

                        // Teach-class ids that CommonDataHelper.GetTeachClass cannot resolve are
                        // skipped. If none resolve, the course grid stays cleared.
                        var teachClasslist = new List<PkTeachClass>();
                        if (prepareIds != null && prepareIds.Count > 0)
                        {
                            prepareIds.ForEach(M => {
                                var tc = CommonDataHelper.GetTeachClass(M);
                                if (tc != null) teachClasslist.Add(tc);
                            });
                            var courses = new List<PkConditionItem>();
                            if (teachClasslist.Count > 0)
                            {
                                foreach (var item in teachClasslist)
                                {
                                    // A CourseInfo condition matches a teach class when its
                                    // ExecuteTerm, CourseType and ViewObjectId equal EXECUTE_TERM,
                                    // TEACH_TYPE and KC_COURSE_ID, and its WeekItems contains
                                    // param.Week. Equals is called on ViewObjectId, so matched
                                    // conditions of this level need a non-null id.
                                    conditionCollection.Where(m =>
                                       m.ViewLevelEnum == TreeItemType.CourseInfo &&
                                       m.ExecuteTerm == item.EXECUTE_TERM &&
                                       m.CourseType == item.TEACH_TYPE&&
                                       m.WeekItems.Contains(param.Week) &&
                                       m.ViewObjectId.Equals(item.KC_COURSE_ID)
                                   ).ToList<PkConditionItem>().ForEach(lstAdd.Add);

                                }
                                CourseObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            }
                        }
                        lstAdd = new List<PkConditionItem>();
                        // Teacher conditions whose ViewObjectId is one of the collected teacher
                        // ids, with no exclusion.
                        conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Teacher && teacherIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                        TeacherObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                        lstAdd = new List<PkConditionItem>();
                        // Classroom conditions whose ViewObjectId is one of the collected
                        // classroom ids.
                        conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.ClassRoom && classRoomIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                        ClassRoomObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                        break;
                    // Classroom view: the class grid takes all collected classes, while the
                    // classroom grid leaves out the viewed room itself.
                    case ViewLevelEnum.ClassRoom:
                        {

                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Class && classIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);

                            ClassObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            lstAdd = new List<PkConditionItem>();

                            // Equals is called on each ClassRoom condition's ViewObjectId, so
                            // these conditions need a non-null id here.
                            var classRoomlist = conditionCollection.Where(m => m.ViewLevelEnum == TreeItemType.ClassRoom && !m.ViewObjectId.Equals(param.ViewObjectId) && classRoomIds.Contains(m.ViewObjectId)).ToList();
                            // The classroom grid is replaced only when something matched;
                            // otherwise it keeps the empty state from the start of the method.
                            if (classRoomlist != null && classRoomlist.Count > 0)
                            {
                                classRoomlist.ForEach(lstAdd.Add);

                                ClassRoomObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                            }
                            lstAdd = new List<PkConditionItem>();
                            teachClasslist = new List<PkTeachClass>();
                            if (prepareIds != null && prepareIds.Count > 0)
                            {

                                // Same teach-class resolution and course matching as in the class
                                // view.
                                prepareIds.ForEach(M => { var tc = CommonDataHelper.GetTeachClass(M); if (tc != null) teachClasslist.Add(tc); });

                                var courses = new List<PkConditionItem>();
                                if (teachClasslist.Count > 0)
                                {
                                    foreach (var item in teachClasslist)
                                    {
                                        conditionCollection.Where(m =>
                                                m.ViewLevelEnum == TreeItemType.CourseInfo &&
                                                m.ExecuteTerm == item.EXECUTE_TERM &&
                                                m.CourseType == item.TEACH_TYPE &&
                                                m.WeekItems.Contains(param.Week) &&
                                                m.ViewObjectId.Equals(item.KC_COURSE_ID)
                                            ).ToList<PkConditionItem>().ForEach(lstAdd.Add);

                                    }
                                    CourseObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                                }

                            }
                            lstAdd = new List<PkConditionItem>();
                            // Teacher grid with no exclusion, as in the class view.
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Teacher && teacherIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                            TeacherObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            break;
                        }
                    // Teacher view: mirrors the classroom view, but here the viewed teacher is
                    // left out of the teacher grid, and all collected classrooms are kept.
                    case ViewLevelEnum.Teacher:
                        {
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Class && classIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);

                            ClassObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            lstAdd = new List<PkConditionItem>();

                            // For example, with teacherIds [t1, t2] and ViewObjectId t1, only t2's
                            // conditions are listed.
                            conditionCollection.Where(m => m.ViewLevelEnum == TreeItemType.Teacher && !m.ViewObjectId.Equals(param.ViewObjectId)&&teacherIds.Contains(m.ViewObjectId)).ToList().ForEach(lstAdd.Add);

                            TeacherObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            lstAdd = new List<PkConditionItem>();

                            teachClasslist = new List<PkTeachClass>();
                            if (prepareIds != null && prepareIds.Count > 0)
                            {
                                // Same teach-class resolution and course matching as in the other
                                // views.
                                prepareIds.ForEach(M => { var tc = CommonDataHelper.GetTeachClass(M); if (tc != null) teachClasslist.Add(tc); });
                                var courses = new List<PkConditionItem>();
                                if (teachClasslist.Count > 0)
                                {

                                    foreach (var item in teachClasslist)
                                    {
                                        conditionCollection.Where(m =>
                                                m.ViewLevelEnum == TreeItemType.CourseInfo &&
                                                m.ExecuteTerm == item.EXECUTE_TERM &&
                                                m.CourseType == item.TEACH_TYPE &&
                                                m.WeekItems.Contains(param.Week) &&
                                                m.ViewObjectId.Equals(item.KC_COURSE_ID)
                                            ).ToList<PkConditionItem>().ForEach(lstAdd.Add);

                                    }
                                    CourseObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                                }
                            }

                            lstAdd = new List<PkConditionItem>();
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.ClassRoom && classRoomIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                            ClassRoomObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            break;
                        }
                    // Course view: the viewed object id is itself resolved as a teach class. The
                    // course grid is built only when it resolves, and conditions for that same
                    // KC_COURSE_ID are left out.
                    case ViewLevelEnum.CourseInfo:
                        {
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Class && classIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);

                            ClassObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            lstAdd = new List<PkConditionItem>();

                            var course = CommonDataHelper.GetTeachClass(param.ViewObjectId);

                            if (course != null)
                            {
                                teachClasslist = new List<PkTeachClass>();
                                if (prepareIds != null && prepareIds.Count > 0)
                                {
                                    prepareIds.ForEach(M => { var tc = CommonDataHelper.GetTeachClass(M); if (tc != null) teachClasslist.Add(tc); });

                                    var courses = new List<PkConditionItem>();
                                    if (teachClasslist.Count > 0)
                                    {


                                        foreach (var item in teachClasslist)
                                        {
                                            // Compared with the other views, one more clause drops
                                            // conditions whose ViewObjectId equals the viewed
                                            // teach class's KC_COURSE_ID. If both the viewed and
                                            // an entry's teach class share course K, K's
                                            // conditions are not listed.
                                            conditionCollection.Where(m =>
                                                    m.ViewLevelEnum == TreeItemType.CourseInfo &&
                                                    m.ExecuteTerm == item.EXECUTE_TERM &&
                                                    m.CourseType == item.TEACH_TYPE &&
                                                    m.WeekItems.Contains(param.Week) &&
                                                    m.ViewObjectId.Equals(item.KC_COURSE_ID) &&
                                                !m.ViewObjectId.Equals(course.KC_COURSE_ID)
                                                ).ToList<PkConditionItem>().ForEach(lstAdd.Add);

                                        }
                                        CourseObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);
                                    }

                                }
                            }
                            lstAdd = new List<PkConditionItem>();
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.Teacher && teacherIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                            TeacherObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            lstAdd = new List<PkConditionItem>();
                            conditionCollection.Where(item => item.ViewLevelEnum == TreeItemType.ClassRoom && classRoomIds.Contains(item.ViewObjectId)).ToList().ForEach(lstAdd.Add);
                            ClassRoomObject.PkConditionDataGrid = new ObservableCollection<PkConditionItem>(lstAdd);

                            break;
                        }
                    // Other view levels leave all four grids empty, so every tab below ends up
                    // hidden.
                    default: break;
                }

                //班级
                if (ClassObject != null && ClassObject.PkConditionDataGrid != null && ClassObject.PkConditionDataGrid.Count > 0 && classIds.Count > 0)
                {
                    ClassObject.Collection = new ObservableCollection<PKResultDissatisfyItemModel>();
                    // Items without a ViewObjectId are left out of the grouping and handled as a
                    // shared extra list below.
                    var resultGroup = ClassObject.PkConditionDataGrid.Where(M => M.ViewObjectId != null).GroupBy(M => M.ViewObjectId);
                    // When no item has an id, one row is made per collected class id. Each such
                    // row holds all id-less items and is named through
                    // CommonDataHelper.GetAdminClassName. The loop over the empty grouping below
                    // then adds nothing.
                    if (resultGroup == null || resultGroup.Count() <= 0)
                    {
                        foreach (var classItem in classIds)
                        {
                            var PKConditionItemModel = new PKResultDissatisfyItemModel();
                            PKConditionItemModel.CollectionItems = new ObservableCollection<PkResultItemModel>();
                            var result = new List<PkConditionItem>();
                            var Nulllist = ClassObject.PkConditionDataGrid.Where(M => M.ViewObjectId == null);
                            if (Nulllist != null)
                            {
                                Nulllist.ToList().ForEach(M => { result.Add(M); });
                            }
                            

                            result.ForEach(G => {
                                var modelItem = new PkResultItemModel();
                                modelItem.TeachingClassName = G.ViewObjectName;
                                modelItem.NotReason = G.Remark;
                                modelItem.PkConditionType = G.ConditionType;
                                PKConditionItemModel.CollectionItems.Add(modelItem);
                            });

                            PKConditionItemModel.ViewLevelName = CommonDataHelper.GetAdminClassName(classItem);
                            ClassObject.Collection.Add(PKConditionItemModel);
                        }
                    }

                    // One row per ViewObjectId, named after the first item of its group.
                    foreach (var itemG in resultGroup)
                    {
                        var PKConditionItemModel = new PKResultDissatisfyItemModel();
                        PKConditionItemModel.CollectionItems = new ObservableCollection<PkResultItemModel>();

                        var result = new List<PkConditionItem>();
                        // Keeps the first item for each Remark value, so Remark must be non-null
                        // for the Equals call. A group with remarks [r1, r1, r2] keeps two items.
                        itemG.ToList().ForEach(M => {
                            if (result.FirstOrDefault(P=>P.Remark.Equals(M.Remark))==null)
                            {
                                result.Add(M);
                            }
                            
                        });
                        // Every id-less item is appended to every group's row. With one such item,
                        // the [r1, r1, r2] group shows three entries.
                        var Nulllist = ClassObject.PkConditionDataGrid.Where(M => M.ViewObjectId == null);
                        if (Nulllist!=null)
                        {
                            Nulllist.ToList().ForEach(M => { result.Add(M); });
                        }
                        

                        result.ForEach(G => {
                            var modelItem = new PkResultItemModel();
                            modelItem.TeachingClassName = G.ViewObjectName;
                            modelItem.NotReason = G.Remark;
                            modelItem.PkConditionType = G.ConditionType;
                            PKConditionItemModel.CollectionItems.Add(modelItem);
                        });

                        PKConditionItemModel.ViewLevelName = itemG.First().ViewObjectName;
                        ClassObject.Collection.Add(PKConditionItemModel);
                    }

                    ClassObject.IsDisplay = true;
                }
                else
                {
                    ClassObject.IsDisplay = false;
                }

                //教室
                if (ClassRoomObject != null && ClassRoomObject.PkConditionDataGrid != null && ClassRoomObject.PkConditionDataGrid.Any() && classRoomIds.Count > 0)
                {
                    List<PKResultDissatisfyItemModel> resultClassRoom = new List<PKResultDissatisfyItemModel>();
                    foreach (var Room in ClassRoomObject.PkConditionDataGrid.GroupBy(M => M.ViewObjectId))
                    {
                        var sss = new PKResultDissatisfyItemModel();
                        var conditionItem = new List<PkResultItemModel>();

                        sss.ViewLevelName = Room.First().ViewObjectName;
                        // Items are subgrouped by level, and duplicate Remarks are dropped within
                        // each subgroup only. conditionItem keeps growing across subgroups, so the
                        // copy assigned after the last subgroup holds them all.
                        foreach (var item in Room.GroupBy(G => G.ViewLevelEnum))
                        {
                            var result = new List<PkConditionItem>();
                            item.ToList().ForEach(M => {
                                if (result.FirstOrDefault(R => R.Remark.Equals(M.Remark)) == null)
                                {
                                    result.Add(M);
                                }

                            });
                            result.ForEach(G => {
                                var modelItem = new PkResultItemModel();
                                modelItem.TeachingClassName = G.ViewObjectName;
                                modelItem.NotReason = G.Remark;
                                modelItem.PkConditionType = G.ConditionType;
                                conditionItem.Add(modelItem);
                            });
                            sss.CollectionItems = new ObservableCollection<PkResultItemModel>(conditionItem);
                        }
                        resultClassRoom.Add(sss);
                        
                    }
                    // A new collection is assigned rather than filled in place, so bindings see
                    // one replacement instead of many adds.
                    ClassRoomObject.Collection = new ObservableCollection<PKResultDissatisfyItemModel>(resultClassRoom);
                   
                    ClassRoomObject.IsDisplay = true;
                }
                else
                {
                    ClassRoomObject.IsDisplay = false;
                }

                //教师
                if (TeacherObject != null && TeacherObject.PkConditionDataGrid != null && TeacherObject.PkConditionDataGrid.Any() && teacherIds.Count > 0)
                {
                    List<PKResultDissatisfyItemModel> resultClassRoom = new List<PKResultDissatisfyItemModel>();
                    foreach (var teacher in TeacherObject.PkConditionDataGrid.GroupBy(M => M.ViewObjectId))
                    {
                        var sss = new PKResultDissatisfyItemModel();
                        var conditionItem = new List<PkResultItemModel>();

                        sss.ViewLevelName = teacher.First().ViewObjectName;
                        foreach (var item in teacher.GroupBy(G => G.ViewLevelEnum))
                        {
                            var result = new List<PkConditionItem>();
                            item.ToList().ForEach(M => {
                                if (result.FirstOrDefault(R => R.Remark.Equals(M.Remark)) == null)
                                {
                                    result.Add(M);
                                }

                            });
                            result.ForEach(G => {
                                var modelItem = new PkResultItemModel();
                                modelItem.TeachingClassName = G.ViewObjectName;
                                modelItem.NotReason = G.Remark;
                                modelItem.PkConditionType = G.ConditionType;
                                conditionItem.Add(modelItem);
                            });
                            sss.CollectionItems = new ObservableCollection<PkResultItemModel>(conditionItem);
                        }
                        resultClassRoom.Add(sss);

                    }
                    TeacherObject.Collection = new ObservableCollection<PKResultDissatisfyItemModel>(resultClassRoom);

                    TeacherObject.IsDisplay = true;
                }
                else
                {
                    TeacherObject.IsDisplay = false;
                }

                //课程
                if (CourseObject != null && CourseObject.PkConditionDataGrid != null && CourseObject.PkConditionDataGrid.Any() && courseIds.Count > 0)
                {
                    List<PKResultDissatisfyItemModel> resultClassRoom = new List<PKResultDissatisfyItemModel>();
                    foreach (var course in CourseObject.PkConditionDataGrid.GroupBy(M => M.ViewObjectId))
                    {
                        var sss = new PKResultDissatisfyItemModel();
                        var conditionItem = new List<PkResultItemModel>();

                        sss.ViewLevelName = course.First().ViewObjectName;
                        foreach (var item in course.GroupBy(G => G.ViewLevelEnum))
                        {
                            var result = new List<PkConditionItem>();
                            item.ToList().ForEach(M => {
                                if (result.FirstOrDefault(R => R.Remark.Equals(M.Remark)) == null)
                                {
                                    result.Add(M);
                                }

                            });
                            result.ForEach(G => {
                                var modelItem = new PkResultItemModel();
                                modelItem.TeachingClassName = G.ViewObjectName;
                                modelItem.NotReason = G.Remark;
                                modelItem.PkConditionType = G.ConditionType;
                                conditionItem.Add(modelItem);
                            });
                            sss.CollectionItems = new ObservableCollection<PkResultItemModel>(conditionItem);
                        }
                        resultClassRoom.Add(sss);
                    }
                    
                    CourseObject.Collection = new ObservableCollection<PKResultDissatisfyItemModel>(resultClassRoom);
                    CourseObject.IsDisplay = true;
                }
                else
                {
                    CourseObject.IsDisplay = false;
                }


                // The tab control hides only when all four tabs are hidden. Console output marks
                // which branch ran.
                if (!CourseObject.IsDisplay && !TeacherObject.IsDisplay && !ClassObject.IsDisplay&&!ClassRoomObject.IsDisplay)
                {
                    IsDispalyTabControl = false;
                    Console.WriteLine("不显示");
                }
                else
                {
                    Console.WriteLine("显示");
                    IsDispalyTabControl = true;
                    // The first visible tab in the order course, teacher, class, classroom is
                    // checked. With the course tab hidden and both the teacher and class tabs
                    // shown, the teacher tab is checked, and the other tabs' IsChecked values are
                    // left untouched.
                    if (CourseObject.IsDisplay)
                    {
                        CourseObject.IsChecked = true;
                    }
                    else if (TeacherObject.IsDisplay)
                    {
                        TeacherObject.IsChecked = true;
                    }
                    else if (ClassObject.IsDisplay)
                    {
                        ClassObject.IsChecked = true;
                    }
                    else if (ClassRoomObject.IsDisplay)
                    {
                        ClassRoomObject.IsChecked = true;
                    }


                }

            }));
        }

        /// <summary>
        /// Replaces ConditionItems through its setter, so a change notification is raised only for
        /// a different list instance.
        /// </summary>
        private void AddCondition(List <string> items)
        {

            this.ConditionItems = items;
        }

        /// <summary>
        /// MvvmLight's ViewModelBase.Cleanup unregisters this instance from its messenger, which
        /// defaults to Messenger.Default. That stops both handlers registered in the constructor.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
