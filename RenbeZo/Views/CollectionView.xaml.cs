/*
 * The code-behind only loads the control's markup and adds no logic of its own.
 */
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using CommonHelper;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.Views
{
    /// <summary>
    /// CollectionView.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionView : UserControl
    {
        public CollectionView()
        {
            InitializeComponent();
        }
    }
}
