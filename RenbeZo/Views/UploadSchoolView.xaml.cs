/*
 * Code-behind for the UploadSchoolView user control; the constructor only loads its markup, so
 * layout and behavior come from XAML and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;

namespace RenbeZo.Views
{
    /// <summary>
    /// UploadSchoolView.xaml 的交互逻辑
    /// </summary>
    public partial class UploadSchoolView : UserControl
    {
        public UploadSchoolView()
        {
            InitializeComponent();
        }

    }
}
