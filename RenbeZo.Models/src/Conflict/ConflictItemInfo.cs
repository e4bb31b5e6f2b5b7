/*
 * Groups the conflicting courses of one class, teacher or room under an id, with a display name.
 */
using System.Collections.Generic;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Conflict
{
    /// <summary>
    /// 冲突列表中的一个对象（班级、教师或教室）及其冲突课程
    /// </summary>
    public class ConflictItemInfo
    {
        /// <summary>
        /// Null until set, so the getter returns Id instead; setting it to null restores that
        /// fallback.
        /// </summary>
        private string displayName;

        /// <summary>
        /// 对象Id（即冲突课程的 ConflictId）
        /// </summary>
        public string Id { get; set; }

        public ViewLevelEnum ViewLevel { get; set; }

        /// <summary>
        /// 显示名称，未设时为 Id
        /// </summary>
        public string DisplayName
        {
            get { return displayName ?? Id; }
            set { displayName = value; }
        }

        public List<ConflictCourseInfo> ConflictItems { get; set; }
    }
}
