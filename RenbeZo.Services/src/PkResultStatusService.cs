/*
 * Works out which admin classes, rooms, teachers or teach classes of the schedule tree match a
 * status filter: elective type, fully scheduled, fully scheduled among electives, still short, or
 * short among electives. Search is the entry point. It dispatches on status and level and reads
 * subsections, teach classes and lookup tables from CommonDataHelper, and the current week from
 * CommonConst. SearchSubsectionUn counts placed lessons per subsection for each remaining week and
 * returns the subsections that fall short of what CalcWeekHoure2 requires. GetScheduleComplete
 * takes the complement: it lists the candidates that no short subsection maps to. Small extension
 * helpers map one subsection to its ids at each level.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.ServiceClient;

#endregion

namespace RenbeZo.Services
{
   /// <summary>
   /// Apart from one static DAO field, no state is kept here. Every method reads the shared static
   /// data in CommonDataHelper and CommonConst, so results follow whatever data is loaded there at
   /// call time.
   /// </summary>
   public static  class PkResultStatusService
    {
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="level">级别</param>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public static List<string> Search(ViewLevelEnum level, TreeItemState status, TreeItemState teahtype = TreeItemState.Type_None)
        {
            // teahtype narrows teach classes by TEACH_TYPE. For the elective statuses it filters
            // at every level; for the other statuses it only reaches the TeachClass mapping. A
            // status and level pair that no case handles returns an empty list.
            List<string> ids = new List<string>();
            // The class level needs ClassMiddle, and so do the helpers that map subsections to
            // admin classes. Return empty early when it is missing.
            if (level == ViewLevelEnum.Class) //班级级别
            {
                if (CommonDataHelper.ClassMiddle == null)
                {
                    return ids;
                }
            }
            // Elective statuses are handled first and return straight away. Every other status
            // falls through to the second switch and the final Distinct.
            switch (status)
            {
                case TreeItemState.ElectivesNo:
                case TreeItemState.ElectivesYes:
                case TreeItemState.ElectivesNill:
                    {
                        // The elective states map to ELECTIVE_TYPE values: Yes is 3, No is 1 and
                        // Nill is 2. These results are returned without de-duplication.
                        switch (status)
                        {
                            case TreeItemState.ElectivesYes:
                                ids = GetTreeIdsByElectiveType(level, 3, teahtype);
                                break;
                            case TreeItemState.ElectivesNo:
                                ids = GetTreeIdsByElectiveType(level, 1, teahtype);
                                break;
                            case TreeItemState.ElectivesNill:
                                ids = GetTreeIdsByElectiveType(level, 2, teahtype);
                                break;
                            default:
                                Log.SaveAs(typeof(PkResultStatusService), "【程序判断异常】方法命：Search，行：45!");
                                break;
                        }
                        return ids;
                    }
                default:
                    break;
            }

            // Only the ScheduleCompleteNo and ScheduleCompleteOver cases fill subSections.
            List<PkSubsection> subSections = new List<PkSubsection>();
            switch (status)
            {
                // All is handled only at the TeachClass level, where it lists the teach class of
                // every subsection that is set up and passes the teach-type filter through. Other
                // levels leave the list empty.
                case TreeItemState.All://全部
                    switch (level)
                    {
                        case ViewLevelEnum.TeachClass:
                            var sections = PkConditionService.Instance.PkSubsection;
                            foreach (var item in sections)
                            {
                                if (!CommonDataHelper.allUnSettingTeachClassIds.Contains(item.PK_TEACH_CLASS_ID))
                                {
                                    ids.AddRange(item.GetObjectIds(level, teahtype));
                                }
                            }
                            break;
                    }
                    break;
                // Each level is computed only when its lookup table is loaded and non-empty.
                // Otherwise the list stays empty.
                case TreeItemState.ScheduleComplete: //已完成
                    switch (level)
                    {
                        case ViewLevelEnum.Class:
                            // The null test repeats the early check at the top, but an empty
                            // ClassMiddle still leaves the list empty here.
                            if (CommonDataHelper.ClassMiddle != null && CommonDataHelper.ClassMiddle.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.Class);
                            }
                            break;
                        case ViewLevelEnum.ClassRoom:
                            if (CommonDataHelper.DicClassRoom != null && CommonDataHelper.DicClassRoom.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.ClassRoom);
                            }
                            break;
                        case ViewLevelEnum.Teacher:
                            if (CommonDataHelper.DicTeachers != null && CommonDataHelper.DicTeachers.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.Teacher);
                            }
                            break;
                        case ViewLevelEnum.TeachClass:
                            // The TeachClass level checks DicTeachers, but GetScheduleComplete
                            // reads DicTeachClass.
                            if (CommonDataHelper.DicTeachers != null && CommonDataHelper.DicTeachers.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.TeachClass, false, teahtype);
                            }
                            break;
                    }
                    break;
                // The elective variant covers only Class, ClassRoom and Teacher, so the TeachClass
                // level yields an empty list.
                case TreeItemState.ScheduleCompleteYes: //选修排课已完成
                    switch (level)
                    {
                        case ViewLevelEnum.Class:
                            if (CommonDataHelper.ClassMiddle != null && CommonDataHelper.ClassMiddle.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.Class, true);
                            }
                            break;
                        case ViewLevelEnum.ClassRoom:
                            if (CommonDataHelper.DicClassRoom != null && CommonDataHelper.DicClassRoom.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.ClassRoom, true);
                            }
                            break;
                        case ViewLevelEnum.Teacher:
                            if (CommonDataHelper.DicTeachers != null && CommonDataHelper.DicTeachers.Count > 0)
                            {
                                ids = GetScheduleComplete(ViewLevelEnum.Teacher, true);
                            }
                            break;
                    }
                    break;
                // An object is listed as soon as one of its subsections is short in any remaining
                // week, even if its other subsections are complete.
                case TreeItemState.ScheduleCompleteNo:
                    subSections = SearchSubsectionUn();
                    foreach (var item in subSections)
                    {
                        ids.AddRange(item.GetObjectIds(level, teahtype));
                    }
                    break;
                // Passing true keeps only short subsections whose teach class has ELECTIVE_TYPE 3.
                case TreeItemState.ScheduleCompleteOver:
                    subSections = SearchSubsectionUn(true);
                    foreach (var item in subSections)
                    {
                        // The teach type filter is not passed here, so all teach classes are
                        // included.
                        ids.AddRange(item.GetObjectIds(level));
                    }
                    break;
            }
            // Subsections shared by several objects, and the repeated entries from
            // SearchSubsectionUn, give duplicate ids.
            return ids.Distinct().ToList();
        }
        /// <summary>
        /// Finds objects that do not appear in any short subsection. Without isElectives, the
        /// candidates are all known classes, rooms or teachers. With isElectives, the candidates
        /// come only from ELECTIVE_TYPE 3 subsections that still run after the current week. The
        /// TeachClass level ignores isElectives.
        /// </summary>
        private static List<string> GetScheduleComplete(ViewLevelEnum level, bool isElectives = false, TreeItemState teahtype = TreeItemState.Type_None)
        {
            // Complete here means open (IS_CLOSE not "1") and fully set up (IS_SETTING_OVER "1"),
            // the same filter SearchSubsectionUn starts from. Only the elective branches below
            // read this list.
            List<PkSubsection> completeSubsections = CommonDataHelper.Subsections.Where(n => n.IS_CLOSE != "1" && n.IS_SETTING_OVER == "1").ToList();
            // The same isElectives flag is passed on. In the elective branches, only short
            // elective subsections therefore exclude a candidate.
            List<PkSubsection> unSubsections = SearchSubsectionUn(isElectives);
            List<string> objectIds = new List<string>();
            switch (level)
            {
                case ViewLevelEnum.Class:
                    if (CommonDataHelper.ClassMiddle != null)
                    {
                        // Used as a set of admin class ids that have at least one short
                        // subsection. The values are always null.
                        Dictionary<string, string> unAdminClassIds = new Dictionary<string, string>();
                        foreach (PkSubsection item in unSubsections)
                        {
                            var ids2 = GetAdminClassIds(item);
                            ids2.ForEach(n =>
                            {
                                if (!unAdminClassIds.ContainsKey(n))
                                {
                                    unAdminClassIds.Add(n, null);
                                }
                            });
                        }
                        // Non-elective: every admin class row in ClassMiddle is a candidate. A
                        // class that appears in several rows can be added more than once.
                        if (!isElectives)
                        {
                            foreach (var item in CommonDataHelper.ClassMiddle)
                            {
                                if (!unAdminClassIds.ContainsKey(item.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID))
                                {
                                    objectIds.Add(item.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID);
                                }
                            }
                        }
                        else //选修
                        {
                            List<string> adminClassIds = new List<string>();
                            foreach (PkSubsection item in completeSubsections)
                            {
                                // Only subsections that end after the current week count, the same
                                // cut-off SearchSubsectionUn uses. An admin class whose electives
                                // have all ended is not listed.
                                if (item.WEEK_END > CommonConst.CurWeek)
                                {
                                    var teachClass = CommonDataHelper.GetTeachClass(item.PK_TEACH_CLASS_ID);
                                    if (teachClass != null && teachClass.ELECTIVE_TYPE == 3)
                                    {
                                        adminClassIds.AddRange(GetAdminClassIds(item));
                                    }
                                }
                            }
                            // adminClassIds may hold repeats. The result is made distinct in
                            // Search.
                            adminClassIds.ForEach(n =>
                            {
                                if (!unAdminClassIds.ContainsKey(n))
                                {
                                    objectIds.Add(n);
                                }
                            });
                        }
                    }
                    break;
                case ViewLevelEnum.ClassRoom:
                    if (CommonDataHelper.DicClassRoom != null)
                    {
                        // Short rooms come from each subsection's room string through
                        // GetObjectIds. The candidates are the DicClassRoom keys.
                        Dictionary<string, string> unClassRooms = new Dictionary<string, string>();
                        foreach (PkSubsection item in unSubsections)
                        {
                            GetObjectIds(item, ViewLevelEnum.ClassRoom).ForEach(n =>
                            {
                                if (!unClassRooms.ContainsKey(n))
                                {
                                    unClassRooms.Add(n, null);
                                }
                            });
                        }
                        if (!isElectives)
                        {
                            // Every DicClassRoom key not used by a short subsection is listed,
                            // including rooms that no subsection uses at all.
                            foreach (var item in CommonDataHelper.DicClassRoom)
                            {
                                if (!unClassRooms.ContainsKey(item.Key))
                                {
                                    objectIds.Add(item.Key);
                                }
                            }
                        }
                        else //选修
                        {
                            List<string> ClassRoomIds = new List<string>();
                            foreach (PkSubsection item in completeSubsections)
                            {
                                if (item.WEEK_END > CommonConst.CurWeek)
                                {
                                    var teachClass = CommonDataHelper.GetTeachClass(item.PK_TEACH_CLASS_ID);
                                    if (teachClass != null && teachClass.ELECTIVE_TYPE == 3)
                                    {
                                        ClassRoomIds.AddRange(item.GetObjectIds(ViewLevelEnum.ClassRoom));
                                    }
                                }
                            }
                            ClassRoomIds.ForEach(n =>
                            {
                                if (!unClassRooms.ContainsKey(n))
                                {
                                    objectIds.Add(n);
                                }
                            });
                        }
                    }
                    break;
                case ViewLevelEnum.Teacher:
                    if (CommonDataHelper.DicTeachers != null)
                    {
                        // A teacher named as either assistant or main teacher on a short
                        // subsection counts as short.
                        Dictionary<string, string> unTeacher = new Dictionary<string, string>();
                        foreach (PkSubsection item in unSubsections)
                        {
                            GetTeacherIds(item).ForEach(n =>
                            {
                                if (!unTeacher.ContainsKey(n))
                                {
                                    unTeacher.Add(n, null);
                                }
                            });
                        }
                        if (!isElectives)
                        {
                            // Teachers with no subsection at all are listed as complete as well.
                            foreach (var item in CommonDataHelper.DicTeachers)
                            {
                                if (!unTeacher.ContainsKey(item.Key))
                                {
                                    objectIds.Add(item.Key);
                                }
                            }
                        }
                        else //选修
                        {
                            List<string> teacherIds = new List<string>();
                            foreach (PkSubsection item in completeSubsections)
                            {
                                if (item.WEEK_END > CommonConst.CurWeek)
                                {
                                    var teachClass = CommonDataHelper.GetTeachClass(item.PK_TEACH_CLASS_ID);
                                    if (teachClass != null && teachClass.ELECTIVE_TYPE == 3)
                                    {
                                        teacherIds.AddRange(item.GetTeacherIds());
                                    }
                                }
                            }
                            teacherIds.ForEach(n =>
                            {
                                if (!unTeacher.ContainsKey(n))
                                {
                                    objectIds.Add(n);
                                }
                            });
                        }
                    }
                    break;
                case ViewLevelEnum.TeachClass:
                    // isElectives plays no part at this level. teahtype only affects which short
                    // teach class ids are collected.
                    if (CommonDataHelper.DicTeachClass != null)
                    {
                        Dictionary<string, string> Ids = new Dictionary<string, string>();
                        foreach (PkSubsection item in unSubsections)
                        {
                            GetTeachClassIds(item, teahtype).ForEach(n =>
                            {
                                if (!Ids.ContainsKey(n))
                                {
                                    Ids.Add(n, null);
                                }
                            });
                        }
                        // Every teach class in DicTeachClass counts as complete unless it has a
                        // short subsection. This includes teach classes that are not set up,
                        // because GetTeachClassIds returns nothing for them.
                        foreach (var item in CommonDataHelper.DicTeachClass)
                        {
                            if (!Ids.ContainsKey(item.Key))
                            {
                                objectIds.Add(item.Key);
                            }
                        }
                    }
                    break;

            }
            return objectIds;
        }
        private static ServiceMiddleCourseGridDao daoServiceMiddleCourseGrid = new ServiceMiddleCourseGridDao();
        /// <summary>
        /// Maps one subsection to the ids it occupies at the given level. An unhandled level gives
        /// an empty list, and teachtype matters only at the TeachClass level.
        /// </summary>
        private static List<string> GetObjectIds(this PkSubsection sub, ViewLevelEnum level, TreeItemState teachtype = TreeItemState.Type_None)
        {
            List<string> ObjectIds = new List<string>();
            switch (level)
            {
                case ViewLevelEnum.Class:
                    // Admin class ids come from the ClassMiddle rows that share the subsection's
                    // teach class.
                    ObjectIds = sub.GetAdminClassIds();
                    break;
                case ViewLevelEnum.ClassRoom:
                    // Room ids are stored as a comma-separated string.
                    ObjectIds = sub.CLASS_ROOM_ID_STR.SpliteData();
                    break;
                case ViewLevelEnum.Teacher:
                    ObjectIds = sub.GetTeacherIds();
                    break;
                case ViewLevelEnum.TeachClass:
                    ObjectIds = sub.GetTeachClassIds(teachtype);
                    break;
            }
            return ObjectIds;
        }
        /// <summary>
        /// ClassMiddle must be loaded before this runs; Search returns early for the Class level
        /// when it is not. The result repeats an admin class if several ClassMiddle rows link it to
        /// the same teach class.
        /// </summary>
        private static List<string> GetAdminClassIds(this PkSubsection sub)
        {
            List<string> adminClassIds = new List<string>();
            List<string> ids2 = CommonDataHelper.ClassMiddle.Where(n => n.PK_TEACH_CLASS_ID == sub.PK_TEACH_CLASS_ID).Select(n => n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
            if (ids2 != null)
            {
                adminClassIds.AddRange(ids2);
            }
            return adminClassIds;
        }
        /// <summary>
        /// Returns an empty list for teach classes that are not set up. Radio2 keeps TEACH_TYPE 1
        /// and Radio1 keeps TEACH_TYPE 2. Any other filter keeps everything.
        /// </summary>
        private static List<string> GetTeachClassIds(this PkSubsection sub, TreeItemState teachtype = TreeItemState.Type_None)
        {
            List<string> ids = new List<string>();
            var ids2 = CommonDataHelper.allUnSettingTeachClassIds;
            if (ids2.Contains(sub.PK_TEACH_CLASS_ID))
            {
                return ids;
            }

            // teachClass is dereferenced only under Radio1 or Radio2, so for those filters the
            // teach class must exist.
            var teachClass = CommonDataHelper.GetTeachClass(sub.PK_TEACH_CLASS_ID);
            if (teachtype == TreeItemState.Radio2)
            {
                if (teachClass.TEACH_TYPE == 1)
                {
                    ids.Add(sub.PK_TEACH_CLASS_ID);
                }
            }
            else if (teachtype == TreeItemState.Radio1)
            {
                if (teachClass.TEACH_TYPE == 2)
                {
                    ids.Add(sub.PK_TEACH_CLASS_ID);
                }
            }
            else
            {
                ids.Add(sub.PK_TEACH_CLASS_ID);
            }
            return ids;
        }
        /// <summary>
        /// Both assistant and main teacher ids are included, split on commas. The same teacher may
        /// appear twice.
        /// </summary>
        private static List<string> GetTeacherIds(this PkSubsection sub)
        {
            // Assistant ids come first, then main ids. Pieces are not trimmed, and an empty piece
            // between two commas is kept as an empty id.
            List<string> teacherIds = new List<string>();
            if (!string.IsNullOrEmpty(sub.ADJUVANT_TEA_ID_STR))
            {
                if (sub.ADJUVANT_TEA_ID_STR.Contains(","))
                {
                    var ids = sub.ADJUVANT_TEA_ID_STR.Split(',');
                    teacherIds.AddRange(ids);
                }
                else
                {
                    teacherIds.Add(sub.ADJUVANT_TEA_ID_STR);
                }
            }
            if (!string.IsNullOrEmpty(sub.MAJOR_TEA_ID_STR))
            {
                if (sub.MAJOR_TEA_ID_STR.Contains(","))
                {
                    var ids = sub.MAJOR_TEA_ID_STR.Split(',');
                    teacherIds.AddRange(ids);
                }
                else
                {
                    teacherIds.Add(sub.MAJOR_TEA_ID_STR);
                }
            }
            return teacherIds;
        }

        /// <summary>
        /// 统计未完成课表的课次；shortWeeks 不为 null 时按子课次Id记下未排满的周次
        /// </summary>
        /// <returns></returns>
        public static List<PkSubsection> SearchSubsectionUn(bool isElectives = false, Dictionary<string, List<int>> shortWeeks = null)
        {
            // list receives one entry per short week, not one per subsection.
            List<PkSubsection> list = new List<PkSubsection>();

            // Only open subsections whose setup is finished are checked for missing lessons.
            List<PkSubsection> subsections = CommonDataHelper.Subsections.Where(n => n.IS_CLOSE != "1" && n.IS_SETTING_OVER == "1").ToList();
            List<CourseInfo> AllCourseInfo = ScheduleResultDao.SearchResultByUn();
            // Only lessons whose teach class is in DomainDic are counted.
            AllCourseInfo = AllCourseInfo.Where(n => CommonConst.DomainDic.ContainsKey(n.TeachClassId)).ToList();
            // dic1 maps a subsection ID to the lessons placed in the weeks it covers. It is built
            // once, so the week loop below can fetch each subsection's lessons with one lookup.
            Dictionary<string, List<CourseInfo>> dic1 = new Dictionary<string, List<CourseInfo>>();
            foreach (var item in AllCourseInfo)
            {
                // A lesson without a teach class id cannot be matched to any subsection.
                if (!string.IsNullOrEmpty(item.TeachClassId))
                {
                    var subitem = CommonDataHelper.GetSubsection(item.TeachClassId,item.Week);
                    // Lessons are grouped by the subsection that covers their week. Lessons with
                    // no matching subsection, or whose subsection ends by the current week, are
                    // dropped.
                    if (subitem != null && subitem.WEEK_END > CommonConst.CurWeek)
                    {
                        if (dic1.ContainsKey(subitem.ID))
                        {
                            dic1[subitem.ID].Add(item);
                        }
                        else
                        {
                            dic1.Add(subitem.ID, new List<CourseInfo>() { item });
                        }
                    }
                }
            }
            // Subsections that end by the current week have nothing left to place and are skipped.
            foreach (var sub in subsections)
            {
                if (sub.WEEK_END > CommonConst.CurWeek)
                {
                    if (isElectives)
                    {
                        // With isElectives, a missing teach class or an ELECTIVE_TYPE other than 3
                        // drops the subsection.
                        var teachClass = CommonDataHelper.GetTeachClass(sub.PK_TEACH_CLASS_ID);
                        if (teachClass == null || teachClass.ELECTIVE_TYPE != 3)
                        {
                            continue;
                        }
                    }

                    // A subsection with no placed lessons keeps an empty list, so each counted
                    // week with a positive requirement is short.
                    List<CourseInfo> list1 = new List<CourseInfo>();
                    if (dic1.ContainsKey(sub.ID))
                    {
                        list1 = dic1[sub.ID];
                    }
                    // Both WEEK_BEGIN and WEEK_END are inclusive. Weeks up to and including the
                    // current week are never counted as missing.
                    for (int i = sub.WEEK_BEGIN; i <= sub.WEEK_END; i++)
                    {
                        if (i <= CommonConst.CurWeek) //当前周以前的课次不算
                        {
                            continue;
                        }
                        // Weeks taken by a week-long course or a school activity that touches this
                        // subsection's classes or rooms need no lessons, so they never count as
                        // missing.
                        if (IsWeekCourse2(sub, i) || IsSysActivityWeek2(sub, i))
                        {
                            continue;
                        }
                        // WEEK_TYPE 2 keeps only even weeks: week 6 is counted, week 7 is skipped.
                        if (sub.WEEK_TYPE == 2)
                        {
                            if (i % 2 != 0)
                            {
                                continue;
                            }
                        }
                        // WEEK_TYPE 3 keeps only odd weeks: week 7 is counted and week 6 is
                        // skipped.
                        if (sub.WEEK_TYPE == 3)
                        {
                            if (i % 2 != 1)
                            {
                                continue;
                            }
                        }
                        // WEEK_TYPE 4 follows the parity of the earliest week already holding a
                        // lesson. If the first lesson sits in week 3, weeks 5 and 7 are counted
                        // and weeks 4 and 6 are skipped. With no lessons yet, every week is
                        // counted.
                        if (sub.WEEK_TYPE == 4)
                        {
                            if (list1 != null && list1.Count > 0)
                            {
                                int minWeek = list1.Min(n => n.Week);
                                if (minWeek % 2 != i % 2) //如果上周是单周安排，那么本周不统计本子课次，双周统计本子课次，否则相反
                                {
                                    continue;
                                }
                            }
                        }
                        // Every lesson placed in week i counts toward that week's requirement.
                        // Lessons in other weeks do not carry over.
                        var items = list1.Where(n => n.Week == i).ToList();
                        // A subsection is added once for every short week, so it can appear
                        // several times in the result. Callers map it to ids and remove
                        // duplicates. Example: WEEK_HOUR "2" for a common class, with one lesson
                        // placed in week 8, makes week 8 short.
                        if (items.Count < CalcWeekHoure2(sub))
                        {
                            list.Add(sub);
                            // shortWeeks belongs to the caller. Entries are added and never
                            // cleared, and each subsection's weeks are appended in ascending order
                            // because the loop runs upward.
                            if (shortWeeks != null)
                            {
                                if (!shortWeeks.ContainsKey(sub.ID)) shortWeeks[sub.ID] = new List<int>();
                                shortWeeks[sub.ID].Add(i);
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the lessons a subsection needs in one week. Common classes need WEEK_HOUR.
        /// Elective classes need CHOOSE_NUM × WEEK_HOUR, so CHOOSE_NUM 2 and "3" give 6.
        /// Little-cycle classes need WEEK_HOUR × group count, so 3 groups and "2" give 6. Returns 0
        /// if the teach class is missing, the type is unknown, WEEK_HOUR does not parse, or there
        /// is no group. With 0, the week is never short.
        /// </summary>
        private static int CalcWeekHoure2(PkSubsection subSection)
        {
            // hour stays 0 on every path where no requirement can be worked out.
            int hour = 0;
            int weekHour = 0;
            int.TryParse(subSection.WEEK_HOUR, out weekHour);
            // The teach class is looked up by the subsection's PK_TEACH_CLASS_ID. Its
            // TEACH_CLASS_TYPE decides which formula applies.
            var teachClass = CommonDataHelper.GetTeachClass(subSection.PK_TEACH_CLASS_ID);

            if (teachClass == null)
            {
                return hour;
            }

            // TEACH_CLASS_TYPE is cast to the enum. A value that is not Common, Elective or Little
            // matches no branch and keeps hour at 0.
            var teachClassType = (TeachClassTypeEnum)teachClass.TEACH_CLASS_TYPE;

            if (teachClassType == TeachClassTypeEnum.Common)
            {
                hour = weekHour;
            }
            else if (teachClassType == TeachClassTypeEnum.Elective)
            {
                // The elective group is matched by the teach class's PK_GROUP_ID. List.Find
                // returns the first match, or null when there is none.
                PkAppointElectiveGroup pkAppointElectiveGroup = CommonDataHelper.PkAppointElectiveGroupData.Find(c => c.ID == teachClass.PK_GROUP_ID);
                if (pkAppointElectiveGroup != null)
                {
                    //指定选修上课节数
                    hour = pkAppointElectiveGroup.CHOOSE_NUM * weekHour;
                }
            }
            else if (teachClassType == TeachClassTypeEnum.Little)
            {
                //小循环教学班上课节数
                IEnumerable<PkTeachLittleGroup> count = CommonDataHelper.LittleGroups.Where(c => c.PK_TEACH_GROUP_ID == teachClass.PK_GROUP_ID);
                // count is a lazy query over LittleGroups. Each group linked through
                // PK_TEACH_GROUP_ID adds another WEEK_HOUR lessons.
                if (count != null && count.Count() > 0)
                {
                    hour = weekHour * count.Count();
                }
            }
            return hour;
        }
        /// <summary>
        /// True when, in the given week, a week course covers one of the subsection's admin
        /// classes, or shares a room with its comma-separated room list.
        /// </summary>
        public static bool IsWeekCourse2(PkSubsection sub, int week)
        {
            // When no week-course list is loaded, no week is blocked.
            List<WeekCourse> list = CommonDataHelper.WeekCourses;
            if (list == null)
            {
                return false;
            }
            //执行班级
            List<string> ids = CommonDataHelper.ClassMiddle.Where(n => n.PK_TEACH_CLASS_ID == sub.PK_TEACH_CLASS_ID).Select(n => n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
            // The first matching week course ends the search. The admin class check runs before
            // the room check, and room ids are compared as exact strings after a plain comma
            // split.
            foreach (var item in list)
            {
                if (item.Weeks.Contains(week))
                {
                    if (ids.Contains(item.AdminClassId))
                    {
                        return true;
                    }
                    else if (!string.IsNullOrEmpty(sub.CLASS_ROOM_ID_STR) && item.ClassRoomIds != null)
                    {
                        var split = sub.CLASS_ROOM_ID_STR.Split(',');
                        if (item.ClassRoomIds.Intersect(split).Count() > 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// True only when an unscheduled activity in the given week names one of the subsection's
        /// admin classes. Activities with no admin class are ignored.
        /// </summary>
        public static bool IsSysActivityWeek2(PkSubsection sub, int week)
        {
            // When no activity list is loaded, no week is blocked.
            List<SysActivityWeek> list = CommonDataHelper.Activitys;
            if (list == null)
            {
                return false;
            }
            // These are the subsection's admin classes. A subsection with none can never be
            // blocked by an activity.
            List<string> ids = CommonDataHelper.ClassMiddle.Where(n => n.PK_TEACH_CLASS_ID == sub.PK_TEACH_CLASS_ID).Select(n => n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
            if (ids == null || ids.Count == 0)
            {
                return false;
            }
            //周次活动中对应的班级
            List<string> ClassIds = list.Where(n => !n.IsSchedul && !string.IsNullOrEmpty(n.AdminClassId) && n.Week == week).Select(n => n.AdminClassId).ToList();
            if (ClassIds == null || ClassIds.Count == 0)
            {
                return false;
            }
            // Any shared admin class blocks the week: activity classes A and B against subsection
            // class B give true.
            return ClassIds.Intersect(ids).Count() > 0;
        }
        /// <summary>
        /// Rooms with no room string, teach classes that are not set up, and teach classes whose
        /// ELECTIVE_TYPE differs from type are skipped. Radio1 and Radio2 filter by TEACH_TYPE in
        /// the same way as GetTeachClassIds.
        /// </summary>
        private static List<string> GetTreeIdsByElectiveType(ViewLevelEnum level, int type, TreeItemState teachType = TreeItemState.Type_All)
        {
            // Ids are appended per subsection without de-duplication. A teach class split into
            // several subsections adds its ids once for each of them.
            List<string> list = new List<string>();
            foreach (var item in CommonDataHelper.Subsections)
            {
                // At the ClassRoom level, subsections without a room string are dropped before any
                // lookup.
                if (level == ViewLevelEnum.ClassRoom && string.IsNullOrEmpty(item.CLASS_ROOM_ID_STR))
                {
                    continue;
                }
                var teachClass = CommonDataHelper.GetTeachClass(item.PK_TEACH_CLASS_ID);
                // Teach classes that are not set up are skipped whatever their elective type.
                if (CommonDataHelper.allUnSettingTeachClassIds.Contains(item.PK_TEACH_CLASS_ID))
                {
                    continue;
                }
                if (teachClass == null || teachClass.ELECTIVE_TYPE != type)
                {
                    continue;
                }

                // Search passes Type_None by default. It is not Type_All, so it enters the switch,
                // matches no case and keeps the subsection.
                if (teachType != TreeItemState.Type_All)
                {
                    switch (teachType)
                    {
                        case TreeItemState.Radio1:
                            if (teachClass == null || teachClass.TEACH_TYPE != 2)
                            {
                                continue;
                            }
                            break;
                        case TreeItemState.Radio2:
                            if (teachClass == null || teachClass.TEACH_TYPE != 1)
                            {
                                continue;
                            }
                            break;
                    }
                }
                // The teach-type filter has already been applied above, so GetObjectIds is called
                // without it. At the TeachClass level this adds the subsection's teach class id.
                list.AddRange(item.GetObjectIds(level));
            }
            return list;

        }
    }
}
