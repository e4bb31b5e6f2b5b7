/*
 * Code-behind for a user control that only runs InitializeComponent; what it shows depends on its
 * XAML and the DataContext it receives.
 */
using CustomControls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.ViewObject;
using System.Windows;
using System.Windows.Controls;

namespace RenbeZo.Views.PkResult
{
    /// <summary>
    /// PkResultItem.xaml 的交互逻辑
    /// </summary>
    public partial class PkResultItem : UserControl
    {
        public PkResultItem()
        {
            InitializeComponent();
        }

    }
}
