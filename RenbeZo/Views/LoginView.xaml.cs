using CommonHelper;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using CommonWindow;

namespace RenbeZo.Views
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : CommonControl
    {
        public LoginView()
        {
            InitializeComponent();
            this.Loaded += LoginView_Loaded1;
            this.Closed += OnClosed;
            // _isClose stays true unless login succeeds, so closing this window any other way ends
            // the process.
            _isClose = true;
            Messenger.Default.Register<bool>(this, "UserLogin", (n) =>
            {
                // Cleared before Close so OnClosed does not exit the process after a successful
                // login.
                _isClose = false;
                this.Close();
                Messenger.Default.Send<Window>(this, "LoadCompleted");
            });
            // A failed external login shows the hidden window; sent from the login's worker thread.
            Messenger.Default.Register<bool>(this, "ShowLoginView", n => Dispatcher.BeginInvoke(new Action(Show)));
        }

 
        void LoginView_Loaded1(object sender, RoutedEventArgs e)
        {
            // When started externally, the window is hidden but stays loaded, so the UserLogin
            // message can still close it.
            if (CommonConst.IsExternalStartEXE)
            {
                this.Hide();
            }
        }

       private  bool _isClose = true;

        private void OnClosed(object sender, EventArgs eventArgs)
        {
            if (_isClose)
                Environment.Exit(0);
        }

        /// <summary>
        /// PasswordBox.Password can't be bound, so the typed password goes to the user being logged in.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((RenbeZo.ViewModels.LoginViewModel)DataContext).ViewObject.LoginUser.LoginPass = ((PasswordBox)sender).Password;
        }
    }
}
