/*
 * Lays out one column per item of ItemsSource in a Grid taken from the template. Each column holds
 * a WeekDetailItem that uses ItemTemplate and has the item as its DataContext. In normal mode the
 * Grid sits in a ScrollViewer, and the control listens on the MVVM Light Messenger, under keys
 * prefixed by ToKen, for a horizontal offset and a margin value. When IsRelationSchedule is true,
 * the ScrollViewer is swapped for a bare Grid, columns get a smaller minimum width, and each item
 * resize sends 50 or 30 under ToKen + "ChangedSize". Columns are built only after the template is
 * applied; messenger registration happens only when ToKen changes.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Schedule
{
    /// <summary>
    /// 周的课表详情控件
    /// </summary>
    public class WeekDetailsControl : Control
    {
        #region [ 属性 ]
        /// 课表数据源
        public static readonly DependencyProperty ItemsSourceProperty =
                              DependencyProperty.Register("ItemsSource", typeof(IEnumerable),
                              typeof(WeekDetailsControl),
                              new PropertyMetadata(OnItemsSourceChanged));

        /// 课表卡片模板
        public static readonly DependencyProperty ItemTemplateProperty =
                              DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate),
                              typeof(WeekDetailsControl));

        /// 滚动条滚动令牌
        public static readonly DependencyProperty ToKenProperty =
                              DependencyProperty.Register("ToKen", typeof(string), typeof(WeekDetailsControl),
                              new PropertyMetadata(ToKenChanged));

        /// <summary>
        /// This property has no change callback. RegisterControl reads it when the template is
        /// applied, and RegisterMessenger reads it when ToKen changes, so it must be set before
        /// both.
        /// </summary>
        public static readonly DependencyProperty IsRelationScheduleProperty =
                              DependencyProperty.Register("IsRelationSchedule", typeof(bool), typeof(WeekDetailsControl));

        /// 课表数据源
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// 课表卡片模板
        public ControlTemplate ItemTemplate
        {
            get { return (ControlTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// 滚动条滚动令牌
        public string ToKen
        {
            get { return (string)GetValue(ToKenProperty); }
            set { SetValue(ToKenProperty, value); }
        }

        public bool IsRelationSchedule
        {
            get { return (bool)GetValue(IsRelationScheduleProperty); }
            set { SetValue(IsRelationScheduleProperty, value); }
        }

        /// <summary>
        /// This Grid holds the columns. In relation mode it is a new Grid that replaces the
        /// ScrollViewer, and mScrollViewer is then null.
        /// </summary>
        private Grid mContainer;
        private ScrollViewer mScrollViewer;
        #endregion

        #region [ Construction ]

        /// 构造函数
        static WeekDetailsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeekDetailsControl),
                               new FrameworkPropertyMetadata(typeof(WeekDetailsControl)));
        }

        #endregion

        #region [ Override Function ]

        /// 重载加载模板时
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // RegisterControl must run first, because SetItemsSource returns early while
            // mContainer is null.
            RegisterControl();
            SetItemsSource(ItemsSource);
        }

        #endregion

        #region [ Inner Function ]

        /// 绑定控件
        private void RegisterControl()
        {
            // The template must hold a Border named weekDetails whose Child is a ScrollViewer with
            // a Grid as its Content.
            mScrollViewer = GetChildObject<Border>(this, "weekDetails").Child as ScrollViewer;
            mContainer = mScrollViewer.Content as Grid;
            if (IsRelationSchedule)
            {
                // With mScrollViewer null, the HorizontalOffset handler does nothing for this
                // control.
                mScrollViewer = null;
                mContainer = new Grid { Margin = new Thickness(0) };
                GetChildObject<Border>(this, "weekDetails").Child = mContainer;
            }
        }

        private void RegisterMessenger()
        {
            // In relation mode this returns before Unregister, so any registrations made under an
            // earlier ToKen stay in place.
            if (IsRelationSchedule) return;
            // Removes every registration of this recipient, so a new ToKen does not leave
            // listeners on the old keys.
            Messenger.Default.Unregister(this);
            //滚动条滚动
            Messenger.Default.Register<double>(this, ToKen + "HorizontalOffset", o =>
                {
                    if (mScrollViewer != null)
                        mScrollViewer.ScrollToHorizontalOffset(o);
                });
            //根据纵向滚动条的值来设置Margin的右边距
            Messenger.Default.Register<double>(this, ToKen + "WeekDetailsMargin", o =>
                {
                    if (mContainer == null) return;
                    // Zero gives no margin, and any other value gives a right margin of 8. For
                    // example, 17 yields Thickness(0,0,8,0).
                    mContainer.Margin = o == 0 ? new Thickness(0) : new Thickness(0, 0, 8, 0);
                });
        }

        /// 绑定数据源
        private void SetItemsSource(IEnumerable itemSource)
        {
            // A null source does not clear the grid; the previous columns stay.
            if (itemSource == null || mContainer == null) return;
            // Columns and children are rebuilt from scratch on each call.
            mContainer.ColumnDefinitions.Clear();
            mContainer.Children.Clear();

            foreach (var item in itemSource)
            {
                var colDef = new ColumnDefinition();
                // The minimum width is 30 in relation mode and 85 otherwise.
                if (IsRelationSchedule) colDef.MinWidth = 30;
                else colDef.MinWidth = 85;
                mContainer.ColumnDefinitions.Add(colDef);

                var wdc = new WeekDetailItem();
                wdc.SizeChanged += WeekDetailControl_SizeChanged;
                wdc.Template = ItemTemplate;
                wdc.DataContext = item;
                // The item just added goes into the last column, so the third item lands in column
                // 2.
                Grid.SetColumn(wdc, mContainer.ColumnDefinitions.Count - 1);
                mContainer.Children.Add(wdc);
            }
        }

        private void WeekDetailControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resize messages are sent only in relation mode, once per item resize. For example,
            // width 62 sends 50, and width 40 sends 30.
            if (IsRelationSchedule)
            {
                var obj = sender as WeekDetailItem;
                if (obj.ActualWidth >= 50)
                {
                    Messenger.Default.Send<double>(50, ToKen + "ChangedSize");
                }
                else
                {
                    Messenger.Default.Send<double>(30, ToKen + "ChangedSize");
                }
            }
        }

        /// <summary>
        /// Same depth-first search as in the other controls: the first T with a matching Name, any
        /// T when name is empty, or null.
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

        #endregion

        #region [ Event ]

        /// 课表数据源改变
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison; the rebuild needs the template, and a source set earlier is
            // applied in OnApplyTemplate.
            if (e.NewValue == e.OldValue) return;
            var weekDetails=d as WeekDetailsControl;
            weekDetails.SetItemsSource(e.NewValue as IEnumerable);
        }

        /// 滚动条滚动令牌改变
        private static void ToKenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue==e.NewValue) return;
            var weekDetail = d as WeekDetailsControl;
            // This is the only caller of RegisterMessenger, so a control whose ToKen is never set
            // receives no messages.
            weekDetail.RegisterMessenger();
        }

        #endregion
    }
}
