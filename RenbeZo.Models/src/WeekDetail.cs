/*
 * Holds one weekday entry for data binding. Each property keeps its value in a private field and,
 * through ViewModelBase's RaisePropertyChanged, tells bound views when it changes. The properties
 * are independent, with no shared state or required call order.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace RenbeZo.Models
{
    /// <summary>
    /// 周历
    /// </summary>
    public class WeekDetail : ViewModelBase
    {
        /// <summary>
        /// Each setter below returns early when the value is unchanged, so PropertyChanged fires
        /// only on a real change.
        /// </summary>
        private string mKeyId;
        /// <summary>
        /// Starts at 0 until assigned, and no range is enforced.
        /// </summary>
        private int mWeekDay;
        private string mDisplayName;
        private string mShortFor;
        /// <summary>
        /// Starts as the default Thickness, with all four sides 0.
        /// </summary>
        private Thickness mBorderThickness;

        public string KeyId
        {
            get { return mKeyId; }
            set
            {
                if (mKeyId == value)
                {
                    return;
                }
                mKeyId = value;
                // The name passed must match the property name exactly, or bindings on KeyId miss
                // the change.
                RaisePropertyChanged("KeyId");
            }
        }

        public int WeekDay
        {
            get { return mWeekDay; }
            set
            {
                if (mWeekDay == value)
                {
                    return;
                }
                mWeekDay = value;
                RaisePropertyChanged("WeekDay");
            }
        }

        public string DisplayName
        {
            get { return mDisplayName; }
            set
            {
                // String == compares by value and is case-sensitive, so "Mon" replacing "mon"
                // still counts as a change.
                if (mDisplayName == value)
                {
                    return;
                }
                mDisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        public string ShortFor
        {
            get { return mShortFor; }
            set
            {
                if (mShortFor == value)
                {
                    return;
                }
                mShortFor = value;
                RaisePropertyChanged("ShortFor");
            }
        }

        public Thickness BorderThickness
        {
            get { return mBorderThickness; }
            set
            {
                // Thickness is a struct and == compares all four sides, so assigning an equal
                // thickness raises no notification.
                if (mBorderThickness == value)
                {
                    return;
                }
                mBorderThickness = value;
                RaisePropertyChanged("BorderThickness");
            }
        }
    }
}
