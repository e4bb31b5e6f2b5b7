/*
 * Declares a single sync call keyed by term and user ids that reports success as bool.
 */
namespace RenbeZo.IServices
{
    /// <summary>
    /// 更新资源（课表数据）
    /// </summary>
    public interface IUpResourcesService
    {
        bool SychPCCourseDate(string tId, string uId);
    }
}
