/*
 * Mutable record of a teaching class, a teacher and weekly hours. ToString prints only three
 * fields, for example TeachClass=A,TeacherID=7,TotalWeekHour=4.
 */
namespace RenbeZo.Models
{
    public class TeacherRoundInfo
    {
        public string TeachClass { get; set; }
        public string TeacherID { get; set; }
        public string TeacherName { get; set; }
        public int TotalWeekHour { get; set; }
        public int Week { get; set; }
        public bool IsArrangement { get; set; }

        public override string ToString()
        {
            return string.Format("TeachClass={0},TeacherID={1},TotalWeekHour={2}", TeachClass, TeacherID, TotalWeekHour);
        }
    }
}
