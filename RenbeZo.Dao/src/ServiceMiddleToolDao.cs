using CommonHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Global;
using RenbeZo.Models;

namespace RenbeZo.Dao
{
    /// <summary>
    /// Queues lesson inserts, bookings and lock changes of PK_SCHEDULE_RESULTS_CLIENT as SQL text
    /// (GetCopySQL) and runs them as one batch through GlobalModule; clears unlocked lessons.
    /// The local writer's batch (GlobalModule.BatchExcuteSql) takes SQL text only, so queued values
    /// are quoted by Q; the statements run directly here take parameters.
    /// </summary>
    public class ServiceMiddleToolDao
    {
        private const string InsertSql = @"insert into PK_SCHEDULE_RESULTS_CLIENT(ID,WEEK,DAY,KNOB,TIME_TYPE,PLATFORM_SYS_TERM_ID,PK_SUBSECTION_ID,PK_TEACH_CLASS_ID,
PK_TEACH_LITTLE_GROUP_ID,TEACH_GROUP_NAME,TEACH_LITTLE_GROUP_NAME,TEACHING_ADMIN_CLASS_ID_STR,MAJOR_TEA_ID_STR,ADJUVANT_TEA_ID_STR,CLASS_ROOM_ID_STR,
PLATFORM_SYS_ORG_NO,LOCK_TYPE,IS_AUTO,IS_ADJUST,PLATFORM_SYS_USER_ID,CREATE_TIME,Update_Time)
values({0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11},{12},{13},{14},{15},{16},{17},0,{18},{19},{19})";
        private readonly List<string> copySql = new List<string>();

        /// <summary>
        /// Text goes into the queued SQL: null or empty as NULL, else quoted with quotes doubled.
        /// </summary>
        private static string Q(string value)
        {
            return string.IsNullOrEmpty(value) ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        private string AddInsert(CourseInfo c, int week, int day, int knob, int timeType, int lockType, int isAuto, string termId, string userId)
        {
            string id = Guid.NewGuid().ToString();
            copySql.Add(string.Format(InsertSql, Q(id), week, day, knob, timeType, Q(termId), Q(c.SubSectionId), Q(c.TeachClassId), Q(c.GroupId),
                Q(c.GroupingName), Q(c.TeachLittleGroupName), Q(c.AdminClassId), Q(c.MajorTeacherIds), Q(c.AdjuvantTeacherIds), Q(c.ClassRoomIds),
                Q(c.OrgNo), lockType, isAuto, Q(userId), Q(CommonConst.StrTimeNow)));
            return id;
        }

        public List<string> GetCopySQL()
        {
            return copySql;
        }

        /// <summary>
        /// Queues a copy of each lesson into the week, at its own slot.
        /// </summary>
        public void BeginCopyArrangesOneWeek(List<CourseInfo> courses, int week)
        {
            foreach (var c in courses)
            {
                AddInsert(c, week, c.WeekDay, c.Section, (int)c.TimeType, 1, 0, CommonConst.TermId, CommonConst.UserId);
            }
        }

        /// <summary>
        /// Queues the cell's first lesson (or its grouped lessons) into the week at the cell's slot.
        /// </summary>
        public void InsertMultiTechCourses(string termId, string userId, int week, CourseItemEntity entity, bool isFirstWeek, bool isAuto)
        {
            CourseInfo course = entity.Courses.First();
            foreach (var c in course.CouserInfos ?? new List<CourseInfo> { course })
            {
                AddInsert(c, week, entity.WeekDay, entity.Section, (int)entity.TimeType, 1, isAuto ? 1 : 0, termId, userId);
            }
        }

        /// <summary>
        /// Queues a booking (no teaching class) of the slot for the object; returns its result id.
        /// </summary>
        public string InsertPreLockCourse(int week, int day, int knob, int timeType, bool isLock, string dbFieldName, string objectId)
        {
            var c = new CourseInfo();
            if (dbFieldName == "TEACHING_ADMIN_CLASS_ID_STR") c.AdminClassId = objectId;
            if (dbFieldName == "CLASS_ROOM_ID_STR") c.ClassRoomIds = objectId;
            if (dbFieldName == "MAJOR_TEA_ID_STR") c.MajorTeacherIds = objectId;
            return AddInsert(c, week, day, knob, timeType, isLock ? 2 : 1, 0, CommonConst.TermId, CommonConst.UserId);
        }

        public void UpdateLockCourse(string scheduleResultId, bool isLock)
        {
            copySql.Add(string.Format("update PK_SCHEDULE_RESULTS_CLIENT set LOCK_TYPE={0},Update_Time={1} where ID={2}",
                isLock ? 2 : 1, Q(CommonConst.StrTimeNow), Q(scheduleResultId)));
        }

        /// <summary>
        /// Runs the queued statements as one batch and empties the queue; isResult waits for the outcome.
        /// </summary>
        public bool BackSQLResult(string errorMsg, bool isResult)
        {
            bool result = GlobalModule.BatchExcuteSql(copySql, errorMsg ?? "", isResult);
            copySql.Clear();
            return result;
        }

        /// <summary>
        /// Runs the queued statements and waits for them, so a refresh after it shows them.
        /// </summary>
        public void EndCopyArrangesOneWeek(string errorMsg)
        {
            BackSQLResult(errorMsg, true);
        }

        /// <summary>
        /// Deletes (with change log) the lessons of the domain's teaching classes in the weeks that are not locked.
        /// </summary>
        public void ClearAllUnLockSchool(string termId, List<int> weeks, string[] adminDomain)
        {
            var ps = new List<SQLiteParameter> { new SQLiteParameter("@termId", termId) };
            ps.AddRange(weeks.Select((w, i) => new SQLiteParameter("@w" + i, w)));
            ps.AddRange(adminDomain.Select((id, i) => new SQLiteParameter("@tc" + i, id)));
            string sql = string.Format("select ID from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID=@termId and IFNULL(LOCK_TYPE,1)<>2 and WEEK in ({0}) and PK_TEACH_CLASS_ID in ({1})",
                string.Join(",", ps.Skip(1).Take(weeks.Count).Select(p => p.ParameterName)), string.Join(",", ps.Skip(1 + weeks.Count).Select(p => p.ParameterName)));
            DataTable dt = SQLiteDBHelper.Instance.ExecuteDataTable(sql, ps.ToArray());
            GlobalModule.DeleteCourseByLits(dt.Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).ToList());
        }
    }
}
