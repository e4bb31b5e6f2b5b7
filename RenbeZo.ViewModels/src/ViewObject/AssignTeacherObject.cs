/*
 * Lets the user pick a teacher for a course assignment when the course's IsRoundRow value is above
 * zero. Init copies the course's teacher and timetable values, loads teachers for the term and
 * assignment through ICourseService, and preselects one. SelectTeacherCommand then records the
 * selected teacher and raises SelectTeacherChanged. GetTeacherId and GetTeacherName report the
 * current choice, which stays the course's own teacher when no choice is needed.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.DBModels;
using RenbeZo.Models.Enums;
using RenbeZo.Services;

namespace RenbeZo.ViewModels.ViewObject
{
    public class AssignTeacherObject : ViewModelBase
    {
        private bool isRoundRow;
        private int _currentWeek;
        private ObservableCollection<TeacherItemInfo> _teacherItems;
        private TeacherItemInfo _selecTeacherItemInfo;

        private ICourseService _courseService;

        /// <summary>
        /// Carries the chosen teacher's KeyId, Name and AnalyseResult.
        /// </summary>
        public delegate void SelectTeacherChangedHandel(string teacherId, string teacherName, AnalyseResult type);

        public event SelectTeacherChangedHandel SelectTeacherChanged;

        private AssignCourse _assignCourse;

        /// <summary>
        /// Current teacher choice returned by the getters; it starts as the course's TeacherIds and
        /// is replaced whenever a selection is confirmed.
        /// </summary>
        private string _teacherId;

        private string _teacherName;

        public bool IsRoundRow
        {
            get { return isRoundRow; }
            set { Set("IsRoundRow", ref isRoundRow, value); }
        }




        private int _weekHour;

        private int _knobRow;

        private int _knobRowNum;

        private int _roundRow;
        public int RoundRow
        {
            get { return _roundRow; }
            set { Set("RoundRow", ref _roundRow, value); }
        }

        public int KnobRowNum
        {
            get { return _knobRowNum; }
            set { Set("KnobRowNum", ref _knobRowNum, value); }
        }

        public int KnobRow
        {
            get { return _knobRow; }
            set { Set("KnobRow", ref _knobRow, value); }
        }

        public int WeekHour
        {
            get { return _weekHour; }
            set { Set("WeekHour", ref _weekHour, value); }
        }

        public TeacherItemInfo SelectTeacherItemInfo
        {
            get { return _selecTeacherItemInfo; }
            set { Set("SelectTeacherItemInfo", ref _selecTeacherItemInfo, value); }
        }



        public ObservableCollection<TeacherItemInfo> TeacherItems
        {
            get { return _teacherItems; }
            set { Set("TeacherItems", ref _teacherItems, value); }
        }

        public int CurrentWeek
        {
            get { return _currentWeek; }
            set { Set("CurrentWeek", ref _currentWeek, value); }
        }

        public ICommand SelectTeacherCommand { get; set; }

        public AssignTeacherObject()
        {
            Initialize();
            RegisterEvent();
        }

        private void Initialize()
        {
            _courseService = new CourseService();

            _teacherItems = new ObservableCollection<TeacherItemInfo>();
        }

        private void RegisterEvent()
        {
            SelectTeacherCommand = new RelayCommand(SelectTeacher);
        }

        /// <summary>
        /// Returns whether a teacher must be chosen. SearchTeacherInfo runs before SetSelectTeacher
        /// because the preselection searches the loaded list, and _teacherId is captured earlier
        /// because SetSelectTeacher reads it. Unless IsChangeClassRoom is set, the stored id and
        /// name are then cleared, including a choice made by the major-level preselection. When
        /// IsRoundRow is false, the course's own teacher stays and no list is loaded.
        /// </summary>
        public bool Init(AssignCourse assignCourse)
        {
            _assignCourse = assignCourse;

            IsRoundRow = assignCourse.CourseInfo.IsRoundRow > 0;

            _teacherId = assignCourse.CourseInfo.TeacherIds;
            _teacherName = assignCourse.CourseInfo.TeacherName;

            WeekHour = assignCourse.CourseInfo.WeekHour;
            RoundRow = assignCourse.CourseInfo.RoundRow;
            KnobRow = assignCourse.CourseInfo.KnobRow;
            KnobRowNum = assignCourse.CourseInfo.KnobRowNum;
            CurrentWeek = CommonConst.SelectWeek;

            if (IsRoundRow)
            {
                SearchTeacherInfo();
                SetSelectTeacher();
                if (!assignCourse.IsChangeClassRoom)
                {
                    _teacherId = string.Empty;
                    _teacherName = string.Empty;
                }
            }
            return IsRoundRow;
        }

        public string GetTeacherId()
        {
            return _teacherId;
        }

        /// <summary>
        /// A null or empty name is reported as 未指定.
        /// </summary>
        public string GetTeacherName()
        {
            var result = _teacherName;
            if (string.IsNullOrEmpty(result))
            {
                result = "未指定";
            }
            return result;            
        }

        /// <summary>
        /// Runs from SelectTeacherCommand and from the major-level preselection; with nothing
        /// selected it does nothing.
        /// </summary>
        private void SelectTeacher()
        {
            if (_selecTeacherItemInfo == null)
            {
                return;
            }

            OnSelectTeacherChanged(_selecTeacherItemInfo);
        }

        /// <summary>
        /// Outside the major level, the teacher whose KeyId equals the course's whole TeacherIds
        /// value is selected, or none if no item matches. This path only sets the selection and
        /// raises no event.
        /// </summary>
        private void SetSelectTeacher()
        {
            string majorTeacherId = _teacherId;

            // At major level the major teacher of the first course is chosen and the change event
            // fires at once; when there are no courses no major teacher is found and none is chosen.
            if (_assignCourse.ViewLevel == ViewLevelEnum.专业)  //专业层级下 选择主导师
            {
                majorTeacherId = _assignCourse.CourseItemEntity.Courses.Select(c => c.MajorTeacherIds).FirstOrDefault();
                SelectTeacherItemInfo = _teacherItems.FirstOrDefault(m => m.KeyId == majorTeacherId);

                SelectTeacher();
                return;
            }
            
            var info = _teacherItems.FirstOrDefault(m => m.KeyId == majorTeacherId);
            SelectTeacherItemInfo = info;            
        }

        /// <summary>
        /// The list is cleared first, so a null result from the service leaves it empty.
        /// </summary>
        private void SearchTeacherInfo()
        {
            _teacherItems.Clear();
            var teachers = _courseService.GetTeacherInfoByCurWeek(CommonConst.TermId,_assignCourse);

            if (teachers == null)
            {
                return;
            }

            foreach (var teacher in teachers)
            {
                _teacherItems.Add(teacher);
            }
        }

        /// <summary>
        /// The stored id and name are updated before the event is raised, so a handler calling
        /// GetTeacherId or GetTeacherName already sees the new teacher.
        /// </summary>
        private void OnSelectTeacherChanged(TeacherItemInfo info)
        {
            if (info == null)
            {
                return;
            }

            _teacherId = info.KeyId;
            _teacherName = info.Name;
            if (SelectTeacherChanged != null)
            {
                SelectTeacherChanged(info.KeyId, info.Name, info.AnalyseResult);
            }

        }
    }
}
