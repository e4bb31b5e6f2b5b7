namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Week type of a subsection (Week_Type: 1 every week, 2 odd weeks, 3 even weeks, 4 weeks of the start week's parity).
    /// </summary>
    public enum WeekTypeEnum
    {
        Null = 0,
        All = 1,
        Odd = 2,
        Even = 3,
        ScheduledNumber = 4
    }
}
