/*
 * Queues database jobs and runs them one at a time on a single background worker, and keeps two
 * in-memory copies of the current term's course rows for fast lookups. Writers build a
 * ThreadObject and pass it to EnqueueTask, which adds it to the shared InsertThread list under
 * _locker and signals _wh. ThreadWork then picks the first AboveNormal job, or else the first
 * BelowNormal one, runs it on its own thread through RecordsThread and StartThreads, and removes
 * it. When the queue is empty, the worker clears ThreadType, schedules UpdateedLocalDataSet to
 * broadcast "LocalChange", and blocks on _wh. Readers poll GlobalCPUType every 100 ms until the
 * worker is idle before querying SQLite. StartupLocal must run once to create the worker, and
 * InitLoaclData or QueryMainGridAfterWeek call it on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Global.Model;
using CommonHelper;
using System.Diagnostics;

namespace RenbeZo.Global
{
    public class GlobalModule:LocalData
    {

        /// <summary>
        /// Shared SQLite helper used for every database read in this class; writes go through
        /// queued ThreadObject jobs instead.
        /// </summary>
        private static SQLiteDBHelper db1 = SQLiteDBHelper.Instance;

        /// <summary>
        /// Guards Courses1; UpdateLocalCourse1 holds it while rewriting, and GetNotLockCourselist
        /// probes it to avoid reading a list mid-rewrite.
        /// </summary>
        private static readonly object _localDate1 = new object();
        /// <summary>
        /// Guards Courses2 in the same way, so a reader can fall back to the second copy while the
        /// first is being refilled.
        /// </summary>
        private static readonly object _localDate2 = new object();

        /// <summary>
        /// Wraps ThreadWork's writes to ThreadType when a pass starts and ends.
        /// </summary>
        private static readonly object Globallock = new object();

        /// <summary>
        /// Serialises UpdateedLocalDataSet calls, but it only covers starting the delayed task, not
        /// the task's body.
        /// </summary>
        private static readonly object UpdataDataLock = new object();

        private static readonly object GlobalLock = new object();

       
        /// <summary>
        /// True only when no worker pass is counted and ThreadType is false. For example, while a
        /// job runs ReadyUpdateCount is 1, so this returns false and every waiting reader keeps
        /// sleeping.
        /// </summary>
        public static bool GlobalCPUType()
        {
            return ReadyUpdateCount == 0 && (!(ThreadType));
        }
        /// <summary>
        /// 获取全局的类型
        /// </summary>
        public static bool GetGlobalType() {

            // Same test as GlobalCPUType, but it also requires IsOnUpdateLocal to be false, so it
            // stays false during the delayed check that UpdateedLocalDataSet sets up.
            if (!ThreadType && ReadyUpdateCount == 0 && !IsOnUpdateLocal)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取当前学期指定周的数据
        /// </summary>
        public static List<CourseInfo> GetCourseDataByWeek( string append=null)
        {
            // Polls every 100 ms with no timeout until the worker is idle, so the query never runs
            // while a queued write is being applied.
            while (true)
            {
                if ( GlobalCPUType())
                {
                    break;
                }
                else
                {
                    System.Console.WriteLine("等待数据《获取当前学期指定周的数据》");
                }
                Thread.Sleep(100);
            }
            // The base query is scoped to CommonConst.TermId; append is concatenated as raw SQL,
            // so it must begin with its own connector such as "and ...".
            string sqlStr = DBSQLHelper.GetResultBaseSQL(CommonConst.TermId);
            if (!string.IsNullOrEmpty(append))
            {
                sqlStr += append;
            }
            Stopwatch stwh = new Stopwatch();
            stwh.Start();
            List<CourseInfo> courseInfo = db1.SelectModelSetter<CourseInfo>(sqlStr, null);
            stwh.Stop();
            System.Console.WriteLine("**************************************查询本地数据。耗时：" + stwh.ElapsedMilliseconds + "，长度为：" + (courseInfo.Count()));
            return courseInfo;
        }
        /// <summary>
        /// 获取是否开启
        /// </summary>
        public static bool QueryLocalIsStatr()
        {
            return LocalIsStatr;
        }
        /// <summary>
        /// 启动后台线程，用来不停地启动线程开始更新本地数据
        /// </summary>
        public static void StartupLocal()
        {
            try
            {
                // LocalIsStatr works as a once flag, so later calls return without creating a
                // second worker thread.
                bool IsStart = QueryLocalIsStatr();
                if (IsStart)
                {
                    return;
                }
                LocalIsStatr = true;
                // Background thread, so the endless worker loop does not keep the process alive
                // when the application exits.
                Thread th = new Thread(ThreadWork) { IsBackground = true };
                th.Start();
            } catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 第一次加载窗体的时候调用这个接口
        /// </summary>
        public static void InitLoaclData()
        {
            // If the worker already runs, both caches are reloaded synchronously and listeners are
            // notified. Otherwise the worker is started, and its first idle pass broadcasts
            // LocalChange about one second later.
            bool IsStart = QueryLocalIsStatr();
            if (IsStart)
            {
                UpdateLocalData();
                SendChangeMessenger();

            }
            else
            {
                StartupLocal();
            }
        }


            /// <summary>
            /// 批量执行sql
            /// </summary>
            /// <param name="IsResult">是否等待操作结果,默认不用等</param>
        public static bool BatchExcuteSql(IList<string> sqlList,string ErrorMessenger="",bool IsResult=false,ThreadPriority prty= ThreadPriority.AboveNormal )
        {
            bool reultType = false;
            // A null or empty list returns false without building or queuing a job.
            if (sqlList == null || sqlList.Any() ==false)
            {
                return reultType;
            }
            ThreadObject thad = new ThreadObject();
            thad.EroorMsg = ErrorMessenger;
            thad.ThreadType = GlobalEnum.ExcuteSQL;
            // The job receives a new list built from sqlList, so the job and the caller do not
            // share a list.
            thad.Paratr1 = new List<string>(sqlList);
            thad.TrdPry = prty;
            thad.ParaThread = new ParameterizedThreadStart(thad.Processor);
            // While Filters.InsertSQL is set, the job is built but never queued, and true is
            // returned. The worker's FiltersInsertThread also drops any ExcuteSQL jobs already
            // pending.
            if (Filters.InsertSQL)
            {
                return true;
            }
            EnqueueTask(thad);
            // The job's return value is turned into text and parsed with bool.TryParse; any text
            // other than a boolean leaves reultType false.
            bool.TryParse(thad.Start(IsResult).ToString(),out reultType);
            return reultType;
        }
            /// <summary>
            /// 插入排课结果
            /// </summary>
        public static bool InsertCouresBylist(IEnumerable<ScheduleResult> lit, ThreadPriority prty = ThreadPriority.AboveNormal,
            bool IsResult = true)

        {
            try
            {
                bool reultType = false;
                if (lit == null || !lit.Any())
                {
                    return reultType;
                }
                // With the default AboveNormal priority, ThreadWork selects this insert ahead of
                // any queued BelowNormal jobs such as deletes.
                ThreadObject thad = new ThreadObject() { ThreadType = GlobalEnum.INSERT, Paratr1 = new List<ScheduleResult>(lit), TrdPry = prty };
                thad.ParaThread = new ParameterizedThreadStart(thad.Processor);
                EnqueueTask(thad);
                bool.TryParse(thad.Start(IsResult).ToString(), out reultType);
                return reultType;

            } catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 更新课程记录
        /// </summary>
        public static bool UpdateCourseByList(IEnumerable<ScheduleResult> lit, ThreadPriority prty = ThreadPriority.AboveNormal)

        {
                return true;
        }




            /// <summary>
            /// 删除课程记录
            /// </summary>
            /// <param name="isSync">是否同步删除</param>
        public static bool DeleteCourseByLits(List<string> lit,  bool IsResult = true,bool isSync=false,
         ThreadPriority prty = ThreadPriority.BelowNormal)

        {
            bool reultType = false;
            // A null or empty list returns false and nothing is queued.
            if (lit == null || !lit.Any())
            {
                return reultType;
            }
            // Unlike inserts, deletes wait until the worker is idle before queuing, so they run
            // after every earlier queued job has finished.
            while (true)
            {
                if (GlobalCPUType())
                {
                    break;
                }
                else
                {
                    System.Console.WriteLine("等待数据操作结束《删除课程》");
                }
                Thread.Sleep(100);
            }
            // Paratr2 carries isSync into the job. The default BelowNormal priority lets
            // AboveNormal jobs queued later still run first.
            ThreadObject thad = new ThreadObject() { ThreadType = GlobalEnum.DELETE, Paratr1 = new List<string>(lit),Paratr2=isSync, TrdPry = prty };
            thad.ParaThread = new ParameterizedThreadStart(thad.Processor);
            EnqueueTask(thad);

            bool.TryParse(thad.Start(IsResult).ToString(), out reultType);
            return reultType;

        }

        /// <summary>
        /// 执行一批课程数据
        /// </summary>
        public static bool ExecuteArrayCourseByLits(List<string> lst,  bool IsResult = true,
         ThreadPriority prty = ThreadPriority.BelowNormal)

        {
            // Starts as true, so a null or empty list reports success, unlike DeleteCourseByLits,
            // which reports false in that case.
            bool reultType =  true;
            if (lst!=null&&lst.Count()>0)
            {
                while (true)
                {
                    if (GlobalCPUType())
                    {
                        break;
                    }
                    else
                    {
                        System.Console.WriteLine("等待数据操作结束《执行一批SQL》");
                    }
                    Thread.Sleep(100);
                }
                // Queued as a BatchDMLStringSQL job, after the same idle wait that deletes use.
                ThreadObject thad = new ThreadObject() { ThreadType = GlobalEnum.BatchDMLStringSQL, Paratr1 = lst, TrdPry = prty };
                thad.ParaThread = new ParameterizedThreadStart(thad.Processor);
                EnqueueTask(thad);

                bool.TryParse(thad.Start(IsResult).ToString(), out reultType);
            }
            return reultType;

        }
        /// <summary>
        ///  根据换教室的周，查询主课表的内容。
        /// </summary>
        /// <param name="isAfter">查询周大于等于还是等于week指定的数据，true就是大于等于；false就是等于</param>
        /// <param name="teachClassDomain">操作授课计划集合</param>
        /// <param name="IsNewData">控制是否更新数据，默认为新数据刷新，设置为false之后就直接使用本地的数据</param>
        public static List<CourseInfo> QueryMainGridAfterWeek(int week, bool isAfter = true,  IEnumerable<string>teachClassDomain=null, bool IsNewData = true)
        {
            Stopwatch stwh = new Stopwatch();
            stwh.Start();
            // Makes sure the worker exists before waiting on its idle state.
            if (!QueryLocalIsStatr())
            {
                StartupLocal();
            }

            List<CourseInfo> ModifiedMethodResult = new List<CourseInfo>();
            if (!GlobalCPUType())
            {
                while (true)
                {
                    if (GlobalCPUType())
                    {
                        break;
                    }
                    else
                    {
                        System.Console.WriteLine("等待数据《获取当前学期指定周的排课结果》");
                    }
                    Thread.Sleep(100);
                }
            }
            // Builds the extra filter appended to the term query. For week 5 with isAfter true it
            // gives "and sched.WEEK >='5'"; with isAfter false it gives "and sched.WEEK =='5'",
            // which SQLite treats as equality.
            string lessonDomain = null;
            if (isAfter)
            {
                lessonDomain = string.Concat("and sched.WEEK >='", week, "'");
            }
            else
            {
                lessonDomain = string.Concat("and sched.WEEK =='", week, "'");
            }
            // Appends the teach-class filter straight after the week text, e.g. "...>='5'and
            // sched.PK_TEACH_CLASS_ID IN (...)". ConcatListSQLData builds the list inside the
            // parentheses.
            if (teachClassDomain!=null&&teachClassDomain.Count()>0)
            {
                lessonDomain += "and sched.PK_TEACH_CLASS_ID IN ("+ DataHelper.ConcatListSQLData(teachClassDomain) + ")";
            }
           ModifiedMethodResult=GetCourseDataByWeek(lessonDomain);
            return ModifiedMethodResult;
        }
        /// <summary>
        /// hasGroupNo：结果带教学组号；查询总是读 GroupNo，结果同 QueryMainGridAfterWeek(week, isAfter)
        /// </summary>
        public static List<CourseInfo> QueryMainGridAfterWeek(int week, bool isAfter, bool hasGroupNo)
        {
            // hasGroupNo is not used; the call forwards with no teach-class filter and the default
            // IsNewData.
            return QueryMainGridAfterWeek(week, isAfter);
        }
        /// <summary>
        /// 指定周次，星期，时间段在本地数据库
        /// </summary>
        public static List<CourseInfo> QueryResultOneWeekByLattic(int day, int timetype, int knob, int week= int.MaxValue, bool IsSeleteAll=true)
        {
            List<CourseInfo> CurrentGridData = new List<CourseInfo>();
            // Filters a cached copy, not the database, by weekday, section and time type.
            CurrentGridData = (from M in GetNotLockCourselist() where M.WeekDay == day && M.Section == knob && (int)M.TimeType == timetype select M).ToList();
            // int.MaxValue is the "all weeks" marker. Otherwise IsSeleteAll chooses the
            // comparison: with day 2, knob 3 and week 4, true keeps rows with Week of 4 or more,
            // and false keeps only Week 4.
            if (week == int.MaxValue)
            {
                return CurrentGridData;
            }
            if (IsSeleteAll&& week != int.MaxValue)
            {
                CurrentGridData = (from M in CurrentGridData where M.Week>=week select M).ToList();
            }else if(!IsSeleteAll && week != int.MaxValue)
            {
                CurrentGridData = (from M in CurrentGridData where M.Week ==week select M).ToList();
            }
            return CurrentGridData;
        }

        /// <summary>
        /// 根据日期查询排课结果
        /// </summary>
        public static List<ScheduleResult> SearchResultByDateTime(string dateTime)
        {
            while (true)
            {
                if (GlobalCPUType())
                {
                    break;
                }
                else
                {
                    System.Console.WriteLine("等待数据《根据时间获取排课结果》");
                }
                Thread.Sleep(100);
            }
            string strBaseSQL = DBSQLHelper.GetScheduleResultSQL(dateTime);
            // Fills the template's placeholders in order with the term id, the admin's teach-class
            // id list and the user id.
            strBaseSQL = string.Format(strBaseSQL, CommonConst.TermId, DataHelper.ConcatListSQLData(CommonConst.AdminDomainTeachClassId), CommonConst.UserId);
            List<ScheduleResult> AllSearchResult = db1.SelectList<ScheduleResult>(strBaseSQL);
            // Operation records are appended after the query rows, so the caller receives both
            // sets in one list.
            List<ScheduleResult> OperateRecordResult = QueryOperateRecord().ToList();
            if (OperateRecordResult != null)
            {
                AllSearchResult.AddRange(OperateRecordResult);
            }
            return AllSearchResult;
        }



        /// <summary>
        /// 获取未处于锁定状态的列表
        /// </summary>
        private static List<CourseInfo> GetNotLockCourselist()
        {
            // Waits for the worker to be idle before touching either cache.
            if (!GlobalCPUType())
            {
                while (true)
                {
                    if (GlobalCPUType())
                    {
                        break;
                    }
                    Thread.Sleep(100);
                    Console.WriteLine("等待数据中心执行完成，行427！");
                }
            }
            // TryEnter followed at once by Exit only tests that no writer holds the lock at this
            // moment; the list is then copied so the caller never shares the cache.
            if (Monitor.TryEnter(_localDate1))
            {
                Monitor.Exit(_localDate1);
                return new List<CourseInfo>(Courses1);
            }else if (Monitor.TryEnter(_localDate2))
            {
                Monitor.Exit(_localDate2);
                return new List<CourseInfo>(Courses2);
            }
            else
            {
                // Both copies are being rewritten, so it retries by recursion until one is free.
                return GetNotLockCourselist();
            }
        }

        /// <summary>
        /// 更新本地课程的方法
        /// </summary>
        /// <param name="result"></param>
        private static void UpdateLocalCourse1(List<CourseInfo> result)
        {
            // Clears and refills Courses1 under its own lock, so during the rewrite
            // GetNotLockCourselist skips Courses1 and serves Courses2.
            lock(_localDate1)
            {
                Courses1.Clear();
                Courses1.AddRange(result);
            }
        }
        /// <summary>
        /// 更新本地课程的方法
        /// </summary>
        /// <param name="result"></param>
        private static void UpdateLocalCourse2(List<CourseInfo> result)
        {
            lock (_localDate2)
            {
                Courses2.Clear();
                Courses2.AddRange(result);
            }
        }

        /// <summary>
        /// 更新本地课程的方法
        /// </summary>
        private static void  UpdateedLocalDataSet()
        {
            // The body runs on a pool thread after a one-second delay. A count of 1 then means the
            // worker has started another pass, so IsOnUpdateLocal is raised. A count of 0 means it
            // is still idle, so flags are reset and listeners notified.
            lock(UpdataDataLock)
            {
                try
                {
                    Task.Factory.StartNew(() =>
                    {
                        Thread.Sleep(1000);

                        if (ReadyUpdateCount == 1)
                        {
                            IsOnUpdateLocal = true;
                        }
                        System.Console.WriteLine("待更新资源次数为：" + ReadyUpdateCount);
                        if (ReadyUpdateCount == 0)
                        {
                            // Clearing both flags here lets ExcuteSQL jobs be queued again, once a
                            // quiet second has passed.
                            if (CommonConst.InsertError||Filters.InsertSQL )
                            {
                                CommonConst.InsertError = false;
                                Filters.InsertSQL = false;
                            }
                            IsOnUpdateLocal = false;
                            SendChangeMessenger();
                        }
                    });
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
        /// <summary>
        /// 数据本地化
        /// </summary>
        private static void UpdateLocalData()
        {
            List<CourseInfo> datas = GetCourseDataByWeek();
            // The two copies are refreshed one after the other, so at most one is being rewritten
            // at any moment.
            UpdateLocalCourse1(datas);
            UpdateLocalCourse2(datas);
            IsOnUpdateLocal = false;
            // AddRange has already copied the element references into both caches, so clearing
            // this temporary list does not empty them.
            datas.Clear();
        }

        /// <summary>
        /// 发送本地数据已经更新的消息
        /// </summary>
        private static void SendChangeMessenger()
        {
            // Broadcast with a null payload and the token "LocalChange"; only recipients
            // registered for object with that token receive it.
            Messenger.Default.Send<object>(null, "LocalChange");
        }



        /// <summary>
        /// Null jobs are ignored. The add happens under _locker, and _wh.Set wakes an idle worker;
        /// if the worker is busy, the AutoResetEvent stays signalled, so its next WaitOne returns
        /// at once.
        /// </summary>
        private static void EnqueueTask(ThreadObject task)
        {
            if (task == null)
            {
                return;
            }
            lock (_locker)
            {
                InsertThread.Add(task);
            }
            _wh.Set();
        }
        private static void ThreadWork()
        {
            try
            {
                while (true)
                {
                    // Incremented at the start of every pass and decremented on both branches, so
                    // it is nonzero while a pass is running. This is the condition GlobalCPUType
                    // waits on.
                    ReadyUpdateCount++;
                    System.Console.WriteLine("<<<<<<<<<<<<<<<?//////////////" + ReadyUpdateCount);
                    FiltersInsertThread();
                    lock (Globallock)
                    {
                        ThreadType = true;
                    }
                    ThreadObject queueResult = null;
                    lock (_locker)
                    if (InsertThread.Count > 0)
                    {
                        // Priority order: the first AboveNormal job, else the first BelowNormal
                        // job. A job with any other priority is never selected.
                        queueResult = InsertThread.FirstOrDefault((M) => M.TrdPry == ThreadPriority.AboveNormal);

                        if (queueResult == null)
                        {
                            queueResult = InsertThread.FirstOrDefault((M) => M.TrdPry == ThreadPriority.BelowNormal);
                        }

                    }
                    if (queueResult != null)
                    {
                        // RecordsThread runs the job to completion before it is removed; an
                        // exception from it leaves the loop through the outer catch.
                        RecordsThread(queueResult);
                        lock (_locker)
                        {
                            InsertThread.Remove(queueResult);
                        }
                        ReadyUpdateCount --;
                    }
                    else
                    {
                        System.Console.WriteLine("***************************************数据中心执完成！！！！！");
                        ReadyUpdateCount--;
                        UpdateedLocalDataSet();

                        lock (Globallock)
                        {
                            ThreadType = false;
                        }
                        // WaitOne without a timeout returns true once signalled, so ThreadType
                        // becomes false on waking, and the next pass sets it true again.
                        ThreadType = !_wh.WaitOne();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// 删除一些不想执行的操作
        /// </summary>
        private static void FiltersInsertThread()
        {
            // While the flag is set, every queued ExcuteSQL job is marked ended with Result false
            // and removed. The loop runs backwards so removals do not shift indexes still to be
            // visited.
            if (Filters.InsertSQL)
            {
                lock (_locker)
                {
                    for (int i = InsertThread.Count() - 1; i >= 0; i--)
                    {
                        ThreadObject thdObject = InsertThread[i];
                        if (thdObject.ThreadType == GlobalEnum.ExcuteSQL)
                        {
                            thdObject.Result = false;
                            thdObject.IsEnd = true;
                            InsertThread.Remove(thdObject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the job's ParaThread on a new background thread and busy-polls until the thread is
        /// no longer alive.
        /// </summary>
        private static bool StartThreads(ThreadObject thedObj)
        {
            try
            {
                bool reult = false;
                IfRunOver = false;
                Thread thd = new Thread(thedObj.ParaThread);
                thd.IsBackground = true;
                thd.Start();

                // The loop only ends through the break, which sets IfRunOver true and reult false,
                // so a normal run returns true.
                while (!IfRunOver)
                {
                    reult = thd.IsAlive;
                    if (!reult||IfRunOver)
                    {
                        thd.Interrupt();
                        thd.Abort();
                        reult = false;
                        IfRunOver = true;
                        break;
                    }
                }
                return !(reult);
            }
            catch (Exception)
            {
                // If anything throws, it logs and still returns true, so RecordsThread treats the
                // job as finished.
                Log.SaveAs(typeof(GlobalModule), "执行一个线程出现异常,682行", null);
                return true;
            }
        }

        /// <summary>
        /// 记录单个线程操作的耗时
        /// </summary>
        /// <param name="thad"></param>
        private static void RecordsThread(ThreadObject thad)
        {
            try
            {
                Stopwatch stop = new Stopwatch();
                stop.Start();
                bool IsOver = StartThreads(thad);
                // After a normal StartThreads run both values are true, so only the timing is
                // printed. Any other combination is logged and rethrown to ThreadWork.
                if (IfRunOver & IsOver)
                {
                    stop.Stop();
                    Console.WriteLine("线程写入耗时：" + stop.ElapsedMilliseconds);
                    return;
                }
                else
                {
                    throw new ArgumentException("线程执行错误，行：278！");
                }
            }
            catch (Exception exs)
            {
                Log.SaveAs(typeof(GlobalModule), "记录单个线程操作耗时异常！行723"+exs.Message, null);
                throw;
            }

        }
        /// <summary>
        /// 查询排课操作记录
        /// </summary>
        public static IEnumerable<ScheduleResult> QueryOperateRecord()
        {
            // Runs the operation-record query directly, without waiting for the worker to be idle
            // as the other reads do.
            return db1.SelectList<ScheduleResult>(DBSQLHelper.QueryOperateSQL());
        }

    }
}
