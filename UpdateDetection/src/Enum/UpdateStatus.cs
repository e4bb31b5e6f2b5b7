namespace UpdateDetection.Enum
{
    /// <summary>
    /// 与服务器交互状态
    /// </summary>
    internal enum JsonUpdateStatus
    {
        /// <summary>
        /// 执行成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 未知错误
        /// </summary>
        Error = 1,
        /// <summary>
        /// 无需更新
        /// </summary>
        NoRefresh = 2,
        /// <summary>
        /// 获取Token 失败
        /// </summary>
        RedisError = 3,

        /// <summary>
        /// 当前版本不存在
        /// </summary>
        VersionUnExists = 4,

        /// <summary>
        /// 本地版本高于服务器版本
        /// </summary>
        VersionHigh = 5,

        /// <summary>
        /// 依赖的版本产品版本号不匹配
        /// </summary>
        DependError = 6

    }

    /// <summary>
    /// 更新返回状态值
    /// </summary>
    public enum UpdateStatus
    {
        /// <summary>
        /// 检测更新错误 (可能是无法连接服务器、也可能返回了一个错误数据)
        /// </summary>
        GetVersionError = 0,

        /// <summary>
        /// 应用启动时获取Token失败
        /// Inner
        /// </summary>
        GetTokenError=1,

        /// <summary>
        /// 获取依赖服务版本错误
        /// </summary>
        GetDependVersionError = 2,

        /// <summary>
        /// 当前版本客户端是最新的,无需更新
        /// </summary>
        NoRefresh = 3,

        /// <summary>
        /// 本地版本高于服务器版本
        /// </summary>
        VersionHigh = 4,

        /// <summary>
        /// 要下载的版本不存在
        /// </summary>
        VersionUnExist=5,

        /// <summary>
        /// 依赖的版本产品版本号不匹配
        /// </summary>
        DependVersionError=6,
        /// <summary>
        /// 提醒但并不更新
        /// </summary>
        ReminUpdate=7,

        /// <summary>
        /// 强制更新时点击关闭按钮，退出应用程序
        /// 应用程序已经登陆
        /// </summary>
        GetUpdateErrorLogin=8,

        /// <summary>
        /// 强制更新时点击关闭按钮，退出应用程序
        /// 应用程序没有登陆
        /// </summary>
        GetUpdateErrorUnLogin=9,
        /// <summary>
        /// 有更新可选时，点取消，继续使用系统，并记录到本地，之后不再提示
        /// 应用程序已登陆
        /// </summary>
        CancelUpdateLogin=10,
        /// <summary>
        /// 强制更新时,点取消,退出系统
        /// 应用程序没有登陆
        /// </summary>
        CancelUpdateExit=11,
        /// <summary>
        /// 更新程序无法执行
        /// </summary>
        StartUpdateError=12

    }
}
