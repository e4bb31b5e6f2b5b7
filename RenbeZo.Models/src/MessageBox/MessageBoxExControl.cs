/*
 * Builds a dialog request and broadcasts it through the MvvmLight messenger under the token
 * "MessageBoxShowDialog"; whatever registers for that token shows it. Every ShowDialog overload
 * funnels into Show, which overwrites the per-call properties on this instance and sends the
 * instance itself. The receiver therefore reads its current state.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo
{
    /// <summary>
    /// 对话框内容。ShowDialog 把它发到 "MessageBoxShowDialog"，由程序（App）用 MessageBoxControl 打开，
    /// 所以调用方不必引用窗口。OkText、CancelText、IsShowTaskBar 在调用前设置。
    /// </summary>
    public class MessageBoxExControl
    {
        /// <summary>
        /// Callers share this instance, and each Show overwrites it, so a receiver must read the
        /// values when the message arrives.
        /// </summary>
        public static MessageBoxExControl Default { get; } = new MessageBoxExControl();

        public string Title { get; set; }
        public string Message { get; set; }
        /// 0 表示用窗口默认宽高
        public double Width { get; set; }
        public double Height { get; set; }
        /// null 表示不显示图标
        public MessageType? MessageType { get; set; }
        /// null 表示单个确定按钮
        public MessageBoxButtonType? MessageBoxButtonType { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public bool IsShowTaskBar { get; set; }
        public bool IsAutoClose { get; set; }
        /// 自动关闭的毫秒数
        public int CloseTime { get; set; }
        /// 单个按钮或确定时调用
        public Action Callback { get; set; }
        /// 两个按钮时以确定或取消调用
        public Action<MessageBoxResultType> CallbackByPar { get; set; }

        /// <summary>
        /// No icon or button type is passed, so MessageType and MessageBoxButtonType become null
        /// and CallbackByPar is cleared.
        /// </summary>
        public void ShowDialog(string title, string message, double width = 0, double height = 0, Action callback = null, bool isAutoClose = false, int closeTime = 3000)
        {
            Show(title, message, null, null, width, height, callback, null, isAutoClose, closeTime);
        }

        /// <summary>
        /// Same as above but with an icon; width and height have no defaults here.
        /// </summary>
        public void ShowDialog(string title, string message, MessageType messageType, double width, double height, Action callback = null, bool isAutoClose = false, int closeTime = 3000)
        {
            Show(title, message, messageType, null, width, height, callback, null, isAutoClose, closeTime);
        }

        /// <summary>
        /// Two-button form: Callback is cleared and the result goes to CallbackByPar.
        /// </summary>
        public void ShowDialog(string title, string message, MessageType messageType, MessageBoxButtonType buttonType, double width, double height,
            Action<MessageBoxResultType> callback, bool isAutoClose = false, int closeTime = 3000, string okText = null, bool? isShowTaskBar = null)
        {
            // Show never resets OkText, CancelText or IsShowTaskBar, so values from an earlier
            // call persist unless passed here.
            if (okText != null) OkText = okText;
            if (isShowTaskBar != null) IsShowTaskBar = isShowTaskBar.Value;
            Show(title, message, messageType, buttonType, width, height, null, callback, isAutoClose, closeTime);
        }

        /// <summary>
        /// Overwrites all per-call properties, including the callback not used by this call, so
        /// nothing from a previous dialog leaks into its callbacks.
        /// </summary>
        private void Show(string title, string message, MessageType? messageType, MessageBoxButtonType? buttonType, double width, double height,
            Action callback, Action<MessageBoxResultType> callbackByPar, bool isAutoClose, int closeTime)
        {
            Title = title;
            Message = message;
            MessageType = messageType;
            MessageBoxButtonType = buttonType;
            Width = width;
            Height = height;
            Callback = callback;
            CallbackByPar = callbackByPar;
            IsAutoClose = isAutoClose;
            CloseTime = closeTime;
            // MvvmLight's Send is synchronous, so registered handlers run before this returns.
            Messenger.Default.Send(this, "MessageBoxShowDialog");
        }
    }
}
