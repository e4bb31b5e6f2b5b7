/*
 * Loads terms, base data, teaching plans and schedule results for a user and term, and answers
 * login and sync-state questions for the caller. Server calls go through one ServiceV8 and local
 * term reads through one TermDao, both created lazily over the shared SQLiteDBHelper instance;
 * many steps read or write static CommonConst values such as TermId, UserId, Version, StrTimeNow
 * and the sync-time strings. A full download drops the unique index, fetches base data and the
 * teaching plan, builds both locally, then uploads, clears and re-downloads schedule results
 * before checking server conflicts, reporting progress steps 0 to 3 through a callback. When
 * CommonConst.IsDummyData is set, several methods skip the server and use local data or fixed
 * values instead.
 */
using CommonHelper.Exceptions;
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;
using CommonHelper;

namespace RenbeZo.Services
{
    /// <summary>
    /// 数据加载服务
    /// </summary>
    public class LoadDataService : ILoadDataService
    {
        /// <summary>
        /// 数据库帮助类 默认词条
        /// </summary>
        private SQLiteDBHelper db = SQLiteDBHelper.Instance;
        /// <summary>
        /// 数据同步服务对象
        /// </summary>
        private ServiceV8 mServiceSync = null;
        /// <summary>
        /// 学期表数据访问对象
        /// </summary>
        private TermDao daoTerm = null;


        #region 实时属性
        /// <summary>
        /// 数据同步服务对象
        /// </summary>
        private ServiceV8 ServiceSync
        {
            // Built on first access and then reused, so every ServiceSync call on this instance
            // shares one ServiceV8 bound to the shared db helper.
            get
            {
                if (this.mServiceSync == null)
                {
                    this.mServiceSync = new ServiceV8(db);
                }
                return this.mServiceSync;
            }
        }

        /// <summary>
        /// 学期表数据访问对象
        /// </summary>
        private TermDao DaoTerm
        {
            // Created on first access and reused; every term-table read in this class goes through
            // this one TermDao over the shared db helper.
            get
            {
                if (this.daoTerm == null)
                {
                    this.daoTerm = new TermDao(db);
                }
                return this.daoTerm;
            }
        }

        #endregion


        #region ILoadDataService 成员

        /// <summary>
        /// Dummy mode returns week 1; otherwise the server's clock, not the local clock, is placed
        /// in the term's week table, so a date outside every week gives 0.
        /// </summary>
        public int GetWeekIndex(string termId, string version)
        {
            if (CommonConst.IsDummyData)
            {
                return 1;
            }
            int weekIndex = 0;
            DateTime dtServer = this.ServiceSync.GetServerDateTime(version);
            weekIndex = LocateWeekIndexInTerm(termId, dtServer);
            return weekIndex;
        }

        /// <summary>
        /// 查询学期信息
        /// </summary>
        /// <returns>学期集合</returns>
        public ObservableCollection<TermInfo> SearchTerms()
        {
            // Filled from the local term table in dummy mode, or from the server otherwise; either
            // way the caller gets a new collection, empty if nothing was found.
            ObservableCollection<TermInfo> terms = new ObservableCollection<TermInfo>();
            if (CommonConst.IsDummyData)
            {
                var items = SearchTermAll();
                if (items != null)
                {
                    foreach (var item in items)
                    {
                        terms.Add(item);
                    }
                    // Clearing the temporary list leaves the TermInfo objects already copied into
                    // terms untouched.
                    items.Clear();
                    items = null;
                }
                return terms;
            }


            // Passing a null max time to GetNextTerms; if the response, its result or its term
            // list is null, the empty collection is returned.
            var dataSyncService = new ServiceDataSync(db);
            string version = CommonConst.Version;
            string strMaxTime = null;
            var result = dataSyncService.GetNextTerms(version, strMaxTime);
            if (result != null && result.result != null && result.result.term != null)
            {
                TermInfo term = null;
                foreach (var item in result.result.term)
                {
                    // Only dates, id, name and state come from the server here; TotalWeek,
                    // TeachingPeriodTotalWeek, Year and Type keep their defaults, unlike terms
                    // read through ConvertTermInfo.
                    term = new TermInfo();
                    term.M_BeginDate = item.DateTimeTermBegin;
                    term.M_EndDate = item.DateTimeTermEnd;
                    term.M_TeachingPeriodBeginDate = item.TeachingBeginDate;
                    term.M_TeachingPeriodEndDate = item.TeachingEndDate;
                    term.M_ID = item.termId;
                    term.M_Name = item.termName;
                    term.M_Status = item.termState;

                    terms.Add(term);
                }
            }
            return terms;
        }

