/*
 * Holds one classroom as listed when picking a room for a course. It carries its own analysis
 * result and reason, plus a second, displayed result and reason that also account for rooms
 * already chosen.
 */
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.ClassRoom
{
    /// <summary>
    /// 排课选择教室时显示的一间教室：可用与否及原因
    /// </summary>
    public class ClassRoomShow : ClassRoomInfo
    {
        public AnalyseResult AnalyseResult { get; set; }

        /// <summary>
        /// 可用或不可用的原因
        /// </summary>
        public string Remark { get; set; }

        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set { Set(ref isChecked, value); }
        }

        public bool IsValid { get; set; }

        /// <summary>
        /// 结合已选教室（占用、互斥）后显示的结果与原因
        /// </summary>
        public AnalyseResult AnalyseResultShow { get; set; }

        public string RemarkShow { get; set; }

        /// <summary>
        /// 与已选教室互斥
        /// </summary>
        public bool IsViewMutually { get; set; }

        /// <summary>
        /// 楼名:教室名
        /// </summary>
        public string BuildingDisplayName { get { return BuildingName + ":" + Name; } }

        /// <summary>
        /// Returns a shallow copy for editing one entry's state apart from the list it came from.
        /// </summary>
        public ClassRoomShow Clone()
        {
            // MemberwiseClone copies fields only, so any reference-type members of the copy point
            // at the same objects as the original's.
            return (ClassRoomShow)MemberwiseClone();
        }
    }
}
