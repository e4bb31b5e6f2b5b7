/*
 * Multi-binding converter that tells whether a lock column is checked. It takes a list of column
 * parameters and a week number, and looks up that week's entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using RenbeZo.Models.Lock;

namespace RenbeZo.Converters
{
    /// <summary>
    /// 锁课列的选中状态转换器
    /// </summary>
    public class LockColumnIsCheckConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            try
            {
                //第一个参数
                var multiLockParamList = values[0] as List<LockColumnParam>;
                //第二个参数
                int weekIndex = int.Parse(values[1].ToString()) - 1;
                // If no entry matches the week, result stays false.
                var check = multiLockParamList.FirstOrDefault(m => m.Week == weekIndex);
                if (check != null)
                {
                    result = check.IsChecked;
                }
            }
            catch (Exception)
            {
                // A bad week text or a first value that isn't a List<LockColumnParam> ends up
                // here, and the column shows as unchecked.
                result = false; ;
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { };
        }
    }
}
