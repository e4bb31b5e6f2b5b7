/*
 * Modal window replacing MessageBox: each button stores its MessageBoxResult and closes the
 * window, and the hiding ShowDialog returns the stored value once the modal loop ends.
 */
using System.Windows;
using System.Windows.Controls;

namespace UpdateDetection.View
{
    /// <summary>
    /// 模态提示框，ShowDialog 返回所点按钮
    /// </summary>
    internal class MessagePopup : Window
    {
        /// <summary>
        /// Closing by the title bar clicks no button, so the result stays Cancel even in an OK-only
        /// box.
        /// </summary>
        private MessageBoxResult result = MessageBoxResult.Cancel;

        public MessagePopup(string title, string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            StackPanel buttonPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            AddButton(buttonPanel, "确定", MessageBoxResult.OK);
            // Only OKCancel adds a second button; every other MessageBoxButton value shows OK
            // alone.
            if (buttons == MessageBoxButton.OKCancel)
            {
                AddButton(buttonPanel, "取消", MessageBoxResult.Cancel);
            }
            StackPanel panel = new StackPanel { Margin = new Thickness(15) };
            panel.Children.Add(new TextBlock { Text = message, Margin = new Thickness(0, 0, 0, 15) });
            panel.Children.Add(buttonPanel);
            Content = panel;
        }

        private void AddButton(StackPanel panel, string text, MessageBoxResult value)
        {
            Button button = new Button { Content = text, Width = 80, Height = 26, Margin = new Thickness(10, 0, 0, 0) };
            button.Click += (s, e) =>
            {
                result = value;
                Close();
            };
            panel.Children.Add(button);
        }

        /// <summary>
        /// new hides Window.ShowDialog only for MessagePopup-typed references; called through a
        /// Window reference, the base bool? method runs instead.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return result;
        }
    }
}
