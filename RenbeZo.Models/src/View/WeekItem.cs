/*
 * Bindable week entry with its number, a selection flag and a this-week flag. Selection changes
 * also run an optional callback so an owner can react.
 */
using GalaSoft.MvvmLight;
using System;

namespace RenbeZo.Models.View
{
    public class WeekItem : ViewModelBase
    {
        int weekNumber;
        public int WeekNumber
        {
            get { return weekNumber; }
            set
            {
                if (weekNumber == value)
                {
                    return;
                }
                weekNumber = value;
                RaisePropertyChanged("WeekNumber");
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
                // CheckAction runs only on a real change, after the field is updated and before
                // PropertyChanged, so the callback already sees the new IsSelected. A null
                // CheckAction is skipped.
                if (CheckAction != null)
                {
                    CheckAction();
                }
                RaisePropertyChanged("IsSelected");
            }
        }

        bool isThisWeek;

        public bool IsThisWeek
        {
            get { return isThisWeek; }
            set
            {
                if (isThisWeek == value)
                {
                    return;
                }
                isThisWeek = value;
                RaisePropertyChanged("IsThisWeek");
            }
        }

        /// <summary>
        /// Set by the owner; each item holds one delegate, replaced on each assignment.
        /// </summary>
        public Action CheckAction
        {
            get;
            set;
        }
    }
}
