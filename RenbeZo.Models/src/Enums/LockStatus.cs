namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 课程项的锁定状态
    /// </summary>
    public enum LockStatus
    {
        /// <summary>
        /// 没有选课
        /// </summary>
        NoCourse = 0,

        /// <summary>
        /// 全部锁定
        /// </summary>
        AllLock = 1,

        /// <summary>
        /// 部分锁定
        /// </summary>
        PartLock = 2,

        /// <summary>
        /// 全部未锁定
        /// </summary>
        AllNotLock = 3,
        None = 0,
        Lock = 1,
        AllTime = 1,
        PersonalLock = 1,
        Part = 2,
        UnLock = 3,
        Unlocked = 3,
        SystemLock = 4,
        Processing = 5,
    }
}
