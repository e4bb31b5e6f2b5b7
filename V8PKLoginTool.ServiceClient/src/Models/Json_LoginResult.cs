/*
 * Data contracts for a login response nested as result.loginInfo; plain DataMember uses the
 * property names as JSON keys, so their lower-case spelling must match the service.
 */
using System.Runtime.Serialization;

namespace V8PKLoginTool.Models
{
    [DataContract]
    public class Json_LoginResult
    {
        [DataMember]
        public string message { get; set; }
        /// <summary>
        /// status arrives as a JSON string, not a number.
        /// </summary>
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public LoginInfo result { get; set; }
    }

    [DataContract]
    public class LoginInfo
    {
        [DataMember]
        public LoginInfoDetail loginInfo { get; set; }
    }

    [DataContract]
    public class LoginInfoDetail
    {
        [DataMember]
        public string userId { get; set; }
        [DataMember]
        public string userName { get; set; }
        [DataMember]
        public string userType { get; set; }
        [DataMember]
        public string userNum { get; set; }
        [DataMember]
        public string token { get; set; }
    }
}
