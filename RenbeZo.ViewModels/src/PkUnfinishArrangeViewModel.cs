/*
 * A view model for a screen that reports teaching classes whose scheduling is unfinished, split
 * four ways: by class, teacher, classroom and course. The constructor builds the week list and the
 * four result objects, then wires the commands. Showing the view, the detect command, the
 * week-scope toggle and any assignment to SelectWeek all call Detection. Detection gathers hidden
 * teaching-class ids from CommonDataHelper on the calling thread. A background task then fills the
 * result objects one after another, pushing each refresh and the summary text onto the UI
 * dispatcher. A shared run counter lets a newer call stop an older run between steps.
 */
#region 引用命名空间

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Linq;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels.ViewObject;
using System.Threading.Tasks;
using System.Threading;

#endregion

namespace RenbeZo.ViewModels {
    public class PkUnfinishArrangeViewModel : ViewModelBase {
        #region 属性

        /// <summary>
        /// Backs IsRequest, which ConditionChanged(int) sets to true only for index 1.
        /// </summary>
        private bool isRequest;
        private bool isDetect;
        private string detectContent;

        /// <summary>
        /// Holds "全部" followed by "1" up to CommonConst.TotalWeek, as built in the constructor.
        /// </summary>
        public ObservableCollection<String> Weeks {
            get { return weeks; }
            set {
                weeks = value;
                RaisePropertyChanged(() => Weeks);
            }
        }

        /// <summary>
        /// Seeded from CommonConst.SelectWeek in the constructor; the equality guard skips
        /// redundant change notifications.
        /// </summary>
        public int ViewCurWeek {
            get { return viewCurWeek; }
            set {
                if (viewCurWeek == value) {
                    return;
                }
                viewCurWeek = value;
                RaisePropertyChanged("ViewCurWeek");
            }
        }

        /// <summary>
        /// Detection sets this to true synchronously. Only the run that is still the latest clears
        /// it, on the UI thread.
        /// </summary>
        public bool IsDetect {
            get { return isDetect; }
            set {
                if (isDetect == value) {
                    return;
                }
                isDetect = value;
                RaisePropertyChanged("IsDetect");
            }
        }

        /// <summary>
        /// 检测内容
        /// </summary>
        public string DetectContent {
            get { return detectContent; }
            set {
                if (detectContent == value) {
                    return;
                }
                detectContent = value;
                RaisePropertyChanged("DetectContent");
            }
        }

        public int SelectCondition {
            get { return selectCondition; }
            set {
                if (selectCondition == value) {
                    return;
                }
                selectCondition = value;
                RaisePropertyChanged("SelectCondition");
            }
        }

        public bool IsRequest {
            get { return isRequest; }
            set {
                if (isRequest == value) {
                    return;
                }
                isRequest = value;
                RaisePropertyChanged("IsRequest");
            }
        }

        /// <summary>
        /// The constructor assigns the backing field directly, so no notification is raised then;
        /// each detection run clears and refills this same instance.
        /// </summary>
        public PkUnfinishResultObject ClassObject {
            get { return classObject; }
            set {
                if (classObject == value) {
                    return;
                }
                classObject = value;
                RaisePropertyChanged("ClassObject");
            }
        }

        public PkUnfinishResultObject TeacherObject {
            get { return teacherObject; }
            set {
                if (teacherObject == value) {
                    return;
                }
                teacherObject = value;
                RaisePropertyChanged("TeacherObject");
            }
        }

        public PkUnfinishResultObject ClassRoomObject {
            get { return classRoomObject; }
            set {
                if (classRoomObject == value) {
                    return;
                }
                classRoomObject = value;
                RaisePropertyChanged("ClassRoomObject");
            }
        }

        public PkUnfinishResultObject CourseObject {
            get { return courseObject; }
            set {
                if (courseObject == value) {
                    return;
                }
                courseObject = value;
                RaisePropertyChanged("CourseObject");
            }
        }


        /// <summary>
        /// Rebuilt after each Load step and on tab switches. The first count comes from
        /// teacherObject in Load, but depends on the selected tab in TreeTypeSelect.
        /// </summary>
        public string TextSummary {
            get { return textSummary; }
            set {
                if (textSummary == value) {
                    return;
                }
                textSummary = value;
                RaisePropertyChanged("TextSummary");
            }
        }

        /// <summary>
        /// TreeTypeSelect treats 0 or less as the class tab and anything higher as the teacher tab.
        /// </summary>
        public int SelectedTabIndex {
            get { return selectedTabIndex; }
            set {
                if (selectedTabIndex == value) {
                    return;
                }
                selectedTabIndex = value;
                RaisePropertyChanged("SelectedTabIndex");
            }
        }



