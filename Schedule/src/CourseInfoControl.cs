/*
 * Shows a timetable cell's course as a stack of text lines that is rebuilt from scratch whenever
 * any input changes. Every setter and both dependency properties call Refresh. Refresh reads the
 * Displays order, the two short flags, the course count and the reason text, and replaces Content
 * with a new StackPanel. Dispose clears bindings, the course and the content; CourseTooltip calls
 * it before discarding its children.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace Schedule
{
    /// <summary>
    /// 课表单元格的课程信息：按 Displays 逐行显示课程、教师、教室、班级；简写时只显示第一行
    /// </summary>
    public class CourseInfoControl : UserControl, IDisposable
    {
        /// <summary>
        /// Both registered properties share OnChanged, so changing either one rebuilds the whole
        /// panel.
        /// </summary>
        public static readonly DependencyProperty DisplaysProperty = DependencyProperty.Register(
            "Displays", typeof(IEnumerable<DisplayEnum>), typeof(CourseInfoControl), new PropertyMetadata(OnChanged));

        public static readonly DependencyProperty IsClashProperty = DependencyProperty.Register(
            "IsClash", typeof(bool), typeof(CourseInfoControl), new PropertyMetadata(OnChanged));

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CourseInfoControl).Refresh();
        }

        private CourseInfo mItemsSource;
        private bool mIsShortFor;
        /// <summary>
        /// Set only by SetText; either this or IsShortFor limits the course lines to one.
        /// </summary>
        private bool mIsShortText;
        private string mCourseCount;
        private string mNotReason;

        public IEnumerable<DisplayEnum> Displays
        {
            get { return (IEnumerable<DisplayEnum>)GetValue(DisplaysProperty); }
            set { SetValue(DisplaysProperty, value); }
        }

        public bool IsClash
        {
            get { return (bool)GetValue(IsClashProperty); }
            set { SetValue(IsClashProperty, value); }
        }

        public CourseInfo ItemsSource
        {
            get { return mItemsSource; }
            set { mItemsSource = value; Refresh(); }
        }

        public bool IsShortFor
        {
            get { return mIsShortFor; }
            set { mIsShortFor = value; Refresh(); }
        }

        /// 单元格课程数，大于1时显示
        public string CourseCount
        {
            get { return mCourseCount; }
            set { mCourseCount = value; Refresh(); }
        }

        public string NotReason
        {
            get { return mNotReason; }
            set { mNotReason = value; Refresh(); }
        }

        /// <summary>
        /// These plain properties take no part in Refresh and trigger no redraw.
        /// </summary>
        public int KnobRow { get; set; }
        public int KnobRowNumber { get; set; }
        public bool IsAdorner { get; set; }
        public bool IsRelationSchedule { get; set; }
        public bool IsNotSchedule { get; set; }

        /// <summary>
        /// 宽度不足时 isShort 为 true，只显示第一行
        /// </summary>
        public void SetText(bool isShort)
        {
            mIsShortText = isShort;
            Refresh();
        }

        private void Refresh()
        {
            var panel = new StackPanel();
            if (mItemsSource != null)
            {
                // With Displays unset, only the course name is shown. Lines follow the Displays
                // order, e.g. Teacher then Course puts the teacher first.
                foreach (var display in Displays ?? new[] { DisplayEnum.Course })
                {
                    string text = GetText(mItemsSource, display);
                    // Empty fields take no line, so in short mode the first non-empty field is the
                    // one shown.
                    if (string.IsNullOrEmpty(text)) continue;
                    panel.Children.Add(new TextBlock { Text = text, TextTrimming = TextTrimming.CharacterEllipsis });
                    // Stopping after the first added line gives exactly one line in short mode, or
                    // none when every field is empty.
                    if (mIsShortFor || mIsShortText) break;
                }
            }
            int count;
            // A missing or non-numeric count is ignored; "3" adds "(3)" aligned right, while "1"
            // adds nothing.
            if (int.TryParse(mCourseCount, out count) && count > 1)
            {
                panel.Children.Add(new TextBlock { Text = "(" + count + ")", HorizontalAlignment = HorizontalAlignment.Right });
            }
            if (!string.IsNullOrEmpty(mNotReason))
            {
                panel.Children.Add(new TextBlock { Text = mNotReason, TextWrapping = TextWrapping.Wrap });
            }
            // ClearValue rather than a fixed brush, so the styled or inherited foreground returns
            // once the clash ends.
            if (IsClash) Foreground = Brushes.Red;
            else ClearValue(ForegroundProperty);
            Content = panel;
        }

        private static string GetText(CourseInfo info, DisplayEnum display)
        {
            switch (display)
            {
                case DisplayEnum.Course: return info.CourseName;
                case DisplayEnum.Teacher: return info.TeacherName;
                case DisplayEnum.ClassRoom: return info.ClassRoomName;
                case DisplayEnum.Class: return info.AdminClassName;
            }
            // Any other DisplayEnum value yields null and so adds no line.
            return null;
        }

        public void Dispose()
        {
            // Releases the Displays and IsClash bindings before dropping the course and the panel.
            BindingOperations.ClearAllBindings(this);
            mItemsSource = null;
            Content = null;
        }
    }
}
