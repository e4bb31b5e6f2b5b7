/*
 * Declares two lookups that take a term id and an AssignCourse request and return candidate
 * courses or teachers as lists.
 */
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Models.Courses;

namespace RenbeZo.IServices
{
    /// <summary>
    /// 安排课程、更换教师时的候选项
    /// </summary>
    public interface ICourseService
    {
        List<CourseInfoAssign> GetCourseInfoByCurWeek(string termId, AssignCourse courseInfo);

        List<TeacherItemInfo> GetTeacherInfoByCurWeek(string termId, AssignCourse courseInfo);
    }
}