        public bool IsSelectedCurWeek {
            get { return isSelectedCurWeek; }
            set {
                if (isSelectedCurWeek == value) {
                    return;
                }
                isSelectedCurWeek = value;
                RaisePropertyChanged("IsSelectedCurWeek");
            }
        }

        #endregion

        #region 命令绑定

        public ICommand InitCommand { get; set; }
        public ICommand ShownCommand { get; set; }

        /// <summary>
        /// 选择查询条件
        /// </summary>
        public ICommand ConditionSelectCommand { get; set; }

        /// <summary>
        /// 排课对象类型
        /// </summary>
        public ICommand TreeTypeSelectCommand { get; set; }

        /// <summary>
        /// 选择查询类型（按班级/教师）
        /// </summary>
        public ICommand ConditionChangedCommand { get; set; }

        /// <summary>
        /// 批量清除无效开课校区
        /// </summary>
        public ICommand BatchClearSchoolCommand { get; set; }

        /// <summary>
        /// 检测冲突状态命令
        /// </summary>
        public ICommand DetectionCommand { get; set; }

        /// <summary>
        /// 本周/全部
        /// </summary>
        public ICommand SelectCurWeekLater { get; set; }

        /// <summary>
        /// This setter has no equality guard, so every assignment, even of the same value, starts a
        /// new detection run that supersedes any run in progress.
        /// </summary>
        public string SelectWeek
        {
            get { return selectWeek ; }
            set
            {
                selectWeek = value;
                Detection("正在检测...");
                RaisePropertyChanged(() => SelectWeek);
            }
        }


        #endregion

        public PkUnfinishArrangeViewModel() {
            ViewCurWeek = CommonConst.SelectWeek;

            isRequest = false;
            isDetect = false;
            // Builds "全部" followed by the week numbers. For example, TotalWeek 3 gives 全部, 1, 2,
            // 3; a TotalWeek of 0 or less leaves only 全部.
            int count = 0;
            List<string> list = new List<string>();
            list.Add("全部");
            while (true)
            {
                count++;
                if(count>CommonConst.TotalWeek)
                {
                    break;
                }
                
                list.Add(count.ToString()); 
            }

            Weeks = new ObservableCollection<string>(list);
            // Assigned through the field rather than the property, so no detection starts during
            // construction.
            selectWeek = "全部"; //默认值
            // Each result object also receives a reference back to this view model.
            classObject = new PkUnfinishResultObject(TreeItemType.CLASS, this);
            teacherObject = new PkUnfinishResultObject(TreeItemType.TEACHER, this);
            classRoomObject = new PkUnfinishResultObject(TreeItemType.CLASS_ROOM, this);
            courseObject = new PkUnfinishResultObject(TreeItemType.COURSE, this);
            InitCommand = new RelayCommand(Init);
            ShownCommand = new RelayCommand(Shown);
            // This command takes the condition type directly, while ConditionChangedCommand takes
            // an int index that ConditionChanged(int) maps to a type.
            ConditionSelectCommand = new RelayCommand<PkConditionType>(ConditionSelect);
            TreeTypeSelectCommand = new RelayCommand(TreeTypeSelect);
            ConditionChangedCommand = new RelayCommand<int>(ConditionChanged);
            
            DetectionCommand = new RelayCommand(()=> {
                Detection("正在检测...");
            });

            // The bool parameter becomes isSelectAllWeek, which Load passes to GetData, and then
            // detection reruns with the new scope.
            SelectCurWeekLater = new RelayCommand<bool>((bool M) =>
            {
                isSelectAllWeek = M;
                Detection("正在检测...");
            });
        }

        /// <summary>
        /// Records the current teaching week from CommonConst.
        /// </summary>
        private void Init() {
            curWeek = CommonConst.CurWeek;
        }

        private void Shown()
        {
            Detection("正在检测...");
        }

        /// <summary>
        /// 一定使用这个方法调用检测　如果在主线程调用　请用Task.Run将其放进子线程
        /// </summary>
        /// <param name="content"></param>

