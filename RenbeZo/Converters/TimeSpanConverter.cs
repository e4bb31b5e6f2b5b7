/*
 * Formats a TimeSpan as text that starts at its largest nonzero unit among days, hours and
 * minutes, always ending with seconds. It returns null for any value that is not a TimeSpan.
 */
using System;
using System.Windows.Data;

namespace RenbeZo.Converters
{
    public class TimeSpanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (!(value is TimeSpan))
            {
                return null;
            }

            var timeSpan = (TimeSpan)value;
            // Once a larger unit is shown, every smaller unit is shown as well. For example, 1 day
            // 2 hours gives "1天2时0分0秒", while 90 seconds gives "1分30秒". Milliseconds are never
            // shown.
            if (timeSpan.Days > 0)
            {
                return string.Format("{0}天{1}时{2}分{3}秒", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes,
                    timeSpan.Seconds);
            }

            if (timeSpan.Hours > 0)
            {
                return string.Format("{0}时{1}分{2}秒", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            }

            if (timeSpan.Minutes > 0)
            {
                return string.Format("{0}分{1}秒", timeSpan.Minutes, timeSpan.Seconds);
            }

            // Spans shorter than a minute, including zero, show only the seconds component, so a
            // zero span gives "0秒".
            return string.Format("{0}秒", timeSpan.Seconds);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
