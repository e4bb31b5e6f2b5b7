/*
 * One row of a week-lock list, holding the row's item and class names, its collection of LockWeek
 * entries and a check flag, with ClassId and GroupNo identifying the class. The name, check and
 * collection setters notify bound views; the plain properties do not.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace RenbeZo.Models.Lock
{
    /// <summary>
    /// 锁定周一行实体
    /// </summary>
    public class LockWeekItem : ViewModelBase
    {
        /// <summary>
        /// 列表中的序号（从 1 起）
        /// </summary>
        public int Index { get; set; }

        private string itemName;
        public string ItemName
        {
            get { return itemName; }
            set
            {
                if (itemName == value) return;
                itemName = value;
                RaisePropertyChanged("ItemName");
            }
        }

        private string className;
        public string ClassName
        {
            get { return className; }
            set
            {
                if (className == value) return;
                className = value;
                RaisePropertyChanged("ClassName");
            }
        }

        private ObservableCollection<LockWeek> lockWeeks;
        public ObservableCollection<LockWeek> LockWeeks
        {
            get { return lockWeeks; }
            set
            {
                if (lockWeeks == value) return;
                lockWeeks = value;
                // Setting LockWeeks notifies through Refresh, so both paths raise the same
                // LockWeeks change.
                Refresh();
            }
        }

        /// <summary>
        /// Reassigning the same collection instance returns early without notifying, so call
        /// Refresh after changing LockWeek entries in place to make bindings reread the collection.
        /// </summary>
        public void Refresh()
        {
            RaisePropertyChanged("LockWeeks");
        }

        private bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public LockWeekItem()
        {
            IsRefresh = false;
        }

        public bool IsRefresh { get; set; }

        public string ClassId { get; set; }

        public string GroupNo { get; set; }
    }
}
