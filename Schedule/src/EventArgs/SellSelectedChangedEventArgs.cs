/*
 * Carries a timetable cell selection: the cell, its weekday and period, a Guid string, and id
 * lists for classes, rooms, teachers and teaching classes. NotScheduleCourseViewModel reads
 * CourseItem.ItemsSource from it.
 */
using System.Collections.Generic;

namespace Schedule.EventArgs
{
    /// <summary>
    /// 课表单元格选中参数：选中的格子、它第一门课的班级/教室/教师/教学班，以及星期和节次
    /// </summary>
    public class SellSelectedChangedEventArgs : System.EventArgs
    {
        public CourseItem CourseItem { get; set; }
        public string Guid { get; set; }
        public int SelectedWeekDay { get; set; }
        public int SelectedKnob { get; set; }
        public IEnumerable<string> ClassId { get; set; }
        public IEnumerable<string> ClassRoomId { get; set; }
        public IEnumerable<string> TeacherId { get; set; }
        public IEnumerable<string> TeachClassId { get; set; }
    }
}
