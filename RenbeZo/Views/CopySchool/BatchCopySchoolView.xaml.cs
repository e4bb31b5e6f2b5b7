/*
 * Code-behind for a window that gives its view model a fresh GUID string as a private messenger
 * token and closes itself when a bool arrives under that token.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.ViewModels;
using System;
using System.Windows;

namespace RenbeZo.Views.CopySchool
{
    /// <summary>
    /// Interaction logic for BatchCopySchoolView.xaml
    /// </summary>
    public partial class BatchCopySchoolView : CustomControls.NormalWindow
    {
        public BatchCopySchoolView()
        {
            InitializeComponent();

            // A new GUID per window keeps close requests for one instance from reaching another
            // open instance.
            string messageName = System.Guid.NewGuid().ToString();

            BatchCopySchoolViewModel vm = new BatchCopySchoolViewModel(messageName);
            this.DataContext = vm;

            Messenger.Default.Register<bool>(this, messageName, val =>
            {
                this.Close();
            });
            this.Closed += (sender, args) =>
            {
                Messenger.Default.Unregister<bool>(this);
            };
        }

    }
}
