/*
 * Works out why stored timetable entries (CourseInfo rows) no longer fit their teaching data, and
 * regroups arranged rows for display. The two search entry points split the rows by week and
 * combine three checks: weekly hours against the subsection allowance, a parity scan across the
 * whole list, and a per-row chain. That chain runs SearchStatisticsInvalid, then
 * VerifyCourseBaseData, the subsection lookup, and the stop, parity, teacher, classroom and admin
 * class checks. GetArrangedCoursesAll merges rows that share a slot into head rows whose
 * CouserInfos hold the members. PlatoonByTerm checks consecutive-period rules per subsection
 * through CheckPlatoon. Everything reads the shared PkConditionService.Instance and
 * CommonDataHelper data, so results reflect what those hold at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data;
using RenbeZo.Dao;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using CommonHelper;
using RenbeZo.Models.View;
using RenbeZo.Services;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;

namespace RenbeZo.ServiceClient
{
    /// <summary>
    /// Keeps no per-call state besides the two DAO instances below, so one instance can be reused
    /// across searches. Several methods change objects passed to them, such as subsection teacher
    /// strings and merged admin class ids.
    /// </summary>
    public class ServiceInvalidConflicts
    {
        /// <summary>
        /// Used only to fetch the elective group choose count, which multiplies the weekly hour
        /// allowance for Optional_Specified teach classes.
        /// </summary>
        private ServiceConflictsDao daoConflict = new ServiceConflictsDao();
        /// <summary>
        /// Used only by ResetTechLittleGroupId, which queries the teach group rows afresh on every
        /// call.
        /// </summary>
        private ServiceMiddleCourseGridDao daoMiddleCourseGrid = new ServiceMiddleCourseGridDao();

        /// <summary>
        /// 展示/统计，无效排课原因
        /// </summary>
        /// <param name="allitems"></param>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchInvalidReasons(List<CourseInfo> allitems, bool IsSearchSchedule = false)
        {
            // Builds one ReasonInfo per flagged row from three sources, appended in this order:
            // weekly hour overflow per week, then the parity scan, then the per-row chain. The
            // IsSearchSchedule argument is not read, so both modes of the hours check run every
            // time. A row flagged by several sources appears once per source.
            List<ReasonInfo> listInvalid = new List<ReasonInfo>();
            ReasonInfo reason;
            // Rows are split by Week because GetNotMeetScheduleWeekTimesNew takes its week from
            // the first row it receives and so must be given rows of a single week.
            List<IGrouping<int, CourseInfo>> listByWeek = allitems.ToLookup(m => m.Week).ToList();
            foreach (var item in listByWeek)
            {
                // Mode true drops adjusted rows and flags the rest with NOSCHEDULE. Mode false
                // looks only at groups that contain an adjusted row and flags them with
                // ADJUSTCLASSINVALID. Concatenating both lists covers normal and adjusted rows in
                // one pass.
                var listInvalidWeek = GetNotMeetScheduleWeekTimesNew(item.ToList(), true);
                List<ConflictInfo> listInvalidWeek2 = GetNotMeetScheduleWeekTimesNew(item.ToList(), false);
                listInvalidWeek.AddRange(listInvalidWeek2);
                if (listInvalidWeek.Count > 0)
                {
                    // Findings carry the row they were attached to, which is the merged head row
                    // for combined classes. One ReasonInfo therefore collects every overflow
                    // finding for that displayed row.
                    var listGroupWeek = listInvalidWeek.ToLookup(m => m.CourseInfo).ToList();
                    foreach (var gBycr in listGroupWeek)
                    {
                        var cr = gBycr.Key;
                        reason = new ReasonInfo();
                        reason.Week = cr.Week;
                        reason.Knob = cr.Section;
                        reason.WeekDay = cr.WeekDay;
                        reason.TimeType = cr.TimeType;
                        reason.Confilicts = gBycr.ToList();
                        reason.TeachClassId = cr.TeachClassId;
                        var tmpReasons = reason.Confilicts.Select(c => c.ConflicReason);
                        // Distinct collapses the same reason text repeated for several member
                        // courses of one merged row. The other two sources below keep repeats.
                        reason.Reasons = tmpReasons.Distinct().ToList();
                        listInvalid.Add(reason);
                    }
                }
            }
            // The parity scan takes the whole list rather than one week, because it must see every
            // week inside a subsection's range to tell whether both odd and even weeks are used.
            var singleDoubleWeekCrses = GetSingleDoubleWeekInfo(allitems);
            if (singleDoubleWeekCrses != null && singleDoubleWeekCrses.Any())
            {
                var group = singleDoubleWeekCrses.ToLookup(m => m.CourseInfo).ToList();
                foreach (var gBycr in group)
                {
                    var cr = gBycr.Key;
                    reason = new ReasonInfo();
                    reason.Week = cr.Week;
                    reason.Knob = cr.Section;
                    reason.WeekDay = cr.WeekDay;
                    reason.TimeType = cr.TimeType;
                    reason.Confilicts = gBycr.ToList();
                    reason.TeachClassId = cr.TeachClassId;
                    var tmpReasons = reason.Confilicts.Select(c => c.ConflicReason);
                    reason.Reasons = tmpReasons.ToList();
                    listInvalid.Add(reason);
                }
            }
            //1、老师不存在
            foreach (var item1 in allitems)
            {
                // Null rows are skipped here, and SearchStatisticsInvalid also returns null for
                // them, so the Any test below guards both null and empty results.
                if (item1 == null) continue;
                // Runs the full per-row chain. For a merged row with more than one member, the
                // result holds findings for every member, all pointing back at this row.
                var tmp = SearchStatisticsInvalid(item1);
                if (tmp != null && tmp.Any())
                {
                    reason = new ReasonInfo();
                    reason.Week = item1.Week;
                    reason.Knob = item1.Section;
                    reason.WeekDay = item1.WeekDay;
                    reason.TimeType = item1.TimeType;
                    reason.Confilicts = tmp;
                    reason.TeachClassId = item1.TeachClassId;
                    var tmpReasons = reason.Confilicts.Select(c => c.ConflicReason);
                    reason.Reasons = tmpReasons.ToList();
                    listInvalid.Add(reason);
                }

            }
            // Result order follows source order, not week or slot order, so callers that need a
            // sorted view must sort it themselves.
            return listInvalid;
        }

        /// <summary>
        /// 检查任意选修课是否处于禁排时段
        /// </summary>
        /// <param name="cim"></param>
        /// <returns></returns>
        private ConflictInfo GetInvalidRandomOptional(CourseInfo cim)
        {
            string reasonStr = "{0}禁排任意选修课！";
            var count = PkConditionService.Instance.WeekClandarBan.Where(c => c.BAN_TYPE == 2);
            if (count != null && count.Count() > 1)
            {
                // The ban is looked up only for rows whose elective type is Elective_Any. A
                // conflict is built when no BAN_TYPE 2 row matches the row's weekday, section and
                // time type.
                if (cim.ELECTIVE_TYPE == ElectiveTypeEnum.Elective_Any)//任选
                {
                    var weekClandarBan = PkConditionService.Instance.WeekClandarBan.Where(c => c.BAN_TYPE == 2).Where(c => c.DAY == cim.WeekDay && c.KNOB == cim.Section && c.TIME_TYPE == (int)cim.TimeType).FirstOrDefault();
                    if (weekClandarBan == null)
                    {
                        var tmp = new ConflictInfo();
                        string strSection = CommonHelper.DataHelper.FormatWeekPromptInfo(0, cim.WeekDay, (int)cim.TimeType, cim.Section, "{0}{1}第{2}节");
                        tmp.ConflicReason = string.Format(reasonStr, strSection);
                        tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(cim);
                        tmp.ConflictOther = null;
                        tmp.ConflictType = Enum_ConflictType.InvalidRandomOptional;
                        return tmp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a conflict when a WeekClandarBan row with a BAN_TYPE other than 2 matches the
        /// row's weekday, section and time type, using that ban's REMARK as the reason text. It
        /// returns null otherwise. The conflict type reuses InvalidRandomOptional.
        /// </summary>
        public ConflictInfo GetTeachWeekClandarInvalid(CourseInfo cim)
        {
            string reasonStr = "{0},教学周历禁排,原因：{1}";
            var weekClandarBan = PkConditionService.Instance.WeekClandarBan.Where(c => c.BAN_TYPE != 2).Where(c => c.DAY == cim.WeekDay && c.KNOB == cim.Section && c.TIME_TYPE == (int)cim.TimeType).FirstOrDefault();
            if (weekClandarBan != null)
            {
                var tmp = new ConflictInfo();
                string strSection = CommonHelper.DataHelper.FormatWeekPromptInfo(0, cim.WeekDay, (int)cim.TimeType, cim.Section, "{0}{1}第{2}节");
                tmp.ConflicReason = string.Format(reasonStr, strSection, weekClandarBan.REMARK);
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(cim);
                tmp.ConflictOther = null;
                tmp.ConflictType = Enum_ConflictType.InvalidRandomOptional;
                return tmp;
            }
            return null;
        }

        /// <summary>
        /// 展示/统计 无效排课原因
        /// </summary>
        /// <param name="allitems">所有课程项</param>
        /// <returns>课程对应下的无效排课原因</returns>
        public Dictionary<ReasonInfo, CourseInfo> SearchStatisticsInvalidReasons(List<CourseInfo> allitems)
        {
            // Covers the same three sources as SearchInvalidReasons but returns a map from a
            // freshly built ReasonInfo to the flagged row. The hours check here is
            // GetNotMeetScheduleWeekTimes, which groups by teach class, group number and
            // subsection instead of grouping per week and group name.
            var subsections = PkConditionService.Instance.PkSubsection;
            Dictionary<ReasonInfo, CourseInfo> listInvalid = new Dictionary<ReasonInfo, CourseInfo>();

            ReasonInfo reason;
            List<IGrouping<int, CourseInfo>> listByWeek = allitems.ToLookup(m => m.Week).ToList();
            foreach (var item in listByWeek)
            {
                // Yields one map entry per flagged row. These ReasonInfo keys carry only slot
                // fields; Confilicts and Reasons stay unset for this source.
                var listInvalidWeek = GetNotMeetScheduleWeekTimes(item.ToList());
                if (listInvalidWeek.Count > 0)
                {
                    foreach (var dicItem in listInvalidWeek)
                    {
                        var cr = dicItem.Key;
                        reason = new ReasonInfo();
                        reason.Week = cr.Week;
                        reason.Knob = cr.Section;
                        reason.WeekDay = cr.WeekDay;
                        reason.TimeType = cr.TimeType;
                        listInvalid.Add(reason, cr);
                    }
                }
            }
            // Parity findings are grouped by the row they point at, so a merged row gets one key
            // whose Confilicts list holds one entry per member course.
            var singleDoubleWeekCrses = GetSingleDoubleWeekInfo(allitems);
            if (singleDoubleWeekCrses != null && singleDoubleWeekCrses.Any())
            {
                var group = singleDoubleWeekCrses.ToLookup(m => m.CourseInfo).ToList();
                foreach (var gBycr in group)
                {
                    var cr = gBycr.Key;
                    reason = new ReasonInfo();
                    reason.Week = cr.Week;
                    reason.Knob = cr.Section;
                    reason.WeekDay = cr.WeekDay;
                    reason.TimeType = cr.TimeType;
                    reason.Confilicts = gBycr.ToList();
                    listInvalid.Add(reason, cr);
                }
            }
            //1、老师不存在
            foreach (var item1 in allitems)
            {
                if (item1 == null) continue;
                var tmp = SearchStatisticsInvalid(item1);
                if (tmp != null && tmp.Any())
                {
                    reason = new ReasonInfo();
                    reason.Week = item1.Week;
                    reason.Knob = item1.Section;
                    reason.WeekDay = item1.WeekDay;
                    reason.TimeType = item1.TimeType;
                    reason.Confilicts = tmp;
                    listInvalid.Add(reason, item1);
                }

            }
            return listInvalid;
        }

        /// <summary>
        /// 统计无效原因
        /// </summary>
        /// <param name="item">课程对象</param>
        /// <returns>无效描述</returns>
        public List<ConflictInfo> SearchStatisticsInvalid(CourseInfo item)
        {
            // Null input gives null rather than an empty list, and both search methods check for
            // that.
            if (item == null) return null;
            // Rows with more than one member course are checked member by member against each
            // member's own subsection. The head row is passed as allItem, so base data checks run
            // on the head and findings point at it. Example: a head with 3 members runs
            // VerifyCourseBaseData on the head 3 times, so each base data finding appears 3 times.
            if (item.CouserInfos != null && item.CouserInfos.Count > 1)//合班课（选修）
            {
                List<ConflictInfo> lstInvalid = new List<ConflictInfo>();

                foreach (var i in item.CouserInfos)
                {
                    List<ConflictInfo> lstTemp = SearchStatisticsInvalid(item, i);
                    if (lstTemp != null)
                        lstInvalid.AddRange(lstTemp);
                }
                return lstInvalid;
            }
            else
            {
                // A row with zero or one member is checked as both the displayed row and the
                // subject of the subsection checks.
                return SearchStatisticsInvalid(item, item);
            }

        }
        /// <summary>
        /// 展示/统计，无效排课原因
        /// </summary>
        /// <param name="allItem"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public List<ConflictInfo> SearchStatisticsInvalid(CourseInfo allItem, CourseInfo item)
        {
            // Only a null item is rejected; allItem is passed to VerifyCourseBaseData, which
            // returns an empty list for null.
            if (item == null) return null;
            List<ConflictInfo> lstInvalid = new List<ConflictInfo>();

            // Base data checks come first and run whatever the subsection state is, because a
            // deleted course or teach class is worth reporting even when no subsection exists.
            lstInvalid = VerifyCourseBaseData(allItem).ToList();

            // Filled by GetCourseIsNotSubsection. When that method returns null, this holds the
            // subsection covering the row's week, and the later checks in the else branch rely on
            // it being non-null.
            PkSubsection subItem = null;
            //3、判断是否含没有禁排规则
            ConflictInfo tmp = GetCourseIsNotSubsection(item, out subItem);
            //当起止周可以到足够周数或已停课时
            if (tmp != null)
            {
                // Findings are re-pointed at allItem so that callers grouping by CourseInfo put
                // member findings under the displayed head row.
                tmp.CourseInfo = allItem;
                lstInvalid.Add(tmp);
            }
            else//有起止周
            {
                //判断是否停课
                tmp = GetCourseIsStop(item, subItem);
                if (tmp != null)
                {
                    tmp.CourseInfo = allItem;
                    lstInvalid.Add(tmp);
                }

                //检查分段是否已经由单双周排课修改为不符的类型
                tmp = GetSingleDoubleWeekInfo(item, subItem);
                if (tmp != null)
                {
                    tmp.CourseInfo = allItem;
                    lstInvalid.Add(tmp);
                }
                // subItem is non-null here. GetInvalidTeacher reads it directly and also rewrites
                // its teacher id strings with duplicates removed, changing the shared subsection
                // object.
                var teacherConflictList = GetInvalidTeacher(item, subItem);
                if (teacherConflictList != null && teacherConflictList.Count() > 0)
                {
                    foreach (var conflict in teacherConflictList)
                    {
                        conflict.CourseInfo = allItem;
                    }
                    lstInvalid.AddRange(teacherConflictList);
                }

                //7、判断教室是否变更
                tmp = GetInvalidClassroom(item, subItem);
                if (tmp != null)
                {
                    tmp.CourseInfo = allItem;
                    lstInvalid.Add(tmp);
                }
                //8、主行政班级是否变更
                tmp = GetInvalidClass(item);
                if (tmp != null)
                {
                    tmp.CourseInfo = allItem;
                    lstInvalid.Add(tmp);
                }

                tmp = VerifyElectiveGroupChange(item);
            }



            return lstInvalid;
        }

        /// <summary>
        /// 当教学班被删除后停排
        /// </summary>
        /// <param name="course"></param>
        /// <returns></returns>
        public ConflictInfo VerifyElectiveGroupChange(CourseInfo course)
        {
            // Returns a ConflictInfo on every path. Its fields are filled only when the group id
            // is no longer found, so callers must test its fields rather than null.
            ConflictInfo tmp = new ConflictInfo();
            // Only Optional_Specified rows with a GroupId are checked; every other row gets the
            // empty object back.
            if (course.TeachClassType != TeachClassTypeEnum.Optional_Specified || string.IsNullOrEmpty(course.GroupId))
                return tmp;

            // Looks up the row's GroupId among the appointed elective group data; a missing entry
            // means the group was changed or removed.
            var AppointElectiveGroupData = CommonDataHelper.PkAppointElectiveGroupData.FirstOrDefault(M => M.ID.Equals(course.GroupId));
            if (AppointElectiveGroupData == null)
            {
                tmp.CourseInfo = course;
                tmp.ConflictType = Enum_ConflictType.InvalidCourseBaseData;
                tmp.ConflicReason = string.Format("'{0}',指定选修组变更", course.GroupingName);
                tmp.CourseName = course.CourseName;
                tmp.TeachAdminName = course.AdminClassName;
                tmp.TeachClassName = course.TeachingClassName;
                tmp.PkConfitionType = PkConditionType.ELECTIVEGROUPCHANGE;
            }
            return tmp;
        }
        /// <summary>
        /// 验证排课基础信息是否有效
        /// 1.课程是否被删除
        /// 2.教学班是否被删除
        /// 3.教室是否被删除
        /// 4.行政班是否被删除
        /// </summary>
        /// <param name="item"></param>
        public IEnumerable<ConflictInfo> VerifyCourseBaseData(CourseInfo item)
        {
            // Null input gives an empty list, never null, so callers can add or enumerate the
            // result directly.
            List<ConflictInfo> lstConflict = new List<ConflictInfo>();
            if (item == null)
                return lstConflict;
            ConflictInfo tmp;
            // A course counts as deleted when the lookup finds nothing or IsDel is 1.
            var course = CommonDataHelper.GetCourseInfo(item.CourseId);
            if (course == null || course.IsDel == 1)
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = item;
                tmp.ConflictType = Enum_ConflictType.InvalidCourseBaseData;
                tmp.PkConfitionType = PkConditionType.COURSEINVALID;
                tmp.TeachAdminName = item.AdminClassName;
                tmp.TeachClassName = item.TeachingClassName;
                tmp.ConflicReason = string.Format("'{0}',课程被删除", item.CourseName);
                tmp.PkConfitionType = PkConditionType.COURSEINVALID;
                lstConflict.Add(tmp);
            }

            // The teach class follows the same rule as the course: a missing record or IS_DEL of
            // 1.
            var teachClass = CommonDataHelper.GetTeachClass(item.TeachClassId);
            if (teachClass == null || teachClass.IS_DEL == 1)
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = item;
                tmp.ConflictType = Enum_ConflictType.InvalidCourseBaseData;
                tmp.PkConfitionType = PkConditionType.TEACHCLASSINVALID;
                tmp.CourseName = item.CourseName;
                tmp.TeachAdminName = item.AdminClassName;
                tmp.TeachClassName = item.TeachingClassName;
                // className is filled only when the row has no TeachingClassName. It then falls
                // back to the raw TeachClassId when the teach class record is missing, and to
                // TEACH_CLASS_NAME otherwise.
                string className = string.Empty;
                if (string.IsNullOrEmpty(tmp.TeachClassName))
                {
                    className = teachClass == null ? item.TeachClassId : teachClass.TEACH_CLASS_NAME;
                }
                // The teach class REMARK is appended to the reason only when the record still
                // exists and the remark is non-empty.
                if (teachClass != null && !string.IsNullOrEmpty(teachClass.REMARK))
                {
                    tmp.ConflicReason = string.Format("{0},教学班被删除！{1}", className, teachClass.REMARK);
                }
                else
                {
                    tmp.ConflicReason = string.Format("{0},教学班被删除", className);
                }

                lstConflict.Add(tmp);
            }

            // Rooms are checked only when the row needs a classroom and has room ids. Each missing
            // room, or room with any non-zero IsDel, adds its own finding, so two deleted rooms
            // give two findings.
            if (item.ClassRoomType != ClassRoomTypeEnum.NotReqired && item != null && item.ClassRoomId != null && item.ClassRoomId.Count() > 0)
            {
                foreach (var roomId in item.ClassRoomId)
                {
                    var room = CommonDataHelper.GetClassRoom(roomId);
                    if (room == null || room.IsDel != 0)
                    {
                        tmp = new ConflictInfo();
                        tmp.CourseInfo = item;
                        tmp.ConflictType = Enum_ConflictType.InvalidCourseBaseData;
                        tmp.PkConfitionType = PkConditionType.CLASSROOMINVALID;
                        tmp.CourseName = item.CourseName;
                        tmp.TeachAdminName = item.AdminClassName;
                        tmp.TeachClassName = item.TeachingClassName;
                        string roomName = string.Empty;

                        if (room != null)
                        {
                            roomName = room.Name;
                        }
                        else
                        {
                            // With no room record there is no name, so the whole ClassRoomIds
                            // string is shown in the message.
                            roomName = item.ClassRoomIds;
                        }
                        tmp.ConflicReason = string.Format("{0},教室被删除！", roomName);
                        lstConflict.Add(tmp);
                    }
                }
            }

            // GetInvalidAdminClass returns a list that may be empty, so it is appended without a
            // null check.
            IEnumerable<ConflictInfo> adminConflictList = GetInvalidAdminClass(item);
            lstConflict.AddRange(adminConflictList);

            // Checks every major and adjuvant teacher id on the row and adds at most one finding.
            ConflictInfo teacherNotExistConflict = GetInvalidTeacherUnExists(item);

            if (teacherNotExistConflict != null)
            {
                lstConflict.Add(teacherNotExistConflict);
            }
            return lstConflict;
        }

        public IEnumerable<ConflictInfo> GetInvalidAdminClass(CourseInfo arrangeRow)
        {
            // Produces at most one finding. A deleted main admin class takes precedence over a
            // change in the number of linked admin classes.
            List<ConflictInfo> listConflict = new List<ConflictInfo>();
            List<string> oldAdminClassId = arrangeRow.AdminClassIds;
            // These are the admin class ids currently linked to the teach class through
            // ClassMiddle. The query is deferred and runs again on each use below.
            var newAdminClassIds = CommonDataHelper.ClassMiddle.Where(c => c.PK_TEACH_CLASS_ID == arrangeRow.TeachClassId).Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID);
            ConflictInfo listInfo = null;
            string masAdminName = null;
            // Matches the first dictionary key that contains the row's AdminClassId as a
            // substring. When nothing matches, the default pair has a null key, which the empty
            // test below catches before Value is read.
            var adminClass = CommonDataHelper.DicAdminClass.FirstOrDefault(M => M.Key.Contains(arrangeRow.AdminClassId));
            if (!string.IsNullOrEmpty(adminClass.Key) && adminClass.Value.IsDel == 1)
            {
                masAdminName = string.Format("'{0}',教学行政班被删除", adminClass.Value.Name);
            }
            else if (newAdminClassIds.Count() > oldAdminClassId.Count)
            {
                // More linked classes than the row stores means classes were merged. Their names
                // are appended with no separator. Example: the row stores 1 class and ClassMiddle
                // now links 2, so both names are run together in the message.
                StringBuilder newAdminClassNames = new StringBuilder();
                foreach (string adminClassId in newAdminClassIds)
                {
                    newAdminClassNames.Append(CommonDataHelper.GetAdminClassName(adminClassId));
                }
                masAdminName = string.Format("因合班导致主修班级变更，由'{0}'变为'{1}'", arrangeRow.AdminClassName, newAdminClassNames.ToString());
            }
            if (masAdminName != null)
            {
                listInfo = new ConflictInfo();
                listInfo.CourseInfo = arrangeRow;
                listInfo.ConflictType = Enum_ConflictType.InvalidCourseBaseData;
                listInfo.ConflicReason = masAdminName;
                listInfo.CourseName = arrangeRow.CourseName;
                listInfo.TeachAdminName = arrangeRow.AdminClassName;
                listInfo.TeachClassName = arrangeRow.TeachingClassName;
                listInfo.PkConfitionType = PkConditionType.CLASSINVALID;
                listConflict.Add(listInfo);
            }
            return listConflict;
        }

        /// <summary>
        /// 当课程不在此分段内时，停排
        /// </summary>
        /// <param name="item">课程</param>
        /// <param name="subItem">课程对应分段</param>
        /// <returns>停排原因</returns>
        private ConflictInfo GetCourseIsNotSubsection(CourseInfo item, out PkSubsection subItem)
        {

            // Finds the row's subsection by teach class and an inclusive week range. Example: week
            // 5 with WEEK_BEGIN 1 and WEEK_END 8 matches, and null is returned to mean no finding.
            var subList = PkConditionService.Instance.PkSubsection;
            subItem = subList.Where(m => m.PK_TEACH_CLASS_ID == item.TeachClassId && (item.Week >= m.WEEK_BEGIN && item.Week <= m.WEEK_END)).FirstOrDefault();

            // Returning null with subItem set is the signal SearchStatisticsInvalid uses to run
            // its remaining checks.
            if (subItem != null) return null;

            var tmp = new ConflictInfo();
            tmp.CourseInfo = item;
            tmp.ConflictType = Enum_ConflictType.ScheduleStartEndWeek;
            tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(item);
            tmp.CourseName = item.CourseName;
            tmp.TeachAdminName = item.AdminClassName;
            tmp.TeachClassName = item.TeachingClassName;

            // The fallback looks for any subsection of the teach class. It separates a teach class
            // with no subsection at all from one whose week range no longer covers this week.
            subItem = subList.Where(m => m.PK_TEACH_CLASS_ID == item.TeachClassId).FirstOrDefault();

            // With no subsection at all, adjusted rows get ADJUSTSCHEDULE and no reason text.
            // Other rows get ELECTIVEGROUPCHANGE when they are Optional_Specified, and
            // NOSUBSECTION otherwise.
            if (subItem == null)
            {
                if (item.isAdjust == 1)
                {
                    tmp.PkConfitionType = PkConditionType.ADJUSTSCHEDULE;
                }
                else
                {
                    if (item.TeachClassType == TeachClassTypeEnum.Optional_Specified)
                    {
                        tmp.PkConfitionType = PkConditionType.ELECTIVEGROUPCHANGE;
                        tmp.ConflicReason = string.Format("指定选修组变更");
                    }
                    else
                    {

                        tmp.PkConfitionType = PkConditionType.NOSUBSECTION;
                        tmp.ConflicReason = string.Format("无教学任务");
                    }
                }
            }
            else
            {
                if (item.isAdjust == 1)
                {
                    tmp.PkConfitionType = PkConditionType.ADJUSTSCHEDULE;
                }
                else
                {
                    tmp.PkConfitionType = PkConditionType.NOSUBSECTION;
                }
                // In this branch a subsection exists but misses the row's week, so every row gets
                // the start/end week reason, and the condition type depends only on isAdjust.
                tmp.ConflicReason = string.Format("起止周变化");
            }
            return tmp;

        }

        /// <summary>
        /// 当课程停课时起排
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="subItem"></param>
        /// <returns></returns>
        private ConflictInfo GetCourseIsStop(CourseInfo sr, PkSubsection subItem)
        {
            // A null row or a null subsection gives null. Only IS_CLOSE equal to the string "1"
            // counts as stopped.
            if (sr == null)
                return null;

            if (subItem == null)
            {
                return null;
            }

            if (subItem.IS_CLOSE == "1")
            {
                string strCourseName = sr.CourseName;
                var tmp = new ConflictInfo();
                tmp.CourseInfo = sr;
                tmp.ConflictType = Enum_ConflictType.ClassOrLitleGroupStopped;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(sr);
                tmp.CourseName = sr.CourseName;
                tmp.TeachAdminName = sr.AdminClassName;
                tmp.TeachClassName = sr.TeachingClassName;

                // The adjusted flag chooses between the two teach class closed condition types;
                // the reason text is the same for both.
                if (sr.isAdjust == 1)
                {
                    tmp.PkConfitionType = PkConditionType.ADUSTTEACHCLASSISCLOSE;
                }
                else
                {
                    tmp.PkConfitionType = PkConditionType.TEACHCLASSISCLOSE;
                }
                tmp.ConflicReason = string.Format("{0}已停课", strCourseName);
                return tmp;
            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// 当停课时起排
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="weekBegin"></param>
        /// <param name="weekEnd"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ConflictInfo GetInvalidStartEndWeek(CourseInfo sr, int weekBegin, int weekEnd, PkSubsection obj)
        {
            // Returns null for a null row. A missing subsection reports a start/end week change. A
            // closed subsection reports a stop. Otherwise it defers to the two-argument parity
            // check, which may also return null.
            ConflictInfo tmp = null;
            if (sr == null)
                return tmp;

            if (obj == null)
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = sr;
                tmp.ConflictType = Enum_ConflictType.ScheduleStartEndWeek;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(sr);
                tmp.CourseName = sr.CourseName;
                tmp.TeachAdminName = sr.AdminClassName;
                tmp.TeachClassName = sr.TeachingClassName;
                tmp.PkConfitionType = PkConditionType.STARTENDCHANGE;
                tmp.ConflicReason = string.Format("起止周变化");
                return tmp;
            }
            if (obj.IS_CLOSE == "1")
            {
                string strCourseName = sr.CourseName;

                tmp = new ConflictInfo();
                tmp.CourseInfo = sr;
                tmp.ConflictType = Enum_ConflictType.ScheduleStartEndWeek;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(sr);
                tmp.CourseName = sr.CourseName;
                tmp.TeachAdminName = sr.AdminClassName;
                tmp.TeachClassName = sr.TeachingClassName;
                tmp.PkConfitionType = PkConditionType.NOSUBSECTION;
                tmp.ConflicReason = string.Format("{0}已停课", strCourseName);
            }
            else
            {
                // Delegation means an open subsection with a matching parity yields null from this
                // method.
                tmp = this.GetSingleDoubleWeekInfo(sr, obj);
            }
            return tmp;
        }

        /// <summary>
        /// 检查所有教学班或班级中,当前教学班是否停排.
        /// </summary>
        /// <param name="sr"></param>
        /// <param name="currSubsection"></param>
        /// <returns></returns>
        public ConflictInfo GetInvalidStoped(CourseInfo sr, PkSubsection currSubsection)
        {
            // Null row or subsection gives null. Otherwise a finding is built only when IS_CLOSE
            // is the string "1".
            ConflictInfo tmp = null;
            if (sr == null || currSubsection == null)
                return tmp;

            if (currSubsection.IS_CLOSE == "1")
            {
                string strCourseName = sr.CourseName;
                tmp = new ConflictInfo();
                tmp.CourseInfo = sr;
                tmp.ConflictType = Enum_ConflictType.ScheduleStartEndWeek;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(sr);
                tmp.CourseName = sr.CourseName;
                tmp.TeachAdminName = sr.AdminClassName;
                tmp.TeachClassName = sr.TeachingClassName;
                tmp.PkConfitionType = PkConditionType.NOSUBSECTION;
                tmp.ConflicReason = string.Format("{0}已停课", strCourseName);
            }

            return tmp;
        }

        /// <summary>
        /// 当单双周不一致时起排
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private List<ConflictInfo> GetSingleDoubleWeekInfo(List<CourseInfo> items)
        {
            // Scans only subsections whose WEEK_TYPE is 4. For each, it collects rows tied to that
            // teach class within the inclusive week range, and flags them all when their weeks
            // include both odd and even numbers. Example: weeks {3, 4} are flagged, while {3, 5}
            // or {4, 6} are not.
            List<ConflictInfo> lstConflictInfo = new List<ConflictInfo>();
            List<PkSubsection> result = PkConditionService.Instance.PkSubsection.Where(m => m.WEEK_TYPE == 4).ToList();
            if (!result.Any()) return lstConflictInfo;
            foreach (var item in result)
            {
                if (item != null)
                {
                    var item1 = item;
                    // Matching uses TeachClassIds.Contains, so a merged row is picked up when any
                    // of its teach classes belongs to the subsection.
                    var students = items.Where(m => m.TeachClassIds.Contains(item1.PK_TEACH_CLASS_ID) && m.Week >= item1.WEEK_BEGIN && m.Week <= item1.WEEK_END).ToList();
                    var singleDoubleWeekCourses = students.Select(m => m.Week).Distinct().ToList();
                    if (singleDoubleWeekCourses.Any())
                    {
                        // Parity is taken from the distinct week numbers; one odd and one even
                        // week are enough to flag every collected row.
                        var single = singleDoubleWeekCourses.Exists(m => m % 2 == 1);
                        var dobule = singleDoubleWeekCourses.Exists(m => m % 2 == 0);
                        if ((single && dobule))
                        {
                            foreach(var course in students)
                            {
                                List<CourseInfo> innums = new List<CourseInfo>();
                                // Merged rows are expanded to their member courses so each member
                                // gets its own finding, while CourseInfo keeps pointing at the
                                // merged row for grouping.
                                if(course.CouserInfos !=null && course.CouserInfos.Count > 1)
                                {
                                    innums.AddRange(course.CouserInfos);
                                }
                                else
                                {
                                    innums.Add(course);
                                }
                                foreach(var iterm in innums)
                                {
                                    var tmp = new ConflictInfo();
                                    tmp.CourseInfo = course;
                                    tmp.ConflictType = Enum_ConflictType.SingleDoubleWeekConflict;
                                    tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(iterm);
                                    tmp.CourseName = iterm.CourseName;
                                    tmp.TeachAdminName = iterm.AdminClassName;
                                    tmp.TeachClassName = iterm.TeachingClassName;
                                    tmp.ConflicReason = string.Format("课程{0}所在分段已修改为单双周二选一排课", tmp.CourseName);
                                    // Adjusted members get the adjusted condition type; everything
                                    // else, including rows whose isAdjust is unset, gets
                                    // SINGLEORDOUBLE.
                                    if (iterm.isAdjust != 1)
                                    {
                                        tmp.PkConfitionType = PkConditionType.SINGLEORDOUBLE;
                                    }
                                    else
                                    {
                                        tmp.PkConfitionType = PkConditionType.ADJUSTSINGLEORDOUBLE;
                                    }
                                    lstConflictInfo.Add(tmp);
                                }
                            }

                        }
                    }
                }
            }
            return lstConflictInfo;

        }

        /// <summary>
        /// 当已指定的分段修改为单双周排课时
        /// </summary>
        /// <param name="arrangeRow"></param>
        /// <param name="currSubsection"></param>
        /// <returns></returns>
        private ConflictInfo GetSingleDoubleWeekInfo(CourseInfo arrangeRow, PkSubsection currSubsection)
        {
            // Returns null for a null subsection. A finding is built when WEEK_TYPE is 2 and the
            // week is even, or when WEEK_TYPE is 3 and the week is odd. Any other WEEK_TYPE value
            // never yields a finding here.
            ConflictInfo tmp = null;
            if (currSubsection != null)
            {
                // Convert.ToInt32 accepts the field whatever numeric or string form it has; a
                // non-numeric string would throw.
                int weekType = Convert.ToInt32(currSubsection.WEEK_TYPE);
                int week = arrangeRow.Week;

                string strCourseName = arrangeRow.CourseName;

                // The label is picked by the parity of the week type itself. Type 2 gives the
                // first label and type 3 the second, and that label fills the reason text.
                string singledouble = weekType % 2 == 0 ? "单" : "双";
                if (weekType == 2 && week % 2 == 0)
                {
                    tmp = new ConflictInfo();
                    tmp.CourseInfo = arrangeRow;
                    tmp.ConflictType = Enum_ConflictType.SingleDoubleWeekConflict;
                    tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(arrangeRow);
                    tmp.CourseName = arrangeRow.CourseName;
                    tmp.TeachAdminName = arrangeRow.AdminClassName;
                    tmp.TeachClassName = arrangeRow.TeachingClassName;
                    if (arrangeRow.isAdjust != 1)
                    {
                        tmp.PkConfitionType = PkConditionType.SINGLEORDOUBLE;
                    }
                    else
                    {
                        tmp.PkConfitionType = PkConditionType.ADJUSTSINGLEORDOUBLE;
                    }
                    tmp.ConflicReason = string.Format("课程{0}所在分段已修改为{1}周排课", strCourseName, singledouble);
                }
                else if (weekType == 3 && week % 2 == 1)
                {
                    // This branch mirrors the one above for odd weeks under type 3.
                    tmp = new ConflictInfo();
                    tmp.CourseInfo = arrangeRow;
                    tmp.CourseName = arrangeRow.CourseName;
                    tmp.TeachAdminName = arrangeRow.AdminClassName;
                    tmp.TeachClassName = arrangeRow.TeachingClassName;
                    if (arrangeRow.isAdjust != 1)
                    {
                        tmp.PkConfitionType = PkConditionType.SINGLEORDOUBLE;
                    }
                    else
                    {
                        tmp.PkConfitionType = PkConditionType.ADJUSTSINGLEORDOUBLE;
                    }
                    tmp.ConflictType = Enum_ConflictType.SingleDoubleWeekConflict;
                    tmp.ConflicReason = string.Format("课程{0}所在分段已修改为{1}周排课", strCourseName, singledouble);
                }
            }
            return tmp;
        }




        /// <summary>
        /// 统计周学时（有课程的）
        /// 针对所有教学班(没有课程的也算)所有课程（周次）的空率统计
        /// </summary>
        /// <param name="allitems"></param>
        /// <returns></returns>
        public List<ConflictInfo> GetNotMeetScheduleWeekTimesNew(List<CourseInfo> allitems, bool IsSearchSchedule)
        {
            // Null or empty input returns an empty list. The week is read from the first row, so
            // the caller must pass the rows of a single week.
            List<ConflictInfo> DicReasons = new List<ConflictInfo>();
            if (allitems == null || allitems.Count < 1) return DicReasons;

            if (IsSearchSchedule)
            {
                // In mode true, adjusted rows are removed before grouping, so they neither count
                // toward the hours nor get flagged.
                allitems = allitems.Where(M => M.isAdjust != 1).ToList();
            }

            //总体思想：将合班中的课时都拆开，并全部添加到一个字典里
            Dictionary<CourseInfo, CourseInfo> listdic = new Dictionary<CourseInfo, CourseInfo>();
            // Maps each member course of a merged row, or the row itself, to the row it came from.
            // When a member appears twice, the first owner wins and later ones are ignored.
            try
            {
                foreach (CourseInfo item in allitems)
                {
                    if (item.CouserInfos != null && item.CouserInfos.Count > 1)
                    {

                        foreach (CourseInfo couserInfo in item.CouserInfos)
                        {
                            if (!listdic.ContainsKey(couserInfo))
                            {
                                listdic.Add(couserInfo, item);
                            }
                        }
                    }
                    else
                    {
                        if (!listdic.ContainsKey(item))
                        {
                            listdic.Add(item, item);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }

            try
            {
                // If the filtering above removed every row, First throws. The catch at the end
                // then logs it and returns an empty list, so a week with only adjusted rows gives
                // no findings in mode true.
                int week = allitems.First().Week;
                var subsections = PkConditionService.Instance.PkSubsection;
                // Member courses are grouped by their own TeachClassId, so members of one merged
                // row can land in different teach class groups.
                List<IGrouping<string, CourseInfo>> group = listdic.Keys
                    .ToLookup(m => m.TeachClassId).ToList();
                foreach (IGrouping<string, CourseInfo> classItems in group)
                {
                    // Takes the first subsection of the teach class whose inclusive week range
                    // holds this week. Teach classes without one produce no findings.
                    PkSubsection result = subsections.FirstOrDefault(m => m.PK_TEACH_CLASS_ID == classItems.Key
                        && week >= m.WEEK_BEGIN && week <= m.WEEK_END);
                    if (result != null)
                    {
                        // WEEK_TYPE 2 skips even weeks and WEEK_TYPE 3 skips odd weeks, so those
                        // weeks are never checked for overflow.
                        if (result.WEEK_TYPE == 2)
                        {
                            if (week % 2 == 0) continue;
                        }
                        else if (result.WEEK_TYPE == 3)
                        {
                            if (week % 2 == 1) continue;
                        }
                        // Within one teach class, entries are counted per GroupingName, so each
                        // group is measured against the full WEEK_HOUR.
                        List<IGrouping<string, CourseInfo>> groupByNo = classItems.ToLookup(m => m.GroupingName).ToList();
                        foreach (IGrouping<string, CourseInfo> item in groupByNo)
                        {
                            if (!IsSearchSchedule)
                            {
                                // In mode false, groups without any adjusted entry are skipped, so
                                // only groups touched by adjustments are reported in that mode.
                                if (item.FirstOrDefault(M => M.isAdjust == 1) == null) continue;
                            }
                            // WEEK_HOUR is parsed on each use. A non-numeric value throws and the
                            // outer catch ends the whole scan, keeping only findings collected so
                            // far. Example: WEEK_HOUR "2" with 3 entries in one group flags all 3
                            // entries.
                            if (item.Count() > int.Parse(result.WEEK_HOUR))//排的课时大于统计的课时
                            {
                                foreach (CourseInfo ciitem in item)
                                {
                                    // For Optional_Specified owners the allowance is WEEK_HOUR
                                    // times the elective group choose count, fetched through the
                                    // DAO once per entry. Example: WEEK_HOUR 2 with choose count 3
                                    // gives 6, so a group of 3 entries is skipped.
                                    if (listdic[ciitem].TeachClassType == TeachClassTypeEnum.Optional_Specified)
                                    {
                                        int num = daoConflict.GetElectiveGroupChooseNum(listdic[ciitem].TeachClassId);
                                        int count = int.Parse(result.WEEK_HOUR) * num;
                                        if (item.Count() <= count)
                                        {
                                            continue;
                                        }
                                    }
                                    ConflictInfo conflict = new ConflictInfo();
                                    // CourseInfo is the owning row from the map, while ConflictOne
                                    // and the name fields come from the member entry.
                                    conflict.CourseInfo = listdic[ciitem];
                                    conflict.ConflictType = Enum_ConflictType.InvalidClassLessthanSchedule;
                                    conflict.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(ciitem);
                                    conflict.CourseName = ciitem.CourseName;
                                    conflict.TeachAdminName = ciitem.AdminClassName;
                                    conflict.TeachClassName = ciitem.TeachingClassName;
                                    // Mode decides the condition type: mode false gives
                                    // ADJUSTCLASSINVALID and mode true gives NOSCHEDULE.
                                    if (!IsSearchSchedule)
                                    {
                                        conflict.PkConfitionType = PkConditionType.ADJUSTCLASSINVALID;
                                    }
                                    else
                                    {
                                        conflict.PkConfitionType = PkConditionType.NOSCHEDULE;
                                    }
                                    conflict.ConflicReason = "周学时小于排课学时";
                                    DicReasons.Add(conflict);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during grouping or parsing is written to the console and swallowed;
                // the caller gets whatever was collected before it.
                Console.WriteLine("#935#" + ex);
            }

            return DicReasons;
        }


        /// <summary>
        /// 统计周学时（有课程的）
        /// 针对所有教学班(没有课程的也算)所有课程（周次）的空率统计
        /// </summary>
        /// <param name="allitems"></param>
        /// <returns></returns>
        public Dictionary<CourseInfo, ConflictInfo> GetNotMeetScheduleWeekTimes(List<CourseInfo> allitems)
        {
            // Flags every row of a group when the group has more rows than its weekly allowance. A
            // group is rows sharing TeachClassId, GroupNo and SubSectionId. The result maps each
            // flagged row to one conflict.
            Dictionary<CourseInfo, ConflictInfo> DicReasons = new Dictionary<CourseInfo, ConflictInfo>();

            // Sorted on the same three columns that are passed to GroupEntityRows, as every
            // grouping call in this class does.
            allitems = allitems.OrderBy(c => c.TeachClassId).ThenBy(c => c.GroupNo).ThenBy(c => c.SubSectionId).ToList();

            String[] columns = { "TeachClassId", "GroupNo", "SubSectionId" };
            var group = CommonHelper.DataHelper.GroupEntityRows(allitems, columns);

            foreach (KeyValuePair<int, List<CourseInfo>> item in group)
            {
                List<CourseInfo> arrange = item.Value;
                if (arrange == null || arrange.Count == 0)
                {
                    continue;
                }
                CourseInfo cr = arrange.FirstOrDefault();
                // The allowance comes from the first row's WeekHour. Zero or negative allowances
                // skip the group, so teach classes with no weekly hours are never flagged.
                int szzxs = cr.WeekHour;
                if (szzxs < 1) continue;//学校每周0节课，需要过滤
                // For Optional_Specified the allowance is multiplied by the elective group choose
                // count fetched with the teach class id. Example: 4 hours with 5 classes gives 20.
                if (cr.TeachClassType == TeachClassTypeEnum.Optional_Specified)
                {
                    //查找合班组中的合班数(比如合班组中5个班合班上1门课，那么周4节课可以放到这5个班里)
                    string groupId = cr.TeachClassId;
                    if (!string.IsNullOrEmpty(groupId))
                    {
                        int num = daoConflict.GetElectiveGroupChooseNum(groupId);
                        //求得统计学时
                        szzxs = szzxs * num;
                    }
                }
                else if (cr.TeachClassType == TeachClassTypeEnum.Optional_Technological_Group)
                {
                    // Technological group rows multiply the allowance by their member count.
                    // Groups whose first row has no member list are skipped entirely.
                    if (cr.CouserInfos == null)
                        continue;

                    int CourseInfoNum = 1;
                    CourseInfoNum = cr.CouserInfos.Count;

                    szzxs *= CourseInfoNum;
                }
                int samecount = arrange.Count;
                // Rows are compared one to one with the allowance. Example: an allowance of 2 with
                // 3 rows flags all 3 rows.
                if (samecount > szzxs)//排的课时大于统计的课时
                {
                    foreach (CourseInfo item1 in item.Value)
                    {
                        CourseInfo item2 = item1;
                        List<CourseInfo> invalidList = new List<CourseInfo>();
                        // Merged rows are expanded so each member's slot and names end up in the
                        // conflict.
                        if (item2.CouserInfos != null && item2.CouserInfos.Count > 1)
                        {
                            invalidList.AddRange(item2.CouserInfos);
                        }
                        else
                        {
                            invalidList.Add(item2);
                        }
                        foreach (CourseInfo iteminvalid in invalidList)
                        {
                            ConflictInfo tmp = new ConflictInfo();
                            tmp.CourseInfo = item2;
                            tmp.ConflictType = Enum_ConflictType.InvalidClassLessthanSchedule;
                            tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(iteminvalid);
                            tmp.CourseName = iteminvalid.CourseName;
                            tmp.TeachAdminName = iteminvalid.AdminClassName;
                            tmp.TeachClassName = iteminvalid.TeachingClassName;
                            tmp.PkConfitionType = PkConditionType.NOSCHEDULE;
                            tmp.ConflicReason = "周学时小于排课学时";
                            // The map is keyed by the owning row, so for a merged row each member
                            // overwrites the previous one. Example: a row with 3 members keeps
                            // only the third member's conflict.
                            DicReasons[item2] = tmp;
                        }

                    }
                }
            }
            return DicReasons;
        }



        /// <summary>
        /// 是否任课老师不存在
        /// </summary>
        /// <param name="arrangeRow"></param>
        /// <returns></returns>
        public ConflictInfo GetInvalidTeacherUnExists(CourseInfo arrangeRow)
        {


            // Major and adjuvant id strings are joined with a comma before splitting, so either
            // side may be empty without losing the other.
            string majoradjuvant = arrangeRow.MajorTeacherIds + "," + arrangeRow.AdjuvantTeacherIds;
            List<string> loadIds = CommonHelper.DataHelper.SpliteData(majoradjuvant);
            if (loadIds.Any())
            {
                // Duplicates are removed first. One missing teacher, or one whose IsDel is 1, is
                // enough to flag the row once, whatever number of ids fail.
                bool teacherUnexists = loadIds.Distinct().Any(id =>
                {
                    var teacher = CommonDataHelper.GetTeacher(id);
                    return teacher == null || teacher.IsDel == 1;
                });
                if (teacherUnexists)
                {
                    return new ConflictInfo()
                    {
                        CourseInfo = arrangeRow,
                        ConflictType = Enum_ConflictType.TeacherViolate,
                        ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(arrangeRow),
                        ConflicReason = string.Format("任课老师不存在"),
                        CourseName = arrangeRow.CourseName,
                        TeachAdminName = arrangeRow.AdminClassName,
                        TeachClassName = arrangeRow.TeachingClassName,
                        PkConfitionType = PkConditionType.TEACHERNOTEXISTS
                    };
                }
            }
            return null;
        }

        /// <summary>
        ///  当课程只修改任课老师时起排
        /// </summary>
        /// <param name="arrangeRow"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public IEnumerable<ConflictInfo> GetInvalidTeacher(CourseInfo arrangeRow, PkSubsection item)
        {
            // A null row throws ArgumentException. The subsection is read without a null check, so
            // callers must pass one; SearchStatisticsInvalid does.
            if (arrangeRow == null)
                throw new ArgumentException("参数为空！！");

            List<ConflictInfo> lstConflict = new List<ConflictInfo>();
            ConflictInfo tmp = null;

            #region  首先去重
            // The subsection's major and adjuvant id strings are de-duplicated and written back
            // into the passed PkSubsection. The shared object is therefore changed for every later
            // reader, and repeated calls leave it unchanged.
            if (!string.IsNullOrEmpty(item.MAJOR_TEA_ID_STR))
            {
                List<string> listteachIds = CommonHelper.DataHelper.SpliteData(item.MAJOR_TEA_ID_STR).Distinct().ToList();
                item.MAJOR_TEA_ID_STR = "";

                if (listteachIds != null)
                {
                    item.MAJOR_TEA_ID_STR = CommonHelper.DataHelper.ConcatListData(listteachIds.ToList<string>());
                }
                listteachIds.Clear();
            }
            if (!string.IsNullOrEmpty(item.ADJUVANT_TEA_ID_STR))
            {
                List<string> listadminids = CommonHelper.DataHelper.SpliteData(item.ADJUVANT_TEA_ID_STR).Distinct().ToList();
                item.ADJUVANT_TEA_ID_STR = "";
                if (listadminids != null)
                {
                    item.ADJUVANT_TEA_ID_STR = CommonHelper.DataHelper.ConcatListData(listadminids.ToList<string>());
                }
                listadminids.Clear();
            }

            #endregion

            // A finding is built when either the major or the adjuvant id set differs between the
            // subsection and the row, as judged by CompareMultiValues.
            if (!CommonHelper.DataHelper.CompareMultiValues(item.MAJOR_TEA_ID_STR, arrangeRow.MajorTeacherIds) || !CommonHelper.DataHelper.CompareMultiValues(item.ADJUVANT_TEA_ID_STR, arrangeRow.AdjuvantTeacherIds))
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = arrangeRow;
                tmp.ConflictType = Enum_ConflictType.TeacherViolate;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(arrangeRow);
                string oldTeacherIds = item.MAJOR_TEA_ID_STR + "," + item.ADJUVANT_TEA_ID_STR;
                string NewTeacherIds = arrangeRow.MajorTeacherIds + "," + arrangeRow.AdjuvantTeacherIds;

                // Both id strings are turned into teacher name lists before being placed in the
                // message.
                oldTeacherIds = GetUserNames(oldTeacherIds);
                NewTeacherIds = GetUserNames(NewTeacherIds);
                tmp.CourseName = arrangeRow.CourseName;
                tmp.TeachAdminName = arrangeRow.AdminClassName;
                tmp.TeachClassName = arrangeRow.TeachingClassName;
                // The first message slot receives the names taken from the row and the second the
                // names from the subsection. The adjusted case only adds a prefix and uses its own
                // condition type.
                if (arrangeRow.isAdjust != 1)
                {
                    tmp.ConflicReason = string.Format("任课老师由'{0}'变为'{1}'", NewTeacherIds, oldTeacherIds);
                    tmp.PkConfitionType = PkConditionType.TEACHERNOTEXISTS;
                }
                else
                {
                    tmp.PkConfitionType = PkConditionType.ADJUSTTECHTEACHERCHANGE;
                    tmp.ConflicReason = string.Format("[调课]任课老师由'{0}'变为'{1}'", NewTeacherIds, oldTeacherIds);
                }
            }
            if (tmp != null)
                lstConflict.Add(tmp);
            return lstConflict;
        }

        private string GetUserNames(string ids)
        {
            // An empty split gives an empty string. Otherwise names are joined with commas and
            // repeats are dropped, so two ids that share a name show that name once.
            List<string> cacheIds = CommonHelper.DataHelper.SpliteData(ids);
            if (cacheIds == null || cacheIds.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                return string.Join(",", cacheIds.Select(id => CommonDataHelper.GetTeacherName(id)).Distinct());
            }
        }
        /// <summary>
        /// 当课程只修改教室时起排
        /// </summary>
        /// <param name="arrangeRow"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public ConflictInfo GetInvalidClassroom(CourseInfo arrangeRow, PkSubsection item)
        {
            // A null subsection returns null before the row is checked, so a null row with a null
            // subsection does not throw.
            if (item == null)
                return null;

            ConflictInfo tmp = null;
            if (arrangeRow == null)
                throw new ArgumentException("参数为空！！");

            string classroomid = arrangeRow.ClassRoomIds;
            bool isNotEqual = false;
            string conflictDesc = "上课地点由'{0}'变为'{1}'";
            int markRoomType = 0;

            // A MATCH_ROOM_TYPE that fails to parse leaves 0, which is handled like any match type
            // other than 3 and 4.
            int.TryParse(item.MATCH_ROOM_TYPE, out markRoomType);

            // Branches are tried in order. Match type 4 with rooms set, then neither 3 nor 4 with
            // no rooms, then 3 without rooms, then 3 with rooms. Otherwise, for CtlslType or
            // UnCtlslType rows, the room id strings are compared. Example: type 1 with rooms set
            // skips the first four branches.
            if (markRoomType == 4 && !string.IsNullOrEmpty(classroomid))
            {
                string newroomname = GetClassRoomNames(classroomid);
                conflictDesc = string.Format(conflictDesc, newroomname, "无需教室");
                isNotEqual = true;
            }
            else if (markRoomType != 4 && markRoomType != 3 && string.IsNullOrEmpty(classroomid))
            {
                // The expected room type is shown by name from the numeric match type, with the
                // current side described as needing no classroom.
                string exsitemRoomType = CommonDataHelper.ClassRoomTypeToString(markRoomType);
                conflictDesc = string.Format(conflictDesc, "无需教室", exsitemRoomType);
                isNotEqual = true;
            }
            else if (markRoomType == 3 && string.IsNullOrEmpty(classroomid))
            {
                conflictDesc = "指定教室类型不一致";
                isNotEqual = true;
            }
            else if (markRoomType == 3 && !string.IsNullOrEmpty(classroomid))
            {
                List<string> listroomId = CommonHelper.DataHelper.SpliteData(classroomid);
                // Only the first room id is compared. A room that cannot be found produces no
                // finding.
                ClassRoomInfo room = CommonDataHelper.GetClassRoom(listroomId.FirstOrDefault());
                if (room != null)
                {
                    if (room.RoomTypeId != item.ROOM_TYPE)
                    {
                        conflictDesc = "教室类型不一致";
                        isNotEqual = true;
                    }
                }
            }
            else if (arrangeRow.ClassRoomType == ClassRoomTypeEnum.CtlslType || arrangeRow.ClassRoomType == ClassRoomTypeEnum.UnCtlslType)
            {
                // The subsection's room ids are compared with the row's, and both are shown as
                // room names in the message.
                if (!CommonHelper.DataHelper.CompareMultiValues(item.CLASS_ROOM_ID_STR, arrangeRow.ClassRoomIds))
                {
                    string oldroomname = "";
                    string newroomname = "";
                    oldroomname = GetClassRoomNames(item.CLASS_ROOM_ID_STR);
                    newroomname = GetClassRoomNames(arrangeRow.ClassRoomIds);
                    conflictDesc = string.Format(conflictDesc, newroomname, oldroomname);
                    isNotEqual = true;
                }
            }

            // At most one finding. The adjusted flag only selects the condition type.
            if (isNotEqual)
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = arrangeRow;
                tmp.ConflictType = Enum_ConflictType.ClassroomViolate;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(arrangeRow);
                tmp.ConflicReason = conflictDesc;
                tmp.CourseName = arrangeRow.CourseName;
                tmp.TeachAdminName = arrangeRow.AdminClassName;
                tmp.TeachClassName = arrangeRow.TeachingClassName;
                if (arrangeRow.isAdjust != 1)
                {
                    tmp.PkConfitionType = PkConditionType.CLASSROOMCHANGE;
                }
                else
                {
                    tmp.PkConfitionType = PkConditionType.ADJUSTCLASSROOMCHANGE;
                }
            }
            return tmp;
        }

        /// <summary>
        ///  获取教室名称
        /// </summary>
        private string GetClassRoomNames(string ids)
        {
            // Null or empty ids give an empty string. Otherwise each id is looked up in order and
            // the names are joined with commas, keeping repeats.
            string toArr = "";
            if (string.IsNullOrEmpty(ids))
            {
                return toArr;
            }
            List<string> classRoomIdList = CommonHelper.DataHelper.SpliteData(ids);
            if (classRoomIdList == null || classRoomIdList.Count == 0)
            {
                return toArr;
            }
            else
            {
                List<string> rommNameList = new List<string>();
                foreach (var tmp in classRoomIdList)
                {
                    rommNameList.Add(CommonDataHelper.GetClassRoomName(tmp, false));
                }
                if (rommNameList == null) return string.Empty;
                return string.Join(",", rommNameList);
            }
        }




        /// <summary>
        /// 当课程只修改主行政班级时起排
        /// </summary>
        /// <param name="arrangeRow"></param>
        /// <returns></returns>
        public ConflictInfo GetInvalidClass(CourseInfo arrangeRow)
        {
            // Throws ArgumentException for a null row. Only the counts are compared, so a
            // different set of admin classes of the same size is not reported.
            ConflictInfo tmp = null;
            if (arrangeRow == null)
                throw new ArgumentException("参数为空！！");
            bool isNotEqual = false;
            string conflictDesc = "主修班级由'{0}'变为'{1}'";
            string classId = arrangeRow.TeachClassId;
            List<PkTeachingAdminClassMiddle> oldClass = CommonDataHelper.ClassMiddle.Where(c => c.PK_TEACH_CLASS_ID == classId).ToList();
            // Example: ClassMiddle links 3 admin classes to the teach class while the row stores
            // 2, so the message names all 3 linked classes.
            if (oldClass.Count != arrangeRow.AdminClassIds.Count())
            {
                List<string> adminnameLst = new List<string>();
                oldClass.ForEach(n => adminnameLst.Add(CommonDataHelper.GetAdminClassName(n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID)));
                conflictDesc = string.Format(conflictDesc, arrangeRow.AdminClassName, CommonHelper.DataHelper.ConcatListData(adminnameLst));
                isNotEqual = true;
            }

            if (isNotEqual)
            {
                tmp = new ConflictInfo();
                tmp.CourseInfo = arrangeRow;
                // The conflict type reuses ScheduleStartEndWeek; the admin class mismatch is
                // carried by ADMINNOEQUALTOSUBSECTION.
                tmp.ConflictType = Enum_ConflictType.ScheduleStartEndWeek;
                tmp.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(arrangeRow);
                tmp.ConflicReason = conflictDesc;
                tmp.CourseName = arrangeRow.CourseName;
                tmp.TeachAdminName = arrangeRow.AdminClassName;
                tmp.TeachClassName = arrangeRow.TeachingClassName;
                tmp.PkConfitionType = PkConditionType.ADMINNOEQUALTOSUBSECTION;
            }
            return tmp;
        }

        /// <summary>
        /// 获取已安排课程
        /// </summary>
        /// <param name="unArranged"></param>
        /// <returns></returns>
        public List<CourseInfo> GetArrangedCoursesAll(List<CourseInfo> unArranged)
        {
            // Null or empty input returns an empty list. Rows are sorted by week, day, section and
            // time type, then merged week by week.
            List<CourseInfo> arrangedCoruses = new List<CourseInfo>();
            if (unArranged == null || !unArranged.Any()) return arrangedCoruses;
            List<CourseInfo> courses = unArranged.OrderBy(c => c.Week).ThenBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            // GroupBy keeps first-appearance order, so after the sort the weeks come out in
            // ascending order.
            List<KeyValuePair<int, List<CourseInfo>>> timeCourses = courses.GroupBy(c => c.Week)
                                   .Select(m => new KeyValuePair<int, List<CourseInfo>>(m.Key, m.AsEnumerable().ToList())).ToList();
            foreach (var item in timeCourses)
            {
                if (item.Value != null && item.Value.Any())
                {
                    var tmp = GetArrangedCoruses(item.Value);
                    if (tmp != null && tmp.Any())
                    {
                        arrangedCoruses.AddRange(tmp);
                    }
                }
            }
            return arrangedCoruses;

        }
        /// <summary>
        /// 获取已安排课程
        /// </summary>
        /// <param name="unArranged"></param>
        /// <returns></returns>
        public List<CourseInfo> GetArrangedCoruses(List<CourseInfo> unArranged)
        {
            // Common course rows are merged first, then Optional_Specified and technological group
            // rows, both in main display mode.
            List<CourseInfo> arrangedCoruses = new List<CourseInfo>();
            List<CourseInfo> tmp = GetArrangedGeneral(unArranged);

            if (tmp != null)
            {
                arrangedCoruses.AddRange(tmp);
            }
            List<CourseInfo> lstOption = GetGroupedCourse(unArranged, true);
            if (lstOption != null)
            {
                arrangedCoruses.AddRange(lstOption);
            }
            return arrangedCoruses;
        }
        /// <summary>
        /// 排课的数据行
        /// </summary>
        /// <param name="listCourse">行政班信息</param>
        /// <returns>课表(行政班)排课行</returns>
        private List<CourseInfo> GetArrangedGeneral(List<CourseInfo> listCourse)
        {
            // Only CommonCourse rows are merged, grouped by ClassId, weekday, section and time
            // type.
            List<CourseInfo> lstArranged = new List<CourseInfo>();
            List<CourseInfo> lstCourse = listCourse.Where(c => c.TeachClassType == TeachClassTypeEnum.CommonCourse).ToList();
            String[] columns = { "ClassId", "WeekDay", "Section", "TimeType" };
            lstCourse = lstCourse.OrderBy(c => c.ClassId).ThenBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            Dictionary<int, List<CourseInfo>> group = CommonHelper.DataHelper.GroupEntityRows(lstCourse, columns);
            foreach (KeyValuePair<int, List<CourseInfo>> item in group)
            {
                //搜索到相同序号的排课行数据
                List<CourseInfo> oneGroup = item.Value;
                if (oneGroup != null)
                {
                    if (oneGroup.Count == 1)
                    {
                        //一门课程信息
                        CourseInfo cim = oneGroup.FirstOrDefault();
                        // A single row is cloned, so the caller's object is not changed.
                        lstArranged.Add(cim.Clone());
                    }
                    else if (oneGroup.Count > 1)
                    {
                        // For several rows the first row itself is changed, not a clone. The other
                        // rows' admin class ids are appended with '@' and their names with ','.
                        // Example: rows a, b, c in one slot give AdminClassId "a@b@c".
                        CourseInfo cim = oneGroup.FirstOrDefault();
                        for (int i = 1; i < oneGroup.Count; i++)
                        {
                            CourseInfo arrangedRow = oneGroup[i];
                            string adminClassId = arrangedRow.AdminClassId;
                            string adminClassName = arrangedRow.AdminClassName;
                            cim.AdminClassId += string.Format("@{0}", adminClassId);
                            cim.AdminClassName += string.Format(",{0}", adminClassName);
                        }
                        lstArranged.Add(cim);
                    }
                }
            }
            return lstArranged;
        }


        /// <summary>
        /// （合班）（选修）（组合班）的已排课程行
        /// </summary>
        /// <param name="listCourseInfos">合班主课表</param>
        /// <returns>排课行的课程信息</returns>
        private List<CourseInfo> GetGroupedCourse(List<CourseInfo> listCourseInfos, bool isMainDisplay)
        {
            // Null or empty input gives an empty list. Rows are sorted by GroupId before the two
            // kinds are split out.
            List<CourseInfo> listConflict = new List<CourseInfo>();
            if (listCourseInfos == null || listCourseInfos.Count == 0)
            {
                return listConflict;
            }
            listCourseInfos = listCourseInfos.OrderBy(x => x.GroupId).ToList();
            List<CourseInfo> listall = listCourseInfos.Cast<CourseInfo>().Where(ciOptional => ciOptional.TeachClassType == TeachClassTypeEnum.Optional_Specified).ToList();
            List<CourseInfo> listallOptinal = null;
            // Main display merges Optional_Specified rows per group and slot; the other mode
            // merges per group number only.
            if (isMainDisplay)
            {
                listallOptinal = GetMainGridOptional(listall);
            }
            else
            {
                listallOptinal = GetSpecifiedOptional(listall);
            }
            listConflict.AddRange(listallOptinal);

            // Technological group rows go through GetTeachClass with the same display flag.
            List<CourseInfo> listTechGroup = listCourseInfos.Cast<CourseInfo>().Where(ciTechGroup => ciTechGroup.TeachClassType == TeachClassTypeEnum.Optional_Technological_Group).ToList();
            List<CourseInfo> techCourselist = GetTeachClass(listTechGroup, isMainDisplay);
            listConflict.AddRange(techCourselist);
            return listConflict;
        }

        /// <summary>
        /// 特选选修组
        /// </summary>
        /// <param name="listOptional"></param>
        /// <returns></returns>
        private List<CourseInfo> GetSpecifiedOptional(List<CourseInfo> listOptional)
        {
            // Each GroupNo becomes one head row. The head is a clone of the first row and is also
            // the first entry of its own CouserInfos, followed by clones of the rest.
            List<CourseInfo> optionalCourselist = new List<CourseInfo>();
            if (listOptional == null || listOptional.Count == 0)
            {
                return optionalCourselist;
            }
            String[] columns = { "GroupNo" };
            listOptional = listOptional.OrderBy(c => c.GroupNo).ToList();
            //得到的是按分组后的结果集
            Dictionary<int, List<CourseInfo>> group = CommonHelper.DataHelper.GroupEntityRows(listOptional, columns);
            foreach (KeyValuePair<int, List<CourseInfo>> item in group)
            {
                List<CourseInfo> tmpList = item.Value;
                //这组数据（一些教学班每周几的第几节课都是一样的）要归纳成一条
                CourseInfo oneCourseInfo = null;
                for (int i = 0; i < tmpList.Count; i++)
                {
                    CourseInfo tmpRow = tmpList[i];
                    if (oneCourseInfo == null)
                    {
                        // Members are clones, so the caller's rows are never changed by later
                        // renaming or id resets.
                        var ccw = tmpRow.Clone();
                        oneCourseInfo = ccw;
                        oneCourseInfo.CouserInfos = new List<CourseInfo>() { ccw };
                    }
                    else
                    {
                        oneCourseInfo.CouserInfos.Add(tmpRow.Clone());
                    }
                }
                optionalCourselist.Add(oneCourseInfo);
            }
            return optionalCourselist;
        }

        /// <summary>
        /// 选修组
        /// </summary>
        /// <param name="listOptional"></param>
        /// <returns></returns>
        private List<CourseInfo> GetMainGridOptional(List<CourseInfo> listOptional)
        {
            // Groups by GroupNo, weekday, section and time type, so each slot of an elective group
            // becomes one head row with cloned members.
            List<CourseInfo> optionalCourselist = new List<CourseInfo>();
            String[] columns = { "GroupNo", "WeekDay", "Section", "TimeType" };
            listOptional = listOptional.OrderBy(c => c.GroupNo).ThenBy(c => c.WeekDay).ThenBy(c => c.Section).ThenBy(c => c.TimeType).ToList();
            //得到的是按分组后的结果集
            Dictionary<int, List<CourseInfo>> group = CommonHelper.DataHelper.GroupEntityRows(listOptional, columns);
            // The dictionary is read by index 0 to Count-1, relying on GroupEntityRows returning
            // consecutive keys from 0.
            for (int i = 0; i < group.Count; i++)
            {
                List<CourseInfo> tmpList = group[i];
                //这组数据（一些教学班每周几的第几节课都是一样的）要归纳成一条
                if (tmpList == null || tmpList.Count == 0)
                {
                    continue;
                }
                CourseInfo oneCourseInfo = null;
                for (int j = 0; j < tmpList.Count; j++)
                {
                    CourseInfo tmpRow = tmpList[j];
                    if (oneCourseInfo == null)//拷贝第一条
                    {
                        var ccw = tmpRow.Clone();
                        oneCourseInfo = ccw;
                        oneCourseInfo.CouserInfos = new List<CourseInfo>() { ccw };
                    }
                    else
                    {
                        oneCourseInfo.CouserInfos.Add(tmpRow.Clone());
                    }
                }
                optionalCourselist.Add(oneCourseInfo);
            }
            return optionalCourselist;
        }
        /// <summary>
        /// 获取排课课程信息
        /// </summary>
        /// <param name="listAll">按主修班级id搜索排课信息</param>
        /// <returns>课程信息集</returns>
        private List<CourseInfo> GetTeachClass(List<CourseInfo> listAll, bool isMainDisplay)
        {
            // An empty list returns empty. Outside main display, groups are built by GroupNo only,
            // and each group of n rows yields n head rows with rotated letters. Groups of one row
            // yield nothing.
            List<CourseInfo> lstCourseInfos = new List<CourseInfo>();
            if (listAll.Count > 0)
            {
                if (!isMainDisplay)
                {
                    String[] organizeColumns = { "GroupNo" };
                    listAll = listAll.OrderBy(c => c.GroupNo).ToList();

                    var organizeArray = CommonHelper.DataHelper.GroupEntityRows(listAll, organizeColumns);
                    for (int i = 0; i < organizeArray.Count; i++)
                    {
                        var tmplistdtable = organizeArray[i];
                        if (tmplistdtable != null && tmplistdtable.Count > 1)
                        {
                            for (int j = 0; j < tmplistdtable.Count; j++)
                            {
                                List<int> serialList = new List<int>();
                                // Rotation starts at j. Example: 3 rows give A,B,C for j 0, then
                                // B,C,A, then C,A,B.
                                List<string> groupNameLst = AssignNumber(j, tmplistdtable.Count, out serialList);

                                CourseInfo arrangedItem = GetTeachGroupCourse(tmplistdtable, groupNameLst, isMainDisplay);
                                // Little group ids and names are looked up again after the rows
                                // were renamed, so each rotation can map to different group
                                // records.
                                ResetTechLittleGroupId(arrangedItem.CouserInfos);

                                lstCourseInfos.Add(arrangedItem);
                            }
                        }
                    }
                }
                else
                {
                    // Main display instead groups by group number and slot and names the members
                    // from the first row's group letter.
                    lstCourseInfos = GetArrangedTechClass(listAll);

                }
            }
            return lstCourseInfos;
        }

        /// <summary>
        /// 搜索排课区域显示出的数据
        /// </summary>
        /// <param name="listAll"></param>
        /// <returns></returns>
        private List<CourseInfo> GetArrangedTechClass(List<CourseInfo> listAll)
        {
            // Only groups with more than one row in the same group number and slot produce a head
            // row; single rows are dropped.
            List<CourseInfo> lstCourseInfos = new List<CourseInfo>();
            String[] columnsTestSet = { "GroupNo", "WeekDay", "Section", "TimeType" };
            listAll = listAll.OrderBy(c=>c.GroupNo).ThenBy(c=>c.WeekDay).ThenBy(c=>c.Section).ThenBy(c=>c.TimeType).ToList();
            
            Dictionary<int, List<CourseInfo>> tmplistdtable = CommonHelper.DataHelper.GroupEntityRows(listAll, columnsTestSet);

            for (int i = 0; i < tmplistdtable.Count; i++)
            {
                var oneGroup = tmplistdtable[i];
                if (oneGroup != null && oneGroup.Count > 1)
                {
                    // The rotation start comes from the first row's GroupingName: "B组" gives 1,
                    // "C组" gives 2, anything else 0. Example: 3 rows starting at "B组" get B, C, A.
                    int start = 0;
                    string groupname = oneGroup.FirstOrDefault().GroupingName;
                    if (groupname == "B组")
                    {
                        start = 1;
                    }
                    else if (groupname == "C组")
                    {
                        start = 2;
                    }
                    List<int> serialList = new List<int>();
                    List<string> groupNameLst = AssignNumber(start, oneGroup.Count, out serialList);

                    CourseInfo arrangedItem = GetTeachGroupCourse(oneGroup, groupNameLst, true);
                    // Ids are reset while members still carry their original group names, before
                    // the renaming loop below.
                    ResetTechLittleGroupId(arrangedItem.CouserInfos);
                    //重新名称组号
                    for (int j = 0; j < groupNameLst.Count; j++)
                    {
                        string grpName = groupNameLst[j];
                        // CouserInfos lists members in the same order as oneGroup, with the head
                        // first, so index j matches the j-th assigned letter.
                        CourseInfo courseItem = arrangedItem.CouserInfos[j];
                        courseItem.GroupingName = string.Format("{0}组", grpName);
                    }
                    lstCourseInfos.Add(arrangedItem);

                }
            }
            return lstCourseInfos;
        }

        /// <summary>
        /// 分配序号
        /// </summary>
        /// <param name="totalTime"></param>
        /// <param name="time"></param>
        private List<string> AssignNumber(int time, int totalTime, out List<int> listSerial)
        {
            // Returns totalTime letters starting at index time and wrapping to 0 on reaching
            // totalTime; the matching indexes are returned through listSerial. Example: time 1 and
            // totalTime 3 give indexes 1, 2, 0, so B, C, A.
            listSerial = new List<int>();
            List<KeyValuePair<int, string>> keyValues = new List<KeyValuePair<int, string>>();
            keyValues.Add(new KeyValuePair<int, string>(0, "A"));
            keyValues.Add(new KeyValuePair<int, string>(1, "B"));
            keyValues.Add(new KeyValuePair<int, string>(2, "C"));
            keyValues.Add(new KeyValuePair<int, string>(3, "D"));
            keyValues.Add(new KeyValuePair<int, string>(4, "E"));
            keyValues.Add(new KeyValuePair<int, string>(5, "F"));
            keyValues.Add(new KeyValuePair<int, string>(6, "G"));
            keyValues.Add(new KeyValuePair<int, string>(7, "H"));
            keyValues.Add(new KeyValuePair<int, string>(8, "I"));
            keyValues.Add(new KeyValuePair<int, string>(9, "J"));

            // Only indexes 0 to 9 have letters. A higher index finds no pair and yields a null
            // name.
            List<int> allTimes = new List<int>();
            var listNameSpace = new List<string>();
            // i counts the values emitted while time advances in the loop header. The wrap test is
            // an equality check, so a start above totalTime would not wrap.
            for (int i = 0; ; time++)
            {
                if (i == totalTime)
                {
                    break;
                }
                if (time == totalTime)
                {
                    time = 0;
                }
                allTimes.Add(time);
                i++;
            }

            for (int i = 0; i < allTimes.Count; i++)
            {
                int curSerial = allTimes[i];
                string name = "";
                //查找键值对
                KeyValuePair<int, string> searchone = keyValues.Where(p => p.Key == curSerial).FirstOrDefault();
                // FirstOrDefault on a struct list returns a default pair when nothing matches, so
                // name becomes null rather than throwing.
                name = searchone.Value;

                listNameSpace.Add(name);
                listSerial.Add(curSerial);
            }
            return listNameSpace;
        }

        /// <summary>
        /// 拼接 课程组的课程信息
        /// </summary>
        /// <param name="oneGroup"></param>
        /// <param name="liastAssign"></param>
        /// <param name="isMainDisplay"></param>
        /// <returns></returns>
        private CourseInfo GetTeachGroupCourse(List<CourseInfo> oneGroup, List<string> liastAssign, bool isMainDisplay)
        {
            // Every row is cloned. The first clone becomes the head and its own first member.
            // Outside main display each clone is renamed from liastAssign, which must have at
            // least as many names as rows.
            CourseInfo oneCourseInfo = null;
            for (int i = 0; i < oneGroup.Count; i++)
            {
                CourseInfo tmpCourseInfo = oneGroup[i].Clone();
                if (!isMainDisplay)
                {
                    string newGroup = liastAssign[i];
                    tmpCourseInfo.GroupingName = string.Format("{0}组", newGroup);
                }

                if (oneCourseInfo == null)
                {
                    oneCourseInfo = tmpCourseInfo;
                    oneCourseInfo.CouserInfos = new List<CourseInfo>() { tmpCourseInfo };
                }
                else
                {
                    //后面的班级名称+id，拼接在当前行上展示
                    oneCourseInfo.CouserInfos.Add(tmpCourseInfo);
                }
            }
            return oneCourseInfo;
        }
        /// <summary>
        ///  重置小组编号和名称
        /// </summary>
        private void ResetTechLittleGroupId(List<CourseInfo> courses)
        {
            // The group table is queried on every call and filtered per group number through a
            // DataView.
            DataTable table = daoMiddleCourseGrid.QueryTeachGroupRows();
            DataView dview = new DataView(table);
            List<string> temp = new List<string>();
            temp.Add("GroupNo");
            // The local list is re-sorted, but the member objects are shared, so the caller's
            // members receive the new ids and names.
            courses = courses.OrderBy(c => c.GroupNo).ToList();

            var group = CommonHelper.DataHelper.GroupEntityRows(courses, temp.ToArray());
            if (group == null) return;
            for (int i = 0; i < group.Count; i++)
            {
                List<CourseInfo> courseConflicts = group[i];
                string groupID = "";
                // Only group numbers with more than one member are updated; single members keep
                // their ids.
                if (courseConflicts != null && courseConflicts.Count > 1)
                {
                    CourseInfo courseInfo = courseConflicts.FirstOrDefault();
                    if (courseInfo != null)
                    {
                        groupID = courseInfo.GroupNo;
                        // Single quotes are doubled so the group number can sit inside the
                        // filter's quoted literal.
                        dview.RowFilter = string.Format("PK_TEACH_GROUP_ID = '{0}'", (groupID ?? string.Empty).Replace("'", "''"));
                    }

                    foreach (CourseInfo courseInfo2 in courseConflicts)
                    {
                        string groupName = courseInfo2.GroupingName;
                        // A member is matched to a little group by exact GroupName; unmatched
                        // members keep their old GroupId.
                        var tmpdv = dview.Cast<DataRowView>().Where(drv => drv["GroupName"].ToString() == groupName).FirstOrDefault();
                        if (tmpdv != null)
                        {
                            courseInfo2.GroupId = tmpdv["Id"].ToString();
                            courseInfo2.TeachLittleGroupName = tmpdv["GroupName"].ToString();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// //=======按课程（周次）统计班级冲突（全校）区别于教师冲突======）========
        /// </summary>
        /// <param name="courses">课程（周次）</param>
        public List<ReasonInfo> PlatoonByTerm(List<CourseInfo> courses)
        {
            // Rows are first bucketed by the id of the subsection covering their teach class and
            // week. Then every subsection with KNOB_ROW of at least 2 and KNOB_ROW_NUM of at least
            // 1 is checked, even when none of its rows were bucketed.
            List<ReasonInfo> listinfo = new List<ReasonInfo>();

            Dictionary<string, List<CourseInfo>> subsectionGourp = new Dictionary<string, List<CourseInfo>>();
            foreach (CourseInfo cim in courses)
            {
                if (!string.IsNullOrEmpty(cim.TeachClassId))
                {
                    // Rows with an empty TeachClassId or no covering subsection are left out of
                    // all checks.
                    PkSubsection subsection = CommonDataHelper.GetSubsection(cim.TeachClassId, cim.Week);
                    if (subsection != null)
                    {
                        string aid = subsection.ID;
                        if (!subsectionGourp.ContainsKey(aid))
                        {
                            subsectionGourp.Add(aid, new List<CourseInfo>() { cim });
                        }
                        else
                        {
                            subsectionGourp[aid].Add(cim);
                        }
                    }
                }
            }

            foreach (PkSubsection subsection in CommonDataHelper.Subsections)
            {
                List<CourseInfo> targetCourses = new List<CourseInfo>();
                if (subsectionGourp.ContainsKey(subsection.ID))
                {
                    targetCourses = subsectionGourp[subsection.ID];
                }
                // Subsections that need no consecutive block, or zero blocks, are skipped.
                if (subsection.KNOB_ROW < 2 || subsection.KNOB_ROW_NUM < 1)
                {
                    continue;
                }

                PkTeachClass teachClass = CommonDataHelper.GetTeachClass(subsection.PK_TEACH_CLASS_ID);
                if (teachClass == null) continue;

                // Little groups are those sharing the teach class's PK_GROUP_ID. Elective classes
                // are teach classes of TEACH_CLASS_TYPE 3 in the same group.
                List<PkTeachLittleGroup> littleGroup = CommonDataHelper.LittleGroups.Where(n => n.PK_TEACH_GROUP_ID == teachClass.PK_GROUP_ID).ToList();
                List<PkTeachClass> electiveClass = CommonDataHelper.DicTeachClass.Select(n => n.Value).Where(n => n.TEACH_CLASS_TYPE == 3 && n.PK_GROUP_ID == teachClass.PK_GROUP_ID).ToList();
                List<ReasonInfo> tmpReasonInfo = new List<ReasonInfo>();
                // Little groups take precedence. Elective classes are used only when there are no
                // little groups, and the plain teach class only when neither exists.
                if ((littleGroup == null || littleGroup.Count == 0) && (electiveClass == null || electiveClass.Count == 0))
                {//处理班级连排
                    tmpReasonInfo = PlatoonBySubsection(targetCourses, subsection, null, null);
                    if (tmpReasonInfo == null) continue;
                    listinfo.AddRange(tmpReasonInfo);
                }
                else if (littleGroup != null && littleGroup.Count > 0)//处理小组连排
                {

                    // Each little group is checked on its own, so one subsection can produce one
                    // reason per group per failing week.
                    foreach (PkTeachLittleGroup group in littleGroup)
                    {
                        tmpReasonInfo = PlatoonBySubsection(targetCourses, subsection, group, null);
                        if (tmpReasonInfo != null)
                        {
                            listinfo.AddRange(tmpReasonInfo);
                        }
                    }
                }
                else if (electiveClass != null && electiveClass.Count > 0)//处理组合班连排（老师冲突）
                {
                    foreach (PkTeachClass itemTeachClass in electiveClass)
                    {
                        tmpReasonInfo = PlatoonBySubsection(targetCourses, subsection, null, itemTeachClass);
                        if (tmpReasonInfo != null)
                        {
                            listinfo.AddRange(tmpReasonInfo);
                        }
                    }
                }
            }
            return listinfo;



        }

        /// <summary>
        ///  处理教学班（班级，小组，组合班）班级连排
        /// </summary>
        /// <param name="courses"></param>
        /// <param name="subsection"></param>
        /// <param name="littleGroup"></param>
        /// <param name="teachClass"></param>
        /// <returns></returns>
        public List<ReasonInfo> PlatoonBySubsection(List<CourseInfo> courses, PkSubsection subsection, PkTeachLittleGroup littleGroup, PkTeachClass teachClass)
        {

            // Keeps rows that contain the subsection's teach class, then checks each week from
            // WEEK_BEGIN to WEEK_END inclusive. A week is checked only if it has at least
            // WEEK_HOUR rows, and it is reported when CheckPlatoon counts fewer than KNOB_ROW_NUM
            // blocks.
            List<ReasonInfo> listinfo = new List<ReasonInfo>();
            courses = courses.FindAll(n => n.ContainsTeachClassId(subsection.PK_TEACH_CLASS_ID)).ToList();

            List<CourseInfo> InvalidplatoonCourses = null;

            for (int i = subsection.WEEK_BEGIN; i < subsection.WEEK_END + 1; i++)
            {
                List<CourseInfo> courseList = null;
                // Without an elective class, rows are narrowed to the little group by GroupId when
                // one is given; with one, rows are matched by GroupNo against the class's
                // PK_GROUP_ID.
                if (teachClass == null)
                {
                    courseList = courses.FindAll(n => n.Week == i && (littleGroup == null || n.GroupId == littleGroup.ID)).ToList();
                }
                else
                {
                    courseList = courses.FindAll(n => n.Week == i && (teachClass == null || n.GroupNo == teachClass.PK_GROUP_ID)).ToList();
                }
                if (courseList != null && courseList.Count >= Convert.ToInt32(subsection.WEEK_HOUR))
                {
                    InvalidplatoonCourses = new List<CourseInfo>();
                    // CheckPlatoon returns the number of complete blocks and fills
                    // InvalidplatoonCourses with the rows that could not be placed in one.
                    int count = this.CheckPlatoon(courseList, subsection.KNOB_ROW, out InvalidplatoonCourses);
                    if (count < subsection.KNOB_ROW_NUM)
                    {
                        // The reporting teach class is the given elective class, or the
                        // subsection's own teach class when none is given.
                        PkTeachClass tc = teachClass == null ? CommonDataHelper.GetTeachClass(subsection.PK_TEACH_CLASS_ID) : teachClass;
                        string groupName = string.Format("教学班{0}连排条件不满足", CommonDataHelper.GetTeachClassName(tc.ID));

                        List<ConflictInfo> invalidInfo = new List<ConflictInfo>();
                        foreach (CourseInfo item in InvalidplatoonCourses)
                        {
                            ConflictInfo conflictInfo = new ConflictInfo();
                            conflictInfo.PkConfitionType = PkConditionType.TECHTEACHERCHANGE;
                            conflictInfo.CourseInfo = item;
                            conflictInfo.ConflictType = Enum_ConflictType.TECHCLASSINVALID;
                            conflictInfo.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(item);
                            conflictInfo.CourseName = tc == null ? string.Empty : CommonDataHelper.GetCourseName(tc.KC_COURSE_ID);
                            PkTeachingAdminClassMiddle middle = CommonDataHelper.ClassMiddle.FirstOrDefault(n => n.PK_TEACH_CLASS_ID == tc.ID);
                            conflictInfo.TeachAdminName = middle == null ? string.Empty : CommonDataHelper.GetAdminClassName(middle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID);
                            conflictInfo.TeachClassName = CommonDataHelper.GetTeachClassName(tc.ID) + (littleGroup == null ? string.Empty : "-" + littleGroup.GROUP_NAME);
                            conflictInfo.ConflicReason = groupName;
                            invalidInfo.Add(conflictInfo);
                        }
                        ReasonInfo invalidReasonInfo = new ReasonInfo();
                        invalidReasonInfo.TeachClassId = tc.ID;
                        // One ReasonInfo per failing week, whose conflicts are the rows
                        // CheckPlatoon left out of blocks. It can be empty when the shortfall
                        // comes only from blocks being too few.
                        invalidReasonInfo.Reasons = new List<string> { groupName };
                        invalidReasonInfo.Confilicts = new List<ConflictInfo>();
                        invalidReasonInfo.Confilicts = invalidInfo;
                        listinfo.Add(invalidReasonInfo);
                    }
                }
            }
            return listinfo;
        }

        /// <summary>
        /// 校验连排基本条件
        /// </summary>
        /// <param name="courses">课程</param>
        /// <param name="knobRow">连堂数</param>
        /// <param name="invalidPlatoonCourses">不满足连排条件的课程</param>
        /// <returns>满足连排课程课时总数</returns>
        public int CheckPlatoon(List<CourseInfo> courses, int knobRow, out List<CourseInfo> invalidPlatoonCourses)
        {
            // Counts how many complete blocks of knobRow consecutive sections the rows form. Each
            // unvisited row grows a run of same-day, same-time-type rows up and down until a gap.
            // Example: AM with 4 sections, knobRow 2, rows at Monday AM 1, 2, 3 give one run of 3,
            // which counts 1 block and puts section 3 into the invalid list.
            List<CourseInfo> arrangeCoursList = new List<CourseInfo>();
            invalidPlatoonCourses = new List<CourseInfo>();
            int sum = 0;
            if (courses == null || courses.Count == 0)
            {
                return sum;
            }


            // Null or empty input returns 0 with an empty invalid list.
            foreach (CourseInfo item in courses)
            {
                int count = 1;
                // Rows already absorbed into an earlier run are skipped, so each row is counted in
                // at most one run.
                if (arrangeCoursList.Contains(item)) continue;
                List<CourseInfo> platoonCourses = new List<CourseInfo>();
                arrangeCoursList.Add(item);
                platoonCourses.Add(item);
                bool start = false;
                // Counts per time type feed the cross time type logic below. The starting time
                // type is only incremented for rows found above the starting row.
                Dictionary<TimeTypeEnum, int> currentCourseCount = new Dictionary<TimeTypeEnum, int>();
                currentCourseCount.Add(item.TimeType, 0);
                int startIndex = item.Section;
                int endIndex = item.Section;
                bool end = false;
                if (item.Section > 1)
                {
                    //查找上节课
                    for (int i = item.Section - 1; i > 0; i--)
                    {
                        // Looks for the section just above on the same day and time type. Reaching
                        // section 1 marks the run as starting at the top, and a gap ends the
                        // upward walk.
                        CourseInfo item2 = courses.FirstOrDefault(n => n.Section == i && n.WeekDay == item.WeekDay && n.TimeType == item.TimeType);
                        if (item2 != null)
                        {
                            arrangeCoursList.Add(item2);
                            platoonCourses.Add(item2);
                            count++;
                            if (i == 1)
                            {
                                start = true;
                            }
                            startIndex = i;
                            currentCourseCount[item.TimeType] = currentCourseCount[item.TimeType] + 1;
                        }
                        else
                        {
                            i = 0;
                        }
                    }
                }
                else
                {
                    // A row in section 1 is itself the top of its time type.
                    start = true;
                }
                // The section count of the row's time type bounds the downward walk; reaching it
                // marks the run as touching the end.
                int lastKnob = GetTimeTypeKnob(item.TimeType);
                if (item.Section < lastKnob)
                {
                    //查找下节课
                    for (int i = item.Section + 1; i < lastKnob + 1; i++)
                    {
                        // Looks for the next section below. A gap ends the walk by pushing i past
                        // the last section.
                        CourseInfo item2 = courses.FirstOrDefault(n => n.Section == i && n.WeekDay == item.WeekDay && n.TimeType == item.TimeType);
                        if (item2 != null)
                        {
                            arrangeCoursList.Add(item2);
                            platoonCourses.Add(item2);
                            count++;
                            if (i == lastKnob)
                            {
                                end = true;
                            }
                            endIndex = i;
                        }
                        else
                        {
                            i = lastKnob + 1;
                        }
                    }
                }
                else
                {
                    end = true;
                }

                #region 上下午或上下晚 查相邻时间类型 （组成一个时间段）
                // Runs can only extend into neighbouring time types when knobRow is longer than
                // the sections available in the row's own time type.
                if (knobRow > lastKnob)
                {
                    //上午-分段大于周课程个数，看下午是否连排
                    if (start && item.TimeType != TimeTypeEnum.AM)
                    {
                        //查找相邻时间段课程(可能只存在一个相邻的上午或者下午时间段)
                        for (int i = ((int)item.TimeType) - 1; i > ((int)TimeTypeEnum.AM) - 1; i--)
                        {
                            // lastKnob is reassigned to each scanned time type's section count.
                            // The single time type check at the end of the loop uses this changed
                            // value.
                            lastKnob = GetTimeTypeKnob((TimeTypeEnum)i);

                            currentCourseCount.Add((TimeTypeEnum)i, 0);
                            //查找上个时间段的课程
                            for (int j = 1; j < lastKnob + 1; j++)
                            {
                                // Earlier time types are scanned from their section 1 onward, and
                                // the first gap stops both the inner and the outer loop.
                                CourseInfo item2 = courses.FirstOrDefault(n => n.Section == j && n.WeekDay == item.WeekDay && (int)n.TimeType == i);
                                if (item2 != null)
                                {
                                    arrangeCoursList.Add(item2);
                                    platoonCourses.Add(item2);
                                    count++;
                                    if (i == lastKnob)
                                    {
                                        end = true;
                                    }
                                    currentCourseCount[(TimeTypeEnum)i] = currentCourseCount[(TimeTypeEnum)i] + 1;
                                }
                                else
                                {
                                    j = lastKnob + 1;
                                    i = ((int)TimeTypeEnum.AM) - 1;
                                }
                            }
                        }
                    }
                    // When the run reaches the end of its time type and this is not Night, later
                    // time types are scanned the same way from their section 1.
                    if (end && item.TimeType != TimeTypeEnum.Night)
                    {
                        //下午一节课
                        for (int i = ((int)item.TimeType) + 1; i < ((int)TimeTypeEnum.Night) + 1; i++)
                        {
                            lastKnob = GetTimeTypeKnob((TimeTypeEnum)i);

                            currentCourseCount.Add((TimeTypeEnum)i, 0);
                            for (int j = 1; j < lastKnob + 1; j++)
                            {
                                CourseInfo item2 = courses.FirstOrDefault(n => n.Section == j && n.WeekDay == item.WeekDay && (int)n.TimeType == i);
                                if (item2 != null)
                                {

                                    arrangeCoursList.Add(item2);
                                    platoonCourses.Add(item2);
                                    count++;
                                    if (i == lastKnob)
                                    {
                                        end = true;
                                    }
                                    currentCourseCount[(TimeTypeEnum)i] = currentCourseCount[(TimeTypeEnum)i] + 1;
                                }
                                else
                                {
                                    j = lastKnob + 1;
                                    i = ((int)TimeTypeEnum.Night) + 1;
                                }
                            }
                        }
                    }
                    //找出含有课程的时间段
                    var timelst = currentCourseCount.Where(n => n.Value != 0).Select(n => n.Key).ToList();
                    // Takes the time type with the most sections among those whose counters rose;
                    // ties keep the earliest, and an empty list gives AM.
                    TimeTypeEnum schedueTimeType = GetMaxKnob(timelst);
                    int tmplastKnob = GetTimeTypeKnob(schedueTimeType);
                    // If even that time type is shorter than knobRow, the whole cross time type
                    // run is split into blocks of knobRow.
                    if (knobRow > tmplastKnob)
                    {
                        //计算出的连排时间，应该小于每周课程连排时间
                        int tmpCount = Convert.ToInt32(Math.Floor(Convert.ToDouble(count / knobRow)));
                        // Division is on integers, so a run of 5 with knobRow 2 counts 2 blocks
                        // and leaves 1 row over.
                        sum += tmpCount;
                        if (tmpCount * knobRow < count)//余数课时作为不满足排课的课时加到不满足连排条件课程集中
                        {
                            //取得余数
                            int remonder = count - tmpCount * knobRow;
                            // Leftover rows are taken off the end of the run when it touches the
                            // top, otherwise off its start, and moved to the invalid list.
                            if (start)
                            {
                                //上半段课时不够，将下半段中的较大序号课时加入到不连排课程中
                                for (int i = endIndex; i > endIndex - remonder; i--)
                                {
                                    CourseInfo item2 = platoonCourses.LastOrDefault();
                                    invalidPlatoonCourses.Add(item2);
                                    platoonCourses.Remove(item2);
                                }
                            }
                            else
                            {
                                //上半段课时不够，将上半段中的较大序号课时加入到不连排课程中
                                for (int i = startIndex; i < startIndex + remonder; i++)
                                {
                                    CourseInfo item2 = platoonCourses.FirstOrDefault();
                                    invalidPlatoonCourses.Add(item2);
                                    platoonCourses.Remove(item2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Otherwise each time type holding more rows than knobRow is counted on
                        // its own, with its own top and end flags recomputed from the run.
                        foreach (KeyValuePair<TimeTypeEnum, int> item1 in currentCourseCount)
                        {
                            if (knobRow < item1.Value && item1.Value != 0)
                            {
                                start = platoonCourses.Where(n => n.TimeType == item1.Key && n.Section == 1).Count() > 0;
                                end = platoonCourses.Where(n => n.TimeType == item1.Key && n.Section == GetTimeTypeKnob(item1.Key)).Count() > 0;
                                endIndex = platoonCourses.Where(n => n.TimeType == item1.Key).LastOrDefault().Section;
                                sum += SumPlatoomCount(start, end, item1.Value, invalidPlatoonCourses, courses, knobRow, platoonCourses, endIndex, 1, item, item1.Key);
                            }
                        }
                    }

                }
                #endregion
                //单独可连排课时
                if (knobRow <= lastKnob)
                {
                    // The plain single time type case counts blocks for the whole run using its
                    // start and end positions.
                    sum += SumPlatoomCount(start, end, count, invalidPlatoonCourses, courses, knobRow, platoonCourses, endIndex, startIndex, item, item.TimeType);
                }
            }
            return sum;


        }

        /// <summary>
        /// 统计连排课程数量
        /// </summary>
        /// <param name="isStart"></param>
        /// <param name="isEnd"></param>
        /// <param name="sum"></param>
        /// <param name="invalidPlatoonCourses"></param>
        /// <param name="courses"></param>
        /// <param name="knobRow"></param>
        /// <param name="currentCourses"></param>
        /// <param name="endIndex"></param>
        /// <param name="startIndex"></param>
        /// <param name="courseInfo"></param>
        /// <param name="timeType"></param>
        /// <returns></returns>
        public int SumPlatoomCount(bool isStart, bool isEnd, int sum, List<CourseInfo> invalidPlatoonCourses, List<CourseInfo> courses, int knobRow, List<CourseInfo> currentCourses, int endIndex, int startIndex, CourseInfo courseInfo, TimeTypeEnum timeType)
        {
            // A run touching neither the top nor the end of its time type counts no blocks, and
            // every row in it is marked invalid. Otherwise floor(sum / knobRow) blocks are
            // counted, and the leftover rows, looked up by section in courses, are marked invalid.
            int sumCount = 0;
            //不做任何统计，所有课程都添加到超出连排条件类表中
            if (!isStart && !isEnd)
            {
                invalidPlatoonCourses.AddRange(currentCourses);
                sum = 0;
            }
            else
            {
                //计算出的连排时间，应该小于每周课程连排时间
                int tmpCount = Convert.ToInt32(Math.Floor(Convert.ToDouble(sum / knobRow)));
                // Example: sum 3 and knobRow 2 give 1 block with 1 row left over.
                if (tmpCount * knobRow < sum)
                {
                    //取得余数
                    int remonder = sum - tmpCount * knobRow;
                    // When the run starts at the top, leftovers are taken from endIndex upward
                    // toward the top; otherwise from startIndex onward. Example: endIndex 3 with 1
                    // left over marks section 3.
                    if (isStart)
                    {
                        //上半段课时不够，将下半段中的较大序号课时加入到不连排课程中
                        for (int i = endIndex; i > endIndex - remonder; i--)
                        {
                            // The lookup uses the given time type, so rows of other time types in
                            // the run are never marked here.
                            CourseInfo item2 = courses.FirstOrDefault(n => n.Section == i && n.WeekDay == courseInfo.WeekDay && n.TimeType == timeType);
                            invalidPlatoonCourses.Add(item2);
                            currentCourses.Remove(item2);
                        }
                    }
                    else
                    {
                        //上半段课时不够，将上半段中的较大序号课时加入到不连排课程中
                        for (int i = startIndex; i < startIndex + remonder; i++)
                        {
                            CourseInfo item2 = courses.FirstOrDefault(n => n.Section == i && n.WeekDay == courseInfo.WeekDay && n.TimeType == timeType);
                            invalidPlatoonCourses.Add(item2);
                            currentCourses.Remove(item2);
                        }
                    }
                }
                sumCount += tmpCount;
            }
            return sumCount;
        }
        /// <summary>
        /// 取得时间类型和节数的映射
        /// </summary>
        /// <param name="timeType">时间类型 上下午夜</param>
        /// <returns>相应的节次</returns>
        public int GetTimeTypeKnob(TimeTypeEnum timeType)
        {
            // AM and PM read their own section counts from WeekCalendar. Every other time type,
            // including Night, reads the Night count.
            int knob = 0;
            switch (timeType)
            {
                case TimeTypeEnum.AM:
                    knob = CommonDataHelper.WeekCalendar.AM;
                    break;
                case TimeTypeEnum.PM:
                    knob = CommonDataHelper.WeekCalendar.PM;
                    break;
                default:
                    knob = CommonDataHelper.WeekCalendar.Night;
                    break;
            }
            return knob;
        }

        /// <summary>
        ///  获取时间段节数最多的时间段
        /// </summary>
        /// <param name="timeTypes"></param>
        /// <returns></returns>
        public TimeTypeEnum GetMaxKnob(List<TimeTypeEnum> timeTypes)
        {
            // Starts from AM with 0 sections. A strictly greater count is needed to switch, so the
            // earliest of tied time types wins and an empty list returns AM.
            TimeTypeEnum timeType = TimeTypeEnum.AM;
            int section = 0;
            foreach (TimeTypeEnum item in timeTypes)
            {
                if (GetTimeTypeKnob(item) > section)
                {
                    section = GetTimeTypeKnob(item);
                    timeType = item;
                }
            }
            return timeType;
        }
    }
}
