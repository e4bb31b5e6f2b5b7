/*
 * Runs one manual scheduling grid. On the first load only, ViewLoad fixes the level, fills the
 * display, clean and lock choices and the weeks, and creates the tree, related-course and
 * not-scheduled child view models, which share ViewObject.ToKen. Choosing a node or a week calls
 * Search. Search copies the week, object and auto-copy setting into CommonConst and rebuilds the
 * cells (mItems), their marks and the child lists. Edits go through Run or Insert and finish with
 * Search. A drag holds its course in mDragItem from BeginDrag until Drop or CancelDrag, both of
 * which end in EndDrag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.PkCondition;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.Services;
using RenbeZo.ViewModels.Helper;
using RenbeZo.ViewModels.ViewObject;
using Schedule;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 手动排课课表（定位器按"班级""教室""教师""课程"各建一个）。级别由视图加载命令的参数（即定位器的键）给出，
    /// 树、关联课表、未排课程和课表格子都用 ViewObject.ToKen 收发消息。
    /// </summary>
    public partial class MainViewModel : ViewModelBase
    {
        private readonly IManualScheduleService mScheduleService;

        private ManualObject mViewObject = new ManualObject();

        /// <summary>
        /// 当前周课表的格子
        /// </summary>
        private List<CourseItemEntity> mItems = new List<CourseItemEntity>();

        /// <summary>
        /// 拿起（拖动中）的课，来自课表或未排课程列表
        /// </summary>
        private CourseItemEntity mDragItem;

        /// <summary>
        /// Non-null only while a drag image is shown. It keeps the adorner and the element whose
        /// adorner layer received it, so EndDrag can remove it from that same layer.
        /// </summary>
        private CourseMouseMoveObject mMouseMove;

        public ManualObject ViewObject
        {
            get { return mViewObject; }
            set
            {
                if (mViewObject == value) return;
                mViewObject = value;
                RaisePropertyChanged("ViewObject");
            }
        }

        /// <summary>
        /// None until ViewLoad sets ViewObject.ViewLevel, so level-filtered handlers skip an
        /// unloaded grid unless the value they compare is None.
        /// </summary>
        private ViewLevelEnum Level
        {
            get { return ViewObject.ViewLevel ?? ViewLevelEnum.None; }
        }

        public MainViewModel(IManualScheduleService scheduleService)
        {
            mScheduleService = scheduleService;
            RegisterCommand();
            // Shell 先于学期加载打开：学期加载后按学期重建周次；班级树不随 TermChanged 重建，在这里重建
            Messenger.Default.Register<string>(this, "TermSelected", o =>
            {
                // Weeks are rebuilt in every grid. Only the class grid reloads its tree, and only
                // once its tree exists.
                SearchWeekly();
                if (Level == ViewLevelEnum.Class && ViewObject.TreeVm != null) ViewObject.TreeVm.SearchTree();
            });
        }

        /// <summary>
        /// 周次：学期已加载时按学期和校历建（同时定 CommonConst.TotalWeek、CurWeek），选中当前周
        /// </summary>
        private void SearchWeekly()
        {
            // Without a cached term, or with no calendar for it, the weeks come from
            // CommonConst.TotalWeek alone; otherwise they follow the term and its calendar.
            var term = MemoryCacheHelper.Default.Get("term") as TermInfo;
            var calendar = term == null ? null : mScheduleService.SearchWeekCalendar(term.M_ID);
            ViewObject.Weeklys = calendar == null ? ScheduleHelper.ToWeekly(CommonConst.TotalWeek) : ScheduleHelper.ToWeekly(null, term, calendar);
            // Selects the week whose KeyId equals CommonConst.CurWeek, falling back to the first
            // week; an empty list leaves nothing selected.
            ViewObject.SelectedWeeklyInfo = ViewObject.Weeklys.FirstOrDefault(n => n.KeyId == CommonConst.CurWeek) ?? ViewObject.Weeklys.FirstOrDefault();
        }

        private void RegisterCommand()
        {
            // The level key arrives as the command parameter.
            ViewObject.ViewLoadCommand = new RelayCommand<string>(ViewLoad);
            ViewObject.WeeklySelectedCommand = new RelayCommand(Search);
            ViewObject.RefreshCurrentWeekCommand = new RelayCommand(Search);
            ViewObject.CleanWeekCommand = new RelayCommand(() => Run(() => mScheduleService.CleanWeekly(CommonConst.TermId, CommonConst.SelectWeek, ViewObject.ObjectId, Level, CommonConst.UserId)));
            // Both clear commands refresh through Run; CleanAllWeekly gets its default curWeek of
            // 0.
            ViewObject.CleanAllWeekCommand = new RelayCommand(() => Run(() => mScheduleService.CleanAllWeekly(CommonConst.TermId, ViewObject.ObjectId, Level, CommonConst.UserId)));
            ViewObject.ToolsCleanCommand = new RelayCommand(() =>
            {
                // With nothing selected nothing happens. KeyId 1 (clear all weeks) runs the
                // all-weeks command and any other key runs this week's; the keys are the indexes
                // assigned in ViewLoad.
                if (ViewObject.SelectedCleanItem == null) return;
                (ViewObject.SelectedCleanItem.KeyId == "1" ? ViewObject.CleanAllWeekCommand : ViewObject.CleanWeekCommand).Execute(null);
            });
            // 锁定下拉：0 锁定本周，1 锁定所有周，2 解锁本周，3 解锁所有周
            ViewObject.ToolsLockCommand = new RelayCommand(() =>
            {
                if (ViewObject.SelectedLockItem == null) return;
                // Example: key 3 gives isLock false (3 is not below 2) and 3 % 2 = 1, so all weeks
                // are unlocked; key 0 locks only the selected week.
                int key = int.Parse(ViewObject.SelectedLockItem.KeyId);
                bool isLock = key < 2;
                if (key % 2 == 0)
                    Run(() => mScheduleService.LockWeekly(CommonConst.TermId, CommonConst.SelectWeek, ViewObject.ObjectId, isLock, CommonConst.UserId, Level));
                else
                    Run(() => mScheduleService.LockAllWeekly(CommonConst.TermId, ViewObject.ObjectId, isLock, CommonConst.UserId, Level, 0));
            });
            // A single collection instance of the checked types goes to the main cell, the
            // not-scheduled list and the related grids.
            ViewObject.ToolsDisplayCommand = new RelayCommand(() =>
            {
                var displays = Displays();
                if (ViewObject.MainCell != null) ViewObject.MainCell.Displays = displays;
                ViewObject.NotScheduleVm.ViewObject.Displays = displays;
                ViewObject.CellMinisVm.SetDisplays(displays);
            });
            // If MainCell does not exist yet, it picks up the flag at the next Search, which
            // copies IsShortFor.
            ViewObject.ShortForCommand = new RelayCommand(() =>
            {
                ViewObject.IsShortFor = !ViewObject.IsShortFor;
                if (ViewObject.MainCell != null) ViewObject.MainCell.IsShortFor = ViewObject.IsShortFor;
            });
            ViewObject.ComboBoxSelectedCommand = new RelayCommand(() =>
            {
                if (ViewObject.ComboBoxSelectedItem != null)
                    ViewObject.TreeVm.SetSelectedItem(ViewObject.ComboBoxSelectedItem.KeyId, true);
            });
            ViewObject.CopyByWeekCommand = new RelayCommand(() =>
                Messenger.Default.Send(new List<object> { CommonConst.SelectWeek, Level, ViewObject.ObjectId }, MessengerTokenEnum.OpenCopySchoolView));
            ViewObject.UpdateUpResources = new RelayCommand(() => Messenger.Default.Send(Level, MessengerTokenEnum.OpenUpdateResources));
            // This only changes the view flag; Prepare copies it into CommonConst.IsAutoCopy at
            // the next Search or level switch.
            ViewObject.AutoCopyCommand = new RelayCommand<bool>(isAutoCopy => ViewObject.IsAutoCopy = isAutoCopy);
            // The condition panel receives the not-scheduled items and the list of cells built by
            // the last Search.
            ViewObject.ScheduleConditionCommand = new RelayCommand<bool>(isOpen =>
            {
                ViewObject.IsScheduleCondition = isOpen;
                Messenger.Default.Send(new PkConditionParamer
                {
                    IsOpen = isOpen,
                    ViewLevelEnum = Level,
                    ViewObjectId = ViewObject.ObjectId,
                    Week = CommonConst.SelectWeek,
                    NotArrangeCourseEntityItems = ViewObject.NotScheduleVm.ViewObject.ItemSource,
                    ArrangeCourseEntityItems = mItems
                }, MessengerTokenEnum.OpenPkConditionView);
            });
            // 收藏／取消收藏当前对象
            ViewObject.CollectionCommand = new RelayCommand(() =>
            {
                // An empty CollectionId means not collected, so the command inserts; otherwise it
                // deletes. IsCollection follows the outcome, and CollectionChanged is broadcast so
                // every grid, this one included, re-reads its state.
                string keyId;
                if (string.IsNullOrEmpty(ViewObject.CollectionId))
                {
                    if (CollectionService.Insert(Level, ViewObject.ObjectId, out keyId)) ViewObject.CollectionId = keyId;
                }
                else if (CollectionService.Delete(ViewObject.CollectionId))
                {
                    ViewObject.CollectionId = string.Empty;
                }
                ViewObject.IsCollection = !string.IsNullOrEmpty(ViewObject.CollectionId);
                Messenger.Default.Send(ViewObject.ObjectId, MessengerTokenEnum.CollectionChanged);
            });
            ViewObject.MouseEnterCommand = new RelayCommand(() => CommonConst.ThisMouseIsLocalityCourseGrid = true);
            ViewObject.MouseLeaveCommand = new RelayCommand(() => CommonConst.ThisMouseIsLocalityCourseGrid = false);
            ViewObject.MouseMoveCommand = new RelayCommand<object>(e => MouseMove(e as MouseEventArgs));
            // A right-click cancels a drag in progress.
            ViewObject.RightCommand = new RelayCommand(CancelDrag);
        }

        /// <summary>
        /// 视图加载：第一次时按级别键建树、关联课表和未排课程，之后再加载不重建
        /// </summary>
        private void ViewLoad(string levelKey)
        {
            // Any later load returns at once, so the level, the child view models and the message
            // registrations are created only once.
            if (ViewObject.ViewLevel != null) return;
            // 先取令牌再设级别，ViewLevel 赋值时把这个令牌记进 ViewLevelToKens
            string toKen = ViewObject.ToKen;
            // A key that cannot be parsed throws before the level is set.
            var viewLevel = (ViewLevelEnum)Enum.Parse(typeof(ViewLevelEnum), levelKey);
            ViewObject.ViewLevel = viewLevel;

            // The index gives the DisplayEnum value: 课程 0, 教师 1, 教室 2, 班级 3, all checked at the
            // start.
            ViewObject.Displays = new ObservableCollection<DisplayEntity>(new[] { "课程", "教师", "教室", "班级" }
                .Select((name, i) => new DisplayEntity { DisplayName = name, DisplayType = (DisplayEnum)i, IsCheck = true }));
            // The KeyIds are the string indexes "0" and "1" that ToolsCleanCommand tests.
            ViewObject.CleanSource = new ObservableCollection<KeyValueEntity>(new[] { "清空本周", "清空所有周" }
                .Select((name, i) => new KeyValueEntity { KeyId = i.ToString(), DisplayName = name }));
            // The KeyIds "0" to "3" are the keys that ToolsLockCommand decodes.
            ViewObject.LockSource = new ObservableCollection<KeyValueEntity>(new[] { "锁定本周", "锁定所有周", "解锁本周", "解锁所有周" }
                .Select((name, i) => new KeyValueEntity { KeyId = i.ToString(), DisplayName = name }));
            SearchWeekly();

            // Each child view model gets the grid token; the not-scheduled list gets the token
            // plus NotSchedule.
            ViewObject.TreeVm = new TreeViewModel(viewLevel, toKen);
            ViewObject.TreeVm.SelectedChangedEvent += TreeSelected;
            ViewObject.TreeVm.SearchCompleteEvent += items => ViewObject.ComboBoxSource = new ObservableCollection<KeyValueEntity>(items);
            ViewObject.CellMinisVm = new RelationCourseViewModel(viewLevel, toKen, CommonConst.SelectWeek, Displays().ToList());
            ViewObject.NotScheduleVm = new NotScheduleCourseViewModel(mScheduleService, viewLevel, toKen + "NotSchedule");
            ViewObject.NotScheduleVm.ViewObject.Displays = Displays();
            // Selecting an item in the not-scheduled list picks it up for dragging.
            ViewObject.NotScheduleVm.SelectedChangedEvent += BeginDrag;

            // Messages are registered after the children exist, then the tree loads. A jump
            // requested before this grid was loaded is replayed last.
            RegisterMessenger(toKen);
            ViewObject.TreeVm.SearchTree();
            if (sGoTo != null) GoTo(sGoTo);
        }

        private ObservableCollection<DisplayEnum> Displays()
        {
            // Only the checked types are returned, in list order.
            return new ObservableCollection<DisplayEnum>(ViewObject.Displays.Where(n => n.IsCheck).Select(n => n.DisplayType));
        }

        /// <summary>
        /// 树上选了对象
        /// </summary>
        private void TreeSelected(TreeItem item)
        {
            // The object and collection state are set before Search, which needs ObjectId; a null
            // collection lookup means not collected.
            ViewObject.SelectedTreeItem = item;
            ViewObject.ObjectId = item.ObjectId;
            ViewObject.CollectionIsEnabled = true;
            ViewObject.CollectionId = CollectionService.Search(Level, item.ObjectId) ?? string.Empty;
            ViewObject.IsCollection = !string.IsNullOrEmpty(ViewObject.CollectionId);
            Search();
        }

        /// <summary>
        /// 服务用的全局当前周、当前对象、顺排设置跟着本课表
        /// </summary>
        private void Prepare()
        {
            // Without a selected week, CommonConst.SelectWeek keeps its previous value; a null
            // object is stored as empty.
            if (ViewObject.SelectedWeeklyInfo != null) CommonConst.SelectWeek = ViewObject.SelectedWeeklyInfo.KeyId;
            CommonConst.SelectedObjectID = ViewObject.ObjectId ?? string.Empty;
            CommonConst.IsAutoCopy = ViewObject.IsAutoCopy;
        }

        /// <summary>
        /// 查询所选对象所选周的课表、未排课程，并把关联课表切到本周
        /// </summary>
        public void Search()
        {
            // Before ViewLoad, or before an object is chosen, there is nothing to query.
            if (ViewObject.ViewLevel == null || string.IsNullOrEmpty(ViewObject.ObjectId)) return;
            // Prepare runs first so the week read next, and the global values the services read,
            // belong to this grid.
            Prepare();
            string termId = CommonConst.TermId, objectId = ViewObject.ObjectId;
            int week = CommonConst.SelectWeek;
            // Any exception is logged and the remaining steps are skipped; IsBusy is reset in
            // every case.
            try
            {
                ViewObject.IsBusy = true;
                var calendar = mScheduleService.SearchWeekCalendar(termId);
                ViewObject.ScheduleLimitBans = mScheduleService.SearchScheduleLimitBan(termId, objectId, Level);
                var courses = mScheduleService.SearchCourse(termId, week, objectId, Level).ToList();
                mItems = ScheduleHelper.ToCourseItemEntity(courses, mScheduleService.SearchWeekCalendarBan(termId), calendar, CommonConst.UserId, ViewObject.ScheduleLimitBans, Level, objectId).ToList();
                // Conflict reasons come from all the fetched courses. Invalid marks come only from
                // this object's own courses and only for the selected week.
                ScheduleHelper.RefreshConflict(mItems, mScheduleService.SearchReasons(courses, Level, objectId, true));
                var own = courses.Where(n => ScheduleHelper.ViewLevelObject(Level, objectId, n)).ToList();
                ScheduleHelper.CourseItemEntityRefresh(mItems, mScheduleService.SearchInvalid(own, objectId).Where(n => n.Week == week), true);
                // Every cell is stamped with the queried week.
                mItems.ForEach(n => n.WeekId = week);

                // The course entity and the display cell both carry the object and level.
                // MainToKen is what the cells use to address the token handlers of this grid.
                var courseEntity = ScheduleHelper.ToCourseEntity(mItems, calendar);
                courseEntity.ObjectId = objectId;
                courseEntity.ViewLevel = Level;
                ViewObject.CourseSource = courseEntity;
                var cell = ScheduleHelper.ToCellObject(courseEntity, calendar);
                cell.ObjectID = objectId;
                cell.ViewLevel = Level;
                cell.ObjectName = ViewObject.SelectedTreeItem == null ? string.Empty : ViewObject.SelectedTreeItem.Display;
                cell.MainToKen = ViewObject.ToKen;
                cell.Displays = Displays();
                cell.IsShortFor = ViewObject.IsShortFor;
                ViewObject.MainCell = cell;

                // The not-scheduled list is queried for this object and week. The related grids
                // are moved to this week, and their object ids are rebuilt from the cells.
                ViewObject.NotScheduleVm.Search(objectId, week);
                ViewObject.CellMinisVm.SetWeek(week);
                ViewObject.CellMinisVm.ClearObjectIds();
                ViewObject.CellMinisVm.SetObjectIds(ScheduleHelper.ToObjectIds(mItems));
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "查询课表失败", ex);
            }
            finally
            {
                ViewObject.IsBusy = false;
            }
        }

        /// <summary>
        /// 执行一个改课表的服务方法后刷新课表
        /// </summary>
        private void Run(Func<bool> action)
        {
            // A false result or an exception is only logged; Search runs in every case so the grid
            // is re-read after any attempt.
            try
            {
                if (!action())
                    Log.SaveAs(GetType(), "课表操作未成功");
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "课表操作失败", ex);
            }
            Search();
        }

        #region 拖动排课

        /// <summary>
        /// 拿起一门课（课表里自己的课或未排列表里的课），把它在本周各格的冲突原因标到格子上
        /// </summary>
        public void BeginDrag(CourseItemEntity entity)
        {
            // Empty, occupied, view-locked or system-locked cells cannot be picked up.
            if (entity == null || !entity.IsExistsCourse || entity.IsOccupy || entity.ViewLock || entity.SysLock) return;
            // The course is held even if the reason lookup below fails; the failure is then logged
            // and the cells get no new reasons.
            mDragItem = entity;
            CommonConst.IsDraging = true;
            try
            {
                // Reasons are computed from the week's data returned by GetThisWeekAllData
                // together with the current cells.
                var courses = mScheduleService.GetThisWeekAllData(CommonConst.TermId, CommonConst.SelectWeek, false);
                var reasons = mScheduleService.SearchReasons(CommonConst.TermId, CommonConst.SelectWeek, ViewObject.ObjectId, Level, entity, courses, mItems);
                ScheduleHelper.CourseItemEntityRefresh(mItems, reasons, false, true, false, true, entity);
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "查询拖动冲突失败", ex);
            }
        }

        /// <summary>
        /// 把拿起的课放进格子：禁排、占用、限排或有冲突原因的格子不保存，原因留在格子上，课还拿在手里
        /// </summary>
        public bool Drop(CourseItemEntity target)
        {
            var drag = mDragItem;
            if (drag == null || target == null) return false;
            // && binds tighter than ||, so the same-position test applies only to a course from
            // the grid. Dropping a grid course on itself or its own position just ends the drag. A
            // course from the not-scheduled list can still be dropped on a matching cell.
            if (drag == target || drag.IsSameLattice(target) && mItems.Contains(drag))
            {
                EndDrag();
                return false;
            }
            // Returns without EndDrag, so the course stays held and the reasons stay visible;
            // another click can drop it elsewhere, and a right-click cancels.
            if (target.IsForbidSchedule || target.IsOccupy || target.IsLimitBan || target.ClashReason != null && target.ClashReason.Count > 0)
                return false;
            bool result;
            // A held grid course is moved with ChangedCourse. A course from the list is inserted
            // into a clone of the target whose only course is the dragged item's first course.
            if (mItems.Contains(drag))
            {
                result = mScheduleService.ChangedCourse(drag, target, CommonConst.IsAutoCopy, CommonConst.TermId, CommonConst.UserId, ViewObject.ObjectId, Level);
            }
            else
            {
                var cell = target.Clone();
                cell.Courses = new List<CourseInfo> { drag.Courses.First() };
                result = Insert(new AssignCourse { CourseItemEntity = cell, SrcItemEntity = drag, ThisSelectWeek = CommonConst.SelectWeek, ViewLevel = Level, Token = ViewObject.ToKen });
            }
            // The drag ends and the grid refreshes whether or not the save succeeded.
            EndDrag();
            return result;
        }

        /// <summary>
        /// 放下或取消拿起的课，刷新课表
        /// </summary>
        private void EndDrag()
        {
            mDragItem = null;
            CommonConst.IsDraging = false;
            if (mMouseMove != null)
            {
                // The adorner is removed from the layer of the element it was added to; if no
                // layer is found, only the reference is dropped.
                var layer = AdornerLayer.GetAdornerLayer(mMouseMove.Source);
                if (layer != null) layer.Remove(mMouseMove.MouseMoveDom);
                mMouseMove = null;
            }
            // Search rebuilds the cells, which also clears the marks added during the drag.
            Search();
        }

        private void CancelDrag()
        {
            // Does nothing when nothing is held, which avoids a needless re-query.
            if (mDragItem != null) EndDrag();
        }

        /// <summary>
        /// 按住左键移动：在课程格子上开始拖动，拖动中影像跟着鼠标
        /// </summary>
        private void MouseMove(MouseEventArgs e)
        {
            if (e == null) return;
            // A drag starts only with the left button down, no drag image and nothing held. The
            // visual tree is walked up from the element under the mouse to the nearest CourseItem,
            // and if none is found there is no drag.
            if (mMouseMove == null && mDragItem == null && e.LeftButton == MouseButtonState.Pressed)
            {
                var d = e.OriginalSource as DependencyObject;
                while (d != null && !(d is CourseItem)) d = VisualTreeHelper.GetParent(d);
                var item = d as CourseItem;
                if (item == null) return;
                // BeginDrag may refuse the cell and leave mDragItem null, in which case no image
                // is created.
                BeginDrag(item.ItemsSource);
                var window = Window.GetWindow(item);
                var root = window == null ? null : window.Content as UIElement;
                // With no window content or no adorner layer, the course stays held without an
                // image, and clicking a cell can still drop it.
                var layer = mDragItem == null || root == null ? null : AdornerLayer.GetAdornerLayer(root);
                if (layer == null) return;
                mMouseMove = new CourseMouseMoveObject { Source = root, MouseMoveDom = new DragAdorner(root, item), IsDragDrop = true };
                layer.Add(mMouseMove.MouseMoveDom);
            }
            // On each move the image is placed at the mouse position relative to the window
            // content.
            if (mMouseMove != null) mMouseMove.MouseMoveDom.SetPosition(e.GetPosition(mMouseMove.Source));
        }

        #endregion

        #region 排课、换课

        /// <summary>
        /// 把课排进格子（格子的第一门课放到格子的节次）
        /// </summary>
        public bool Insert(AssignCourse assignCourse)
        {
            // The cell must hold at least one course, because First throws otherwise. That course
            // takes the cell's day, section and time type before it is sent.
            var cell = assignCourse.CourseItemEntity;
            var course = cell.Courses.First();
            course.WeekDay = cell.WeekDay;
            course.Section = cell.Section;
            course.TimeType = cell.TimeType;
            assignCourse.CourseInfo = course;
            // result stays false if InsertCourse throws, so a failure always returns false.
            bool result = false;
            var resultData = new List<CourseInfo>();
            try
            {
                mScheduleService.InsertCourse(assignCourse, CommonConst.IsAutoCopy, CommonConst.TermId, CommonConst.UserId, ViewObject.ObjectId, Level, out result, ref resultData);
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "排课失败", ex);
            }
            return result;
        }

        /// <summary>
        /// 打开安排／更换课程窗口，候选为未排课程
        /// </summary>
        private void OpenAssignCourse(CourseItemEntity entity, bool isChangeCourse)
        {
            // The candidates are a snapshot of the not-scheduled items, and a null source becomes
            // an empty list. For a change, TargEntity is a clone of the cell taken at this moment.
            var notSchedule = ViewObject.NotScheduleVm.ViewObject.ItemSource;
            Messenger.Default.Send(new AssignCourse
            {
                CourseItemEntity = entity,
                TargEntity = isChangeCourse ? entity.Clone() : null,
                IsChangeCourse = isChangeCourse,
                NotSchduleCourse = notSchedule == null ? new List<CourseItemEntity>() : notSchedule.ToList(),
                Token = ViewObject.ToKen,
                ViewLevel = Level,
                ThisSelectWeek = CommonConst.SelectWeek
            }, MessengerTokenEnum.OpenAssignCourseView);
        }

        /// <summary>
        /// 安排／更换课程窗口选定了课
        /// </summary>
        private void AssignCourseCompleted(AssignCourse assignCourse)
        {
            // The outcome is written back to IsChangeCourseSuccess on the same AssignCourse
            // object.
            if (!assignCourse.IsChangeCourse)
            {
                assignCourse.IsChangeCourseSuccess = Insert(assignCourse);
            }
            else
            {
                // A change moves the first course to the cell's day, section and time type.
                // UpdateAndAssignCourse then gets the cell and the clone made in OpenAssignCourse,
                // and an exception counts as failure.
                var cell = assignCourse.CourseItemEntity;
                var course = cell.Courses.First();
                course.WeekDay = cell.WeekDay;
                course.Section = cell.Section;
                course.TimeType = cell.TimeType;
                bool result = false;
                try
                {
                    mScheduleService.UpdateAndAssignCourse(cell, assignCourse.TargEntity, CommonConst.IsAutoCopy, CommonConst.TermId, CommonConst.UserId, ViewObject.ObjectId, Level, out result);
                }
                catch (Exception ex)
                {
                    Log.SaveAs(GetType(), "更换课程失败", ex);
                }
                assignCourse.IsChangeCourseSuccess = result;
            }
            // The grid is refreshed in both branches, whatever the outcome.
            Search();
        }

        #endregion
    }
}
