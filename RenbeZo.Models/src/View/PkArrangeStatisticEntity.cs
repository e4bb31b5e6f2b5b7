using System.Collections.Generic;
namespace RenbeZo.Models.View
{
    /// <summary>
    /// 排课统计实体
    /// </summary>
    public class PkArrangeStatisticEntity
    {
        /// <summary>
        /// 时段ID
        /// </summary>
        public string SubsectionId { get; set; }

        /// <summary>
        /// 教学班ID
        /// </summary>
        public string TeachClassId { get; set; }

        /// <summary>
        /// 课程ID
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// 排课类型（1.普通教学班；2.行政班;3.专业班;4.行政班+普通教学班；5.专业班+普通教学班；6.专业班+普通教学班+行政班;）
        /// </summary>
        public int TeachclassType { get; set; }

        /// <summary>
        /// 选修类型
        /// </summary>
        public int ElectiveType { get; set; }

        /// <summary>
        /// 周类型
        /// </summary>
        public int WeekType { get; set; }

        /// <summary>
        /// 周次
        /// </summary>
        public List<int> Weeks { get; set; }

        /// <summary>
        /// 周数
        /// </summary>
        public int WeekNumber { get; set; }

        /// <summary>
        /// 行政班级ID
        /// </summary>
        public string AdminId { get; set; }
        
        /// <summary>
        /// 专业班ID
        /// </summary>
        public string MajorId { get; set; }
        
        /// <summary>
        /// 教师ID
        /// </summary>
        public string AdjId { get; set; }

        /// <summary>
        /// 教室ID
        /// </summary>
        public string ClassroomId { get; set; }

        /// <summary>
        /// 周课时
        /// </summary>
        public int WeekHour { get; set; }
        
        /// <summary>
        /// 安排课节数（课程实体WeekHourInfo.ArrangeKnob）
        /// </summary>
        public int ArrangeCount { get; set; }

        /// <summary>
        /// 课程起始周次（课程实体WeekHourInfo.WeekBeginNumber）
        /// </summary>
        public int StartArrangeWeek { get; set; }

        /// <summary>
        /// 这些周次已排课的结果ID
        /// </summary>
        public List<string> ResultIds { get; set; }
    }
}
