/*
 * Shapes a reply with msg, status and count around one WeekClandarCourseInfo. That object holds
 * the CourseInfo list plus separate am, pm and night counts. The counts are stored as given, and
 * nothing checks them against the list's length.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    public class Json_FindScheduleResultsByViewLevel
    {
        [DataMember]
        public string msg { set; get; }
        [DataMember]
        public string status { set; get; }
        [DataMember]
        public int count { set; get; }
        [DataMember]
        public WeekClandarCourseInfo result { set; get; }
    }

    public class WeekClandarCourseInfo
    {
        /// <summary>
        /// 早间课程计数
        /// </summary>
        [DataMember]
        public int am { set; get; }
        /// <summary>
        /// 下午课程计数
        /// </summary>
        [DataMember]
        public int pm { set; get; }
        /// <summary>
        /// 晚间课程计数
        /// </summary>
        [DataMember]
        public int night { set; get; }

        [DataMember]
        public List<CourseInfo> scheduleResult { set; get; }
    }
}
