/*
 * Reason record for a teaching class at one week, weekday, knob and time type, holding reason
 * texts, conflicts and object ids.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.View
{
    public class ReasonInfo
    {
        public string TeachClassId { get; set; }
        public int Week { get; set; }
        public int WeekDay { get; set; }
        public int Knob { get; set; }
        public TimeTypeEnum TimeType { get; set; }
        public List<string> Reasons { get; set; }
        public List<ConflictInfo> Confilicts { get; set; }
        public List<string> ObjectIds { get; set; }
        /// <summary>
        /// Starts true, so unless a caller clears it the record counts as forbidden by knob.
        /// </summary>
        private bool isForbidByKnob = true;
        public bool IsForbidByKnob
        {
            get { return isForbidByKnob; }
            set { isForbidByKnob = value; }
        }
        public string CourseName { get; set; }
        public string GroupNo { get; set; }
    }
}
