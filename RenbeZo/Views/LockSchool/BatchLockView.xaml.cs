/*
 * Batch lock window that receives a week item through the messenger and opens a modal result
 * window for it. On close, it cleans up its view model, drops its messenger registrations and
 * broadcasts a refresh request.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CustomControls;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Lock;

namespace RenbeZo.Views.LockSchool
{
    /// <summary>
    /// BatchLockView.xaml 的交互逻辑
    /// </summary>
    public partial class BatchLockView : NormalWindow
    {
        public BatchLockView()
        {
            InitializeComponent();
            RegeistMessenger();
            Closed += (sender, args) =>
            {
                (DataContext as ViewModelBase).Cleanup();
                // Unregistering stops a closed window from still answering BatchLock messages.
                Messenger.Default.Unregister(this);
                Messenger.Default.Send(true, MessengerTokenEnum.RefreshMessengerToken);
            };
        }

        private void RegeistMessenger()
        {
            Messenger.Default.Register<LockWeekItem>(this, MessengerTokenEnum.BatchLock,
                 OpenLockWeekItem);

        }

        /// <summary>
        /// The result window is built before the item is sent on BatchLockResult, and the item is
        /// sent before ShowDialog, which blocks until that window closes.
        /// </summary>
        private void OpenLockWeekItem(LockWeekItem item)
        {
            Window win = new LockResultView();
            win.Owner = this;
            Messenger.Default.Send(item, MessengerTokenEnum.BatchLockResult);
            win.ShowDialog();
        }


        /// <summary>
        /// SelectionChanged also bubbles up from selectors nested inside the tabs. Events whose
        /// source isn't a TabControl are marked handled so they stop here.
        /// </summary>
        private void TabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source.GetType() != typeof(TabControl))
            {
                e.Handled = true;
            }
        }
    }
}
