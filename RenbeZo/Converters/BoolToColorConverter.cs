/*
 * Turns a boolean-like binding value into a brush, with configurable colors for true, false and
 * null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace RenbeZo.Converters
{
    public class BoolToColorConverter : IValueConverter
    {
        /// <summary>
        /// The defaults are green for true, red for false and black for a null value.
        /// </summary>
        public BoolToColorConverter()
        {
            TrueColor = Colors.ForestGreen;
            FalseColor = Colors.Red;
            Normal = Colors.Black;
        }


        public Color TrueColor { get; set; }
        public Color FalseColor { get; set; }
        public Color Normal { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value gets the neutral Normal brush instead of the false color.
            if (value == null || string.IsNullOrEmpty(Normal.ToString()))
            {
                return new SolidColorBrush(Normal);
            }
            else
            {
                var isTrue = false;
                // Any text that bool.TryParse can't read, such as "1" or "yes", leaves isTrue
                // false and gets FalseColor.
                if (value != null) bool.TryParse(value.ToString(), out isTrue);
                return new SolidColorBrush(isTrue ? TrueColor : FalseColor);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