        public void Detection(string content = null)
        {
            // A null or empty argument keeps the previous DetectContent text.
            if (!string.IsNullOrEmpty(content)) {
                DetectContent = content;
            }
            IsDetect = true;
            isCancelDetect = false;
            // Computed once per call before the task starts, so all four Load steps of a run share
            // the same dictionary.
            Dictionary<string, int> dictHideTcids = GetHideTeachclassIds();
            // Each call gets a unique run number. For example, call A gets 5; call B arrives while
            // A is loading teachers and gets 6. A's next check sees 6 and returns, and B, waiting
            // on the lock, then proceeds.
            int run = Interlocked.Increment(ref detectRun);
            // The four Load calls run in sequence on one background task, so each result object is
            // filled in turn and the summary text is rebuilt after every step. Runs take turns,
            // and a newer run ends an older one between steps.
            Task.Factory.StartNew(()=> {
                lock (detectLock)
                {
                    // A run that was queued behind the lock while a newer call arrived exits here
                    // without clearing anything.
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    classObject.Clear();
                    teacherObject.Clear();
                    classRoomObject.Clear();
                    courseObject.Clear();
                    //班级为主
                    Load(classObject, dictHideTcids, TreeItemType.CLASS);
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(teacherObject, dictHideTcids, TreeItemType.TEACHER);
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(classRoomObject, dictHideTcids, TreeItemType.CLASS_ROOM);
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    Load(courseObject, dictHideTcids, TreeItemType.COURSE);
                    Thread.Sleep(20);
                    if (run != Thread.VolatileRead(ref detectRun)) return;
                    // BeginInvoke is asynchronous, so the check is repeated inside the callback.
                    // This stops an older run from clearing IsDetect after a newer run has
                    // started.
                    DispatcherHelper.CheckBeginInvokeOnUI(()=> {
                        if (run == Thread.VolatileRead(ref detectRun))
                            IsDetect = false;
                    });
                    // Runs on the background thread while the lock is held. It switches
                    // pkConditionType to BY_UNARRANGE_COURSE and IsRequest to true after each
                    // completed run, but this run's refreshes already used the previous condition.
                    ConditionChanged(1);
                }
            });
            
        }
       
        /// <summary>
        /// GetData runs on the background thread. Dispatcher.Invoke then blocks until RefreshResult
        /// and the summary update finish on the UI thread, so the next dimension never starts
        /// before the current one is shown.
        /// </summary>
        private void Load(PkUnfinishResultObject obj, Dictionary<string, int> dictHides, TreeItemType dimensionType)
        {

            // "全部" is passed as null, meaning no week filter; any other selection becomes a
            // one-element list, for example "3" gives ["3"].
            obj.GetData(dimensionType, dictHides, isSelectAllWeek, SelectWeek.Equals("全部") == true ? null : new List<string>() { SelectWeek });
            Application.Current.Dispatcher.Invoke(() =>
            {
                obj.RefreshResult(obj.unarrangeStatistics, pkConditionType);
                TextSummary = string.Format("总共有{0}个教学班，对应{1}个班级，{2}个教师，{3}个教室，{4}门课程未完成排课",
            teacherObject.TotalCount, ClassObject.TotalTreeCount, teacherObject.TotalTreeCount, classRoomObject.TotalTreeCount, courseObject.TotalTreeCount);
            }
            );
        }

        /// <summary>
        /// 获取班组隐藏节次信息的教学班id（教学班id,序号）
        /// </summary>
        private Dictionary<string,int> GetHideTeachclassIds() {

            // The index increases across all subsections, including for ids already present. Each
            // id keeps the sequence number from its first insertion.
            int index = 0;
            // （班组号，同设置专用)
            Dictionary<string,  int> result = new Dictionary<string, int>();
            // Teaching classes keyed by id; subsections whose class id is not a key are skipped
            // entirely.
            var dictTeachClasses = CommonDataHelper.DicTeachClass;

            var subsections = CommonDataHelper.Subsections;
            if (subsections != null){
                foreach (var sub in subsections) {
                    if (sub == null) {
                        continue;
                    }

                    #region//属于同专用达到的规则
                    /* 
                     * IS_CLOSE "0" 不关闭 ,"1" 关仅针对某个班
                     * IS_SETTING_OVER "1" 同组教学班需要全部设置禁排，禁代
                     */
                    var isSettingOver = sub.IS_SETTING_OVER;
                    var isClose = sub.IS_CLOSE;
                    var teachclassId = sub.PK_TEACH_CLASS_ID;
                    PkTeachClass teachClass = null;
                    if (dictTeachClasses.ContainsKey(teachclassId)) {
                        teachClass = dictTeachClasses[teachclassId];
                        var groupid = teachClass.PK_GROUP_ID;
                        // Teaching classes without a group id contribute nothing.
                        if (string.IsNullOrEmpty(groupid)){
                            continue;
                        }
                        // Ids of every teaching class sharing this group, including the current
                        // one.
                        var groupids = dictTeachClasses.Where(c => c.Value.PK_GROUP_ID == groupid).Select(c => c.Value.ID).ToList();
                        if (groupids == null) {
                            continue;
                        }
                        var sames = result; 

                        // Unless IS_SETTING_OVER is "1" and IS_CLOSE is "0", the whole group is
                        // added. For example, with index at 2, group A, B, C yields A:3, B:4, C:5,
                        // with any id already present left unchanged.
                        if (isSettingOver != "1" || isClose != "0") {
                            foreach (var id in groupids) {
                                index++;
                                //存在同组其他班级设置首节
                                if (!sames.ContainsKey(id))
                                {
                                    sames.Add(id, index);
                                }
                            }
                            continue;
                        }
                        //同专用情况 班级数只有一个
                        if (isSettingOver == "1" && isClose == "0" && groupids.Count == 1) {
                            index++;
                            var value = groupids[0];
                            if (!sames.ContainsKey(value))
                            {
                                sames.Add(value, index);
                            }
                        }
                       
                    }
                    #endregion

                }
            }
            
            return result;
        }
       


