/*
 * Declares conflict operations keyed by a term id or by lists of schedule result ids; the week
 * filter is passed as strings rather than integers.
 */
using System.Collections.Generic;
using RenbeZo.Models.Conflict;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 上传冲突（服务器返回）的查询与清除
    /// </summary>
    public interface IConflictService
    {
        IEnumerable<ConflictCourseInfo> SearchServerConfliCatByTermId(string termId, bool isShowAdjust, List<string> weeks);

        void ClearUploadConfilct(List<string> scheduleResultIds);

        bool CleanCourseByConflictInfo(List<string> scheduleResultIds);
    }
}
