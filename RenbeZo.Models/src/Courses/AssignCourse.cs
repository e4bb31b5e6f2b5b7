/*
 * Carries the state of an arrange-course, change-course or change-room action between windows: the
 * target and source cells, the course being placed, and the candidate lists. Flags record which
 * action runs and whether it succeeded.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Courses
{
    /// <summary>
    /// 安排课程 / 更换课程 / 更换教室的参数：目标单元格、所排课程，以及各窗口回写的结果
    /// </summary>
    public class AssignCourse
    {
        /// 所排（或更换教室）的课程
        public CourseInfo CourseInfo { get; set; }
        /// 目标单元格
        public CourseItemEntity CourseItemEntity { get; set; }
        /// 拖动来源单元格
        public CourseItemEntity SrcItemEntity { get; set; }
        /// 更换课程前目标单元格的副本
        public CourseItemEntity TargEntity { get; set; }
        public List<CourseInfo> AllCourseInfo { get; set; }
        public List<CourseInfo> Courses { get; set; }
        /// 可安排到该单元格的未排课程
        public List<CourseItemEntity> NotSchduleCourse { get; set; }
        public object ObjectFree1 { get; set; }
        public string Token { get; set; }
        public ViewLevelEnum ViewLevel { get; set; }
        /// 服务请求周
        public int ThisSelectWeek { get; set; }
        public bool IsChangeCourse { get; set; }
        public bool IsArrangeCourse { get; set; }
        public bool IsChangeClassRoom { get; set; }
        public bool IsSwitchingClassRoom { get; set; }
        public bool IsChangeCourseSuccess { get; set; }
        public bool IsChangeClassRoomSuccess { get; set; }
        public bool IsCourseinfoChange { get; set; }
        public bool SeletedControl { get; set; }

        /// <summary>
        /// 复制；CourseInfo 也复制一份，改副本的课程不影响原对象，其余引用与原对象共用
        /// </summary>
        public AssignCourse Clone()
        {
            // Every list and cell entity stays shared. Adding to Courses or NotSchduleCourse on
            // the copy therefore changes the original too.
            var item = (AssignCourse)MemberwiseClone();
            // A null CourseInfo stays null in the copy.
            if (CourseInfo != null) item.CourseInfo = CourseInfo.Clone();
            return item;
        }
    }
}
