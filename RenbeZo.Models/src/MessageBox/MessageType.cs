/*
 * Dialog icons; Question and Ask show the warning icon, and Loading shows the success icon.
 */
namespace RenbeZo
{
    /// <summary>
    /// 对话框图标。对话框只有错误、成功、警告三种图标，其余名称与其中之一同值
    /// </summary>
    public enum MessageType
    {
        Error = 0,
        Fail = 0,
        Information = 1,
        Success = 1,
        成功 = 1,
        Loading = 1,
        Warning = 2,
        Warn = 2,
        Tip = 2,
        提示 = 2,
        文字提示 = 2,
        Question = 2,
        Ask = 2
    }
}
