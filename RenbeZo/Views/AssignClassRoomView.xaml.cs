/*
 * Closes the window when a bool message arrives on this instance's own Key token, after dropping
 * all of its bool registrations.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;

namespace RenbeZo.Views
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    using CommonHelper;

    using CustomControls;

    /// <summary>
    /// AssignClassRoomView.xaml 的交互逻辑
    /// </summary>
    public partial class AssignClassRoomView : NormalWindow
    {
        public String Key;
        public AssignClassRoomView()
        {
            InitializeComponent();
            // A fresh GUID per instance means a message sent on this Key closes only this window
            // and not other windows of the same kind.
            this.Key = Guid.NewGuid().ToString(); 
            Messenger.Default.Register<bool>(this, this.Key, (m) =>
                {
                    Messenger.Default.Unregister<bool>(this);
                    this.Close();
                });
        }
    }
}
