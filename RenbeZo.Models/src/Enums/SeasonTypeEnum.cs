namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 季节类型
    /// </summary>
    public enum SeasonTypeEnum
    {
        /// <summary>
        /// 夏季
        /// </summary>
        Summer = 1,

        /// <summary>
        /// 冬季
        /// </summary>
        Winter = 2
    }
}
