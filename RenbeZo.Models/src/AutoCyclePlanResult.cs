/*
 * Holds the observable outcome of one automatic scheduling run: status, rates, progress, elapsed
 * time, counts for classes, teachers and classrooms, and two text results. Every property except
 * LineUpCount follows one pattern. Its setter compares the new value with the backing field and
 * returns at once when they are equal; otherwise it stores the value and calls
 * ViewModelBase.RaisePropertyChanged with the property's name. No setter checks ranges or
 * relations between values, so whatever writes them must keep them consistent. Each name is passed
 * as a string literal, so renaming a property without its literal leaves bound views waiting for a
 * name that is never raised.
 */
using System;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    public class AutoCyclePlanResult : ViewModelBase
    {
        /// <summary>
        /// These five use the same compare, store and notify pattern on one line each. Setting an
        /// equal value raises no event, for example PkRate set to 0 on a fresh instance.
        /// </summary>
        public int PkRate { set { if( pkRate == value )return; pkRate = value; RaisePropertyChanged( "PkRate" ); } get { return pkRate; } }
        public int CompletedResult { set { if( completedResult == value )return; completedResult = value; RaisePropertyChanged( "CompletedResult" ); } get { return completedResult; } }
        public int WriteDataResult { set { if( writeDataResult == value )return; writeDataResult = value; RaisePropertyChanged( "WriteDataResult" ); } get { return writeDataResult; } }
        public int CalcResult { set { if( calcResult == value )return; calcResult = value; RaisePropertyChanged( "CalcResult" ); } get { return calcResult; } }
        public int ReadyResult { set { if( readyResult == value )return; readyResult = value; RaisePropertyChanged( "ReadyResult" ); } get { return readyResult; } }
        /// <summary>
        /// These are the backing fields for the five compact properties above, and writing them
        /// directly skips the change notification.
        /// </summary>
        private int pkRate;
        private int readyResult;
        private int calcResult;
        private int writeDataResult;
        private int completedResult;
        /// <summary>
        /// Backing field for Status, which holds the enum's zero value until the setter first
        /// stores something else.
        /// </summary>
        AutoCyclePlanStatus mStatus;
        public AutoCyclePlanStatus Status
        {
            get { return mStatus; }
            set
            {
                if( mStatus == value )
                    return;

                mStatus = value;
                base.RaisePropertyChanged( "Status" );
            }
        }
        int mSuccessRate;
        /// <summary>
        /// SuccessRate and Progress are plain ints with no clamping, so a value such as 150 or -1
        /// is stored and announced like any other change.
        /// </summary>
        public int SuccessRate
        {
            get { return mSuccessRate; }
            set
            {
                if( mSuccessRate == value )
                    return;

                mSuccessRate = value;
                base.RaisePropertyChanged( "SuccessRate" );
            }
        }
        int mProgress;
        public int Progress
        {
            get { return mProgress; }
            set
            {
                if( mProgress == value )
                    return;

                mProgress = value;
                base.RaisePropertyChanged( "Progress" );
            }
        }
        TimeSpan mTime;
        /// <summary>
        /// TimeSpan equality compares ticks, so assigning an equal duration raises nothing.
        /// </summary>
        public TimeSpan Time
        {
            get { return mTime; }
            set
            {
                if( mTime == value )
                    return;

                mTime = value;
                base.RaisePropertyChanged( "Time" );
            }
        }
        /// <summary>
        /// Class, teacher and classroom figures each come as a total plus exhausted and
        /// not-exhausted counts that are set independently, and nothing here derives one from the
        /// others.
        /// </summary>
        int mClassCount;
        public int ClassCount
        {
            get { return mClassCount; }
            set
            {
                if( mClassCount == value )
                    return;

                mClassCount = value;
                base.RaisePropertyChanged( "ClassCount" );
            }
        }
        int mExhaustedClass;
        public int ExhaustedClass
        {
            get { return mExhaustedClass; }
            set
            {
                if( mExhaustedClass == value )
                    return;

                mExhaustedClass = value;
                base.RaisePropertyChanged( "ExhaustedClass" );
            }
        }
        int mNotExhaustedClass;
        public int NotExhaustedClass
        {
            get { return mNotExhaustedClass; }
            set
            {
                if( mNotExhaustedClass == value )
                    return;

                mNotExhaustedClass = value;
                base.RaisePropertyChanged( "NotExhaustedClass" );
            }
        }

        int mTeacherCount;
        public int TeacherCount
        {
            get { return mTeacherCount; }
            set
            {
                if( mTeacherCount == value )
                    return;

                mTeacherCount = value;
                base.RaisePropertyChanged( "TeacherCount" );
            }
        }
        int mExhaustedTeacher;
        public int ExhaustedTeacher
        {
            get { return mExhaustedTeacher; }
            set
            {
                if( mExhaustedTeacher == value )
                    return;

                mExhaustedTeacher = value;
                base.RaisePropertyChanged( "ExhaustedTeacher" );
            }
        }
        int mNotExhaustedTeacher;
        public int NotExhaustedTeacher
        {
            get { return mNotExhaustedTeacher; }
            set
            {
                if( mNotExhaustedTeacher == value )
                    return;

                mNotExhaustedTeacher = value;
                base.RaisePropertyChanged( "NotExhaustedTeacher" );
            }
        }

        int mClassRoomCount;
        public int ClassRoomCount
        {
            get { return mClassRoomCount; }
            set
            {
                if( mClassRoomCount == value )
                    return;

                mClassRoomCount = value;
                base.RaisePropertyChanged( "ClassRoomCount" );
            }
        }
        int mExhaustedClassRoom;
        public int ExhaustedClassRoom
        {
            get { return mExhaustedClassRoom; }
            set
            {
                if( mExhaustedClassRoom == value )
                    return;

                mExhaustedClassRoom = value;
                base.RaisePropertyChanged( "ExhaustedClassRoom" );
            }
        }
        int mNotExhaustedClassRoom;
        public int NotExhaustedClassRoom
        {
            get { return mNotExhaustedClassRoom; }
            set
            {
                if( mNotExhaustedClassRoom == value )
                    return;

                mNotExhaustedClassRoom = value;
                base.RaisePropertyChanged( "NotExhaustedClassRoom" );
            }
        }

        /// <summary>
        /// Starts as string.Empty rather than null. String == compares contents, so assigning an
        /// equal string raises no event.
        /// </summary>
        string mResult = string.Empty;
        public string Result
        {
            get { return mResult; }
            set
            {
                if( mResult == value )
                    return;

                mResult = value;
                base.RaisePropertyChanged( "Result" );
            }
        }

        /// <summary>
        /// Uses the same empty start and value comparison as Result, so a later assignment of null
        /// does raise a change.
        /// </summary>
        string schedule = string.Empty;
        public string Schedule
        {
            get { return schedule; }
            set
            {
                if( schedule == value )
                    return;

                schedule = value;
                base.RaisePropertyChanged( "Schedule" );
            }
        }

        /// <summary>
        /// A public field rather than a property, so assigning it raises no PropertyChanged.
        /// </summary>
        public int LineUpCount;
    }
}
