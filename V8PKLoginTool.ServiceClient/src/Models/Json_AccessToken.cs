/*
 * Data contract for the access_token field of a token response.
 */
using System.Runtime.Serialization;

namespace V8PKLoginTool.Models
{
    [DataContract]
    public class Json_AccessToken
    {
        [DataMember]
        public string access_token { set; get; }
    }
}
