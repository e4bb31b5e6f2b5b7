namespace CommonHelper
{
    /// <summary>
    /// Time of day of a section (timetype: 1 上午, 2 下午, 3 晚上), as DataHelper names it.
    /// </summary>
    public enum WeekType
    {
        Day = 1,
        Night = 2,
        Morning = 3
    }
}
