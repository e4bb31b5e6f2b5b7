/*
 * Defines two plain data holders whose string properties are marked [DataMember]: Json_LogContent
 * carries customer code, submit time, product code, product version code and log text, while
 * LogContentInfo carries an API URL, its data and extra info.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace CommonHelper
{
    /// <summary>
    /// 统计时间数据结构
    /// </summary>
    public class Json_LogContent
    {
        [DataMember]
        public string customerCode { set; get; }

        [DataMember]
        public string logSubmitTime { set; get; }

        [DataMember]
        public string productCode { set; get; }

        [DataMember]
        public string productVersionCode { set; get; }

        [DataMember]
        public string logContent { set; get; }
    }

    public class LogContentInfo
    {
        [DataMember]
        public string apiData { get; set; }
        [DataMember]
        public string apiUrl { get; set; }
        [DataMember]
        public string info { get; set; }
    }
}
