/*
 * Code-behind for the SearchTree user control; the constructor only loads the XAML, so its content
 * and bindings come from markup.
 */
using System.Windows;
using System.Windows.Controls;
using RenbeZo.ViewModels;

namespace RenbeZo.Views
{
    /// <summary>
    /// SearchTree.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTree : UserControl
    {
        public SearchTree()
        {
            InitializeComponent();
        }
    }
}
