/*
 * Groups the package address and size with the product and dependency codes and the program to
 * start, so they travel as one serialized object.
 */
namespace UpdateDetection.Model
{
    /// <summary>
    /// 传给 Update.exe 的下载参数（JSON）
    /// </summary>
    public class DownloadArg
    {
        public long FileSize { get; set; }

        /// <summary>
        /// 升级后要启动的程序
        /// </summary>
        public string StartName { get; set; }

        public string DownloadUrl { get; set; }

        public string ProductCode { get; set; }

        public string ProVersionCode { get; set; }

        public string DependProductCode { get; set; }

        public string DependProVersionCode { get; set; }
    }
}
