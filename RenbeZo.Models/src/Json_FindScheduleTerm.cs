/*
 * Data contracts for a term lookup reply, in which Json_FindScheduleTerm wraps a
 * ScheduleTermResult whose term list holds ScheduleTerm entries. Each ScheduleTerm keeps its four
 * dates as the raw strings received. Four read-only DateTime properties parse those strings on
 * every read with DateTime.TryParse, which uses the current culture.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace RenbeZo.Models
{
    /// <summary>
    /// ScheduleTerm的Json实体类(返回值实体类)
    /// </summary>
    [DataContract]
    public class Json_FindScheduleTerm
    {
        [DataMember]
        public string message { set; get; }

        [DataMember]
        public string status { set; get; }

        [DataMember]
        public ScheduleTermResult result { set; get; }
    }

    [DataContract]
    public class ScheduleTermResult
    {
        [DataMember]
        public List<ScheduleTerm> term { set; get; }
    }

    [DataContract, Description("PLATFORM_SYS_TERM")]
    public class ScheduleTerm
    {
        [DataMember, Description("ID")]
        public string termId { get; set; }

        [DataMember, Description("NAME")]
        public string termName { get; set; }

        [DataMember]
        public int termState { get; set; }

        [DataMember]
        public string termBeginDate { get; set; }

        [DataMember]
        public string termEndDate { get; set; }

        [DataMember]
        public string teachingBeginDate { get; set; }

        [DataMember]
        public string teachingEndDate { get; set; }
        /// <summary>
        /// These parsed properties have no DataMember, so serialization carries only the string
        /// fields. When the text is null, empty or unparsable, TryParse returns false and leaves d
        /// at DateTime.MinValue, and that value is returned rather than an error. Callers must
        /// compare with MinValue to tell a missing date from a real one.
        /// </summary>
        [Description("BEGIN_DATE")]
        public DateTime DateTimeTermBegin { get { DateTime d; DateTime.TryParse(termBeginDate, out d); return d; } }
        [Description("END_DATE")]
        public DateTime DateTimeTermEnd { get { DateTime d; DateTime.TryParse(termEndDate, out d); return d; } }
        [Description("TEACHING_PERIOD_BEGIN_DATE")]
        public DateTime TeachingBeginDate { get { DateTime d; DateTime.TryParse(teachingBeginDate, out d); return d; } }
        [Description("TEACHING_PERIOD_END_DATE")]
        public DateTime TeachingEndDate { get { DateTime d; DateTime.TryParse(teachingEndDate, out d); return d; } }

    }
}