        /// <summary>
        /// Reads every row of the local term table; a null or empty table gives an empty list, and
        /// since ConvertTermInfo always returns an object, each row is added.
        /// </summary>
        public List<TermInfo> TestSearchTerms()
        {
            List<TermInfo> resultList = new List<TermInfo>();
            DataTable termInfoTable = this.DaoTerm.GetAll();
            if (termInfoTable != null && termInfoTable.Rows.Count > 0)
            {
                var items = termInfoTable.Rows.Cast<DataRow>();
                if (items != null)
                {
                    TermInfo item = null;
                    foreach (DataRow dr in items)
                    {
                        item = null;
                        item = ConvertTermInfo(dr);
                        if (item != null)
                        {
                            resultList.Add(item);
                        }
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// 检查服务端数据是否发生改变
        /// </summary>
        /// <returns>True：改变；False：未改变</returns>
        public bool ServiceDataIsChange()
        {
            // The server's last operation time is fetched for the current term with a fixed "V1.0"
            // version; an empty answer is treated as no change.
            string serviceTime = this.ServiceSync.GetLastOperateDate(CommonConst.TermId, "V1.0");
            if (string.IsNullOrEmpty(serviceTime))
            {
                return false;
            }
            //搜索当前学期 当前用户 类型为0的自动上传记录
            AutoSyncScheuleTimeRecordInfo syncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 0);
            // No type-0 record, or one with an empty Id, means nothing was ever synced locally, so
            // any server activity counts as a change.
            if (syncRecord == null || string.IsNullOrEmpty(syncRecord.Id))
            {
                return true;
            }
            // Both strings are parsed as dates; a server time five minutes after the recorded
            // SyncTime gives true, equal times give false, and an unparsable string throws
            // FormatException.
            return Convert.ToDateTime(serviceTime) > Convert.ToDateTime(syncRecord.SyncTime); 
        }

        /// <summary>
        /// 是否是第一次排课
        /// </summary>
        /// <returns>True：是，False否</returns>
        public bool IsFirstLogin()
        {
            // Unlike ServiceDataIsChange, any record counts here, even one with an empty Id; only
            // a missing record means first time.
            AutoSyncScheuleTimeRecordInfo syncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 0);
            if (syncRecord != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否需要加载数据库
        /// </summary>
        /// <returns>TRUE 需要,false不需要</returns>
        public bool LoginIsLoadDate()
        {
            // Keyed by user and type 0 only, not by term, so a record from any term means no
            // initial load is needed.
            AutoSyncScheuleTimeRecordInfo syncRecord = AutoSyncScheduleDao.GetUserIsinitialLogin(CommonConst.UserId, 0);
            if (syncRecord != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 不执行任何操作
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <param name="userId">用户ID</param>
        /// <param name="action">加载进度委托</param>
        public void UpdateAllSourse(string termId, string userId, Action<int, bool> action)
        {
        }

        /// <summary>
        /// 下载数据
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <param name="userId">用户ID</param>
        /// <param name="action">加载进度委托</param>
        public void DownLoadData(string termId, string userId, Action<int, bool> action)
        {
            // Runs before both the dummy and server branches, so the index is dropped in either
            // case; nothing in this method recreates it.
            TermDao.DropUniqueIndex();//在排课前执行批量删除索引，为批量添加数据的

            if (CommonConst.IsDummyData)
            {
                // Dummy path loads all local data for the term and then simulates the remaining
                // progress steps.
                CellMinisService cell = new CellMinisService();
                cell.SearchAllData(termId);

                //获取课程时检查，若没有基础数据报错
                if (CommonDataHelper.DicCourses == null || CommonDataHelper.DicCourses.Count < 1)
                {
                    // Thrown when the course dictionary is null or empty after the load, before
                    // any progress is reported.
                    throw new PKException("基础数据（教室、教师、班级或课程）缺失，不能排课！");
                }

                // The callback is invoked without a null check, so action must not be null; the
                // int is the step index 0 to 3.
                action.Invoke(0, true);//50%
                // 获取教学计划数据
                CommonDataHelper.SearchTeachPlan();
                action.Invoke(1, true);
                // The one-second pauses make the dummy run take about two seconds on the calling
                // thread between steps 1, 2 and 3.
                Thread.Sleep(1000);
                action.Invoke(2, true);
                Thread.Sleep(1000);
                action.Invoke(3, true);
                return;
            }
 
            // Server path: base data and teaching plan must both download before either is built
            // locally, so a failure leaves local base and plan data untouched.
            bool cellMiesOk = false;
            bool teachPlanOk = false;
            string updateTime = string.Empty;//服务端数据最大时间
            string strtimenow = CommonConst.StrTimeNow;//将此时间当为同步教学任务的时间,由于需先查询教学任务再查询基础数据，所以使用当前时间为查询条件

            // updateTime is passed by ref through FindBaseInfo, and the value it holds afterwards
            // becomes the time filter given to FindTechPlan.
            Json_FindBaseInfo baseinfo = null;
            //获取基础数据
            cellMiesOk = this.ServiceSync.FindBaseInfo(CommonConst.Version, null, ref updateTime, termId, userId, out baseinfo);

            // A failed base-data fetch throws before any progress step is reported, so the caller
            // sees no step 0.
            if (!cellMiesOk)
            {
                throw new PKException("基础数据（教室、教师、班级或课程）缺失，不能排课！");
            }
            action.Invoke(0, true);//50%
            // 获取教学计划数据
            Json_FindTeachPlan tplan = null;
            // The last argument is true here; GetJXTechPlanById passes false for the same call.
            teachPlanOk = this.ServiceSync.FindTechPlan(termId, userId, CommonConst.Version, updateTime, out tplan, true);
            if (!teachPlanOk)
            {
                throw new PKException("教学任务缺失，不能排课！");
            }
            // Set only after the teaching plan succeeded, using the time captured before the
            // downloads began.
            CommonConst.StrSyncTeachTaskTime = strtimenow;
             //创建基础数据
            CommonDataHelper.CreateBaseData(baseinfo);

            // 创建教学计划数据
            CommonDataHelper.CreateTeachPlanData(tplan);

            // teachPlanOk is always true at this point because a false value already threw.
            action.Invoke(1, teachPlanOk);//60%

            // Uses the default IsDelete of true, so local schedule results are cleared before the
            // re-download; the method swallows its own errors and returns false, which is turned
            // into an exception here.
            bool isResultsOk = GetAllScheduleResults(termId, userId); 
            if (!isResultsOk)
            {
                throw new PKException("课表加载失败！");
            }
            action.Invoke(2, true);//70%

            // The timestamp format is minutes:seconds.milliseconds, enough to time this step
            // within one log session.
            Log.SaveAs(GetType(), "开始获取冲突信息，行：325," + "开始时间：" + DateTime.Now.ToString("mm:ss.fff"));

            // Conflicts are fetched with a fixed "V1.0" version; the flag is only ever set to true
            // here, so a value already true stays true even when none are found.
            IEnumerable<Json_ServerConflicat> list = this.ServiceSync.FindServiceConflict(termId, userId, "V1.0", null);

            if (list != null && list.Any())
            {
                CommonConst.IsHaveServiceConflict = true;
            }
            Log.SaveAs(GetType(), "结束获取冲突信息，行：325," + "开始时间：" + DateTime.Now.ToString("mm:ss.fff"));

            action.Invoke(3, true);// 80%
        }

 

        /// <summary>
        /// 加载临时数据
        /// </summary>
        private void LoadTempData(string termId)
        {
            // Times the full local data load through the CellMinisService singleton and writes the
            // elapsed seconds to the console.
            Stopwatch sw = new Stopwatch();
            sw.Start();

            CellMinisService.Instance.SearchAllData(termId);

            sw.Stop();
            Console.WriteLine("加载缓存时间：" + sw.Elapsed.TotalSeconds);
        }
 

        /// <summary>
        /// 获取课表结果
        /// </summary>
        private void FindScheduleResults(string termId)
        {
            // Used only as a set of result ids, so a result repeated on a later page is kept once,
            // in the order first seen.
            Dictionary<string, string> dicScheduleResult = new Dictionary<string, string>();//防止重复
            // Page size for each server request.
            int nCapacity = 5000;
            List<ScheduleResult> lstscheduleResults = new List<ScheduleResult>();

            Json_FindScheduleResultsByUserId json_schedule = null;
            // Paging stops on a null page or a short page; for 12,000 results pages 0 and 1 return
            // 5,000 each and page 2 returns 2,000, ending the loop, while for exactly 10,000 a
            // third request is made and ends it by returning null or fewer than 5,000.
            for (int pageIndex = 0; pageIndex < int.MaxValue; pageIndex++)
            {
                // json_schedule is passed by ref and carried across page requests.
                List<ScheduleResult> results = this.ServiceSync.FindScheduleResultsByTermId(termId, pageIndex
                    , nCapacity, CommonConst.Version, CommonConst.Token, ref json_schedule,"");
                if (results == null)
                {
                    break;//下载数据完毕
                }
                foreach (ScheduleResult result in results)
                {
                    // A null id would make the dictionary throw ArgumentNullException and abort
                    // the whole download.
                    if (!dicScheduleResult.ContainsKey(result.id))
                    {
                        lstscheduleResults.Add(result);
                        dicScheduleResult.Add(result.id, null);
                    }
                }
                if (results.Count < nCapacity)
                {
                    //当返回结果少于指定数量时线束
                    break;
                }
                // Waits 50 ms between full pages before requesting the next.
                Thread.Sleep(50);
            }

            //插入批量课表数据
            if (lstscheduleResults.Any())
            {
                // All pages are held in memory and inserted in one batch after downloading ends,
                // so an exception during paging inserts nothing.
                var du = new InsertBatchDao();
                du.InsertBatch(lstscheduleResults, false);
            }

            dicScheduleResult.Clear();
            dicScheduleResult = null;
        }


        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <param name="tId">学期ID</param>
        /// <param name="Uid">用户ID</param>
        /// <returns></returns>
        public bool GetAllScheduleResults(string tId, string Uid,bool IsDelete = true)
        {
            // Steps run in a fixed order: upload local results, drop unconfirmed records,
            // optionally clear the schedule, re-download, then set sync times. Any exception is
            // logged and reported as false, and the steps already done are not undone, so a failed
            // download after clearing leaves the local schedule empty.
            try
            {
                ShellService shellService = new ShellService();
                #region 先上传
                Log.SaveAs(GetType(), "###行：418 开始上传本地所有的结果"+System.DateTime.Now.ToString("HH:mm:ss.fff")+"###");
                // Uploading comes before the clears below, so local results are sent to the server
                // before they are removed.
                shellService.SyncUploadScheduleResult(Uid);
                Log.SaveAs(GetType(), "###行：420结束上传本地所有的结果" + System.DateTime.Now.ToString("HH:mm:ss.fff") + "###");

                #endregion

                #region 保存成功才处理
                var dao = new ServiceMiddleCourseGridDao();
                dao.ClearPkRecord();//清除本地没有经过服务器返回结果的记录
                //清除本地所有的排课结果

                if (IsDelete)
                { 
                    Log.SaveAs(GetType(), "###行：427 开始清除本地课表" + System.DateTime.Now.ToString("HH:mm:ss.fff") + "###");
                    ScheduleResultDao.ClearSchedule();
                    Log.SaveAs(GetType(), "###行：429结束清除本地课表" + System.DateTime.Now.ToString("HH:mm:ss.fff") + "###");
                }

                this.FindScheduleResults(tId);//将班级学期的所有课表结果存储到临时表

                //更新本次下载时间时间
                string strLastSyncSchoolTime = string.Empty;//上一次加载课表结果到服务器的时间
                DateTime dtNow = DateTime.Now;
                bool blDateTimeSucceed = DateTime.TryParse(CommonConst.StrTimeNow, out dtNow);
                if (blDateTimeSucceed)
                {
                    // The sync mark is five minutes before the parsed StrTimeNow, so 10:30:00
                    // gives 10:25:00 on the same day, written as "yyyy-MM-dd HH:mm:ss".
                    strLastSyncSchoolTime = dtNow.AddMinutes(-5.0).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    strLastSyncSchoolTime = dtNow.AddMinutes(-10.0).ToString("yyyy-MM-dd HH:mm:ss");
                }
                // Both static time strings get the same value; StrLastSyncSchoolTime is what
                // GetJXTechPlanById later passes to IncrementalUpdateResult.
                CommonConst.SycDateTimeString = strLastSyncSchoolTime;
                //增量更新使用
                CommonConst.StrLastSyncSchoolTime = strLastSyncSchoolTime;
                #endregion

                return true;
            }
            catch(Exception ex)
            {
                // Errors are logged here and turned into a false return rather than rethrown.
                Log.SaveAs(this.GetType(), "#行：454课表加载失败#",ex);
                return false;
            }
        }


        /// <summary>
        /// 增量更新课表结果
        /// 切记：需要与手机端搞清楚本地时间与同服务器间的时间
        /// 我们以客户端时间做为搜寻服务器端时间，所以必须是客户端时间；同时为了保证数据一致性，
        /// </summary>
        /// <param name="time">时间</param>
        public void IncrementalUpdateResult(string time)
        {
            // Uploads with an empty user id, drops unconfirmed records, stores the given time as
            // the sync mark, then downloads changes in mode 1; there is no catch, so any failure
            // propagates to the caller.
            Log.SaveAs(GetType(), "开始增量更新课表");

            ShellService shellService = new ShellService();
            shellService.SyncUploadScheduleResult(string.Empty);

            //增量下载后台课表
            ServiceMiddleCourseGridDao dao = new ServiceMiddleCourseGridDao();

            //清除本地没有经过服务器返回结果的记录
            dao.ClearPkRecord();

            //设置当次自动同步时间到缓存
            CommonConst.SycDateTimeString = time;

            // Term and user come from CommonConst, not from parameters, so the current term and
            // user must already be set.
            shellService.GetSyncSchedultResults(CommonConst.TermId, CommonConst.UserId, 1, time);

            shellService = null;
            dao = null;

            Log.SaveAs(GetType(), "结束增量更新课表");
        }


        /// <summary>
        /// 保存学期ID
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <returns>True：保存成功，False保存失败</returns>
        public bool SaveAsTermId(string termId)
        {
            // The "term" key written here is the same one GetTermInfo and GetTermIdConfig read
            // back.
            ConfigService confService = new ConfigService();


            bool isSave = confService.AddSetting("term", termId);

            return isSave;
        }


        /// <summary>
        /// 获取是否显示未选择班级原因
        /// </summary>
        /// <returns>True：显示，False不显示</returns>
        public bool GetShowReasons()
        {
            ConfigService confService = new ConfigService();

            // A missing or unparsable value leaves res false, so reasons are shown only when the
            // setting parses as true, in any letter case.
            string value = confService.ReadSetting("IsShowReasons");


            bool res = false;
            bool.TryParse(value, out res);
            return res;
        }


        /// <summary>
        /// Returns the SyncTime of the current user's type-0 record for the current term, or null
        /// when no record exists or its Id is empty.
        /// </summary>
        private string GetLastAutoSyncTime()
        {
            //搜索学期当前用户自动上传记录
            AutoSyncScheuleTimeRecordInfo syncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 0);

            if (syncRecord != null && !string.IsNullOrEmpty(syncRecord.Id))
            {
                return syncRecord.SyncTime;
            }

            return null;
        }

        /// <summary>
        /// 获取默认学期信息
        /// </summary>
        /// <returns>默认学期对象</returns>
        public TermInfo GetTermInfo()
        {
            // Returns null only when no term is configured or the table is null; an empty table
            // still yields a TermInfo with default fields, because ConvertTermInfo accepts a null
            // row.
            TermInfo result = null;
            ConfigService confService = new ConfigService();
            string termId = confService.ReadSetting("term");
            if (string.IsNullOrEmpty(termId))
            {
                return null;
            }
            // Reads the configured term id's row from the local term table.
            DataTable table = this.DaoTerm.GetTermTable(termId);
            if (table != null)
            {
                DataRow dr = table.Rows.Cast<DataRow>().FirstOrDefault();
                result = ConvertTermInfo(dr);
            }
            return result;
        }


        /// <summary>
        /// 获取学期ID的配置
        /// </summary>
        /// <returns></returns>
        public string GetTermIdConfig()
        {
            // Returns the raw setting, which may be null or empty when no term was saved.
            ConfigService confService = new ConfigService();
            string termId = confService.ReadSetting("term");
            return termId;
        }



        /// <summary>
        /// 获取所有学期信息
        /// </summary>
        /// <returns></returns>
        public List<TermInfo> SearchTermAll()
        {
            // The table is used without a null check, so GetAll must return a table here; an empty
            // table gives an empty list.
            List<TermInfo> tis = new List<TermInfo>();
            DataTable table = this.DaoTerm.GetAll();
            foreach (DataRow dr in table.Rows)
            {
                TermInfo ti = ConvertTermInfo(dr);
                tis.Add(ti);

            }
            return tis;
        }




        /// <summary>
        /// 获取服务器时间
        /// </summary>
        /// <returns>时间</returns>
        public DateTime GetServerTime()
        {
            // Dummy mode uses the local clock instead of the server's.
            if (CommonConst.IsDummyData)
            {
                return DateTime.Now;
            }
            return this.ServiceSync.GetServerDateTime(CommonConst.Version);
        }


        /// <summary>
        /// 数据行转换为学期对象
        /// </summary>
        /// <param name="rItem">数据行</param>
        /// <returns>学期对象</returns>
        private TermInfo ConvertTermInfo(DataRow rItem)
        {
            // Always returns a new object; a null row gives one with all defaults. The four date
            // columns must hold values, since Convert.ToDateTime throws InvalidCastException on
            // DBNull, while the week counts and type stay at defaults when DBNull.
            TermInfo result = new TermInfo();
            if (rItem != null)
            {
                result.M_ID = rItem["ID"].ToString();
                result.M_Name = rItem["Name"].ToString();
                result.M_BeginDate = Convert.ToDateTime(rItem["BEGIN_DATE"]);
                result.M_EndDate = Convert.ToDateTime(rItem["END_DATE"]);
                result.M_TeachingPeriodBeginDate = Convert.ToDateTime(rItem["TEACHING_PERIOD_BEGIN_DATE"]);
                result.M_TeachingPeriodEndDate = Convert.ToDateTime(rItem["TEACHING_PERIOD_END_DATE"]);
                if (rItem["TOTAL_WEEK"] != DBNull.Value)
                {
                    result.M_TotalWeek = Convert.ToInt32(rItem["TOTAL_WEEK"]);
                }
                if (rItem["TEACHING_PERIOD_TOTAL_WEEK"] != DBNull.Value)
                {
                    result.M_TeachingPeriodTotalWeek = Convert.ToInt32(rItem["TEACHING_PERIOD_TOTAL_WEEK"]);
                }
                result.M_Year = rItem["YEAR"].ToString();
                if (rItem["TYPE"] != DBNull.Value)
                {
                    // TYPE is converted through its string form, so non-numeric text throws
                    // FormatException.
                    result.M_Type = Convert.ToInt32(rItem["TYPE"].ToString());
                }

            }

            return result;
        }
        /// <summary>
        /// 获取最近一次的登录用户
        /// </summary>
        public Dictionary<string, object> GetNewlyLoginUrl()
        {
            // Returns whatever ServiceDao reports as the most recent login, unchanged.
            return ServiceDao.GetNewlyLoginInfo();
        }


        /// <summary>
        /// 清除非指定学期ID的数据  
        /// IT_5487词条变换版本,原来的课表要清除
        /// 学期加载不为0，保持与web端一致，先把非本次学期的课表清除，后续根据切换后的再获取
        /// </summary>
        /// <param name="teamids">学期ID</param>
        public void CleanScheduleResultByTeamID(params string[] teamids)
        {
            // Only a null array is rejected; calling with no arguments passes an empty array on to
            // the DAO.
            if (teamids != null)
            {
                // The count of deleted rows is only logged, not returned.
                int delCount = ScheduleResultDao.ClearScheduleResultNotInTeamids(teamids);
                Log.SaveAs(this.GetType(),"学期加载，清除非当前学期加载的课表结束！delcount="+delCount.ToString());
            }
            else
            {
                Log.SaveAs(this.GetType(), "清除失败，学期ID为空");
            }
        }

        /// <summary>
        /// 通过学期ID获取数据
        /// </summary>
        /// <param name="id">学期ID</param>
        public bool GetDataByTermId(string id)
        {
            // A null or empty id returns false without touching the database.
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }
            bool dataIsHave = SubsectionDao.GetDataIsAvailableByTremId(id);
            return dataIsHave;

        }

        //根据传来的TermId更新教学计划和课表结果并检查服务端冲突,用于切换学期
        public void GetJXTechPlanById(string uid, string tid,Action<int, bool> action)
        {
            // Used when switching terms: base data is not re-downloaded, only the teaching plan
            // and schedule results, and step 0 is reported before any work starts.
            action.Invoke(0, true);//50%
            //下载教学计划
            string updateTime = string.Empty;
            Json_FindTeachPlan tplan = null;
            // An empty time filter is passed and the last argument is false, unlike DownLoadData.
            bool teachPlanOk = this.ServiceSync.FindTechPlan(tid, uid, CommonConst.Version, updateTime, out tplan, false);

            if (!teachPlanOk)
            {
                throw new PKException("教学任务缺失，不能排课！");
            }
            // The teach-task time is read after the download here, whereas DownLoadData captures
            // it before.
            CommonConst.StrSyncTeachTaskTime = CommonConst.StrTimeNow;

            CommonDataHelper.CreateTeachPlanData(tplan);

            action.Invoke(1, teachPlanOk);//60%

            //同步课表数据
            bool isHistoryOk = this.ServiceSync.SearchSynHistoryByTermID();
            bool isResultsOk = false;
            if (isHistoryOk)
            {
                IncrementalUpdateResult(CommonConst.StrLastSyncSchoolTime);
            }
            else
            {
                // Full reload with the default IsDelete of true clears the local schedule first.
                isResultsOk = GetAllScheduleResults(tid, uid);
                if (!isResultsOk)
                {
                    throw new PKException("课表加载失败！");
                }
            }

            action.Invoke(2, true);//70%

            //检查冲突
            IEnumerable<Json_ServerConflicat> list = this.ServiceSync.FindServiceConflict(tid, uid, "V1.0", null);

            // As in DownLoadData, the flag is only ever raised, never cleared, by this check.
            if (list != null && list.Any())
            {
                CommonConst.IsHaveServiceConflict = true;
            }

            action.Invoke(3, true);// 80%
        }

        /// <summary>
        /// 只查询教学计划
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="tid"></param>
        /// <param name="action"></param>
        public void GetWebJxjhData(string uid, string tid, Action<int, bool> action)
        {
            // Downloads only the teaching plan; steps 2 and 3 are reported right after it with no
            // further work.
            action.Invoke(0, true);//50%
            // 获取教学计划数据
            Json_FindTeachPlan tplan = null;

            // An empty time filter is passed for the plan download.
            string strsycLastSyncSchoolTime = string.Empty;
            //查询的时候不查询基础数据，防止班级数后台被改变，上传课表年级冲突发生
            bool teachPlanOk = this.ServiceSync.FindTechPlan(tid, uid, CommonConst.Version, strsycLastSyncSchoolTime, out tplan, true);

            if (!teachPlanOk)
            {
                throw new PKException("教学任务缺失，不能排课！");
            }
            // Recorded only after a successful plan download.
            CommonConst.StrSyncTeachTaskTime = CommonConst.StrTimeNow;
            //创建教学计划数据
            CommonDataHelper.CreateTeachPlanData(tplan);

            action.Invoke(1, teachPlanOk);//60%

            action.Invoke(2, true);// 80%

            action.Invoke(3, true);// 81%
        }

        /// <summary>
        /// 保存用户初始化数据信息
        /// </summary>
        public void SaveUserInitDataInfo()
        {
            // A failed update is only logged; callers get no signal of it.
            if (!UserInfoDao.UpdateUserInitDataColumn(CommonConst.UserId, true))
            {
                Log.SaveAs(typeof(LoadDataService), "保存用户初始化数据记录失败");
            }
        }

        /// <summary>
        /// 保存登录返回的结果
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="tid">学期ID</param>
        public void SaveLoginResult(string userId, string tid)
        {
            // A new ServiceDataSync is created per call rather than reusing the class's ServiceV8.
            ServiceDataSync serviceSync = new ServiceDataSync(db);
            //为了验证在一个地方登录互踢，若当前登录成功直接踢出之前IT5643
            bool isSaveSucceed = serviceSync.SaveLoginResult(userId, tid, CommonConst.LoginCheckId);
            // A failed save is only logged, not reported to the caller.
            if (!isSaveSucceed)
            {
                Log.SaveAs(typeof(LoadDataService), "保存用户信息失败");
            }
        }


        /// <summary>
        /// 获取当前学期主grid
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public string GetThisGuid(string userId)
        {
            // The id is passed straight through to TermDao, which does the lookup.
            return DaoTerm.GetUserGridByTremIdAndUid(userId);
        }


        public bool UpdateLastHistoryAutoLogin()
        {
            // ILoginInfoService must be registered in SimpleIoc.Default before this runs.
            ILoginInfoService loginInfoService = SimpleIoc.Default.GetInstance<ILoginInfoService>();
            return loginInfoService.CancelAutoLogin();
        }

        public UserInfo GetUserLoginInfo()
        {
            // Returns whatever ServiceDao reports as the latest user login, unchanged.
            return ServiceDao.GetLatelyUserLoginInfo();
        }

        public bool CheckUserLogin()
        {
            // Returns true only when the server lookup succeeds, a record comes back and its check
            // id differs from the local one; lookup failure, a null record or any exception gives
            // false.
            bool isLoginAgain = false;//默认不是异地登录
            try
            {
                LoginRecordInfo record = null;
                if (mServiceSync == null)
                {
                    // This writes the same field ServiceSync uses, but without the db helper, so
                    // if this runs first, later ServiceSync calls reuse this instance.
                    mServiceSync = new ServiceV8();
                }
                bool blFindByUidSucceed = mServiceSync.GetLoginRecordByUserId(CommonConst.UserId, out record);
                if (blFindByUidSucceed)
                {

                    if (record != null)
                    {
                        Log.SaveAs(this.GetType(), "********************GUID：" + record.LoginCheckId);
                        if (record.LoginCheckId != CommonConst.LoginCheckId)
                        {
                            Log.SaveAs(this.GetType(), string.Format("【Web端返回CheckID与本地不一致，异地登录！】本地：{0}；异地CheID{1}", CommonConst.LoginCheckId, record.LoginCheckId));
                            isLoginAgain = true;
                        }
                    }
                }
                else
                {
                    Log.SaveAs(this.GetType(), "异地登录检测Web端返回失败！");
                }
            }
            catch(Exception ex)
            {
                isLoginAgain = false;
                Log.SaveAs(this.GetType(), "获取用户登录信息出错730:",ex);
            }
            return isLoginAgain;
        }

        #endregion 

    
        /// <summary>
        /// One numbered week and its inclusive first and last dates within the term.
        /// </summary>
        private class WeekTimeObject
        {
            public int CurrentWeek { get; set; }

            public DateTime CurrentweekBegin { get; set; }

            public DateTime CurrentweekEnd { get; set; }
        }



        /// <summary>
        /// Week length comes from the term calendar's LoopDays; a missing calendar or a value of 0
        /// or less returns 0 before the term row is read.
        /// </summary>
        public int LocateWeekIndexInTerm(string termId, DateTime oneDay)
        {

            int weekindex = 0;
            DateTime? beginDate = null;
            DateTime? endDate = null;


            //学期日历
            SysWeekCalendar weekCalendar = WeekCalendarDao.SearchByTermId(termId);
            if (weekCalendar != null)
            {
                weekindex = weekCalendar.LoopDays;
            }

            if (weekindex <= 0) {
                return 0;
            }

            // This reads the term given by the termId argument. A missing row gives a TermInfo
            // with default dates.
            DataTable termTable = this.DaoTerm.GetTermTable(termId);
            TermInfo termInfo = ConvertTermInfo(termTable != null ? termTable.Rows.Cast<DataRow>().FirstOrDefault() : null);

            // Both bounds come from the term row; a missing row leaves the defaults, so the span
            // is zero days and no weeks are built.
            beginDate = termInfo.M_BeginDate;
            endDate = termInfo.M_EndDate;


            int weekCount = 0;
            
            // Week count rounds up: a span of 20 days with LoopDays 7 gives 20 / 7 = 2 remainder
            // 6, so 3 weeks. A zero or negative span gives 0 weeks and a result of 0.
            int weeks = (endDate.Value - beginDate.Value).Days / weekindex;
            int reminder = (endDate.Value - beginDate.Value).Days % weekindex;
            if (reminder > 0)
            {
                weeks++;
            }

            var items = new List<WeekTimeObject>();

            DateTime dtTemp = new DateTime();

            for (int i = 0; i < weeks; i++)
            {
                int currWeek = i + 1;

                WeekTimeObject item = new WeekTimeObject();

                item.CurrentWeek = currWeek;

                // The first week always ends on the Sunday after beginDate, whatever LoopDays is:
                // a Wednesday start adds 4 days, a Sunday start adds 7. With only one week this
                // branch runs alone, so that week ends on the Sunday rather than at endDate.
                if (i == 0)
                {
                    dtTemp = beginDate.Value;
                    item.CurrentweekBegin = dtTemp;
                    dtTemp = dtTemp.AddDays(7 - (int)dtTemp.DayOfWeek);
                    item.CurrentweekEnd = dtTemp;
                }
                else if (i == weeks - 1)
                {
                    dtTemp = dtTemp.AddDays(1);
                    item.CurrentweekBegin = dtTemp;
                    item.CurrentweekEnd = endDate.Value;
                }
                else
                {
                    // Middle weeks start the day after the previous end and span LoopDays days;
                    // with a Wednesday start, a 20-day span and LoopDays 7 the weeks are days 0-4,
                    // 5-11 and 12-20.
                    dtTemp = dtTemp.AddDays(1);
                    item.CurrentweekBegin = dtTemp;
                    dtTemp = dtTemp.AddDays(weekindex - 1);
                    item.CurrentweekEnd = dtTemp;
                }
                items.Add(item);
            }

            // Compares dates only, ignoring time of day, and takes the first week whose range
            // holds oneDay; in the example above day 8 falls in week 2.
            var covere = items.Cast<WeekTimeObject>().Where(item =>
            {
                return item.CurrentweekBegin.Date <= oneDay.Date && item.CurrentweekEnd.Date >= oneDay.Date;
            }).FirstOrDefault();

            items.Clear();

            // A date before the term, after the last week or in no built week leaves the result at
            // 0.
            if (covere != null)
            {
                weekCount = covere.CurrentWeek;
            }


            return weekCount;
        }


    }
}
