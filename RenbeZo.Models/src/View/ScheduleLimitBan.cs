/*
 * Ban rule for scheduling built on PkScheduleLimitBan, adding view level, weekday, term, course
 * type, ban id, choose count, knob and an enum-typed ChooseType. ScheduleModel pairs a view course
 * item with course lists keyed by string.
 */
using System.Collections.Generic;
using RenbeZo.Models.DBModels;
using RenbeZo.Models.Enums;
namespace RenbeZo.Models.View
{
    /// <summary>
    /// 禁排规则
    /// </summary>
    public class ScheduleLimitBan : PkScheduleLimitBan
    {
        /// <summary>
        /// 试图V层（试图管理组件需要）
        /// </summary>
        public ViewLevelEnum ViewLevel { get; set; }

        private TimeTypeEnum timeType ;

        public int WeekDay { get; set; }
        /// <summary>
        /// 实施学期
        /// </summary>
        public int ExecuteTerm { get; set; }

        /// <summary>
        /// 禁排课程类型（0不限；1专业课；2非专业课）
        /// </summary>
        public int CourseType { get; set; }

        public string BanId { get; set; }

        public int ChooseNum { get; set; }

        /// <summary>
        /// The new modifier hides the inherited ChooseType, so code holding this object as a
        /// PkScheduleLimitBan reads the base member, not this enum.
        /// </summary>
        public new RestrictedChooseTypeEnum ChooseType { get; set; }

        public int Knob { get; set; }
    }

    /// <summary>
    /// 排课视图数据
    /// </summary>
    public class ScheduleModel
    {
        public CourseItemEntity ViewData { get; set; }
        public Dictionary<string, List<CourseInfo>> CourseData { get; set; }

        public bool IsNotSchedule { get; set; }
    }
}
