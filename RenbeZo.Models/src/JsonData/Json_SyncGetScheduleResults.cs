/*
 * Shapes the JSON reply of a schedule-results sync: a message, a status, and a result holding a
 * list of ScheduleResult items, a list of delete strings and a current-time string. Each
 * DataMember Name fixes the JSON key, so the C# property names can change without altering the
 * wire format.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models.JsonData
{
    [DataContract]
    public class Json_SyncGetScheduleResults
    {
        [DataMember(Name = "message")]
        public string Msg { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        [DataMember(Name = "result")]
        public JsonSyncGetScheduleResults_Result Result { get; set; }
    }

    [DataContract]
    public class JsonSyncGetScheduleResults_Result
    {
        [DataMember(Name = "resultStr")]
        public List<ScheduleResult> ResultStr { get; set; }

        [DataMember(Name = "deleteStr")]
        public List<string> Delete { get; set; }

        [DataMember(Name = "curTime")]
        public string curTime { get; set; }
    }

    class Json_Activity
    {
    }
}
