/*
 * One row of the batch-clear list: an object of some tree item type with its ids and names. Its
 * check state goes through MvvmLight's Set, which raises PropertyChanged when the value changes,
 * so the view sees it.
 */
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.ClearSchool
{
    /// <summary>
    /// 批量清除列表中的一个对象
    /// </summary>
    public class ClearSchoolItemInfo : ViewModelBase
    {
        private bool isChecked;

        /// <summary>
        /// 列表中的序号（从 1 起）
        /// </summary>
        public int Index { get; set; }

        public TreeItemType ItemType { get; set; }

        public string ItemId { get; set; }

        public string ItemName { get; set; }

        public string AdminClassName { get; set; }

        public string TeachClassId { get; set; }

        public bool IsChecked
        {
            get { return isChecked; }
            set { Set(ref isChecked, value); }
        }
    }
}
