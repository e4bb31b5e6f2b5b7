namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 限制次数类型设置枚举
    /// </summary>
    public enum RestrictedSetTypeEnum
    {
        /// <summary>
        /// 天
        /// </summary>
        Day = 1,

        /// <summary>
        /// 节
        /// </summary>
        Section = 2,
    }
}
