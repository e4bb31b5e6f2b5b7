/*
 * Bindable display option pairing a name, a check flag and a DisplayEnum type. Each setter skips
 * equal values and otherwise notifies under the property's name, so a checkbox list bound to these
 * updates only on real changes.
 */
#region

using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

#endregion

namespace RenbeZo.Models.View
{
    public class DisplayEntity : ViewModelBase
    {
        private string displayName;
        private bool isCheck;
        private DisplayEnum displayType;

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (displayName == value) return;

                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        public bool IsCheck
        {
            get { return isCheck; }
            set
            {
                if (isCheck == value) return;

                isCheck = value;
                RaisePropertyChanged("IsCheck");
            }
        }
        public DisplayEnum DisplayType
        {
            get { return displayType; }
            set
            {
                // Enum values compare by underlying number, so re-setting the same DisplayType
                // raises nothing.
                if (displayType == value) return;

                displayType = value;
                RaisePropertyChanged("DisplayType");
            }
        }
    }
}
