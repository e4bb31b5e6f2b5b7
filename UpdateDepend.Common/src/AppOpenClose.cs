/*
 * Finds, stops and launches local programs identified by full executable path. IsRun and Kill
 * compare each running process's main module path with the given path, and Run starts a file only
 * after checking that it exists.
 */
using System.Diagnostics;
using System;
using System.IO;

namespace UpdateDepend.Common
{
    public class AppOpenClose
    {


        /// <summary>
        /// The match is an exact, case-sensitive string comparison. Processes whose MainModule
        /// cannot be read throw and are skipped, so they never count as running.
        /// </summary>
        public static bool IsRun(string fileName)
        {
            var procs = Process.GetProcesses();
            foreach (Process item in procs)
            {
                try
                {
                    if (item.MainModule.FileName == fileName)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    
                }
            }

            return false;
        }

        /// <summary>
        /// Each matching process is killed and then waited on for up to 5 seconds. result is
        /// overwritten on every match, so the return value follows the last matched process; it
        /// stays true when nothing matches.
        /// </summary>
        public static bool Kill(string fileName)
        {
            var result = true;
            var procs = Process.GetProcesses();
            foreach (Process item in procs)
            {
                var matched = false;
                try
                {
                    if (item.MainModule.FileName == fileName)
                    {
                        matched = true;
                        item.Kill();
                        result = item.WaitForExit(5000);
                    }
                }
                catch
                { 
                    if (matched)
                    {
                        result=false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// message is empty on success and names the missing path when the file is absent. After a
        /// logged exception it holds a generic text.
        /// </summary>
        public static bool Run(string fileName, out string message)
        {
            var result = false;
            try
            {
                if (File.Exists(fileName))
                {
                    Process.Start(fileName);
                    result = true;
                    message = string.Empty;
                }
                else
                {
                    result = false;
                    message = string.Format("启动程序文件{0}不存在", fileName);
                }
            }
            catch(Exception ex)
            {
                LogHelper.ErrorLog(typeof(AppOpenClose), "启动程序失败：", ex);
                message = string.Format("启动程序出现异常");
                result= false;
            }
            return result;
        }
    }
}
