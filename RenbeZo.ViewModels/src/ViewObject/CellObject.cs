/*
 * Holds the bindable state of one timetable cell for the view layer. Each settable property except
 * ObjectID and ViewLevel stores a new value only when it differs from the current one, and then
 * raises PropertyChanged with that property's name. The three collection properties compare by
 * reference, so a change made inside a collection is reported only by the collection's own events,
 * not by this object. ToKen is the only derived value: it is created on first read and then stays
 * fixed.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.ObjectModel;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// One timetable cell: the course it shows, its display options and sections, plus flags for
    /// scheduling state and for jumping to details.
    /// </summary>
    public class CellObject : ViewModelBase
    {

        /// <summary>
        /// Unlike mDisplays, this starts null, so bindings see no week details until a collection
        /// is assigned.
        /// </summary>
        private ObservableCollection<WeekDetail> mWeekDetails;

        /// <summary>
        /// Starts as an empty course rather than null, so bindings to its members resolve before a
        /// real course is set.
        /// </summary>
        private CourseEntity mCourseSource = new CourseEntity();
        /// <summary>
        /// Created empty so that display options can be added directly.
        /// </summary>
        private ObservableCollection<DisplayEnum> mDisplays = new ObservableCollection<DisplayEnum>();
        /// <summary>
        /// Also starts null; Sections stays null until it is set from outside.
        /// </summary>
        private ObservableCollection<SectionInfo> mSections;
       
        public ObservableCollection<WeekDetail> WeekDetails
        {
            get
            {
                return mWeekDetails;
            }
            set
            {
                // This is a reference check. Assigning a different collection with the same
                // contents still raises the change, while assigning the same instance again raises
                // nothing.
                if (mWeekDetails == value)
                {
                    return;
                }
                mWeekDetails = value;
                // The string must match the property name exactly. If the property is renamed and
                // this string is not, bound controls stop updating.
                RaisePropertyChanged("WeekDetails");
            }
        }

        public ObservableCollection<DisplayEnum> Displays
        {
            get
            {
                return mDisplays;
            }
            set
            {
                if (mDisplays == value)
                {
                    return;
                }
                mDisplays = value;
                RaisePropertyChanged("Displays");
            }
        }
        public ObservableCollection<SectionInfo> Sections
        {
            get
            {
                return mSections;
            }
            set
            {
                if (mSections == value)
                {
                    return;
                }
                mSections = value;
                RaisePropertyChanged("Sections");
            }
        }
        /// <summary>
        /// Starts true, so a new cell counts as schedulable until a caller sets it false.
        /// </summary>
        private bool mIsScheduleable = true;
        public string ObjectName
        {
            get
            {
                return mObjectName;
            }
            set
            {
                // String == compares by value, so setting equal text does not raise ObjectName
                // again.
                if (mObjectName == value)
                {
                    return;
                }
                mObjectName = value;
                this.RaisePropertyChanged("ObjectName");
            }
        }
        /// <summary>
        /// Empty is the marker for "not yet created", which ToKen checks before making a GUID.
        /// </summary>
        private string mToKen = string.Empty;
        /// <summary>
        /// Starts empty, not null, so readers of MainToKen get an empty string until a value is
        /// assigned.
        /// </summary>
        private string mMainToKen = string.Empty;
        /// <summary>
        /// Auto-property with no change notification; set it before binding.
        /// </summary>
        public string ObjectID
        {
            get;
            set;
        }
        /// <summary>
        /// Like ObjectID, this raises no change notification, so a bound view only sees the value
        /// present when it first reads it.
        /// </summary>
        public ViewLevelEnum ViewLevel
        {
            get;
            set;
        }
        public bool IsScheduleable
        {
            get
            {
                return mIsScheduleable;
            }
            set
            {
                if (mIsScheduleable == value)
                {
                    return;
                }
                mIsScheduleable = value;
                RaisePropertyChanged("IsScheduleable");
            }
        }
        public CourseEntity CourseSource
        {
            get
            {
                
                return mCourseSource;
            }
            set
            {
                
                if (mCourseSource == value)
                {
                    return;
                }
                
                mCourseSource = value;
                RaisePropertyChanged("CourseSource");
            }
        }
        /// <summary>
        /// Read-only and lazily filled: the first read creates a new GUID string, and later reads
        /// return that same value, so each cell keeps one stable identity token.
        /// </summary>
        public string ToKen
        {
            get
            {
                // There is no setter, so once the GUID is stored this branch is never taken again.
                // No change event is raised for ToKen; bindings simply read the value the first
                // time.
                if (string.IsNullOrEmpty(mToKen))
                {
                    mToKen = System.Guid.NewGuid().ToString();
                }
                return mToKen;
            }
        }

        /// <summary>
        /// Starts empty, and it is only ever set from outside.
        /// </summary>
        public string MainToKen
        {
            get
            {
                return mMainToKen;
            }
            set
            {
                if (mMainToKen == value)
                {
                    return;
                }
                mMainToKen = value;
                this.RaisePropertyChanged("MainToKen");
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so bindings and comparisons on ObjectName
        /// have text from the start.
        /// </summary>
        private string mObjectName = string.Empty;

        /// <summary>
        /// This flag starts false, as do the next two; each becomes true only when a caller sets
        /// it.
        /// </summary>
        private bool mIsShortFor;

        private bool mIsScheduleComplete;

        private bool mCanJump;
        /// <summary>
        /// Starts false.
        /// </summary>
        private bool mVisible;
        public bool IsShortFor
        {
            get
            {
                return mIsShortFor;
            }
            set
            {
                if (mIsShortFor == value)
                {
                    return;
                }
                mIsShortFor = value;
                RaisePropertyChanged("IsShortFor");
            }
        }
        public bool IsScheduleComplete
        {
            get
            {
                return mIsScheduleComplete;
            }
            set
            {
                if (mIsScheduleComplete == value)
                {
                    return;
                }
                mIsScheduleComplete = value;
                RaisePropertyChanged("IsScheduleComplete");
            }
        }
        /// <summary>
        /// 可以跳转详情
        /// </summary>
        public bool CanJump
        {
            // Simply returns the stored flag; nothing in this class sets it on its own.
            get { return mCanJump; }
            set
            {
                if (mCanJump == value)
                {
                    return;
                }
                mCanJump = value;
                RaisePropertyChanged("CanJump");
            }
        }

        /// <summary>
        /// 是否加载
        /// </summary>
        public bool Visible
        {
            get
            {
                return mVisible;
            }
            set
            {
                if (mVisible == value)
                {
                    return;
                }
                // The field is updated before the event is raised, so handlers that read Visible
                // see the new value.
                mVisible = value;
                RaisePropertyChanged("Visible");
            }
        }

    }
}
