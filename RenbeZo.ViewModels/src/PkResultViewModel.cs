/*
 * Holds the state of a results screen built from four PkResultObject instances: class, teacher,
 * classroom and course. Detection is the main path. It increments a run counter, then a background
 * task, serialized by a lock, clears the service, fetches each object in turn and queues its
 * redraw on the UI thread, stopping early once a newer run has started. LoadTree is the single
 * redraw step, and week changes, condition changes, messenger requests and the V8 toggle all end
 * there. It uses RequestTree or ConditionTree according to isRequest. The summed request-tree
 * sizes decide whether the batch-clear command is enabled.
 */
using CommonHelper;
using RenbeZo.Models.View;
using RenbeZo.ViewModels.ViewObject;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.Models.Enums;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using RenbeZo.IServices;
using RenbeZo.Services;
using GalaSoft.MvvmLight.Threading;
using System.Windows;

namespace RenbeZo.ViewModels
{
    public class PkResultViewModel : ViewModelBase
    {
        private int viewCurWeek = 1;
        public int ViewCurWeek
        {
            get
            {
                return viewCurWeek;
            }
            set
            {
                if (viewCurWeek == value) return;
                viewCurWeek = value;
                RaisePropertyChanged("ViewCurWeek");
            }
        }

        private bool isShowV8TypeCourse;
        /// <summary>
        /// Raises no notification of its own. Each new value is copied into IsStdV8Collision, whose
        /// setter raises it, so the two stay equal while changed through here.
        /// </summary>
        public bool IsShowV8TypeCourse
        {
            get
            {
                return isShowV8TypeCourse;
            }
            set
            {
                if (isShowV8TypeCourse == value) return;
                isShowV8TypeCourse = value;
                IsStdV8Collision = value;
            }
        }

        private bool isStdV8Collision;
        public bool IsStdV8Collision
        {
            get
            {
                return isStdV8Collision;
            }
            set
            {
                if (isStdV8Collision == value) return;
                isStdV8Collision = value;
                RaisePropertyChanged("IsStdV8Collision");
            }
        }

        /// <summary>
        /// True while a detection or a batch clear is running. Only the latest Detection run, or a
        /// failed batch clear, sets it back to false.
        /// </summary>
        public bool IsDetect
        {
            get
            {
                return isDetect;
            }
            set
            {
                if (isDetect == value) return;
                isDetect = value;
                RaisePropertyChanged("IsDetect");
            }
        }

        public string DetectContent
        {
            get
            {
                return detectContent;
            }
            set
            {
                if (detectContent == value) return;
                detectContent = value;
                RaisePropertyChanged("DetectContent");
            }
        }


        /// <summary>
        /// Passed to every GetData call in Detection. It is false until GetDataByBool sets it to
        /// the inverse of its argument.
        /// </summary>
        private bool isGetAllWeekData;
        /// <summary>
        /// One instance per view model, created with the field. It is cleared at the start of each
        /// detection run and used by the batch clear.
        /// </summary>
        private IPkResultService service = new PKResultService2();

        #region 属性Command
        /// <summary>
        /// 重新排课状态
        /// </summary>
        private bool isRequest;
        private bool isDetect = false;
        private string detectContent;
        private bool isCancelDetect;
        /// <summary>
        /// Held for the whole body of a detection task, so at most one run loads the four objects
        /// at a time. A queued older run acquires it, fails its first counter check and returns.
        /// </summary>
        private readonly object detectLock = new object();
        /// <summary>
        /// Generation counter. Each Detection call increments it and keeps its own number, and a
        /// task whose number no longer matches has been superseded and stops at its next check.
        /// </summary>
        private int detectRun;
        TreeItemType itemType;
        /// <summary>
        /// Passed to every RefreshResult call. It holds the enum's zero value until
        /// ConditionChanged or ConditionSelect assigns it.
        /// </summary>
        PkConditionType pkConditionType;
        #endregion
        #region 模型对象

        private PkResultObject classObject;
        private PkResultObject teacherObject;
        private PkResultObject classRoomObject;
        private PkResultObject courseObject;
        private int selectCondition;
        #endregion
        #region Commond

