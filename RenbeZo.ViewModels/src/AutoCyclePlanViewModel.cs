/*
 * Drives the automatic scheduling screen: the user picks teaching weeks, a teaching-plan check
 * runs, and then the service schedules those weeks while it reports progress. Commands wired onto
 * ViewObject start, retry, cancel or continue a run, and the week list is rebuilt from the cached
 * term when the term changes or base data loads. A run goes StartCyclePlan,
 * VerifyTechPlanRational, VerifyResult, StartAutoPK. The service's callbacks fill queueProcess, a
 * background Process loop turns each status into a stepped percentage and stage text on the UI
 * thread, and LoadPkResult copies its final result into Result. ViewObject, Result and
 * CommonConst.IsAutoSchedling are read and written from both the UI thread and the worker.
 */
using CommonHelper;
using System;
using GalaSoft.MvvmLight;
using System.Windows;
using RenbeZo.Models;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Models.View;
using System.Collections.ObjectModel;
using System.Linq;
using RenbeZo.Services;
using System.Diagnostics;
using GalaSoft.MvvmLight.Views;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using RenbeZo.Models.Enums;
using System.Threading.Tasks;
using System.Threading;
using RenbeZo.IServices;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    public class AutoCyclePlanViewModel : ViewModelBase
    {
        #region Fields
        private readonly IAutoCyclePlanService service;
        AutoCyclePlanObject mViewObject = new AutoCyclePlanObject();
        AutoCyclePlanResult mResult = new AutoCyclePlanResult();

        /// <summary>
        /// Set while CheckChanged syncs the header checkbox, so SelectAll returns without rewriting
        /// the per-week selections.
        /// </summary>
        bool isSingle = false;
        /// <summary>
        /// Week numbers last collected by CanStartPk; StartAutoPK sends this list to the service.
        /// </summary>
        List<int> lstSelectWeeks = new List<int>();

        /// <summary>
        /// Restarted when a run starts and stopped at the 100% step, where its elapsed time becomes
        /// the result's Time.
        /// </summary>
        Stopwatch stopSchedule = new Stopwatch();
        /// <summary>
        /// Receives the status results from the service callback; StartAutoPK swaps in a new queue
        /// for each run, and a Process loop stops once this field no longer holds the queue it
        /// began with.
        /// </summary>
        ConcurrentQueue<AutoCyclePlanResult> queueProcess = new ConcurrentQueue<AutoCyclePlanResult>();
        #endregion
        #region Rpoperties

        public AutoCyclePlanObject ViewObject
        {
            get { return mViewObject; }
            set
            {
                if (mViewObject == value)
                    return;
                mViewObject = value;
                this.RaisePropertyChanged("ViewObject");
            }
        }
        public AutoCyclePlanResult Result
        {
            get { return mResult; }
            set
            {
                if (mResult == value)
                    return;
                mResult = value;
                this.RaisePropertyChanged("Result");
            }
        }
        #endregion
        #region Constructed
        /// <summary>
        /// The commands are set on the ViewObject instance that exists now, so a ViewObject
        /// assigned later through the setter does not get them from here.
        /// </summary>
        public AutoCyclePlanViewModel(IAutoCyclePlanService dataService)
        {
            this.service = dataService;
            RegisterEvent();
            RegisterMessenger();
        }

        private void RegisterEvent()
        {
            ViewObject.SelectAllCommand = new RelayCommand<bool>(SelectAll);
            ViewObject.StartCommand = new RelayCommand(StartCyclePlan, CanStartPk);
            ViewObject.TryAgainCommand = new RelayCommand(TryAgain);
            ViewObject.SeeScheduleCommand = new RelayCommand(SeeSchedule);
            ViewObject.ResultCommand = new RelayCommand(SeeResult);
            ViewObject.InitCommand = new RelayCommand(Init);
            ViewObject.CancelScheduleCommand = new RelayCommand(CancelSchedule);
            ViewObject.OpenTechPlanInfoCommand = new RelayCommand(OpenWebTechPlanCommand);
            ViewObject.IsCanContinuePKCommand = new RelayCommand(IsCanPkCommand);
        }

        /// <summary>
        /// Runs as each WeekItem's CheckAction when a week is toggled: the header checkbox becomes
        /// checked only if no week is unselected, and an empty list is skipped. isSingle is raised
        /// around the update so that the SelectAll call here, and any other during it, leaves the
        /// individual weeks as they are.
        /// </summary>
        private void CheckChanged()
        {
            if (ViewObject.WeekInfos != null && ViewObject.WeekInfos.Count() > 0)
            {
                isSingle = true;
                ViewObject.IsCheckAll = ViewObject.WeekInfos.FirstOrDefault((M) => !M.IsSelected) == null;
                SelectAll(ViewObject.IsCheckAll);
                isSingle = false;
            }
        }

        //取消排课
        private void CancelSchedule()
        {
            // The cancel request goes to the service, and the panel flag is cleared at once
            // without waiting for a cancelled status.
            service.CancelSchedule();
            ViewObject.IsAutoPKPlanControl = false;
        }

        private void IsCanPkCommand()
        {
            // Goes straight to the continue branch, which starts scheduling without running the
            // teaching-plan check again.
            VerifyResult(AutoCyclePlanStatus.是否继续排课);
        }

        //打开web端教学计划超标视图
        private void OpenWebTechPlanCommand()
        {
            var url = service.GetTechPlanWebUrl();
            // An empty or null URL is only logged, and nothing is opened.
            if (string.IsNullOrEmpty(url))
            {
                Log.SaveAs(GetType(), "【程序异常】获取web端教学课程超标URL出错！");
                return;
            }

            new Process { StartInfo = { FileName = url } }.Start();

        }

        /// <summary>
        /// Restores the idle state: it clears the running flags, re-enables the start panel,
        /// rebuilds the week list and then selects every week.
        /// </summary>
        private void Init()
        {
            //初始化第一次排课状态
            SetFirstPk();
            CommonConst.IsAutoSchedling = false;
            ViewObject.IsAutoPking = false;
            ViewObject.IsCanCancelSchedule = false;
            ViewObject.CanAutoCyclePlan = true;
            ViewObject.ShowCyclePlan = true;
            if (ViewObject.IsCheckAll)
            {
                ViewObject.IsCheckAll = false;
            }

            SearchWeekly();
            SelectAll(true);
        }
        /// <summary>
        /// 注册消息
        /// </summary>
        private void RegisterMessenger()
        {
            //注册切换学期成功触发事件
            Messenger.Default.Register<string>(this, "TermSelected", (o) =>
            {
                // Skipped entirely while dummy data is active, so the screen keeps its current
                // weeks and flags.
                if (CommonConst.IsDummyData)
                    return;
                CommonConst.IsAutoSchedling = false;

                ViewObject.IsAutoPking = false;
                ViewObject.IsCanCancelSchedule = false;
                ViewObject.ShowCyclePlan = true;
                if (ViewObject.IsCheckAll)
                {
                    ViewObject.IsCheckAll = false;
                }
                // After the rebuild the header is checked and every week is selected, so a new
                // term starts with all weeks chosen.
                SearchWeekly();
                ViewObject.IsCheckAll = true;
                SelectAll(true);
            });
            //注册基础数据加载完成触发事件
            Messenger.Default.Register<string>(this, "BaseDataLoad", o =>
            {
                // Only the weeks are rebuilt here; SearchWeekly creates them selected, so the
                // header is set checked to match.
                SearchWeekly();
                ViewObject.IsCheckAll = true;
            });
        }
        #endregion
        #region Methoeds
        /// <summary>
        /// 显示第一次排课提示
        /// </summary>
        private void SetFirstPk()
        {
            DateTime lastPkTime;
            // LastPkTime is formatted from the out value in every case, including when isFirstPk
            // is true.
            var isFirstPk = service.IsFirstAutoPk(CommonConst.UserId, out lastPkTime);
            ViewObject.LastPkTime = lastPkTime.ToString("yyyy-MM-dd HH:mm:ss");
            ViewObject.IsFirstAutoPk = isFirstPk;
        }
        /// <summary>
        /// 检验是否能继续下一步的开始排课
        /// </summary>
        /// <returns></returns>
        private bool CanStartPk()
        {
            // Serves as the start command's can-execute check and also stores the selected week
            // numbers, so StartAutoPK sends the weeks seen by the latest check. With no weeks, or
            // none selected, it returns false and leaves the previous list in place.
            if (ViewObject.WeekInfos != null && ViewObject.WeekInfos.Count > 0)
            {
                var obj = (from week in ViewObject.WeekInfos
                           where week.IsSelected
                           select week.WeekNumber).ToList();
                if (obj.Count > 0)
                {
                    lstSelectWeeks = obj;
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// 开始排课数据初始化，并开始验证TechPlanRational
        /// </summary>
        private async void StartCyclePlan()
        {
            ViewObject.IsAutoPKPlanControl = true;
            await VerifyTechPlanRational();
        }
        /// <summary>
        /// 开始验证TechPlanRational
        /// </summary>
        public async Task VerifyTechPlanRational()
        {
            // Hides every panel except the initial text and zeroes the stage values, so a retry
            // starts from a blank progress display.
            ViewObject.InitTextIsShow = true;
            ViewObject.ErrorIsShow = false;
            ViewObject.TechPlanlimitsIsShow = false;
            ViewObject.AutoPKTextIsShow = false;
            ViewObject.PkResultIsShow = false;

            Result.PkRate = 0;
            Result.ReadyResult = 0;
            Result.CalcResult = 0;
            Result.WriteDataResult = 0;
            Result.CompletedResult = 0;

            // The check phase reports 15% before the service call and 32% after it; the scheduling
            // phase later resumes at 50.
            Result.PkRate = 15;
            Thread.Sleep(1000);

            TechPlanRational techPlanRational = await service.VerifyTechPlanRational(1);
            Result.PkRate = 32;
            // A null result is handled as 检测失败, whose message reports a server connection failure.
            if (techPlanRational == null)
            {
                VerifyResult(AutoCyclePlanStatus.检测失败);
                return;
            }

            var time = techPlanRational;
            // Scheduling continues only when no admin class, classroom or teacher exceeds its
            // weekly hours; any non-zero count shows the over-limit text instead. Example:
            // adminClass 2, teacher 0, classroom 1 gives "有2个班级、0个教师、1个教室…" and enables
            // cancelling.
            if (time.result.adminClass == 0 && time.result.classroom == 0 && time.result.teacher == 0)
            {
                VerifyResult(AutoCyclePlanStatus.是否继续排课);
            }
            else
            {
                VerifyResult(AutoCyclePlanStatus.检测学时超标, time);
            }
        }
        /// <summary>
        /// 根据不同的检测类型初始化界面
        /// </summary>
        /// <param name="rutType"></param>
        /// <param name="model"></param>
        private void VerifyResult(AutoCyclePlanStatus rutType, TechPlanRational model = null)
        {
            // The four message panels are hidden first, so each branch shows at most its own
            // panel; model is read only by the 检测学时超标 branch and must be non-null there.
            ViewObject.InitTextIsShow = false;
            ViewObject.ErrorIsShow = false;
            ViewObject.TechPlanlimitsIsShow = false;
            ViewObject.AutoPKTextIsShow = false;
            switch (rutType)
            {
                // Reached from the 88% progress step in Process, where it shows the result panel.
                case AutoCyclePlanStatus.数据保存成功:
                    ViewObject.PkResultIsShow = true;
                    ViewObject.AutoPKTextIsShow = false;
                    break;
                case AutoCyclePlanStatus.检测学时超标:
                    //获取数据失败-学时信息超标
                    Result.CalcResult = 2;
                    ViewObject.TechPlanlimitsText = string.Format("有{0}个班级、{1}个教师、{2}个教室安排的周学时超过了最大可排周学时",
                       model.result.adminClass, model.result.teacher, model.result.classroom);
                    ViewObject.TechPlanlimitsIsShow = true;
                    ViewObject.IsCanCancelSchedule = true;
                    break;
                case AutoCyclePlanStatus.检测失败:
                    Result.CalcResult = 1;
                    ViewObject.AutoPKPlanViewIsEnabled = true;
                    ViewObject.ErrorType = "检测进度：";
                    ViewObject.ErrorString = " 检测失败，无法连接服务器！";
                    ViewObject.ErrorIsShow = true;
                    ViewObject.AutoPKPlanViewIsEnabled = true;
                    ViewObject.IsCanCancelSchedule = true;
                    break;
                case AutoCyclePlanStatus.是否继续排课:
                    //继续排课
                    Result.CalcResult = 1;
                    ViewObject.AutoPKTextIsShow = true;
                    ViewObject.IsCanCancelSchedule = false;
                    ViewObject.ErrorIsShow = false;
                    ViewObject.TechPlanlimitsIsShow = false;
                    StartAutoPK();
                    break;
                // These statuses belong to the progress stream handled in Process, and here they
                // only leave the panels hidden.
                case AutoCyclePlanStatus.未知异常:
                case AutoCyclePlanStatus.启动成功:
                case AutoCyclePlanStatus.启动失败:
                case AutoCyclePlanStatus.获取数据成功:
                case AutoCyclePlanStatus.数据同步:
                case AutoCyclePlanStatus.获取数据失败:
                default:
                    break;
            }


        }

        /// <summary>
        /// Starts a run. It resets progress to 50%, marks scheduling active, gives the run a fresh
        /// queue and restarts the stopwatch. It then starts the Process loop before asking the
        /// service to schedule. IsAutoPking must be true before the service call, or PkResultReturn
        /// would drop the callbacks.
        /// </summary>
        private void StartAutoPK()
        {
            try
            {
                Result.PkRate = 50;
                CommonConst.IsAutoSchedling = true;
                ViewObject.IsAutoPking = true;
                ViewObject.IsCanCancelSchedule = true;
                ViewObject.ShowCyclePlan = false;
                Result.Schedule = "启动排课程序...";
                // A new queue makes any loop left from an earlier run exit, because that loop's
                // captured queue no longer matches this field.
                queueProcess = new ConcurrentQueue<AutoCyclePlanResult>();
                stopSchedule.Restart();
                Task.Factory.StartNew(() => Process())
                            .ContinueWith(task =>
                            {
                                // Process returns the final status result. It is null when the run
                                // was reset or replaced by a newer run, and the result panel is
                                // then not loaded.
                                var result = task.Result;
                                if (result == null) return;
                                DispatcherHelper.CheckBeginInvokeOnUI(() => LoadPkResult(result));
                                Thread.Sleep(100);
                                // After the result is loaded, the check result view is also opened
                                // when the service's IsExistsSchoolOfNotCondition check for the
                                // current term is true.
                                if (service.IsExistsSchoolOfNotCondition(CommonConst.TermId))
                                {
                                    DispatcherHelper.CheckBeginInvokeOnUI(SeeResult);
                                }
                            });

                // lstSelectWeeks comes from the last CanStartPk call, and PkResultReturn receives
                // each status update.
                service.StartAutoPk(CommonConst.TermId, CommonConst.UserId, lstSelectWeeks, ViewObject.IsCheckClear,
                                    PkResultReturn);

            }
            catch (Exception ex)
            {
                // A failure to start puts the screen back to idle, then logs and uploads the
                // exception.
                CommonConst.IsStartSyncTask = true;
                CommonConst.IsAutoSchedling = false;
                ViewObject.IsAutoPking = false;
                ViewObject.IsCanCancelSchedule = false;
                ViewObject.ShowCyclePlan = true;
                Log.SaveLogAndUpload(GetType(), "自动排课异常：", ex);
            }
        }

        private void PkResultReturn(AutoCyclePlanResult resut)
        {
            // Results that arrive after IsAutoPking was cleared, by LoadPkResult, Init, a term
            // switch or a failed start, are dropped instead of queued.
            if (!ViewObject.IsAutoPking) return;
            queueProcess.Enqueue(resut);
        }

        /// <summary>
        /// 自动排课结果处理
        /// </summary>
        /// <param name="result"></param>
        private void LoadPkResult(AutoCyclePlanResult result)
        {
            // Copies the statistics into the existing Result instance, which keeps the progress
            // fields (PkRate, Schedule and the stage values) it already holds; the running flags
            // are cleared afterwards.
            Result.SuccessRate = result.SuccessRate;
            Result.Time = result.Time;
            Result.ClassCount = result.ClassCount;
            Result.ExhaustedClass = result.ExhaustedClass;
            Result.NotExhaustedClass = result.NotExhaustedClass;
            Result.TeacherCount = result.TeacherCount;
            Result.ExhaustedTeacher = result.ExhaustedTeacher;
            Result.NotExhaustedTeacher = result.NotExhaustedTeacher;
            Result.ClassRoomCount = result.ClassRoomCount;
            Result.ExhaustedClassRoom = result.ExhaustedClassRoom;
            Result.NotExhaustedClassRoom = result.NotExhaustedClassRoom;
            ViewObject.IsAutoPking = false;
            CommonConst.IsAutoSchedling = false;
        }

        //自动排课查看进度
        private AutoCyclePlanResult Process()
        {
            // Runs on a worker thread and polls the run's queue every 100 ms. Each status maps to
            // a target percentage, and the display steps one percent at a time from the current
            // value up to that target, with stage text posted to the UI at fixed percentages.
            // Example: 启动成功 (5), 数据同步 (13), 执行成功 (63), 流程结束 (100) walk 1–5, 6–13, 14–63 and
            // 64–100. The messages at 25 and 38 therefore appear even without their own statuses,
            // and 88 and 100 fire in the last batch.
            AutoCyclePlanResult result = null;
            var isEnable = false;
            // ready is 1 while the run is healthy and 2 after a failure, timeout or cancel. It is
            // written into the stage result values, and only 1 lets the normal stage text show.
            var ready = 1;
            int curRate = 0;
            // Holds the 数据保存成功 result, which carries the final statistics, so that 流程结束 returns it
            // instead of the end-of-flow message.
            AutoCyclePlanResult abnormal = null;
            var queue = queueProcess;
            // The loop ends on a terminal status, when IsAutoPking is cleared, or when a newer run
            // replaces queueProcess.
            while (!isEnable && ViewObject.IsAutoPking && queue == queueProcess)
            {
                if (queue.TryDequeue(out result))
                {
                    var rate = 0;
                    switch (result.Status)
                    {
                        case AutoCyclePlanStatus.启动成功:
                            rate = 5;
                            break;
                        case AutoCyclePlanStatus.启动失败:
                            rate = 6;
                            break;
                        case AutoCyclePlanStatus.数据同步:
                            rate = 13;
                            break;
                        case AutoCyclePlanStatus.获取数据成功:
                            rate = 25;
                            break;
                        case AutoCyclePlanStatus.获取数据失败:
                            rate = 38;
                            break;
                        case AutoCyclePlanStatus.执行成功:
                            rate = 63;
                            break;
                        // rate stays 0, so this status moves no progress; it is only kept for the
                        // final result.
                        case AutoCyclePlanStatus.数据保存成功:
                            abnormal = result;
                            break;
                        case AutoCyclePlanStatus.流程结束:
                            rate = 100;
                            isEnable = true;
                            if (abnormal != null) { result = abnormal; }
                            break;
                        // Failure statuses jump to 100 with ready set to 2. The remaining steps
                        // then write 2 into the stage values they pass, and step 100 shows the
                        // failure text.
                        case AutoCyclePlanStatus.未知异常:
                        case AutoCyclePlanStatus.执行超时:
                            ready = 2;
                            rate = 100;
                            isEnable = true;
                            ViewObject.AutoPKPlanViewIsEnabled = true;
                            ViewObject.ErrorType = "排课进度：";
                            ViewObject.ErrorString = " 排课失败，无法连接服务器！";
                            ViewObject.ErrorIsShow = true;
                            ViewObject.AutoPKPlanViewIsEnabled = true;
                            ViewObject.IsCanCancelSchedule = true;
                            ViewObject.IsCanCancelSchedule = false;
                            break;
                        // Cancellation ends the same way as a failure, but leaves the error panel
                        // untouched.
                        case AutoCyclePlanStatus.排课已取消:
                            ready = 2;
                            rate = 100;
                            isEnable = true;
                            break;
                    }

                    // Nothing steps when rate is not above curRate, as with 数据保存成功 or a status
                    // whose percentage has already been passed.
                    for (int i = curRate; i < rate; i++)
                    {
                        curRate = i + 1;
                        // PkRate is raised here only above 50, the value StartAutoPK set, and it
                        // never moves backwards; below 50 only the stage messages change.
                        if (curRate>50 && Result.PkRate<=curRate)
                        {
                            Result.PkRate = curRate;
                        }

                        // stepRate is copied for each step, so each percent case runs once; result
                        // is still captured by reference.
                        var stepRate = curRate;
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Console.WriteLine("********************************* Result.PkRate:" + stepRate);

                            switch (stepRate)
                            {
                                case 5:
                                    Result.Schedule = "准备自动排课...";
                                    break;
                                case 6:
                                    if (result.LineUpCount > 0)
                                        Result.Schedule = string.Format("还有{0}人在排队，请稍后...", result.LineUpCount);
                                    break;
                                case 13:
                                    if (ready == 1)
                                    {
                                        Result.Schedule = "开始自动排课...";
                                    }
                                    Result.ReadyResult = ready;
                                    //排课过程不允许取消
                                    ViewObject.IsCanCancelSchedule = false;
                                    break;
                                case 25:
                                    if (ready == 1)
                                        Result.Schedule = "正在读取预排表数据...";
                                    break;
                                case 38:
                                    if (ready == 1)
                                    {
                                        Result.Schedule = "正在分配教学班...";
                                    }
                                    Result.CalcResult = ready;
                                    break;
                                case 63:
                                    if (ready == 1)
                                        Result.Schedule = "正在写入排课数据,请耐心等待...";

                                    break;
                                // 88 is the completion step: it sets the stage values and shows
                                // the result panel, and cancelling is allowed again.
                                case 88:
                                    if (ready == 1)
                                    {
                                        Result.Schedule = "排课已完成！";
                                    }
                                    Result.WriteDataResult = ready;
                                    Result.CompletedResult = ready;
                                    Result.PkRate = stepRate;
                                    //排课结束（包括取消、超时、成功）允许取消
                                    ViewObject.IsCanCancelSchedule = true;
                                    VerifyResult(AutoCyclePlanStatus.数据保存成功);
                                    break;
                                case 100:
                                    // The elapsed time goes into the result this loop returns, and
                                    // LoadPkResult then copies it into Result.Time.
                                    stopSchedule.Stop();
                                    result.Time = stopSchedule.Elapsed;
                                    if (ready == 2)
                                    {
                                        switch (result.Status)
                                        {
                                            case AutoCyclePlanStatus.排课已取消:
                                                Result.Schedule = "自动排课取消";
                                                break;
                                            case AutoCyclePlanStatus.执行超时:
                                                Result.Schedule = "自动排课超时";
                                                break;
                                            default:
                                                Result.Schedule = "自动排课失败";
                                                break;
                                        }
                                        ViewObject.IsCanCancelSchedule = true;
                                    }
                                    break;
                            }
                        });
                        // Each step waits 100 ms, so a jump from 63 to 100 animates for about 3.7
                        // seconds.
                        Thread.Sleep(100);
                    }

                }

                Thread.Sleep(100);
            }
            return isEnable ? result : null;
        }
        /// <summary>
        /// 重试
        /// </summary>
        private void TryAgain()
        {
            // Re-reads the first-run state, then runs the check again with the weeks held in
            // lstSelectWeeks.
            SetFirstPk();
            StartCyclePlan();
        }
        /// <summary>
        /// 查看课程表
        /// </summary>
        private void SeeSchedule()
        {
            Messenger.Default.Send(ViewLevelEnum.课程视图, MessengerTokenEnum.视图切换);
        }
        /// <summary>
        /// 查看查询结果
        /// </summary>
        private void SeeResult()
        {
            // Also posted at the end of a run when the service's condition check for the term is
            // true.
            Messenger.Default.Send(true, MessengerTokenEnum.排课检查结果视图);
        }

        /// <summary>
        /// 查询周次信息
        /// </summary>
        public void SearchWeekly()
        {
            try
            {
                var term = MemoryCacheHelper.Default.Get("term") as TermInfo;
                // Without a cached term, the week list is left unchanged.
                if (term == null)
                {
                    return;
                }
                ViewObject.IsBusy = true;
                List<WeekItem> objList = new List<WeekItem>();
                // Every week of the term's calendar starts selected, with the current week flagged
                // and CheckChanged attached so that toggling a week updates the header.
                foreach (var week in ScheduleHelper.ToWeekly(null, term, CommonDataHelper.WeekCalendar))
                {
                    WeekItem model = new WeekItem();
                    model.CheckAction = CheckChanged;
                    model.WeekNumber = week.KeyId;
                    model.IsSelected = true;
                    if (CommonConst.CurWeek == week.KeyId)
                    {
                        model.IsThisWeek = true;
                    }
                    objList.Add(model);
                }
                ViewObject.WeekInfos = new ObservableCollection<WeekItem>(objList);
                ViewObject.IsBusy = false;
                // All weeks were created selected, so this is true; an empty list also gives true.
                ViewObject.IsCheckAll = ViewObject.WeekInfos.FirstOrDefault((M) => !M.IsSelected) == null;

            }
            catch (Exception e)
            {
                // Errors are only logged.
                Log.SaveAs(typeof(AutoCyclePlanViewModel), "自动排课查询失败", e);
            }
        }

        /// <summary>
        /// 全部复选
        /// </summary>
        /// <param name="isChecked"></param>
        public void SelectAll(bool isChecked)
        {
            // Skipped while CheckChanged is syncing the header, and when no week list has been
            // built yet.
            if (isSingle) return;
            if (ViewObject.WeekInfos == null) return;
            foreach (var item in ViewObject.WeekInfos)
            {
                item.IsSelected = isChecked;
            }
        }

        #endregion


    }
}
