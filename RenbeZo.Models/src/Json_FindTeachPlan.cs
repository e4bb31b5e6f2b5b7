/*
 * Data contracts for a teaching-plan reply, plus two lenient number parsers. Json_FindTeachPlan
 * wraps a FindTeachPlanResult holding many lists and one string, manageTeaClassStr, and ClearList
 * empties only some of them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RenbeZo.Models
{
    [DataContract]
    public class Json_FindTeachPlan
    {
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public FindTeachPlanResult result { get; set; }

        /// <summary>
        /// Returns the parsed int, or 0 when the text is null, empty or not an integer, because
        /// int.TryParse writes 0 to num when it fails. Examples: "12" gives 12, "1.5" and "abc"
        /// give 0, and a value beyond the int range also gives 0.
        /// </summary>
        public static int TryGetNumber(string strNum)
        {
            int num = 0;
            if (string.IsNullOrEmpty(strNum))
            {
                num = 0;
            }
            int.TryParse(strNum, out num);
            return num;
        }

        /// <summary>
        /// Works like TryGetNumber but for doubles, parsed with the current culture. Where the
        /// decimal separator is a point, "2.5" gives 2.5, and unparsable text gives 0.
        /// </summary>
        public static double TryGetDoubleNumber(string strNum)
        {
            double num = 0;
            if (string.IsNullOrEmpty(strNum))
            {
                num = 0;
            }
            double.TryParse(strNum, out num);
            return num;
        }
    }

    [DataContract]
    public class FindTeachPlanResult : object
    {
        [DataMember]
        public List<WeekCalendar> weekCalendar { get; set; }

        [DataMember]
        public List<WeekCalendarBan> weekCalendarBan { get; set; }

        [DataMember]
        public List<ActivityAndProcess> activityAndProcess { get; set; }

        [DataMember]
        public List<TeaClass> teaclass { get; set; }
        [DataMember]
        public List<TeaClassAndAdminClass> teaclassAndAdminClass { get; set; }

        [DataMember]
        public string manageTeaClassStr { get; set; }

        [DataMember]
        public List<Activity> activity { get; set; }

        [DataMember]
        public List<LittleGroup> littleGroup { get; set; }

        [DataMember]
        public List<AppointGroup> appointGroup { get; set; }

        [DataMember]
        public List<SubSection> subsection { get; set; }

        [DataMember]
        public List<Ban> ban { get; set; }

        [DataMember]
        public List<BanAndSlots> banAndSlots { get; set; }

        [DataMember]
        public List<Priorty> priorty { get; set; }

        [DataMember]
        public List<PriortyAndSlots> priortyAndSlots { get; set; }

        [DataMember]
        public List<Distribute> distribute { get; set; }

        [DataMember]
        public List<mutually> mutually { get; set; }

        [DataMember]
        public List<TeachWeekSeason> teachWeekSeason { get; set; }

        [DataMember]
        public List<TeachWeekTime> teachWeekTime { get; set; }

        /// <summary>
        /// Empties eight lists in place: weekCalendar, weekCalendarBan, activityAndProcess,
        /// teaclass, teaclassAndAdminClass, activity, ban and banAndSlots. The other lists and
        /// manageTeaClassStr keep their contents. A null list among the eight throws
        /// NullReferenceException.
        /// </summary>
        public void ClearList()
        {
            weekCalendar.Clear();
            weekCalendarBan.Clear();
            activityAndProcess.Clear();
            teaclass.Clear();
            teaclassAndAdminClass.Clear();
            activity.Clear();
            ban.Clear();
            banAndSlots.Clear();
        }
    }
}
