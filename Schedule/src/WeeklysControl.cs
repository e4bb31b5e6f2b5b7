/*
 * Stacks one WeekControl per WeeklyInfo of ItemsSource as rows of a Grid found under the
 * template's Border, ScrollViewer and Grid. Each row gets the week's display name, flags, icon,
 * ToKen and a context menu. Clicking a row sets SelectedItem, and the change callback marks the
 * row with the matching KeyId as selected, clears the others and raises OnSelectedChanged. The
 * copy and clear menu items record the week's KeyId in SelectWeekByRightclick before raising their
 * events. Rows and selection are applied only after the template is applied, and OnApplyTemplate
 * replays both.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RenbeZo.Models;
using Schedule.EventArgs;

namespace Schedule
{
    /// <summary>
    /// WeeksControl 全部课表的横向，用于显示第1周，第2周，第3周，第4周······
    /// 从Schedule控件分离出来，为了使课表更有条理性
    /// </summary>
    public class WeeklysControl : Control
    {
        #region [ 属性 ]
        /// 课表(第几周)数据源
        public static readonly DependencyProperty ItemsSourceProperty =
                              DependencyProperty.Register("ItemsSource", typeof(IEnumerable),
                              typeof(WeeklysControl),
                              new PropertyMetadata(OnItemsSourceChanged));

        /// 课表(第几周)卡片模板
        public static readonly DependencyProperty ItemTemplateProperty =
                              DependencyProperty.Register("ItemTemplate", typeof(ControlTemplate),
                              typeof(WeeklysControl));

        /// 滚动条滚动令牌
        public static readonly DependencyProperty ToKenProperty =
                              DependencyProperty.Register("ToKen", typeof(string), typeof(WeeklysControl));

        /// 选中的周
        public static readonly DependencyProperty SelectedItemProperty =
                             DependencyProperty.Register("SelectedItem", typeof(WeeklyInfo),
                              typeof(WeeklysControl), new PropertyMetadata(OnSelectedItemChanged));

        /// 右键选择的周，清除以后，要重新加载的周
        public static readonly DependencyProperty SelectWeekByRightclickProperty =
                            DependencyProperty.Register("SelectWeekByRightclick", typeof(int),
                             typeof(WeeklysControl));

        /// 课表(第几周)数据源
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// 课表(第几周)卡片模板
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

        /// 选中周
        public WeeklyInfo SelectedItem
        {
            get { return (WeeklyInfo)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// 右键选择的周，清除以后，要重新加载的周
        public int SelectWeekByRightclick
        {
            get { return (int)this.GetValue(SelectWeekByRightclickProperty); }
            set { this.SetValue(SelectWeekByRightclickProperty, value); }
        }

        /// 选中周时的回调
        public event EventHandler<WeeklySelectedChangedEventArgs> OnSelectedChanged;

        /// 单周复制时的回调
        public event EventHandler OnCopyByWeekClick;

        /// 单周清除时的回调
        public event EventHandler OnCleanByWeekClick;

        /// 清除所有周的时回调
        public event EventHandler OnCleanAllWeekClick;

        /// <summary>
        /// The rows live in this Grid; it is null until RegisterControl runs.
        /// </summary>
        private Grid mContainer;

        #endregion

        #region [ Construction ]

        /// 构造函数
        static WeeklysControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeeklysControl),
                           new FrameworkPropertyMetadata(typeof(WeeklysControl)));
        }

        #endregion

        #region [ Override Function ]
        /// 重载加载模板时
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // RegisterControl must run first, because SetItemsSource and SetSelectedItem skip row
            // work while mContainer is null.
            RegisterControl();
            SetItemsSource(ItemsSource);
            // With oldInfo null, the same-KeyId return never applies, so an attached
            // OnSelectedChanged handler is raised on every template application, even when
            // SelectedItem is null.
            SetSelectedItem(SelectedItem, null);
        }
        #endregion

        #region [ Inner Function ]


        /// 绑定控件
        private void RegisterControl()
        {
            // The template must hold a Border named weekDetails whose Child is a ScrollViewer with
            // a Grid as its Content.
            this.mContainer = (GetChildObject<Border>(this, "weekDetails").Child as ScrollViewer).Content as Grid;
        }

        /// 绑定数据源
        private void SetItemsSource(IEnumerable itemSource)
        {
            // A null source leaves the existing rows in place.
            if (itemSource == null || mContainer == null) return;
            mContainer.RowDefinitions.Clear();
            mContainer.Children.Clear();

            foreach (var item in itemSource)
            {
                mContainer.RowDefinitions.Add(new RowDefinition());

                var wc = new WeekControl();
                wc.Click += wc_Click;

                //绑定滚动条令牌
                wc.ToKen = ToKen;
                // Only activity weeks get a tooltip, and it shows the ActivityName.
                if (item is WeeklyInfo && (item as WeeklyInfo).IsActivity)
                {
                    wc.ToolTip = (item as WeeklyInfo).ActivityName;
                }
                wc.DataContext = item;
                // Every item is read as a WeeklyInfo from here on.
                wc.Text = (item as WeeklyInfo).DisplayName;
                wc.IsActivity = (item as WeeklyInfo).IsActivity;
                wc.IsExpire = (item as WeeklyInfo).IsExpire;
                wc.ActivityIco = (item as WeeklyInfo).ActivityIco;
                wc.IsCurrentWeek = (item as WeeklyInfo).IsCurrentWeek;
                // This starting value comes from the item's IsSelect; SetSelectedItem later
                // overrides it by KeyId whenever a selection is set.
                wc.IsSelected = (item as WeeklyInfo).IsSelect;
                // For example, IsSchedule true on the current week gives false, and the same holds
                // for an expired week.
                wc.IsSchedule = (item as WeeklyInfo).IsSchedule && !wc.IsExpire && !wc.IsCurrentWeek;
                wc.IsWeekCourse = (item as WeeklyInfo).IsWeekCourse;

                // Each row gets a 1-pixel bottom border; the last row has it removed after the
                // loop.
                wc.BorderThickness = new Thickness(0, 0, 0, 1);

                //添加右键菜单
                wc.ContextMenu = CreateContextMenu(item as WeeklyInfo);
                // The new row's index equals the row count minus one, so the fourth week goes into
                // row 3.
                Grid.SetRow(wc, mContainer.RowDefinitions.Count - 1);
                mContainer.Children.Add(wc);
            }
            // With no children, this return skips the last-row cast. Otherwise the final row ends
            // with no bottom border.
            if (mContainer.Children.Count == 0) return;
            (mContainer.Children[mContainer.Children.Count - 1] as WeekControl).BorderThickness =
                                                                                new Thickness(0);
        }

        /// 设置选中项
        private void SetSelectedItem(WeeklyInfo info, WeeklyInfo oldInfo)
        {
            //清除已选中项的范围
            if (this.mContainer != null && info != null)
            {
                // Rows are matched by KeyId rather than reference, so a separate WeeklyInfo with
                // the same KeyId still selects the row. A null info leaves every row's flag
                // unchanged.
                foreach (var item in mContainer.Children)
                {
                    if (item is WeekControl)
                    {
                        if (((item as WeekControl).DataContext as WeeklyInfo).KeyId == info.KeyId)
                        {
                            (item as WeekControl).IsSelected = true;
                        }
                        else
                        {
                            (item as WeekControl).IsSelected = false;
                        }
                    }
                }
            }

            if (info != null && oldInfo != null && info.KeyId == oldInfo.KeyId) return;
            if (OnSelectedChanged != null)
            {
                // The event carries the current SelectedItem property value, which is the same
                // object as info in both callers.
                OnSelectedChanged(this, new WeeklySelectedChangedEventArgs { SelectedItem = SelectedItem });
            }
        }

        /// <summary>
        /// Builds three items whose handlers capture this week. Their headers include KeyId; for
        /// KeyId 3, the first reads 复制第3周课表.
        /// </summary>
        private ContextMenu CreateContextMenu(WeeklyInfo week)
        {

            var contextMenu = new ContextMenu();
            var item = new MenuItem();

            item.Header = string.Format("复制第{0}周课表", week.KeyId);
            item.Click += (sender, e) =>
            {
                // The week is stored before the event is raised, so handlers read it from
                // SelectWeekByRightclick; the event is raised with null EventArgs.
                SelectWeekByRightclick = week.KeyId;
                if (this.OnCopyByWeekClick != null)
                {
                    this.OnCopyByWeekClick(this, null);
                }
            };
            // For activity weeks, copy is enabled only when IsActivitySchedule is true; for all
            // other weeks it is always enabled.
            item.IsEnabled = week.IsActivity ? week.IsActivitySchedule : true;
            contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = string.Format("清除第{0}周的课表", week.KeyId);
            item.Click += (sender, e) =>
            {
                SelectWeekByRightclick = week.KeyId;
                if (this.OnCleanByWeekClick != null)
                {
                    this.OnCleanByWeekClick(this, null);
                }
            };
            item.IsEnabled = true;
            contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = "清除所有周的课表";
            // This handler does not set SelectWeekByRightclick, so that property keeps whatever
            // week was stored before.
            item.Click += (sender, e) =>
            {
                if (this.OnCleanAllWeekClick != null)
                {
                    this.OnCleanAllWeekClick(this, null);
                }
            };
            contextMenu.Items.Add(item);
            return contextMenu;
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

        #endregion

        #region [ Event ]
        /// 单点击
        private void wc_Click(object sender, System.EventArgs e)
        {
            // The assignment goes through OnSelectedItemChanged, so clicking a week with the
            // current KeyId updates nothing and raises no event.
            SelectedItem = (sender as WeekControl).DataContext as WeeklyInfo;
        }

        /// 课表数据源改变
        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            var weektabControl = d as WeeklysControl;
            // A new source rebuilds the rows but does not reapply SelectedItem to them.
            weektabControl.SetItemsSource(e.NewValue as IEnumerable);
        }

        /// 选中的项改变
        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            // For example, if the old KeyId is 4 and a different instance with KeyId 4 is
            // assigned, the property holds the new instance, but the rows are not updated and no
            // event is raised.
            if (e.OldValue != null && e.NewValue != null && (e.NewValue as WeeklyInfo).KeyId == (e.OldValue as WeeklyInfo).KeyId) return;
            var weektabControl = d as WeeklysControl;
            weektabControl.SetSelectedItem(e.NewValue as WeeklyInfo, e.OldValue as WeeklyInfo);
        }

        #endregion
    }
}
