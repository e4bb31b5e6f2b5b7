/*
 * Groups the inputs of a clear request: a term id, a tree item type, and the selected ids, weeks
 * and weekdays.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    public class ClearSchoolParamInfo
    {
        /// <summary>
        /// Creates the id and week lists so callers can Add without a null check. ClearWeekDays is
        /// not created here and stays null until it is set.
        /// </summary>
        public ClearSchoolParamInfo()
        {
            ClearIdItems = new List<string>();
            ClearWeekItems = new List<int>();
        }

        public string TermId { set; get; }

        public TreeItemType ItemType { set; get; }

        public List<string> ClearIdItems { set; get; }

        public List<int> ClearWeekItems { set; get; }

        /// <summary>
        /// 清除的星期（1-7）
        /// </summary>
        public List<int> ClearWeekDays { set; get; }

    }

}
