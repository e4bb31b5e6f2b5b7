/*
 * Lets the user change the teacher and classrooms of one scheduled course, and decides when
 * confirming is allowed. The constructor stores the AssignCourse and a messenger token, hooks the
 * room and teacher selector objects, and creates the commands. InitCommand must run before
 * selections mean anything, because it loads both selectors and records the starting teacher and
 * room values in CourseObject. Selector change events are posted back to the captured
 * synchronization context, where they update CourseObject and recompute IsAssignEnable. Save
 * clones the course, writes the chosen ids into the clone, and either reschedules it through
 * ClassRoomService or hands it on via Messenger; Save and Close both report the outcome on the
 * view key token.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.Services;
using System.Windows.Input;
using System.Threading;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 排课设置
    /// 任务批量设置
    /// </summary>
    public class AssignTeacherAndClassRoomViewModel : ViewModelBase
    {
        //主线程上下文
        private readonly SynchronizationContext _syncContext;

        #region 属性

        private CourseInfo _courseInfo;

        /// <summary>
        /// 教学任务
        /// </summary>
        public CourseInfo CourseInfo
        {
            get { return _courseInfo; }
            set { base.Set<CourseInfo>("CourseInfo", ref _courseInfo, value); }
        }


        private AssignClassRoomObject _roomObject;
        /// <summary>
        /// 场地
        /// </summary>
        public AssignClassRoomObject RoomObject
        {
            get { return _roomObject; }
            set { base.Set<AssignClassRoomObject>("RoomObject", ref _roomObject, value); }
        }

        private AssignCourseObject _courseObject;
        /// <summary>
        /// 课程
        /// </summary>
        public AssignCourseObject CourseObject
        {
            get { return _courseObject; }
            set { base.Set<AssignCourseObject>("CourseObject", ref _courseObject, value); }
        }

        private AssignTeacherObject _teacherObject;
        /// <summary>
        /// 教师
        /// </summary>
        public AssignTeacherObject TeacherObject
        {
            get { return _teacherObject; }
            set { base.Set<AssignTeacherObject>("TeacherObject", ref _teacherObject, value); }
        }

        /// <summary>
        /// Set from the room selector's Init result. When false and a teacher can be assigned,
        /// SetAssignEnable judges only the teacher change.
        /// </summary>
        private bool _isAssignClassRoomEnable;
        public bool IsAssignClassRoomEnable
        {
            get { return _isAssignClassRoomEnable; }
            set { base.Set<bool>("IsAssignClassRoomEnable", ref _isAssignClassRoomEnable, value); }
        }

        /// <summary>
        /// Set from the teacher selector's Init result. When false, SetAssignEnable judges only the
        /// classroom change, and this flag is tested before the room flag.
        /// </summary>
        private bool _isAssignTeacherEnable;
        public bool IsAssignTeacherEnable
        {
            get { return _isAssignTeacherEnable; }
            set { base.Set<bool>("IsAssignTeacherEnable", ref _isAssignTeacherEnable, value); }
        }

        private AssignCourse _assignCourse;

        private string _viewkey;

        /// <summary>
        /// Computed by SetAssignEnable, and forced to false whenever the teacher selector reports
        /// an Equal result.
        /// </summary>
        private bool _isAssignEnable;
        public bool IsAssignEnable
        {
            get { return _isAssignEnable; }
            set { base.Set<bool>("IsAssignEnable", ref _isAssignEnable, value); }
        }

        /// <summary>
        /// Init sets either this flag or IsSelectClassTeachClass to true, depending on
        /// _assignCourse.SeletedControl.
        /// </summary>
        private bool _isSelectClassRoom;

        public bool IsSelectClassRoom
        {
            get { return _isSelectClassRoom; }
            set
            {
                if (_isSelectClassRoom == value)
                {
                    return;
                }
                _isSelectClassRoom = value;
                this.RaisePropertyChanged(() => IsSelectClassRoom);
            }
        }


        private bool _isSelectCeachClass;

        public bool IsSelectClassTeachClass
        {
            get { return _isSelectCeachClass; }
            set
            {
                if (_isSelectCeachClass == value)
                {
                    return;
                }
                _isSelectCeachClass = value;
                this.RaisePropertyChanged(() => IsSelectClassTeachClass);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ICommand InitCommand { get; set; }

        /// <summary>
        /// 保存
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// 关闭
        /// </summary>
        public ICommand CloseCommand { get; set; }

        #endregion

        /// <summary>
        /// viewKey is the Messenger token on which CloseWindow reports whether the dialog ended by
        /// saving. SynchronizationContext.Current is captured here, so the object should be built
        /// on the thread the change handlers are meant to run on.
        /// </summary>
        public AssignTeacherAndClassRoomViewModel(AssignCourse assignCourse, string viewKey)
        {
            _assignCourse = assignCourse;
            _viewkey = viewKey;
            this._syncContext = SynchronizationContext.Current;
            Initialize();
            RegisterEvent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void Initialize()
        {
            // Backing fields are assigned directly, so no PropertyChanged is raised. The handlers
            // are subscribed here, before InitCommand loads the selectors.
            _courseObject = new AssignCourseObject();
            _roomObject = new AssignClassRoomObject();
            _roomObject.SelectClassRoomChanged += RoomObjectOnSelectClassRoomChanged;
            _teacherObject = new AssignTeacherObject();
            _teacherObject.SelectTeacherChanged += TeacherObjectOnSelectTeacherChanged;
        }

        /// <summary>
        /// 注册相关事件
        /// </summary>
        private void RegisterEvent()
        {
            InitCommand = new RelayCommand(Init);
            SaveCommand = new RelayCommand(Save);
            CloseCommand = new RelayCommand(Close);
        }

        /// <summary>
        /// 初始化加载数据
        /// </summary>
        private void Init()
        {
            try
            {
                // Each selector's Init result becomes the matching enable flag, and
                // SetAssignEnable later uses it to choose its rule.
                IsAssignClassRoomEnable = _roomObject.Init(_assignCourse);
                _courseObject.ClassRoomName = _roomObject.GetClassRoomName();
                // Start values are kept apart from current values. The change handlers later
                // replace ClassRoomIds and TeacherId with new values, while the Start fields stay
                // as loaded.
                _courseObject.StartClassRoomIds = _roomObject.GetClassRoomIds();
                _courseObject.ClassRoomIds = _courseObject.StartClassRoomIds;
                IsAssignTeacherEnable = _teacherObject.Init(_assignCourse);
                _courseObject.TeacherName = _teacherObject.GetTeacherName();
                _courseObject.StartTeacherId = _teacherObject.GetTeacherId();
                _courseObject.TeacherId = _courseObject.StartTeacherId;
                _courseObject.CourseName = _assignCourse.CourseInfo.CourseName;
                _courseObject.ClassName = _assignCourse.CourseInfo.AdminClassName;

                if (_assignCourse.SeletedControl)
                {
                    IsSelectClassRoom = true;
                }
                else
                {
                    IsSelectClassTeachClass = true;
                }
               
            }
            catch (Exception ex)
            {
                // A failure while loading is only logged, and any fields set before the exception
                // keep their values.
                Log.SaveAs(GetType(), "【程序异常】异常信息：" + ex.Message);
            }
        }

        private void TeacherObjectOnSelectTeacherChanged(string teacherId, string teacherName, AnalyseResult type)
        {
            // The update is posted to the context captured in the constructor, so the bound
            // properties change on that thread.
            _syncContext.Post(state =>
            {
                // An Equal result turns the confirm button off and keeps the previous teacher in
                // CourseObject.
                if (type == AnalyseResult.Equal)
                {
                    IsAssignEnable = false;
                    return;
                }
                _courseObject.TeacherId = teacherId;
                _courseObject.TeacherName = teacherName;
                SetAssignEnable();
            }, null);
        }

        private void RoomObjectOnSelectClassRoomChanged(IList<string> classRoomIds)
        {
            _syncContext.Post(state =>
            {
                // state is the same classRoomIds list passed as Post's second argument. It is
                // copied once for the name lookup, and ClassRoomIds gets a copy of its own.
                var source =(state as IEnumerable<string>).ToList();
                _courseObject.ClassRoomName = _roomObject.GetClassRoomName(source);
                _courseObject.ClassRoomIds = classRoomIds.ToList();
                SetAssignEnable();
            }, classRoomIds);
        }

        /// <summary>
        /// 设置确定按钮状态
        /// </summary>
        private void SetAssignEnable()
        {
            //检测是否安排任课教师
            var isEnable = false;
            // With no teacher to assign, only a classroom change counts; with no classroom to
            // assign, only a teacher change counts. When both can be assigned, IsCourseinfoChange
            // relaxes the rule from "both changed" to "either changed". For example, if only the
            // room changed, the result is true when IsCourseinfoChange is set and false otherwise.
            if (!_isAssignTeacherEnable)
            {
                //没有教师
                isEnable = _courseObject.CheckClassRoomChanged();
            }
            else if (!_isAssignClassRoomEnable)
            {
                //无场地
                isEnable = _courseObject.CheckTeacherChanged();
            }
            else
            {
                if (_assignCourse.IsCourseinfoChange)
                {
                    isEnable = _courseObject.CheckClassRoomChanged() || _courseObject.CheckTeacherChanged();
                }
                else
                {
                    isEnable = _courseObject.CheckClassRoomChanged() && _courseObject.CheckTeacherChanged();
                }
            }
            IsAssignEnable = isEnable;
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void Close()
        {
            CloseWindow(false);
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            // Changes are written into the object returned by Clone, not through _assignCourse.
            var newCourse = _assignCourse.Clone();
            newCourse.CourseInfo.MajorTeacherIds = _courseObject.TeacherId;
            // A list of seven or more ids is cut down to its first five, so seven ids become five.
            // A list of exactly six is left as it is.
            if (_courseObject.ClassRoomIds.ToList().Count() > 6)
            {
                _courseObject.ClassRoomIds = _courseObject.ClassRoomIds.Take(5).ToList();
            }
            // The ids are stored as one comma-joined string, so ["a","b"] becomes "a,b" and an
            // empty list gives an empty string.
            newCourse.CourseInfo.ClassRoomIds = string.Join(",", _courseObject.ClassRoomIds);
            // When the course info has changed, the classroom service reschedules directly and the
            // progress view is told to go back. Otherwise the clone goes to whatever is listening
            // on AssignCourseToClassRoom.
            if (newCourse.IsCourseinfoChange)
            {
                //重排课程
                new ClassRoomService().ChangeClassRoomAndTeacher(newCourse.CourseInfo);
                Messenger.Default.Send<ViewLevelEnum>((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.BackProgressView);
            }
            else
            {
                Messenger.Default.Send(newCourse, MessengerTokenEnum.AssignCourseToClassRoom);
            }
            CloseWindow(true);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="isTrue"></param>
        private void CloseWindow(bool isTrue)
        {
            // Only a cancelled close marks the course as not changed and sends the progress view
            // back, since Save has already sent its own message. In both cases the view-key
            // message carries the outcome.
            if (!isTrue)
            {
                if (_assignCourse != null)
                {
                    _assignCourse.IsChangeCourseSuccess = false;
                }
                Messenger.Default.Send<ViewLevelEnum>((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.BackProgressView);
            }
            Messenger.Default.Send(isTrue, _viewkey);
        }
    }
}
