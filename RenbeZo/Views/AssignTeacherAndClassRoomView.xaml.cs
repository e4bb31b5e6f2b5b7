/*
 * Closes itself on a bool message sent on its per-instance GUID token, and unregisters all of its
 * bool handlers before closing.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models.Enums;

namespace RenbeZo.Views
{
    using CommonHelper;

    using CustomControls;

    /// <summary>
    /// AssignTeacherAndClassRoomView.xaml 的交互逻辑
    /// </summary>
    public partial class AssignTeacherAndClassRoomView : NormalWindow
    {
        public AssignTeacherAndClassRoomView()
        {
            InitializeComponent();
            this.Key = System.Guid.NewGuid().ToString();
            Messenger.Default.Register<bool>(this, this.Key, (m) =>
            {
                Messenger.Default.Unregister<bool>(this);
                this.Close();
            });
        }

        /// <summary>
        /// Public so a sender can use it as the token that closes this window.
        /// </summary>
        public string Key { get; set; }
    }
}
