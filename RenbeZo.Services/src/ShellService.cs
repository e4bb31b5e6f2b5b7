/*
 * Keeps the local schedule and the server schedule in step, and holds a few thin wrappers over
 * config, network and login calls. Uploading reads changed rows from the local pending table after
 * the last upload mark, sends them in batches, and deletes the local pending rows for each batch
 * that went through. Downloading pages added, updated and deleted rows from the server, then
 * writes them locally in one go. The two directions keep separate time marks, and these are held
 * both in CommonConst and in saved records: kind 1 for upload and kind 0 for download.
 * SyncSchoolTable runs the upload first and the download second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    /// <summary>
    /// 框架服务
    /// </summary>
    public class ShellService : IShellService
    {
        /// <summary>
        /// Shared SQLite helper; the pending-change DAO below is built on the same instance, so
        /// both read the same database.
        /// </summary>
        private SQLiteDBHelper db = SQLiteDBHelper.Instance;
        private ServiceMiddleCourseGridDao middleServiceDao = new ServiceMiddleCourseGridDao(SQLiteDBHelper.Instance);

        /// <summary>
        /// Client used by the first-sync time query and by the upload calls; the download path and
        /// some wrappers make their own ServiceV8 instead.
        /// </summary>
        ServiceV8 service = new ServiceV8();

        #region WCF接口属性

        /// <summary>
        /// Created on first use by CheckNetworkStatus and reused by later checks.
        /// </summary>
        private ServiceV8 mService;

        /// <summary>
        /// 教学任务数据
        /// </summary>
        private TermDao daoTerm;

        #endregion

        #region  属性

        /// <summary>
        /// Builds the TermDao on the shared db the first time it is read and returns that same
        /// object afterwards.
        /// </summary>
        private TermDao DaoTerm
        {
            get
            {
                if (daoTerm == null)
                {
                    daoTerm = new TermDao(this.db);
                }
                return daoTerm;
            }
        }

        #endregion

        #region 接口实现

        /// <summary>
        /// 更新配置文件
        /// </summary>
        /// <param name="key">配置名称</param>
        /// <param name="value">配置内容</param>
        /// <returns></returns>
        public bool UpdateConfig(string key, string value)
        {
            // Writes the setting through a new ConfigService; the bool comes straight from
            // AddSetting.
            ConfigService cs = new ConfigService();
            return cs.AddSetting(key, value);
        }

        public string GetConfig(string key)
        {
            // Reads the setting by key; GetConfigNode does the same thing.
            ConfigService cs = new ConfigService();
            return cs.ReadSetting(key);
        }


        /// <summary>
        /// 是否有无效的课程（某些教学班未使用）
        /// </summary>
        /// <returns>存在不规范的课程，返回true，否则返回false</returns>
        public bool IsHaveInvalidCourse()
        {
            // Asks a fresh PKResultService2 for teach-class items of the current term, filtered to
            // the admin-domain teach class, and reports true when at least one comes back.
            IPkResultService pkService = new PKResultService2();
            // Clears the service before the query, so the result is built from the current data.
            pkService.Clear();
            var courses = pkService.GetItemData(CommonConst.TermId, TreeItemType.TeachClass, include_pktotal: true, teachClassId: CommonConst.AdminDomainTeachClassId);
            // A null result and an empty result both give false.
            if (courses != null && courses.Count() > 0)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 同步学校课表(PC<->System )
        /// </summary>
        /// <returns>成功返回、失败返回false</returns>
        public bool SyncSchoolTable(string termId, string userNo)
        {
            // The two-argument form fixes getType to 1.
            return SyncSchoolTable(termId, userNo, 1);
        }

        /// <summary>
        /// 同步学校课表(PC<->System )
        /// </summary>
        /// <returns>成功返回、失败返回false</returns>
        public bool GetSyncAllPCResults(string tid, string uId)
        {
            // Download only, with getType 1: local changes are not uploaded first.
            return GetSyncSchedultResults(tid, uId, 1);
        }

        /// <summary>
        /// 同步学校课表(PC<->System )
        /// </summary>
        /// <returns>成功返回、失败返回false</returns>
        public bool SyncSchoolTable(string termId, string userNo,int getType)
        {
            // Upload first, then download. An exception from the upload reaches the rethrow below,
            // so the download is skipped. An upload that returns early after a failed batch still
            // lets the download run.
            bool result = false;
            try
            {
                Log.SaveAs(this.GetType(), "#248# SyncSchoolTable start#,teamId=" + termId);
                //上传
                SyncUploadScheduleResult(userNo);
                //同步
                result = GetSyncSchedultResults(termId, userNo,getType);
                Log.SaveAs(this.GetType(), "#253# SyncSchoolTable end#");
            }
            catch (Exception e)
            {
                // The upload and download calls run outside any caller lock, so an exception is
                // passed on to the caller unchanged in type.
                throw e;
            }
            return result;
        }

        /// <summary>
        /// 检测pc是否有同步数据；
        /// 1.check是否有数据可以check
        /// 2.是否是第一次同步，如果是第一次同步保存一条时间记录；
        /// </summary>
        public void DetectionPCIsData()
        {
            //首先检查是否有数据可以check
            string lastSyncTime = string.Empty;
            // Uses the in-memory upload mark when one is set. Otherwise it falls back to the saved
            // kind-1 record, and if there is none it treats this as the first sync.
            if (string.IsNullOrEmpty(CommonConst.UploadDateTimeString))
            {
                //获取上一次更新时间
                AutoSyncScheuleTimeRecordInfo autoSyncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 1);
                //为null表示是第一次同步排课表
                if (autoSyncRecord != null && !string.IsNullOrEmpty(autoSyncRecord.Id))
                {
                    // A found record only feeds this call; UploadDateTimeString stays empty, so
                    // the next call reads the record again.
                    lastSyncTime = autoSyncRecord.SyncTime;
                }
                else
                {
                    // First sync: the server is asked for one row only to learn its current time.
                    // If jsonResult comes back null, it is logged and no time record is saved,
                    // so the next call tries again.
                    JsonSyncGetScheduleResults_Result jsonResult = null;
                    service.SyncGetScheduleResults(CommonConst.TermId, CommonConst.UserId, 1, 1, 1, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), CommonConst.Version, CommonConst.Token, 1, ref jsonResult);
                    if (jsonResult == null)
                    {
                        Log.SaveAs(GetType(), "【接口异常】获取服务端时间出错，行：288");
                        return;
                    }
                    lastSyncTime = jsonResult.curTime;

                    //保存时间记录
                    AutoSyncScheduleDao.SaveAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, lastSyncTime, 1);
                    // The first sync seeds both marks with the server time: kind 1 for upload and
                    // kind 0 for download. Later uploads and downloads then only pick up changes
                    // after this moment.
                    AutoSyncScheduleDao.SaveAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, lastSyncTime, 0);
                    // Nothing can be pending yet at the first sync, so the flag is cleared and the
                    // pending-row search is skipped.
                    CommonConst.IsHaveOpraRecord = false;
                    CommonConst.UploadDateTimeString = lastSyncTime;
                    CommonConst.StrLastSyncSchoolTime = lastSyncTime;
                    return;
                }
            }
            else
            {
                // An in-memory mark set by an earlier upload or first sync takes priority over the
                // saved record.
                lastSyncTime = CommonConst.UploadDateTimeString;
            }

            //判断是否还有操作未提交
            List<ScheduleResult> lstResult = middleServiceDao.SearchResultByDateTime(lastSyncTime);
            // The flag is true only when the pending table holds rows after the mark; null and
            // empty both clear it.
            if (lstResult == null || lstResult.Count == 0)
            {
                CommonConst.IsHaveOpraRecord = false;
                return;
            }
            else
            {
                CommonConst.IsHaveOpraRecord = true;
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// 上传有修改的安排的排课信息
        /// </summary>
        /// <param name="userNo"></param>
        public void SyncUploadScheduleResult(string userNo)
        {
            // The new upload mark is the CommonConst.StrTimeNow clock minus two minutes, e.g.
            // 10:05:00 gives 10:03:00. It is saved only after every group has uploaded, so the
            // next search starts two minutes before this run's clock value.
            Log.SaveAs(GetType(), "#302# SyncUploadScheduleResult上传排课结果 start#");
            //设置当前同步的额时间为现在-2min
            string SyncDateTime = Convert.ToDateTime(CommonConst.StrTimeNow).AddMinutes(-2).ToString("yyyy-MM-dd HH:mm:ss");
            //需要上传数据的是上一次同步时间到这次数据的记录
            //获得上次打开或上传时间
            AutoSyncScheuleTimeRecordInfo autoSyncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 1);

            string lastSyncTime = string.Empty;
            // With no kind-1 record, lastSyncTime stays empty and is passed to the search as is.
            if (autoSyncRecord != null && !string.IsNullOrEmpty(autoSyncRecord.Id))
            {
                lastSyncTime = autoSyncRecord.SyncTime;
            }

            List<ScheduleResult> lstResult = middleServiceDao.SearchResultByDateTime(lastSyncTime);
            Log.SaveAs(GetType(), "#313# SyncUploadScheduleResult获取本地排课结果 start count=#" + lstResult.Count + ",last获取时间=" + lastSyncTime);
            // Rows without a RecordId get an operation type from their timestamps: equal create
            // and update times mean an add (1), otherwise an update (3). Rows with a RecordId keep
            // the type they already have.
            foreach (var item in lstResult)
            {
                // Type 2 is never assigned here, so deletes only come from rows that already carry
                // it.
                if (string.IsNullOrEmpty(item.RecordId))
                {
                    if (item.CreateTime == item.UpdateTime)
                    {
                        item.RecordOperateType = 1;
                    }
                    else
                    {
                        item.RecordOperateType = 3;
                    }
                }
            }
            // With no pending rows the method returns before any upload and before the mark is
            // saved.
            if (lstResult == null || lstResult.Count == 0)
            {
                CommonConst.IsHaveOpraRecord = false;
                return;
            }
            else
            {
                CommonConst.IsHaveOpraRecord = true;
            }

            // An empty userNo is replaced by the RecordUserId of the first pending row.
            if (string.IsNullOrEmpty(userNo))
            {
                userNo = lstResult.First().RecordUserId;
            }

            //按任务id分组，
            //因为需要分批提交，所以第一步：按任务分组
            var lstGroup = lstResult.ToLookup(m => m.RecordTermId).ToList();
            // Each RecordTermId group is cut into its own batches.
            foreach (var group in lstGroup)
            {
                var lstGroupResult = group.ToList();
                string uploadCountStr = new ConfigService().ReadSetting("uploadCount");
                // The batch size comes from the "uploadCount" setting and defaults to 300 when
                // empty. A non-numeric value makes Convert.ToInt32 throw before the try block, so
                // the exception leaves the method without the log below.
                int uploadCount = string.IsNullOrEmpty(uploadCountStr) ? 300 : Convert.ToInt32(uploadCountStr);//每次上传的数据量
                int totleCount = lstGroupResult.Count;//总数据量
                int takeCount = uploadCount;//每次获取数据数量
                int skipCount = 0;//抛弃数据量

                try
                {
                    #region 按任务分批上传

                    int k = 0;
                    while (true)
                    {
                        // Batch k covers rows k*uploadCount up to the next uploadCount. For
                        // example, 650 rows with size 300 give 0–299, 300–599 and 600–649 (take
                        // 50); at k=3 the rest is negative and the loop ends.
                        skipCount = k * uploadCount;
                        int rest = totleCount - skipCount;
                        if (rest <= 0) break;
                        takeCount = uploadCount;
                        if (rest < uploadCount)
                        {
                            takeCount = rest;
                        }

                        List<ScheduleResult> lstAddReulst = new List<ScheduleResult>();
                        List<ScheduleResult> lstUpdateResult = new List<ScheduleResult>();
                        List<string> lstDeleIds = new List<string>();
                        List<string> UploadedIds = new List<string>();//已提交的id
                        // The i >= totleCount guard repeats the rest check, so the index never
                        // goes past the list.
                        for (int i = skipCount; i < skipCount + takeCount; i++)
                        {
                            if (i >= totleCount) break;
                            var item = lstGroupResult[i];
                            // The RecordId is collected before the type check, so rows skipped by
                            // the continue statements below, or with a type outside 1–3, are still
                            // removed from the pending table after the batch.
                            UploadedIds.Add(item.RecordId);
                            // 1 is an add and 3 an update, both sent as whole rows and needing an
                            // id. 2 is a delete, sent only as RecordPkResultId.
                            switch (item.RecordOperateType)
                            {
                                case 1:
                                    if (string.IsNullOrEmpty(item.id))
                                    {
                                        // Here continue moves on to the next row of the for loop,
                                        // not out of the switch.
                                        continue;
                                    }
                                    lstAddReulst.Add(item);
                                    break;
                                case 2:
                                    if (string.IsNullOrEmpty(item.RecordPkResultId))
                                    {
                                        continue;
                                    }
                                    lstDeleIds.Add(item.RecordPkResultId);
                                    break;
                                case 3:
                                    if (string.IsNullOrEmpty(item.id))
                                    {
                                        continue;
                                    }
                                    lstUpdateResult.Add(item);
                                    break;
                            }
                        }

                        // A batch where every row was skipped makes no server call but still has
                        // its pending rows removed.
                        if (lstAddReulst.Any() || lstUpdateResult.Any() || lstDeleIds.Any())
                        {
                            Console.WriteLine("上传的删除数据长度：" + lstDeleIds.Count);
                            var strJsonAdd = SerializeHelper.JsonSerialize(lstAddReulst);
                            var strJsonUpdate = SerializeHelper.JsonSerialize(lstUpdateResult);
                            var strJsonDelete = string.Empty;

                            if (lstDeleIds.Any())
                            {
                                // Deletes go as one comma-joined id string; adds and updates go as
                                // JSON arrays.
                                strJsonDelete = string.Join(",", lstDeleIds);
                            }

                            Log.SaveAs(this.GetType(), "#414# 开始上传本地排课结果 ," + "addCount=" + lstAddReulst.Count() + ",update=" + lstUpdateResult.Count() + ",delete=" + lstDeleIds.Count() + ",last上传时间=" + lastSyncTime);
                            // Every call passes CommonConst.TermId and CommonConst.Version along
                            // with the three payloads.
                            bool isSuccess = service.SyncUploadScheduleResults(CommonConst.TermId, userNo, CommonConst.Version, strJsonAdd, strJsonUpdate, strJsonDelete);
                            if (!isSuccess)
                            {
                                string msg = "#422# 上传失败,dateTime=" + lastSyncTime + ",syncDateTime=" + SyncDateTime;
                                Log.SaveAs(this.GetType(), msg);
                                // On failure this batch's pending rows are kept and the upload
                                // mark is not saved. IsHaveOpraRecord stays true from above, so a
                                // later run retries; batches already sent have their rows removed.
                                return ;
                            }
                            else
                            {
                                string msg = "#427# SyncUploadScheduleResult上传结果表OK  Type=1# team=" + CommonConst.TermId + ",上传时间=" + SyncDateTime +
                                   ", 本次上传数据量： addCount=" + lstAddReulst.Count() + ",update=" + lstUpdateResult.Count() + ",delete=" + lstDeleIds.Count();
                                Log.SaveAs(this.GetType(), msg);
                            }

                        }

                        // Pending rows leave the local table only after their batch was sent or
                        // had nothing to send.
                        middleServiceDao.RemovePkRecord(UploadedIds);

                        // Batches are spaced 100 ms apart.
                        System.Threading.Thread.Sleep(100);
                        k++;
                    }
                    #endregion
                }
                catch (Exception e)
                {
                    Log.SaveAs(this.GetType(), "上传课表出现异常，行：431，异常信息：" + e.Message);
                    // Logged, then rethrown with its stack, so SyncSchoolTable skips the download.
                    throw;
                }
            }

            //成功过后，保存同步时间记录
            AutoSyncScheduleDao.SaveAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, SyncDateTime, 1);
            // The in-memory mark set here is the one DetectionPCIsData uses next.
            CommonConst.UploadDateTimeString = SyncDateTime;

            //此时检查是否有剩余数据未提交，如果有此时标记IsHaveOpraRecord，定时器再次提交
            bool GetIsHaveOpraRecord = middleServiceDao.QueryOperateHasRecord();
            // Rows added while the upload ran keep the flag true, so the timer submits them in a
            // later pass.
            CommonConst.IsHaveOpraRecord = GetIsHaveOpraRecord;
            Log.SaveAs(this.GetType(), "#451# 上传排课结果 End ,上传时间="+SyncDateTime+",是否还有操作记录="+GetIsHaveOpraRecord);
        }


        /// <summary>
        /// 同步学校课表(System->PC )
        /// </summary>
        /// <returns>成功返回true、网络异常返回flase</returns>
        public bool  GetSyncSchedultResults(string termId, string userId,int getType,string lastSyncTime=null )
        {
            // Pages three kinds of changes from the server since the download mark: 1 for adds, 3
            // for updates and 2 for deletes. It writes them locally only when every page request
            // succeeded, then moves the mark forward. It returns false on a failed page or on any
            // exception.
            bool result = false;
            try
            {
                bool bConn = false;
                bool bSuccess = true;//同步结果

                // Page size; a page shorter than this ends paging for that kind.
                int take = 5000;
                JsonSyncGetScheduleResults_Result jsonResult = null;
                bool bIsSucess = false;
                var serverTime = CommonConst.StrTimeNow;

                ServiceV8 serivceV8 = new ServiceV8();

                // The in-memory download mark comes first, then the saved kind-0 record.
                string databasedatetime = CommonConst.StrLastSyncSchoolTime;
                string dbTime;
                if (string.IsNullOrEmpty(databasedatetime)) {
                    try
                    {
                        // If the lookup throws, including when no record exists, the catch falls
                        // back to the current server time string.
                        AutoSyncScheuleTimeRecordInfo autoSyncRecord = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(termId, userId, 0);
                        dbTime = autoSyncRecord.SyncTime ;
                        databasedatetime = dbTime;
                        CommonConst.StrLastSyncSchoolTime = databasedatetime;
                        Log.SaveAs(GetType(), "#获取服务器上其他用户的排课记录#,上一次本地获取时间=" +dbTime);
                    }
                    catch (Exception error)
                    {
                        Log.SaveAs(GetType(), "#GetSyncSchedultResults 487#",error);
                        databasedatetime = serverTime;
                    }
                }

                List<ScheduleResult> AddLists = new List<ScheduleResult>();
                List<ScheduleResult> UpdateLists = new List<ScheduleResult>();
                List<string> DeleLists = new List<string>();

                #region 同步新增排课结果

                // i is the page index, starting at 0, and moves up one per loop together with
                // take. For example, 12000 rows return pages of 5000, 5000 and 2000, and the short
                // third page stops the loop.
                int i = 0;
                while (true)
                {
                    // The same jsonResult variable is passed by ref and refilled on every call.
                    bIsSucess = serivceV8.SyncGetScheduleResults(termId, userId, 1, i, take, databasedatetime, CommonConst.Version, CommonConst.Token, getType, ref jsonResult);
                    Console.WriteLine("时间：" + databasedatetime.ToString());
                    if (bIsSucess)
                    {
                        // Only the first successful response of the whole run sets the clock and
                        // the network status; later pages and kinds skip this.
                        if (!bConn)
                        {
                            bConn = true;
                            DateTime sTime = new DateTime(); ;
                            // If curTime does not parse, TryParse leaves sTime at
                            // DateTime.MinValue, and that becomes DtTimeNow.
                            DateTime.TryParse(jsonResult.curTime, out sTime);
                            CommonConst.DtTimeNow = sTime;
                            CommonConst.NetworkConnectStatus = true;
                        }
                        var resultLists = jsonResult.ResultStr;
                        // An empty page ends paging; this also covers a total that is an exact
                        // multiple of take.
                        if (resultLists == null || !resultLists.Any())
                        {
                            break;
                        }
                        AddLists.AddRange(resultLists);
                        if (resultLists.Count < take)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // A failed page stops this kind only; the later kinds are still requested,
                        // but the final check below stops the writes.
                        bSuccess = false;
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                    i++;
                }
                #endregion
                // Kinds are spaced 50 ms apart, as are pages within a kind.
                System.Threading.Thread.Sleep(50);

                #region 同步更新排课结果

                int u = 0;
                while (true)
                {
                    // Same paging as the add loop, with kind 3.
                    bIsSucess = serivceV8.SyncGetScheduleResults(termId, userId, 3, u, take, databasedatetime, CommonConst.Version, CommonConst.Token, getType, ref jsonResult);
                    if (bIsSucess)
                    {
                        if (!bConn)
                        {
                            bConn = true;
                            DateTime sTime = new DateTime(); ;
                            DateTime.TryParse(jsonResult.curTime, out sTime);
                            CommonConst.DtTimeNow = sTime;
                            CommonConst.NetworkConnectStatus = true;
                        }
                        var resultLists = jsonResult.ResultStr;
                        if (resultLists == null || !resultLists.Any())
                        {
                            break;
                        }
                        // The isAdjust match only writes to the console; every row of the page
                        // goes into UpdateLists either way.
                        var item = resultLists.FirstOrDefault(M => M.isAdjust == 1);
                        if(item!=null){
                            Console.WriteLine("获取到数据");
                        }
                        UpdateLists.AddRange(resultLists);
                        if (resultLists.Count < take)
                        {
                            break;
                        }
                    }
                    else
                    {
                        bSuccess = false;
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                    u++;
                }

                #endregion
                System.Threading.Thread.Sleep(50);

                #region 同步删除排课结果

                int j = 0;
                while (true)
                {
                    // Delete pages carry bare ids in Delete rather than rows in ResultStr.
                    bIsSucess = serivceV8.SyncGetScheduleResults(termId, userId, 2, j, take, databasedatetime, CommonConst.Version, CommonConst.Token, getType, ref jsonResult);
                    if (bIsSucess)
                    {
                        if (!bConn)
                        {
                            bConn = true;
                            DateTime sTime = new DateTime();
                            DateTime.TryParse(jsonResult.curTime, out sTime);
                            CommonConst.DtTimeNow = sTime;
                            CommonConst.NetworkConnectStatus = true;
                        }
                        // Page size is compared against the id count here.
                        var delLists = jsonResult.Delete;

                        if (delLists == null || !delLists.Any())
                        {
                            break;
                        }
                        DeleLists.AddRange(delLists);

                        if (delLists.Count < take)
                        {
                            break;
                        }
                    }
                    else
                    {
                        bSuccess = false;
                        break;
                    }
                    System.Threading.Thread.Sleep(50);
                    j++;
                }
                #endregion

                // Waits in 50 ms steps until IsDraging clears, so local data is not changed while
                // it is set.
                while (CommonConst.IsDraging)
                {
                    System.Threading.Thread.Sleep(50);
                }

                #region 写入数据
                // A failed page drops everything fetched and keeps the old mark, so the next run
                // fetches again from the same point.
                if (!bSuccess)
                {
                    Log.SaveAs(this.GetType(), "#627#获取服务器上其他用户的排课记录 失败！#");
                    return false;
                }

                // Adds are written through InsertCouresBylist, and its return value is only
                // logged.
                if (AddLists.Count > 0)
                {
                    var f = GlobalModule.InsertCouresBylist(AddLists);
                    Log.SaveAs(this.GetType(), string.Format("#1#同步添加数据，addcount={0}, ok?{1}", AddLists.Count, f));
                    for (int ii = 0; ii < AddLists.Count; ii++)
                    {
                        var item = AddLists[ii];
                        // Only the first three added rows are logged as samples.
                        if (ii >= 3) break;
                        Log.SaveAs(this.GetType(), string.Format("#2#同步添加数据样例,id={0},{1}周,{2}-{3}-{4},教学班={5}", 
                            item.id,
                            item.week,
                            item.day,
                            item.knob,
                            item.timeType,
                            item.teachclassId
                            ));
                    }
                }
                System.Threading.Thread.Sleep(50);
                if (UpdateLists.Count > 0)
                {
                    // Updates go through the same insert call as adds.
                    var bl = GlobalModule.InsertCouresBylist(UpdateLists);
                    Log.SaveAs(this.GetType(), string.Format("##同步更新数据，addcount={0}, ok?{1}", UpdateLists.Count, bl));
                }
                System.Threading.Thread.Sleep(50);
                bool blDel = false;
                if (DeleLists.Count > 0)
                {
                    // A failed delete is logged with the ids and does not change the result.
                    blDel = GlobalModule.DeleteCourseByLits(DeleLists);
                    System.Threading.Thread.Sleep(50);
                    if (!blDel)
                    {
                        Log.SaveAs(this.GetType(), string.Format("##同步删除失败，数据count={0},ids={1}", DeleLists.Count, CommonHelper.DataHelper.ConcatListData(DeleLists)));
                    }
                    else
                    {
                        Log.SaveAs(this.GetType(), string.Format("##同步删除数据，count={0},ids={1}", DeleLists.Count, CommonHelper.DataHelper.ConcatListData(DeleLists)));
                    }
                    
                }


                // The new download mark is taken from the local clock string, not from the
                // server's curTime.
                string lastestDatabasedatetime = string.Empty;
                //以服务器为准
                DateTime curr = DateTime.Now;
                // When StrTimeNow parses, the mark is two minutes before it, e.g. 10:05:00 gives
                // 10:03:00.
                if (DateTime.TryParse(CommonConst.StrTimeNow, out curr))
                {
                    //为当前时间数据更新，提高频率
                    lastestDatabasedatetime = curr.AddMinutes(-2).ToString("yyyy-MM-dd HH:mm:ss");
                }
                else {
                    lastestDatabasedatetime = curr.AddMinutes(-10).ToString("yyyy-MM-dd HH:mm:ss");
                }
                
                // The mark is set both in memory and as the kind-0 record; the next run reads the
                // in-memory one first.
                CommonConst.StrLastSyncSchoolTime = lastestDatabasedatetime;
                AutoSyncScheduleDao.SaveAutoSyncScheudleRecord(termId, userId, CommonConst.StrLastSyncSchoolTime, 0);
                result = true;

                #endregion

            }
            catch (Exception e)
            {
                // Any exception in the steps above marks the network as down and yields false. If
                // it happens before the mark is saved, the mark stays where it was.
                CommonConst.NetworkConnectStatus = false;
                Log.SaveAs(this.GetType(), "同步数据方法出现异常：" + e.Message);
            }
            return result;
        }

        /// <summary>
        /// 判断是否需要刷新视图
        /// </summary>
        /// <param name="lstResult">排课结果数据</param>
        /// <returns></returns>
        private bool CheckIsNeedRefreshView(List<ScheduleResult> lstResult)
        {
            // True when any row falls in CommonConst.SelectWeek; a null or empty list gives false
            // at once.
            bool result = false;
            if (lstResult == null || !lstResult.Any())
                return result;
            int curWeek = CommonConst.SelectWeek;
            var isNeedWeeksResult = from item in lstResult where (item.week == curWeek) select item;
            var isNeedWeeks = isNeedWeeksResult.ToList();
            result = isNeedWeeks.Any();
            if (result)
            {
                // Only when a refresh is needed does it wait, in one-second steps, for IsDraging
                // to clear before returning.
                while (CommonConst.IsDraging)
                {
                    System.Threading.Thread.Sleep(1000);
                };
            }
            return result;
        }

        /// <summary>
        /// 清除下载时上传 --修改为清除上传的表数据
        /// </summary>
        /// <param name="termId">目标id</param>
        /// <param name="userNo">用户编号</param>
        /// <param name="weeks"></param>
        /// <returns></returns>
        public bool ClearUploadedSchool(string termId, string userNo, List<int> weeks)
        {
            // Uses its own ServiceV8, not the field, and passes the version, token and week list
            // straight to the server call.
            ServiceV8 service = new ServiceV8();
           return service.ClearScheduleResults(termId, userNo, CommonConst.Version, CommonConst.Token, weeks);
        }




        /// <summary>
        /// 获取配置的对节点
        /// </summary>
        /// <returns></returns>
        public string GetConfigNode(string key)
        {
            // Same lookup as GetConfig.
            ConfigService cs = new ConfigService();
            return cs.ReadSetting(key);
        }

        public void PrewviewSchool(string termId, string userId)
        {
            // Pass-through to the server with the current version and token; nothing is returned.
            ServiceV8 service = new ServiceV8();
            service.PrewviewSchool(termId, userId, CommonConst.Version, CommonConst.Token);
        }
        /// <summary>
        /// 检测连接网络状态是否可用
        /// </summary>
        /// <returns></returns>
        public bool CheckNetworkStatus()
        {
            try
            {
                // The client is built once and kept for later checks.
                if (mService == null)
                {
                    mService = new ServiceV8();
                }
                // Reachability is judged by whether authentication throws; its result is not read.
                mService.UserAuthenticate(null);
                return true;
            }
            catch (Exception e)
            {
                // Any exception counts as offline.
                Log.SaveAs(this.GetType(), "检查网络状态时获取Token失败", e);
                return false;
            }
        }

        public bool UpdateLastHistoryAutoLogin()
        {
            // Resolves the login service from the MvvmLight SimpleIoc default container and
            // returns what CancelAutoLogin reports.
            RenbeZo.IServices.ILoginInfoService service = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<RenbeZo.IServices.ILoginInfoService>();
            return service.CancelAutoLogin();
        }
        #endregion

    }
}
