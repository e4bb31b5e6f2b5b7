namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 排课冲突的类型
    /// </summary>
    public enum CourseCollisionType
    {
        /// <summary>
        /// 班级冲突
        /// </summary>
        CollisionClass = 0,

        /// <summary>
        /// 教室冲突
        /// </summary>
        CollisionClassRoom = 1,

        /// <summary>
        /// 教师冲突
        /// </summary>
        CollisionTeacher = 2,
        AdminClass = 0,
        ClassRoom = 1,
        Room = 1,
        Teacher = 2,
        CourseMajorTeacher = 2
    }
}
