/*
 * Bindable list of WeekDayItemModel entries plus an IsLarge flag, notifying bound views when
 * either property is replaced.
 */
using GalaSoft.MvvmLight;

using System.Collections.Generic;
using RenbeZo.Models.ConditionDataHelper;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class WeekDayListSelectedModel : ViewModelBase
    {
        List<WeekDayItemModel> items;

        public List<WeekDayItemModel> Items
        {
            get { return items; }
            set
            {
                // The check compares list references, so assigning the same instance raises
                // nothing. Adding or removing items inside a List never notifies, so assign a new
                // list to refresh views.
                if (items == value)
                {
                    return;
                }
                items = value;
                RaisePropertyChanged("Items");
            }
        }
        bool isLarge;

        public bool IsLarge
        {
            get { return isLarge; }
            set
            {
                if (isLarge == value)
                {
                    return;
                }
                isLarge = value;
                RaisePropertyChanged("IsLarge");
            }
        }
    }
}
