/*
 * Null checks and string shortcuts as extension methods, plus a forward of SpliteData to
 * DataHelper.
 */
using System.Collections.Generic;

namespace CommonHelper
{
    /// <summary>
    /// 常用扩展方法
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Extension methods are static calls, so this works on a null receiver and returns true
        /// instead of throwing.
        /// </summary>
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }

        public static bool IsNotNull(this object obj)
        {
            return obj != null;
        }

        public static bool IsNullOrEmpty(this string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Forwards to string.Format, so a placeholder index beyond args throws FormatException.
        /// </summary>
        public static string FormatWith(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// 逗号分隔的字符串拆成列表，同 DataHelper.SpliteData
        /// </summary>
        public static List<string> SpliteData(this string data)
        {
            return DataHelper.SpliteData(data);
        }
    }
}
