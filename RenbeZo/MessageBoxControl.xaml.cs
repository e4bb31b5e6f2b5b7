/*
 * Modal message dialog built from a MessageBoxExControl request. ShowDialog(me) copies the title,
 * size, text, icon and button layout into the window, stores the request's callbacks, optionally
 * starts an auto-close timer, and then blocks in the base ShowDialog. Three click handlers close
 * the window and then invoke the stored callbacks: one calls both Callback and CallbackByPar with
 * OK, one calls only CallbackByPar with Cancel, and one calls only Callback. App opens this dialog
 * for the "MessageBoxShowDialog" message.
 */
using CustomControls;

using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace RenbeZo
{
    /// <summary>
    /// MessageBoxControl.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxControl : NormalWindow
    {
        /// <summary>
        /// 带一个函数组成的函数对象
        /// </summary>
        public Action Callback { get; set; }

        /// <summary>
        /// 带一个参数的函数组成的函数对象
        /// </summary>
        public Action<MessageBoxResultType> CallbackByPar { get; set; }

        public MessageBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 对话框打开方法
        /// </summary>
        public void ShowDialog(MessageBoxExControl me)
        {
            //判断这两个变量是否有赋值，有，则替换默认赋值
            if (!string.IsNullOrEmpty(me.Title))
            {
                this.Title = me.Title;
            }

            // Zero means unset and keeps the size from XAML. For example, a Width of 400 replaces
            // the default, while 0 leaves it unchanged.
            this.Width = me.Width == 0d ? this.Width : me.Width;
            this.Height = me.Height == 0d ? this.Height : me.Height;

            //设置文本内容
            this.tbContent.Text = me.Message;

            if (me.MessageType != null)
            {
                BitmapImage bi = null;
                switch (me.MessageType)
                {
                    case MessageType.Error:
                        bi = Application.Current.Resources["Image_Windows_Error"] as BitmapImage;
                        break;
                    case MessageType.Information:
                        bi = Application.Current.Resources["Image_Windows_Success"] as BitmapImage;
                        break;
                    case MessageType.Warning:
                        bi = Application.Current.Resources["Image_Windows_Warning"] as BitmapImage;
                        break;
                }
                this.imgLogo.Source = bi;
                // The icon column is the image width plus 10; a 32-unit image gives 42. With no
                // message type, the column collapses to 0 and no icon shows.
                this.colLeft.Width = new GridLength(bi.Width + 10);
            }
            else
            {
                this.colLeft.Width = new GridLength(0);
            }
            // Defaults to the single-button layout labelled with OkText or "确定". The switch below
            // may override this: YesOrNo keeps one button but labels it with CancelText, and
            // YesAndNo swaps to the two-button grid.
            this.btnOkOrCancel.Content = string.IsNullOrEmpty(me.OkText) ? "确定" : me.OkText;
            this.gdSingle.Visibility = Visibility.Visible;
            this.gdOkAndCancel.Visibility = Visibility.Collapsed;
            //判断展示方式
            if (me.MessageBoxButtonType != null)
            {
                switch (me.MessageBoxButtonType)
                {
                    case MessageBoxButtonType.YesOrNo:
                        this.btnOkOrCancel.Content = string.IsNullOrEmpty(me.CancelText) ? "取消" : me.CancelText;
                        this.gdSingle.Visibility = Visibility.Visible;
                        this.gdOkAndCancel.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButtonType.Yes:
                        this.btnOkOrCancel.Content = string.IsNullOrEmpty(me.OkText) ? "确定 " : me.OkText;
                        this.gdSingle.Visibility = Visibility.Visible;
                        this.gdOkAndCancel.Visibility = Visibility.Collapsed;
                        break;
                    case MessageBoxButtonType.YesAndNo:
                        this.gdSingle.Visibility = Visibility.Collapsed;
                        this.gdOkAndCancel.Visibility = Visibility.Visible;
                        break;
                }
            }
            //赋值
            Callback = me.Callback;
            // Both callbacks are replaced on every call, including with null when the request has
            // none.
            CallbackByPar = me.CallbackByPar;
            this.ShowInTaskbar = me.IsShowTaskBar;
            //判断计时
            if (me.IsAutoClose)
            {
                DispatcherTimer timer = new DispatcherTimer();
                //时间间隔为指定
                timer.Interval = TimeSpan.FromMilliseconds(me.CloseTime);
                // Example: a CloseTime of 3000 closes the dialog after 3 seconds through
                // btnOkOrCancel_Click, which runs only Callback. CallbackByPar is not called on
                // auto-close.
                timer.Tick += (sender, args) =>
                {
                    timer.Stop();
                    //调取OK按钮的单击事件
                    this.btnOkOrCancel_Click(null, null);
                };
                timer.Start();
                // Stops the timer if the user closes the dialog first, so the tick never fires on
                // an already closed window.
                this.Closed += (s, a) => timer.Stop();
            }

            this.ShowDialog();
        }

        /// <summary>
        /// 确定事件
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Close is called before the callbacks run, so any window a callback opens appears
            // while this dialog is already closing.
            Dispose();
            this.Close();
            if (this.Callback != null)
            {
                this.Callback();
            }
            if (this.CallbackByPar != null)
            {
                this.CallbackByPar(MessageBoxResultType.OK);
            }
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only CallbackByPar is notified here. Callback is not invoked on cancel.
            Dispose();
            this.Close();
            if (this.CallbackByPar != null)
            {
                this.CallbackByPar(MessageBoxResultType.Cancel);
            }
        }

        /// <summary>
        /// 确定事件
        /// </summary>
        private void btnOkOrCancel_Click(object sender, RoutedEventArgs e)
        {
            // Shares the auto-close path: a click and an auto-close timeout both end here and
            // invoke only Callback.
            Dispose();
            this.Close();
            if (this.Callback != null)
            {
                this.Callback();
            }
        }
    }
}
