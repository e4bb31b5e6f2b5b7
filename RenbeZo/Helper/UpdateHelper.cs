/*
 * Keeps a separate updater executable current and starts remote update detection. UpdateProgram
 * compares the updater's ProductVersion with a fixed string. When the file is missing or the
 * versions differ, a background task stops any running updater and copies a staged replacement out
 * of an UpdateTemp folder, retrying on failure. DetectionUpdate asks UpdateDetectionHelper for
 * version data. At login it handles completion either by exiting the process, or, on the UI
 * thread, by updating the shown version and messaging the login button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using UpdateDetection;
using RenbeZo.Models.Enums;
using CommonHelper;
using UpdateDetection.Model;

namespace RenbeZo.Helper
{
    public sealed class UpdateHelper
    {
        //升级需改变的参数
        private static string curUpdateVersion = "8.0.0.1";        
        /// <summary>
        /// Process lookup needs the bare name, while file paths need updateExeExName with the
        /// extension, so the two fields must stay in step.
        /// </summary>
        private static string updateExeName = "Update";
        private static string updateExeExName = updateExeName + ".exe";

        /// <summary>
        /// 升级主函数
        /// </summary>
        /// <returns></returns>
        public static bool UpdateProgram()
        {
            // CheckUpdate only schedules the copy, so this returns true immediately, before the
            // updater is replaced, and the result never varies.
            CheckUpdate();
            return true;
        }

        /// <summary>
        /// 检查升级
        /// </summary>
        private static void CheckUpdate()
        {
            try
            {
                string updateExePath = Path.Combine(Environment.CurrentDirectory, updateExeExName);
                bool needMove = false;
                // An absent file counts as outdated too, so the copy runs whenever the updater is
                // missing or its ProductVersion differs from curUpdateVersion.
                if (File.Exists(updateExePath))
                {
                    var vserInfo = FileVersionInfo.GetVersionInfo(updateExePath);
                    if (vserInfo.ProductVersion != curUpdateVersion)//产品版本不是当前版本，直接覆盖。
                    {
                        needMove = true;
                    }
                }
                else
                {
                    needMove = true;
                }

                if (needMove)
                {//更新程序需要更新
                    Task.Factory.StartNew(() =>
                    {
                        // After a one-second delay, each running updater is asked to close. Kill
                        // is used when CloseMainWindow returns false, for example when the process
                        // has no main window.
                        Thread.Sleep(1000);
                        var process = Process.GetProcessesByName(updateExeName);
                        foreach (var p in process)
                        {
                            if (!p.CloseMainWindow())
                            {
                                p.Kill();
                            }
                        }

                        MoveUpdateExe(updateExeExName);
                    });
                }
            }
            catch (Exception e)
            {
                // This catch covers only the synchronous checks above, not exceptions raised
                // inside the background task.
                Log.SaveAs(typeof(UpdateHelper), "移动更新程序出错:" + e);
            }
        }

        /// <summary>
        /// 移动更新程序
        /// </summary>
        /// <param name="name"></param>
        private static void MoveUpdateExe(string name)
        {
            bool needTry = false;
            int tryLen = 0;

            do
            {
                // The limit is checked before each attempt, so tries run with tryLen 0 through 20:
                // at most 21 attempts, each followed by a one-second pause, even a successful one.
                if (tryLen > 20)
                {//尝试20次。（20秒）
                    break;
                }

                needTry = false;
                try
                {
                    string dir = string.Format(@"{0}UpdateTemp", AppDomain.CurrentDomain.BaseDirectory);
                    // A missing UpdateTemp folder or staged file ends the attempt without error,
                    // and needTry stays false, so the loop stops.
                    if (Directory.Exists(dir))
                    {
                        string temp = string.Format(@"{0}\{1}", dir, name);
                        if (File.Exists(temp))
                        {
                            string old = string.Format(@"{0}{1}", AppDomain.CurrentDomain.BaseDirectory, name);
                            // Overwrite replaces the existing updater. The staged file is deleted
                            // only after the copy succeeds, so a failed copy leaves it in place
                            // for the next try.
                            File.Copy(temp, old, true);
                            File.Delete(temp);
                        }
                    }
                }
                catch (Exception e)
                {
                    needTry = true;
                    Log.SaveAs(typeof(UpdateHelper), "移动文件失败：" + name + ":" + e);
                }

                tryLen++;
                Thread.Sleep(1000);
            } while (needTry);
        }

        /// <summary>
        /// 检测升级
        /// </summary>
        /// <param name="isLogin">是否是登录时机的检测需要等待。</param>
        public static void DetectionUpdate(bool isLogin)
        {
            UpdateDetectionHelper updateProgram = new UpdateDetectionHelper();

            // Without isLogin no completion or hint handler is attached, so the detection outcome
            // is not acted on here.
            if (isLogin)
            {
                updateProgram.UpdateDetectionCompleted += HelperOnUpdateDetectionCompleted;//检查升级中完成事件绑定
                updateProgram.UpdateDetectionHint += HelperOnUpdateDetectionHint;//升级提示绑定
            }

            //获取升级版本
            updateProgram.GetDependProVersionCode(CommonConst.Url, isLogin);
        }

        /// <summary>
        /// 提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private static void HelperOnUpdateDetectionHint(object sender, string msg)
        {
            Log.SaveAs(typeof(UpdateHelper), msg);
        }

        /// <summary>
        /// 检测升级完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void HelperOnUpdateDetectionCompleted(object sender, UpdateArgs e)
        {
            var helpel = sender as UpdateDetectionHelper;
            // Any other sender is ignored, because its ProduceVersion is needed below.
            if (helpel == null)
            {
                return;
            }

            // The error is only logged; handling continues with the flags below.
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {//中间有错误的情况下的信息展示。
                Log.SaveAs(typeof (UpdateHelper), "更新中出现的问题：" + e.ErrorMessage);
            }

            if (e.IsExit)
            {//当强制升级且还需要升级的情况下，直接关闭程序。
                // The process exits at once on the event's thread, without notifying the UI.
                Environment.Exit(0);
            }
            else
            {
                // CheckBeginInvokeOnUI runs the work directly when already on the UI thread and
                // queues it there otherwise, since the values touched below feed bindings.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (e.IsRun)
                    {
                        //更改显示版本
                        CommonConst.ShowVersion = helpel.ProduceVersion;
                        // Both branches send a string under the same token. Success sends null,
                        // and the other branch sends StatusMessage or an empty string, so
                        // receivers can tell the two apart by null.
                        Messenger.Default.Send((string) null, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                    }
                    else
                    {
                        string errorMessage = e.StatusMessage ?? string.Empty;
                        Messenger.Default.Send(errorMessage, MessengerTokenEnum.DORMERIX_UpdateLoginButton);
                    }
                });
            }
        }
    }
}
