/*
 * Bindable entry for one day of the week, with a display name, a selection flag and the day
 * number. Each setter raises PropertyChanged through the MvvmLight ViewModelBase and names the
 * property by string, so renaming a property means updating that string too.
 */
using GalaSoft.MvvmLight;
using RenbeZo.Models.ConditionDataHelper;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class WeekDayItemModel : ViewModelBase
    {
        /// <summary>
        /// 视图显示名称
        /// </summary>
        string viewName = string.Empty;
        public string ViewName
        {
            get { return viewName; }
            set
            {
                // Returning on an equal value keeps bindings quiet: setting ViewName to the same
                // text twice raises PropertyChanged once.
                if (viewName == value)
                {
                    return;
                }
                viewName = value;
                RaisePropertyChanged("ViewName");
            }
        }
        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                {
                    return;
                }

                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// 星期几
        /// </summary>
        int weekDayValue;
        public int WeekDayValue
        {
            get { return weekDayValue; }
            set
            {
                if (weekDayValue == value)
                {
                    return;
                }
                weekDayValue = value;
                RaisePropertyChanged("WeekDayValue");
            }
        }
    }
}
