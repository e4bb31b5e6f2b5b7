/*
 * One server-reported conflict row joined with its timetable result. It holds the slot (week,
 * weekday, time of day, section), the class, teacher and room ids, and the conflict's type and
 * reason. ConflictService fills the derived fields after reading.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Conflict
{
    /// <summary>
    /// 服务器冲突课程（PK_SERVER_CONFLICAT 与课表结果的一行）
    /// </summary>
    public class ConflictCourseInfo
    {
        /// <summary>
        /// 课程类型【1：V8调课；X：其它】
        /// </summary>
        public string IS_ADJUST { get; set; }

        /// <summary>
        /// ConflictService copies this id into ScheduleResltIds as a one-element list, which the
        /// clearing calls take.
        /// </summary>
        public string ScheduleResultId { get; set; }

        /// <summary>
        /// ConflictService filters by comparing Week.ToString() with the requested week strings, so
        /// week 3 does not match "13".
        /// </summary>
        public int Week { get; set; }

        public int WeekDay { get; set; }

        public TimeTypeEnum TimeType { get; set; }

        public int Section { get; set; }

        public string TeachClassId { get; set; }

        public string AdminClassId { get; set; }

        public string AdjuvantTeacherIds { get; set; }

        public string MajorTeacherIds { get; set; }

        public string ClassRoomIds { get; set; }

        public string GroupNo { get; set; }

        public string CourseId { get; set; }

        public string Reason { get; set; }

        public string ConflictId { get; set; }

        /// <summary>
        /// 冲突类型1、班级2、教师3、教室
        /// </summary>
        public int ConflictType { get; set; }

        /// <summary>
        /// 调课数据（1）
        /// </summary>
        public int isAdjust { get; set; }

        /// <summary>
        /// ConflictService looks this up from CourseId and leaves it null when CourseId is null.
        /// </summary>
        public string CourseName { get; set; }

        /// <summary>
        /// 与之冲突的课程
        /// </summary>
        public string thisCourseName { get; set; }

        /// <summary>
        /// 冲突涉及的课表结果Id，清除冲突时按它删除
        /// </summary>
        public List<string> ScheduleResltIds { get; set; }

        /// <summary>
        /// 已处理
        /// </summary>
        public bool IsSolve { get; set; }
    }
}
