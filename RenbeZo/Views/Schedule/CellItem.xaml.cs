/*
 * Code-behind for a schedule cell user control; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace RenbeZo.Views.Schedule
{
    /// <summary>
    /// CellItem.xaml 的交互逻辑
    /// </summary>
    public partial class CellItem : UserControl
    {
        public CellItem()
        {
            this.InitializeComponent();
        }
    }
}
