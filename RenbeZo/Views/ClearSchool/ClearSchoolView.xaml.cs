/*
 * Code-behind for a window that asks the rest of the program before closing: it sends a
 * NotificationMessageAction<bool> with the notification CloseClearSchoolView, and the window
 * unregisters and closes only when a receiver calls back with true.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using System;
using System.Windows;

namespace RenbeZo.Views.ClearSchool
{
    /// <summary>
    /// Interaction logic for ClearSchoolView.xaml
    /// </summary>
    public partial class ClearSchoolView : CustomControls.NormalWindow
    {
        public ClearSchoolView()
        {
            InitializeComponent();
        }

        private void ClearSchoolWindow_ClosingEvent(object sender, EventArgs e)
        {
            // If no receiver runs the callback, or it passes false, the window stays open.
            GalaSoft.MvvmLight.Messaging.NotificationMessageAction<bool> message = new GalaSoft.MvvmLight.Messaging.NotificationMessageAction<bool>("CloseClearSchoolView",
                  (res) =>
                  {
                      if (res)
                      {
                          Messenger.Default.Unregister(this);
                          this.Close();
                      }
                  });

            if (message != null)
                Messenger.Default.Send(message);
        }
    }
}
