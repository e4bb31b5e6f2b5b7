namespace RenbeZo.Models
{
    /// <summary>
    /// This is a plain record with no change notification. IS_DEL keeps its upper-case name, unlike
    /// the other members.
    /// </summary>
    public class CourseModel
    {
        /// <summary>
        /// 课程KeyId
        /// </summary>
        public string KeyId { get; set; }
        /// <summary>
        /// 课程编号
        /// </summary>
        public string No { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 周课时
        /// </summary>
        public int HourUnit { get; set; }
        /// <summary>
        /// 数据正常标记
        /// </summary>
        public int IS_DEL { get; set; }

        /// <summary>
        /// 同 IS_DEL
        /// </summary>
        public int IsDel { get { return IS_DEL; } set { IS_DEL = value; } }
        /// <summary>
        /// 开课学期
        /// </summary>
        public int TermNumber { get; set; }
    }
}
