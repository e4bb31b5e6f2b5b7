/*
 * Grade record; the read-only DisplayName returns GradeName unchanged, with no other logic.
 */
namespace RenbeZo.Models
{
    public class SysGrade
    {
        public string GradeId { get; set; }

        public string GradeYear { get; set; }

        public string GradeName { get; set; }

        public string DisplayName
        {
            get { return GradeName; }
        }
    }
}
