/*
 * A week card drawn entirely by the template from its type's default style, whose look follows the
 * text, icon and state flags below. The flags only feed that template; nothing in this class reads
 * them. A left-button release raises Click so the owning control can react.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Schedule
{
    /// <summary>
    /// WeeklysControl 中的一个周卡片（第几周），由样式模板按下列状态绘制，单击时触发 Click
    /// </summary>
    public class WeekControl : Control
    {
        /// <summary>
        /// Registered without metadata, so Text and ActivityIco default to null and the flags to
        /// false, and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty TextProperty = Register("Text", typeof(string));
        public static readonly DependencyProperty ActivityIcoProperty = Register("ActivityIco", typeof(string));
        public static readonly DependencyProperty IsSelectedProperty = Register("IsSelected", typeof(bool));
        public static readonly DependencyProperty IsActivityProperty = Register("IsActivity", typeof(bool));
        public static readonly DependencyProperty IsExpireProperty = Register("IsExpire", typeof(bool));
        public static readonly DependencyProperty IsCurrentWeekProperty = Register("IsCurrentWeek", typeof(bool));
        public static readonly DependencyProperty IsScheduleProperty = Register("IsSchedule", typeof(bool));
        public static readonly DependencyProperty IsWeekCourseProperty = Register("IsWeekCourse", typeof(bool));

        /// <summary>
        /// Shared helper that registers every property with WeekControl as its owner type.
        /// </summary>
        private static DependencyProperty Register(string name, Type type)
        {
            return DependencyProperty.Register(name, type, typeof(WeekControl));
        }

        static WeekControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WeekControl), new FrameworkPropertyMetadata(typeof(WeekControl)));
        }

        /// 单击
        public event EventHandler Click;

        /// 滚动条滚动令牌
        public string ToKen { get; set; }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string ActivityIco
        {
            get { return (string)GetValue(ActivityIcoProperty); }
            set { SetValue(ActivityIcoProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsActivity
        {
            get { return (bool)GetValue(IsActivityProperty); }
            set { SetValue(IsActivityProperty, value); }
        }

        public bool IsExpire
        {
            get { return (bool)GetValue(IsExpireProperty); }
            set { SetValue(IsExpireProperty, value); }
        }

        public bool IsCurrentWeek
        {
            get { return (bool)GetValue(IsCurrentWeekProperty); }
            set { SetValue(IsCurrentWeekProperty, value); }
        }

        public bool IsSchedule
        {
            get { return (bool)GetValue(IsScheduleProperty); }
            set { SetValue(IsScheduleProperty, value); }
        }

        public bool IsWeekCourse
        {
            get { return (bool)GetValue(IsWeekCourseProperty); }
            set { SetValue(IsWeekCourseProperty, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The base handler runs first; Click then fires on any left-button release over the
            // card, with the mouse arguments passed as the event data.
            base.OnMouseLeftButtonUp(e);
            if (Click != null) Click(this, e);
        }
    }
}
