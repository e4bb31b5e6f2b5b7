namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Time of day of a section (1 上午, 2 下午, 3 晚上), under the names its callers use.
    /// </summary>
    public enum TimeTypeEnum
    {
        整节 = 0,
        WeekDay = 0,
        AM = 1,
        Am = 1,
        A = 1,
        PM = 2,
        Pm = 2,
        B = 2,
        Afternoon = 2,
        Night = 3,
        Ng = 3,
        C = 3,
        EVENING = 3,
        Single = 4,
        Dual = 5
    }
}
