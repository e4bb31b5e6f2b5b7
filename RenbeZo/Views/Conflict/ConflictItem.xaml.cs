/*
 * Code-behind for a user control whose DataContext is a ConflictItemObject. Double-clicking a grid
 * row walks up the visual tree from the clicked element to its DataGridRow and passes that row's
 * ConflictCourseInfo to ShowCourse.
 */
using CustomControls;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels;
using RenbeZo.ViewModels.ViewObject;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RenbeZo.Views.Conflict
{
    /// <summary>
    /// ConflictItem.xaml 的交互逻辑
    /// </summary>
    public partial class ConflictItem : UserControl
    {
        public ConflictItem()
        {
            InitializeComponent();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each of the three checks below returns silently, so a double-click off a row, or on
            // a row bound to another type, does nothing.
            ConflictItemObject conflictItemObject = DataContext as ConflictItemObject;
            if (conflictItemObject == null)
            {
                return;
            }

            DataGridRow row = VisualUpwardSearch<DataGridRow>(e.OriginalSource as DependencyObject) as DataGridRow;
            if (row == null)
            {
                return;
            }
            ConflictCourseInfo conflictCourseInfo = row.DataContext as ConflictCourseInfo;
            if (conflictCourseInfo == null)
            {
                return;
            }

            conflictItemObject.ShowCourse(conflictCourseInfo);
        }

        DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            // Compares exact types, so a subclass of T does not match; returns null when the root
            // is passed without a match.
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);

            return source;
        }
    }
}
