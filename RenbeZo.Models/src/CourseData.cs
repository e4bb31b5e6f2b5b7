namespace RenbeZo.Models
{
    /// <summary>
    /// One teaching class with its course, course nature, teaching type and room type; every field
    /// is a plain string with no checks, so any may be null.
    /// </summary>
    public class CourseData
    {
        /// <summary>
        /// 教学班ID
        /// </summary>
        public string AcID { get; set; }
        /// <summary>
        /// 课程性质ID（公选课，基础课等）
        /// </summary>
        public string ElectiveType { get; set; }
        /// <summary>
        /// 课程性质名称
        /// </summary>
        public string ElectiveName { get; set; }
        /// <summary>
        /// Teaching type ID and its display name, paired like ElectiveType and ElectiveName.
        /// </summary>
        public string TeachType { get; set; }
        public string TeachName { get; set; }
        /// <summary>
        /// 教室类型名称
        /// </summary>
        public string RoomTypeName { get; set; }
        /// <summary>
        /// 课程显示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 课程id
        /// </summary>
        public string CourseId { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        public string CourseName { get; set; }
    }
}
