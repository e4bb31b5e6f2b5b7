/*
 * Models one cell of a bindable timetable grid: its position by week, day, section and time type,
 * its lock, clash, invalid and occupied flags, and the lessons placed in it. Most setters compare
 * against the stored value and raise a change notification only on a real change; list properties
 * are compared by reference, not by content. Reasons is rebuilt on each read from the occupier's
 * name and the clash reasons, so IsOccupy, OccupyUserName and ClashReason must be set before it is
 * read. IsSameLattice matches cells by position alone, and Clone makes a shallow copy that shares
 * every list and the delegate with the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    /// <summary>
    /// 课程单元格实体
    /// </summary>
    public class CourseItemEntity : ViewModelBase
    {

        /// <summary>
        /// One cell of the timetable grid. It holds the cell's clash, lock and occupancy state
        /// along with the lessons placed in it.
        /// </summary>
        public CourseItemEntity()
        {
        }
        /// <summary>
        /// ID
        /// </summary>
        private string guid = string.Empty;
        /// <summary>
        /// There is no setter, so callers cannot supply an id. A clone made before the first read
        /// copies the empty field and then generates its own id on its first read.
        /// </summary>
        public string GuidId
        {
            get
            {
                // The id is created lazily and kept afterwards. A clone made after the first read
                // shares it.
                if (string.IsNullOrEmpty(guid))
                {
                    // Guid.ToString() with no format argument yields 32 hex digits in hyphenated
                    // groups, so the id is never empty after this line.
                    guid = Guid.NewGuid().ToString();
                }
                return guid;
            }
        }

        /// <summary>
        /// 联系人Id
        /// </summary>
        private string _MesToken;
        public string MesToken
        {
            get { return _MesToken; }
            set
            {
                // This early return keeps PropertyChanged from firing when nothing changed; most
                // setters below use the same guard. String == compares contents, so an equal
                // string built elsewhere also returns here.
                if (_MesToken == value)
                {
                    return;
                }
                _MesToken = value;
                // The property name is a literal string. If the property is renamed and this
                // string is not, bindings to the new name stop refreshing.
                RaisePropertyChanged("MesToken");
            }
        }
        /// <summary>
        /// 内容Id
        /// </summary>
        private string _ToKen;
        public string ToKen
        {
            get { return _ToKen; }
            set
            {
                if (_ToKen == value)
                {
                    return;
                }
                _ToKen = value;
                RaisePropertyChanged("ToKen");
            }
        }
        /// <summary>
        /// 排课资源Id
        /// </summary>
        private string _ResultId;
        public string ResultId
        {
            get { return _ResultId; }
            set
            {
                if (_ResultId == value)
                {
                    return;
                }
                _ResultId = value;
                RaisePropertyChanged("ResultId");
            }
        }
        /// <summary>
        /// 天
        /// </summary>
        private int _WeekDay;
        public int WeekDay
        {
            get { return _WeekDay; }
            set
            {
                if (_WeekDay == value)
                {
                    return;
                }
                _WeekDay = value;
                RaisePropertyChanged("WeekDay");
            }
        }
        /// <summary>
        /// 节次
        /// </summary>
        private int _Section;
        public int Section
        {
            get { return _Section; }
            set
            {
                if (_Section == value)
                {
                    return;
                }
                _Section = value;
                RaisePropertyChanged("Section");
            }
        }
        /// <summary>
        /// 课程ID
        /// </summary>
        private string _CourseId;
        public string CourseId
        {
            get { return _CourseId; }
            set
            {
                if (_CourseId == value)
                {
                    return;
                }
                _CourseId = value;
                RaisePropertyChanged("CourseId");
            }
        }
        /// <summary>
        /// 课程数量
        /// </summary>
        private int mCourseCounts;
        /// <summary>
        /// This count is stored on its own. Nothing in this class keeps it equal to Courses.Count.
        /// </summary>
        public int CourseCounts
        {
            get { return mCourseCounts; }
            set
            {
                if (mCourseCounts == value)
                {
                    return;
                }
                mCourseCounts = value;
                RaisePropertyChanged("CourseCounts");
            }
        }
        /// <summary>
        /// 已排课时
        /// </summary>
        private int _scheduleHour;
        public int ScheduleHour
        {
            get { return _scheduleHour; }
            // MvvmLight's Set works like the hand-written guard above. It assigns and raises the
            // notification only when the new value differs from the field.
            set { Set("ScheduleHour", ref _scheduleHour, value); }
        }
        /// <summary>
        /// 周课时
        /// </summary>
        private int _weeklyHour;
        public int WeeklyHour
        {
            get { return _weeklyHour; }
            set
            {
                Set("WeeklyHour", ref _weeklyHour, value);
            }
        }
        /// <summary>
        /// 自习类型
        /// </summary>
        private int _selfStudyType;
        public int SelfStudyType
        {
            get { return _selfStudyType; }
            set
            {
                Set("SelfStudyType", ref _selfStudyType, value);
            }
        }
        private bool mIsSelected = false;
        /// <summary>
        /// Notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get { return mIsSelected; }
            set
            {
                mIsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// 前台显示的位置
        /// </summary>
        private int _ViewSection;
        public int ViewSection
        {
            get { return _ViewSection; }
            set
            {
                if (_ViewSection == value)
                {
                    return;
                }
                _ViewSection = value;
                RaisePropertyChanged("ViewSection");
            }
        }
        /// <summary>
        /// 周次
        /// </summary>
        private int _WeekId;
        public int WeekId
        {
            get { return _WeekId; }
            set
            {
                if (_WeekId == value)
                {
                    return;
                }
                _WeekId = value;
                RaisePropertyChanged("WeekId");
            }
        }
        /// <summary>
        /// 视图锁定
        /// </summary>
        private bool _ViewLock;
        public bool ViewLock
        {
            get { return _ViewLock; }
            set
            {
                if (_ViewLock == value)
                {
                    return;
                }
                _ViewLock = value;
                RaisePropertyChanged("ViewLock");
            }
        }
        /// <summary>
        /// 终极锁定
        /// </summary>
        public bool SysLock
        {
            // Unlike ViewLock, this auto-property raises no notification. A bound view does not
            // refresh when it changes after binding.
            get;
            set;
        }
        /// <summary>
        /// 冲突
        /// </summary>
        private bool isClash = false;
        public bool IsClash
        {
            get { return isClash; }
            set
            {
                if (isClash == value)
                {
                    return;
                }
                isClash = value;
                RaisePropertyChanged("IsClash");
            }
        }
        /// <summary>
        /// 无效
        /// </summary>
        private bool isInvalid = false;
        public bool IsInvalid
        {
            get { return isInvalid; }
            set
            {
                if (isInvalid == value)
                {
                    return;
                }
                isInvalid = value;
                RaisePropertyChanged("IsInvalid");
            }
        }

        /// <summary>
        /// 占用
        /// </summary>
        private bool isOccupy = false;
        public bool IsOccupy
        {
            get
            {
                return isOccupy;
            }
            set
            {
                if (isOccupy == value)
                {
                    return;
                }
                isOccupy = value;
                // Reasons reads isOccupy, but only "IsOccupy" is raised here. A view bound to
                // Reasons sees the change only when it reads Reasons again.
                RaisePropertyChanged("IsOccupy");

            }
        }
        /// <summary>
        /// 当前格式是否与单个单元格课程一致
        /// </summary>
        private bool ourseIsEquals = false;
        public bool CourseIsEquals
        {
            get { return ourseIsEquals; }
            set
            {
                if (ourseIsEquals == value)
                {
                    return;
                }
                ourseIsEquals = value;
                RaisePropertyChanged("CourseIsEquals");
            }
        }
        /// <summary>
        /// 姓名 显示
        /// </summary>
        private string occupyUserName;
        public string OccupyUserName
        {
            get
            {
                return occupyUserName;
            }
            set
            {
                if (occupyUserName == value)
                {
                    return;
                }
                occupyUserName = value;
                // Reasons also reads this name, and no "Reasons" notification is raised, so the
                // same re-read rule applies.
                RaisePropertyChanged("OccupyUserName");
            }
        }

        /// <summary>
        /// 集体备课
        /// </summary>
        public bool IsForbidSchedule
        {
            // This flag and IsLimitBan below are plain auto-properties. Changing either raises no
            // notification.
            get;
            set;
        }
        public bool IsLimitBan { get; set; }

        /// <summary>
        /// 调课数据（1）
        /// </summary>
        public int isAdjust { get; set; }

        /// <summary>
        /// 撤课时按当前用户管辖的非调课课程找头部课程
        /// </summary>
        public bool IsCleanLoginUser { get; set; }

        public int KnobRow { get; set; }

        public int KnobRowNumber { get; set; }
        /// <summary>
        /// 课程Id
        /// </summary>
        private List<CourseInfo> _Courses;
        public List<CourseInfo> Courses
        {
            get { return _Courses; }
            set
            {
                // The guard compares list references. Adding to or removing from the current list,
                // or assigning the same instance again, raises nothing; only a different list
                // instance notifies.
                if (_Courses == value)
                {
                    return;
                }
                _Courses = value;
                RaisePropertyChanged("Courses");
            }
        }
        /// <summary>
        /// 显示初试化
        /// </summary>
        private List<DisplayEnum> mDislays;
        public List<DisplayEnum> Displays
        {
            get
            {
                return mDislays;

            }
            set
            {
                // This uses the same reference rule as Courses. Editing the existing list in place
                // does not notify bindings.
                if (mDislays == value)
                {
                    return;
                }
                mDislays = value;
                RaisePropertyChanged("Displays");

            }
        }

        /// <summary>
        /// 是否存在课程
        /// </summary>
        public bool IsExistsCourse
        {
            // The && chain stops on a null or empty list before First() runs, so First() cannot
            // throw here. Reordering the checks would break that.
            get
            {
                // Only the first lesson is examined. A cell counts as holding a course only when
                // that first lesson has both a CourseId and a SubSectionId.
                return this.Courses != null && this.Courses.Any() && !string.IsNullOrEmpty(this.Courses.First().CourseId) && !string.IsNullOrEmpty(this.Courses.First().SubSectionId);
            }
        }
        /// <summary>
        /// 视图等级
        /// </summary>
        public ViewLevelEnum ViewLevel
        {
            get;
            set;
        }
        /// <summary>
        /// 视图Id
        /// </summary>
        public ViewLevelEnum ViewObjectId
        {
            get;
            set;
        }

        /// <summary>
        /// 时间类型
        /// </summary>
        public TimeTypeEnum TimeType { get; set; }
        public bool IsElectiveCourse { get; set; }
        public bool IsCurrentWeek { get; set; }
        private bool isPashSelected = false;
        /// <summary>
        /// 节次是否选中
        /// </summary>
        public bool IsPashSelected
        {
            get { return isPashSelected; }
            set
            {
                isPashSelected = value;
                // The expression overload takes the name from the lambda, so a rename stays in
                // step. There is no equality guard, so every assignment notifies.
                RaisePropertyChanged(() => IsPashSelected);
            }
        }

        /// <summary>
        /// 与课表视图同步
        /// </summary>
        private bool mIsSync;
        public bool IsSync
        {
            get { return mIsSync; }
            set
            {
                if (mIsSync == value)
                {
                    return;
                }
                mIsSync = value;
                RaisePropertyChanged("IsSync");
            }
        }
        /// <summary>
        /// 是否过期
        /// </summary>
        public bool IsExpire { get; set; }

        /// <summary>
        /// 节次委托
        /// </summary>
        public Action<CourseItemEntity> Action { get; set; }

        /// <summary>
        /// 限排
        /// </summary>
        public RenbeZo.Models.View.ScheduleLimitBan LimitBan { get; set; }

        /// <summary>
        /// 未通过原因
        /// </summary>
        private string notReason;
        public string NotReason
        {
            get { return notReason; }
            set
            {
                if (notReason == value)
                {
                    return;
                }
                notReason = value;
                RaisePropertyChanged("NotReason");
            }
        }
        /// <summary>
        /// 冲突原因（只是在前台的提示）
        /// </summary>
        private List<string> mClashReason;
        public List<string> ClashReason
        {
            get { return mClashReason; }
            set
            {
                // This is a reference comparison again. Appending a reason to the existing list
                // raises nothing, and Reasons picks it up only on its next read.
                if (mClashReason == value)
                {
                    return;
                }
                mClashReason = value;
                RaisePropertyChanged("ClashReason");
            }
        }
        /// <summary>
        /// The same list instance is reused across reads until Distinct replaces it. Callers that
        /// keep the returned list must not rely on it staying fixed after the next read.
        /// </summary>
        List<string> allReasons = new List<string>();
        /// <summary>
        /// 冲突原因
        /// </summary>
        public List<string> Reasons
        {
            get
            {
                // Example: a first read returns list A. The next read clears A, refills it with
                // the raw entries, then replaces the field with a new distinct list B. A holder of
                // A is left with the undeduplicated entries.
                allReasons.Clear();
                // The occupier's name is listed first, ahead of the clash reasons, and only while
                // the cell is occupied.
                if (isOccupy)
                {
                    // No null check is made. An occupied cell with no OccupyUserName puts a null
                    // entry into the list.
                    allReasons.Add(occupyUserName);
                }
                if (ClashReason != null)
                {
                    allReasons.AddRange(ClashReason);
                }
                // Duplicates collapse to one entry. For example, an occupier "x" and clash reasons
                // ["x", "y", "y"] give two entries, "x" and "y".
                allReasons = allReasons.Distinct().ToList();
                return allReasons;
            }
        }

        public override string ToString()
        {
            string str = "";
            // Courses, ClashReason, GuidId and the lock-by-system flag are left out. Two cells at
            // the same position holding different lessons can therefore print the same text.
            str = ""
                + "WeekId=" + WeekId
                + ",WeekDay=" + WeekDay
                + ",Section=" + Section
                + ",TimeType=" + TimeType
                + ",ViewSection=" + ViewSection
                + ",CourseId=" + CourseId
                + ",CourseCount=" + CourseCounts
                + ",ViewLock=" + ViewLock.ToString()
                + ",IsClash=" + IsClash.ToString()
                + ",IsInvalid=" + IsInvalid.ToString()
                + ",IsOccupy=" + IsOccupy.ToString()
                + ",OccupyUserName=" + OccupyUserName
                + ",IsForbidSchedule=" + IsForbidSchedule.ToString()
                + ",NotReason=" + NotReason
                + ",ViewLevel=" + ViewLevel
                + ",IsPashSelected=" + IsPashSelected.ToString();

            return str;

        }

        /// <summary>
        /// 要对比对象ids
        /// </summary>
        public List<string> ObjectIds { get; set; }

        /// <summary>
        /// The list starts empty rather than null, so callers can add to it at once. As a public
        /// field it raises no notification, and a Clone shares this same instance.
        /// </summary>
        public List<string> ScheduleResultReasons = new List<string>();
        /// <summary>
        /// 是否在同一格位
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        public bool IsSameLattice(CourseItemEntity it)
        {
            if (it == null)
            {
                // A null argument gives false instead of throwing.
                return false;
            }
            // Compares only day, section and time type. Week, lessons and locks are not compared.
            if (WeekDay == it.WeekDay && Section == it.Section && TimeType == it.TimeType)
            {
                // For example, two cells with WeekDay 1, Section 2 and the same TimeType match
                // even when their WeekId values are 3 and 5.
                return true;
            }
            return false;
        }

        #region  帮助函数

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns></returns>
        public CourseItemEntity Clone()
        {
            // This is a shallow copy. Courses, Displays, ClashReason, Action and LimitBan are
            // shared with the original.
            CourseItemEntity it = (CourseItemEntity)this.MemberwiseClone();
            // Value-type fields such as WeekDay, Section and the flags are copied. Changing them
            // on the clone or the original afterwards leaves the other unchanged.
            return it;
        }

        #endregion
    }
}
