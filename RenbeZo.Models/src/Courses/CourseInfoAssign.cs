/*
 * One unscheduled course offered in the arrange-course window, with display lists of weeks, course
 * and teacher names.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Courses
{
    /// <summary>
    /// 安排课程窗口中的一门未排课程及能否排入目标格子
    /// </summary>
    public class CourseInfoAssign
    {
        public CourseInfo CourseInfo { get; set; }

        public string ClassName { get; set; }

        public List<string> StartEndWeeks { get; set; } = new List<string>();

        public List<string> CourseNames { get; set; } = new List<string>();

        public List<string> TeacherNames { get; set; } = new List<string>();

        public AnalyseResult AnalyseResult { get; set; }

        /// <summary>
        /// Starts null, unlike the other lists, which start empty.
        /// </summary>
        public List<string> Remark { get; set; }
    }
}
