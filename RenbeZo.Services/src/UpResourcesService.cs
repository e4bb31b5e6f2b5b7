/*
 * Serves schedule-resource refreshes. UpdateResources passes class, teacher, room and
 * teaching-class ID filters plus paging to a ServiceV8 that is built on first use over the shared
 * SQLite helper. SychPCCourseDate hands a term and user to a new LoadDataService for a sync into
 * the local store.
 */
using System.Collections.Generic;
using RenbeZo.Dao;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.ServiceClient;
using RenbeZo.Global;

namespace RenbeZo.Services
{
    /// <summary>
    /// 更新资源服务
    /// </summary>
    public class UpResourcesService : IUpResourcesService
    {
        /// <summary>
        /// Shared database helper given to the lazily built ServiceV8 and TermDao, so both work on
        /// the same local store.
        /// </summary>
        SQLiteDBHelper db = SQLiteDBHelper.Instance;

        /// <summary>
        /// Created by the ServiceSync getter on first access and reused for every later
        /// UpdateResources call.
        /// </summary>
        ServiceV8 mServiceSync;
        ServiceV8 ServiceSync
        {
            get
            {
                if (mServiceSync == null)
                {
                    mServiceSync = new ServiceV8(db);
                }
                return mServiceSync;
            }
        }

        /// <summary>
        /// 刷新资源
        /// </summary>
        /// <returns></returns>
        public List<ScheduleResult> UpdateResources(string orgClassIds, string teaIds, string roomIds, string teaClassIds, int pageNumber, int pageSize)
        {
            // The ref output of findOtherScheduleResults is received here but not passed on;
            // callers get only the returned list.
            Json_FindScheduleResultsByUserId tablets = null;
            return ServiceSync.findOtherScheduleResults(orgClassIds, teaIds, roomIds, teaClassIds, pageNumber, pageSize, ref tablets);
        }

        /// <summary>
        /// 根据学期和userId查询排课结果数据 并同步到本地
        /// </summary>
        /// <param name="tId"></param>
        /// <param name="uId"></param>
        /// <returns></returns>
        public bool SychPCCourseDate(string tId, string uId)
        {
            bool result = false;
            LoadDataService loadData = new LoadDataService();
            // The third argument is passed as true, and the boolean from LoadDataService is
            // returned unchanged.
            result = loadData. GetAllScheduleResults(tId, uId, true);
            return result;
        }
        TermDao daoTerm;

        TermDao DaoTerm
        {
            get
            {
                if (daoTerm == null)
                {
                    daoTerm = new TermDao(db);
                }
                return daoTerm;
            }
        }
    }
}
