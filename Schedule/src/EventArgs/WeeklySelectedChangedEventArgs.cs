/*
 * Carries the WeeklyInfo of the week that has just become selected.
 */
using RenbeZo.Models;

namespace Schedule.EventArgs
{
    /// <summary>
    /// 选中周改变参数
    /// </summary>
    public class WeeklySelectedChangedEventArgs : System.EventArgs
    {
        public WeeklyInfo SelectedItem { get; set; }
    }
}
