/*
 * Runs automatic timetabling on a background task and reports each stage through a caller-supplied
 * callback. Against the real server, StartAutoPk first pauses or finishes data sync and asks the
 * server to reset (state 0). It then polls (state 1) until the server signals readiness and keeps
 * a heartbeat (state 2) alive until completion. Next it optionally clears unlocked courses, runs
 * the scheduling algorithm and syncs again. A continuation translates failures into statuses,
 * stops the heartbeat, sends state 3 and re-enables sync. The userId, weekIds and dtPkTime fields
 * are set during a run and read by SavePkResultToDb when the algorithm saves its result.
 */
#region

using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;

#endregion

namespace RenbeZo.Services
{
    public class AutoCyclePlanService : IAutoCyclePlanService
    {
        private readonly AutoSchedulingService autoService = new AutoSchedulingService(); //自动排课算法服务
        private readonly ServiceV8 v8Service = new ServiceV8();
        /// <summary>
        /// Only checked inside the server polling loop; cancelling after that loop has ended has no
        /// effect on the run.
        /// </summary>
        private bool isStopScheduling; //标识 正在进行自动排课时，是否取消自动排课
        /// <summary>
        /// Set by the continuation; the heartbeat task ends when it sees this flag.
        /// </summary>
        private bool isSchedulCompleted;
        private IEnumerable<int> weekIds;
        private string userId;
        private string dtPkTime;

