using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models.JsonData
{
    /// <summary>
    /// Reply to a schedule upload. ConflictItems is filled only when the upload fails, and may be
    /// null on success.
    /// </summary>
    [DataContract]
    public class Json_UploadScheduleResultInfo
    {
        /// <summary>
        /// success 成功
        /// fail 失败
        /// </summary>
        [DataMember(Name = "message")]
        public string Message { get; set; }

        /// <summary>
        /// T 成功
        /// F 失败
        /// </summary>
        [DataMember(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// 上传失败后的冲突信息
        /// </summary>
        [DataMember(Name = "result")]
        public List<Json_ServerConflicat> ConflictItems { get; set; }
    }
}
