/*
 * One course in a local clash, as ConflictService.SearchSameTimeConflict builds it: the slot as
 * plain ints, plus the names of the other courses in that slot joined by commas.
 */
using System.Collections.Generic;

namespace RenbeZo.Models.Conflict
{
    /// <summary>
    /// 本地课表中同一时间占用同一对象（班级、教师、教室）的一节课
    /// </summary>
    public class SyncConflictInfo
    {
        public string CourseName { get; set; }

        /// <summary>
        /// 同一时间的其他课程
        /// </summary>
        public string thisCourseName { get; set; }

        public int Week { get; set; }

        public int WeekDay { get; set; }

        /// <summary>
        /// Holds the TimeTypeEnum value cast to int.
        /// </summary>
        public int TimeType { get; set; }

        public int Section { get; set; }

        /// <summary>
        /// 冲突原因
        /// </summary>
        public string Reson { get; set; }

        /// <summary>
        /// 1 for an adjusted result, else 0.
        /// </summary>
        public int IsAdjust { get; set; }

        /// <summary>
        /// 当前用户有权清除的课表结果Id
        /// </summary>
        public List<string> ResultIds { get; set; }
    }
}
