/*
 * Builds a check box for each item of a WeekDayListSelectedModel inside the template's WrapPanel
 * and keeps each box and its item's IsSelected in step in both directions. OnApplyTemplate finds
 * the panel and the select-all CheckBox by name and then builds the boxes; until both are found,
 * SetSource does nothing, so a source set earlier is only used when the template is applied.
 * Checking or unchecking a box writes IsSelected to the box's item, and an item's PropertyChanged
 * copies its state back onto matching boxes. After each box change, the select-all box is checked
 * only when no item is unselected, and checking it checks every box.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RenbeZo.Models;
using RenbeZo.Models.View;

namespace Schedule
{
    /// <summary>
    ///  星期选择框
    /// </summary>
    public class WeekDaySelectControl : Control, IDisposable
    {
        /// <summary>
        /// A change to this property runs OnItemsSourceChanged, which rebuilds the boxes through
        /// SetSource with both the new and the old model.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",typeof(WeekDayListSelectedModel),typeof(WeekDaySelectControl),
                new PropertyMetadata(OnItemsSourceChanged));

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This compares references, so it skips only the case where the same instance is
            // assigned again.
            if (e.NewValue == e.OldValue) return;

            var weekDaySelected = d as WeekDaySelectControl;
            weekDaySelected.SetSource(e.NewValue as WeekDayListSelectedModel, e.OldValue as WeekDayListSelectedModel);
        }

        public WeekDayListSelectedModel ItemsSource
        {
            get { return (WeekDayListSelectedModel)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// The next two fields stay null until RegisterControl finds them in the applied template.
        /// </summary>
        private WrapPanel mwp = null;
        private CheckBox cbAllselet = null;

        static WeekDaySelectControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeekDaySelectControl),
                new FrameworkPropertyMetadata(typeof(WeekDaySelectControl)));
        }

        /// <summary>
        /// RegisterControl must run before InitControl, because SetSource returns early while the
        /// panel or the select-all box is null.
        /// </summary>
        public override void OnApplyTemplate()
        {
            RegisterControl();
            InitControl();
        }

        private void RegisterControl()
        {
            // The template must contain a WrapPanel named wp_weekDayControl and a CheckBox named
            // cb_AllSelect, because GetChildObject returns null when no match is found.
            mwp = GetChildObject<WrapPanel>(this, "wp_weekDayControl");
            mwp.Margin = new Thickness(5);
            cbAllselet = GetChildObject<CheckBox>(this, "cb_AllSelect");
            // Only Checked is handled, so unchecking the select-all box leaves the day boxes as
            // they are.
            cbAllselet.Checked += CbAllselet_Checked;
        }

        /// <summary>
        /// Setting IsChecked raises each box's Checked event, so Cb_Checked marks every item
        /// selected and reruns VerdictAllIsSelect.
        /// </summary>
        private void CbAllselet_Checked(object sender, RoutedEventArgs e)
        {
            if (mwp != null)
            {
                foreach (var item in mwp.Children)
                {
                    if (item is CheckBox)
                        (item as CheckBox).IsChecked = true;
                }
            }
        }

        private void InitControl()
        {
            // No old model is passed, so a non-null source always counts as changed, and the panel
            // is cleared before the boxes are built.
            SetSource(this.ItemsSource);
        }

        /// <summary>
        /// courseEntity1 is the new model and courseEntity2 the old one. When they differ, handlers
        /// are detached from the current boxes' items before those boxes are cleared; a null new
        /// model ends in Dispose.
        /// </summary>
        private void SetSource(WeekDayListSelectedModel courseEntity1, WeekDayListSelectedModel courseEntity2 = null)
        {
            if (mwp != null && cbAllselet != null)
            {
                if (courseEntity1 != courseEntity2)
                    DetachItems();
                if (courseEntity1 == null)
                {
                    // When reached from the property callback, ItemsSource is already null, so
                    // Dispose only clears the panel.
                    Dispose();
                    return;
                }
                if (courseEntity1 != courseEntity2)
                    mwp.Children.Clear();

                foreach (var data in courseEntity1.Items)//所有数据
                {
                    var cb = new CheckBox();
                    cb.Margin = new Thickness(5);
                    cb.Content = data.ViewName;
                    // Tag links the box to its item, and every handler below uses it to map back.
                    cb.Tag = data;
                    // The initial state is set before Checked and Unchecked are attached, so
                    // building the boxes writes nothing back to the items.
                    cb.IsChecked = data.IsSelected;
                    cb.Checked += Cb_Checked;
                    cb.Unchecked += Cb_Unchecked;
                    data.PropertyChanged += Item_PropertyChanged;
                    mwp.Children.Add(cb);
                }

                // The select-all box follows whether every item is already selected.
                VerdictAllIsSelect();
            }
        }

        /// <summary>
        /// This must run before the panel is cleared, because the subscribed items can only be
        /// reached through the boxes' Tag.
        /// </summary>
        private void DetachItems()
        {
            foreach (var child in mwp.Children)
            {
                var cb = child as CheckBox;
                if (cb != null && cb.Tag is WeekDayItemModel)
                    (cb.Tag as WeekDayItemModel).PropertyChanged -= Item_PropertyChanged;
            }
        }

        /// <summary>
        /// Matches boxes by WeekDayValue rather than by reference. It copies IsSelected and
        /// ViewName into the box's item and sets IsChecked; a change in IsChecked then runs
        /// Cb_Checked or Cb_Unchecked.
        /// </summary>
        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var csd = sender as WeekDayItemModel;
            
            foreach (var ds in mwp.Children)
            {
                if (ds is CheckBox
                    && ((ds as CheckBox).Tag as WeekDayItemModel).WeekDayValue == csd.WeekDayValue)
                {

                    ((ds as CheckBox).Tag as WeekDayItemModel).IsSelected = csd.IsSelected;
                    ((ds as CheckBox).Tag as WeekDayItemModel).ViewName = csd.ViewName;
                    (ds as CheckBox).IsChecked = csd.IsSelected;
                }
            }
        }

        private void Cb_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.Tag != null)
            {
                (cb.Tag as WeekDayItemModel).IsSelected = false;
            }
            // The select-all box is recomputed on every uncheck, so unchecking one day clears it.
            VerdictAllIsSelect();
        }

        private void Cb_Checked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.Tag != null)
            {
                (cb.Tag as WeekDayItemModel).IsSelected = true;
            }
            VerdictAllIsSelect();
        }

        /// <summary>判断是否全部选择</summary>
        private void VerdictAllIsSelect()
        {
            // Example: Monday selected and Tuesday not selected. FirstOrDefault returns Tuesday,
            // so select-all is unchecked. An empty Items list returns null and leaves select-all
            // checked.
            if (ItemsSource != null)
            {
                var bl = ItemsSource.Items.FirstOrDefault(M => M.IsSelected == false);
                cbAllselet.IsChecked = bl == null;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree. It returns the first T whose Name equals name, or
        /// the first T of any name when name is null or empty, and null when none is found.
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            T grandChild = null;
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T && (((T)child).Name == name | string.IsNullOrEmpty(name)))
                {
                    return (T)child;
                }


                grandChild = GetChildObject<T>(child, name);
                if (grandChild != null) return grandChild;
            }
            return null;
        }

        public void Dispose()
        {
            // Setting ItemsSource to null runs OnItemsSourceChanged; once the template is applied,
            // that call detaches item handlers and re-enters Dispose, which finds ItemsSource
            // already null.
            if (ItemsSource != null) ItemsSource = null;
            if (mwp != null) mwp.Children.Clear();
        }
    }
}
