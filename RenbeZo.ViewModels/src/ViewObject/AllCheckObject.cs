/*
 * Holds a select-all check state for binding: IsChecked raises a change notification only when its
 * value actually changes, while IsRefresh is a plain flag with no notification.
 */
using GalaSoft.MvvmLight;

namespace RenbeZo.ViewModels.ViewObject
{
    public class AllCheckObject : ViewModelBase
    {
        private bool isChecked;
        public AllCheckObject()
        {
            isChecked = false;
            IsRefresh = false;
        }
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
        public bool IsRefresh { get; set; }
    }
}
