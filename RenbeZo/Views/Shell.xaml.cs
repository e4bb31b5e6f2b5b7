/*
 * Main application window built on a custom borderless window base. It handles title-bar dragging,
 * the minimize, maximize and close buttons, the Escape shortcut and shutdown. It talks to the rest
 * of the program through MvvmLight messenger tokens and the static CommonConst flags, which carry
 * the shared drag, sync and close-cancellation state. Closing goes through CloseWin. With dummy
 * data that method exits at once. Otherwise it shows the update control and either asks for the
 * request queue to close or waits on a background task until syncing ends, then exits unless the
 * close was undone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using CommonHelper;
using RenbeZo.Models.Enums;

namespace RenbeZo.Views
{

    /// <summary>
    /// Shell.xaml 的交互逻辑
    /// </summary>
    public partial class Shell : EmptyWindow.EmptyWindowControl
    {
        public Shell()
        {
            this.InitializeComponent();
            this.Loaded += Shell_Loaded;
            // A preview (tunneling) event, so the window sees every left click before the clicked
            // child can handle it.
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Shell_MouseLeftButtonDown);
        }

        /// <summary>
        /// 点击空白处去掉星期号文本框的颜色
        /// </summary>
        void Shell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click outside the course grid ends the current interaction. During a drag it
                // sends false and clears both flags; after a course was only selected it sends
                // true and clears the selection flag. Clicks inside the grid change nothing.
                if (CommonConst.IsDraging && !CommonConst.ThisMouseIsLocalityCourseGrid)
                {
                    // The token is prefixed with ViewLevel, so only the listener registered for
                    // the current view level receives it.
                    Messenger.Default.Send<bool?>(false, CommonConst.ViewLevel + "CheckThisPoint");
                    CommonConst.IsDraging = false;
                    CommonConst.MainCourseCheckType = false;
                }
                else if (CommonConst.MainCourseCheckType && !CommonConst.ThisMouseIsLocalityCourseGrid)
                {
                    Messenger.Default.Send<bool?>(true, CommonConst.ViewLevel + "CheckThisPoint");
                    CommonConst.MainCourseCheckType = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void Shell_Loaded(object sender, RoutedEventArgs e)
        {
            // The update control stays hidden until CloseWin shows it.
            updateControl.Visibility = Visibility.Hidden;
            // When the update-version tip arrives, a minimized window is restored and then brought
            // to the front so the user sees it.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.UploadUpdateVersionTips, info =>
            {
                if (this.WindowState == WindowState.Minimized)
                { this.WindowState = WindowState.Normal; }
                this.Activate();
            });
        }

        /// <summary>
        /// 关闭后直接退出程序
        /// </summary>
        private void OnClosed(object sender, EventArgs eventArgs)
        {
            // The process ends outright, so remaining windows and background tasks stop with it.
            Environment.Exit(0);
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the title border toggles between maximized and normal and notifies
            // the base class. A press with the button down then starts a drag.
            if (e.ClickCount == 2)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
                base.WindowStateChanged();
            }
            // DragMove needs the left button to be down, as it is while the title bar is pressed.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //注册快捷键
        private void EmptyWindowControl_Loaded(object sender, RoutedEventArgs e)
        {
            // KeyUp is hooked only once the window has loaded, so the Escape shortcut is not
            // active before that.
            this.KeyUp += Shell_KeyUp;
        }

        private void Shell_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape hides the mask overlay, tells listeners through maskClick, and leaves
                // maximized mode.
                mask.Visibility = Visibility.Hidden;
                Messenger.Default.Send<string>(null, "maskClick");
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                base.WindowStateChanged();
            }
        }

        private void MiniButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
            base.WindowStateChanged();
        }

        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            // The state is toggled first, then the button style is swapped so its icon shows what
            // the next click will do: Max when the window is normal, Restore when it is maximized.
            this.WindowState = this.WindowState == System.Windows.WindowState.Maximized ? System.Windows.WindowState.Normal : System.Windows.WindowState.Maximized;
            MaxButton.Style = Application.Current.Resources[this.WindowState == System.Windows.WindowState.Normal ? "Button_Windows_Max" : "Button_Windows_Restore"] as Style;
            base.WindowStateChanged();

            // 切換到正常模式，恢復原來大小
            if (this.WindowState == WindowState.Normal)
            {
                // Going back to normal also resets the size to 1366x768 instead of keeping the
                // previous normal bounds.
                this.Width = 1366;
                this.Height = 768;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.CloseWin();
        }

        private void CloseWin()
        {
            // 假資料時，不需要通知NET，且，須直接關閉
            if (CommonConst.IsDummyData)
            {
                // With dummy data there is nothing to notify, so the process exits immediately.
                Environment.Exit(0);
            }

            try
            {
                // This stops new sync tasks from starting and shows the update control. It also
                // resets IsUndoClosing so that a later undo can be detected.
                CommonConst.IsStartSyncTask = false;
                updateControl.Visibility = Visibility.Visible;
                CommonConst.IsUndoClosing = false;
                // 如果此时不是做同步操作,就去关闭请求队列
                if (!CommonConst.IsOnSyncData)
                {
                    // No sync is running, so the request-queue listener is told to close on a
                    // background thread; this path does not exit the process itself.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        Messenger.Default.Send<string>(null, MessengerTokenEnum.CloseReqquestQueue);
                    });
                }
                else
                {
                    // A sync is running, so a background task loops until IsOnSyncData turns
                    // false. It then exits only if nothing set IsUndoClosing in the meantime.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        // 检测是否还正在做同步操作,如果等同步结束就直接退出程序
                        // 如果不等同步队列结束,会导致有权限锁无法解开,进而导致程序无法退出
                        do
                        {

                        } while (CommonConst.IsOnSyncData);
                        if (CommonConst.IsUndoClosing == false)
                        {
                            Environment.Exit(0);/*直接退出程序*/
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures while starting the close are logged rather than rethrown, so they do
                // not escape the close handlers.
                Log.SaveAs(this.GetType(), "###关闭窗体异常###" + ex, null);
            }
        }

        /// <summary>
        /// After the shell closes, every window in Application.Current.Windows is closed as well.
        /// </summary>
        private void EmptyWindowControl_Closed(object sender, EventArgs e)
        {
            //强制关闭后关闭其他弹出框
            foreach (var win in Application.Current.Windows)
            {
                ((Window)win).Close();
            }
        }

        private void EmptyWindowControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Any close request runs the same shutdown logic as the close button; e.Cancel is not
            // set, so the window still closes.
            this.CloseWin();
        }

        private void ComboBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ComboBox cmb = sender as ComboBox;
            if (cmb != null)
            {
                // 如果已经是没有选择的状态了，就不需要再变成没有选择了。同理如果有选择项的话，就先变成没有选择。
                if (cmb.SelectedIndex == -1)
                { return; }
                // This runs on the preview press, before the drop-down opens, so picking the same
                // item again still counts as a selection change.
                cmb.SelectedIndex = -1;
            }
        }

    }
}
