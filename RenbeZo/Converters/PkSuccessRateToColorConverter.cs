/*
 * Maps a success-rate value to a brush taken from application resources. It picks a low band
 * (below 95), a middle band (95 to 99) or a high band (100 and up), and then picks the border or
 * background variant by parameter. The value is read as an int through its ToString text.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RenbeZo.Converters
{
    public class PkSuccessRateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // TryParse leaves rate at 0 on failure, so null, "abc" or "97.5" all fall into the low
            // band.
            int rate = 0;
            if (value != null)
            {
                int.TryParse(value.ToString(), out rate);
            }

            // The three range tests below cover every int, so this initial brush is always
            // replaced before the return.
            SolidColorBrush color = Application.Current.Resources["AutoPk_SuccessRate_Low_Bg"] as SolidColorBrush;
            if (rate < 95)
            {
                // Only the exact, case-sensitive text "border" selects the border brush. A null
                // parameter or any other text yields the background brush.
                if (parameter != null && parameter.ToString().Equals("border"))
                { 
                    color = Application.Current.Resources["AutoPk_SuccessRate_Low_Border"] as SolidColorBrush;
                }
                else
                {
                    color = Application.Current.Resources["AutoPk_SuccessRate_Low_Bg"] as SolidColorBrush;
                }
            }
            else if (rate >= 95 && rate <= 99)
            {
                if (parameter != null && parameter.ToString().Equals("border"))
                {
                    color = Application.Current.Resources["AutoPk_SuccessRate_In_Border"] as SolidColorBrush;
                }
                else
                {
                    color = Application.Current.Resources["AutoPk_SuccessRate_In_Bg"] as SolidColorBrush;
                }
            }
            else if (rate >= 100)
            {
                if (parameter != null && parameter.ToString().Equals("border"))
                {
                    color = Application.Current.Resources["AutoPk_SuccessRate_Higt_Border"] as SolidColorBrush;
                }
                else
                {
                    color = Application.Current.Resources["AutoPk_SuccessRate_Higt_Bg"] as SolidColorBrush;
                }
            }

            // The result is null if the resource found under the key is not a SolidColorBrush.
            return color;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
