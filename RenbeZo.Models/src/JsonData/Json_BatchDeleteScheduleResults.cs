/*
 * Plain data holder for a batch-delete response, carrying its message, status and result as
 * strings.
 */
namespace RenbeZo.Models.JsonData
{
    /// <summary>
    /// 批量删除结果
    /// </summary>
    public class Json_BatchDeleteScheduleResults
    {
        public string message { get; set; }
        public string status { get; set; }
        public string result { get; set; }
    }
}
