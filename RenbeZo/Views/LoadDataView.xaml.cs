/*
 * A loading window that closes itself when a string message arrives on the CloseLoadData token;
 * the message's content is ignored.
 */
using GalaSoft.MvvmLight.Messaging;
using CustomControls;
using EmptyWindow;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RenbeZo.Views
{
    /// <summary>
    /// LoadDataView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadDataView : EmptyWindowControl
    {
        public LoadDataView()
        {
            InitializeComponent();
            // Any sender can close it this way without holding a reference to the window.
            Messenger.Default.Register<string>(this, "CloseLoadData", (o) =>
            {
                this.Close();
            });
        }
    }
}
