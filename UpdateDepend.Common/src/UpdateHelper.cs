/*
 * Joins an upgrade directory and file name into one full path.
 */
using System.IO;

namespace UpdateDepend.Common
{
    public static class UpdateHelper
    {
        /// <summary>
        /// 升级文件的完整路径（fileName 为绝对路径时原样返回）
        /// </summary>
        public static string GetUpdateFullFileName(string directory, string fileName)
        {
            // Path.Combine throws ArgumentNullException when either argument is null.
            return Path.Combine(directory, fileName);
        }
    }
}
