namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 教学班类型枚举
    /// </summary>
    public enum TeachClassTypeEnum
    {
        /// <summary>
        /// 无效
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// 普通教学班
        /// </summary>
        OrdinaryTeachClass = 1,

        /// <summary>
        /// 教学组
        /// </summary>
        TeachGroup = 2,

        /// <summary>
        /// 选修组
        /// </summary>
        ElectiveGroup = 3,

        // 调用方的别名：单个教学班 1、教学组 2、选修组 3；其余名称不对应库中的类型
        Default = 0,
        Normal = 1, Common = 1, CommonCourse = 1, GeneralCourse = 1, NaturalClass = 1, Single = 1, TheoryClass = 1, 单班 = 1, 行政 = 1,
        TechGroup = 2, TechClass = 2, Little = 2, Optional_Technological_Group = 2, Multi = 2, 跨班走班课程 = 2,
        Elective = 3, OptionalCourse = 3, Optional_Specified = 3, AdminClass = 3, Batch = 3, 班级直属资源班课程 = 3,
        GroupId = 4, 项目 = 5, BS = 6, DeclarationOnly = 7, RemoveSchedule = 8, HasClassRoom = 9,
    }
}