        public ICommand InitCommand { get; set; }

        public ICommand ShownCommand { get; set; }

        public ICommand ConditionSelectCommand { get; set; }

        public ICommand NeedShowV8Course { get; set; }

        public ICommand TreeTypeSelectCommand { get; set; }

        public ICommand ConditionChangedCommand { get; set; }

        public ICommand BatchClearSchoolCommand { get; set; }

        public ICommand DetectionCommand { get; set; }

        #endregion
        #region 辅助属性
        public int SelectCondition
        {
            get
            {
                return selectCondition;
            }
            set
            {
                if (selectCondition == value) return;
                selectCondition = value;
                RaisePropertyChanged("SelectCondition");
            }
        }

        public bool IsRequest
        {
            get
            {
                return isRequest;
            }
            set
            {
                if (isRequest == value) return;
                isRequest = value;
                RaisePropertyChanged("IsRequest");
            }
        }

        private ObservableCollection<string> weeks;
        public ObservableCollection<string> Weeks
        {
            get
            {
                return weeks;
            }
            set
            {
                weeks = value;
                RaisePropertyChanged(() => Weeks);
            }
        }

        private string selectWeek = "全部";

        public PkResultObject ClassObject
        {
            get
            {
                return classObject;
            }
            set
            {
                if (classObject == value) return;
                classObject = value;
                RaisePropertyChanged("ClassObject");
            }
        }

        public PkResultObject TeacherObject
        {
            get
            {
                return teacherObject;
            }
            set
            {
                if (teacherObject == value) return;
                teacherObject = value;
                RaisePropertyChanged("TeacherObject");
            }
        }

        public PkResultObject ClassRoomObject
        {
            get
            {
                return classRoomObject;
            }
            set
            {
                if (classRoomObject == value) return;
                classRoomObject = value;
                RaisePropertyChanged("ClassRoomObject");
            }
        }

        public PkResultObject CourseObject
        {
            get
            {
                return courseObject;
            }
            set
            {
                if (courseObject == value) return;
                courseObject = value;
                RaisePropertyChanged("CourseObject");
            }
        }
        public ICommand SearchWeekICommand { get; private set; }

        /// <summary>
        /// ThisType is written straight into the isRequest field, so no change notification is
        /// raised, and it decides which tree LoadTree shows at first. The messenger handler redraws
        /// one object from data it already holds without refetching. Tree types it does not list
        /// fall back to the class object.
        /// </summary>
        public PkResultViewModel(bool ThisType)
        {
            ViewCurWeek = CommonConst.CurWeek;
            isRequest = ThisType;
            isDetect = false;
            classObject = new PkResultObject(TreeItemType.Class, this);
            teacherObject = new PkResultObject(TreeItemType.Teacher, this);
            classRoomObject = new PkResultObject(TreeItemType.ClassRoom, this);
            courseObject = new PkResultObject(TreeItemType.Course, this);
            InitCommand = new RelayCommand(Init);
            ShownCommand = new RelayCommand(Shown);
            ConditionSelectCommand = new RelayCommand<PkConditionType>(ConditionSelect);
            NeedShowV8Course = new RelayCommand(ShowCourseChangerCommand);
            TreeTypeSelectCommand = new RelayCommand<TreeItemType>(TreeTypeSelect);
            ConditionChangedCommand = new RelayCommand<int>(ConditionChanged);
            BatchClearSchoolCommand = new RelayCommand(BatchClearSchool, CanBatchClear);
            DetectionCommand = new RelayCommand(() => Detection("正在检测..."));
            SearchWeekICommand = new RelayCommand(SearchWeekCommand);
            Messenger.Default.Register<TreeItemType>(this, "ConditionSelect", M =>
            {
                switch (M)
                {
                    case TreeItemType.Class:
                        LoadTree(classObject);
                        break;
                    case TreeItemType.Teacher:
                        LoadTree(teacherObject);
                        break;
                    case TreeItemType.Course:
                        LoadTree(courseObject);
                        break;
                    case TreeItemType.ClassRoom:
                        LoadTree(classRoomObject);
                        break;
                    default:
                        LoadTree(classObject);
                        break;
                }
            });
            SelectCurWeekLater = new RelayCommand<bool>(GetDataByBool);
        }

