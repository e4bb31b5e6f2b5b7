/*
 * Bindable specialty record: code, names, education years, description, type id, status, deletion
 * flag and creation time. Each sits behind a setter that returns early on an equal value and
 * otherwise raises a change notification under the property's name. Strings start empty rather
 * than null, except the type id, and the creation time defaults to the moment the object is built.
 */
#region

using System;
using GalaSoft.MvvmLight;

#endregion

namespace RenbeZo.Models
{
    public class Specialty : ViewModelBase
    {
        /// <summary>
        /// Unlike the string fields below, the type id has no initializer and starts as null, just
        /// as Status starts at 0 and IsDel at false.
        /// </summary>
        private string mPlatFormSysSpecialtyTypeID;
        private int mStatus;
        private bool mIsDel;

        /// <summary>
        /// Initialized when the instance is constructed, so an object never assigned a creation
        /// time reports its construction time instead of DateTime.MinValue.
        /// </summary>
        private DateTime mCreateTime = DateTime.Now;
        private string mCode = string.Empty;
        private string mName = string.Empty;
        private string mShortName = string.Empty;
        private string mEduYear = string.Empty;
        private string mDescription = string.Empty;

        public string Code
        {
            get { return mCode; }
            set
            {
                // String comparison here is by value, so assigning an equal string from a
                // different instance raises no notification.
                if (mCode == value) return;

                mCode = value;
                RaisePropertyChanged("Code");
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                if (mName == value) return;

                mName = value;
                RaisePropertyChanged("Name");
            }
        }

        public string ShortName
        {
            get { return mShortName; }
            set
            {
                if(mShortName == value) return;

                mShortName = value;
                RaisePropertyChanged("ShortName");
            }
        }

        public string EduYear
        {
            get { return mEduYear; }
            set
            {
                if(mEduYear == value) return;

                mEduYear = value;
                RaisePropertyChanged("EduYear");
            }
        }

        public string Description
        {
            get { return mDescription; }
            set
            {
                if(mDescription == value) return;

                mDescription = value;
                RaisePropertyChanged("Description");
            }
        }

        public string PlatFormSysSpecialtyTypeID
        {
            get { return mPlatFormSysSpecialtyTypeID; }
            set
            {
                if(mPlatFormSysSpecialtyTypeID == value) return;

                mPlatFormSysSpecialtyTypeID = value;
                RaisePropertyChanged("PlatFormSysSpecialtyTypeID");
            }
        }

        public int Status
        {
            get { return mStatus; }
            set
            {
                if(mStatus == value) return;

                mStatus = value;
                RaisePropertyChanged("Status");
            }
        }

        public bool IsDel
        {
            get { return mIsDel; }
            set
            {
                if(mIsDel == value) return;
                
                mIsDel = value;
                RaisePropertyChanged("IsDel");
            }
        }

        public DateTime CreateTime
        {
            get { return mCreateTime; }
            set
            {
                // DateTime equality compares ticks, so a value differing only in Kind counts as
                // equal and is not stored.
                if(mCreateTime == value) return;

                mCreateTime = value;
                RaisePropertyChanged("CreateTime");
            }
        }
    }
}
