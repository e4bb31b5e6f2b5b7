/*
 * Holds a day, knob and time-type position and renders it as a SQL condition fragment.
 */
using System.Linq;
using System.Text;

namespace RenbeZo.Models
{
    /// <summary>
    /// 课程的在课表中的位置信息
    /// </summary>
    public class LatticPositionInfo
    {
        public int Day { set; get; }
        public int Knob { set; get; }
        public int TimeType { set; get; }

        /// <summary>
        /// For example, Day 2, Knob 3 and TimeType 1 give " (DAY=2 and KNOB=3 and TIME_TYPE=1)",
        /// with a leading space and enclosing parentheses.
        /// </summary>
        public string ToSQLString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" (DAY=").Append(Day).Append(" and KNOB=").Append(Knob).Append(" and TIME_TYPE=").Append(TimeType).Append(")");
            return strBuilder.ToString();
        }
    }
}
