/*
 * Extends TextBox with a watermark shown while the text is empty, search and clear images from its
 * template, and a bubbling SearchChanged event raised half a second after a trigger. A one-shot
 * thread-pool timer handles the delay. Each trigger calls Change(500, Infinite), which restarts
 * the countdown, and the callback hops back to the UI thread through the Dispatcher before raising
 * the event. When DisableAutoComplete is false, every text change is a trigger, so fast typing
 * yields a single event. When it is true, only the Return key and the image clicks trigger.
 * Template parts are fetched in OnApplyTemplate, with placeholders used for missing ones.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CustomControls
{
    /// <summary>
    /// 带水印和搜索图标的TextBox
    /// 根据搜索文本的改变触发搜索命令
    /// </summary>
    [TemplatePart(Name = WateMarkTextBlockName, Type = typeof(TextBlock))]
    public class WateMarkSearchTextBox : TextBox
    {

        /// <summary>
        /// 模板中的组件的名称
        /// </summary>
        private const string WateMarkTextBlockName = "PART_WateMarkTextBlock";

        /// <summary>
        /// 图片搜索组件
        /// </summary>
        private const string mImageSearchName = "imgSearch";
        /// <summary>
        /// 图片删除组件
        /// </summary>
        private const string mImageSearchDelName = "imgSearchDel";



        public static DependencyProperty WateMarkProperty = DependencyProperty.Register("WateMark", typeof(string), typeof(WateMarkSearchTextBox), new FrameworkPropertyMetadata("水印", new PropertyChangedCallback(OnWateMarkChanged)));

        public static DependencyProperty DisableAutoCompleteProperty = DependencyProperty.Register("DisableAutoComplete", typeof(bool), typeof(WateMarkSearchTextBox));

        /// <summary>
        /// Defaults to true to match the empty initial text, and OnTextChanged keeps it in step
        /// with Text afterwards.
        /// </summary>
        public static DependencyProperty IsNullOrEmptyProperty = DependencyProperty.Register("IsNullOrEmpty", typeof(bool), typeof(WateMarkSearchTextBox), new PropertyMetadata(true));

         
        /// <summary>
        /// Null until OnApplyTemplate runs, which is why the handlers check it before use.
        /// </summary>
        private TextBlock wateMarkBlock;

        private Image mImageSearch;
        private Image mImageSearchDel;

        /// <summary>
        /// 定时器
        /// </summary>
        private Timer timer;


        /// <summary>
        /// 注册路由事件
        /// </summary>
        public static readonly RoutedEvent SearchChangedEvent =
            EventManager.RegisterRoutedEvent("SearchChanged", RoutingStrategy.Bubble,
                                             typeof(RoutedEventHandler), typeof(WateMarkSearchTextBox));


        /// <summary>
        /// 处理水印文本变化
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnWateMarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WateMarkSearchTextBox waterBox = d as WateMarkSearchTextBox;
            if (waterBox == null)
            {
                return;
            }
            // Before the template is applied there is no block yet, so OnApplyTemplate copies
            // WateMark over at that point.
            if (waterBox.wateMarkBlock != null)
            {
                waterBox.wateMarkBlock.Text = (string)e.NewValue;
            }
        }

        public string WateMark
        {
            get
            {
                return (string)GetValue(WateMarkProperty);
            }
            set
            {
                SetValue(WateMarkProperty, value);
            }
        }

        public bool DisableAutoComplete
        {
            get
            {
                return (bool)GetValue(DisableAutoCompleteProperty);
            }
            set
            {
                SetValue(DisableAutoCompleteProperty, value);
            }
        }

        public bool IsNullOrEmpty
        {
            get
            {
                return (bool)GetValue(IsNullOrEmptyProperty);
            }
            set
            {
                SetValue(IsNullOrEmptyProperty, value);
            }
        }


        public event RoutedEventHandler SearchChanged
        {
            add
            {
                AddHandler(SearchChangedEvent, value);
            }
            remove
            {
                RemoveHandler(SearchChangedEvent, value);
            }
        }

        static WateMarkSearchTextBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(WateMarkSearchTextBox), new FrameworkPropertyMetadata(typeof(WateMarkSearchTextBox)));
        }

        public WateMarkSearchTextBox():base()
        {
            this.TextChanged += OnTextChanged;
            this.KeyUp += WateMarkSearchTextBox_KeyUp;
            TimerCallback tc = new TimerCallback(KeepAliveTick);
            // Created stopped, with both due time and period infinite, so nothing fires until a
            // trigger calls Change.
            timer = new Timer(tc, null, Timeout.Infinite, Timeout.Infinite);
        }

        private void WateMarkSearchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // In auto-search mode Return does nothing here, because text changes already schedule
            // the search.
            if(e.Key == Key.Return && DisableAutoComplete)
            {
                if (timer != null && DisableAutoComplete)
                {
                    timer.Change(500, Timeout.Infinite); //0.5秒后执行
                }
            }
        }      

        private void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            // Each call moves the due time to 500 ms from now. Typing 'a' then 'b' 200 ms apart
            // fires once, 700 ms after 'a'.
            if (timer!=null && !DisableAutoComplete)
            {
                timer.Change(500, Timeout.Infinite); //0.5秒后执行
            }
            if (string.IsNullOrEmpty(this.Text))
            {
                IsNullOrEmpty = true;
                if (this.wateMarkBlock != null)
                {
                    // A default Visibility is Visible, the enum's zero value, so the watermark
                    // shows again when the text is emptied.
                    this.wateMarkBlock.Visibility = new Visibility();
                }
            }
            else
            {
                IsNullOrEmpty = false;
                if (this.wateMarkBlock != null)
                {
                    this.wateMarkBlock.Visibility = Visibility.Hidden;
                }
            }
        }

        private void KeepAliveTick(object state)
        {
            // The timer callback runs on a thread-pool thread, while routed events must be raised
            // on the control's UI thread, hence BeginInvoke.
            this.Dispatcher.BeginInvoke(new Action(OnNormalButtonClick),null);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.wateMarkBlock = this.GetTemplateChild<TextBlock>(WateMarkTextBlockName);
            this.mImageSearch = this.GetTemplateChild<Image>(mImageSearchName);
            this.mImageSearchDel = this.GetTemplateChild<Image>(mImageSearchDelName);
            if (this.mImageSearch != null)
            {
                this.mImageSearch.PreviewMouseLeftButtonUp += mImageSearch_PreviewMouseLeftButtonUp;
            }

            if (this.mImageSearchDel != null)
            {
                this.mImageSearchDel.PreviewMouseLeftButtonUp += mImageSearchDel_PreviewMouseLeftButtonUp;
            }

            // wateMarkBlock is not null here, because GetTemplateChild substitutes a new TextBlock
            // when the part is missing.
            wateMarkBlock.Text = WateMark;
        }

        void mImageSearchDel_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.wateMarkBlock!=null)
            {
                // Clearing Text fires OnTextChanged, which shows the watermark and, in auto mode,
                // already schedules the search. The explicit Change below covers manual mode.
                this.Text = string.Empty;
                if (timer != null && DisableAutoComplete)
                {
                    timer.Change(500, Timeout.Infinite); //0.5秒后执行
                }
            }
        }

        void mImageSearch_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (timer != null && DisableAutoComplete)
            {
                timer.Change(500, Timeout.Infinite); //0.5秒后执行
            }
        }

        private void OnNormalButtonClick()
        {
            // Raised on this control and bubbling upward, so ancestor elements can also handle
            // SearchChanged.
            this.RaiseEvent(new RoutedEventArgs(WateMarkSearchTextBox.SearchChangedEvent));
        }

        /// <summary>
        /// 查找模板ChildName的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="childName">模板元素名称</param>
        /// <returns></returns>
        private T GetTemplateChild<T>(string childName) where T: FrameworkElement, new()
        {
            // When the name is not found in the template, a newly constructed, unattached T is
            // returned, so callers never get null. Changes made to such a placeholder do not
            // appear on screen.
            T child = this.Template.FindName(childName, this) as T;
            if (child == null)
            {
                child = new T();
            }
            return child;
        }

    }
}
