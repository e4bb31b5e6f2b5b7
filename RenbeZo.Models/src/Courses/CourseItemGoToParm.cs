/*
 * Jump target: KeyId picks the object at level JumpToView, shown at Week.
 */
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Courses
{
    /// <summary>
    /// 跳转到另一课表的参数：目标视图层级、对象ID和周次
    /// </summary>
    public class CourseItemGoToParm
    {
        public string KeyId { get; set; }
        public ViewLevelEnum JumpToView { get; set; }
        public int Week { get; set; }
    }
}
