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
    }
}
