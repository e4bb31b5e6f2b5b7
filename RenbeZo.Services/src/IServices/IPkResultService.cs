/*
 * Declares listing result items by term, tree item type and teaching class ids, optionally over
 * all weeks, and clearing either the given items or all invalid courses.
 */
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 排课结果检查（不满足条件、不规范的课程）
    /// </summary>
    public interface IPkResultService
    {
        void Clear();

        IEnumerable<PkResultItemModel> GetItemData(string termId, TreeItemType itemType, bool include_pktotal, string[] teachClassId, bool isAllWeek = false);

        bool ClearCourse2(IEnumerable<PkResultItemModel> courseIdItems);

        bool ClearAllInvalidCourse();
    }
}
