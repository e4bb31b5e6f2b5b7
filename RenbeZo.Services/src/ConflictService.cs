/*
 * Reads and clears conflicts of two kinds. Server conflicts come from PkConditionDao, filtered by
 * week and adjust flag, and each gets a course name and a one-element id list. Local clashes come
 * from grouping the week's course data by slot. Then, for each class, teacher and room, the code
 * finds ids booked by more than one group. Clearing removes server conflict records and, in
 * CleanCourseByConflictInfo, the courses themselves through GlobalModule.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Enums;

namespace RenbeZo.Services
{
    /// <summary>
    /// 冲突：上传时服务器返回的冲突（PK_SERVER_CONFLICAT），以及本地课表中同一时间占用同一班级、教师、教室的课程（同步冲突）
    /// </summary>
    public class ConflictService : IConflictService
    {
        /// <summary>
        /// 服务器冲突课程；weeks 为 null 或空时不限周次，isShowAdjust 为 false 时不含调课数据
        /// </summary>
        public IEnumerable<ConflictCourseInfo> SearchServerConfliCatByTermId(string termId, bool isShowAdjust, List<string> weeks)
        {
            // A row passes when no weeks are given or its week's text is in the list, and when
            // adjust rows are shown or its IS_ADJUST isn't "1".
            var list = PkConditionDao.SearchServerConfliCatByTermId(termId)
                .Where(c => (weeks == null || weeks.Count == 0 || weeks.Contains(c.Week.ToString())) && (isShowAdjust || c.IS_ADJUST != "1")).ToList();
            foreach (var c in list)
            {
                // "1" gives 1; anything else, null included, gives 0.
                c.isAdjust = c.IS_ADJUST == "1" ? 1 : 0;
                c.CourseName = c.CourseId == null ? null : c.CourseId.GetCourseName();
                c.ScheduleResltIds = new List<string> { c.ScheduleResultId };
            }
            // The list is materialised before the loop, so its edits land on the returned objects.
            return list;
        }

        /// <summary>
        /// 删除已处理的服务器冲突记录
        /// </summary>
        public void ClearUploadConfilct(List<string> scheduleResultIds)
        {
            // Null or empty input makes no DAO call.
            if (scheduleResultIds != null && scheduleResultIds.Count > 0)
            {
                PkConditionDao.ClearUploadConflic(scheduleResultIds);
            }
        }

        /// <summary>
        /// 删除冲突课程：只删当前用户管辖的教学班的课程，并去掉它们的服务器冲突记录
        /// </summary>
        public bool CleanCourseByConflictInfo(List<string> scheduleResultIds)
        {
            // Null or empty input returns false and deletes nothing.
            if (scheduleResultIds == null || scheduleResultIds.Count == 0)
            {
                return false;
            }
            // A null domain means no teaching-class restriction; otherwise only results of its
            // teaching classes are deleted.
            var domain = CommonConst.AdminDomainTeachClassId;
            // Ids not present in the current week data are ignored; Distinct keeps one id per
            // result.
            var ids = GlobalModule.GetCourseDataByWeek()
                .Where(c => scheduleResultIds.Contains(c.ScheduleResultId) && (domain == null || domain.Contains(c.TeachClassId)))
                .Select(c => c.ScheduleResultId).Distinct().ToList();
            // False when no id is both present and in the domain.
            if (ids.Count == 0)
            {
                return false;
            }
            // Conflict records go first; the return value comes only from the course deletion.
            PkConditionDao.ClearUploadConflic(ids);
            return GlobalModule.DeleteCourseByLits(ids);
        }

        /// <summary>
        /// 同步冲突：按班级、教师、教室分组，键为对象Id。isShowAdjust 为 false 时不看调课数据；isOnlyAdjust 时只列出调课数据；
        /// isCheckOnly 时找到一个冲突就返回；weeks 为 null 时不限周次。只保留涉及 adminDomain 中教学班的冲突（adminDomain 为 null 时不限）
        /// </summary>
        public Dictionary<ViewLevelEnum, Dictionary<string, List<SyncConflictInfo>>> SearchSameTimeConflict(string termId, string[] adminDomain,
            bool isShowAdjust, bool isOnlyAdjust, bool isCheckOnly, List<int> weeks)
        {
            var result = new Dictionary<ViewLevelEnum, Dictionary<string, List<SyncConflictInfo>>>();
            // Ids of adjusted results for this term, read from the client result table with termId
            // passed as a parameter.
            var adjustIds = new HashSet<string>(SQLiteDBHelper.Instance.ExecuteDataTable(
                "select ID from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID=@termId and IS_ADJUST=1",
                new[] { new SQLiteParameter("@termId", termId) }).Rows.Cast<System.Data.DataRow>().Select(r => r["ID"].ToString()));
            // Courses without a teaching class are skipped; weeks null means every week, but an
            // empty list matches none.
            var courses = GlobalModule.GetCourseDataByWeek().Where(c => !string.IsNullOrEmpty(c.TeachClassId) && (weeks == null || weeks.Contains(c.Week))).ToList();
            // Marks each course 1 when its result id is adjusted, else 0.
            courses.ForEach(c => c.isAdjust = adjustIds.Contains(c.ScheduleResultId) ? 1 : 0);
            if (!isShowAdjust)
            {
                // Hidden adjusted courses drop out before grouping, so they can neither form nor
                // join a clash.
                courses = courses.Where(c => c.isAdjust != 1).ToList();
            }
            // Maps a course to the object ids it occupies at each level; a null list counts as
            // empty.
            var levels = new Dictionary<ViewLevelEnum, System.Func<CourseInfo, IEnumerable<string>>>
            {
                { ViewLevelEnum.Class, c => c.AdminClassIds },
                { ViewLevelEnum.Teacher, c => c.TeacherId },
                { ViewLevelEnum.ClassRoom, c => c.ClassRoomId }
            };
            // A slot is an exact match of week, weekday, time of day and section.
            foreach (var slot in courses.GroupBy(c => new { c.Week, c.WeekDay, c.TimeType, c.Section }))
            {
                // Each course adds each non-empty id once. Per id, the courses clash only when
                // they span more than one group, a group being GroupNo or, when that is empty,
                // TeachClassId. Two "G1" courses in one room don't clash; adding one with no
                // GroupNo in class T2 makes them clash.
                foreach (var level in levels)
                {
                    // 同一分组（选修组、教学组）的课程同时上课不算冲突
                    var byObject = slot.SelectMany(c => (level.Value(c) ?? Enumerable.Empty<string>()).Where(id => !string.IsNullOrEmpty(id)).Distinct().Select(id => new { id, c }))
                        .GroupBy(x => x.id, x => x.c)
                        .Where(g => g.Select(c => string.IsNullOrEmpty(c.GroupNo) ? c.TeachClassId : c.GroupNo).Distinct().Count() > 1);
                    foreach (var clash in byObject)
                    {
                        var items = clash.ToList();
                        // One course in the admin domain keeps the whole clash.
                        if (adminDomain != null && !items.Any(c => adminDomain.Contains(c.TeachClassId)))
                        {
                            continue;
                        }
                        // With isOnlyAdjust only adjusted courses get entries, yet the reason
                        // still counts every course in the clash.
                        foreach (var c in items.Where(c => !isOnlyAdjust || c.isAdjust == 1))
                        {
                            if (!result.ContainsKey(level.Key))
                            {
                                result[level.Key] = new Dictionary<string, List<SyncConflictInfo>>();
                            }
                            if (!result[level.Key].ContainsKey(clash.Key))
                            {
                                result[level.Key][clash.Key] = new List<SyncConflictInfo>();
                            }
                            // Each course adds its own entry under the object id, so a
                            // three-course clash adds three. ResultIds is empty outside the admin
                            // domain, so such entries show but can't be cleared.
                            result[level.Key][clash.Key].Add(new SyncConflictInfo
                            {
                                CourseName = c.CourseName,
                                thisCourseName = string.Join(",", items.Where(o => o != c).Select(o => o.CourseName).Distinct()),
                                Week = c.Week,
                                WeekDay = c.WeekDay,
                                TimeType = (int)c.TimeType,
                                Section = c.Section,
                                Reson = string.Format("第{0}周{1}{2}第{3}节同时安排了{4}节课", c.Week, DataHelper.GetWeekDayStr(c.WeekDay),
                                    WeekConvertHelper.DayTypeToString((int)c.TimeType), c.Section, items.Count),
                                IsAdjust = c.isAdjust,
                                ResultIds = adminDomain == null || adminDomain.Contains(c.TeachClassId) ? new List<string> { c.ScheduleResultId } : new List<string>()
                            });
                            // Check mode stops at the first entry: one level, one object, one
                            // course.
                            if (isCheckOnly)
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            // Levels and objects without a clash get no key rather than an empty entry.
            return result;
        }
    }
}
