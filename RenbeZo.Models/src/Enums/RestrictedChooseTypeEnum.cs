namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 限制选择类型设置枚举
    /// </summary>
    public enum RestrictedChooseTypeEnum
    {
        /// <summary>
        /// 1。固定
        /// </summary>
        Fixed = 1,

        /// <summary>
        /// 2。任意
        /// </summary>
        Arbitrarily = 2,

        /// <summary>
        /// 3。页少于
        /// </summary>
        AtLeast = 3,
        ArrangeBan = 1,
        All = 1,
        AnyTime = 2,
        OptionalTime = 3
    }
}
