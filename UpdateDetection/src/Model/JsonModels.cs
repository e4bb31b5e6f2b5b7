/*
 * Data contracts for the JSON answers of the token, version and update-info services; each
 * DataMember Name maps a JSON key to a property, so a property can be renamed freely while a
 * changed Name stops matching the service.
 */
using System.Runtime.Serialization;
using UpdateDetection.Enum;

namespace UpdateDetection.Model
{
    /// <summary>
    /// oauth/token.htm 返回值
    /// </summary>
    [DataContract]
    internal class JsonAccessTokenInfo
    {
        [DataMember(Name = "access_token")]
        public string TokenValue { get; set; }
    }

    /// <summary>
    /// third/version/getCurrentVersion.htm 返回值，Status 为 1 表示成功
    /// </summary>
    [DataContract]
    internal class JsonVersionInfo
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }
    }

    /// <summary>
    /// 云平台升级信息
    /// </summary>
    [DataContract]
    internal class JsonUpdateStatusInfo
    {
        /// <summary>
        /// JsonUpdateStatus is read from a JSON number, as DataContractJsonSerializer does for
        /// enums.
        /// </summary>
        [DataMember(Name = "status")]
        public JsonUpdateStatus Status { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "result")]
        public JsonUpdateResult Result { get; set; }
    }

    /// <summary>
    /// 最新版本信息
    /// </summary>
    [DataContract]
    internal class JsonUpdateResult
    {
        /// <summary>
        /// A long, so sizes above the Int32 range still parse.
        /// </summary>
        [DataMember(Name = "fileSize")]
        public long FileSize { get; set; }

        [DataMember(Name = "attachmentId")]
        public string AttachmentId { get; set; }

        /// <summary>
        /// The Name keeps the service's key spelling, newesProVersionCode, exactly.
        /// </summary>
        [DataMember(Name = "newesProVersionCode")]
        public string NewesProVersionCode { get; set; }

        [DataMember(Name = "isMustUpdate")]
        public bool IsMustUpdate { get; set; }

        [DataMember(Name = "changeNote")]
        public string ChangeNote { get; set; }
    }
}
