/*
 * Holds process-wide settings as static properties that any code may read or overwrite, with no
 * validation.
 */
using System;

namespace CommonHelper
{
    public static class CommonConst
    {
        /// <summary>
        /// Runs before the first member access, so Version reads V1.0 until it is reassigned; the
        /// other strings stay null until set.
        /// </summary>
        static CommonConst()
        {
            CommonConst.Version = "V1.0";
        }

        public static string ShowVersion { get; set; }

        public static string Url { get; set; }

        public static string Token { get; set; }

        public static string Version { get; set; }

        /// <summary>
        /// 外界启动EXE
        /// </summary>
        public static bool IsExternalStartEXE { get; set; }

        /// <summary>
        /// 默认设置为default
        /// true—————）测试
        /// false————)正式
        /// </summary>
        public static bool ExternalSelectedType { get; set; }
    }
}
