/*
 * Data contract for a reply that keeps its message, status and result all as text.
 */
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    [DataContract]
    public class JsonAutoArrangeItem
    {
        [DataMember]
        public string message { set; get; }
        [DataMember]
        public string status { set; get; }
        [DataMember]
        public string result { set; get; }
    }
}
