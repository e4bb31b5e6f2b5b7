/*
 * Drives a dialog for picking a course to arrange into, or swap into, one timetable slot described
 * by an AssignCourse. When the view loads, the full list for the current week comes from
 * CourseService, is copied into the bound collection, and the first entry is selected. Search text
 * then filters that cached list by course or teacher name. Choosing a course builds a hint and
 * enables confirmation only for entries analysed as OK. Confirming writes the chosen course into
 * the AssignCourse, closes the window through a Messenger token, and broadcasts completion. It
 * then restores the previous courses unless a recipient reports success.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using RenbeZo.Models.Enums;
using RenbeZo.Models;
using System.Text.RegularExpressions;
using RenbeZo.Models.View;
using System.Windows;
using RenbeZo.Models.Courses;
using RenbeZo.Services;
using RenbeZo.IServices;
#endregion
namespace RenbeZo.ViewModels
{
    public class AssignCourseViewModel : ViewModelBase
    {
        #region
        /// <summary>
        /// Messenger token that CloseWindow sends the dialog's bool result on.
        /// </summary>
        private string viewKey = null;
        private ICourseService service = null;
        /// <summary>
        /// The slot being edited. It is both the input to the service query and the object that
        /// ConfirmClassRoom changes and broadcasts.
        /// </summary>
        private AssignCourse courseInfo = null;
       
        private string title;
        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title == value)
                {
                    return;
                }
                this.title = value;
                RaisePropertyChanged("Title");
            }
        }
        /// <summary>
        /// 搜索内容
        /// </summary>
        private string searchText;

        /// <summary>
        /// 搜索内容
        /// </summary>
        public string SearchText
        {
            get { return this.searchText; }
            set
            {
                if (this.searchText == value)
                {
                    return;
                }
                this.searchText = value;
                RaisePropertyChanged("SearchText");
            }
        }
        #region 课程
        /// <summary>
        /// Full, unfiltered result of the last service query. CourseCollection is refilled from
        /// this list on every search, so typing never queries the service again.
        /// </summary>
        private List<CourseInfoAssign> lstCourse = null;
        /// <summary>
        /// 根据单双周
        /// </summary>
        private ObservableCollection<CourseInfoAssign> courseCollection;
        public ObservableCollection<CourseInfoAssign> CourseCollection
        {
            get { return this.courseCollection; }
            set
            {
                if (this.courseCollection == value)
                {
                    return;
                }
                this.courseCollection = value;
                RaisePropertyChanged("CourseCollection");
            }
        }

        /// <summary>
        /// 课程选择
        /// </summary>
        private CourseInfoAssign selectCourse;
        /// <summary>
        /// 课程选择
        /// </summary>
        public CourseInfoAssign SelectCourse
        {
            get { return this.selectCourse; }
            set
            {
                if (this.selectCourse == value)
                {
                    return;
                }
                this.selectCourse = value;
                RaisePropertyChanged("SelectCourse");
            }
        }
        #endregion

        /// <summary>
        /// 操作提示
        /// </summary>
        private string hint;
        /// <summary>
        /// 操作提示
        /// </summary>
        public string Hint
        {
            get { return this.hint; }
            set
            {
                if (this.hint == value)
                {
                    return;
                }
                this.hint = value;
                RaisePropertyChanged("Hint");
            }
        }

        /// <summary>
        /// 按钮是否激活
        /// </summary>
        private bool isConfirmEnable;
        /// <summary>
        /// 按钮是否激活
        /// </summary>
        public bool IsConfirmEnable
        {
            get { return this.isConfirmEnable; }
            set
            {
                if (this.isConfirmEnable == value)
                {
                    return;
                }
                this.isConfirmEnable = value;
                RaisePropertyChanged("IsConfirmEnable");
            }
        }

        #region 事件

        public RelayCommand InitCommand { get; set; }

        public RelayCommand<string> SearchTextChangedCommand { get; set; }

        public RelayCommand CourseSelectionChangeCommand { get; set; }
        #endregion
        /// <summary>
        /// 确认/取消命令
        /// </summary>
        public RelayCommand ConfirmCommand { get; set; }
        /// <summary>
        /// 确认/取消命令
        /// </summary>
        public RelayCommand CancelCommand { get; set; }
        #endregion
        /// <summary>
        /// Clones of the slot's existing courses, taken at confirm time. They are used to put those
        /// courses back when recipients do not report a successful change.
        /// </summary>
        List<CourseInfo> listCached = new List<CourseInfo>();
        /// <summary>
        /// 初始化AssignCourseViewModel类的新实例
        /// </summary>
        public AssignCourseViewModel(AssignCourse courseInfo, string viewKey)
        {
            this.viewKey = viewKey;
            //设置实体数据的备份
            if (!courseInfo.IsChangeCourse)
            {
                // When arranging rather than changing, a clone of the slot entity is kept in
                // TargEntity before anything is modified. This keeps a copy that is independent of
                // later edits to CourseItemEntity.
                courseInfo.TargEntity = courseInfo.CourseItemEntity.Clone();
            }
          
            this.service = new CourseService();

            this.courseInfo = courseInfo;
            this.courseCollection = new ObservableCollection<CourseInfoAssign>();
            lstCourse = new List<CourseInfoAssign>();

            RegisterEvent();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        private void RegisterEvent()
        {
            this.InitCommand = new RelayCommand(this.ViewLoad);
            this.SearchTextChangedCommand = new RelayCommand<string>(this.SearchTextChanged);
            // IsCanCourseSelection always returns true, so this command can always execute.
            this.CourseSelectionChangeCommand = new RelayCommand(this.CourseSelectionChange, this.IsCanCourseSelection);
            // The confirm command's CanExecute only checks that a course is selected.
            // IsConfirmEnable separately records whether that selection passed analysis.
            ConfirmCommand = new RelayCommand(ConfirmClassRoom, IsCanConfirm);
            // Cancel sends false on viewKey and leaves courseInfo untouched.
            CancelCommand = new RelayCommand(() => { this.CloseWindow(false); });
        }

        private bool IsCanConfirm()
        {
            return this.selectCourse != null;
        }
        /// <summary>
        /// 确认了教室的安排
        /// </summary>
        private void ConfirmClassRoom()
        {
            if (this.selectCourse == null)
            {
                return;
            }

              //保存学时、课程、至缓存
            List<string> courseids = new List<string>();
            // Both the cache and the id list are built from the slot's first course. If that
            // course has CouserInfos, the second Clear drops the first course's clone, so the
            // cache holds only the non-null sub-entries; courseids keeps the first course's
            // TeachClassId followed by theirs. Example: first course T1 with sub-entries T2 and T3
            // gives courseids [T1, T2, T3] and cache [T2, T3].
            if (courseInfo != null && courseInfo.CourseItemEntity != null && courseInfo.CourseItemEntity.Courses != null)
            {
                CourseInfo couserone = courseInfo.CourseItemEntity.Courses.FirstOrDefault();
                if (couserone != null)
                {
                    listCached.Clear();
                    courseids.Add(couserone.TeachClassId);
                    listCached.Add(couserone.Clone());
                }
                if (couserone != null && couserone.CouserInfos != null)
                {
                    listCached.Clear();
                    foreach (var itemcouser in couserone.CouserInfos)
                    {
                        if(itemcouser==null)
                        {
                            continue;
                        }
                        courseids.Add(itemcouser.TeachClassId);
                        listCached.Add(itemcouser.Clone());
                    }
                    
                }
            }
            // Recipients receive the previous TeachClassIds through ObjectFree1. Both course lists
            // are replaced by new one-element lists holding the chosen course, rather than edited
            // in place.
            courseInfo.ObjectFree1 = courseids;
            courseInfo.Courses = new List<CourseInfo>();
            courseInfo.Courses.Add(this.selectCourse.CourseInfo);
            courseInfo.CourseItemEntity.Courses = new List<CourseInfo>();
            courseInfo.CourseItemEntity.Courses.Add(this.selectCourse.CourseInfo);
            courseInfo.IsArrangeCourse = true;
            // The window is closed before the completion message is sent.
            this.CloseWindow(true);
            //发送消息
            Messenger.Default.Send<AssignCourse>(this.courseInfo, this.courseInfo.Token + "AssignCourseCompleted");


            // MVVM Light's Messenger delivers synchronously, so recipients of the
            // AssignCourseCompleted message have already run and set the success flags read here.
            if (courseInfo != null)
            {
                bool stateclassroom = courseInfo.IsChangeClassRoomSuccess;
                int num = 0;
                if (courseInfo.IsChangeCourseSuccess)
                {
                    return;
                }
                // If IsChangeCourseSuccess is false, the cache is restored either way. When
                // IsChangeClassRoomSuccess is false, this branch restores it and num becomes 1;
                // when it is true, num stays 0 and the block below restores it. A restore only
                // happens when the cache is non-empty, and it refills the new lists created above.
                if (!stateclassroom)
                {
                    num++;
                    if (listCached != null && listCached.Count > 0)
                    {
                        courseInfo.Courses.Clear();
                        courseInfo.Courses.AddRange(listCached);
                        courseInfo.CourseItemEntity.Courses.Clear();
                        courseInfo.CourseItemEntity.Courses.AddRange(listCached);
                    }

                }
                if (!courseInfo.IsChangeCourseSuccess)
                {
                    if (num == 0)
                    {
                        if (listCached != null && listCached.Count > 0)
                        {
                            courseInfo.Courses.Clear();
                            courseInfo.Courses.AddRange(listCached);
                            courseInfo.CourseItemEntity.Courses.Clear();
                            courseInfo.CourseItemEntity.Courses.AddRange(listCached);
                        }
                    }
                }
              
              
            }
            
          
        }

        #region ICommand实现

        #region InitCommand
        /// <summary>
        /// 视图加载
        /// </summary>
        private void ViewLoad()
        {
            // The title follows IsChangeCourse, choosing between change wording and arrange
            // wording.
            this.Title = this.courseInfo.IsChangeCourse == true ? "更换课程" : "安排课程";
            //加载课程的数据
            this.SearchCourseInfo();
            // Assigning SelectCourse in LoadCourseData does not refresh Hint or IsConfirmEnable,
            // so the selection handler is called explicitly after loading.
            if (this.IsCanCourseSelection())
            {
                this.CourseSelectionChange();
            }
        }
        #endregion

        #region SearchTextChangedCommand


        /// <summary>
        /// 安装值变化搜索
        /// </summary>
        private void SearchTextChanged(string text)
        {
            courseCollection.Clear();
            // Filtering runs over the cached lstCourse. Text that is only whitespace trims to
            // empty, which shows every course.
            this.SearchTextSearch(text);
        }
        private bool IsCanSearchTextSearch(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                this.ShowDialog("请输入搜索的教室名称。");
                return false;
            }
            return true;
        }
        private void SearchTextSearch(string text)
        {
            this.SearchCourseInfo(text.Trim());
        }
        #endregion

        #region

        private bool IsCanCourseSelection()
        {
            return true;
        }
        /// <summary>
        /// 课程选择变化
        /// </summary>
        private void CourseSelectionChange()
        {
            if (this.selectCourse == null)
            {
                this.hint = string.Empty;
                this.IsConfirmEnable = false;
                return;
            }
            //显示操作提示
            if (this.courseInfo.IsChangeCourse)
            {
                // Example: WeekId 3 and Section 2 produce a hint naming week 3 and section 2, plus
                // the weekday and time-of-day text from DataHelper, the slot's current first
                // course name, and the new entry's first course name. Both the slot's Courses and
                // the selection's CourseNames must be non-empty here.
                this.Hint = string.Format(
                    "更换第{0}周{1}{2}第{3}节“{4}”为：{5}",
                    courseInfo.CourseItemEntity.WeekId,
                    DataHelper.GetWeekDayStr(this.courseInfo.CourseItemEntity.WeekDay),
                    DataHelper.GetTimeTypeStr((int)this.courseInfo.CourseItemEntity.TimeType),
                    this.courseInfo.CourseItemEntity.Section,
                    this.courseInfo.CourseItemEntity.Courses[0].CourseName,
                    this.selectCourse.CourseNames[0]);
            }
            else
            {
                this.Hint = string.Format(
                   "安排第{0}周{1}{2}第{3}节为：{4}",
                   courseInfo.CourseItemEntity.WeekId,
                   DataHelper.GetWeekDayStr(this.courseInfo.CourseItemEntity.WeekDay),
                   DataHelper.GetTimeTypeStr((int)this.courseInfo.CourseItemEntity.TimeType),
                   this.courseInfo.CourseItemEntity.Section,
                   this.selectCourse.CourseNames[0]);
            }
            // Only an AnalyseResult of OK enables confirmation. Entries analysed as Fail can still
            // be selected and show a hint.
            this.IsConfirmEnable = (this.selectCourse.AnalyseResult == AnalyseResult.OK);


        }
        #endregion


        #endregion
        #region 其他
        /// <summary>
        /// 查询课程信息
        /// </summary>
        private void SearchCourseInfo()
        {

            lstCourse.Clear();
            this.courseCollection.Clear();
            // The cleared list is replaced by the service's result. If nothing is returned,
            // LoadCourseData sets SelectCourse to null.
            this.lstCourse = this.SearchCourse(this.courseInfo);
            this.LoadCourseData();

        }

        /// <summary>
        /// Marks candidates that have a ban at this slot. It gathers every ObjectId across the
        /// candidates and runs one query for the term. It then keeps, per candidate, the bans whose
        /// LimitTypeId is one of its ObjectIds. A matching candidate is set to Fail and gets the
        /// ban reasons added to its Remark.
        /// </summary>
        private void SetLimitBan(List<CourseInfoAssign> cias)
        {
            List<string> objectIds = new List<string>();
            cias.ForEach(n =>
            {
                if (n.CourseInfo != null && n.CourseInfo.ObjectIds != null)
                {
                    objectIds.AddRange(n.CourseInfo.ObjectIds);
                }
            });
            if (objectIds == null || objectIds.Count == 0)
            {
                return;
            }
            List<ScheduleLimitBan> limitsAll = PkConditionService.Instance.SearcheLimitBan(CommonConst.TermId, objectIds).ToList();
            if (limitsAll == null || limitsAll.Count <= 0)
            {
                return;
            }
            foreach (var item in cias)
            {
                if (item.CourseInfo != null && item.CourseInfo.ObjectIds != null)
                {
                    List<ScheduleLimitBan> limits = limitsAll.Where(n => item.CourseInfo.ObjectIds.Contains(n.LimitTypeId)).ToList();
                    if (limits != null && limits.Count > 0)
                    {
                        // A ban applies only when weekday, Knob (compared with the slot's Section)
                        // and time type all equal the slot's values.
                        List<ScheduleLimitBan> limitTime =
                            limits.Where(n => n.WeekDay == courseInfo.CourseItemEntity.WeekDay &&
                                   n.Knob == courseInfo.CourseItemEntity.Section &&
                                   n.TimeType == courseInfo.CourseItemEntity.TimeType).ToList();
                       
                        if (limitTime != null && limitTime.Count > 0)
                        {
                            item.AnalyseResult = AnalyseResult.Fail;
                            if (item.Remark == null ||item.Remark.Count==0)
                            {
                                item.Remark = limitTime.Select(n => n.Reason).ToList();
                            }
                            else
                            {
                                // A lone "可排" remark is dropped before the ban reasons are added,
                                // so it does not appear alongside them. Any other existing remarks
                                // are kept, and the reasons are appended after them.
                                if (item.Remark.Count == 1 && item.Remark[0].Equals("可排"))
                                {
                                    item.Remark.Clear();
                                }
                                item.Remark.AddRange(limitTime.Select(n => n.Reason).ToList());
                            }
                           
                        }
                    }
                }
            }
        }

        private void LoadCourseData()
        {
            if (this.lstCourse != null && this.lstCourse.Count > 0)
            {
                this.lstCourse.ForEach(m =>
                {
                    this.courseCollection.Add(m);
                });
                // The first entry is selected by default, which also makes the confirm command
                // executable.
                this.SelectCourse = this.lstCourse[0];
            }
            else
            {
                this.SelectCourse = null;
            }
        }
        /// <summary>
        /// 查询课程信息
        /// </summary>
        /// <param name="searchText"></param>
        private void SearchCourseInfo(string searchText)
        {
            this.courseCollection.Clear();
            if (this.lstCourse == null || this.lstCourse.Count == 0)
            {
                return;
            }
            foreach (CourseInfoAssign item in this.lstCourse)
            {
                // An empty search text matches every cached entry. Entries are added in their
                // cached order.
                if (string.IsNullOrEmpty(searchText) || IsSearch(item, searchText))
                {
                    this.courseCollection.Add(item);
                }
            }
            if (courseCollection.Count > 0)
            {
                // After filtering, the first match becomes the selection; if nothing matches, the
                // selection is cleared.
                this.SelectCourse = courseCollection[0];
            }
            else
            {
                this.SelectCourse = null;
            }
          
        }

        /// <summary>
        /// 判断课程老师班级是否量表
        /// </summary>
        /// <param name="info"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool IsSearch(CourseInfoAssign info, string text)
        {
            if (info != null && !string.IsNullOrWhiteSpace(text))
            {
                // The match is a case-sensitive substring test on course names, checked before
                // teacher names.
                int count = info.CourseNames.Count(m => m.Contains(text));
                if (count > 0)
                {
                    return true;
                }
                List<string> teacherNameList = new List<string>();
                foreach (string teacher in info.TeacherNames)
                {
                    // A teacher entry can hold several comma-separated names. For example, "A,B"
                    // splits into "A" and "B", so text matching either one selects the course.
                    teacherNameList.AddRange(Regex.Split(teacher, ","));
                }
                count = teacherNameList.Count(m => m.Contains(text));
                
                if (count > 0)
                {
                    return true;
                }
                return false;
               
            }
            return false;
        }
        /// <summary>
        /// 弹出提示信息
        /// </summary>
        /// <param name="text"></param>
        private void ShowDialog(string text)
        {
            // The message text is sent on the "error" token for a listener to display.
            Messenger.Default.Send<string>(text, "error");
        }
        /// <summary>
        /// 关闭AssignCourseWindow窗体
        /// </summary>
        private void CloseWindow(bool isTrue)
        {
            // The bool tells the listener whether the dialog was confirmed (true) or cancelled
            // (false).
            Messenger.Default.Send<bool>(isTrue, this.viewKey);
        }
        private List<CourseInfoAssign> SearchCourse(AssignCourse info)
        {
            // Asks the service for the candidate courses for the term in CommonConst.TermId, using
            // the slot's data.
            return this.service.GetCourseInfoByCurWeek(CommonConst.TermId, info);
        }
        #endregion
    }
}
