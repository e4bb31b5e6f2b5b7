/*
 * Builds a grid whose columns come from a week count: a title column, a column using the
 * all-checked templates, then one column per week numbered from 1. Columns are first built on
 * Loaded from the TotalWeek value at that moment. Later TotalWeek changes rebuild them. Changes
 * made before loading are skipped, since Loaded reads the current value anyway.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomControls
{
    public class LockDataGrid : DataGrid
    {
        /// <summary>
        /// Defaults to 1 week, and its change callback forwards the new value to SetGridClomn.
        /// </summary>
        public static DependencyProperty TotalWeekProperty = DependencyProperty.Register("TotalWeek", typeof(int), typeof(LockDataGrid), new FrameworkPropertyMetadata(1, new PropertyChangedCallback(OnTotalWeekChanged)));

        public static DependencyProperty CurrentWeekProperty = DependencyProperty.Register("CurrentWeek", typeof(int), typeof(LockDataGrid));

        /// <summary>
        /// Set by the first Loaded event, so later Loaded events don't rebuild and TotalWeek
        /// changes before then are skipped.
        /// </summary>
        private bool isLoad = false;

        private static void OnTotalWeekChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LockDataGrid lockDataGrid = d as LockDataGrid;
            if(lockDataGrid == null)
            {
                return;
            }
            lockDataGrid.SetGridClomn((int)e.NewValue);
        }

        public int TotalWeek
        {
            get
            {
                return (int)GetValue(TotalWeekProperty);
            }

            set
            {
                SetValue(TotalWeekProperty, value);
            }
        }

        public int CurrentWeek
        {
            get
            {
                return (int)GetValue(CurrentWeekProperty);
            }
            set
            {
                SetValue(CurrentWeekProperty, value);
            }
        }

        static LockDataGrid()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LockDataGrid), new FrameworkPropertyMetadata(typeof(LockDataGrid)));
        }

        public LockDataGrid()
        {
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender,RoutedEventArgs routedEventArgs)
        {
            if (isLoad)
            {
                return;
            }
            isLoad = true;
            int count = TotalWeek;
            SetClomns(count);
        }

        private void SetGridClomn(int count)
        {
            if (!isLoad)
            {
                return;
            }
            SetClomns(count);
        }

        private void SetClomns(int count)
        {
            // Clearing first makes each call a full rebuild rather than an append. For example,
            // TotalWeek = 3 gives five columns: title, all-checked, then headers 1, 2 and 3. A
            // count of zero or less leaves only the first two.
            this.Columns.Clear();
            DataGridTemplateColumn titleColumn = new DataGridTemplateColumn();
            // FindResource searches the element and application resources and throws when a key is
            // absent, so every template key used here must be reachable from this control.
            titleColumn.HeaderTemplate = (DataTemplate)this.FindResource("TitleColumnDataTemplate");
            titleColumn.CellTemplate = (DataTemplate)this.FindResource("TitleDataTemplate");
            this.Columns.Add(titleColumn);
            DataGridTemplateColumn weekColumn = new DataGridTemplateColumn();
            weekColumn.CellTemplate = (DataTemplate)this.FindResource("AllCheckedTemplate");
            weekColumn.HeaderTemplate = (DataTemplate)this.FindResource("HeaderColumnData");
            //将全选控件先添加至后台的Column集合中 
            this.Columns.Add(weekColumn);
            for (int i = 1; i <= count; i++)
            {
                DataGridTemplateColumn column = new DataGridTemplateColumn();
                // The header content is the integer week number, which becomes the data of the
                // week header template.
                column.Header = i;
                column.HeaderTemplate = (DataTemplate)this.FindResource("WeekColumnDataTamplate");
                column.CellTemplate = (DataTemplate)this.FindResource("WeekDataTemplate");
                //动态添加列 
                this.Columns.Add(column);
            }
        }
    }
}
