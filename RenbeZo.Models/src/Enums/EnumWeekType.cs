namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Week type of a subsection, as the single/double-week rules name it (see WeekTypeEnum); int constants, since the rules switch on the int column.
    /// </summary>
    public static class EnumWeekType
    {
        public const int WeekTypeSingleType = 2;
        public const int WeekTypeDoubleType = 3;
        public const int WeekTypeStatusSingleDoubleType = 4;
    }
}
