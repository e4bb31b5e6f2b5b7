/*
 * Turns a double-click on an item into two navigation messages built from the bound
 * CollectionInfo: one with its view level, one with the level and its item id.
 */
using CommonHelper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using G=GalaSoft.MvvmLight;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.Courses;

namespace RenbeZo.Views
{
    /// <summary>
    /// CollectionItemView.xaml 的交互逻辑
    /// </summary>
    public partial class CollectionItemView : UserControl
    {
        public CollectionItemView()
        {
            InitializeComponent();
        }

        private void container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Single clicks do nothing; only the second click of a double-click navigates.
            if (e.ClickCount == 2)
            {
                CollectionInfo ss = (sender as Grid).DataContext as CollectionInfo;
                // A grid without a CollectionInfo data context sends no messages.
                if (ss == null)
                    return;
                CourseItemGoToParm parm = new CourseItemGoToParm();
                // The parameter carries the item's ViewLevelId as KeyId and its ViewLevel as the
                // view to jump to.
                parm.KeyId =ss.ViewLevelId;
                parm.JumpToView = ss.ViewLevel;
                G.Messaging.Messenger.Default.Send(ss.ViewLevel, MessengerTokenEnum.CollectionJump);
                G.Messaging.Messenger.Default.Send(parm, MessengerTokenEnum.CourseItemGoToParm); 
            }
        }
    }
}
