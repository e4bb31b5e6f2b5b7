/*
 * Bindable key-value pair for lists: KeyId is a plain property, while DisplayName, Value and
 * IsEnabled notify on change.
 */
using GalaSoft.MvvmLight;
namespace RenbeZo.Models.View
{
    public class KeyValueEntity : ViewModelBase
    {
        public string KeyId { get; set; }
        /// <summary>
        /// Both strings start empty, so a fresh entry never exposes null to a binding.
        /// </summary>
        private string mDisplayName = string.Empty;
        public string DisplayName
        {
            get { return mDisplayName; }
            set
            {
                if (mDisplayName == value) return;
                mDisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }
        private string mValue = string.Empty;
        public string Value
        {
            get { return mValue; }
            set
            {
                if (mValue == value) return;
                mValue = value;
                RaisePropertyChanged("Value");
            }
        }
        /// <summary>
        /// Entries are enabled by default; a caller must set false explicitly to disable one.
        /// </summary>
        private bool mIsEnabled = true;
        public bool IsEnabled
        {
            get { return mIsEnabled; }
            set
            {
                if (mIsEnabled == value) return;
                mIsEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
    }
}
