namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 树中的对象的类似
    /// </summary>
    public enum TreeItemType
    {
        /// <summary>
        /// None and All sit at the ends of the range, around the four concrete item kinds.
        /// </summary>
        None = 0,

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

        /// <summary>
        /// All is 5, one past the last concrete kind, ClassRoom.
        /// </summary>
        All = 5
    }
}
