namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 禁排类型
    /// </summary>
    public enum ElectiveTypeEnum
    {
        /// <summary>
        /// 必修
        /// </summary>
        Required = 1,

        /// <summary>
        /// 指定选修
        /// </summary>
        SpecifiedOptional = 2,

        /// <summary>
        /// 随机选修
        /// </summary>
        RandomOptional = 3,
        NonPublic = 4,
        任意选修 = RandomOptional,
        AnyElective = RandomOptional,
        ANY_OPTION = RandomOptional,
        Elective_Any = RandomOptional,
        ArbitraryElective = RandomOptional
    }
}
