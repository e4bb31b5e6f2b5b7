/*
 * Code-behind for a window that binds a new PkUnfinishArrangeViewModel on construction, the same
 * view model PkResultView binds for unfinishArrangeStatistics, but in a window type of its own.
 */
using CustomControls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace RenbeZo.Views.PkResult
{
    /// <summary>
    /// PkUnfinishView.xaml 的交互逻辑
    /// </summary>
    public partial class PkUnfinishView : NormalWindow
    {
        public PkUnfinishView()
        {
            InitializeComponent();

            PkUnfinishArrangeViewModel vm = new PkUnfinishArrangeViewModel();
            this.DataContext = vm;
        }

        private void PkResultItem_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
