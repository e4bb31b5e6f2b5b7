/*
 * Keeps the helper updater executable current and forwards results of the online update check to
 * the UI. UpdateProgram compares the version of Update.exe with a fixed expected version. When
 * they differ, or the file is missing, a background task stops running updater processes. It then
 * copies the updater from an UpdateTemp folder, retrying on failure. DetectionUpdate runs the
 * update check, and its completion handler either exits the app or sends status text to views
 * through the messenger.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Models.Enums;

namespace RenbeZo.Helper
{
    public sealed class UpdateHelper
    {
        /// <summary>
        /// Compared as an exact string with the updater's ProductVersion, so both must use the same
        /// format.
        /// </summary>
        private static string curUpdateVersion = "8.0.0.1";//升级程序版本号,需要与项目中版本号对应
        private static string updateExeName = "Update";//升级文件名称
        /// <summary>
        /// The process-name lookup uses the name without ".exe", while file paths use this full
        /// name.
        /// </summary>
        private static string updateExeExName = updateExeName + ".exe";//升级文件名称

        /// <summary>
        /// 更新程序
        /// </summary>
        public static bool UpdateProgram()
        {
            CheckUpdate(); //检测升级文件是否存在或者版本需要更新
            // Always returns true. The copy itself runs later on a background task, so its outcome
            // isn't reflected here.
            return true;

        }

        /// <summary>
        /// 检测升级程序
        /// </summary>
        private static void CheckUpdate()
        {
            try
            {
                // The existing updater is looked for in the current working directory, while
                // MoveUpdateExe writes to the application base directory.
                var updatePath = Path.Combine(Environment.CurrentDirectory, updateExeExName);
                var shouldUpdate = false;
                if (File.Exists(updatePath))//升级程序已经存在
                {
                    var v = FileVersionInfo.GetVersionInfo(updatePath).ProductVersion;//获取升级程序版本

                    if (v != curUpdateVersion)//对比版本号，如果不一致则复制新程序
                    {
                        shouldUpdate = true;
                    }
                }
                else
                {
                    shouldUpdate = true;
                }
                if (shouldUpdate)
                {
                    Task.Factory.StartNew(() =>
                    {
                        // Waits a second before looking for running updater processes.
                        Thread.Sleep(1000);
                        var processes = Process.GetProcessesByName(updateExeName);
                        foreach (var process in processes)
                        {
                            // Each running updater is first asked to close its main window. It is
                            // killed only if that request can't be sent.
                            if (!process.CloseMainWindow())
                            {
                                process.Kill();
                            }
                        }

                        // The copy runs only after the running updaters have been closed or
                        // killed.
                        MoveUpdateExe(updateExeExName);

                    });
                }

            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(UpdateHelper), "移动更新程序出错:" + ex);
            }
        }


        /// <summary>
        /// 移动更新程序
        /// </summary>
        /// <param name="name"></param>
        private static void MoveUpdateExe(string name)
        {
            bool error = false;
            var tryTime = 0; //已尝试的次数
            // Repeats only while the copy throws. A missing temp folder or file isn't an error, so
            // one pass ends the loop.
            do
            {
                //超过20次还没有成功的话，就直接返回回去了
                if (tryTime > 20) break;
                error = false;
                try
                {
                    // Joined with no separator, which relies on BaseDirectory ending with a path
                    // separator.
                    var tempDir = string.Format("{0}UpdateTemp", AppDomain.CurrentDomain.BaseDirectory);
                    if (Directory.Exists(tempDir))
                    {
                        var tempFile = string.Format("{0}\\{1}", tempDir, name);
                        if (File.Exists(tempFile))
                        {
                            var moveFilePath = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, name);
                            // The existing updater is overwritten. The temp copy is deleted only
                            // after the copy succeeds, so a failed attempt leaves it for the next
                            // retry.
                            File.Copy(tempFile, moveFilePath, true);
                            File.Delete(tempFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = true;
                    Log.SaveAs(typeof(UpdateHelper), "移动文件失败：" + name + ":" + ex);
                }
                ++tryTime;
                Thread.Sleep(1000);
            } while (error);
        }

        /// <summary>
        /// 更新检测
        /// 升级检测，文件发布时如果上一层文件夹里面存在的不是“发布composite会被报错”
        /// isLogin 是否为登陆的运行
        /// </summary>
        public static void DetectionUpdate(bool isLogin)
        {
            // Only a login run subscribes to the result events. Any other run starts the check
            // without handling its outcome here.
            var helper = new UpdateDetection.UpdateDetectionHelper();
            if (isLogin)
            {
                helper.UpdateDetectionCompleted += HelperOnUpdateDetectionCompleted;
                helper.UpdateDetectionHint += HelperOnUpdateDetectionHint;
            }
            helper.GetDependProVersionCode(CommonConst.Url, isLogin);
        }

        private static void HelperOnUpdateDetectionHint(object sender, string msg)
        {
            Log.SaveAs(typeof(UpdateHelper), msg);
        }

        /// <summary>
        /// Runs when the update check finishes. An error message is logged, and IsExit ends the
        /// process at once without touching the UI.
        /// </summary>
        private static void HelperOnUpdateDetectionCompleted(object sender, UpdateDetection.Model.UpdateArgs e)
        {
            var helpel = sender as UpdateDetection.UpdateDetectionHelper;
            if (helpel == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                Log.SaveAs(typeof(UpdateHelper), "更新中出现的问题：" + e.ErrorMessage);
            }
            if (e.IsExit)
            {
                Environment.Exit(0);
                return;
            }
            // The view update is marshalled to the UI thread because this callback may come from
            // another thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // When IsRun is set, the shown version is updated and a null message tells
                // listeners to refresh. Otherwise the status text is sent, with null replaced by
                // an empty string.
                if (e.IsRun)
                {
                    CommonConst.ShowVersion = helpel.ProduceVersion;
                    Messenger.Default.Send<string>(null, MessengerTokenEnum.UpdateViewStaus); 
                }
                else
                {
                    string message = e.StatusMessage ?? string.Empty;
                    Messenger.Default.Send<string>(message, MessengerTokenEnum.UpdateViewStaus);
                }

            });
        }
        
    }
}
