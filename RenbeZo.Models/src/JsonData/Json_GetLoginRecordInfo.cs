/*
 * Data contract for a login-record response. The outer object maps message, status and result, and
 * the result object carries the user id, login IP, login check id and login date, all as strings.
 */
#region

using System.Runtime.Serialization;

#endregion

namespace RenbeZo.Models.JsonData
{
    [DataContract]
    public class Json_GetLoginRecordInfo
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
        public LoginRecordInfo UserItems { get; set; }
    }

    /// <summary>
    /// The DataMember names map JSON keys to properties with different names, so renaming a
    /// property keeps the mapping, but editing a Name string changes which key is read.
    /// </summary>
    [DataContract]
    public class LoginRecordInfo
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember(Name = "platformSysUserId")]
        public string UserId { get; set; }

        /// <summary>
        /// 登录IP
        /// </summary>
        [DataMember(Name = "loginIP")]
        public string LoginIp { get; set; }

        /// <summary>
        /// 登录验证ID
        /// </summary>
        [DataMember(Name = "loginUUID")]
        public string LoginCheckId { get; set; }

        /// <summary>
        /// 登陆时间
        /// </summary>
        [DataMember(Name = "loginDate")]
        public string LoginDate { get; set; }
    }
}
