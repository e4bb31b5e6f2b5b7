namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// What a timetable cell shows besides the course (the grid's display options).
    /// </summary>
    public enum DisplayEnum
    {
        Course = 0,
        Teacher = 1,
        ClassRoom = 2,
        Class = 3
    }
}
