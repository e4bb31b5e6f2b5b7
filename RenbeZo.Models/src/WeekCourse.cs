/*
 * Plain property bag tying an admin class, teach class and course to room ids and an array of week
 * numbers; it computes nothing.
 */
using System.Collections.Generic;

namespace RenbeZo.Models
{
    public class WeekCourse
    {
        public string AdminClassId { get; set; }
        public List<string> ClassRoomIds { get; set; }
        public string SusectionId { get; set; }
        public string TeachClassId { get; set; }
        public string CourseId { get; set; }
        public int[] Weeks { get; set; }
        public string TeachWeek { get; set; }
        public string CourseName { get; set; }
    }
}
