/*
 * Reply shape whose status is a string, carrying a message and a result with counts of teachers,
 * classrooms and administrative classes. The counts default to 0 when unset, and result stays null
 * until assigned.
 */
using GalaSoft.MvvmLight;

namespace RenbeZo.Models.View
{
    public class TechPlanRational
    {
        public string message { get; set; }
        public string status { get; set; }
        public TechPlanRationalInfo result { get; set; }
    }
    public class TechPlanRationalInfo
    {
        /// <summary>
        /// 教师数
        /// </summary>
        public int teacher { get; set; }
        /// <summary>
        /// 教室数
        /// </summary>
        public int classroom { get; set; }
        /// <summary>
        /// 班级数
        /// </summary>
        public int adminClass { get; set; }
    }
}
