/*
 * Plain data for one week: its number, name, icon text, a scheduled flag and an admin class.
 */
namespace RenbeZo.Models
{
    public class SysActivityWeek
    {
        public int Week { get; set; }

        public string Name { get; set; }

        public string Ico { get; set; }

        public bool IsSchedul { get; set; }

        public string AdminClassId { get; set; }
    }
}
