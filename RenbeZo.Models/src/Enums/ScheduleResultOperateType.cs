namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 操作结果的类别
    /// </summary>
    public enum ScheduleResultOperateType
    {
        /// <summary>
        /// 新增
        /// </summary>
        Add = 1,

        /// <summary>
        /// 删除
        /// </summary>
        Delete = 2,

        /// <summary>
        /// 更新
        /// </summary>
        Update = 3,
        DeleteSchedule = Delete,
        ClearScheduleResult = Delete,
        旧版清除副课 = Delete,
        DELETE = Delete,
        LockClass = Update
    }
}
