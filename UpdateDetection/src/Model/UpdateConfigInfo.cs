namespace UpdateDetection.Model
{
    /// <summary>
    /// Config\UpdateConfig.xml 的内容
    /// </summary>
    public class UpdateConfigInfo
    {
        /// <summary>
        /// 云平台升级服务地址
        /// </summary>
        public string Address { get; set; }

        public string ProductCode { get; set; }

        public string ProVersionCode { get; set; }

        /// <summary>
        /// 依赖的平台服务
        /// </summary>
        public string DependProductCode { get; set; }

        public string DependProVersionCode { get; set; }

        /// <summary>
        /// "true" 时可选升级只提醒不弹窗
        /// </summary>
        public string IsRemine { get; set; }

        /// <summary>
        /// 不再提醒的版本
        /// </summary>
        public string RemineVersion { get; set; }
    }
}
