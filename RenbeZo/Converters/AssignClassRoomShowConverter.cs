/*
 * Maps a possibly empty classroom value to a label, a brush or a tooltip, depending on the
 * converter parameter "Text", "Color" or "ToolTip". Null and empty values count as "no classroom
 * assigned".
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace RenbeZo.Converters
{

    /// <summary>
    /// 指定教室显示状态转换器
    /// </summary>
    public class AssignClassRoomShowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other parameter falls through the switch and gets this empty string.
            object result = string.Empty;
            string currentValue = string.Empty;
            if (value != null)
                currentValue = value.ToString();

            // The parameter selects which of the three bindings is being served.
            switch (parameter.ToString())
            {
                case "Text":
                    // An empty value shows a placeholder text saying no classroom is assigned.
                    result = !string.IsNullOrEmpty(currentValue) ? currentValue : "未指定教室!";
                    break;
                case "Color":
                    // Red marks an unassigned classroom and black an assigned one.
                    result = string.IsNullOrEmpty(currentValue) ? new SolidColorBrush(Colors.Red) : new SolidColorBrush(Colors.Black);
                    break;
                case "ToolTip":
                    // Null rather than an empty string, so that no tooltip appears for an
                    // unassigned classroom.
                    result = string.IsNullOrEmpty(currentValue) ? null : currentValue;
                    break;
                default:
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
