using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Common;
using RenbeZo.Models;
using Common = RenbeZo.Models.System.Common;

namespace RenbeZo.Views
{
    /// <summary>
    /// UpResourcesView.xaml 的交互逻辑
    /// </summary>
    public partial class UpResourcesView : UserControl
    {
        public UpResourcesView()
        {
            // Resource upload is driven by XAML bindings only; no code-behind logic.
            InitializeComponent();
        }

    }
}
