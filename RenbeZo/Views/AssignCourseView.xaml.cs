/*
 * Closes the window when any bool message arrives on its own GUID token, and first removes all of
 * its bool registrations.
 */
using CustomControls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using CommonHelper;
using RenbeZo.ViewModels;

namespace RenbeZo.Views
{
    /// <summary>
    /// AssignCourseView.xaml 的交互逻辑
    /// </summary>
    public partial class AssignCourseView :NormalWindow
    {
        public string Key;
        public AssignCourseView()
        {
            InitializeComponent();
            // The token is unique per instance, so other open copies of this window ignore the
            // message.
            Key = Guid.NewGuid().ToString();
            Messenger.Default.Register<bool>(this, Key, (m) =>
            {
                Messenger.Default.Unregister<bool>(this);
                this.Close();
            });
        }
    }
}
