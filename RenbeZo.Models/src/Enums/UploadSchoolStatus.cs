/*
 * Upload status codes; 0 to 8 are distinct and the later names are aliases, so ToString may give
 * either.
 */
namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// State of a timetable upload.
    /// </summary>
    public enum UploadSchoolStatus
    {
        上课失败 = 0,
        用户取消上课 = 1,
        准备上课 = 2,
        验证冲突 = 3,
        输出结果 = 4,
        上课完毕 = 5,
        无数据 = 6,
        被占用 = 7,
        未知状态 = 8,
        开始上传 = 准备上课,
        正在上传 = 验证冲突,
        上传失败 = 上课失败,
        服务器繁忙请稍后再试 = 被占用,
        冲突和校验 = 输出结果,
        成功 = 上课完毕,
        中断上传 = 用户取消上课,
        本次上传无数据 = 无数据
    }
}
