/*
 * A user control that hosts a tree with combo boxes. It passes the selected tree node to its
 * TreeViewModel and keeps combo-box selection events from bubbling out.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using CommonHelper;
using RenbeZo.ViewModels;

namespace RenbeZo.Views
{
    /// <summary>
    /// TreeView.xaml 的交互逻辑
    /// </summary>
    public partial class TreeView : UserControl
    {
        public TreeView()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }


        /// <summary>
        /// 控制下拉菜单事件的派发，不要让事件冒泡
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            //必须是comboBox控件触发的事件,才会发送
            if (e.Source.GetType() != typeof(ComboBox) || e.Source != sender)
            {
                // SelectionChanged is a routed event, so events from nested selectors bubble
                // through here. Marking them handled stops them from reaching handlers further up;
                // only the combo box's own event passes.
                e.Handled = true;//关键执行语句
            }
        }

        private void cmbSchedule_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The same filtering for the schedule combo box.
            if (e.Source.GetType() != typeof(ComboBox) || e.Source != sender)
            {
                e.Handled = true;//关键执行语句
            }
        }

        private void TreeView_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            // The DataContext is taken to be a TreeViewModel. A new value that is not a TreeItem
            // leaves SelectedTreeItem null and skips SelectedChanged, and any exception is logged
            // and swallowed.
            try
            {
                (this.DataContext as TreeViewModel).TreeViewObject.SelectedTreeItem = e.NewValue as Models.System.TreeItem;
                if ((this.DataContext as TreeViewModel).TreeViewObject.SelectedTreeItem == null)
                    return;

                (this.DataContext as TreeViewModel).SelectedChanged();
            }
            catch (System.Exception ex)
            {
                Log.SaveAs(this.GetType(), "出现异常！行62。错误信息：" + ex.Message, null);
            }
        }
    }
}
