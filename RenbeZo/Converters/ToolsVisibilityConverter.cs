/*
 * Decides whether a tool element is shown, from a mode code in value and the element's id in
 * parameter, comparing both as strings. Code "-1" shows every element. Each code from "0" to "6"
 * hides one or two specific ids and shows the rest. Null inputs or an unknown code return null
 * instead of a Visibility.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RenbeZo.Converters
{
    public class ToolsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            // "-1" is tested before the switch, so it shows the element whatever the parameter is.
            if (value.ToString().Equals("-1"))
            {
                return Visibility.Visible;
            }

            switch (value.ToString())
            {
                // For example, code "1" with parameter "0" gives Collapsed, while code "1" with
                // parameter "5" gives Visible.
                case "0":
                    return parameter.ToString().Equals("0") ? Visibility.Collapsed : Visibility.Visible;
                case "1":
                    return parameter.ToString().Equals("0") || parameter.ToString().Equals("1")
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                case "2":
                    return (parameter.ToString().Equals("1") || parameter.ToString().Equals("2"))
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                // The pairs are not in sequence: code "3" hides ids "3" and "6", and code "6"
                // hides ids "2" and "6".
                case "3":
                    return (parameter.ToString().Equals("6") || parameter.ToString().Equals("3"))
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                case "4":
                    return (parameter.ToString().Equals("3") || parameter.ToString().Equals("4"))
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                case "5":
                    return parameter.ToString().Equals("4") ? Visibility.Collapsed : Visibility.Visible;
                case "6":
                    return (parameter.ToString().Equals("2") || parameter.ToString().Equals("6"))
                        ? Visibility.Collapsed
                        : Visibility.Visible;
                // Codes other than "-1" through "6" return null rather than a Visibility.
                default:
                    return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Unlike the other converters, which throw in ConvertBack, this one returns null for
            // any value passed back.
            return null;
        }
    }
}
