/*
 * Code-behind for a window that passes a list of objects to CopySchoolByWeekViewModel together
 * with a per-window GUID token; a bool sent under that token closes the window.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;

namespace RenbeZo.Views.CopySchool
{
    /// <summary>
    /// Interaction logic for CopySchoolByWeekView.xaml
    /// </summary>
    public partial class CopySchoolByWeekView : CustomControls.NormalWindow
    {
        public CopySchoolByWeekView(List<object> lstObj)
        {
            InitializeComponent();
            string messageName = Guid.NewGuid().ToString();
            CopySchoolByWeekViewModel vm = new CopySchoolByWeekViewModel(messageName, lstObj);
            DataContext = vm;
            Messenger.Default.Register<bool>(this, messageName, val =>
            {
                this.Close();
            });
            this.Closed += (sender, args) =>
            {
                // Removes the bool registration on close so the messenger no longer holds this
                // window.
                Messenger.Default.Unregister<bool>(this);
            };
        }
    }
}
