/*
 * Code-behind for a window with two entry points: the parameterless constructor binds a
 * PkResultViewModel created with true, and the string constructor binds a
 * PkUnfinishArrangeViewModel only when pageKind is exactly unfinishArrangeStatistics.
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
    /// PkResultView.xaml 的交互逻辑
    /// </summary>
    public partial class PkResultView : NormalWindow
    {
        public PkResultView()
        {
            InitializeComponent();


            PkResultViewModel vm = new PkResultViewModel(true);
            this.DataContext = vm;
        }
        /// <summary>
        /// pageKind:==unfinishArrangeStatistics
        /// </summary>
        /// <param name="pageKind"></param>
        public PkResultView(string pageKind)
        {
            InitializeComponent();
            // A null, empty or unmatched pageKind leaves DataContext unset, so bindings in the
            // window have no source.
            if (string.IsNullOrEmpty( pageKind))
            {
                return;
            }
            if (pageKind == "unfinishArrangeStatistics")
            {
                PkUnfinishArrangeViewModel vm = new PkUnfinishArrangeViewModel();
                this.DataContext = vm;
            }
        }

        private void PkResultItem_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
