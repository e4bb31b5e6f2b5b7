/*
 * Reads an environment variable, preferring the machine-level value over the process one.
 */
using System;

namespace RenbeZo.Global.Helper
{
    public static class EnvironmentHelper
    {
        /// <summary>
        /// 系统环境变量的值（机器级优先，其次当前进程），没有时为 null
        /// </summary>
        public static string EnvironmentVariables(string name)
        {
            // Only null falls through to the process lookup, so an empty machine value still wins.
            return Environment.GetEnvironmentVariable(name, EnvironmentVariableTarget.Machine) ?? Environment.GetEnvironmentVariable(name);
        }
    }
}
