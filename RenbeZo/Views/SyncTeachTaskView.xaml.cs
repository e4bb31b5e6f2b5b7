/*
 * A window for syncing teaching tasks. It creates its own view model with a fresh GUID key and
 * binds it as the DataContext. Closing is negotiated: a "Close" notification carrying a bool
 * callback is sent. The window unregisters from the messenger and closes only when a listener
 * answers true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.Views
{
    /// <summary>
    /// SyncTeachTaskView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncTeachTaskView : CustomControls.NormalWindow
    {
        private ViewModels.SyncTeachTaskViewModel viewModel;
        public SyncTeachTaskView()
        {
            this.InitializeComponent();

            // A new GUID for each instance gives each window's view model a distinct key.
            string ViewKey = Guid.NewGuid().ToString();
            if (viewModel == null)
            {
                viewModel = new ViewModels.SyncTeachTaskViewModel(ViewKey);
            }
            this.DataContext = viewModel;
        }

        private void win_Close(object sender, EventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.NotificationMessageAction<bool> m = new GalaSoft.MvvmLight.Messaging.NotificationMessageAction<bool>(
                "Close", res =>
                {
                    if (res)
                    {
                        GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
                        this.Close();
                    }
                });


            if (null != m)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(m);
            }
        }
    }
}
