namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 对话框里结果的状态
    /// </summary>
    public enum AnalyseResult
    {
        /// <summary>
        /// 验证成功
        /// </summary>
        Valid,

        /// <summary>
        /// 验证失败
        /// </summary>
        Invalid,

        Normal = Valid, None = Valid, Success = Valid, OK = Valid, Yes = Valid,
        InUse = Invalid, Danger = Invalid, Confict = Invalid, Fail = Invalid, No = Invalid,
        /// <summary>
        /// 与原选择相同
        /// </summary>
        Equal
    }
}
