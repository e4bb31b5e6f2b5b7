namespace RenbeZo
{
    /// <summary>
    /// 对话框结果；OK 的各种写法同值
    /// </summary>
    public enum MessageBoxResultType
    {
        OK = 0,
        Ok = 0,
        Yes = 0,
        确定 = 0,
        Cancel = 1
    }
}
