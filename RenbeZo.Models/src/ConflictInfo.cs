/*
 * Describes one conflict: the two ScheduleResult entries involved, the course, the conflict type
 * and reason, and display names. ViewLevel is a public field, and TagDictionary is typed object,
 * so readers must cast it back to whatever was stored.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    public class ConflictInfo
    {
        public ViewLevelEnum ViewLevel;

        public CourseInfo CourseInfo { set; get; }

        public ScheduleResult ConflictOne { set; get; }

        public ScheduleResult ConflictOther { set; get; }

        public Enum_ConflictType ConflictType { set; get; }

        public string ConflicReason { set; get; }

        public object TagDictionary { set; get; }

        public PkConditionType PkConfitionType { set; get; }

        public string CourseName { set; get; }

        public string TeachClassName { set; get; }

        public string TeachAdminName { set; get; }

        public List<string> ObjectIds { set; get; }
    }
}
