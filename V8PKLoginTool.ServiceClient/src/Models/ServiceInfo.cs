using System;

namespace V8PKLoginTool.Models
{
    /// <summary>
    /// 服务器DTO
    /// </summary>
    public class ServiceInfo
    {
        /// <summary>
        /// 地址
        /// </summary>
        public string UseUrl { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
