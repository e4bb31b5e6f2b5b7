/*
 * A plain ContentControl type that WeekDetailsControl creates for each column.
 */
using System.Windows;
using System.Windows.Controls;

namespace Schedule
{
	public class WeekDetailItem :ContentControl
	{
        
    }
}
