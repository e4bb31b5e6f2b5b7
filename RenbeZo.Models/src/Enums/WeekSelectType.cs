namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Which weeks a week picker offers: every week, odd (单周) or even (双周) weeks.
    /// </summary>
    public enum WeekSelectType
    {
        TotalWeek = 0,
        All = 0,
        ALlWeek = 0,
        SingleWeek = 1,
        Odd = 1,
        DoubleWeek = 2,
        Even = 2,
        Event = 2
    }
}
