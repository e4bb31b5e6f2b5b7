/*
 * Modal window that shows lock results and passes mouse-wheel scrolling on from its list views.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows;
using CustomControls;

namespace RenbeZo.Views.LockSchool
{
    /// <summary>
    /// LockResultView.xaml 的交互逻辑
    /// </summary>
    public partial class LockResultView : NormalWindow
    {
        public LockResultView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Raises a new MouseWheel event with the same delta on the ListView itself, so it bubbles
        /// to the list's ancestors. The original preview event is not marked handled, so the list
        /// still receives it.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var newargs = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            newargs.RoutedEvent = MouseWheelEvent;
            newargs.Source = sender;
            (sender as ListView).RaiseEvent(newargs);
        }
    }
}
