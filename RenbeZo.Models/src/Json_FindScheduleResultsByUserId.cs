/*
 * Data contract for a reply that lists ScheduleResult entries, together with msg, status, an
 * integer count and a pageNumber.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    [DataContract]
    public class Json_FindScheduleResultsByUserId
    {
        [DataMember]
        public string msg { set; get; }
        [DataMember]
        public string status { set; get; }
        [DataMember]
        public int count { set; get; }
        [DataMember]
        public int pageNumber { set; get; }
        [DataMember]
        public List<ScheduleResult> result { set; get; }
    }
}
