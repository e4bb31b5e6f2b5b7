/*
 * Display helpers for the update check: dotted version text, and byte counts formatted by
 * HttpHelper.
 */
using UpdateDepend.Common.Download;

namespace UpdateDetection.Common
{
    internal static class CommonHelper
    {
        /// <summary>
        /// 版本号显示形式，如 "1000" 显示为 "1.0.0.0"
        /// </summary>
        public static string GetShowVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return string.Empty;
            }
            return string.Join<char>(".", version);
        }

        public static string GetByteSizeStr(long fileSize)
        {
            return HttpHelper.GetByteSizeStr(fileSize);
        }
    }
}
