/*
 * Backs one item of a condition tree: it holds the item's tree type, a grid of condition rows, a
 * list of PKResultDissatisfyItemModel entries and check and display flags for binding.
 * PkConditionDataGrid skips notifying when it is given the same instance, IsChecked, IsDisplay and
 * Collection notify on every set even when the value is unchanged, and TreeType, set by the
 * constructor, never notifies. Collection starts as null, while the grid starts as an empty
 * collection.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using RenbeZo.Models.PkCondition;
using RenbeZo.Models.Enums;

namespace RenbeZo.ViewModels
{
    public class PKConditionItemVModel : ViewModelBase
    {
        private ObservableCollection<PkConditionItem> pkConditionDataGrid = new ObservableCollection<PkConditionItem>();

        public PKConditionItemVModel(TreeItemType type)
        {
            this.treeType = type;
        }

        /// <summary>
        /// The view model replaces this collection on each load; the setter notifies, so a bound
        /// grid shows the new one.
        /// </summary>
        public ObservableCollection<PkConditionItem> PkConditionDataGrid
        {
            get { return this.pkConditionDataGrid; }
            set
            {
                if (this.pkConditionDataGrid == value)
                {
                    return;
                }
                this.pkConditionDataGrid = value;
                this.RaisePropertyChanged(() => PkConditionDataGrid);
            }
        }

        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return this.isChecked;
            }
            set
            {
                this.isChecked = value;
                this.RaisePropertyChanged(() => IsChecked);
            }
        }

        private bool isDisplay;
        public bool IsDisplay
        {
            get
            {
                return this.isDisplay;
            }
            set
            {
                this.isDisplay = value;
                this.RaisePropertyChanged(() => IsDisplay);
            }
        }

        private ObservableCollection<PKResultDissatisfyItemModel> collection;
        public ObservableCollection<PKResultDissatisfyItemModel> Collection
        {
            get { return collection; }
            set
            {
                this.collection = value;
                this.RaisePropertyChanged(() => Collection);
            }
        }

        private RenbeZo.Models.Enums.TreeItemType treeType;
        public RenbeZo.Models.Enums.TreeItemType TreeType
        {
            get { return treeType; }
            // Changing the type after construction raises no property change, so bindings keep the
            // old value.
            set { treeType = value; }
        }
    }
}