        private void SearchWeekCommand()
        {


        }

        private void Shown()
        {
            Detection("正在检测...");
        }

        /// <summary>
        /// Passing true clears the all-weeks flag and passing false sets it. A fresh detection then
        /// refetches every object with the new flag.
        /// </summary>
        private void GetDataByBool(bool obj)
        {

            isGetAllWeekData = !obj;
            Detection("正在检测...");

        }

        /// <summary>
        /// Builds the week list as "全部" followed by 1 through CommonConst.TotalWeek. With TotalWeek
        /// 3 the list is ["全部","1","2","3"]; with TotalWeek 0 or less it holds only "全部".
        /// </summary>
        private void Init()
        {
            int index = 0;
            var Items = new List<string>();

            Items.Add("全部");
            while (true)
            {
                index++;
                if (index > CommonConst.TotalWeek)
                    break;
                Items.Add(index.ToString());
            }

            Weeks = new ObservableCollection<string>(Items);
            // selectWeek already starts as "全部", so on the first Init this only raises the
            // notification and starts no detection.
            SelectWeek = "全部";
        }

        /// <summary>
        /// A null or empty content keeps the previous DetectContent. Calling this while a run is in
        /// progress makes the earlier run stop at its next check instead of finishing.
        /// </summary>
        public void Detection(string content = null)
        {
            if (!string.IsNullOrEmpty(content))
                DetectContent = content;
            IsDetect = true;
            isCancelDetect = false;
            // Example: two quick calls take the numbers 1 and 2. Run 1 stops at its first check
            // after detectRun becomes 2, so only run 2 reaches the end and clears IsDetect.
            int run = Interlocked.Increment(ref detectRun);
            Task.Factory.StartNew(() =>
            {
                lock (detectLock)
                {
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    service.Clear();
                    int countC = 0;
                    // Each stage fetches one object and adds its request-tree size to countC. A
                    // newer run can end this one at any check, and totalInValinCount then keeps
                    // its previous value.
                    Load(classObject, isGetAllWeekData);
                    countC += classObject.RequestTree.Count();
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(teacherObject, isGetAllWeekData);
                    countC += teacherObject.RequestTree.Count();
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(classRoomObject, isGetAllWeekData);
                    countC += classRoomObject.RequestTree.Count();
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(courseObject, isGetAllWeekData);
                    countC += courseObject.RequestTree.Count();
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    // Written only by a run that passed every check, so CanBatchClear sees a total
                    // taken from one complete pass.
                    totalInValinCount = countC;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        // Checked again on the UI thread because a newer run may have started
                        // between queuing and running this callback. In that case IsDetect stays
                        // true for that run.
                        if (run == Thread.VolatileRead(ref detectRun))
                            IsDetect = false;
                    });
                }
            });
        }

        /// <summary>
        /// Runs on the detection task's thread. The Clear and LoadTree callbacks are queued to the
        /// UI thread while GetData runs here. The dispatcher runs queued callbacks in order, so an
        /// object's Clear runs before its LoadTree.
        /// </summary>
        private void Load(PkResultObject obj, bool IsGetAllWeekData = false)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                obj.Clear();
            });
            obj.GetData(IsGetAllWeekData);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LoadTree(obj);
            });
        }

        /// <summary>
        /// Redraws one object from data it already holds, passing the current week and condition.
        /// It uses RequestTree when isRequest is true and ConditionTree otherwise. IsALLCourse is
        /// false only when called through the V8 toggle.
        /// </summary>
        private void LoadTree(PkResultObject obj, bool IsALLCourse = true)
        {
            obj.SelectedWeek = selectWeek;
            if (isRequest)
                obj.RefreshResult(obj.RequestTree, pkConditionType, IsRequest, IsALLCourse);
            else
                obj.RefreshResult(obj.ConditionTree, pkConditionType, IsRequest, IsALLCourse);
        }
        /// <summary>
        /// Enabled only after a complete detection run has found at least one request-tree entry.
        /// The count starts at 0, so the command stays disabled until the first full run.
        /// </summary>
        private bool CanBatchClear()
        {
            return totalInValinCount > 0;
        }

        /// <summary>
        /// The service clear runs on a background task. On success it sends 0 under the
        /// AutoCyclePlanViewModel token and starts a detection to refresh the counts. On failure it
        /// logs, resets IsDetect on the UI thread and sends the error text through the messenger.
        /// </summary>
        private void BatchClearSchool()
        {
            DetectContent = "正在清理所有课程...";
            IsDetect = true;

            Task.Factory.StartNew(() =>
            {
                try
                {
                    service.ClearAllInvalidCourse();
                    Messenger.Default.Send(0, MessengerTokenEnum.AutoCyclePlanViewModel);
                    Detection("正在刷新...");

                }
                catch (Exception e)
                {
                    Log.SaveAs(GetType(), "一键清除无效课程异常", e);
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        IsDetect = false;
                        ShowDialog("一键清除无效课程出现异常。");
                    });
                }
            });
        }

        private int totalInValinCount;
        public ICommand SelectCurWeekLater { get; private set; }
        /// <summary>
        /// Detection starts before the new value is stored. Its LoadTree calls are queued to the UI
        /// thread and read selectWeek when they run, so when this setter runs on the UI thread they
        /// see the new week. Assigning the same week starts no detection.
        /// </summary>
        public string SelectWeek
        {
            get
            {
                return selectWeek;
            }
            set
            {
                if (selectWeek != value)
                {
                    Detection("正在检测...");
                }
                selectWeek = value;
                RaisePropertyChanged(() => SelectWeek);
            }
        }

        #endregion
        #region 方法
        /// <summary>
        /// Index 1 selects ReCourseSchedule with request trees. Every other index, including 0 and
        /// negatives, selects firstPk with condition trees. The redraw runs synchronously on the UI
        /// dispatcher, so the trees are updated when this returns.
        /// </summary>
        private void ConditionChanged(int index)
        {
            if (index == 1)
            {
                pkConditionType = PkConditionType.ReCourseSchedule;
                IsRequest = true;
            }
            else
            {
                pkConditionType = PkConditionType.firstPk;
                IsRequest = false;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                ConditionChanged();
            });
        }

        /// <summary>
        /// Redraws all four objects from data already fetched, without calling the service.
        /// isAllCourse is passed on to every LoadTree.
        /// </summary>
        private void ConditionChanged(bool isAllCourse = true)
        {
            LoadTree(classObject, isAllCourse);
            LoadTree(teacherObject, isAllCourse);
            LoadTree(classRoomObject, isAllCourse);
            LoadTree(courseObject, isAllCourse);
        }

        private void TreeTypeSelect(TreeItemType type)
        {
            itemType = type;
        }

        /// <summary>
        /// Turns the V8 view off, then redraws all four trees with all courses under the chosen
        /// condition.
        /// </summary>
        private void ConditionSelect(PkConditionType type)
        {
            IsShowV8TypeCourse = false;
            pkConditionType = type;
            IsShowV8TypeCourse = false;
            ConditionChanged(true);
        }

        /// <summary>
        /// Flips the V8 view. Showing it redraws with IsALLCourse false; hiding it redraws with
        /// true.
        /// </summary>
        private void ShowCourseChangerCommand()
        {
            IsShowV8TypeCourse = !IsShowV8TypeCourse;
            if (IsShowV8TypeCourse == true)
            {
                ConditionChanged(false);
            }
            else
            {
                ConditionChanged(true);
            }
        }
        /// <summary>
        /// Sends the text with the "error" token, so it reaches whatever has registered for that
        /// token.
        /// </summary>
        private void ShowDialog(string text)
        {
            Messenger.Default.Send(text, "error");
        }


        #endregion
    }
}
