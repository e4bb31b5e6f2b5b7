/*
 * Code-behind for a user control that only runs InitializeComponent; what it shows depends
 * entirely on its XAML and the DataContext it receives.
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
    /// PkUnfinishItem.xaml 的交互逻辑
    /// </summary>
    public partial class PkUnfinishItem : UserControl
    {
        public PkUnfinishItem()
        {
            InitializeComponent();
        }

    }
}
