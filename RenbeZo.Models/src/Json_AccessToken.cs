/*
 * Data contract for a token reply. expires_in stays a string, so callers must parse it before
 * using it as a number.
 */
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    [DataContract]
    public class Json_AccessToken
    {
        [DataMember]
        public string access_token { set; get; }
        [DataMember]
        public string token_type { set; get; }
        [DataMember]
        public string expires_in { set; get; }
        [DataMember]
        public string scope { set; get; }
    }
}
