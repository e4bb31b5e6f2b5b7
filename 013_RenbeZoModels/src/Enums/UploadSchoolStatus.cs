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
        开始上传 = 9,
        正在上传 = 10,
        上传失败 = 11,
        服务器繁忙请稍后再试 = 12,
        冲突和校验 = 13,
        成功 = 14,
        中断上传 = 15,
        本次上传无数据 = 16
    }
}
