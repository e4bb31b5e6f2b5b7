namespace UpdateDepend.Models.Download
{
    /// <summary>
    /// 下载完成状态
    /// </summary>
    public enum DownloadStatus
    {
        Success = 0,
        Fail = 1,
        CancelDownload = 2,
        /// <summary>
        /// 创建文件失败
        /// </summary>
        CreateFail = 3
    }
}
