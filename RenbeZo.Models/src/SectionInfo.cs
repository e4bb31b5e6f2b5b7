/*
 * Bindable model of one timetable section for display, built on MVVM Light's ViewModelBase. Most
 * setters ignore an unchanged value and otherwise raise PropertyChanged under their own name only;
 * SysKnob raises nothing. DisplayTimeType is computed on each read from IsNormalCourse and
 * TimeType. No notification is raised under its name when either of those changes.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace RenbeZo.Models
{
    using Enums;

    public class SectionInfo : ViewModelBase
    {
        public SectionInfo()
        {
        }
      

        #region Prop
        private string mDisplayName;
        public string DisplayName
        {
            get { return mDisplayName; }
            set
            {
                // Returning early on an equal value avoids a change notification when nothing
                // changed. The string passed to RaisePropertyChanged must match the property name
                // exactly.
                if (mDisplayName == value) return;
                mDisplayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        private int mSysKnob;
        public int SysKnob
        {
            get { return mSysKnob; }
            set
            {
                // Assigned without an equality check or a change notification, so bindings pick up
                // a new SysKnob only when they read it again for another reason.
                mSysKnob = value;
            }
        }
        private string mShortFor;
        /// <summary>
        /// 简称
        /// </summary>
        public string ShortFor
        {
            get { return mShortFor; }
            set
            {
                if (mShortFor == value) return;
                mShortFor = value;
                RaisePropertyChanged("ShortFor");
            }
        }

        private Thickness mBorderThickness;
        public Thickness BorderThickness
        {
            get { return mBorderThickness; }
            set
            {
                // Thickness equality compares all four sides, so setting a new Thickness with the
                // same Left, Top, Right and Bottom raises nothing.
                if (mBorderThickness == value) return;
                mBorderThickness = value;
                RaisePropertyChanged("BorderThickness");
            }
        }

        private TimeTypeEnum mTimeType;
        /// <summary>
        /// 节次类型(早/中/晚)
        /// </summary>
        public TimeTypeEnum TimeType
        {
            get { return mTimeType; }
            set
            {
                if (mTimeType == value) return;
                mTimeType = value;

                RaisePropertyChanged("TimeType");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string mAttendClassTime=string.Empty;
        /// <summary> 上课时间
        /// </summary>
        public string AttendClassTime
        {
            get { return mAttendClassTime; }
            set
            {
                if (mAttendClassTime == value) return;
                mAttendClassTime = value;
                RaisePropertyChanged("AttendClassTime");
            }
        }

        private bool mShowTimeType;
        /// <summary> 是否显示上午／下午／晚上 
        /// </summary>
        public bool ShowTimeType
        {
            get { return mShowTimeType; }
            set
            {
                if (mShowTimeType == value) return;
                mShowTimeType = value;
                RaisePropertyChanged("ShowTimeType");
            }
        }

        /// <summary>
        /// 显示时的节点类型
        /// </summary>
        public string DisplayTimeType
        {
            get
            {
                // For a normal course, AM, PM and Night give the morning, afternoon and evening
                // labels. Any other TimeType value also gives the afternoon label.
                if (IsNormalCourse)
                {
                    switch (TimeType)
                    {
                        case TimeTypeEnum.AM: { return "上午"; }
                        case TimeTypeEnum.PM: { return "下午"; }
                        case TimeTypeEnum.Night: { return "晚上"; }
                    }
                    return "下午";
                }
                else
                {
                    // For a self-study section, only AM and Night map to the morning and evening
                    // self-study labels. PM or any other value gives an empty string.
                    switch (TimeType)
                    {
                        case TimeTypeEnum.AM: { return "早自习"; }
                        case TimeTypeEnum.Night: { return "晚自习"; }
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Defaults to 20 until a caller sets it.
        /// </summary>
        private double mSectionHeight = 20;
        /// <summary>
        /// 节次高度
        /// </summary>
        public double SectionHeight
        {
            get { return mSectionHeight; }
            set
            {
                if (mSectionHeight == value) return;
                mSectionHeight = value;
                RaisePropertyChanged("SectionHeight");
            }
        }

        /// <summary>
        /// Defaults to false, so DisplayTimeType treats a new section as self-study until this is
        /// set.
        /// </summary>
        private bool isNormalCourse;
        /// <summary>
        /// (True)正常课程/自习课程(False)
        /// </summary>
        public bool IsNormalCourse
        {
            get { return isNormalCourse; }
            set
            {
                if (isNormalCourse == value) return;
                isNormalCourse = value;
                RaisePropertyChanged("IsNormalCourse");
            }
        }
        #endregion
    }
}
