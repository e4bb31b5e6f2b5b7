/*
 * Pairs a source and target course item for a course change, with an IsMini flag.
 */
namespace RenbeZo.Models.View
{
    public class ChangeCourseEntity
    {
        public CourseItemEntity Source { get; set; }
        public CourseItemEntity Target { get; set; }
        public bool IsMini { get; set; }
    }
}
