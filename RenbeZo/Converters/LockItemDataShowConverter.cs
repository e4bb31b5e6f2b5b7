/*
 * Looks up one week's lock status in a collection of week records and turns it into a brush, a
 * tooltip text or the raw status, chosen by the converter parameter. values[0] is expected to be
 * an ObservableCollection<LockWeek> and values[1] an int week number. Any input that does not fit
 * that shape leaves the status at None. ConvertBack throws, so the binding must be one-way.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Lock;

namespace RenbeZo.Converters
{
    public class LockItemDataShowConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // None stays in force when values does not have exactly two entries, when the first
            // entry is not an ObservableCollection<LockWeek>, or when no week matches.
            var lockStatus = LockStatus.None;
            if (values.Length == 2)
            {
                // The bound number is shifted down by one before it is compared with
                // LockWeek.Week, so a bound 3 matches the record whose Week is 2. The unboxing
                // cast throws when values[1] is not an int.
                var week = (int)values[1] - 1;
                if (values[0] is ObservableCollection<LockWeek> lockWeeks)
                {
                    // FirstOrDefault takes the first match, so if several records share a week
                    // number, the later ones are ignored.
                    var lockWeek = lockWeeks.FirstOrDefault(m => m.Week == week);
                    if (lockWeek != null)
                    {
                        lockStatus = lockWeek.LockStatus;
                    }
                }
            }

            // parameter is required, because calling ToString on a null parameter throws.
            switch (parameter.ToString())
            {
                case "Color":
                    switch (lockStatus)
                    {
                        case LockStatus.None:
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(232, 232, 232));
                        case LockStatus.AllTime:
                            // AllTime is drawn with an image brush loaded from a pack URI into the
                            // theme assembly rather than with a solid color. A new BitmapImage is
                            // built on every conversion.
                            return new System.Windows.Media.ImageBrush
                                { ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("Pack://application:,,,/RenbeZo.Themes;component/Default/Images/Png/allLock.png", UriKind.RelativeOrAbsolute)) };
                        case LockStatus.Unlocked:
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                        case LockStatus.Part:
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 255, 253));
                        default:
                            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                case "ToolTip":
                    switch (lockStatus)
                    {
                        case LockStatus.None:
                            // A null tooltip means no tooltip is shown for weeks with no status.
                            return null;
                        case LockStatus.AllTime:
                            return "解锁";
                        case LockStatus.Unlocked:
                            return "锁定";
                        case LockStatus.Part:
                            return "部分节次已锁定";
                        default:
                            return "";
                    }

                default:
                    // Any other parameter text returns the LockStatus value itself.
                    return lockStatus;
            }
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
