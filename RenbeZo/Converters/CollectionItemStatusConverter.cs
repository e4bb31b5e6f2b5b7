/*
 * Holds two converters. The first maps a tree item state to a status label or to visibility. The
 * second turns a count into a short display string or a digit-count level, set by its Type
 * property. The first picks its mode from whether a parameter is given. The second picks its mode
 * from Type, not from the parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;
using RenbeZo.Models.Enums;

namespace RenbeZo.Converters
{
    /// <summary>
    /// 年级列表状态转换器
    /// </summary>
    public class CollectionItemStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return null;

            // The value's text must be a TreeItemState member name or number, or Enum.Parse
            // throws.
            TreeItemState treeItemState = (TreeItemState)Enum.Parse(typeof(TreeItemState), value.ToString());

            // With no parameter, the converter returns a label: finished for Auto, unfinished for
            // NoAllAuto, and null for any other state.
            if (parameter == null)
            {
                if (treeItemState == TreeItemState.Auto)
                    return @"[已排完]";
                else if (treeItemState == TreeItemState.NoAllAuto)
                    return @"[未排完]";
                else return null;
            }
            else
            {
                // With a parameter, "0" and "1" act as opposite visibility switches. For Auto and
                // NoAllAuto, "0" collapses and "1" shows. For other states this is reversed.
                if (treeItemState == TreeItemState.Auto || treeItemState == TreeItemState.NoAllAuto)//已排完或未排完状态
                {
                    if (parameter.ToString().Equals("0"))
                        return Visibility.Collapsed;
                    else if (parameter.ToString().Equals("1"))
                        return Visibility.Visible;
                    // A parameter other than "0" or "1" gets a boolean, false here, meaning the
                    // item is in a finished or unfinished state.
                    return false;
                }
                else//新增或拆班状态
                {
                    if (parameter.ToString().Equals("0"))
                        return Visibility.Visible;
                    else if (parameter.ToString().Equals("1"))
                        return Visibility.Collapsed;
                    // True here, because the item is in neither of those two states.
                    return true;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// 统计试验班级转换器，Type为0时大于两位数直接用 99+表示，
    /// 否则返回位数等级（0、1、2，大于两位数为3）
    /// </summary>
    public class CountConverter : IValueConverter
    {
        /// <summary>
        /// Type 0 is the default, so the "99+" display mode applies unless Type is set in markup.
        /// </summary>
        public CountConverter()
        {
            Type = 0;
        }


        public int Type { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Type == 0)
            {
                string data = "0";
                if (value != null)
                {
                    try
                    {
                        // Works on the length of the value's text, not its number. For example, 7
                        // gives "7", 42 gives "42", and 100 gives "99+".
                        if (value.ToString().Length > 2)
                        {
                            data = "99+";
                        }
                        else
                        {
                            if (value.ToString().Length == 1)
                            {
                                data = value.ToString();
                            } if (value.ToString().Length == 2)
                            {
                                data = value.ToString();
                            }
                        }
                    }
                    catch
                    {
                        data = "0";
                    }
                }
                return data;
            }
            else
            {
                // In level mode the result is the digit count, capped at 3. For example, 0 gives
                // "0", 5 gives "1", 42 gives "2", and 150 gives "3".
                string data = "0";
                if (value != null)
                {
                    try
                    {
                        if (value.ToString().Length > 2)
                        {
                            data = "3";
                        }
                        else if (value.ToString() == "0")
                        {
                            data = "0";
                        }
                        else if (value.ToString().Length == 1)
                        {
                            data = "1";
                        }
                        else if (value.ToString().Length == 2)
                        {
                            data = "2";
                        }
                    }
                    catch
                    {
                        data = "0";
                    }
                }
                return data;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
