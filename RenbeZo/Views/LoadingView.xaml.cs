/*
 * Sends this window as a Window message on the LoadCompleted token when an animation completes, so
 * listeners learn which window finished loading.
 */
using CustomControls;
using EmptyWindow;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace RenbeZo.Views
{
    /// <summary>
    /// LoadingView.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingView : EmptyWindowControl
    {
        public LoadingView()
        {
            InitializeComponent();
        }
        private void DoubleAnimation_Completed(object sender, EventArgs e)
        {
            Messenger.Default.Send<Window>(this, "LoadCompleted");
        }
    }
}
