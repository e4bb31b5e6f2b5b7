/*
 * Two flags plus the course item they apply to, for locking the current week.
 */
namespace RenbeZo.Models.View
{
    public class LockCurrentWeekPar
    {
        public bool LockAction { get; set; }
        public bool Value { get; set; }
        public CourseItemEntity ItemEntity { get; set; }
    }
}
