namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 服务器冲突类型（PK_SERVER_CONFLICAT.CONFLICT_TYPE）：1 班级，2 教师，3 教室
    /// </summary>
    public enum ScheduleConflictTypeEnum
    {
        教班 = 1,
        教师 = 2,
        教室 = 3
    }
}