        /// <summary>
        /// Returns true with the current time in dummy mode or when no earlier run is stored.
        /// Returns false with the stored time when it parses; when it fails to parse, returns true
        /// and the out value is DateTime.MinValue from TryParse.
        /// </summary>
        public bool IsFirstAutoPk(string userNo, out DateTime lastAutoPkTime)
        {
            if (CommonConst.IsDummyData)
            {
                lastAutoPkTime = DateTime.Now;
                return true;
            }
            var strTime = AutoPkResultDao.GetLastPkTime(userNo);
            if (strTime == null)
            {
                lastAutoPkTime = DateTime.Now;
                return true;
            }

            var rs = DateTime.TryParse(strTime, out lastAutoPkTime); 
            if (rs)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        ///     开始自动排课
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <param name="userId">用户Id</param>
        /// <param name="weekIds">要排课的周次ID集合</param>
        /// <param name="isClear">是否清空原来在安排的课</param>
        /// <param name="action">反馈给外面的委托</param>
        public void StartAutoPk(string termId, string userId, IEnumerable<int> weekIds, bool isClear,
            Action<AutoCyclePlanResult> action)
        {
            try
            {
                // StartAutoPk returns as soon as the task is queued; all progress arrives later
                // through the callback.
                Task.Factory.StartNew(() =>
                {
                    // One timestamp per run, passed to the algorithm and stored with the saved
                    // result.
                    dtPkTime = CommonConst.StrTimeNow;
                    isSchedulCompleted = false;
                    isStopScheduling = false;
                    action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.LineUp}); 
                    var shellservice = new ShellService();
                    //判断server是否处理繁忙状态中,排课之前如果在同步自动关掉同步
                    if (!CommonConst.IsDummyData)
                    {
                        // Stops background sync for the run; every exit path below sets it back to
                        // true.
                        CommonConst.IsStartSyncTask = false;
                        var svc = new ShellService();
                        // If a sync is already running, waits in 100 ms steps for it to finish;
                        // otherwise local data is checked and pending operation records are
                        // uploaded first.
                        if (CommonConst.IsOnSyncData)
                        {
                            while (CommonConst.IsOnSyncData)
                            {
                                Thread.Sleep(100);
                            }
                        }
                        else
                        {
                            svc.DetectionPCIsData();
                            if (CommonConst.IsHaveOpraRecord)
                            {
                                svc.SyncUploadScheduleResult(CommonConst.UserId);
                            }
                        }
                        string msg = string.Empty;
                        // State 0 asks the server to reset its values for this user.
                        v8Service.UpdateTimeTableState(userId, 0,out msg); //通知Server端重置所有相关初始值 -（耗时 取决于要排班的用户数据量）  

                        var needSync = false;
                        var spaces = 2000; //刷新轮询时间（毫秒）
                        // Polls every 2000 ms with no iteration limit; it ends only on status 2 or
                        // a cancel.
                        for (var ix = 0; 1 == 1; ix++)
                        {
                            // Returning here ends the task without an exception, so the
                            // continuation still sends state 3 and restores sync.
                            if (isStopScheduling)
                            {
                                action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.Cancel});
                                return;
                            }
                            Thread.Sleep(spaces);
                            try
                            {
                                var status = 0;
                                var r = v8Service.UpdateTimeTableState(userId,1, spaces,out status,out msg); //1 检查 服务器的状态 并说明 当前用户的入列情况
                                    //根据入列数可以评估要等待的时间
                                if (r) //服务器处理通讯正常
                                {
                                    // Status 2 means the server is ready for this user.
                                    if (status == 2)
                                    {
                                        action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.SuccessEnd});
                                        //服务器完成当前用户自动排课算法处理（入列排课算法完成之后 ；同时通知服务端 中止 心跳通讯）
                                        break;
                                    }
                                    // Status 1 with a message such as "3/10" reports a queue
                                    // position, so LineUpCount becomes 3 and a table sync is
                                    // scheduled for after the loop.
                                    if ((status == 1) && !string.IsNullOrEmpty(msg) && (msg.Contains("/")))
                                        //服务器反馈 当前 用户的“入列“状态（说明 服务器 还发现当前拦数据还不能执行自动排课，要继续等待）
                                    {
                                        needSync = true;
                                        action(new AutoCyclePlanResult
                                        {
                                            Status = AutoCyclePlanStatus.LineUpCleared,
                                            LineUpCount = Convert.ToInt32(msg.Split('/')[0])
                                        });
                                    }
                                }
                            }
                            catch (Exception ex) //处理服务器 通讯可能异常（中断 ，也可能没问题） 
                            {
                                // A failed poll is logged and the loop keeps going, but sync is
                                // re-enabled during the wait.
                                CommonConst.IsStartSyncTask = true;
                                Log.SaveAs(GetType(), "获取自动排课服务器状态失败：", ex);
                            }
                        }
                        // Heartbeat: sends state 2 every 2000 ms, ignoring errors, until the
                        // continuation marks the run complete.
                        Task.Factory.StartNew(() =>
                        {
                            var spaces1 = spaces;
                            var i = 0;
                            while (true)
                            {
                                if (isSchedulCompleted)
                                {
                                    return;
                                }
                                try
                                {
                                    v8Service.UpdateTimeTableState(userId, 2, out msg);
                                }
                                catch (Exception)
                                {
                                }
                                Thread.Sleep(spaces1);
                                i++;
                            }
                        });

                        Log.SaveAs(GetType(), "#157自动排课# needSync?" + needSync);
                        if (needSync)
                        {
                                shellservice.SyncSchoolTable(CommonConst.TermId, CommonConst.UserId);
                        }
                    }
                    // Stored for SavePkResultToDb, which the algorithm calls through the injected
                    // delegate.
                    this.userId = userId;
                    this.weekIds = weekIds;

