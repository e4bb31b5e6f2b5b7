/*
 * A view-model item for one scheduling conflict result. It holds the course, teacher, classroom
 * and class ids involved, plus per-condition maps of weeks, schedule result ids and conflict
 * texts. The UI-bound properties (Index, IsChecked, TypeString, PkConditionType, WeekEntities) use
 * MvvmLight's ViewModelBase and raise change notifications only when the value differs. Assigning
 * PkConditionType drives TypeString through a switch that maps known conditions to Chinese labels.
 * AddKnob, AddPKSRIds and AddReasons grow their collections while skipping duplicates, and Clone
 * returns a shallow copy that shares every collection with the original.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.Models
{
    /// <summary>
    /// PK冲突结果的 Item对象
    /// </summary>
    public class PkResultItemModel : ViewModelBase
    {
        /// <summary>
        /// These per-condition maps start empty. Some lists are created in the constructor, but
        /// KnobCourseInfos, Reasons, AllTreeItemObjectIds and AllPkConditionType stay null until
        /// they are set or added to.
        /// </summary>
        public Dictionary<PkConditionType, List<int>> Weeks = new Dictionary<PkConditionType, List<int>>();


        /// <summary>
        /// Filled through AddPKSRIds, which merges and deduplicates ids when a condition key
        /// already exists.
        /// </summary>
        public Dictionary<PkConditionType, List<string>> allPKScheduleResultIds = new Dictionary<PkConditionType, List<string>>();

        public List<CourseInfo> AllCourseInfo = new List<CourseInfo>();
        public Dictionary<PkConditionType, List<string>> ScheduleResultIds = new Dictionary<PkConditionType, List<string>>();
        public Dictionary<PkConditionType, string> AllPkConditionTypesString = new Dictionary<PkConditionType, string>();
        public List<string> ResultIds = new List<string>();
        /// <summary>
        /// 各条件下的冲突说明，ResultInfo 为其中一条件的说明
        /// </summary>
        public Dictionary<PkConditionType, List<string>> ConflictStrs = new Dictionary<PkConditionType, List<string>>();
        /// <summary>
        /// The constructor does not create this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<string> ResultInfo { get; set; }
        /// <summary>
        /// Only these four id lists are created here, so callers can add to them without a null
        /// check. Every other list-typed property starts null.
        /// </summary>
        public PkResultItemModel()
        {
            CourseIds = new List<string>();

            TeacherIds = new List<string>();
            ClassRoomIds = new List<string>();
            TeachAdminClassIds = new List<string>();
        }

        #region Prop
        private int index;
        /// <summary> 序号
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                // Comparing before assigning means setting the same index raises no
                // PropertyChanged and triggers no extra UI refresh.
                if (index != value)
                {
                    index = value;
                    RaisePropertyChanged("Index");
                }
            }
        }
        public ICommand ItemShowCommand { get; set; }

        /// <summary>
        /// 课程对象
        /// </summary>
        public CourseInfo CourseInfo { get; set; }
        /// <summary>
        /// 对象Id
        /// </summary>
        public string Id { get; set; }
        private bool mIsChecked;
        /// <summary> 勾选
        /// </summary>
        public bool IsChecked
        {
            get { return mIsChecked; }
            set
            {
                // Returns early on an unchanged value, so bindings are notified only on a real
                // toggle.
                if (mIsChecked == value) return;
                mIsChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string CourseName { get; set; }
        /// <summary>
        /// 课程Id(有ID是所有冲突的课程  没有ID是被排课程)
        /// </summary>
        public List<string> CourseIds { get; set; }
        /// <summary>
        /// 原因
        /// </summary>
        public string NotReason { get; set; }

        /// <summary>
        /// 教学班名称
        /// </summary>
        public string TeachingClassName { get; set; }

        /// <summary>
        /// 行政班名称
        /// </summary>
        public string TeachAdminClassName { get; set; }
        /// <summary>
        /// 行政班Ids  从教学班转换而来
        /// </summary>
        public List<string> TeachAdminClassIds { get; set; }

        /// <summary>
        /// Tree节点名称
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>

        public TreeItemType TreeItemType { get; set; }

        private string typeString;
        /// <summary> 类型
        /// </summary>
        public string TypeString
        {
            get { return typeString; }
            set
            {
                if (typeString == value) return;
                typeString = value;
                RaisePropertyChanged("TypeString");
            }
        }

        /// <summary>
        /// 根据Type 得到中文字符
        /// </summary>
        void GetEnumResultString(PkConditionType type)
        {
            // A value with no case leaves TypeString as it was. For example, moving from
            // ConditionBanSchedule to an unlisted condition keeps the label "禁排". Assigning
            // TypeString goes through its setter, so it raises its own notification when the label
            // changes.
            switch (type)
            {
                case PkConditionType.ConditionBanSchedule:
                    TypeString = "禁排"; break;
                case PkConditionType.ConditionPriorSchedule:
                    TypeString = "优先排"; break;
                case PkConditionType.ConditionSchoolDistribute:
                    TypeString = "课表分布"; break;
                case PkConditionType.ConditionTeacherMutex:
                    TypeString = "教师互斥"; break;
                case PkConditionType.ConditionClassRoomMutex:
                    TypeString = "教室互斥"; break;
                case PkConditionType.ConditionWeekBanSchedule:
                    TypeString = "周历禁排"; break;
                case PkConditionType.ConditionClassBanSchedule:
                    TypeString = "班级禁排"; break;
                case PkConditionType.ConditionClandarCollision:
                    TypeString = "与教学活动冲突"; break;
                case PkConditionType.ConditionWeekCourseCollision:
                    TypeString = "与周课冲突"; break;
                case PkConditionType.ConditionNoFixedBanSchedule:
                    TypeString = "非固定禁排"; break;
                case PkConditionType.ConditionClassRommBanSchedule:
                    TypeString = "教室禁排"; break;
                case PkConditionType.ConditionDayCourseSurpass:
                    TypeString = "日课时数限制"; break;
                case PkConditionType.ConditionCourseBanSchedule:
                    TypeString = "课程禁排"; break;
                case PkConditionType.RequestTeacher:
                    TypeString = "任课教师"; break;
                case PkConditionType.RequestClassRoomPlace:
                    TypeString = "上课地点"; break;
                case PkConditionType.RequestAdminClass:
                    TypeString = "主修班级变更"; break;
                case PkConditionType.ConditionTeacherBanSchedule:
                    TypeString = "教师禁排"; break;

                case PkConditionType.Delete_Teacher:
                    TypeString = "删除教师"; break;
                case PkConditionType.Delete_Classroom:
                    TypeString = "删除教室"; break;
                case PkConditionType.Delete_TeachClass:
                    TypeString = "删除教学班"; break;
                case PkConditionType.Delete_AdminClass:
                    TypeString = "删除教学行政班"; break;
                case PkConditionType.Delete_Course:
                    TypeString = "删除课程"; break;
            }
        }

        public string TreeItemObjectId { get; set; }
        public List<string> AllTreeItemObjectIds { get; set; }
        /// <summary>
        /// 时间块集合
        /// </summary>
        public List<CourseInfo> KnobCourseInfos { get; set; }

        /// <summary>
        /// 一个Item对象中，时间块是不重复的
        /// </summary>
        /// <param name="cinf"></param>
        public void AddKnob(CourseInfo cinf)
        {
            // The first knob starts the list with that item, so no duplicate check is needed yet.
            if (KnobCourseInfos == null)
            {
                KnobCourseInfos = new List<CourseInfo>() { cinf };
            }
            else
            {
                // Two knobs count as the same time block when WeekDay, TimeType and Section all
                // match, and every other field is ignored. For example, two CourseInfo objects for
                // different courses on WeekDay 2 with the same TimeType and Section 3: only the
                // first one added is kept.
                var o = KnobCourseInfos.Where(c => c.WeekDay == cinf.WeekDay && c.TimeType == cinf.TimeType && c.Section == cinf.Section);
                if (!o.Any())
                {
                    KnobCourseInfos.Add(cinf);
                }
            }
        }
        /// <summary>
        /// Starts at the enum's default value.
        /// </summary>
        private PkConditionType pkConditionType;
        /// <summary>
        /// Setting this property also updates TypeString, which raises its own change notification
        /// before this one.
        /// </summary>
        public PkConditionType PkConditionType
        {
            get { return pkConditionType; }
            set
            {
                // Because of this early return, the first assignment of the default enum value
                // does nothing. GetEnumResultString is then not called, and TypeString stays null.
                if (pkConditionType == value) return;
                pkConditionType = value;
                // TypeString is refreshed before the PkConditionType notification, so a handler
                // reacting to PkConditionType already sees the new label.
                GetEnumResultString(value);
                RaisePropertyChanged("PkConditionType");
            }
        }
        /// <summary>
        /// 存在所有可选择的调整条件  如周课冲突和教学活动  控制视图是否可见
        /// </summary>
        public List<PkConditionType> AllPkConditionType { get; set; }

        /// <summary>
        /// A null or empty list is ignored. For an existing key, the ids are merged and
        /// deduplicated. For a new key, the caller's list is stored by reference and is not
        /// deduplicated.
        /// </summary>
        public void AddPKSRIds(PkConditionType key, List<string> value)
        {
            // Both a null list and an empty list are skipped here, so no key is ever created with
            // no ids.
            if (value != null && value.Count() > 0)
            {
                if (allPKScheduleResultIds.ContainsKey(key))
                {
                    // When this key was first added, the caller's list was stored itself. AddRange
                    // then also appends to that caller's list before the deduplicated copy
                    // replaces it in the map.
                    allPKScheduleResultIds[key].AddRange(value);
                    // Distinct keeps the first occurrence order and returns a new list. For
                    // example, stored ["a","b"] plus ["b","c"] becomes ["a","b","c"].
                    allPKScheduleResultIds[key] = allPKScheduleResultIds[key].Distinct().ToList();
                }
                else
                {
                    allPKScheduleResultIds.Add(key, value);
                };
            }
        }


        public string TeacherName { get; set; }
        public List<string> TeacherIds { get; set; }
        public string ClassRoomName { get; set; }
        public List<string> ClassRoomIds { get; set; }
        public string TeachClassId { get; set; }
        /// <summary>
        /// Stays null until AddReasons is called or the property is assigned.
        /// </summary>
        public List<string> Reasons { get; set; }
        /// <summary>
        /// Creates the list on first use and skips exact duplicate strings.
        /// </summary>
        public void AddReasons(string ss)
        {
            if (Reasons == null)
            {
                Reasons = new List<string>();
            }
            // Contains uses the default string equality, which is ordinal and case-sensitive.
            // Reasons that differ only in letter case are both kept, and a null reason can be
            // stored once.
            if (!Reasons.Contains(ss))
            {
                Reasons.Add(ss);
            }
        }
        #endregion
        /// <summary>
        /// 浅拷贝当前对象
        /// </summary>
        /// <returns></returns>
        public PkResultItemModel Clone()
        {
            // MemberwiseClone copies field values only. The clone therefore shares Weeks,
            // ConflictStrs, the id lists, CourseInfo and WeekEntities with the original. Adding to
            // a list on one object shows up on the other, while assigning a new list to a property
            // affects only that object.
            return this.MemberwiseClone() as PkResultItemModel;
        }

        private ObservableCollection<UnfinishWeekEnitiy> mWeekEntities;
        /// <summary> 周集合
        /// </summary>
        public ObservableCollection<UnfinishWeekEnitiy> WeekEntities
        {
            get { return mWeekEntities; }
            set
            {
                // This is a reference comparison. Assigning a different collection object with the
                // same contents still raises WeekEntities, while changes inside the current
                // collection are reported by the ObservableCollection itself.
                if (mWeekEntities == value) return;
                mWeekEntities = value;
                RaisePropertyChanged("WeekEntities");
            }
        }


    }
}
