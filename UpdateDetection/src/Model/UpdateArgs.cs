using UpdateDetection.Enum;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 更新检测结果
    /// </summary>
    public class UpdateArgs
    {
        public UpdateStatus Status { get; set; }

        /// <summary>
        /// 异常等详细信息
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 提示给用户的状态信息
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// 程序是否可以继续运行
        /// </summary>
        public bool IsRun { get; set; }

        /// <summary>
        /// 是否退出程序
        /// </summary>
        public bool IsExit { get; set; }
    }
}
