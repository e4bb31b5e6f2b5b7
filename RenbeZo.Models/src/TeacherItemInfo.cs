/*
 * Extends TeacherInfo with week and term hour and time totals, an AnalyseResult and a remark, all
 * plain settable values with no checks.
 */
using RenbeZo.Models.Enums;

namespace RenbeZo.Models
{
    public class TeacherItemInfo : TeacherInfo
    {
        public int ScheduleWeekHour { set; get; }

        public int ScheduleWeekTime { set; get; }

        public int ScheduleTermHour { set; get; }

        public int ScheduleTermTime { set; get; }

        public int TotalTermHour { set; get; }
        public AnalyseResult AnalyseResult { set; get; }

        public string Remark { set; get; }
    }
}
