/*
 * A panel whose undo handler sets two shared CommonConst flags and collapses the panel; the other
 * button handler does nothing.
 */
using CommonHelper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.Views
{
    /// <summary>
    /// OnUploadControl.xaml 的交互逻辑
    /// </summary>
    public partial class OnUploadControl : UserControl
    {
        public OnUploadControl()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void But_UndoClose(object sender, RoutedEventArgs e)
        {
            // Both flags are set before the panel is collapsed.
            CommonConst.IsUndoClosing = true;
            CommonConst.IsStartSyncTask = true;
            // Collapsed rather than Hidden, so the panel also gives up its layout space.
            this.Visibility = Visibility.Collapsed;
        }
    }
}
