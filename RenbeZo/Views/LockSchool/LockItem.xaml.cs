/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using RenbeZo.Models.Lock;

namespace RenbeZo.Views.LockSchool
{
    /// <summary>
    /// LockItem.xaml 的交互逻辑
    /// </summary>
    public partial class LockItem : UserControl
    {
        public LockItem()
        {
            InitializeComponent();
        }
    }
}
