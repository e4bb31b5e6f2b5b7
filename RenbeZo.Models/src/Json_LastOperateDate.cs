/*
 * Plain reply shape that keeps its message, status and result as strings.
 */
namespace RenbeZo.Models
{
    // 你最后操作数据的时间
    public class Json_LastOperateDate
    {
        public string message { set; get; }
        public string status { set; get; }
        public string result { set; get; }
    }
}
