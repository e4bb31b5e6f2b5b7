namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 限制排课的类型
    /// </summary>
    public enum RestrictedTypeEnum
    {
        /// <summary>
        /// 班级
        /// </summary>
        Class = 1,

        /// <summary>
        /// 教师
        /// </summary>
        Teacher = 2,

        /// <summary>
        /// 课程
        /// </summary>
        Course = 3,

        /// <summary>
        /// 教室
        /// </summary>
        ClassRoom = 4,
        Classroom = 4
    }
}
