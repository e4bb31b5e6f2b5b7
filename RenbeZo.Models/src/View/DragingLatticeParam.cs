using System.Collections.Generic;
using RenbeZo.Models.Enums;
namespace RenbeZo.Models.View
{
    /// <summary>
    /// Carries everything a drop handler needs: source and target cells, the view they belong to,
    /// and the cells of that view.
    /// </summary>
    public class DragingLatticeParam
    {
        /// <summary>
        /// 拖拽源
        /// </summary>
        public CourseItemEntity Source { get; set; }

        /// <summary>
        /// 拖拽的目标
        /// </summary>
        public CourseItemEntity Target { get; set; }

        /// <summary>
        /// 是否是插入操作（插入到未排排课课程）
        /// </summary>
        public bool IsNotSchedule { get; set; }

        /// <summary>
        /// 试图等级
        /// </summary>
        public ViewLevelEnum ViewLevel { get; set; }

        /// <summary>
        /// 视图类型ID
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// 是否是缩略图
        /// </summary>
        public bool IsMini { get; set; }

        /// <summary>
        /// 课程格子
        /// </summary>
        public IEnumerable<CourseItemEntity> ItemSource { get; set; }

        /// <summary>
        /// 源是否在未排课程格子里面
        /// </summary>
        public bool IsOnSourceLattic { get; set; }
    }
}
