/*
 * Drives a dialog that clears school scheduling data, either for one item or in batch for a whole
 * schedule, and reports the outcome per item type. The constructor fills the week and weekday
 * lists for batch mode, wires the commands and loads service data. Load then sets up the week
 * range and, half a second later, starts clearing automatically if any week is selected.
 * StartClear calls the service on a worker thread, stores and caps the results, then on the UI
 * thread refreshes their hints and switches JumpPage to the matching completion page. IsStartClear
 * is shared state that both marks a clear in progress and blocks the close request.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.ClearSchool;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// View model whose JumpPage value tells the view which page to show: the start page, the
    /// single result page or the batch result page.
    /// </summary>
    public class ClearSchoolViewModel : ViewModelBase
    {
        #region 字段属性

        /// <summary>
        /// 清除参数设置类
        /// </summary>
        private ClearSchoolParamInfo param;

        /// <summary>
        /// 总周数
        /// </summary>
        private int weekCount;

        private string jumpPage;
        private bool isStartClear;
        private ClearSchoolResultInfo singleClearResult;
        private ClearSchoolResultInfo classClearResult;
        private ClearSchoolResultInfo teacherClearResult;
        private ClearSchoolResultInfo classRoomClearResult;
        private ClearSchoolResultInfo courseClearResult;

        /// <summary>
        /// 清除服务
        /// </summary>
        private IClearSchoolService service;

        #region 跳转页面
        /// <summary>
        /// Page keys assigned to JumpPage; the view is expected to match on these exact string
        /// values.
        /// </summary>
        private class JumpPages
        {
            /// <summary>
            /// 开始清除
            /// </summary>
            public static string StartClear = "StartClear";

            /// <summary>
            /// 单选清除结果
            /// </summary>
            public static string SingleClearCompleted = "SingleClearCompleted";


            /// <summary>
            /// 批量清除结果
            /// </summary>
            public static string BatchClearCompleted = "BatchClearCompleted";
        }
        #endregion
        /// <summary>
        /// 跳转页面
        /// </summary>
        public string JumpPage
        {
            // Setting the same value again raises no change notification, so reassigning the
            // current page does not refresh the view.
            get { return jumpPage; }
            set
            {
                if (jumpPage == value) return;
                jumpPage = value;
                RaisePropertyChanged("JumpPage");
            }
        }

        /// <summary>
        /// 开始周次
        /// </summary>
        public int StartWeek
        {
            get { return startWeek; }
            set
            {
                if (startWeek == value) return;
                startWeek = value;
                RaisePropertyChanged("StartWeek");
            }
        }
        private int startWeek;

        /// <summary>
        /// 结束周次
        /// </summary>
        public int TotalWeek
        {
            get { return totalWeek; }
            set
            {
                if (totalWeek == value) return;
                totalWeek = value;
                RaisePropertyChanged("TotalWeek");
            }
        }
        private int totalWeek;

        /// <summary>
        /// 选择周次集合
        /// </summary>
        public List<int> SelectWeekCollection
        {
            get { return selectWeekCollection; }
            set
            {
                if (selectWeekCollection == value) return;
                selectWeekCollection = value;
                RaisePropertyChanged("SelectWeekCollection");
            }
        }
        private List<int> selectWeekCollection;

        /// <summary>
        /// 是否正在清除
        /// </summary>
        public bool IsStartClear
        {
            // While true, the close request is answered with false, so the window stays open until
            // the clear finishes.
            get { return isStartClear; }
            set
            {
                if (isStartClear == value) return;
                isStartClear = value;
                RaisePropertyChanged("IsStartClear");
            }
        }

        /// <summary>
        /// 单选清除结果
        /// </summary>
        public ClearSchoolResultInfo SingleClearResult
        {
            get { return singleClearResult; }
            set
            {
                if (singleClearResult == value) return;
                singleClearResult = value;
                RaisePropertyChanged("SingleClearResult");
            }
        }

        /// <summary>
        /// 班级清除结果
        /// </summary>
        public ClearSchoolResultInfo ClassClearResult
        {
            get { return classClearResult; }
            set
            {
                if (classClearResult == value) return;
                classClearResult = value;
                RaisePropertyChanged("ClassClearResult");
            }
        }

        /// <summary>
        /// 教室清除结果
        /// </summary>
        public ClearSchoolResultInfo ClassRoomClearResult
        {
            get { return classRoomClearResult; }
            set
            {
                if (classRoomClearResult == value) return;
                classRoomClearResult = value;
                RaisePropertyChanged("ClassRoomClearResult");
            }
        }

        /// <summary>
        /// 老师清除结果
        /// </summary>
        public ClearSchoolResultInfo TeacherClearResult
        {
            get { return teacherClearResult; }
            set
            {
                if (teacherClearResult == value) return;
                teacherClearResult = value;
                RaisePropertyChanged("TeacherClearResult");
            }
        }

        /// <summary>
        /// 课程清除结果
        /// </summary>
        public ClearSchoolResultInfo CourseClearResult
        {
            get { return courseClearResult; }
            set
            {
                if (courseClearResult == value) return;
                courseClearResult = value;
                RaisePropertyChanged("CourseClearResult");
            }
        }

        #endregion

        #region 命令委托
        /// <summary>
        /// 初始化命令   
        /// </summary>
        public ICommand InitCommand { get; set; }

        /// <summary>
        /// 开始清除
        /// </summary>
        public ICommand StartClearCommand { get; set; }

        /// <summary>
        /// 重新清除
        /// </summary>
        public ICommand JumpStartClearCommand { get; set; }

        /// <summary>
        /// 选项勾选变化
        /// </summary>
        public ICommand ItemCheckChangedCommand { get; set; }

        /// <summary>
        /// 退出按钮
        /// </summary>
        public ICommand CloseWinCommand { get; private set; }
        #endregion

        /// <summary>
        /// Clears the school view model.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <param name="service">The service.</param>
        public ClearSchoolViewModel(ClearSchoolParamInfo param, IClearSchoolService service)
        {
            this.service = service;
            this.param = param;

            //如果是批量清除，默认勾选所有条件
            if (this.param.ItemType == TreeItemType.Schedule)
            {
                // Batch mode starts in the clearing state, so a close request made before the
                // automatic clear completes is refused.
                IsStartClear = true;    //默认正在清除状态

                // Selects every week, taking each KeyId from the weekly list built for
                // CommonConst.TotalWeek weeks.
                param.ClearWeekItems = ScheduleHelper.ToWeekly(CommonConst.TotalWeek)
                    .Select(M => { return M.KeyId; }).ToList();
                // Selects every weekday by taking each key in CommonConst.WeekDays.
                param.ClearWeekDays = CommonConst.WeekDays.Select(M => { return M.Key; }).ToList();
            }
                        
            //关闭界面
            Messenger.Default.Register<NotificationMessageAction<bool>>(this, (msg) =>
                {
                    // Only this notification is handled; any other NotificationMessageAction<bool>
                    // is ignored.
                    if (msg.Notification == "CloseClearSchoolView")
                    { 
                        // Replies to the sender with whether closing is allowed, which is the
                        // inverse of IsStartClear.
                        msg.Execute(CloseThisWin());
                    }
                });

            SelectWeekCollection = new List<int>();
            
            // The property now holds the same list instance as param.ClearWeekItems, so CanClear
            // checks exactly the weeks sent to the service. Outside batch mode this is whatever
            // the caller put in param, possibly null.
            SelectWeekCollection = param.ClearWeekItems;
            InitCommand = new RelayCommand(Load);
            // CanClear gates the command, so the command cannot run without at least one selected
            // week.
            StartClearCommand = new RelayCommand(StartClear, CanClear);
            JumpStartClearCommand = new RelayCommand(JumpStartClear);

            // Service data is loaded during construction, before InitCommand runs Load.
            service.LoadData();
        }

        private bool CanClear()
        {
            // False for both a null and an empty week list; Load's automatic start also relies on
            // this check.
            return SelectWeekCollection != null && SelectWeekCollection.Any();
        }

        /// <summary>
        /// 加载
        /// </summary>
        private void Load()
        {
            try
            {
                // The term id must be on param before StartClear passes param to the service.
                param.TermId = CommonConst.TermId;
                JumpPage = JumpPages.StartClear;
                weekCount = CommonConst.TotalWeek;
                // Clearing starts from the week after the current one, e.g. CurWeek 5 gives
                // StartWeek 6.
                StartWeek = CommonConst.CurWeek + 1;
                TotalWeek = weekCount;
            }
            catch (Exception ex)
            {
                string text = "加载清除信息失败。";
                // Reports the error and logs it, but the automatic start below still runs.
                ShowDialog(text);
                Log.SaveAs(GetType(), text, ex);
            }


            // Runs on a worker thread and waits 500 ms, then starts clearing without user action
            // if weeks are selected.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(500);

                if (CanClear())
                {
                    // StartClear changes bound properties, so it is marshalled to the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        StartClear();
                    });
                }
            });
        }


        /// <summary>
        /// 开始清除
        /// </summary>
        private void StartClear()
        {
            // Set before the worker starts, so a close request is refused for the whole operation.
            IsStartClear = true;

            Task.Factory.StartNew(() =>
            {
                // Short delay before the service call, which then runs on the worker thread so the
                // UI stays responsive.
                Thread.Sleep(100);
                IEnumerable<ClearSchoolResultInfo> resulttInfos = null;

                try
                {
                    resulttInfos = service.ClearSchool(param);
                }
                catch (Exception ex)
                {
                    string text = "清除失败。";
                    // The error dialog is shown on the UI thread while logging stays on the
                    // worker; the code then carries on with empty results.
                    DispatcherHelper.CheckBeginInvokeOnUI(
                          () =>
                          {
                              ShowDialog(text);
                          });

                    Log.SaveAs(GetType(), text, ex);
                }

                if (resulttInfos == null)
                {
                    // An empty list lets the lookups below yield null results instead of throwing,
                    // so the completion page is still shown.
                    resulttInfos = new List<ClearSchoolResultInfo>();
                }

                // In batch mode the first result of each of the four item types is picked; a type
                // with no result leaves its property null. These setters run on the worker thread.
                if (param.ItemType == TreeItemType.Schedule)
                {
                    ClassClearResult = resulttInfos.FirstOrDefault(m => { return m.ItemType == TreeItemType.Class; });
                    SetObjectResult(ClassClearResult);
                    CourseClearResult = resulttInfos.FirstOrDefault(m => { return m.ItemType == TreeItemType.Course; });
                    SetObjectResult(CourseClearResult);
                    ClassRoomClearResult = resulttInfos.FirstOrDefault(m => { return m.ItemType == TreeItemType.ClassRoom; });
                    SetObjectResult(ClassRoomClearResult);
                    TeacherClearResult = resulttInfos.FirstOrDefault(m => { return m.ItemType == TreeItemType.Teacher; });
                    SetObjectResult(TeacherClearResult);   
                }
                else
                {
                    // Otherwise only the first result whose type matches the requested item type
                    // is kept.
                    SingleClearResult = resulttInfos.FirstOrDefault(m => { return m.ItemType == param.ItemType; });
                    SetObjectResult(SingleClearResult);
                }
				
                // Hints are refreshed and the page switched on the UI thread; clearing
                // IsStartClear last allows closing only after the result page is set.
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () =>
                    {
                        if (param.ItemType == TreeItemType.Schedule)
                        {
                            if (ClassClearResult != null)
                            { 
                                ClassClearResult.UpdateHints();
                            }
							if (CourseClearResult != null)
							{ 
								CourseClearResult.UpdateHints();
							}
							if (ClassRoomClearResult != null)
							{ 
								ClassRoomClearResult.UpdateHints();
							}
							if (TeacherClearResult != null)
							{ 
								TeacherClearResult.UpdateHints();
							}

                            // Batch mode always ends on the batch page, even when every result is
                            // null.
                            JumpPage = JumpPages.BatchClearCompleted;
                        }
                        else
                        {
                            if (SingleClearResult != null)
                            {
                                SingleClearResult.UpdateHints();
                            }

                            JumpPage = JumpPages.SingleClearCompleted;
                        }

                        IsStartClear = false;

                    });
            });
        }

        /// <summary>
        /// Sets the object result.
        /// </summary>
        /// <param name="info">The information.</param>
        private void SetObjectResult(ClearSchoolResultInfo info)
        {
            // Missing results are skipped, which happens when the service returned no entry of
            // that type.
            if (info == null)
            {
                return;
            }

            // A null or empty hint list needs no capping.
            if (info.ErrorHints == null || !info.ErrorHints.Any())
            {
                return;
            }

            int count = info.ErrorHints.Count;
            const int maxCount = 100;

            // Lists longer than 100 are cut to 100 and a summary line is added. For example, 250
            // hints lose entries 100 to 249 and end as 101 lines. Exactly 100 are left as they
            // are.
            if (count > maxCount)
            {
                info.ErrorHints.RemoveRange(100, count - maxCount);
                var text = string.Format("共有{0}条失败原因，当前最大显示{1}条", count, maxCount);
                info.ErrorHints.Add(text);
            }
        }

        /// <summary>
        /// 显示对话窗口
        /// </summary>
        /// <param name="text">The text.</param>
        private void ShowDialog(string text)
        {
            // Sends the text as a string message with the "error" token; a receiver registered for
            // that token shows it.
            Messenger.Default.Send<string>(text, "error");
        }

        /// <summary>
        /// 开始重新清除
        /// </summary>
        private void JumpStartClear()
        {
            // Only goes back to the start page; clearing begins again when StartClearCommand runs.
            JumpPage = JumpPages.StartClear;
        }
        /// <summary>
        /// Closes my win.
        /// </summary>
        /// <returns></returns>
        private bool CloseThisWin()
        {
            // Closing is allowed only when no clear is in progress.
            return !IsStartClear;
        }
    }
}
