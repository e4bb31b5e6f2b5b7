using CustomControls;

namespace CommonWindow
{
    /// <summary>
    /// 登录窗口的基类，即 NormalWindow（同一样式和行为）
    /// </summary>
    public class CommonControl : NormalWindow
    {
    }
}
