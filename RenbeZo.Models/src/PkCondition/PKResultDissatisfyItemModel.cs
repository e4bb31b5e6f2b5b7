/*
 * Row model for a list of scheduling results that did not satisfy a condition, grouped under a
 * view level. It holds the level's name, its result items, a check flag and a display index. Every
 * setter compares first and raises a change notification only when the value actually changes, so
 * bound list views stay in sync.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.PkCondition
{
    public class PKResultDissatisfyItemModel:ViewModelBase
    {
        private string viewLevelName;

        /// <summary>
        /// 试图等级的名称
        /// </summary>
        public string ViewLevelName
        {
            get { return viewLevelName; }
            set
            {
                if (viewLevelName == value) return;
                viewLevelName = value;
                RaisePropertyChanged("ViewLevelName");
            }
        }

        private ObservableCollection<PkResultItemModel> collectionItems;

        /// <summary>
        /// 集合
        /// </summary>
        public ObservableCollection<PkResultItemModel> CollectionItems {
            get { return collectionItems; }
            set
            {
                // Replacing the collection notifies here, but adding or removing items is reported
                // only by the ObservableCollection itself.
                if (collectionItems == value) return;
                collectionItems = value;
                RaisePropertyChanged("CollectionItems");
            }
        }

        private bool mIsChecked;
        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                if (mIsChecked == value) return;
                mIsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        private int indexNumber;

        /// <summary>
        /// 序号
        /// </summary>
        public int IndexNumber
        {
            get { return indexNumber; }
            set
            {
                if (indexNumber == value) return;
                indexNumber = value;
                RaisePropertyChanged("IndexNumber");
            }
        }
    }
}