                    Log.SaveAs(GetType(), "#165自动排课# isClear?" + isClear);
                    try
                    {
                        if (isClear)
                        {
                            // Clears unlocked courses in the chosen weeks before scheduling.
                            ClearUnLockSchool(weekIds.ToList()); //把要排课的周次中的没有锁定的课清空掉
                        }
                        // The algorithm reports progress to the same callback and saves its result
                        // through SavePkResultToDb.
                        autoService.ActionProgressInject = action;
                        autoService.ActionSaveToDbInject = SavePkResultToDb;
                        //!!!-------自动排课的算法理-------
                        int[] arrWks = null;
                        // A null week list reaches the algorithm as a null array.
                        if (weekIds != null)
                            arrWks = weekIds.ToArray();
                 
                        autoService.AutoScheduling(termId, userId, CommonConst.AdminDomainTeachClassId, arrWks, dtPkTime);  
                        //!!!-------自动排课的算法理-------

                        if (!CommonConst.IsDummyData && CommonConst.NetworkConnectStatus)
                        {
                            Log.SaveAs(GetType(), "#165自动排课结束，开始上传操作记录# ");
                            try
                            {
                            shellservice.SyncSchoolTable(CommonConst.TermId, CommonConst.UserId);
                            }
                            catch(Exception ex)
                            {
                                CommonConst.IsStartSyncTask = true;
                                Log.SaveAs(this.GetType(),"自动排课完后同步数据出错:",ex);
                            }
                        }

                        action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.End}); //自动排课结束。 
                        CommonConst.IsStartSyncTask = true;
                    }
                    catch (Exception ex)
                    {
                        CommonConst.IsStartSyncTask = true;
                        Log.SaveAs(GetType(), "#####自动排课出现异常 行：226,异常信息：" + ex.Message + "######");
                        // Rethrowing faults the task, so the continuation reports the Exception or
                        // Timeout status.
                        throw;
                    }
                }).ContinueWith(task =>
                {
                    // The task's exception is an AggregateException; its inner exception decides
                    // between the Timeout and Exception statuses.
                    var ex = task.Exception;
                    if (ex != null)
                    {
                        if (ex.InnerException is TimeoutException)
                        {
                            if (action != null)
                            {
                                action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.Timeout}); //排课超时
                            }
                            Log.SaveAs(GetType(), "自动排课发生超时：", ex.InnerException);
                        }
                        else
                        {
                            if (action != null)
                            {
                                action(new AutoCyclePlanResult {Status = AutoCyclePlanStatus.Exception}); //排课出错
                            }
                            Log.SaveAs(GetType(), "自动排课发生异常：", ex.InnerException);
                        }
                    }
                    // Runs after success, cancel or failure alike: stops the heartbeat, sends
                    // state 3 and re-enables sync.
                    isSchedulCompleted = true;
                    string msg = string.Empty;
                    v8Service.UpdateTimeTableState(userId, 3, out msg); //通知Server端结束通讯（耗时 取决于要排班的用户数据量）
                    CommonConst.IsStartSyncTask = true;
                });
            }
            catch (Exception ex)
            {
                // Only covers queuing the task; errors inside it go to the continuation instead.
                throw ex;
            }
        }

        /// <summary>
        ///     自动排课前验证非应排课数据的参数
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public bool IsExistsSchoolOfNotCondition(string termId)
        {
            return false;
        }

        /// <summary>
        ///     取消正在进行的自动排课
        /// </summary>
        public void CancelSchedule()
        {
            // Sets a flag read by the polling loop; it does not interrupt the algorithm once it
            // has started.
            isStopScheduling = true;
        }

        /// <summary>
        ///     查询学周历
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <returns>学周历</returns>
        public SysWeekCalendar SearchWeekCalendar(string termId)
        {
            return WeekCalendarDao.SearchByTermId(termId);
        }

        /// <summary>
        ///     清空要自动排课的周中没有锁定的课
        /// </summary>
        /// <param name="weeks">要排课的周的集合</param>
        private void ClearUnLockSchool(List<int> weeks)
        {
            // Limited to the current global term and the admin domain's teach classes.
            var dao = new ServiceMiddleToolDao();
            dao.ClearAllUnLockSchool(CommonConst.TermId, weeks, CommonConst.AdminDomainTeachClassId);
        }


        /// <summary>
        /// Called by the algorithm with its run time and rate. The week list is stored
        /// comma-joined, so weeks 1, 2 and 3 become "1,2,3".
        /// </summary>
        private void SavePkResultToDb(int pkTime, int rate)
        {
            var weekIdsStr = string.Join(",", weekIds);
            AutoPkResultDao.Insert(userId, pkTime, weekIdsStr, rate, dtPkTime);
        }

        /// <summary>
        /// Passes SearchType through to the server check and returns its result.
        /// </summary>
        public async Task<TechPlanRational> VerifyTechPlanRational(int SearchType)
        {
            return await v8Service.VerifyTechPlan(SearchType);
        }

        public string GetTechPlanWebUrl()
        {
            return v8Service.GetWebPostURLString();
        }
    }
}
