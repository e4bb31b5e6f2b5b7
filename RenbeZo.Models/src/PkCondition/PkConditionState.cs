using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.Models.PkCondition
{
    /// <summary>
    /// One run of consecutive lessons for a teaching class at a given week, day and lesson slot.
    /// </summary>
    public class ContinuousResult
    {
        public string SubsectionId { get; set; }
        public string TeachClassId { get; set; }
        public int TotalContinuousTimes { get; set; }
        /// <summary>
        /// Number of lessons in a single consecutive block, while TotalContinuousTimes counts how
        /// many such blocks there are.
        /// </summary>
        public int TotalKnobsOneTime { get; set; }
        public int Week { get; set; }
        public int Day { get; set; }
        /// <summary>
        /// Kept as int here, while ReasonInfo stores the same idea as TimeTypeEnum.
        /// </summary>
        public int TimeType { get; set; }
        public int Knob { get; set; }
        public string CourseName { get; set; }
        public string TeacherId { get; set; }
        public string ClassroomId { get; set; }
        public string AdminclassId { get; set; }
    }

    /// <summary>
    /// One scheduling condition for a view; which of LimitBan or Mutually applies follows
    /// ConditionType.
    /// </summary>
    public class PkConditionItem
    {
        /// <summary>
        /// 开课学期、课程类型（授课方式），对应教学班的 EXECUTE_TERM、TEACH_TYPE
        /// </summary>
        public int ExecuteTerm { get; set; }

        public int CourseType { get; set; }

        /// <summary>
        /// 视图等级
        /// </summary>
        public TreeItemType ViewLevelEnum { get; set; }

        /// <summary>
        /// 视图ID
        /// </summary>
        public string ViewObjectId { get; set; }

        /// <summary>
        /// 视图名称
        /// </summary>
        public string ViewObjectName { get; set; }

        /// <summary>
        /// 周次
        /// </summary>
        public System.Collections.Generic.List<int> WeekItems { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 排课条件类型（1.禁排  2.关联）
        /// </summary>
        public PkConditionType ConditionType { get; set; }

        /// <summary>
        /// 禁排规则
        /// </summary>
        public ScheduleLimitBan LimitBan { get; set; }

        /// <summary>
        /// 关联课程
        /// </summary>
        public ScheduleMutuallyModel Mutually { get; set; }
    }

    /// <summary>
    /// State passed when the condition panel opens for a view and week.
    /// </summary>
    public class PkConditionParamer
    {
        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// 视图等级
        /// </summary>
        public ViewLevelEnum ViewLevelEnum { get; set; }

        /// <summary>
        /// 视图ID
        /// </summary>
        public string ViewObjectId { get; set; }

        /// <summary>
        /// 未安排课程
        /// </summary>
        public System.Collections.Generic.IEnumerable<CourseItemEntity> NotArrangeCourseEntityItems { get; set; }

        /// <summary>
        /// 已安排课程
        /// </summary>
        public System.Collections.Generic.IEnumerable<CourseItemEntity> ArrangeCourseEntityItems { get; set; }

        /// <summary>
        /// 周次
        /// </summary>
        public int Week { get; set; }
    }

    /// <summary>
    /// Links a teaching-class number to its teacher and classroom ID strings.
    /// </summary>
    public class PkViewLevelAndGroupRel
    {
        /// <summary>
        /// 教学班编号
        /// </summary>
        public string GroupNo { get; set; }

        /// <summary>
        /// 老师ids
        /// </summary>
        public string MajorTeacherIds { get; set; }

        /// <summary>
        /// 老师ids
        /// </summary>
        public string AdjuvantTeacherIds { get; set; }

        /// <summary>
        /// 教室ids
        /// </summary>
        public string CLASS_ROOM_ID_STR { get; set; }
    }
}
