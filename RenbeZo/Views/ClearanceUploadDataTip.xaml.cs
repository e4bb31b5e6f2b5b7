/*
 * The code-behind only loads the control's markup through InitializeComponent and adds no handlers
 * or state of its own.
 */
using CommonHelper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.Views
{
    /// <summary>
    /// ClearanceUploadDataTip.xaml 的交互逻辑
    /// </summary>
    public partial class ClearanceUploadDataTip : UserControl
    {
        public ClearanceUploadDataTip()
        {
            InitializeComponent();
        }
    }
}
