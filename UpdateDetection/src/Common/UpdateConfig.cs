/*
 * Lazily loads update settings from Config\UpdateConfig.xml under the application base directory
 * and caches them in one shared instance until Clear.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using UpdateDetection.Model;

namespace UpdateDetection.Common
{
    /// <summary>
    /// 升级配置，读取程序目录下 Config\UpdateConfig.xml
    /// </summary>
    internal class UpdateConfig
    {
        public static UpdateConfig Instance { get; } = new UpdateConfig();

        private UpdateConfigInfo config;

        public UpdateConfigInfo Config
        {
            get
            {
                // Read on first access and again after Clear; a missing file or bad XML throws
                // here and leaves the cache null, so the next access retries.
                if (config == null)
                {
                    string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "UpdateConfig.xml");
                    using (FileStream stream = File.OpenRead(fileName))
                    {
                        config = (UpdateConfigInfo)new XmlSerializer(typeof(UpdateConfigInfo)).Deserialize(stream);
                    }
                }
                return config;
            }
        }

        /// <summary>
        /// 清除缓存，下次重新读取配置文件
        /// </summary>
        public void Clear()
        {
            config = null;
        }
    }
}
