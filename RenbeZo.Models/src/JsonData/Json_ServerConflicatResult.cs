/*
 * Conflict-check response contract; with no Name on each DataMember, the lowercase property names
 * are the serialized keys, and result holds a list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models.JsonData
{
    [DataContract]
    public class Json_ServerConflicatResult
    {
        [DataMember]
        public string message { get; set; }

        [DataMember]
        public string status { get; set; }

        [DataMember]
        public List<Json_ServerConflicat> result { get; set; }
    }
}
