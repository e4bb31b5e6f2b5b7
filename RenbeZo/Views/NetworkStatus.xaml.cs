/*
 * Offers two actions: a button that closes every open application window, and a click that briefly
 * flashes the status border.
 */
using System.Windows;
using System.Windows.Input;
using CommonHelper;
using GalaSoft.MvvmLight.Threading;
namespace RenbeZo.Views
{
    /// <summary>
    /// NetworkStatus.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkStatus : System.Windows.Controls.UserControl
    {
        public NetworkStatus()
        {
            this.InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            foreach (Window win in Application.Current.Windows)
            {
                win.Close();
            }
        }

        private void Canvas_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The loop runs on a pool thread so its Sleep calls do not block the UI, and each
            // brush change is posted back to the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(o =>
            {
                for (int i = 0; i < 10; i++)
                {
                    // Even steps 0, 2, 4, 6, 8 set the highlight brush and odd steps the normal
                    // one, so the ten steps of 100 ms give about one second of blinking and end on
                    // the normal brush.
                    if (i % 2 == 0)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            // The as cast yields null if the resource is missing or not a
                            // SolidColorBrush, which clears the border brush.
                            this.bdStatus.BorderBrush =
                                (Application.Current.Resources["Pk_CheckNetworkStatus_BorderHigt"] as
                                 System.Windows.Media.SolidColorBrush);
                        });
                    }
                    else
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            
                            this.bdStatus.BorderBrush =
                                (Application.Current.Resources["Pk_CheckNetworkStatus_Border"] as
                                 System.Windows.Media.SolidColorBrush);
                        });
                    }
                    System.Threading.Thread.Sleep(100);
                }
            });
        }
    }
}
