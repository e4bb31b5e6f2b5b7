/*
 * Builds one statistic row per unfinished subsection, limited to the chosen weeks.
 * SearchSubsectionUn fills shortWeeks, keyed by subsection ID, as it yields subsections. Each row
 * then gathers the teach class, course, admin classes, teachers, rooms and the ids of results
 * already placed in those weeks.
 */
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Models.View;

namespace RenbeZo.Services
{
    /// <summary>
    /// 未排完统计：当前周以后课时未排满的子课次及其周次
    /// </summary>
    public class PkUnfinishArrangeService
    {
        /// <summary>
        /// isSelectAllWeek 为 false 时只统计 weeks 中的周次
        /// </summary>
        public List<PkArrangeStatisticEntity> GetUnfinishArranges2(bool isSelectAllWeek, List<string> weeks)
        {
            // Every yielded subsection must have an entry here; the indexer below throws
            // KeyNotFoundException otherwise.
            var shortWeeks = new Dictionary<string, List<int>>();
            var list = new List<PkArrangeStatisticEntity>();
            foreach (var sub in PkResultStatusService.SearchSubsectionUn(false, shortWeeks).Distinct())
            {
                // With isSelectAllWeek true every listed week is kept. Otherwise a week stays only
                // if its number, as a string, is in weeks, so a null weeks keeps none. Example:
                // weeks {"3","5"} with listed weeks 3, 4, 5 gives 3 and 5.
                var subWeeks = shortWeeks[sub.ID].Where(w => isSelectAllWeek || (weeks != null && weeks.Contains(w.ToString()))).ToList();
                if (subWeeks.Count == 0)
                {
                    continue;
                }
                // A teach class that is not found leaves CourseId null instead of failing.
                var teachClass = CommonDataHelper.GetTeachClass(sub.PK_TEACH_CLASS_ID);
                // AdminId joins the matching ClassMiddle admin class ids with commas, so a teach
                // class with no rows gets an empty string.
                list.Add(new PkArrangeStatisticEntity
                {
                    SubsectionId = sub.ID,
                    TeachClassId = sub.PK_TEACH_CLASS_ID,
                    CourseId = teachClass == null ? null : teachClass.KC_COURSE_ID,
                    AdminId = string.Join(",", CommonDataHelper.ClassMiddle.Where(n => n.PK_TEACH_CLASS_ID == sub.PK_TEACH_CLASS_ID).Select(n => n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID)),
                    MajorId = sub.MAJOR_TEA_ID_STR,
                    AdjId = sub.ADJUVANT_TEA_ID_STR,
                    ClassroomId = sub.CLASS_ROOM_ID_STR,
                    Weeks = subWeeks,
                    WeekNumber = subWeeks.Count,
                    // 该子课次在这些周已排的课，清除时删除
                    ResultIds = new ServiceMiddleCourseGridDao().QueryResultByTeachClass(CommonConst.TermId, new[] { sub.PK_TEACH_CLASS_ID }, int.MaxValue, 0, 0, 0)
                        .Where(c => c.SubSectionId == sub.ID && subWeeks.Contains(c.Week)).Select(c => c.ScheduleResultId).ToList()
                });
            }
            return list;
        }
    }
}
