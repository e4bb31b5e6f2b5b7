/*
 * Turns course and calendar data into the cells, row headers, column headers and week lists of a
 * timetable grid, and updates those cells when conflict results arrive. The main
 * ToCourseItemEntity builds one cell per weekday and section from a SysWeekCalendar. Each cell
 * gets its courses, limit bans and calendar bans, and IsForbidSchedule and IsOccupy then set its
 * flags. CourseItemEntityRefresh and RefreshConflict later match ReasonInfo records to cells by
 * weekday, in-block section and time type, and mark them invalid, clashing or occupied. ToSection,
 * ToWeekDay and the term-based ToWeekly also write shared values into CommonConst (WeekDays,
 * TotalWeek, CurWeek) as they build headers and week lists.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.IServices;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.Models.View;
using System.Windows;
using System.Collections.ObjectModel;

namespace RenbeZo.ViewModels.Helper
{
    /// <summary>
    /// Stateless helpers. Every method takes its data as arguments, and some of them read or write
    /// CommonConst.
    /// </summary>
    public static class ScheduleHelper
    {
        /// <summary>
        /// Builds LoopDays × SectionCount cells, day by day and section by section within each day.
        /// Each cell holds the courses that fall on its weekday, in-block section and time type,
        /// along with its lock, ban and occupancy state. For example, LoopDays 5 and SectionCount 8
        /// give 40 cells, with ViewSection running 1..8 for each day.
        /// </summary>
        public static IEnumerable<CourseItemEntity> ToCourseItemEntity( IEnumerable<CourseInfo> courses, IEnumerable< SysWeekCalendarBan> wcBans, SysWeekCalendar calendar, string userId, IEnumerable<ScheduleLimitBan> scheduleLimitBans, ViewLevelEnum? viewLevel = null, string objectId = null)
        {
            List<CourseItemEntity> courseItemEntities = new List<CourseItemEntity>();

            // With a view level, only courses that ViewLevelObject matches to objectId reach the
            // grid; without one, every course does.
            var cs = courses.ToList().FindAll( n => { return !viewLevel.HasValue || ViewLevelObject(viewLevel.Value, objectId, n); } );
            
            // Weekdays are 1-based, so WeekDay values on courses and bans must run 1..LoopDays to
            // land in a cell.
            for (int wk = 1; wk < calendar.LoopDays + 1; wk++)
            {

                var temp = cs.ToList().FindAll(n => { return n.WeekDay == wk; });

                for (int i = 1; i < calendar.SectionCount + 1; i++)
                {
                    CourseItemEntity courseItemEntity = new CourseItemEntity();
                    // Converts the grid row i into a section number that restarts in each time
                    // block. With AM 4 and PM 4, row 6 gives Section 2, and row 9 gives Section 1
                    // of the third block.
                    courseItemEntity.Section = i <= calendar.AM ? i : i <= calendar.AM + calendar.PM ? i - calendar.AM : i - calendar.AM - calendar.PM;
                    courseItemEntity.WeekDay = wk;
                    courseItemEntity.ViewSection = i;
                    // Rows up to AM are block A, the next PM rows are block B, and every later row
                    // is block C. Courses and bans are matched on this pair of Section and
                    // TimeType, not on the raw row.
                    courseItemEntity.TimeType = i <= calendar.AM ? TimeTypeEnum.A : i <= calendar.AM + calendar.PM ? TimeTypeEnum.B : TimeTypeEnum.C;

                    //合示禁排的限制班
                    if (scheduleLimitBans != null)
                    {
                        // A limit ban matches when it has the same weekday, applies to the whole
                        // day (SetType 1) or to this section, has ChooseType All and has the same
                        // time type. If several match, only the first one is attached.
                        var limitBan = scheduleLimitBans.Where(n => {
                            if (n.WeekDay == wk)
                                if (n.SetType == 1 || n.Knob == courseItemEntity.Section)
                                    if (n.ChooseType == RestrictedChooseTypeEnum.All)
                                        return n.TimeType == courseItemEntity.TimeType;
                            return false;
                        }).FirstOrDefault();
                        // IsLimitBan must be set before IsForbidSchedule runs further down,
                        // because that method reads it to decide the forbid flag and the reason
                        // text.
                        if (limitBan != null)
                        {
                            courseItemEntity.LimitBan = limitBan;
                            courseItemEntity.IsLimitBan = true;
                            courseItemEntity.NotReason = limitBan.Reason;
                        }
                    }


                    List<CourseInfo> viewCouses = new List<CourseInfo>();
                    // These are the day's courses whose in-block section and time type equal this
                    // cell's; they are the only candidates for the cell.
                    List<CourseInfo> viewTempCouses = temp.ToList().FindAll(n => { return n.Section == courseItemEntity.Section && courseItemEntity.TimeType == n.TimeType; });

                    List<CourseInfo> viewShows = new List<CourseInfo>();
                   
                    // hasmydomain and hasotherdomaindata together decide occupancy in IsOccupy.
                    // otheritem keeps the last other-domain course so the occupant's name can be
                    // shown.
                    bool hasmydomain = false;
                    bool hasotherdomaindata = false;
                    CourseInfo otheritem = null;



                    if (courses != null)
                    {
                        var courseinfottempview = new List<CourseInfo>();
                        foreach (var item in viewTempCouses)
                        {
                            // BS teach classes are skipped here. They still reach the cell through
                            // the following loop, which treats them as the user's own only when
                            // the current user locked them locally.
                            if (item.TeachClassType != TeachClassTypeEnum.BS)
                            {
                                // Only courses with a SubSectionId are checked for domain
                                // membership. A course in the domain is shown first and marks the
                                // cell as the user's own, and a local lock on it sets ViewLock.
                                if (!string.IsNullOrEmpty(item.SubSectionId))
                                {
                                    if (CommonDataHelper.IsInDomain(item.TeachClassId))
                                    {
                                        viewCouses.Add(item);
                                        viewShows.Add(item);
                                        hasmydomain = true;
                                        if (item.LockType == (int)LockTypeEnum.Local)
                                            courseItemEntity.ViewLock = true;
                                    }
                                    courseinfottempview.Add(item);
                                }
                                else
                                {
                                    if (viewLevel.HasValue)
                                        if (!string.IsNullOrEmpty(item.CourseName))
                                            courseinfottempview.Add(item); 
                                }                            
                            }
                        }

                        // Every course not already shown is appended. It
                        // counts as the user's own only when it is locally locked by the current
                        // user; otherwise it marks the cell as holding another domain's data, and
                        // the last such course is kept for the occupant name.
                        foreach (var an in viewTempCouses)
                        {
                            // The Contains check stops a course that the first loop already added
                            // from being counted again as other-domain data.
                            if (!viewShows.Contains(an))
                            {
                                viewShows.Add(an);
                                if (an.LockType == (int)LockTypeEnum.Local && an.ScheduleUserId == CommonConst.UserId)
                                {
                                    courseItemEntity.ViewLock = true;
                                    hasmydomain = true;
                                }
                                else
                                {
                                    hasotherdomaindata = true;
                                    otheritem = an;
                                }
                            }
                        }
                        // Courses is assigned only inside this block, so when courses is null the
                        // cell's Courses is left as the entity created it.
                        courseItemEntity.Courses = viewShows;
                    }
                    // Order matters here. The ban state must be complete before the forbid check,
                    // and viewShows must be complete before the occupancy check.
                    courseItemEntity.IsForbidSchedule = IsForbidSchedule(courseItemEntity, wcBans);
                    IsOccupy(viewShows, userId, courseItemEntity, hasmydomain, hasotherdomaindata, otheritem);


                    courseItemEntities.Add(courseItemEntity);

                }
            }
            return courseItemEntities;
        }

        /// <summary>
        /// Builds an empty grid with the same cell layout and ban flags as the main overload, but
        /// without courses or limit bans. Each cell gets an empty Courses list, so later code can
        /// add to it without a null check.
        /// </summary>
        public static IEnumerable<CourseItemEntity> ToCourseItemEntity(IEnumerable<SysWeekCalendarBan> wcBans, SysWeekCalendar calendar)
        {
            List<CourseItemEntity> courseItemEntities = new List<CourseItemEntity>();

            for (int wk = 1; wk < calendar.LoopDays + 1; wk++)
            {
                for (int i = 1; i < calendar.SectionCount + 1; i++)
                {
                    CourseItemEntity courseItemEntity = new CourseItemEntity();
                    courseItemEntity.Section = i <= calendar.AM ? i : i <= calendar.AM + calendar.PM ? i - calendar.AM : i - calendar.AM - calendar.PM;
                    courseItemEntity.WeekDay = wk;
                    courseItemEntity.ViewSection = i;
                    courseItemEntity.TimeType = i <= calendar.AM ? TimeTypeEnum.A : i <= calendar.AM + calendar.PM ? TimeTypeEnum.B : TimeTypeEnum.C;
                    // No limit ban is attached on this path, so only the calendar bans passed in
                    // can forbid a cell.
                    courseItemEntity.IsForbidSchedule = IsForbidSchedule(courseItemEntity, wcBans);
                    courseItemEntity.Courses = new List<CourseInfo>();
                    courseItemEntities.Add(courseItemEntity);
                }
            }
            return courseItemEntities;
        }
        /// <summary>
        /// Sets lock flags on one cell. If extra courses are supplied, they are appended and the
        /// cell is marked locally locked straight away. Otherwise the lock type of the cell's first
        /// course decides the flag.
        /// </summary>
        public static void IsLock(CourseItemEntity cie, IEnumerable<CourseInfo> courses)
        {

            if (courses != null && courses.Count() > 0)
            {
                cie.ViewLock = true;
                if (cie.Courses == null)
                    cie.Courses = new List<CourseInfo>();
                cie.Courses.AddRange(courses);
                return;
            }

            if (cie == null || cie.Courses == null || cie.Courses.Count == 0) return;
            // The filter accepts every course, since a SubSectionId is either empty or not, so c
            // is simply the first course in the cell.
            CourseInfo c = cie.Courses.Where(n => { return !string.IsNullOrEmpty(n.SubSectionId) || string.IsNullOrEmpty(n.SubSectionId); }).FirstOrDefault();

            // Since && binds tighter than ||, this returns only when c is null, or when c has a
            // SubSectionId and was scheduled by another user. A course without a SubSectionId goes
            // on to the lock switch whoever scheduled it.
            if (c == null || !c.ScheduleUserId.Equals(CommonConst.UserId) && !string.IsNullOrEmpty(c.SubSectionId)) return;

            switch (c.LockType)
            {
                // A local lock sets ViewLock. The Contains guard keeps c from being added a second
                // time, because it was taken from this same list.
                case (int)LockTypeEnum.Local:
                    cie.ViewLock = true;
                    if (cie.Courses == null)
                        cie.Courses = new List<CourseInfo>();
                    if (!cie.Courses.Contains(c))
                        cie.Courses.Add(c);
                    break;

                case (int)LockTypeEnum.Sys:
                    cie.SysLock = true;
                    break;

                default:
                    break;

            }
        }
        /// <summary>
        /// Wraps each course in its own cell, used as a draggable source item rather than a grid
        /// position, so Section and WeekDay are not set. Subsection data for CommonConst.SelectWeek
        /// fills KnobRow and KnobRowNumber when it is found. A null input gives an empty list.
        /// </summary>
        public static IEnumerable<CourseItemEntity> ToCourseItemEntity(IEnumerable<CourseInfo> courses)
        {
            List<CourseItemEntity> itemEntites = new List<CourseItemEntity>();
            if (courses == null)
                return itemEntites;
            foreach (var course in courses)
            {
                CourseItemEntity courseItemEntity = new CourseItemEntity();
                courseItemEntity.Courses = new System.Collections.Generic.List<CourseInfo>();
                courseItemEntity.Courses.Add(course);
                courseItemEntity.CourseId = course.CourseId;
                courseItemEntity.CourseCounts = course.CourseCount;
                var subsection = CommonDataHelper.GetSubsection(course.TeachClassId, CommonConst.SelectWeek);
                if (subsection != null)
                {
                    // int.Parse throws a FormatException if WEEK_HOUR is not an integer string,
                    // and that exception is not caught here.
                    courseItemEntity.KnobRow = int.Parse(subsection.WEEK_HOUR);
                    courseItemEntity.KnobRowNumber = subsection.KNOB_ROW;
                }
                itemEntites.Add(courseItemEntity);
            }
            return itemEntites;
        }
        /// <summary>
        /// Decides whether a cell is closed to scheduling, and fills NotReason with the reason.
        /// Calendar bans match on Section, TimeType and WeekDay. A matching ban forbids the cell
        /// only when its BanType is not Day, and otherwise the limit ban decides.
        /// </summary>
        public static bool IsForbidSchedule(CourseItemEntity cie, IEnumerable<SysWeekCalendarBan> wcBans)
        {

            // With no calendar bans at all, the answer is whatever limit ban the cell carries.
            if (wcBans == null || wcBans.Count() == 0)
            {

                if (cie.IsLimitBan)
                {
                    cie.NotReason = cie.LimitBan.Reason;
                    return true;
                }
                else
                {
                    return false;
                }

            }
            IEnumerable<SysWeekCalendarBan> cbs = wcBans.Where(n => { return n.Section == cie.Section && n.TimeType == cie.TimeType && n.WeekDay == cie.WeekDay; });

            if (cbs != null && cbs.Count() > 0)
            {
                // Only the first matching ban whose type is not Day is used. If every match has
                // type Day, the cell is treated as if no calendar ban matched.
                var wc = cbs.Where(c => { return !c.BanType.Equals(WeekClandarBanType.Day); }).FirstOrDefault();
                if (wc == null)
                {
                    if (cie.IsLimitBan)
                    {
                        cie.NotReason = cie.LimitBan.Reason;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // A forbidding calendar ban joins its remark with the limit-ban reason when
                    // both apply, for example "remark,reason". It then falls through to return
                    // true.
                    cie.NotReason = cie.IsLimitBan ? (wc.Remark + "," + cie.LimitBan.Reason) : wc.Remark;
                }
            }
            else
            {
                // When no calendar ban matches, NotReason is left unchanged. In the main builder
                // it already holds the limit-ban reason set when the ban was attached.
                return cie.IsLimitBan;
            }
            return true;
        }
        /// <summary>
        /// Applies checker results to grid cells. isTesting first clears the previous results. Each
        /// ReasonInfo with IsForbidByKnob is then matched to one cell, which it can mark invalid,
        /// count-mismatched, occupied or clashing. isshow turns on the invalid marking, and
        /// isInvalid stops non-clash reasons from being merged into ClashReason.
        /// </summary>
        public static void CourseItemEntityRefresh(IEnumerable<CourseItemEntity> lists, IEnumerable<ReasonInfo> confilt, bool isshow = false, bool isTesting = false, bool isInvalid = false, bool IsIsDragStart = false, CourseItemEntity dragitemCourse = null)
        {
            try
            {


                // The reset keeps cells that are already clashing or invalid. Their occupancy and
                // clash reasons stay, while CourseIsEquals is cleared on every cell.
                if (isTesting)
                {
                    foreach (var list in lists)
                    {
                        list.CourseIsEquals = false;
                        if (!list.IsInvalid && list.ScheduleResultReasons != null)
                        {
                            list.ScheduleResultReasons.Clear();
                        }
                        if (!list.IsClash && !list.IsInvalid)
                        {
                            list.IsOccupy = false;
                            list.OccupyUserName = null;
                            list.IsClash = false;
                            if (list.ClashReason != null && list.ClashReason.Count() > 0)
                            {
                                list.ClashReason = new List<string>();
                            }
                        }
                    }
                }

                if (confilt != null && confilt.Count() > 0)
                {
                    foreach (var conflict in confilt)
                    {
                        if (conflict.IsForbidByKnob)
                        {
                            // A cell is found by WeekDay, by Section equal to the conflict's Knob,
                            // and by TimeType, the same key the grid builder uses.
                            var lst1 = lists.Where(c => { return c.WeekDay == conflict.WeekDay && c.Section == conflict.Knob && c.TimeType == conflict.TimeType; }).FirstOrDefault();
                            if (lst1 != null)
                            {
                                if (isshow && conflict.Confilicts != null)
                                {
                                    var temp = conflict.Confilicts.Where(c =>
                                    {
                                        // These conflict types mark the cell invalid when isshow
                                        // is set.
                                        return (c.ConflictType.Equals(Enum_ConflictType.ConflictCellSurplus)
                                        || c.ConflictType == Enum_ConflictType.AdminClassSurplus
                                        || c.ConflictType == Enum_ConflictType.FunctionalityClassSurplus
                                        || c.ConflictType == Enum_ConflictType.FunctionalityClassInSpace
                                        || c.ConflictType == Enum_ConflictType.ClassRoomSurplus
                                        || c.ConflictType == Enum_ConflictType.ClassRoomConformity
                                        || c.ConflictType.Equals(Enum_ConflictType.TeacherCourseProblem)
                                        || c.ConflictType.Equals(Enum_ConflictType.CourseCountRoom)
                                        );
                                    });



                                    // A cell without a course skips all remaining handling for
                                    // this conflict, including the count, room and clash checks
                                    // further down.
                                    if (lst1.Courses.FirstOrDefault() == null)
                                        continue;

                                    if (temp != null && temp.Count() > 0)
                                    {


                                        // Reasons are de-duplicated, and each one is stored with
                                        // the prefix "无效：". Adding it only when it is absent keeps
                                        // repeated refreshes from stacking the same line.
                                        var dlistResault = temp.ToList().Select(c => { return c.ConflicReason; }).ToList().Distinct();
                                        lst1.IsInvalid = true;

                                        foreach (var item in dlistResault)
                                        {
                                            if (lst1.ScheduleResultReasons != null)
                                            {
                                                var itemexis = lst1.ScheduleResultReasons.FirstOrDefault(M => M == "无效：" + item);

                                                if (itemexis == null)
                                                {
                                                    lst1.ScheduleResultReasons.Add("无效：" + item);
                                                }
                                            }
                                        }
                                    }
                                }



                                // AdminClassCourseCount conflicts set CourseIsEquals and replace
                                // ClashReason with their reasons. Any non-clash reasons are merged
                                // into that list afterwards.
                                var conflicts = conflict.Confilicts.Where(c => { return c.ConflictType.Equals(Enum_ConflictType.AdminClassCourseCount); }).ToList();
                                if (conflicts != null && conflicts.Count > 0)
                                {
                                    lst1.CourseIsEquals = true;
                                    lst1.ClashReason = conflicts.Select(C => { return C.ConflicReason; }).ToList();
                                }


                                // A classroom conflict always shows the first reason as the
                                // occupant text. The cell is flagged as occupied unless it holds
                                // more than one course and its first course is in the user's
                                // domain.
                                var ocs = conflict.Confilicts.Where(c => { return c.ConflictType.Equals(Enum_ConflictType.ClassRoomConflict); }).ToList();
                                if (ocs != null && ocs.Count > 0)
                                {
                                    //这儿下一个判断 如果这个节课的count数大于1 就表示是平行班级
                                    if (lst1.Courses.Count() > 1)
                                    {
                                        if (CommonDataHelper.IsInDomain(lst1.Courses.First().TeachClassId))
                                        {
                                            lst1.OccupyUserName = ocs.FirstOrDefault().ConflicReason;
                                        }
                                        else
                                        {
                                            lst1.OccupyUserName = ocs.FirstOrDefault().ConflicReason;
                                            lst1.IsOccupy = true;
                                        }
                                    }
                                    else
                                    {
                                        lst1.OccupyUserName = ocs.FirstOrDefault().ConflicReason;
                                        lst1.IsOccupy = true;
                                    }
                                }



                                // Teacher bans, admin-class clashes and teacher conflicts mark the
                                // cell as clashing. Their reasons are appended and the list is
                                // then rebuilt without duplicates, which replaces the list object.
                                var cs = conflict.Confilicts.Where(c => c.ConflictType.Equals(Enum_ConflictType.TeacherBan) || c.ConflictType.Equals(Enum_ConflictType.AdminClassClash) || c.ConflictType.Equals(Enum_ConflictType.TeacherConflict)).ToList();
                                if (cs != null && cs.Count > 0)
                                {
                                    lst1.IsClash = true;
                                    lst1.ScheduleResultReasons.AddRange(cs.Select
                                        (n => { return n.ConflicReason; }).ToList());
                                    List<string> l = lst1.ScheduleResultReasons.Distinct().ToList();
                                    lst1.ScheduleResultReasons = l;
                                }
                                else
                                {
                                    // Without a clash, the conflict's general reasons are merged
                                    // into ClashReason without duplicates. If either list is null,
                                    // ClashReason becomes the conflict's own list object, so both
                                    // share that list.
                                    if (!isInvalid)
                                    {

                                        if (lst1.ClashReason != null && conflict.Reasons != null)
                                        {
                                            conflict.Reasons.ForEach(n =>
                                            {
                                                if (!lst1.ClashReason.Contains(n))
                                                {
                                                    lst1.ClashReason.Add(n);
                                                }
                                            });
                                        }
                                        else
                                        {
                                            lst1.ClashReason = conflict.Reasons;
                                        }
                                    }
                                }

                            }
                        }
                        else
                        {
                            // A conflict that is not tied to a section gives its reason list to
                            // every cell, and the break stops processing of all later conflicts.
                            foreach (var lst in lists)
                            {
                                lst.ClashReason = conflict.Reasons;
                            }
                            break;
                        }
                    }
                }
            }
            catch (Exception tx)
            {
                // The exception is logged and then rethrown, so callers still see the failure.
                Log.SaveAs(typeof(ScheduleHelper), "检测课程的可排性方法异常！" + tx.Message);
                throw;
            }
        }
        /// <summary>
        /// Marks the cell matched by each ReasonInfo as clashing, then does the same for its
        /// courses and their nested CouserInfos. Reasons are appended without de-duplication, so
        /// calling this twice with the same input lists each reason twice. A null confilt changes
        /// nothing.
        /// </summary>
        public static void RefreshConflict( IEnumerable<CourseItemEntity> lists, IEnumerable<ReasonInfo> confilt)
        {
            if (confilt == null)
                return;
            foreach (var item in confilt)
            {
                var lst1 = lists.Where(c => { return c.WeekDay == item.WeekDay && c.Section == item.Knob && c.TimeType == item.TimeType; }).FirstOrDefault();
                if (lst1 != null)
                {

                    lst1.IsClash = true;
                    if (lst1.Courses != null)
                    {
                        foreach (var n in lst1.Courses)
                        {
                            n.IsClash = true;

                            if (n.CouserInfos != null)
                            {
                                foreach (var j in n.CouserInfos)
                                {
                                    j.IsClash = true;
                                }
                            }

                        }

                    }

                    foreach (var str in item.Reasons)
                    {
                        lst1.ScheduleResultReasons.Add(str);
                    }

                }
            }
        }
        /// <summary>
        /// Returns true as soon as any conflict's course lists objectId among its ObjectIds.
        /// Conflicts with no course or no ObjectIds are skipped, and a null or empty list gives
        /// false.
        /// </summary>
        public static bool IsExists(string objectId, List<ConflictInfo> conflicts)
        {
            if (conflicts == null || conflicts.Count == 0) return false;
            foreach (var conflict in conflicts)
            {
                if (conflict.CourseInfo != null)
                {
                    if (conflict.CourseInfo.ObjectIds != null)
                    {
                        if (conflict.CourseInfo.ObjectIds.Contains(objectId))
                        {
                            return true;
                        }
                    }
                }

            }
            return false;
        }
        /// <summary>
        /// Returns true only when the cell's first course has both a CourseId and a SubSectionId,
        /// and at least one calendar ban matches the cell's Section, TimeType and WeekDay. Unlike
        /// IsForbidSchedule, the ban type is not checked.
        /// </summary>
        public static bool IsIsInvalid(CourseItemEntity cie, IEnumerable<SysWeekCalendarBan> wcBans)
        {
            if (cie.Courses == null || cie.Courses.Count == 0 || string.IsNullOrEmpty(cie.Courses.FirstOrDefault().CourseId) || (string.IsNullOrEmpty( cie.Courses.FirstOrDefault().SubSectionId))) return false;

            if (wcBans == null || wcBans.Count() == 0)
            {
                return false;
            }
            if (wcBans != null && wcBans.Count() > 0)
            {
                var wc = wcBans.Where(n => { return n.Section == cie.Section && n.TimeType == cie.TimeType && n.WeekDay == cie.WeekDay; }).FirstOrDefault();
                if (wc == null)
                {
                    return false;
                }
            }
            return true;
            }
       
        /// <summary>
        /// Flags a cell as taken by another scheduler. This happens only when it holds other-domain
        /// data and none of the user's own. Mine only, both, or neither leave IsOccupy as it was,
        /// because nothing here sets it back to false.
        /// </summary>
        public static void IsOccupy(IEnumerable<CourseInfo> courses, string userId, CourseItemEntity cie, bool hasmydomain, bool hasotherdomaindata, CourseInfo otherdomaincourse)
        {

            if (!(hasmydomain && hasotherdomaindata))
            {

                if (hasotherdomaindata)
                {
                  
                    cie.IsOccupy = true;
                    try
                    {

                        // The occupant name comes from ScheduleUserName, then from a lookup by
                        // ScheduleUserId, and otherwise stays empty, so the message is built even
                        // when no name is found.
                        var templateString = "排课老师：{0},已占用此节";
                        var teaName = "";
                        if (otherdomaincourse != null)
                        {
                            if (!string.IsNullOrEmpty(otherdomaincourse.ScheduleUserName))
                            {
                                teaName = otherdomaincourse.ScheduleUserName;
                            }
                            else if (!string.IsNullOrEmpty(otherdomaincourse.ScheduleUserId))
                            {
                                teaName = CommonDataHelper.GetTeacherName(otherdomaincourse.ScheduleUserId);
                            }
                        }

                        cie.OccupyUserName = string.Format(templateString, teaName);
                    }
                    catch (Exception tx)
                    {
                        // Any failure while building the name is written to the console and not
                        // rethrown. IsOccupy stays true, but OccupyUserName may be left unset.
                        Console.WriteLine("#545#" + tx.ToString());
                    }



                }
            }
        }
        /// <summary>
        /// Decides whether a course belongs to the viewed object by checking the ID field that goes
        /// with the view level. Any level not listed returns false, so filtering by such a level
        /// removes every course.
        /// </summary>
        public static bool ViewLevelObject(ViewLevelEnum viewLevel, string objectId, CourseInfo courseInfo)
        {
            switch (viewLevel)
            {
                case ViewLevelEnum.ClassGroup:
                    return courseInfo.AdminClassIds.Contains(objectId);
                case ViewLevelEnum.Room:
                    return courseInfo.ClassRoomId.Contains(objectId);
                case ViewLevelEnum.Teacher:
                    return courseInfo.TeacherId.Contains(objectId);
                case ViewLevelEnum.TeachClass:
                    return courseInfo.TeachClassIds.Contains(objectId);
                default:
                    return false;
            }
        }
        /// <summary>
        /// True when any of the given IDs is among the course's ObjectIds. The result comes only
        /// from that overlap of IDs.
        /// </summary>
        public static bool ViewLevelObjects(ViewLevelEnum viewLevel, List<string> objectIds, CourseInfo courseInfo)
        {
            if (objectIds.Intersect(courseInfo.ObjectIds).Count() > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Puts the course grid together with row and column headers built from the same calendar.
        /// Building the column headers also replaces CommonConst.WeekDays.
        /// </summary>
        public static CellObject ToCellObject(CourseEntity courseEntity, SysWeekCalendar calendar)
        {
            return new CellObject()
            {
                CourseSource = courseEntity,
                Sections = ToSection(calendar),
                WeekDetails = ToWeekDay(calendar)
            };
        }
        /// <summary>
        /// Carries the grid size from the calendar, so Items is expected to hold SectionCount ×
        /// LoopDays cells in the main builder's order.
        /// </summary>
        public static CourseEntity ToCourseEntity(IEnumerable<CourseItemEntity> course, SysWeekCalendar calendar)
        {
            return new CourseEntity
            {
                DaySectionCount = calendar.SectionCount,
                Items = course,
                WeekDayCount = calendar.LoopDays
            };
        }
        /// <summary>
        /// Builds row headers in three blocks, AM, PM and Night, and numbering restarts in each
        /// block. For example, AM 4, PM 3 and Night 2 give 9 rows labelled 1–4, 1–3 and 1–2.
        /// SysKnob holds the size of the row's block.
        /// </summary>
        public static ObservableCollection<SectionInfo> ToSection(SysWeekCalendar calendar)
        {
            ObservableCollection<SectionInfo> sections = new ObservableCollection<SectionInfo>();
            for (int i = 1; i < calendar.AM + 1; i++)
            {
                SectionInfo section = new SectionInfo();
                section.DisplayName = string.Format("第{0}节", DigitToChnHelper.Default.Convert(i.ToString(), false));
                section.ShortFor = DigitToChnHelper.Default.Convert(i.ToString(), false);
                section.BorderThickness = new Thickness(0, 0, 1, 1);
                section.TimeType = TimeTypeEnum.A;
                section.SysKnob = calendar.AM;
                section.SectionHeight = CommonConst.SectionMinHeight;
                // Only the first row of each block shows the time-type label, so the label appears
                // once per block.
                if (i == 1)
                {
                    section.ShowTimeType = true;
                }
                sections.Add(section);
            }
            for (int i = calendar.AM + 1; i < calendar.AM + calendar.PM + 1; i++)
            {
                SectionInfo section = new SectionInfo();
                section.DisplayName = string.Format("第{0}节", DigitToChnHelper.Default.Convert((i - calendar.AM).ToString(), false));
                section.ShortFor = DigitToChnHelper.Default.Convert((i - calendar.AM).ToString(), false);
                section.TimeType = TimeTypeEnum.B;
                section.SysKnob = calendar.PM;
                section.BorderThickness = new Thickness(0, 0, 1, 1);
                section.SectionHeight = CommonConst.SectionMinHeight;
                if (i == calendar.AM + 1)
                {
                    section.ShowTimeType = true;
                }
                sections.Add(section);
            }
            for (int i = calendar.AM + calendar.PM + 1; i < calendar.AM + calendar.PM + calendar.Night + 1; i++)
            {
                SectionInfo section = new SectionInfo();
                section.DisplayName = string.Format("第{0}节", DigitToChnHelper.Default.Convert((i - calendar.AM - calendar.PM).ToString(), false));
                section.ShortFor = DigitToChnHelper.Default.Convert((i - calendar.AM - calendar.PM).ToString(), false);
                section.TimeType = TimeTypeEnum.C;
                section.SysKnob = calendar.Night;
                section.BorderThickness = new Thickness(0, 0, 1, 1);
                section.SectionHeight = CommonConst.SectionMinHeight;
                if (i == calendar.AM + calendar.PM + 1)
                {
                    section.ShowTimeType = true;
                }
                sections.Add(section);
            }
            // The last row loses its bottom border so the grid does not end in a double line. An
            // all-zero calendar gives an empty list.
            if (sections.LastOrDefault() != null)
            {
                sections.LastOrDefault().BorderThickness = new Thickness(0, 0, 1, 0);
            }
            return sections;
        }
        /// <summary>
        /// Builds one column header per loop day. With at most 7 days, day 7 gets its own label;
        /// longer cycles use the "大周" form for every day. The day-number-to-label map is stored in
        /// CommonConst.WeekDays for other code to look up.
        /// </summary>
        public static ObservableCollection<WeekDetail> ToWeekDay(SysWeekCalendar calendar)
        {
            ObservableCollection<WeekDetail> weekDays = new ObservableCollection<WeekDetail>();
            Dictionary<int, string> weekDic = new Dictionary<int, string>();

            for (int i = 1; i < calendar.LoopDays + 1; i++)
            {
                WeekDetail weekDay = new WeekDetail();
                if (calendar.LoopDays <= 7)
                {
                    weekDay.DisplayName = i == 7 ? "周日" : string.Format("周{0}", DigitToChnHelper.Default.Convert(i.ToString(), false));
                }
                else
                {
                    weekDay.DisplayName = string.Format("大周{0}", DigitToChnHelper.Default.Convert(i.ToString(), false));
                }
                weekDay.ShortFor = DigitToChnHelper.Default.Convert(i.ToString(), false);
                weekDay.WeekDay = i;
                weekDay.BorderThickness = new Thickness(0, 0, 1, 0);
                // Dictionary.Add would throw on a repeated key, but i is unique in each pass.
                weekDic.Add(i, weekDay.DisplayName);
                weekDays.Add(weekDay);
            }
            // 保存当前的星期几的序号信息
            CommonConst.WeekDays = weekDic;

            // The last column gets no border at all, which closes the header row on the right.
            if (weekDays.LastOrDefault() != null)
            {
                weekDays.LastOrDefault().BorderThickness = new Thickness(0);
            }
            return weekDays;
        }
        /// <summary>
        /// 周次列表
        /// </summary>
        /// <returns></returns>
        public static ObservableCollection<WeeklyInfo> ToWeekly(int weekCount)
        {
            // Weeks are numbered from 1 to weekCount, and zero or a negative count gives an empty
            // list.
            ObservableCollection<WeeklyInfo> weeklies = new ObservableCollection<WeeklyInfo>();
            if (weekCount > 0)
            {
                for (int i = 1; i <= weekCount; i++)
                {
                    WeeklyInfo weeklyInfo = new WeeklyInfo()
                    {
                        KeyId = i,
                        DisplayName = string.Format("第{0}周", i)
                    };
                    weeklies.Add(weeklyInfo);
                }
            }
            return weeklies;
        }

        /// <summary>
        /// Starts with a select-all entry with KeyId 0, then lists the weeks kept by the filter.
        /// For example, weekCount 5 with Odd gives keys 0, 1, 3 and 5, and any type other than Odd
        /// or Even keeps every week. A count of zero gives an empty list, with no select-all entry.
        /// </summary>
        public static ObservableCollection<WeeklyInfo> ToWeekly(int weekCount, WeekSelectType type)
        {
            ObservableCollection<WeeklyInfo> weeklies = new ObservableCollection<WeeklyInfo>();
            if (weekCount > 0)
            {
                WeeklyInfo weeklyInfo = new WeeklyInfo() {
                    KeyId = 0,
                    DisplayName = "全选",
                    IsAllCheck = true
                };
                weeklies.Add(weeklyInfo);
                for (int i = 1; i <= weekCount; i++)
                {
                   
                    if (type==WeekSelectType.Odd)
                    {
                        if (i % 2 == 0 ) continue;
                    }
                    else if (type == WeekSelectType.Even)
                    {
                        if (i % 2 != 0) continue;
                    }
                    weeklyInfo = new WeeklyInfo()
                    {
                        KeyId = i,
                        DisplayName = string.Format("{0}周", i)
                    };
                    weeklies.Add(weeklyInfo);
                }
            }
            return weeklies;
        }
        /// <summary>
        /// 获取周次列表
        /// </summary>
        /// <param name="term"></param>
        /// <param name="calendar"></param>
        /// <returns></returns>
        public static ObservableCollection<WeeklyInfo> ToWeekly(IEnumerable<SysActivityWeek> activities, TermInfo term, SysWeekCalendar calendar, IEnumerable<WeekCourse> weekCourses = null)
        {

            // Builds the week list for a term and updates CommonConst.TotalWeek and
            // CommonConst.CurWeek. Each week is tagged with its activity, whether it has passed,
            // and whether any weekly course includes it.
            ObservableCollection<WeeklyInfo> weeks = new ObservableCollection<WeeklyInfo>();
            if (calendar == null) return weeks;
            if (calendar.LoopDays == 0) return weeks;
            double totalDays = (term.M_TeachingPeriodEndDate - term.M_TeachingPeriodBeginDate).TotalDays;
            // The week count rounds up over the teaching period, so a partial cycle still counts.
            // For example, 130 days with LoopDays 7 gives 18.57, which becomes 19 weeks.
            int weekCount = (int)Math.Ceiling(totalDays / calendar.LoopDays);
            CommonConst.TotalWeek = weekCount;
            for (int i = 1; i < weekCount + 1; i++)
            {
                WeeklyInfo weekly = new WeeklyInfo();
                weekly.DisplayName = string.Format("{0}周", i);
                weekly.KeyId = i;
                if (activities != null)
                {
                    if (activities.Count() != 0)
                    {
                        var ats = activities.Where(n => {
                            return n.Week == i;
                        });
                        if (ats.Count() != 0)
                        {
                            // When several activities share a week number, only the first one
                            // found is shown for that week.
                            var activ = activities.Where(n => {
                                return n.Week == i;
                            }).FirstOrDefault();
                            weekly.ActivityName = activ.Name;
                            weekly.IsActivity = true;
                            weekly.ActivityIco = activ.Ico;
                            weekly.IsActivitySchedule = activ.IsSchedul;
                            weekly.IsSchedule = activ.IsSchedul;
                            weekly.IsActivitySchedule = activ.IsSchedul;
                        }
                    }
                }
                // IsThisWeek is true once the week has already passed, so it is false for the
                // current week and for all later weeks.
                weekly.IsThisWeek = IsExpire(i, term.M_TeachingPeriodBeginDate, calendar.LoopDays);
                if (weekCourses != null)
                {
                    if (weekCourses.Count() > 0)
                    {
                        if (weekCourses.Where(n => {
                            return n.Weeks.Contains(i);
                        }).FirstOrDefault() != null)
                        {
                            weekly.IsWeekCourse = true;
                        }
                    }
                }

                

                weeks.Add(weekly);  
            }        

            //设置当前周次
            if (term.M_TeachingPeriodBeginDate <= CommonConst.DtTimeNow)
            {
                // The current week is the first week that has not passed. If every week has
                // passed, CurWeek keeps its previous value; before the term starts it is set to 0.
                var notExpireWeeks = weeks.Where(n => { return !n.IsThisWeek; });
                if (notExpireWeeks.Count() > 0)
                {
                    var thisWeek = notExpireWeeks.FirstOrDefault();
                    if (thisWeek != null)
                    {
                        thisWeek.IsCurrentWeek = true;
                        CommonConst.CurWeek = thisWeek.KeyId;
                    }
                }
            }
            else
            {
                CommonConst.CurWeek = 0;
            }
            return weeks;
        }
        /// <summary>
        /// Returns true once more whole days have passed since startTime than the week's last day
        /// index. For example, week 2 with loopDays 7 gives 13, so elapsed days 0–13 return false
        /// and day 14 returns true. A date before startTime gives a negative count and returns
        /// false.
        /// </summary>
        public static bool IsExpire(int week, DateTime startTime, int loopDays)
        {
            int remainder = (week * loopDays) - 1;
            if ((CommonConst.DtTimeNow - startTime).Days <= remainder)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Collects the ObjectIds of every course in every cell into one list. Duplicates are kept
        /// and cells without courses add nothing.
        /// </summary>
        public static List<string> ToObjectIds(IEnumerable<CourseItemEntity> cies)
        {
            List<string> objectIds = new List<string>();
            foreach (var cie in cies)
            {
                if (cie.Courses != null && cie.Courses.Count > 0)
                {
                    cie.Courses.ForEach(n =>
                    {
                        if (n.ObjectIds != null)
                        {
                            objectIds.AddRange(n.ObjectIds);
                        }
                    });
                }
            }
            return objectIds;
        }

        public static void SetLimitBan(IEnumerable<CourseItemEntity> cies, List<ScheduleLimitBan> bans)
        {
        }
    }
}
