/*
 * Builds the related-timetable panel for one view: from the selected teacher, class and classroom
 * ids it builds one timetable cell per object and publishes them through ViewObject.CellObjects.
 * The cells cover two object kinds, chosen by ViewLevel: Class gives teachers and classrooms,
 * ClassRoom gives teachers and classes, Teacher gives classes and classrooms, and None gives
 * teachers and classrooms. Messenger handlers keyed by ViewObject.ToKen, plus the shared
 * "LocalChange" message, store the last selected ids, weekday and knob in fields, then rerun
 * SearchCell on background tasks. When no ids are selected, SearchNullCell switches to two list
 * boxes filled from the ObjectIds scope, and the top and bottom commands then load a single picked
 * object's cell. The three SearchCellBy methods share one pipeline: build course items, mark
 * conflicts and invalid reasons for the current week, flag the selected slot, and turn the result
 * into a titled CellObject.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.ViewModels.Helper;
using RenbeZo.Services;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.View;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.ViewObject;

using Schedule.EventArgs;
using System.Threading;
using System.Threading.Tasks;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 关联课程布局模型
    /// </summary>
    public class RelationCourseViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned in the constructor and used by all three SearchCellBy methods for
        /// invalid-reason checks and lesson counts. The classroom search gets its first reasons
        /// from ManualScheduleService.Instance, and the class search creates a new service instance
        /// for them.
        /// </summary>
        private IManualScheduleService mScheduleService;
        /// <summary>
        /// 关联课程发生改变之前：选中的周一至周五
        /// </summary>
        private int mSelectedWeekDay;
        /// <summary>
        /// 关联课程发生改变之前：选中的旋钮
        /// </summary>
        private int mSelectedKnob;

        /// <summary>
        /// Display options that every newly built CellObject receives; SetDisplays replaces this
        /// collection and pushes it to the cells that already exist.
        /// </summary>
        private ObservableCollection<DisplayEnum> mDisplays;

        /// <summary>
        /// Created inline so the constructor can set ViewLevel, ToKen and Week on it before the
        /// messenger registration reads the token.
        /// </summary>
        private RelationCourseObject mViewObject = new RelationCourseObject();
        /// <summary>
        /// 临时存储，用于保存改变之前的数据
        /// </summary>
        private List<string> mClassId = new List<string>();
        /// <summary>
        /// Holds the teacher ids from the last SelectedChanged message; the LocalChange and
        /// GetRelationCourse handlers and the parameterless SearchCell replay these lists. Any of
        /// the three lists can become null after a message with null ids, and SearchCell treats
        /// null the same as empty.
        /// </summary>
        private List<string> mTeacherIds = new List<string>();
        private List<string> mClassRoomIds = new List<string>();
        /// <summary>
        /// The setter skips assigning the same reference, so no PropertyChanged is raised for it.
        /// The searches change properties on this one object rather than replacing it.
        /// </summary>
        public RelationCourseObject ViewObject
        {
            get
            {
                return mViewObject;
            }
            set
            {
                if (mViewObject == value)
                {
                    return;
                }

                mViewObject = value;

                RaisePropertyChanged("ViewObject");
            }
        }

        /// <summary>
        /// 根据对象ID查找格子
        /// </summary>
        /// <param name="objid"></param>
        /// <returns></returns>
        public CellObject SearachCellObjectBy(string objid)
        {
            // Returns null while no result cells have been built; otherwise it returns the first
            // cell whose ObjectID equals objid, or null if none matches.
            if (this.ViewObject.CellObjects == null)
            {
                return null;
            }

            return this.ViewObject.CellObjects.Where(c => c.ObjectID == objid).FirstOrDefault();
        }

        /// <summary>
        /// 获取班级课表、或者教室课表
        /// </summary>
        /// <param name="viewLevel">视图层级</param>
        /// <param name="toKan">每个界面元素都有自己独立的token</param>
        public RelationCourseViewModel(ViewLevelEnum? viewLevel, string toKan, int week, List<DisplayEnum> displays)
        {
            // A null view level makes SearchCell and both selection handlers return at once, so
            // such an instance never shows cells.
            ViewObject.ViewLevel = viewLevel;
            // Must be set before RegisterMessenger, because every message token used there is
            // built from ToKen.
            ViewObject.ToKen = toKan;

            #region 设置显示内容
            // The display list is copied into a new ObservableCollection, so later changes to the
            // caller's list do not reach the cells; displays must not be null.
            mDisplays = new ObservableCollection<DisplayEnum>();

            displays.ForEach(n =>
            {
                mDisplays.Add(n);
            });
            #endregion

            //初始值容错
            ViewObject.Week = week;

            // Registration reads ViewObject.ToKen, which is why it comes after the assignments
            // above.
            RegisterMessenger();

            mScheduleService = new ManualScheduleService();

            // Wires the top and bottom list-selection commands to TopSelectedChanged and
            // BottomSelectedChanged.
            RegisterEvent();
        }

        #region 方法
        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            ViewObject.TopSelectChanged = new RelayCommand(TopSelectedChanged);

            ViewObject.BottomSelectChanged = new RelayCommand(BottomSelectedChanged);
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        private void RegisterMessenger()
        {
            // Drops any existing registrations of this instance before adding the three handlers,
            // so each handler is registered only once.
            Messenger.Default.Unregister(this);
            // Handles a cell selection for this token. It stores copies of the id lists plus the
            // weekday and knob, then starts SearchCell with the message's Guid. Only this path
            // passes a guid, so only this path is subject to the duplicate-click check inside
            // SearchCell.
            Messenger.Default.Register<SellSelectedChangedEventArgs>(this, ViewObject.ToKen + "SelectedChanged", ((SellSelectedChangedEventArgs O) =>
            {
                //更新选中的周几
                mClassId = O.ClassId == null ? null : O.ClassId.ToList();
                // ToList takes a snapshot, so later changes to the message's collections do not
                // alter the stored ids.
                mTeacherIds = O.TeacherId == null ? null : O.TeacherId.ToList();
                mClassRoomIds = O.ClassRoomId == null ? null : O.ClassRoomId.ToList();

                // The weekday and knob are read by each SearchCellBy method to mark the matching
                // lesson slot as IsSync.
                mSelectedWeekDay = O.SelectedWeekDay;
                mSelectedKnob = O.SelectedKnob;

                //更新选中课程的状态
                Task.Factory.StartNew(async () =>
                {
                    // StartNew with an async lambda returns at the first await, so the handler
                    // does not wait for the search; SearchCell logs its own exceptions.
                    await this.SearchCell(O.TeacherId, O.ClassId, O.ClassRoomId, O.Guid);
                });

            }));

            // This token is not prefixed with ToKen, so every registered instance receives it and
            // reruns with its stored ids. No guid is passed, so the three-second click check does
            // not skip this refresh.
            Messenger.Default.Register<object>(this, "LocalChange", (M) =>
            {
                Task.Factory.StartNew(async () =>
                {
                    await SearchCell(mTeacherIds, mClassId, mClassRoomIds);
                });

            });

            // Only the weekday and knob change here; the previously stored ids are reused, so the
            // same objects are rebuilt with a different slot highlighted.
            Messenger.Default.Register<SellSelectedChangedEventArgs>(this, this.ViewObject.ToKen + MessengerTokenEnum.GetRelationCourse, o =>
            {
                //更新选中的周几
                mSelectedWeekDay = o.SelectedWeekDay;
                mSelectedKnob = o.SelectedKnob;

                // The Task is created and then started; its async body runs in the background and
                // is not awaited.
                new Task(async () =>
                {
                    await SearchCell(mTeacherIds, mClassId, mClassRoomIds);
                }).Start();
            });
        }

        /// <summary>
        /// 定时更新关联课程
        /// </summary>
        public async void SearchCell()
        {
            // This async void entry point replays the stored ids. Callers cannot await it, and
            // errors are logged inside the Task-returning overload.
            await SearchCell(mTeacherIds, mClassId, mClassRoomIds);
        }

        /// <summary>
        /// 绑定视图数据
        /// </summary>
        public async Task SearchCell(IEnumerable<string> teacherIds, IEnumerable<string> classIds, IEnumerable<string> classRoomIds, string guid = null)
        {
            // No view level means there is no defined pairing of object kinds, so nothing is
            // built.
            if (!ViewObject.ViewLevel.HasValue)
            {
                return;
            }

            // When all three id sets are null or empty, the panel falls back to list mode. For
            // example, TeacherId null, ClassId empty and ClassRoomId empty lead to SearchNullCell
            // and no result cells.
            if ((teacherIds == null || teacherIds.Count() == 0)
                 && (classIds == null || classIds.Count() == 0)
                 && (classRoomIds == null || classRoomIds.Count() == 0))
            {
                SearchNullCell();
                return;
            }

            try
            {
                // Cells are collected into a local collection and assigned in one step at the end,
                // so the view never sees a half-filled set.
                var cellObjects = new ObservableCollection<CellObject>();

                // An async lambda inside new Task<Task> produces an outer task that finishes at
                // its first await. Unwrap below waits for the inner task, so the await completes
                // only after CellObjects is assigned, and exceptions from the inner body reach the
                // catch.
                var task = new Task<Task>(async () =>
                {
                    // The three-second wait happens before the guid check, so any newer selection
                    // made during the wait can supersede this run.
                    Thread.Sleep(3000);

                    // A guid comes only from SelectedChanged. If CommonConst.ThisSelectDom no
                    // longer equals the guid this run carries, the run exits and leaves
                    // CellObjects and the visibility flags unchanged.
                    if (!string.IsNullOrEmpty(guid))
                    {
                        //防止同时点击两次，直接退出
                        if (CommonConst.ThisSelectDom != guid)
                        {
                            return;
                        }
                    }

                    // Switches the panel from list mode to result mode the first time results are
                    // built.
                    if (!ViewObject.CellResultVisible)
                    {
                        ViewObject.CellResultVisible = true;
                        ViewObject.LevelVisible = false;
                    }

                    // A snapshot of all courses is passed to every search as choooseCourses for
                    // the invalid-reason checks.
                    var choooseCourses = CommonDataHelper.Courses.ToList();

                    // The level decides which two kinds are built and in what order they are
                    // added. For example, Class adds all teacher cells first, then all classroom
                    // cells; ClassRoom adds teachers, then classes.
                    switch (ViewObject.ViewLevel)
                    {
                        case ViewLevelEnum.Class:
                            {
                                // Each SearchCellBy method returns null for empty ids or on
                                // failure, so every result is null-checked before its cells are
                                // added.
                                var teachers = await SearchCellByTeacherIds(teacherIds, choooseCourses);
                                if (teachers != null)
                                {
                                    teachers.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                                // Class ids are ignored at the Class level, because the panel
                                // shows only the other two kinds.
                                var classRooms = await SearchCellByClassRoomIds(classRoomIds, choooseCourses);
                                if (classRooms != null)
                                {
                                    classRooms.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                            }
                            break;
                        case ViewLevelEnum.ClassRoom:
                            {
                                var teachers = await SearchCellByTeacherIds(teacherIds, choooseCourses);
                                if (teachers != null)
                                {
                                    teachers.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                                // At the ClassRoom level the stored classroom ids are ignored, and
                                // classes replace them as the second kind.
                                var adminClasses = await SearchCellByClassId(classIds, choooseCourses);
                                if (adminClasses != null)
                                {
                                    adminClasses.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                            }
                            break;
                        case ViewLevelEnum.Teacher:
                            {
                                // At the Teacher level the teacher ids are ignored, and the panel
                                // builds classes first, then classrooms.
                                var adminClasses = await SearchCellByClassId(classIds, choooseCourses);
                                if (adminClasses != null)
                                {
                                    adminClasses.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                                var classRooms = await SearchCellByClassRoomIds(classRoomIds, choooseCourses);
                                if (classRooms != null)
                                {
                                    classRooms.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });

                                }
                            }
                            break;
                        case ViewLevelEnum.None:
                            {
                                // The None level uses the same teacher-then-classroom order as the
                                // Class level.
                                var teachers = await SearchCellByTeacherIds(teacherIds, choooseCourses);
                                if (teachers != null)
                                {
                                    teachers.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                                var classRooms = await SearchCellByClassRoomIds(classRoomIds, choooseCourses);
                                if (classRooms != null)
                                {
                                    classRooms.ToList().ForEach(n =>
                                    {
                                        cellObjects.Add(n);
                                    });
                                }
                            }
                            break;
                    }

                    // Only the local snapshot is cleared; the shared CommonDataHelper.Courses
                    // collection is not touched.
                    choooseCourses.Clear();
                    choooseCourses = null;

                    // Replacing the whole collection lets bindings see the new set in one change.
                    ViewObject.CellObjects = cellObjects;
                });
                task.Start();
                await task.Unwrap();
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the previous CellObjects stay on screen.
                Log.SaveAs(typeof(RelationCourseViewModel), "查询关联课表异常", ex);
            }
        }

        /// <summary>
        /// 点击空白格子或首次加载
        /// </summary>
        private void SearchNullCell()
        {
            // Without a scope there is nothing to list, so the view is left as it is.
            if (ViewObject.ObjectIds == null)
            {
                return;
            }

            #region 重新构建视图对象

            // Fresh placeholder cells start hidden and not jumpable; a pick in the matching list
            // box later makes them visible.
            ViewObject.TopCellObject = new CellObject();
            ViewObject.BottomCellObject = new CellObject();
            ViewObject.TopCellObject.CanJump = false;
            ViewObject.BottomCellObject.CanJump = false;
            ViewObject.TopCellObject.Visible = false;
            ViewObject.BottomCellObject.Visible = false;

            // Each placeholder's ViewLevel must match the list below it, because the selection
            // handlers derive the name prefix from it. At the Class level the top placeholder is
            // Teacher and the bottom one is ClassRoom.
            switch (ViewObject.ViewLevel)
            {
                case ViewLevelEnum.Class:
                    //班 支持教室与教师
                    ViewObject.TopCellObject.ObjectName = "所有教师";
                    ViewObject.TopCellObject.ViewLevel = ViewLevelEnum.Teacher;

                    ViewObject.BottomCellObject.ObjectName = "所有教室";
                    ViewObject.BottomCellObject.ViewLevel = ViewLevelEnum.ClassRoom;
                    break;
                case ViewLevelEnum.ClassRoom:
                    //室 支持班级与教师
                    ViewObject.TopCellObject.ObjectName = "所有班级";
                    ViewObject.TopCellObject.ViewLevel = ViewLevelEnum.Class;

                    ViewObject.BottomCellObject.ObjectName = "所有教师";
                    ViewObject.BottomCellObject.ViewLevel = ViewLevelEnum.Teacher;
                    break;
                case ViewLevelEnum.Teacher:
                    //师 支持班级与教室
                    ViewObject.TopCellObject.ObjectName = "所有班级";
                    ViewObject.TopCellObject.ViewLevel = ViewLevelEnum.Class;

                    ViewObject.BottomCellObject.ObjectName = "所有教室";
                    ViewObject.BottomCellObject.ViewLevel = ViewLevelEnum.ClassRoom;
                    break;
                case ViewLevelEnum.None:
                    //无 支持教室与教师
                    ViewObject.TopCellObject.ObjectName = "所有教室";
                    ViewObject.TopCellObject.ViewLevel = ViewLevelEnum.ClassRoom;

                    ViewObject.BottomCellObject.ObjectName = "所有教师";
                    ViewObject.BottomCellObject.ViewLevel = ViewLevelEnum.Teacher;
                    break;
            }

            // List mode hides the result cells, shows the level area, and shows both list boxes
            // instead of the single cells.
            ViewObject.CellResultVisible = false;
            ViewObject.LevelVisible = true;
            ViewObject.TopListBoxVisible = true;
            ViewObject.TopCellVisible = false;
            ViewObject.BottomListBoxVisible = true;
            ViewObject.BottomCellVisible = false;
            #endregion

            try
            {
                // The lists are filled on a thread-pool thread; the try here surrounds only the
                // queuing call.
                ThreadPool.QueueUserWorkItem((object o) =>
                {
                    #region 绑定数据
                    // The top and bottom sources use the same pairing as the placeholders above,
                    // so the top list always holds the kind of object the top placeholder names.
                    switch (ViewObject.ViewLevel)
                    {
                        case ViewLevelEnum.Class:
                            //班跟教师
                            ViewObject.CellListBoxTopSource = SearchTeacherAll();
                            //班跟教室
                            ViewObject.CellListBoxBottomSource = SearchClassRoomAll();
                            break;

                        case ViewLevelEnum.ClassRoom:
                            //教室跟班
                            ViewObject.CellListBoxTopSource = SearchClassAll();
                            //教室跟教师
                            ViewObject.CellListBoxBottomSource = SearchTeacherAll();
                            break;

                        case ViewLevelEnum.Teacher:
                            //教师跟班
                            ViewObject.CellListBoxTopSource = SearchClassAll();
                            //教师跟教室
                            ViewObject.CellListBoxBottomSource = SearchClassRoomAll();
                            break;

                        case ViewLevelEnum.None:
                            //无视图，所有教室
                            ViewObject.CellListBoxTopSource = SearchClassRoomAll();

                            //无视图，所有教师
                            ViewObject.CellListBoxBottomSource = SearchTeacherAll();
                            break;
                    }
                    #endregion

                    #region 展示数据集合
                    // Each Show flag is true only when its list has at least one entry. For
                    // example, if ObjectIds holds only teacher ids at the Class level, TopShow is
                    // true and BottomShow is false.
                    ViewObject.TopShow = !(ViewObject.CellListBoxTopSource == null || ViewObject.CellListBoxTopSource.Count == 0);
                    ViewObject.BottomShow = !(ViewObject.CellListBoxBottomSource == null || ViewObject.CellListBoxBottomSource.Count == 0);
                    #endregion
                });
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "【点击空白格子或首次加载】方法异常###358！#异常信息：" + ex, null);
            }
        }

        /// <summary>
        /// 所有教师
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<KeyValueEntity> SearchTeacherAll()
        {
            // When the teacher dictionary is null, this logs the problem and returns an empty
            // collection rather than null.
            var teachers = new ObservableCollection<KeyValueEntity>();

            if (CommonDataHelper.DicTeachers == null)
            {
                Log.SaveAs(GetType(), "异常：所有教师数据(带索引)，包括逻辑删除、没有组织机构数据.数据为null！行：311", null);
                return teachers;
            }
            var ts = CommonDataHelper.DicTeachers.Select(n => n.Value);
            if (ts != null)
            {
                // Keeps only the teachers whose KeyId is in ObjectIds, in dictionary order. For
                // example, scope {t1,t3} and dictionary t1,t2,t3 give t1 and t3. ObjectIds must be
                // non-null; SearchNullCell checks this first.
                ts = ts.ToList().FindAll(n => ViewObject.ObjectIds.Contains(n.KeyId));
                foreach (var item in ts)
                {
                    teachers.Add(new KeyValueEntity() { DisplayName = item.Name, KeyId = item.KeyId });
                }
            }
            else
            {
                Log.SaveAs(GetType(), "异常：所有教师数据(带索引)，包括逻辑删除、没有组织机构数据。对象Value值为空！行325", null);
            }
            return teachers;
        }

        /// <summary>
        /// 所有教室
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<KeyValueEntity> SearchClassRoomAll()
        {
            // A missing classroom dictionary becomes an empty list, so the loop adds nothing and
            // an empty collection is returned.
            var classrooms = CommonDataHelper.DicClassRoom != null
                ? CommonDataHelper.DicClassRoom.Select(n => n.Value)
                : new List<ClassRoomInfo>();

            var classRoomsDic = new ObservableCollection<KeyValueEntity>();
            foreach (var item in classrooms)
            {
                // Classrooms are matched on KeyId against the scope, just as teachers are.
                if (ViewObject.ObjectIds.Contains(item.KeyId))
                {
                    classRoomsDic.Add(new KeyValueEntity() { DisplayName = item.Name, KeyId = item.KeyId });
                }
            }

            return classRoomsDic;
        }

        /// <summary>
        /// 所有班级
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<KeyValueEntity> SearchClassAll()
        {
            // A null class dictionary yields an empty collection without logging.
            if (CommonDataHelper.DicAdminClass == null)
            {
                return new ObservableCollection<KeyValueEntity>();
            }
            var adminClass = CommonDataHelper.DicAdminClass.Select(n => n.Value);

            var adminClassDic = new ObservableCollection<KeyValueEntity>();
            foreach (var item in adminClass)
            {
                // Classes are matched on Id, not KeyId.
                if (ViewObject.ObjectIds.Contains(item.Id))
                {
                    adminClassDic.Add(new KeyValueEntity() { DisplayName = item.Name, KeyId = item.Id });
                }
            }

            return adminClassDic;
        }

        /// <summary>
        /// 顶部控件选中的项目改变(编辑页面)
        /// </summary>
        private async void TopSelectedChanged()
        {
            // Both a view level and a picked item are needed; otherwise the command does nothing.
            if (!ViewObject.ViewLevel.HasValue)
            {
                return;
            }

            if (ViewObject.TopSelectedItem == null)
            {
                return;
            }

            // The placeholder is shown and labelled at once, before the cell is built. Its own
            // ViewLevel picks the prefix; for example, level Teacher and item "A" give "教师:A".
            ViewObject.TopCellObject.CanJump = true;
            ViewObject.TopCellObject.Visible = true;
            var viewLevelString = string.Empty;
            switch (ViewObject.TopCellObject.ViewLevel)
            {
                case ViewLevelEnum.Class:
                    viewLevelString = "班级:";
                    break;
                case ViewLevelEnum.ClassRoom:
                    viewLevelString = "教室:";
                    break;
                case ViewLevelEnum.Teacher:
                    viewLevelString = "教师:";
                    break;
                case ViewLevelEnum.None:
                    viewLevelString = "课程";
                    break;
            }
            ViewObject.TopCellObject.ObjectName = viewLevelString + ViewObject.TopSelectedItem.DisplayName;
            // Swaps the top area from the list box to the single cell.
            ViewObject.TopListBoxVisible = false;
            ViewObject.TopCellVisible = true;

            // Replaces the placeholder with a freshly built cell for the picked id, with no course
            // snapshot. The kinds match the top list: Class gives a teacher, ClassRoom and Teacher
            // give a class, None gives a classroom. If the id is skipped for having no name,
            // FirstOrDefault returns null and TopCellObject becomes null.
            switch (ViewObject.ViewLevel.Value)
            {
                case ViewLevelEnum.Class:
                    //班跟 (教室、教师)
                    ViewObject.TopCellObject = (await SearchCellByTeacherIds(new List<string>() { ViewObject.TopSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
                case ViewLevelEnum.ClassRoom:
                case ViewLevelEnum.Teacher:
                    //教室 或者 教师跟(班级、教室)
                    ViewObject.TopCellObject = (await SearchCellByClassId(new List<string>() { ViewObject.TopSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
                case ViewLevelEnum.None:
                    ViewObject.TopCellObject = (await SearchCellByClassRoomIds(new List<string>() { ViewObject.TopSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
            }
        }

        /// <summary>
        /// 底部控件选中的项目改变(编辑页面)
        /// </summary>
        private async void BottomSelectedChanged()
        {
            // The bottom handler mirrors TopSelectedChanged, with the same guards.
            if (!ViewObject.ViewLevel.HasValue)
            {
                return;
            }

            if (ViewObject.BottomSelectedItem == null)
            {
                return;
            }

            // Same labelling rule: the bottom placeholder's own level picks the prefix.
            ViewObject.BottomCellObject.CanJump = true;
            ViewObject.BottomCellObject.Visible = true;
            var viewLevelString = string.Empty;
            switch (ViewObject.BottomCellObject.ViewLevel)
            {
                case ViewLevelEnum.Class:
                    viewLevelString = "班级:";
                    break;
                case ViewLevelEnum.ClassRoom:
                    viewLevelString = "教室:";
                    break;
                case ViewLevelEnum.Teacher:
                    viewLevelString = "教师:";
                    break;
                case ViewLevelEnum.None:
                    viewLevelString = "课程";
                    break;
            }
            ViewObject.BottomCellObject.ObjectName = viewLevelString + ViewObject.BottomSelectedItem.DisplayName;
            // Swaps the bottom area from the list box to the single cell.
            ViewObject.BottomListBoxVisible = false;
            ViewObject.BottomCellVisible = true;

            // The kinds match the bottom list: Class and Teacher give a classroom, ClassRoom and
            // None give a teacher.
            switch (ViewObject.ViewLevel.Value)
            {
                case ViewLevelEnum.Class:
                case ViewLevelEnum.Teacher:
                    //班、教师跟(教室)
                    ViewObject.BottomCellObject = (await SearchCellByClassRoomIds(new List<string>() { ViewObject.BottomSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
                case ViewLevelEnum.ClassRoom:
                    //教室跟(教师)
                    ViewObject.BottomCellObject = (await SearchCellByTeacherIds(new List<string>() { ViewObject.BottomSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
                case ViewLevelEnum.None:
                    ViewObject.BottomCellObject = (await SearchCellByTeacherIds(new List<string>() { ViewObject.BottomSelectedItem.KeyId }, null, true)).FirstOrDefault();
                    break;
            }
        }

        /// <summary>
        /// （全局通知）改变周次接口
        /// </summary>
        /// <param name="week"></param>
        public void SetWeek(int week)
        {
            // This only stores the week. Cells built later filter reasons by it and stamp it as
            // WeekId; existing cells are not rebuilt here.
            this.ViewObject.Week = week;
        }

        /// <summary>
        /// 【页面调用】接收Guid--要做什么事情参数
        /// </summary>
        /// <param name="objectIds"></param>
        public void SetObjectIds(List<string> objectIds)
        {
            // The ids are merged into the scope without duplicates. For example, scope {a} plus
            // input {a,b} gives {a,b}; objectIds must be non-null.
            if (ViewObject.ObjectIds == null)
            {
                ViewObject.ObjectIds = new List<string>();
            }

            foreach (var item in objectIds)
            {
                if (!ViewObject.ObjectIds.Contains(item))
                {
                    ViewObject.ObjectIds.Add(item);
                }
            }

            // The lists are rebuilt only in list mode; in result mode the new scope applies the
            // next time SearchNullCell runs.
            if (!ViewObject.CellResultVisible)
            {
                SearchNullCell();
            }
        }

        /// <summary>
        /// 【编辑课程】发送消息--增加教室／班级／教师进范围
        /// </summary>
        /// <param name="objectIds"></param>
        public void AddObjectIds(List<string> objectIds)
        {
            // Null or empty input leaves the scope unchanged.
            if (objectIds == null || objectIds.Count == 0)
            {
                return;
            }

            // An empty scope takes the caller's list object itself, and later additions go into
            // that same list. This path returns before refreshing the lists.
            if (ViewObject.ObjectIds == null || ViewObject.ObjectIds.Count == 0)
            {
                ViewObject.ObjectIds = objectIds;
                return;
            }

            foreach (var item in objectIds)
            {
                if (!ViewObject.ObjectIds.Contains(item))
                {
                    ViewObject.ObjectIds.Add(item);
                }
            }

            // After merging, the lists are refreshed only while the panel is in list mode.
            if (!ViewObject.CellResultVisible)
            {
                SearchNullCell();
            }
        }

        /// <summary>
        /// 清空范围
        /// </summary>
        public void ClearObjectIds()
        {
            // The scope is emptied in place; the lists and cells already shown are not refreshed.
            if (ViewObject.ObjectIds != null)
            {
                ViewObject.ObjectIds.Clear();
            }
        }

        /// <summary>
        /// The new collection is stored for cells built later and assigned to every existing result
        /// cell and to both placeholder cells, so all of them share one display collection.
        /// </summary>
        public void SetDisplays(ObservableCollection<DisplayEnum> displays)
        {
            //更新txt显示
            mDisplays = displays;

            if (this.ViewObject.CellObjects != null)
            {
                foreach (var cell in this.ViewObject.CellObjects)
                {
                    cell.Displays = displays;
                }
            }

            if (this.ViewObject.TopCellObject != null)
            {
                this.ViewObject.TopCellObject.Displays = displays;
            }

            if (this.ViewObject.BottomCellObject != null)
            {
                this.ViewObject.BottomCellObject.Displays = displays;
            }
        }

        /// <summary>
        /// 根据教师查询课程
        /// </summary>
        /// <param name="teacherIds"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CellObject>> SearchCellByTeacherIds(IEnumerable<string> teacherIds, List<CourseInfo> choooseCourses = null, bool isSingle = false)
        {
            // Null or empty ids return null rather than an empty collection; callers check for
            // null.
            if (teacherIds == null || teacherIds.Count() < 1)
            {
                return null;
            }

            try
            {
                // Filled by the background task and returned only after that task finishes.
                var CellObjects = new ObservableCollection<CellObject>();

                //附加查询
                var task = new Task(() =>
                {
                    Task.Delay(100);

                    foreach (var item in teacherIds)
                    {
                        //当没有教师名称时，显示“ID”查询数据库返回的byitem
                        if (item == CommonDataHelper.GetTeacherName(item))
                        {
                            continue;
                        }

                        //转换  CourseItemEntity
                        var forItemCourseItemEntitys = ScheduleHelper.ToCourseItemEntity(CommonDataHelper.Courses, CommonDataHelper.WeekCalendarBans, CommonDataHelper.WeekCalendar, CommonConst.UserId, CommonDataHelper.GetLimitBan(item, ViewLevelEnum.Teacher), ViewLevelEnum.Teacher, item).ToList();

                        // Reasons computed from all courses are used to mark conflicts on the
                        // items.
                        var ReasonInfoCollection = mScheduleService.SearchReasons(CommonDataHelper.Courses, ViewLevelEnum.Teacher, item);

                        ScheduleHelper.RefreshConflict(forItemCourseItemEntitys, ReasonInfoCollection);

                        //防止重复的，这边重新搜索
                        var courses = CommonDataHelper.Courses.Where(n => ScheduleHelper.ViewLevelObject(ViewLevelEnum.Teacher, item, n)).ToList();

                        ReasonInfoCollection = mScheduleService.SearchInvalid(courses, item, choooseCourses);

                        // Keeps the reasons for the current week. The filter is lazy, so the week
                        // is read when CourseItemEntityRefresh enumerates it.
                        ReasonInfoCollection = ReasonInfoCollection.Where(n => n.Week == this.ViewObject.Week);

                        //重新构建本周时间
                        // 刷新数据源课表 
                        ScheduleHelper.CourseItemEntityRefresh(forItemCourseItemEntitys, ReasonInfoCollection, true);

                        // Only the first item on the stored weekday and knob is marked. For
                        // example, weekday 3 and knob 2 mark the first item with WeekDay 3 and
                        // ViewSection 2; with no such item, nothing is marked.
                        var aa = forItemCourseItemEntitys.FirstOrDefault(n => n.WeekDay == mSelectedWeekDay && mSelectedKnob == n.ViewSection);
                        if (aa != null)
                        {
                            aa.IsSync = true;
                        }

                        //课时情况
                        var dicCount = mScheduleService.SearchNotCount(item, ViewLevelEnum.Teacher);

                        // The title suffix takes the value of the first key containing
                        // "scheduledCounr", then the first key containing "planCount"; values 4
                        // and 6 give "(4/6)".
                        const string KS = "({0}/{1})";

                        //本周课程数据转换为“视图数据源”。本周课程，不包括冲突的
                        forItemCourseItemEntitys.ForEach(n => { n.WeekId = this.ViewObject.Week; });
                        // Every item is stamped with the current week before conversion, and the
                        // cell is then built from the course entity.
                        var courseEntity = ScheduleHelper.ToCourseEntity(forItemCourseItemEntitys, CommonDataHelper.WeekCalendar);
                        var cellObject = ScheduleHelper.ToCellObject(courseEntity, CommonDataHelper.WeekCalendar);
                        // The cell shares the current display collection, so a later SetDisplays
                        // call updates it.
                        cellObject.Displays = mDisplays;
                        cellObject.ObjectName = "教师：" + CommonDataHelper.GetTeacherName(item) + string.Format(KS, dicCount.FirstOrDefault(M => (M.Key.Contains("scheduledCounr"))).Value, dicCount.FirstOrDefault(M => (M.Key.Contains("planCount"))).Value);
                        // The ObjectID lets SearachCellObjectBy find this cell again.
                        cellObject.ObjectID = item;
                        cellObject.ViewLevel = ViewLevelEnum.Teacher;
                        courseEntity.ObjectId = item;
                        courseEntity.ViewLevel = ViewLevelEnum.Teacher;

                        //成功消息
                        cellObject.MainToKen = ViewObject.ToKen;

                        // Cells are added in the order of the input ids, minus any skipped ids.
                        CellObjects.Add(cellObject);
                    }
                });
                task.Start();
                // Exceptions from the loop surface at this await and go to the catch below.
                await task;

                return CellObjects;
            }
            catch (Exception ex)
            {
                // On failure this logs the error and returns null, so callers add no cells of this
                // kind.
                Log.SaveAs(typeof(RelationCourseViewModel), "根据教师查询格子控件数据源失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 根据班级查询课程
        /// </summary>
        /// <param name="classIds"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CellObject>> SearchCellByClassId(IEnumerable<string> classIds, List<CourseInfo> choooseCourses = null, bool isSingle = false)
        {
            // Unlike the teacher and classroom searches, an empty class list is also logged before
            // null is returned.
            if (classIds == null || classIds.Count() < 1)
            {
                Log.SaveAs(GetType(), "关联课表#444#，classIds.count=0,无班级!", null);
                return null;
            }

            try
            {
                var CellObjects = new ObservableCollection<CellObject>();

                //附加查询
                var task = new Task(() =>
                {
                    Task.Delay(100);

                    foreach (var item in classIds)
                    {
                        //当没有班级名称，为“Id”
                        if (item == CommonDataHelper.GetAdminClassName(item))
                        {
                            // A class whose name lookup returns the id itself is skipped, as in
                            // the teacher search.
                            continue;
                        }

                        //转换  CourseItemEntity
                        var forItemCourseItemEntitys = ScheduleHelper.ToCourseItemEntity(CommonDataHelper.Courses, CommonDataHelper.WeekCalendarBans, CommonDataHelper.WeekCalendar, CommonConst.UserId, CommonDataHelper.GetLimitBan(item, ViewLevelEnum.Class), ViewLevelEnum.Class, item).ToList();

                        // The class search uses a new service instance for its first reasons but
                        // mScheduleService for the invalid-reason checks and the counts.
                        var ReasonInfoCollection = new ManualScheduleService().SearchReasons(CommonDataHelper.Courses, ViewLevelEnum.Class, item);

                        //init时检查冲突/prepare时重排后检查冲突
                        ScheduleHelper.RefreshConflict(forItemCourseItemEntitys, ReasonInfoCollection);

                        //防止重复的，这边重新搜索
                        var courses = CommonDataHelper.Courses.Where(n => ScheduleHelper.ViewLevelObject(ViewLevelEnum.Class, item, n)).ToList();

                        // These reasons are filtered to the current week and then applied, as in
                        // the teacher search.
                        ReasonInfoCollection = mScheduleService.SearchInvalid(courses, item, choooseCourses);

                        ReasonInfoCollection = ReasonInfoCollection.Where(n => n.Week == this.ViewObject.Week);

                        //重新构建本周时间
                        // 刷新数据源课表
                        ScheduleHelper.CourseItemEntityRefresh(forItemCourseItemEntitys, ReasonInfoCollection, true);

                        // The stored weekday and knob mark the selected slot in this class's
                        // items.
                        var aa = forItemCourseItemEntitys.FirstOrDefault(n => n.WeekDay == mSelectedWeekDay && mSelectedKnob == n.ViewSection);
                        if (aa != null)
                        {
                            aa.IsSync = true;
                        }

                        //课时情况
                        var dicCount = mScheduleService.SearchNotCount(item, ViewLevelEnum.Class);

                        // This builds the same "(scheduled/plan)" suffix, read from the class
                        // counts.
                        const string KS = "({0}/{1})";

                        //本周课程数据转换为“视图数据源”。本周课程，不包括冲突的
                        forItemCourseItemEntitys.ForEach(n => { n.WeekId = this.ViewObject.Week; });
                        var courseEntity = ScheduleHelper.ToCourseEntity(forItemCourseItemEntitys, CommonDataHelper.WeekCalendar);
                        var cellObject = ScheduleHelper.ToCellObject(courseEntity, CommonDataHelper.WeekCalendar);
                        cellObject.Displays = mDisplays;
                        cellObject.ObjectName = "班级：" + CommonDataHelper.GetAdminClassName(item) + string.Format(KS, dicCount.FirstOrDefault(M => (M.Key.Contains("scheduledCounr"))).Value, dicCount.FirstOrDefault(M => (M.Key.Contains("planCount"))).Value);
                        // The ObjectID and ViewLevel identify this as a class cell for lookups and
                        // jumps.
                        cellObject.ObjectID = item;
                        cellObject.ViewLevel = ViewLevelEnum.Class;
                        courseEntity.ObjectId = item;
                        courseEntity.ViewLevel = ViewLevelEnum.Class;

                        //成功消息
                        cellObject.MainToKen = this.ViewObject.ToKen;

                        // Each named class adds one cell.
                        CellObjects.Add(cellObject);
                    }
                });
                task.Start();
                await task;

                return CellObjects;
            }
            catch (Exception ex)
            {
                // Failures are logged, and null tells SearchCell or the selection handler that no
                // class cells were built.
                Log.SaveAs(typeof(RelationCourseViewModel), "根据班级查询格子控件数据源失败", ex);
                return null;
            }
        }

        /// <summary>
        /// 根据教室查询课程
        /// </summary>
        /// <param name="classRoomIds"></param>
        /// <returns></returns>
        public async Task<ObservableCollection<CellObject>> SearchCellByClassRoomIds(IEnumerable<string> classRoomIds, List<CourseInfo> choooseCourses = null, bool isSingle = false)
        {
            // Null or empty classroom ids return null without logging.
            if (classRoomIds == null || classRoomIds.Count() < 1)
            {
                return null;
            }

            try
            {
                var CellObjects = new ObservableCollection<CellObject>();

                //附加查询
                var task = new Task(() =>
                {
                    Task.Delay(100);

                    foreach (var item in classRoomIds)
                    {
                        //当没有教室名称时，显示“ID”查询数据库返回的byitem
                        if (item == CommonDataHelper.GetClassRoomName(item, false))
                        {
                            // Classroom names are looked up with a second argument of false, both
                            // here and in the title below.
                            continue;
                        }

                        //转换  CourseItemEntity
                        var forItemCourseItemEntitys = ScheduleHelper.ToCourseItemEntity(CommonDataHelper.Courses, CommonDataHelper.WeekCalendarBans, CommonDataHelper.WeekCalendar, CommonConst.UserId, CommonDataHelper.GetLimitBan(item, ViewLevelEnum.ClassRoom), ViewLevelEnum.ClassRoom, item).ToList();

                        // First reasons for the classroom come from
                        // ManualScheduleService.Instance; the invalid-reason checks and counts
                        // still use mScheduleService.
                        var ReasonInfoCollection = ManualScheduleService.Instance.SearchReasons(CommonDataHelper.Courses, ViewLevelEnum.ClassRoom, item);

                        ScheduleHelper.RefreshConflict(forItemCourseItemEntitys, ReasonInfoCollection);

                        //防止重复的，这边重新搜索
                        var courses = CommonDataHelper.Courses.Where(n => ScheduleHelper.ViewLevelObject(ViewLevelEnum.ClassRoom, item, n)).ToList();

                        // The invalid-reason check runs only on courses tied to this classroom,
                        // then is narrowed to the current week.
                        ReasonInfoCollection = mScheduleService.SearchInvalid(courses, item, choooseCourses);

                        ReasonInfoCollection = ReasonInfoCollection.Where(n => n.Week == this.ViewObject.Week);

                        //重新构建本周时间
                        // 刷新数据源课表
                        ScheduleHelper.CourseItemEntityRefresh(forItemCourseItemEntitys, ReasonInfoCollection, true);

                        // Flags the stored weekday and knob slot in this classroom's items.
                        var aa = forItemCourseItemEntitys.FirstOrDefault(n => n.WeekDay == mSelectedWeekDay && mSelectedKnob == n.ViewSection);
                        if (aa != null)
                        {
                            aa.IsSync = true;
                        }

                        //课时情况
                        var dicCount = mScheduleService.SearchNotCount(item, ViewLevelEnum.ClassRoom);

                        // Same "(scheduled/plan)" suffix, read from the classroom counts.
                        const string KS = "({0}/{1})";

                        //本周课程数据转换为“视图数据源”。本周课程，不包括冲突的
                        forItemCourseItemEntitys.ForEach(n => { n.WeekId = this.ViewObject.Week; });
                        var courseEntity = ScheduleHelper.ToCourseEntity(forItemCourseItemEntitys, CommonDataHelper.WeekCalendar);
                        var cellObject = ScheduleHelper.ToCellObject(courseEntity, CommonDataHelper.WeekCalendar);
                        cellObject.Displays = mDisplays;
                        cellObject.ObjectName = "教室：" + CommonDataHelper.GetClassRoomName(item, false) + string.Format(KS, dicCount.FirstOrDefault(M => (M.Key.Contains("scheduledCounr"))).Value, dicCount.FirstOrDefault(M => (M.Key.Contains("planCount"))).Value);

                        // The ObjectID and ClassRoom level are set on the cell and the course
                        // entity alike.
                        cellObject.ObjectID = item;
                        cellObject.ViewLevel = ViewLevelEnum.ClassRoom;
                        courseEntity.ObjectId = item;
                        courseEntity.ViewLevel = ViewLevelEnum.ClassRoom;

                        //成功消息
                        cellObject.MainToKen = this.ViewObject.ToKen;

                        // Each named classroom adds one cell, in input order.
                        CellObjects.Add(cellObject);
                    }
                });
                task.Start();
                await task;

                return CellObjects;
            }
            catch (Exception ex)
            {
                // The error is logged and null returned, so the caller adds no classroom cells.
                Log.SaveAs(typeof(RelationCourseViewModel), "根据教室查询格子控件数据源失败", ex);
                return null;
            }
        }
        #endregion
    }
}
