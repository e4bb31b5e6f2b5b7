/*
 * Code-behind for a user control that only loads its XAML; its behavior comes from markup and the
 * DataContext it is given.
 */
using CustomControls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace RenbeZo.Views.Conflict
{
    /// <summary>
    /// ConflictList.xaml 的交互逻辑
    /// </summary>
    public partial class ConflictList : UserControl
    {
        public ConflictList()
        {
            InitializeComponent();
        }
    }
}