        /// <summary>
        /// True only when the stored count of invalid campuses is positive.
        /// </summary>
        private bool CanBatchClear() {
            return totalInValinCount > 0;
        }

        /// <summary>
        /// Merges the invalid campuses from all four dimensions and removes duplicates with
        /// Distinct.
        /// </summary>
        private string[] GetAllInValidSchool() {
            var list = new List<string>();
            list.AddRange(classObject.GetAllInValidSchool());
            list.AddRange(classRoomObject.GetAllInValidSchool());
            list.AddRange(teacherObject.GetAllInValidSchool());
            list.AddRange(courseObject.GetAllInValidSchool());
            return list.Distinct().ToArray();
        }

        /// <summary>
        /// Maps 0 to SELECT_ALL and 1 to BY_UNARRANGE_COURSE, the only case that sets IsRequest;
        /// any other index falls back to SELECT_ALL. The new type takes effect at the next
        /// RefreshResult inside Load.
        /// </summary>
        private void ConditionChanged(int index) {
            if (index == 0) {
                pkConditionType = PkConditionType.SELECT_ALL;
                IsRequest = false;
            }else if (index == 1) {
                pkConditionType = PkConditionType.BY_UNARRANGE_COURSE;
                IsRequest = true;
            }
            else
            {
                pkConditionType = PkConditionType.SELECT_ALL;
                IsRequest = false;
            }
            ConditionChanged();
        }
       
        private void ConditionChanged() {
        }

        /// <summary>
        /// Only the summary text changes here; no result data is reloaded.
        /// </summary>
        private void TreeTypeSelect() {
            if (SelectedTabIndex <= 0) //按班级
            {
                TextSummary = string.Format("总共有{0}个教学班，对应{1}个班级，{2}个教师，{3}个教室，{4}门课程未完成排课",
classObject.TotalCount, ClassObject.TotalTreeCount, teacherObject.TotalTreeCount, classRoomObject.TotalTreeCount, courseObject.TotalTreeCount);
            }
            else//以教师为主
            {
                TextSummary = string.Format("总共有{0}个教学班，对应{1}个班级，{2}个教师，{3}个教室，{4}门课程未完成排课",
teacherObject.TotalCount, ClassObject.TotalTreeCount, teacherObject.TotalTreeCount, classRoomObject.TotalTreeCount, courseObject.TotalTreeCount);
            }


            
        }

        /// <summary>
        /// Stores the chosen type without touching IsRequest.
        /// </summary>
        private void ConditionSelect(PkConditionType type) {
            pkConditionType = type;
            ConditionChanged();
        }

        /// <summary>
        /// Sends the text through the MVVM Light default messenger with the token "error", so only
        /// recipients registered with that token receive it.
        /// </summary>
        private void ShowDialog(string text) {
            Messenger.Default.Send(text, "error");
        }

        #region private fields

        private string textSummary = "";
        private bool isCancelDetect;
        /// <summary>
        /// Serializes detection runs, so the four result objects are never filled by two runs at
        /// once.
        /// </summary>
        private readonly object detectLock = new object();
        /// <summary>
        /// Read and written only through Interlocked and VolatileRead, because it is shared between
        /// the caller's thread and background tasks.
        /// </summary>
        private int detectRun;

        /// <summary>
        /// Passed to each RefreshResult call; starts as SELECT_ALL until a condition is chosen or a
        /// run completes.
        /// </summary>
        private PkConditionType pkConditionType = PkConditionType.SELECT_ALL;

        private PkUnfinishResultObject classObject;

        private PkUnfinishResultObject teacherObject;

        private PkUnfinishResultObject classRoomObject;

        private PkUnfinishResultObject courseObject;

        private int selectCondition;

        private int selectedTabIndex;

        private int viewCurWeek = 1;
        private int curWeek;
        private ObservableCollection<string> weeks;

        private bool isSelectedCurWeek = true;
        /// <summary>
        /// Passed to GetData as the week-scope flag; starts as true and is replaced by the
        /// SelectCurWeekLater parameter.
        /// </summary>
        private bool isSelectAllWeek = true;

        private string selectWeek;

        /// <summary>
        /// 总的无效的开课校区数量
        /// </summary>
        private int totalInValinCount;

        #endregion
    }
}
