using System;
using System.ComponentModel;

namespace RenbeZo.Models
{
    /// <summary>
    /// 服务器DTO
    /// </summary>
    [Description("Service_Address_History")]
    public class ServiceInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        [Description("KeyId")]
        public string KeyId { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [Description("UseUrl")]
        public string UseUrl { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [Description("Create_Time")]
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// 是否为当前使用中
        /// </summary>
        [Description("IsCurrent")]
        public bool IsCurrent { get; set; }
    }
}
