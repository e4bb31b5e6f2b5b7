using UpdateDetection.Model;

namespace UpdateDetection
{
    /// <summary>
    /// 更新检测完成之后回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="arg"></param>
    public delegate void UpdateDetectionCompletedHandel(object sender, UpdateArgs arg);

    /// <summary>
    /// 更新检测过程中的消息回调
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="msg"></param>
    public delegate void UpdateDetectionHintHandel(object sender, string msg);
}
