namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// Kind of a week-calendar ban (早读, 班会, 晚自习, 选修).
    /// </summary>
    public enum WeekClandarBanType
    {
        None = 0,
        MorningReading = 1,
        ClassMeeting = 2,
        LateStudy = 3,
        ElectiveCourse = 4,
        OnlyForBanElective = 5,
        Day = 6
    }
}
