/*
 * Code-behind for a window that creates one ClearSchoolService, hands it to its view model, and
 * listens on the default MVVM Light messenger. An OpenTeamClearView message carrying
 * ClearSchoolParamInfo opens a modal ClearSchoolView owned by this window and sharing the same
 * service. A JumpToUnlock message closes this window and then broadcasts ClearUnlockInit. On
 * close, the view model is cleaned up, every registration for this window is removed, and
 * ClearSchoolWithClosePubClass is sent.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.IServices;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RenbeZo.Views.ClearSchool
{
    /// <summary>
    /// Interaction logic for BatchClearSchoolView.xaml
    /// </summary>
    public partial class BatchClearSchoolView : CustomControls.NormalWindow
    {
        /// <summary>
        /// Created once in the constructor and shared by this window's view model and every
        /// ClearSchoolView it opens.
        /// </summary>
        IClearSchoolService service;
        public BatchClearSchoolView()
        {
            InitializeComponent();
            service = new ClearSchoolService();
            BatchClearSchoolViewModel vm = new BatchClearSchoolViewModel(service);
            this.DataContext = vm;

            Messenger.Default.Register<Models.ClearSchoolParamInfo>(this, Models.Enums.MessengerTokenEnum.OpenTeamClearView, m =>
            {
                ClearSchoolViewModel clearSchoolVM = new ClearSchoolViewModel(m, service);
                ClearSchoolView clearSchoolView = new ClearSchoolView()
                {
                    Owner = this,
                    DataContext = clearSchoolVM
                };
                // ShowDialog blocks this handler until the child window closes.
                clearSchoolView.ShowDialog();
            });
            Messenger.Default.Register<bool>(this, Models.Enums.MessengerTokenEnum.JumpToUnlock, JumpToUnlock);
            this.Closed += BatchClearSchoolView_Closed;
        }
        private void JumpToUnlock(bool val)
        {
            Close();
            Messenger.Default.Send(true, Models.Enums.MessengerTokenEnum.ClearUnlockInit);
        }
        private void BatchClearSchoolView_Closed(object sender, EventArgs e)
        {
            (this.DataContext as GalaSoft.MvvmLight.ViewModelBase).Cleanup();
            Messenger.Default.Unregister(this);
            Messenger.Default.Send(true, Models.Enums.MessengerTokenEnum.ClearSchoolWithClosePubClass);
        }

        private void TxtClassSearch_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void TabMain_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection-changed events bubble up from nested selectors inside the tabs; marking
            // them handled stops them travelling further, while the TabControl's own events pass
            // on.
            if (e.Source.GetType() != typeof(TabControl))
            {
                e.Handled = true;
            }
        }
    }
}
