/*
 * Declares the reads and edits behind the manual scheduling grid in MainViewModel. The reads for
 * courses, reasons, invalid marks, limit bans and the week calendar feed its Search. Its bool
 * edits are wrapped by MainViewModel.Run, which logs a false or thrown result and then re-queries
 * the grid.
 */
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 教务员（手动）排课
    /// </summary>
    public interface IManualScheduleService
    {
        IEnumerable<CourseInfo> SearchCourse(string termId, int week, string objectId, ViewLevelEnum viewLevel, List<CourseInfo> courses = null);

        IEnumerable<CourseInfo> SearchNotScheduleCourse(string termId, string weeklyId, string objectId, ViewLevelEnum viewLevel);

        Dictionary<string, int> SearchNotCount(string objectId, ViewLevelEnum viewLevel);

        List<CourseInfo> GetThisWeekAllData(string termId, int week, bool IsNew);

        /// <summary>
        /// Success is reported through the out parameter, not the returned entity, and resultData
        /// is passed by ref so the implementation may replace the list; MainViewModel.Insert looks
        /// only at result.
        /// </summary>
        CourseItemEntity InsertCourse(AssignCourse entity, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel, out bool result, ref List<CourseInfo> resultData, string ErrorMsg = null);

        bool ChangedCourse(CourseItemEntity entity1, CourseItemEntity entity2, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel);

        /// <summary>
        /// Returns nothing; success is reported only through the out result.
        /// </summary>
        void UpdateAndAssignCourse(CourseItemEntity entity, CourseItemEntity des, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel, out bool result);

        bool CleanCourse(string termId, CourseItemEntity cie, bool isAutoCopy);

        bool LockSeciton(CourseItemEntity entiy, bool islock, string objectId, ViewLevelEnum viewLevel);

        /// <summary>
        /// Unlike LockSeciton, this also passes back an id through out insertId.
        /// </summary>
        bool PreLockSection(CourseItemEntity entiy, bool islock, string objectId, ViewLevelEnum viewLevel, out string insertId);

        bool CleanWeekly(string termId, int week, string objectId, ViewLevelEnum viewLevel, string userId);

        /// <summary>
        /// curWeek defaults to 0 when omitted, which is how MainViewModel calls it.
        /// </summary>
        bool CleanAllWeekly(string termId, string objectId, ViewLevelEnum viewLevel, string userId, int curWeek = 0);

        bool LockWeekly(string termId, int week, string objectId, bool isLock, string loginUserId, ViewLevelEnum viewLevel);

        bool LockAllWeekly(string termId, string objectId, bool isLock, string loginUserId, ViewLevelEnum viewLevel, int curWeek);

        /// <summary>
        /// This overload works from a course list and is used with isMainShow true when the grid is
        /// shown. The next overload takes the held cell, the week's course data and the current
        /// cells, and is used while dragging.
        /// </summary>
        IEnumerable<ReasonInfo> SearchReasons(IEnumerable<CourseInfo> courses, ViewLevelEnum viewLevel, string objectId, bool isMainShow = false);

        IEnumerable<ReasonInfo> SearchReasons(string termId, int week, string objectId, ViewLevelEnum viewLevel, CourseItemEntity dragitem, List<CourseInfo> courses, IEnumerable<CourseItemEntity> allentity);

        IEnumerable<ReasonInfo> SearchInvalid(IEnumerable<CourseInfo> allitems, string objectId, List<CourseInfo> choooseCourses = null, bool isAllTerm = false);

        IEnumerable<ScheduleLimitBan> SearchScheduleLimitBan(string termId, string objectId, ViewLevelEnum viewLevel);

        SysWeekCalendar SearchWeekCalendar(string termId);

        IEnumerable<SysWeekCalendarBan> SearchWeekCalendarBan(string termId);
    }
}
