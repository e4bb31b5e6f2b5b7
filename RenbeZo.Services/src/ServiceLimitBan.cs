/*
 * Checks scheduled course slots against three kinds of scheduling bans held by
 * PkConditionService.Instance: condition bans on fixed slots, week-calendar bans, and
 * teaching-process bans on administrative classes. Each check takes one CourseInfo and returns a
 * ConflictInfo or null. The two search methods run all three checks on every non-null course and
 * bundle the hits per course into a ReasonInfo. Neither the class nor the checks keep state
 * between calls, so the checks can be called on their own and in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Global;
using RenbeZo.Models.View;
using RenbeZo.Dao.DBModels;

namespace RenbeZo.Services
{
    /// <summary>
    /// 条件检测服务类
    /// </summary>
    public class ServiceLimitBan
    {
        #region 即时禁排设置
        /// <summary>
        /// 查找本学期中不合法的位置
        /// 用周历禁排和禁排条件来判断，这些禁排很简单，跟pk的时候不需要关联
        /// </summary>
        public IEnumerable<ReasonInfo> SearchInvalidReasons(List<CourseInfo> allitems)
        {
            // Holds one ReasonInfo per course that failed at least one check; courses with no
            // conflict are left out, so an empty input or a clean timetable gives an empty list.
            List<ReasonInfo> invalidCourses = new List<ReasonInfo>();


            #region 新的禁排
            foreach (CourseInfo item in allitems)
            {
                if (item == null)
                    continue;

                // Collects every check that fails for this course, so one ReasonInfo can carry up
                // to three conflicts.
                List<ConflictInfo> invalidReasons = new List<ConflictInfo>();

                //禁排时间检测
                ConflictInfo conflicInfo = GetForbidStaticByPKResult(item);

                if (conflicInfo != null)
                {
                    invalidReasons.Add(conflicInfo);
                }


                ConflictInfo weekClandarConflicInfo = CheckWeekClandarBan(item);
                if (weekClandarConflicInfo != null)
                {
                    invalidReasons.Add(weekClandarConflicInfo);
                }

                //通过教学进程禁排检查
                ConflictInfo teachingProcessConflicInfo = GetTeachingProcessBan(item);
                if (teachingProcessConflicInfo != null)
                {
                    invalidReasons.Add(teachingProcessConflicInfo);
                }


                // A ReasonInfo is built only when some check failed; the course's Section is
                // copied into Knob.
                if (invalidReasons.Count > 0)
                {
                    ReasonInfo reasonInfo = new ReasonInfo();
                    reasonInfo.Week = item.Week;
                    reasonInfo.Knob = item.Section;
                    reasonInfo.WeekDay = item.WeekDay;
                    reasonInfo.TimeType = item.TimeType;
                    reasonInfo.Confilicts = invalidReasons;
                    reasonInfo.TeachClassId = item.TeachClassId;

                    // Copies the reason texts out of the conflicts, so callers can show them
                    // without reading each ConflictInfo.
                    var reasons = invalidReasons.Select(c => c.ConflicReason);
                    reasonInfo.Reasons = reasons.ToList();
                    invalidCourses.Add(reasonInfo);
                }

            }
            #endregion

            return invalidCourses;
        }


        /// <summary>
        /// 查找本级本专业不合法的禁排
        /// </summary>
        /// <param name="allitems"></param>
        /// <returns></returns>
        public Dictionary<ReasonInfo, CourseInfo> SearchStatisticReasons(List<CourseInfo> allitems)
        {
            // Runs the same three checks as SearchInvalidReasons, but keys each course by its
            // ReasonInfo, and TeachClassId and Reasons are not filled in.
            Dictionary<ReasonInfo, CourseInfo> reasons = new Dictionary<ReasonInfo, CourseInfo>();

            foreach (CourseInfo item in allitems)
            {
                if (item == null)
                    continue;

                List<ConflictInfo> invalidReasons = new List<ConflictInfo>();

                //禁排时间检测
                ConflictInfo conflicInfo = GetForbidStaticByPKResult(item);

                if (conflicInfo != null)
                {
                    invalidReasons.Add(conflicInfo);
                }


                ConflictInfo weekClandarConflicInfo = CheckWeekClandarBan(item);
                if (weekClandarConflicInfo != null)
                {
                    invalidReasons.Add(weekClandarConflicInfo);
                }

                //通过教学进程禁排检查
                ConflictInfo teachingProcessConflicInfo = GetTeachingProcessBan(item);
                if (teachingProcessConflicInfo != null)
                {
                    invalidReasons.Add(teachingProcessConflicInfo);
                }

                if (invalidReasons.Count > 0)
                {
                    ReasonInfo reasonInfo = new ReasonInfo();
                    reasonInfo.Week = item.Week;
                    reasonInfo.Knob = item.Section;
                    reasonInfo.WeekDay = item.WeekDay;
                    reasonInfo.TimeType = item.TimeType;
                    reasonInfo.Confilicts = invalidReasons;
                    // Each ReasonInfo here is a new object, and it is mapped back to the course
                    // that produced it.
                    reasons.Add(reasonInfo, item);
                }
            }
            return reasons;
        }

        /// <summary>
        /// 即时禁排
        /// </summary>
        public ConflictInfo GetForbidStaticByPKResult(CourseInfo cinfo)
        {
            // If no condition-ban slots are loaded, no course can break one.
            List<PkScheduleLimitBanSlotsMiddle> test = PkConditionService.Instance.LimitBan;
            if (test == null || test.Count < 1)
            {
                return null;
            }


            // A slot matches on weekday, section and time type only; the slot's LimitTypeId is not
            // compared with the course and is only passed on in TagDictionary.
            foreach (PkScheduleLimitBanSlotsMiddle v in test)
            {
                string tagId = v.LimitTypeId;//班级id,老师的类型id,批次id		
                int day = v.DAY;
                int knob = v.KNOB;
                int timeType = v.TIME_TYPE;
                // The slot's LimitType is cast to TreeItemType so it can be mapped to the matching
                // conflict type below.
                TreeItemType banType = (TreeItemType)v.LimitType;

                //查同一天同一节上课时间的课程
                if (cinfo.WeekDay == day && cinfo.Section == knob && (int)cinfo.TimeType == timeType)
                {
                    // Any ban type not listed below falls back to LimitBanClass.
                    Enum_ConflictType conflicType = Enum_ConflictType.LimitBanClass;
                    if (banType == TreeItemType.LimitBanNatualfclass) //自然班条件禁排
                    {
                        conflicType = Enum_ConflictType.LimitBanNatualfclass;//自然班条件禁排
                    }
                    if (banType == TreeItemType.LimitBanTeacher) //老师条件禁排
                    {
                        conflicType = Enum_ConflictType.LimitBanTeacher;//老师条件禁排
                    }
                    if (banType == TreeItemType.LimitBanElctivebatch) //选修课条件禁排
                    {
                        conflicType = Enum_ConflictType.LimitBanElectiveBatch; //选修课条件禁排
                    }
                    if (banType == TreeItemType.LimitBanClass) //班级条件禁排
                    {
                        conflicType = Enum_ConflictType.LimitBanClass;//班级条件禁排
                    }

                    // Returns at the first matching slot, so a course that hits several condition
                    // bans reports only one of them.
                    ConflictInfo copClone = new ConflictInfo();
                    copClone.CourseInfo = cinfo;
                    copClone.CourseName = cinfo.CourseName;
                    copClone.TeachAdminName = cinfo.AdminClassName;
                    copClone.TeachClassName = cinfo.TeachingClassName;
                    copClone.ConflictType = conflicType;
                    copClone.PkConfitionType = PkConditionType.LimitBan;
                    copClone.ConflicReason = "条件禁排";
                    copClone.TagDictionary = tagId;
                    return copClone;
                }

            }
            return null;
        }


        /// <summary>
        /// 检查周历禁排
        /// </summary>
        /// <param name="cinfo"></param>
        /// <returns></returns>
        public ConflictInfo CheckWeekClandarBan(CourseInfo cinfo)
        {
            string m_smid = CommonConst.TermId; //学期

            IEnumerable<PkTeachWeekClandarBan> clandarBanInfos = PkConditionService.Instance.WeekClandarBan;


            // Entries with BAN_TYPE 2 list slots set aside for any-elective courses; every other
            // entry is a plain blocked slot.
            IEnumerable<PkTeachWeekClandarBan> optionClandarBanInfos = clandarBanInfos.Where(c => c.BAN_TYPE == 2);
            IEnumerable<PkTeachWeekClandarBan> clandarBanInfos2 = clandarBanInfos.Where(c => c.BAN_TYPE != 2);



            // With neither kind of entry there is nothing to check against.
            if (clandarBanInfos == null || (optionClandarBanInfos.Count() <= 0 &&
                clandarBanInfos2.Count() <= 0))
            {
                return null;
            }

            //是否存在选修课周历设置
            bool isOptionOk1 = optionClandarBanInfos != null && optionClandarBanInfos.Count() > 0;
            bool isOptionOk2 = clandarBanInfos2.Count() > 0;

            bool isConflict = false;
            string conflictReason = null;

            // Looks for a slot set aside for electives with the same time type, weekday and
            // section as the course.
            bool isOption = cinfo.ELECTIVE_TYPE == ElectiveTypeEnum.ANY_OPTION;
            //是否选修课
            PkTeachWeekClandarBan clandar =
            optionClandarBanInfos.Where(c =>
            c.TIME_TYPE == (int)cinfo.TimeType &&
            c.DAY == cinfo.WeekDay &&
            c.KNOB == cinfo.Section
            ).FirstOrDefault();


            // The elective rule applies only when at least one BAN_TYPE 2 entry exists. An
            // any-elective course placed outside the listed slots conflicts, and a non-elective
            // course inside one conflicts. For example, if elective slots exist only at day 1
            // section 1, an any-elective course at day 3 section 2 gets ",禁排任意选修课！".
            if (isOptionOk1)
            {
                isConflict = false;
                conflictReason = null;
                
                if (isOption && clandar == null)
                {
                    isConflict = true;
                    conflictReason = ",禁排任意选修课！";
                }
                else if (!isOption && clandar != null)
                {
                    isConflict = true;
                    conflictReason = ",只能安排任意选修课！";
                }
            }

          

            // Checked after the elective rule, so a blocked slot replaces any elective reason. The
            // course from the example above, if it also sits on a plain ban at day 3 section 2,
            // ends up with ",周历禁排！".
            if (clandarBanInfos2.Count() > 0)
            {
           
                clandar =
                       clandarBanInfos2.Where(c =>
                          c.TIME_TYPE == (int)cinfo.TimeType &&
                          c.DAY == cinfo.WeekDay &&
                          c.KNOB == cinfo.Section
                       ).FirstOrDefault();
                if (clandar != null)
                {
                    isConflict = true;
                    conflictReason = ",周历禁排！";
                }
            }

          


            // Only one reason text survives, and every week-calendar hit is reported as
            // WeekplanConflict.
            if (isConflict)
            {
                ConflictInfo ci = new ConflictInfo()
                {
                    CourseInfo = cinfo,
                    CourseName = cinfo.CourseName,
                    TeachClassName = cinfo.TeachingClassName,
                    TeachAdminName = cinfo.AdminClassName,
                     ConflictType = Enum_ConflictType.WeekplanConflict,
                    PkConfitionType = PkConditionType.LimitBan,
                    ConflicReason = conflictReason,
                };
                return ci;
            }

            return null;
        }


        /// <summary>
        /// 通过教学进程配置中的禁排选项,查找班级失效禁排
        /// </summary>
        /// <param name="gc"></param>
        /// <returns></returns>
        public ConflictInfo GetTeachingProcessBan(CourseInfo gc)
        {
            // Courses without an administrative class are never affected by teaching-process bans.
            if (string.IsNullOrEmpty(gc.AdminClassId))
            {
                return null;
            }
            List<PkTeachingProcess> tBan = PkConditionService.Instance.TeachingProcessBan;

            // Unlike the other two checks, this one does not look at the course's day, section or
            // time type, so any course of a listed class is flagged.
            foreach (PkTeachingProcess process in tBan)
            {
                // A substring test on the course's AdminClassId string, so the match holds
                // wherever the process's class id appears inside it.
                if (gc.AdminClassId.Contains(process.TEACHING_ADMIN_CLASS_ID))
                {

                    ConflictInfo ci = new ConflictInfo();
                    ci.CourseInfo = gc;
                    ci.CourseName = gc.CourseName;
                    ci.TeachAdminName = gc.AdminClassName;
                    ci.TeachClassName = gc.TeachingClassName;
                    ci.PkConfitionType = PkConditionType.LimitBan;
                    ci.ConflicReason = "教学进程禁排";
                    // Records which administrative class id caused the ban; only the first
                    // matching process is reported.
                    ci.TagDictionary = process.TEACHING_ADMIN_CLASS_ID;
                    return ci;
                }
            }


            // Reached when no teaching-process entry names this course's class.
            return null;
            
        }
        #endregion






    }
}
