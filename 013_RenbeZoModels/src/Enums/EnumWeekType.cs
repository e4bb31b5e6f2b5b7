namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Week type of a subsection, as the single/double-week rules name it (see WeekTypeEnum).
    /// </summary>
    public enum EnumWeekType
    {
        WeekTypeSingleType = 2,
        WeekTypeDoubleType = 3,
        WeekTypeStatusSingleDoubleType = 4
    }
}
