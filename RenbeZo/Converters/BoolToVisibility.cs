/*
 * Maps a bound value to Visibility: text that parses as true gives Visible, while false, null or
 * unparsable text gives Collapsed. The result is inverted when IsReverse is set or the converter
 * parameter parses as true, and ConvertBack turns a Visibility name back into a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RenbeZo.Converters
{
    public class BoolToVisibility : IValueConverter
    {
        public BoolToVisibility()
        {
            IsReverse = false;
        }

        public bool IsReverse { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool vv = false;

            if (value != null)
            {
                // bool.TryParse ignores case, so "True" and "true" both count; any other text
                // leaves vv false.
                bool.TryParse(value.ToString(), out vv);
            }

            bool vv1 = false;
            if (parameter != null)
            {
                bool.TryParse(parameter.ToString(), out vv1);
            }

            // Either switch inverts exactly once, and both together still invert only once, so
            // "true" with IsReverse set yields Collapsed.
            if (IsReverse || vv1)
            {
                vv = !vv;
            }

            var result = vv ? Visibility.Visible : Visibility.Collapsed;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            Visibility v;
            bool parse = Enum.TryParse(value.ToString(), out v);
            if (parse)
            {
                // Only Collapsed maps back to false, so Hidden comes back as true.
                return v == Visibility.Collapsed ? false : true;
            }
            return null;
        }
    }
}
