/*
 * Only three distinct values exist, so a switch can take just one name per value.
 */
namespace RenbeZo
{
    /// <summary>
    /// 对话框按钮：Yes 单个确定按钮，YesOrNo 单个取消按钮，YesAndNo 确定和取消两个按钮；其余名称与其中之一同值
    /// </summary>
    public enum MessageBoxButtonType
    {
        Yes = 0,
        Ok = 0,
        OnlyConfirm = 0,
        YesOrNo = 1,
        YesAndNo = 2,
        OkCancel = 2,
        Ok_Cancel = 2,
        YesCancel = 2,
        确定取消 = 2
    }
}
