namespace RenbeZo.Models.Enums
{
    /// <summary>
    /// 课程元素背景颜色枚举
    /// </summary>
    public enum CourseItemBackgroundEnum
    {
        /// <summary>
        /// 鼠标移过显示色
        /// </summary>
        MouseMove,

        /// <summary>
        /// 鼠标离开颜色
        /// </summary>
        MouseLeave,

        /// <summary>
        /// 选中状态显示色
        /// </summary>
        SelectedChanged,
    }
}
