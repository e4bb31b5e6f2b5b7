#region

using System.Runtime.Serialization;

#endregion

namespace RenbeZo.Models.JsonData
{
    /// <summary>
    /// 自动代码排课结果
    /// </summary>
    [DataContract]
    public class Json_GetAutoScheudleState
    {
        /// <summary>
        /// 服务器处理信息
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }
        /// <summary>
        /// 服务器处理结果。1-请求成功，2-请求失败，3-业务异常
        /// </summary>
        [DataMember(Name = "status")]
        public string Status { get; set; }
        /// <summary>
        /// 返回结果
        /// </summary>
        [DataMember(Name = "result")]
        public string PkResult { get; set; }
    }
}
