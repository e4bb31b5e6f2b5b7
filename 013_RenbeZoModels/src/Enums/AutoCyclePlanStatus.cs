namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// State of an auto-scheduling run.
    /// </summary>
    public enum AutoCyclePlanStatus
    {
        LineUp = 0,
        Cancel = 1,
        SuccessEnd = 2,
        LineUpCleared = 3,
        End = 4,
        Timeout = 5,
        Exception = 6,
        ExistDataConflict = 7,
        TimeLimitConflict = 8,
        DataExhuastNotCompleteFinifsh = 9,
        Over = 10,
        是否继续排课 = 11,
        检测失败 = 12,
        检测学时超标 = 13,
        数据保存成功 = 14,
        未知异常 = 15,
        启动成功 = 16,
        启动失败 = 17,
        获取数据成功 = 18,
        数据同步 = 19,
        获取数据失败 = 20,
        执行成功 = 21,
        流程结束 = 22,
        执行超时 = 23,
        排课已取消 = 24
    }
}
