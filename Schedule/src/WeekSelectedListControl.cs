/*
 * Shows a check box for each WeekItem of ItemsSource inside a WrapPanel that is the Content of the
 * template's ScrollViewer. Each box uses the application resource WeekCheckBoxStyle and shows its
 * item's WeekNumber. Checking or unchecking a box writes IsSelected to its item, and an item's
 * PropertyChanged copies IsSelected and IsThisWeek onto boxes with the same WeekNumber.
 * ItemsSource is read only as IEnumerable<WeekItem>, so any other sequence produces no boxes. This
 * control's own MaxHeight property, which hides the inherited one, is passed on to the inner
 * ScrollViewer.
 */
using GalaSoft.MvvmLight;
using RenbeZo.Models.View;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Schedule
{
	/// <summary>
	/// 周选择框
	/// </summary>
	public class WeekSelectedListControl : Control, IDisposable
    {
         public static readonly DependencyProperty ItemsSourceProperty =
                             DependencyProperty.Register("ItemsSource", typeof(IEnumerable),
                             typeof(WeekSelectedListControl),
                             new PropertyMetadata(OnItemsSourceChanged));

        /// <summary>
        /// With no default value given, this double defaults to 0.
        /// </summary>
        public static readonly DependencyProperty MaxHeightProperty =
                          DependencyProperty.Register("MaxHeight", typeof(double),
                          typeof(WeekSelectedListControl),
                          new PropertyMetadata(OnMaxHeightChanged));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// This hides the inherited FrameworkElement.MaxHeight, and its value is applied to the
        /// inner ScrollViewer.
        /// </summary>
        public double MaxHeight
        {
            get { return (double)GetValue(MaxHeightProperty); }
            set { SetValue(MaxHeightProperty, value); }
        }
        private ScrollViewer scrollViewer = null;
        /// <summary>
        /// This panel is the ScrollViewer's Content; while it is null, SetSource only unsubscribes
        /// the old items.
        /// </summary>
        private WrapPanel mwp = null;
        static WeekSelectedListControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeekSelectedListControl),
                               new FrameworkPropertyMetadata(typeof(WeekSelectedListControl)));
        }

        public override void OnApplyTemplate()
        {
            RegisterControl();
            InitControl();
            // The value is applied only when it has been set somewhere. Otherwise the default 0
            // would give the scroll viewer a maximum height of 0.
            if (DependencyPropertyHelper.GetValueSource(this, MaxHeightProperty).BaseValueSource != BaseValueSource.Default)
                SetControlMaxHeight(this.MaxHeight);
        }

        private void RegisterControl()
        {
            // The template must hold a ScrollViewer named scrollViewer whose Content is a
            // WrapPanel.
            scrollViewer = GetChildObject<ScrollViewer>(this, "scrollViewer");
            mwp = scrollViewer.Content as WrapPanel;
        }

        private void InitControl()
        {
            // No old source is passed, so nothing is unsubscribed here. A non-null source differs
            // from null, so the panel is cleared before the boxes are built.
            SetSource(this.ItemsSource as IEnumerable<WeekItem>, null);
        }

       

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            var selectedList = d as WeekSelectedListControl;
            // A value that is not an IEnumerable<WeekItem> becomes null, which leaves an empty
            // panel.
            selectedList.SetSource(e.NewValue as IEnumerable<WeekItem>, e.OldValue as IEnumerable<WeekItem>);
        }

        private static void OnMaxHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            var weekSelectedList = d as WeekSelectedListControl;
            // The boxed double unboxes to double?, so val is null only if the new value is null.
            weekSelectedList.SetControlMaxHeight(e.NewValue as double?);
        }

        private void SetSource(IEnumerable<WeekItem> enumerable1, IEnumerable<WeekItem> enumerable2)
        {
            // Old items are unsubscribed even before the template is applied, while mwp is still
            // null.
            if (enumerable2 != null)
            {
                foreach (var oldItem in enumerable2)
                {
                    if (oldItem != null) oldItem.PropertyChanged -= OnEntityPropertyChanged;
                }
            }
            if (mwp != null)
            {
                if (enumerable2 != enumerable1 && mwp != null) mwp.Children.Clear();

                if (enumerable1 != null)
                {
                    foreach (var item in enumerable1)
                    {
                        var cb = new CheckBox();
                        // If the resource is missing or is not a Style, Style becomes null, and
                        // the box uses its default look.
                        cb.Style = Application.Current.Resources["WeekCheckBoxStyle"] as Style;
                        cb.Tag = item;
                        // The initial state is set before Checked and Unchecked are attached, so
                        // building the boxes writes nothing back to the items.
                        cb.IsChecked = item.IsSelected;
                        cb.Content = item.WeekNumber;
                        cb.DataContext = item;

                        cb.Checked += CbObj_Checked;
                        cb.Unchecked += CbObj_Unchecked;

                        mwp.Children.Add(cb);


                        // Subscribes to each item once; items from the previous source are
                        // unsubscribed above.
                        item.PropertyChanged -= OnEntityPropertyChanged;
                        item.PropertyChanged += OnEntityPropertyChanged;
                         
                    }
                }
            }
        }

        private void SetControlMaxHeight(double? val)
        {
            // Applied only after the template supplies scrollViewer; a value set earlier is
            // reapplied when the template is applied.
            if (val != null && scrollViewer != null && scrollViewer.MaxHeight != val.Value)
                scrollViewer.MaxHeight = val.Value;
        }

        /// <summary>
        /// Any property change, not only IsSelected, causes the copy. Boxes are matched by
        /// WeekNumber, and a change in IsChecked then runs CbObj_Checked or CbObj_Unchecked.
        /// </summary>
        private void OnEntityPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var info = sender as WeekItem;
            foreach (var item in mwp.Children)
            {
                if (item is CheckBox)
                    if (((item as CheckBox).Tag as WeekItem).WeekNumber == info.WeekNumber)
                    {
                        ((item as CheckBox).Tag as WeekItem).IsSelected = info.IsSelected;
                        ((item as CheckBox).Tag as WeekItem).IsThisWeek = info.IsThisWeek;
                        (item as CheckBox).IsChecked = info.IsSelected;
                        
                    }
            }
        }


        /// <summary>
        /// Unlike the weekday control, there is no select-all box to recompute here.
        /// </summary>
        private void CbObj_Unchecked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.Tag  != null)
            {
                (cb.Tag as WeekItem).IsSelected = false;
            }
        }

        private void CbObj_Checked(object sender, RoutedEventArgs e)
        {
            var cb = sender as CheckBox;
            if (cb != null && cb.Tag != null)
            {
                (cb.Tag as WeekItem).IsSelected = true;
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree: the first T with a matching Name, any T when name
        /// is empty, or null when none is found.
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
            // Setting ItemsSource to null runs OnItemsSourceChanged, which unsubscribes the old
            // items and, once the template is applied, clears the panel.
            if (this.ItemsSource != null) this.ItemsSource = null;
            if (this.mwp != null) mwp.Children.Clear();
        }
    }
}
