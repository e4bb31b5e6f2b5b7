/*
 * Base for borderless windows: size is capped at the primary screen's maximized size, and a
 * padding border is toggled on maximize.
 */
using System.Windows;

namespace EmptyWindow
{
    /// <summary>
    /// 无边框窗口：标题栏和最小化/最大化/关闭按钮由子窗口自己画并处理（与 NormalWindow 的模板按钮不同）
    /// </summary>
    public class EmptyWindowControl : Window
    {
        public EmptyWindowControl()
        {
            WindowStyle = WindowStyle.None;
            // 同 NormalWindow：最大化不盖住任务栏
            MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
        }

        /// <summary>
        /// 子窗口改变 WindowState 后调用：最大化时窗口超出屏幕的 8 个单位留作边框，内容不被裁掉
        /// </summary>
        protected void WindowStateChanged()
        {
            // Subclasses must call this themselves after each state change; going back to Normal
            // resets the thickness to 0.
            BorderThickness = new Thickness(WindowState == WindowState.Maximized ? 8 : 0);
        }
    }
}
