/*
 * Downloads teaching-plan data from the server, has CommonDataHelper build local data from it, and
 * on success stamps the sync time and drops cached conditions, courses and the recycle bin. An
 * older path does the same with base info, and the chosen term is saved to config.
 */
using CommonHelper;
using System;
using RenbeZo.Global;
using RenbeZo.Dao;
using RenbeZo.Models;
using RenbeZo.IServices;
using RenbeZo.Models.Enums;
using RenbeZo.Models.JsonData;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    public class SyncTeachTaskService : ISyncTeachTaskService
    {
        /// <summary>
        /// One ServiceV8 per service instance serves both download methods.
        /// </summary>
        private ServiceV8 ServiceSync = new ServiceV8();

        /// <summary>
        /// 获取最后一次同步教学任务的时间
        /// </summary>
        /// <returns></returns>
        public string GetLastSystemTime()
        {
            // This is the in-memory time that SyncTeachTask stamps after a successful download.
            return CommonConst.StrSyncTeachTaskTime;
        }

         /// <summary>
        /// 同步课程教学任务
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool SyncTeachTask(string termId, string userId)
        {
            // Any exception, including one from building data or clearing lists, is logged and
            // gives false.
            bool result = false;
            try
            {
                bool bExcepFlag = true;
                bool bret = false;
                string resultInfo = string.Empty;


                Log.SaveAs(this.GetType(), "-------同步教学任务开始------");
                Json_FindTeachPlan jsonResult = null;
                // The plan comes back through the out parameter; bret only decides whether the
                // time is stamped and the caches cleared.
                bret = ServiceSync.FindTechPlan(termId, userId, CommonConst.Version, resultInfo, out jsonResult,true);
                Log.SaveAs(this.GetType(), "-------同步教学任务结束------");

                // Local data is built before bret is checked, so it runs even when the call
                // reported failure.
                CommonDataHelper.CreateTeachPlanData( jsonResult);
                // The downloaded lists are cleared and the reference dropped once local data has
                // been built.
                jsonResult.result.ClearList();
                jsonResult = null;
                if (bExcepFlag)
                {
                    // On success the time stamp comes from StrTimeNow when this line runs.
                    if (bret)
                    {
                        //2015/11/25 防止出现设置值时已经出现调课或其他异常，在此处重新刷新
                        CommonConst.StrSyncTeachTaskTime = CommonConst.StrTimeNow;
                        result = true;
                        PkConditionService.Instance.Clear();
                        //如果下载成功则对教学班的cache清除掉
                        CommonDataHelper.Courses = null;
                        // The courses and recycle-bin caches are nulled so they are rebuilt from
                        // the new plan.
                        CommonDataHelper.RecycleBin = null;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }
            catch (Exception e)
            {
                Log.SaveAs(this.GetType(), "同步教学任务失败！行：79。详细信息：" + e.Message);
            }
            return result;
        }

        #region Old
        /// <summary>
        /// 同步教学任务
        /// </summary>
        /// <returns></returns>
        public bool SynJxrwStartTeach(string termId,string userId)
        {
            bool result = false;
            string resultInfo = string.Empty;
            Json_FindBaseInfo jsonResult = null;

            // Base info for the term and user; this method has no try, so exceptions reach the
            // caller.
            result = ServiceSync.FindBaseInfo(CommonConst.Version, null, ref resultInfo, termId, userId, out jsonResult);
            // Built before the result is checked, as in SyncTeachTask.
            CommonDataHelper.CreateBaseData(jsonResult);
            jsonResult.result.ClearList();
            jsonResult = null;
            if (result)
            {
                // Only the condition cache is cleared here, not courses or the recycle bin.
                PkConditionService.Instance.Clear();
            }
            return result;
        }
        #endregion


        #region IService
        /// <summary>
        /// 保存教学任务
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public bool SaveAsTermId(string termId)
        {
            // The term id is stored under the "term" setting, and the bool comes from AddSetting.
            ConfigService cs = new ConfigService();
            return cs.AddSetting("term", termId);
        }
        #endregion
    }
}
