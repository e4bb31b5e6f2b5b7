/*
 * Carries the settings and items for one course timetable view: grid size (weeks, weekdays and
 * sections per day), display options, the course items, and the view level and target object.
 * ToString summarises the scalar settings, and Clone makes a shallow copy.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class CourseEntity
    {
        /// <summary>
        /// 周数
        /// </summary>
        public int WeekCount { get; set; }

        /// <summary>
        /// 周天数
        /// </summary>
        public int WeekDayCount { get; set; }

        /// <summary>
        /// 日节次数
        /// </summary>
        public int DaySectionCount { get; set; }

        /// <summary>
        /// 显示范围 
        /// </summary>
        public List<DisplayEnum> Displays { get; set; }

        /// <summary>
        /// 是否使用简称
        /// </summary>
        public bool IsShortFor { get; set; }

        /// <summary>
        /// 课程集合
        /// </summary>
        public IEnumerable<CourseItemEntity> Items { get; set; }


        /// <summary>
        /// 视图级别  (年级/班级/教师/教室)
        /// </summary>
        public ViewLevelEnum ViewLevel { get; set; }

        /// <summary>
        /// 目标对象编号
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 是否刷新界面
        /// </summary>
        public bool IsRefreshUi { get; set; }

        public override string ToString()
        {
            // Starts with the full type name, e.g.
            // "RenbeZo.Models.View.CourseEntity,WeekCount=20,...". Displays, Items, ObjectId and
            // IsRefreshUi are left out.
            var s = this.GetType().ToString();
            s += string.Format(",WeekCount={0}", WeekCount);
            s += string.Format(",WeekDayCount={0}", WeekDayCount);
            s += string.Format(",DaySectionCount={0}", DaySectionCount);
            s += string.Format(",IsShortFor={0}", IsShortFor.ToString());
            s += string.Format(",ViewLevel={0}", ViewLevel.ToString());
            return s;
        }
        /// <summary>
        /// 浅克隆当前对象
        /// </summary>
        /// <returns></returns>
        public CourseEntity Clone()
        {
            // MemberwiseClone copies references, so the clone shares the Displays list and the
            // Items sequence with the original. Reassigning a property on one object does not
            // affect the other.
            return this.MemberwiseClone() as CourseEntity;
        }
    }
}
