/*
 * Holds one scheduled course entry for a timetable cell and exposes it to data binding through
 * MvvmLight's ViewModelBase. A cell that merges several entries keeps them in CouserInfos. The
 * list-valued getters for result, course, teach class, teacher, classroom and admin class IDs then
 * gather values from those children instead of the entry's own fields. ObjectIds merges several of
 * those lists into one. Teacher, classroom and admin class strings are split into IDs through
 * DataHelper. Setting Week_Type refreshes WeekTypeString through GetWeekTypeString, and Clone
 * makes a shallow copy whose reference members are shared with the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;
using CommonHelper;
using System.Data;

namespace RenbeZo.Models
{
    public class CourseInfo : ViewModelBase
    {
        #region 字段
        /// <summary>
        /// 对象ObjectId
        /// </summary>
        public string mObjectId = null;
        /// <summary>
        /// 对象Id
        /// </summary>
        public string ObjectId
        {
            // The ID is created lazily: on the first read with mObjectId null or empty a new Guid
            // string is stored, and later reads return that same value. Because mObjectId is
            // public, assigning it replaces the ID, and assigning null or empty makes the next
            // read generate a fresh one.
            get
            {
                if (string.IsNullOrEmpty(mObjectId))
                {
                    mObjectId = Guid.NewGuid().ToString();
                }
                return mObjectId;

            }
        }
        /// <summary>
        /// 排课结果Id
        /// </summary>
        public string ScheduleResultId
        {
            get;
            set;
        }
        /// <summary>
        /// 所有排课结果Id(单元格有时会盛放合班)
        /// </summary>
        public List<string> AllScheduleResultId
        {
            // When CouserInfos is non-null, even if empty, the children's ScheduleResultId values
            // are returned with duplicates removed, and this entry's own ID is ignored. Otherwise
            // the own ID is returned alone, or an empty list when it is null or empty. Example:
            // children with IDs a, a, b give [a, b]. Each read builds a new list.
            get
            {
                List<string> ids = new List<string>();
                if (this.CouserInfos != null)
                {
                    ids = this.CouserInfos.Select(c => c.ScheduleResultId).Distinct().ToList();
                }
                else if (!string.IsNullOrEmpty(this.ScheduleResultId))
                {
                    ids.Add(this.ScheduleResultId);
                }
                return ids;
            }
        }
        /// <summary>
        /// 课程Id
        /// </summary>
        public string CourseId
        {
            get;
            set;
        }

        /// <summary>
        /// 所有课程Id(单元格有时会盛放合班)
        /// </summary>
        public List<string> AllCourseId
        {
            // Same rule as AllScheduleResultId, applied to CourseId: the children's distinct
            // CourseId values when CouserInfos is set, else this entry's CourseId if it is
            // non-empty.
            get
            {
                List<string> ids = new List<string>();
                if (this.CouserInfos != null)
                {
                    ids = this.CouserInfos.Select(c => c.CourseId).Distinct().ToList();
                }
                else if (!string.IsNullOrEmpty(this.CourseId))
                {
                    ids.Add(this.CourseId);
                }
                return ids;
            }
        }

        /// <summary>
        /// 周课时分配 已排/总需排
        /// </summary>
        public int WeekHour
        {
            get;
            set;
        }

        /// <summary>
        /// 教学计划内容Id
        /// </summary>
        public string ToKen
        {
            get;
            set;
        }
        /// <summary>
        /// 教学班类型
        /// </summary>

        public TeachClassTypeEnum teachClassType;
        /// <summary>
        /// The value chosen here decides which branch TeachClassIds takes.
        /// </summary>
        public TeachClassTypeEnum TeachClassType
        {
            get { return teachClassType; }
            set { teachClassType = value; }
        }

        /// <summary>
        /// 选修课类型
        /// </summary>
        public ElectiveTypeEnum ELECTIVE_TYPE
        {
            get;
            set;
        }
        /// <summary>
        /// 组号
        /// </summary>
        public string groupNo;
        public string GroupNo
        {
            get { return groupNo; }
            set
            {
                groupNo = value;
            }
        }

        /// <summary>
        /// 组名
        /// </summary>
        public string groupName;
        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// 组ID
        /// </summary>
        public string GroupId
        {
            get;
            set;
        }

        public string teachLittleGroupName;
        /// <summary>
        /// 教学小组名称
        /// </summary>
        public string TeachLittleGroupName
        {
            get
            {
                return teachLittleGroupName;
            }
            set
            {
                teachLittleGroupName = value;
            }
        }
        /// <summary>
        /// 排课人Id
        /// </summary>
        public string ScheduleUserId
        {
            get;
            set;
        }
        /// <summary>
        /// 排课人名称
        /// </summary>
        public string ScheduleUserName
        {
            get;
            set;
        }
        /// <summary>
        /// 周次
        /// </summary>
        public int week;
        public int Week
        {
            get { return week; }
            set { week = value; }
        }
        /// <summary>
        /// 周次title使用
        /// </summary>
        public int WeekIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 天
        /// </summary>
        public int day;
        /// <summary>
        /// Stored in the public field day, so code writing that field changes WeekDay and the
        /// SectionStr text built from it.
        /// </summary>
        public int WeekDay
        {
            get { return day; }
            set { day = value; }
        }
        private int week_Type;
        /// <summary>
        /// 单双周
        /// </summary>
        public int Week_Type
        {
            get { return week_Type; }
            // An equal value returns at once, so neither the notification nor WeekTypeString runs.
            // Because the field starts at 0, assigning 0 never sets WeekTypeString, and it stays
            // unset until a non-zero value arrives. A new value is stored, announced as Week_Type
            // and then converted to text; for example, 3 sets WeekTypeString to 双周.
            set
            {
                if (week_Type == value)
                {
                    return;
                }
                week_Type = value;
                RaisePropertyChanged("Week_Type");
                GetWeekTypeString(value);
            }
        }
        /// <summary>
        /// 节次
        /// </summary>
        public int knob;
        /// <summary>
        /// Backed by the public field knob; the Knob property further down returns this same value.
        /// </summary>
        public int Section
        {
            get { return knob; }
            set
            {
                knob = value;
            }
        }
        /// <summary>
        /// 前台显示时间次
        /// </summary>
        public int ViewSection
        {
            get;
            set;
        }
        /// <summary>
        /// 时间类型
        /// </summary>
        public TimeTypeEnum timeType;
        public TimeTypeEnum TimeType
        {
            get
            {
                return timeType;
            }
            set { timeType = value; }
        }

 
        /// <summary>
        /// 教学班ID
        /// </summary>
        public string teachClassid;
        public string TeachClassId
        {
            get { return teachClassid; }
            set { teachClassid = value; }
        }
        /// <summary>
        /// 教学班名称
        /// </summary>
        public string teachClassName;
        public string TeachClassName
        {
            get { return teachClassName; }
            set { teachClassName = value; }
        }
        /// <summary>
        /// 教学班ID合（单元格合并）
        /// </summary>
        public List<string> TeachClassIds
        {
            // An OrdinaryTeachClass yields its own TeachClassId, even when that is null.
            // ElectiveGroup and TeachGroup yield the children's TeachClassId values with
            // duplicates kept, or the own ID when CouserInfos is null. Any other type yields an
            // empty list.
            get
            {
                List<string> ids = new List<string>();
                if (this.TeachClassType == TeachClassTypeEnum.OrdinaryTeachClass)
                {
                    ids.Add(this.TeachClassId);
                }
                else if (this.TeachClassType == TeachClassTypeEnum.ElectiveGroup || this.TeachClassType == TeachClassTypeEnum.TeachGroup)
                {
                    if (this.CouserInfos != null)
                    {
                        ids = this.CouserInfos.Select(c => c.TeachClassId).ToList();
                        if (ids == null)
                        {
                            ids = new List<string>();
                        }
                    }
                    else
                    {
                        ids.Add(this.TeachClassId);
                    }
                }

                return ids;
            }
        }
        /// <summary>
        /// Returns true when id equals this entry's TeachClassId or any child's in CouserInfos,
        /// comparing strings by value. A null id matches an entry whose TeachClassId is also null.
        /// </summary>
        public bool ContainsTeachClassId(string id)
        {
            if (TeachClassId == id)
            {
                return true;
            }
            if (CouserInfos != null)
            {
                foreach (var item in CouserInfos)
                {
                    if (item.TeachClassId == id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 所有TeachClassIds(单元格有时会盛放合班)
        /// </summary>
        public List<string> AllTeachIds
        {
            // Unlike TeachClassIds, this ignores TeachClassType and keeps duplicates. It returns
            // the children's IDs when CouserInfos is non-null, else the own TeachClassId if it is
            // non-empty.
            get
            {
                List<string> ids = new List<string>();
                if (this.CouserInfos != null)
                {
                    ids = this.CouserInfos.Select(c => c.TeachClassId).ToList();
                }
                else if (!string.IsNullOrEmpty(this.TeachClassId))
                {
                    ids.Add(this.TeachClassId);
                }
                return ids;
            }
        }

        /// <summary>
        /// 班级ID
        /// </summary>
        public string ClassId
        {
            // Reads and writes the same teachClassid field as TeachClassId, so setting either one
            // changes both.
            get { return teachClassid; }
            set { teachClassid = value; }
        }

        /// <summary>
        /// 课程名称
        /// </summary>
        public string courseName;
        public string CourseName
        {
            get { return courseName; }
            set
            {

                if (courseName == value)
                {
                    return;
                }
                courseName = value;
                RaisePropertyChanged("CourseName");


            }
        }
        /// <summary>
        /// 教师ID
        /// </summary>
        public string TeacherIds
        {
            // Joins MajorTeacherIds and AdjuvantTeacherIds into one string, major first. A comma
            // goes between them only when the builder already holds more than one character; for
            // example, t1 and t2 give t1,t2. Null or empty parts are skipped, so the result is an
            // empty string when both are empty.
            get
            {
                StringBuilder teacherId = new StringBuilder();
                if (!string.IsNullOrEmpty(this.MajorTeacherIds))
                {
                    teacherId.Append(MajorTeacherIds);
                }
                if (!string.IsNullOrEmpty(this.AdjuvantTeacherIds))
                {
                    if (teacherId.Length > 1)
                    {
                        teacherId.Append("," + AdjuvantTeacherIds);
                    }
                    else
                    {
                        teacherId.Append(AdjuvantTeacherIds);
                    }
                }
                return teacherId.ToString();
            }
        }
        /// <summary>
        /// 任课老师ID（单元格合班）
        /// </summary>
        public IEnumerable<string> TeacherId
        {
            // Runs DataHelper.TeacherSpliteData over the major and adjuvant teacher strings of
            // every child when CouserInfos is set, otherwise over this entry's own strings.
            // Duplicates are removed across all results.
            get
            {
                List<string> ids = new List<string>();
                if (null != this.CouserInfos)
                {
                    List<string> arr;
                    foreach (var item in this.CouserInfos)
                    {
                        arr = DataHelper.TeacherSpliteData(item.MajorTeacherIds, item.AdjuvantTeacherIds);
                        if (arr.Count > 0)
                        {
                            ids.AddRange(arr);
                        }
                    }
                }
                else
                {
                    ids = DataHelper.TeacherSpliteData(this.MajorTeacherIds, AdjuvantTeacherIds);
                }
                ids = ids.Distinct().ToList();
                return ids;
            }
            // Assignments are discarded, so the value comes only from the getter.
            set { }
        }

        /// <summary>
        /// 任课老师名称
        /// </summary>
        public string mTeacherName;
        public string TeacherName
        {
            get { return mTeacherName; }
            set
            {
                if (mTeacherName == value)
                {
                    return;
                }
                mTeacherName = value;
                RaisePropertyChanged("TeacherName");

            }
        }

        public IEnumerable<string> classroomId;
        /// <summary>
        /// 教室ID
        /// </summary>
        public IEnumerable<string> ClassRoomId
        {
            // Splits ClassRoomIds with DataHelper.SpliteData for each child, or for this entry
            // when CouserInfos is null. Null results are skipped, and the distinct IDs are
            // returned in a new list.
            get
            {
                List<string> id = new List<string>();
                if (null != this.CouserInfos)
                {
                    foreach (var item in this.CouserInfos)
                    {
                        List<string> arr = DataHelper.SpliteData(item.ClassRoomIds);
                        if (null != arr)
                        {
                            id.AddRange(arr);
                        }
                    }
                }
                else
                {
                    List<string> arr = DataHelper.SpliteData(this.ClassRoomIds);
                    if (null != arr)
                    {
                        id.AddRange(arr);
                    }
                }
                return id.Distinct().ToList();
            }
        }
        /// <summary>
        /// Raw string form of the room IDs; ClassRoomId splits it and ToString prints it as is.
        /// </summary>
        public string ClassRoomIds
        {
            get;
            set;
        }
        /// <summary>
        /// 主讲老师
        /// </summary>
        public string MajorTeacherIds
        {
            get;
            set;
        }
        /// <summary>
        /// 辅导老师
        /// </summary>
        public string AdjuvantTeacherIds
        {
            get;
            set;
        }
        public string teaName;
        public string TeaName
        {
            get { return teaName; }
            set { teaName = value; }
        }

        /// <summary>
        /// 教室名称
        /// </summary>

        public string mClassRoomName;
        public string ClassRoomName
        {
            get { return mClassRoomName; }
            set
            {
                if (mClassRoomName == value)
                {
                    return;
                }
                mClassRoomName = value;
                RaisePropertyChanged("ClassRoomName");
            }
        }
        /// <summary>
        /// 班级名称
        /// </summary>
        public string adminClassName;

       
        /// <summary>
        /// 合班组名称
        /// </summary>
        public string mGroupingName;
        public string GroupingName
        {
            // A null or empty name reads as an empty string, so bindings see empty text rather
            // than null.
            get
            {
                if (string.IsNullOrEmpty(mGroupingName))
                { return ""; }
                return mGroupingName;
            }
            set
            {
                if (mGroupingName == value)
                {
                    return;
                }
                mGroupingName = value;
                RaisePropertyChanged("GroupingName");
            }
        }
        /// <summary>
        /// 未通过原因
        /// </summary>
        public string mNotReason;
        public string NotReason
        {
            get { return mNotReason; }
            // Equal values are skipped as in the other setters, but no PropertyChanged is raised
            // here, so a bound view does not refresh when this value changes.
            set
            {
                if (mNotReason == value)
                {
                    return;
                }
                mNotReason = value;
            }
        }
        /// <summary>
        /// 上课时间
        /// </summary>
        public string mAttendClassTime;
        public string AttendClassTime
        {
            get { return mAttendClassTime; }
            set
            {
                if (mAttendClassTime == value)
                {
                    return;
                }
                mAttendClassTime = value;
                RaisePropertyChanged("AttendClassTime");
            }
        }
        /// <summary>
        /// 教学班名称
        /// </summary>
        public string mTeachingClassName;
        public string TeachingClassName
        {
            get { return mTeachingClassName; }
            set
            {
                if (mTeachingClassName == value)
                {
                    return;
                }
                mTeachingClassName = value;
                RaisePropertyChanged("TeachingClassName");
            }
        }
        public bool mIsChecked;
        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                if (mIsChecked == value)
                {
                    return;
                }
                mIsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 小节次Id
        /// </summary>
        public string SubSectionId
        {
            get;
            set;
        }

        /// <summary>
        /// 周次开始
        /// </summary>
        public int WeekBegin
        {
            get;
            set;
        }
        /// <summary>
        /// 周次结束
        /// </summary>
        public int WeekEnd
        {
            get;
            set;
        }
        /// <summary>
        /// 班级ID
        /// </summary>
        public string AdminClassId
        {
            get;
            set;
        }
        /// <summary>
        /// 班级IDStr(单元格时会代入)
        /// </summary>
        public List<string> adminClassIds;
        /// <summary>
        /// Splits AdminClassId with DataHelper.SpliteData for each child, skipping null results, or
        /// for this entry alone when CouserInfos is null and AdminClassId is non-empty. The
        /// distinct list is written to the public adminClassIds field on every read and then
        /// returned, so that field holds the result of the last read.
        /// </summary>
        public List<string> AdminClassIds
        {
            get
            {
                List<string> ids = new List<string>();
                if (CouserInfos != null)
                {
                    foreach (var item in this.CouserInfos)
                    {
                        List<string> list = DataHelper.SpliteData(item.AdminClassId);
                        if (null != list)
                        {
                            ids.AddRange(list);
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.AdminClassId))
                {
                    ids = DataHelper.SpliteData(this.AdminClassId);
                }
                adminClassIds = ids.Distinct().ToList();
                return adminClassIds;
            }
        }

        /// <summary>
        /// 班级名称
        /// </summary>
        public string AdminClassName
        {
            get { return adminClassName; }
            set
            {
                if (adminClassName == value)
                {
                    return;
                }
                adminClassName = value;
                // Raises "AdminClassName", so bindings to AdminClassName refresh.
                RaisePropertyChanged("AdminClassName");
            }
        }

        /// <summary>
        /// 机构
        /// </summary>
        public string OrgNo
        {
            get;
            set;
        }


        /// <summary>
        /// 显示初试化
        /// </summary>
        public List<DisplayEnum> Displays { get; set; }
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
        public string ViewObjectId
        {
            get;
            set;
        }
        /// <summary>
        /// 单元格处理
        /// </summary>
        public List<CourseInfo> CouserInfos
        {
            // When this is non-null, even if empty, the aggregate getters read only these children
            // and ignore this entry's own IDs. When it is null they fall back to this entry. Clone
            // copies the reference, not the list.
            get;
            set;
        }
        /// <summary>
        /// 课程数量
        /// </summary>
        public int CourseCount
        {
            get;
            set;
        }
        /// <summary>
        /// 冲突
        /// </summary>
        public bool IsClash
        {
            get;
            set;
        }
        /// <summary>
        /// 无效
        /// </summary>
        public bool IsInvalid
        {
            get;
            set;
        }
        /// <summary>
        /// 上锁
        /// </summary>
        public int LockType
        {
            get;
            set;
        }
        /// <summary>
        /// 节次拼接
        /// </summary>
        public string SectionStr
        {
            get
            {
                // Concatenates DataHelper's text for WeekDay, its text for TimeType cast to int,
                // and then 第, Section and 节; for example, Section 3 ends in 第3节. The setter below
                // ignores assignments.
                var str = string.Format("{0}{1}第{2}节", DataHelper.GetWeekDayStr(WeekDay), DataHelper.GetTimeTypeStr((int)TimeType), Section);
                return str;
            }
            set { }
        }
        #endregion
        #region 扩展
        /// <summary>
        /// 课程教室类型
        /// </summary>
        public ClassRoomTypeEnum ClassRoomType
        {
            get;
            set;
        }
        /// <summary>
        /// 教室类型
        /// </summary>
        public string RoomType
        {
            get;
            set;
        }
        /// <summary>
        /// 课程组成
        /// </summary>
        public int CourseType
        {
            get;
            set;
        }
        /// <summary>
        /// 学期
        /// </summary>
        public int ExecuteTerm
        {
            get;
            set;
        }
        /// <summary>
        /// 是否自习
        /// </summary>
        public int SelfStudyType
        {
            get;
            set;
        }
        /// <summary>
        /// 是否跨行
        /// </summary>
        public int IsRoundRow
        {
            get;
            set;
        }
        /// <summary>
        /// 跨行
        /// </summary>
        public int RoundRow
        {
            get;
            set;
        }
        /// <summary>
        /// 第几行
        /// </summary>
        public int KnobRow
        {
            get;
            set;
        }
        /// <summary>
        /// 第几个行（规定行内显示几个）
        /// </summary>
        public int KnobRowNum
        {
            get;
            set;
        }

        /// <summary>
        /// 调课数据（1）；本地课表查询不读 IS_ADJUST，读出的课程为 0
        /// </summary>
        public int isAdjust { get; set; }

        /// <summary>
        /// 节次（同 Section）
        /// </summary>
        public int Knob { get { return Section; } }

        /// <summary>
        /// 排课人（同 ScheduleUserId）
        /// </summary>
        public string UserId { get { return ScheduleUserId; } }

        public int TeachingWeek { get; set; }

        /// <summary>
        /// 课程（同 CourseId）
        /// </summary>
        public string CourseCode { get { return CourseId; } }

        public string AssoTId { get; set; }

        public string DepartmentSysId { get; set; }

        public string MajorSysId { get; set; }

        public string GradeSysId { get; set; }
        #endregion
        #region 帮助方法
        /// <summary>
        /// 课程
        /// </summary>
        public virtual CourseInfo Clone()
        {
            // MemberwiseClone copies fields shallowly, so CouserInfos, Displays and other
            // reference members are shared with the original, and changing a list through the copy
            // affects both. An ObjectId already generated is copied too. If none has been
            // generated yet, each copy creates its own on its first read.
            CourseInfo info = (CourseInfo)this.MemberwiseClone();
            return info;
        }

        #endregion

        /// <summary>
        /// Filled by GetWeekTypeString, either called directly or from the Week_Type setter.
        /// </summary>
        public string WeekTypeString
        {
            get;
            set;
        }
        /// <summary>
        /// Writes key=value pairs separated by commas. The TeacherId entry holds the joined
        /// TeacherIds string, and a null value leaves nothing after its equals sign.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ScheduleResultId=" + ScheduleResultId);
            sb.Append(",TeachClassId=" + TeachClassId);
            sb.Append(",SubSectionId=" + SubSectionId);
            sb.Append(",Week=" + Week);
            sb.Append(",WeekDay=" + WeekDay);
            sb.Append(",Section=" + Section);
            sb.Append(",TimeType=" + TimeType);
            sb.Append(",CourseId=" + CourseId);
            sb.Append(",CourseName=" + CourseName);
            sb.Append(",TeacherId=" + TeacherIds);
            sb.Append(",TerachName=" + TeacherName);
            sb.Append(",ClassRoomIds=" + ClassRoomIds);
            sb.Append(",AdminClassId=" + AdminClassId);
            sb.Append(",AdminClassName=" + AdminClassName);
            sb.Append(",ClassRoomType=" + ClassRoomType);
            sb.Append(",GroupNo=" + GroupNo);
            sb.Append(",ScheduleUserId=" + ScheduleUserId);
            sb.Append(",ScheduleUserName=" + ScheduleUserName);
            return sb.ToString();
        }

        /// <summary>
        /// ID 集合
        /// </summary>
        public List<string> ObjectIds
        {
            // Concatenates the teacher, classroom, course and admin class IDs from the getters
            // above, each of which follows the CouserInfos rule, then removes duplicates across
            // kinds, so an ID string shared by two kinds appears once. Reading this also refreshes
            // the adminClassIds field.
            get
            {
                List<string> ids = new List<string>();
                ids.AddRange(TeacherId);
                ids.AddRange(ClassRoomId);
                ids.AddRange(AllCourseId);
                ids.AddRange(AdminClassIds);
                return ids.Distinct().ToList();
            }
        }

        /// <summary>
        /// Maps 1 to 不限制, 2 to 单周, 3 to 双周 and 4 to 单/双周. Any other value, including 0, also maps
        /// to 不限制. The text is stored in WeekTypeString and also returned.
        /// </summary>
        public string GetWeekTypeString(int type)
        {
            string str = string.Empty;
            switch (type)
            {
                case 1:
                    str = "不限制";
                    break;
                case 2:
                    str = "单周";
                    break;
                case 3:
                    str = "双周";
                    break;
                case 4:
                    str = "单/双周";
                    break;
                default:
                    str = "不限制";
                    break;
            }
            WeekTypeString = str;
            return str;
        }
    }

}
