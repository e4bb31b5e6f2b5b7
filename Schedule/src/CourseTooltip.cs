/*
 * Shows each sub-course of a cell's first course as its own CourseInfoControl, side by side in one
 * horizontal panel. Setting ItemsSource or Displays disposes the old children and builds new ones.
 * ItemWidth and ItemHeight are applied both when they are set and after every rebuild, so the
 * order in which they are set does not matter. Dispose(true) also clears bindings and the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace Schedule
{
    /// <summary>
    /// 课表单元格提示：把单元格课程的各子课程并排显示，每项与单元格同大小（ItemWidth × ItemHeight）
    /// </summary>
    public class CourseTooltip : ToolTip, IDisposable
    {
        public static readonly DependencyProperty DisplaysProperty = DependencyProperty.Register(
            "Displays", typeof(IEnumerable<DisplayEnum>), typeof(CourseTooltip), new PropertyMetadata(OnDisplaysChanged));

        private static void OnDisplaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CourseTooltip).Refresh();
        }

        private CourseItemEntity mItemsSource;
        private double mItemWidth;
        private double mItemHeight;
        private readonly StackPanel mPanel = new StackPanel { Orientation = Orientation.Horizontal };

        public CourseTooltip()
        {
            Content = mPanel;
        }

        public IEnumerable<DisplayEnum> Displays
        {
            get { return (IEnumerable<DisplayEnum>)GetValue(DisplaysProperty); }
            set { SetValue(DisplaysProperty, value); }
        }

        public CourseItemEntity ItemsSource
        {
            get { return mItemsSource; }
            set { mItemsSource = value; Refresh(); }
        }

        public double ItemWidth
        {
            get { return mItemWidth; }
            set { mItemWidth = value; SetItemSize(); }
        }

        public double ItemHeight
        {
            get { return mItemHeight; }
            set { mItemHeight = value; SetItemSize(); }
        }

        private void Refresh()
        {
            Dispose(false);
            // Only the cell's first course is shown; a null source or course list leaves the panel
            // empty.
            var course = mItemsSource == null || mItemsSource.Courses == null ? null : mItemsSource.Courses.FirstOrDefault();
            if (course == null) return;
            // A course with no sub-courses is shown as itself, so any non-null course yields at
            // least one child.
            var items = course.CouserInfos != null && course.CouserInfos.Count > 0 ? course.CouserInfos : new List<CourseInfo> { course };
            foreach (var item in items)
            {
                mPanel.Children.Add(new CourseInfoControl { ItemsSource = item, Displays = Displays, Margin = new Thickness(2) });
            }
            SetItemSize();
        }

        private void SetItemSize()
        {
            foreach (FrameworkElement item in mPanel.Children)
            {
                // Zero or negative sizes leave the children untouched, e.g. ItemWidth 0 keeps
                // their automatic width.
                if (mItemWidth > 0) item.Width = mItemWidth;
                if (mItemHeight > 0) item.Height = mItemHeight;
            }
        }

        private void Dispose(bool all)
        {
            // Refresh is the only code adding to this private panel, and it adds only
            // CourseInfoControl, so each child is disposed before removal.
            foreach (var item in mPanel.Children)
            {
                (item as CourseInfoControl).Dispose();
            }
            mPanel.Children.Clear();
            // A partial dispose keeps the bindings and the source so that Refresh can rebuild from
            // them.
            if (!all) return;
            BindingOperations.ClearAllBindings(this);
            mItemsSource = null;
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
