/*
 * Starts and cancels automatic scheduling for a term and set of weeks, with results passed to a
 * callback. It also answers checks made before a run, such as whether it is a user's first run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenbeZo.Models;
using RenbeZo.Models.View;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 自动排课
    /// </summary>
    public interface IAutoCyclePlanService
    {
        void StartAutoPk(string termId, string userId, IEnumerable<int> weekIds, bool isClear, Action<AutoCyclePlanResult> action);

        void CancelSchedule();

        /// <summary>
        /// When it returns, the out parameter holds the last run's time.
        /// </summary>
        bool IsFirstAutoPk(string userNo, out DateTime lastAutoPkTime);

        bool IsExistsSchoolOfNotCondition(string termId);

        string GetTechPlanWebUrl();

        Task<TechPlanRational> VerifyTechPlanRational(int SearchType);
    }
}
