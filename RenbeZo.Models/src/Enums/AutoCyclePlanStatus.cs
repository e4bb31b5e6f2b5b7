/*
 * Status codes of an auto-scheduling run under English and Chinese names.
 */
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
        /// <summary>
        /// From here on each Chinese name shares the value of an English member. A switch can list
        /// only one of each pair, and ToString of such a value may give either name.
        /// </summary>
        数据保存成功 = Over,
        未知异常 = Exception,
        启动成功 = LineUp,
        启动失败 = LineUpCleared,
        获取数据成功 = ExistDataConflict,
        数据同步 = SuccessEnd,
        获取数据失败 = TimeLimitConflict,
        执行成功 = DataExhuastNotCompleteFinifsh,
        流程结束 = End,
        执行超时 = Timeout,
        排课已取消 = Cancel
    }
}
