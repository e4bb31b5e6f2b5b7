/*
 * Builds a two-state toggle control whose look comes from a style keyed by its own type. When the
 * template is applied, the control searches its visual tree for a Border named "Container",
 * expects a Grid as that border's child, and looks up a button Border and a TextBlock inside that
 * grid. Each left-button release on the button flips the DerailStatus field. It then swaps which
 * grid column holds the text and which holds the 30-pixel button, and refreshes Text and
 * ButtonBorderThickness from the open or close values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Derail
{
    public class DerailControl : Control, IDisposable
    {
        /// <summary>
        /// Template part names: the template must use these exact names, or the lookups leave the
        /// fields null and no click handler is attached.
        /// </summary>
        private const string mContainerName = "Container";
        private const string mDerailButtonName = "DerailButton";
        private const string mTextBlockName = "tbText";
        private Border mContainer = null;
        private Border mDerailButton = null;
        private Grid mGrid = null;
        private TextBlock mTextBlock = null;
        /// <summary>
        /// These are registered without metadata, so until they are set the brush and strings are
        /// null and every Thickness is all zero.
        /// </summary>
        public static readonly DependencyProperty ButtonBrushProperty = DependencyProperty.Register("ButtonBrush", typeof(Brush), typeof(DerailControl));
        public static readonly DependencyProperty OpenTextProperty = DependencyProperty.Register("OpenText", typeof(string), typeof(DerailControl));
        public static readonly DependencyProperty CloseTextProperty = DependencyProperty.Register("CloseText", typeof(string), typeof(DerailControl));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(DerailControl));

        public static readonly DependencyProperty ButtonBorderThicknessProperty = DependencyProperty.Register("ButtonBorderThickness", typeof(Thickness), typeof(DerailControl));

        public static readonly DependencyProperty ButtonOpenThicknessProperty = DependencyProperty.Register("ButtonOpenThickness", typeof(Thickness), typeof(DerailControl));

        public static readonly DependencyProperty ButtonCloseThicknessProperty = DependencyProperty.Register("ButtonCloseThickness", typeof(Thickness), typeof(DerailControl));

        /// <summary>
        /// This is a plain field rather than a dependency property, so setting it from outside
        /// updates neither bindings nor the view until the template is applied again or the button
        /// is clicked. Its default is Open, the enum's first member.
        /// </summary>
        public DerailStatus DerailStatus;

        public Brush ButtonBrush
        {
            get
            {
                return (Brush)this.GetValue(ButtonBrushProperty);
            }
            set
            {
                this.SetValue(ButtonBrushProperty, value);
            }
        }

        public string OpenText
        {
            get
            {
                return (string)this.GetValue(OpenTextProperty);
            }
            set
            {
                this.SetValue(OpenTextProperty, value);
            }
        }

        public string CloseText
        {
            get
            {
                return (string)this.GetValue(CloseTextProperty);
            }
            set
            {
                this.SetValue(CloseTextProperty, value);
            }
        }

        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        public Thickness ButtonBorderThickness
        {
            get
            {
                return (Thickness)this.GetValue(ButtonBorderThicknessProperty);
            }
            set
            {
                this.SetValue(ButtonBorderThicknessProperty, value);
            }
        }
        public Thickness ButtonOpenThickness
        {
            get
            {
                return (Thickness)this.GetValue(ButtonOpenThicknessProperty);
            }
            set
            {
                this.SetValue(ButtonOpenThicknessProperty, value);
            }
        }
        public Thickness ButtonCloseThickness
        {
            get
            {
                return (Thickness)this.GetValue(ButtonCloseThicknessProperty);
            }
            set
            {
                this.SetValue(ButtonCloseThicknessProperty, value);
            }
        }
        /// <summary>
        /// Points the default style key at this type, so WPF takes the control's template from a
        /// style keyed by DerailControl.
        /// </summary>
        static DerailControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DerailControl), new FrameworkPropertyMetadata(typeof(DerailControl)));
        }

        /// <summary>
        /// The order matters: parts must be found before the handler is attached, and Init runs
        /// last so the shown text and border match the current DerailStatus.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            RegisterControl();
            RegisterEvent();

            Init();
        }

        private void RegisterEvent()
        {
            if (mDerailButton != null)
            {
                mDerailButton.MouseLeftButtonUp += new MouseButtonEventHandler(mDerailButton_MouseLeftButtonUp);
            }
        }

        private void UnRegisterEvent()
        {
            if (mDerailButton != null)
            {
                mDerailButton.MouseLeftButtonUp -= new MouseButtonEventHandler(mDerailButton_MouseLeftButtonUp);
                mDerailButton = null;
            }
        }

        /// <summary>
        /// Each step stops at the first missing part, so a template without the Container border,
        /// or without a Grid as its child, leaves the button and text block unresolved.
        /// </summary>
        private void RegisterControl()
        {
            mContainer = GetChildObject<Border>(this, mContainerName);
            if (mContainer == null) { return; }

            mGrid = mContainer.Child as Grid;
            if (mGrid == null) { return; }

            // These names are resolved through the grid's FindName rather than the visual search,
            // and an element of the wrong type becomes null through the as cast.
            mDerailButton = mGrid.FindName(mDerailButtonName) as Border;
            mTextBlock = mGrid.FindName(mTextBlockName) as TextBlock;
            
        }

        /// <summary>
        /// Any status other than Open takes the close text and close thickness.
        /// </summary>
        private void Init()
        {
            if (DerailStatus == DerailStatus.Open)
            {
                this.Text = this.OpenText;
                ButtonBorderThickness = ButtonOpenThickness;
            }
            else
            {
                this.Text = this.CloseText;
                ButtonBorderThickness = ButtonCloseThickness;
            }
        }

        /// <summary>
        /// This needs the grid to have at least two column definitions and the text block to have
        /// been found. Example: starting from Open, a click sets Close, column 0 becomes 30 pixels
        /// holding the button, and column 1 takes the rest of the width with the text.
        /// </summary>
        private void mDerailButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DerailStatus == DerailStatus.Open)
            {
                DerailStatus = DerailStatus.Close;
                this.mGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                this.mGrid.ColumnDefinitions[0].Width = new GridLength(30);
                Grid.SetColumn(mTextBlock, 1);
                Grid.SetColumn(mDerailButton, 0);
            }
            else
            {
                DerailStatus = DerailStatus.Open;
                this.mGrid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                this.mGrid.ColumnDefinitions[1].Width = new GridLength(30);
                Grid.SetColumn(mTextBlock, 0);
                Grid.SetColumn(mDerailButton, 1);

            }
            // Runs after the status change so that Text and the border thickness show the new
            // state.
            Init();
        }

        /// <summary>
        /// 找出指定類別的控件
        /// </summary>
        public T GetChildObject<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            // Depth-first search: each child is tested before its own subtree, so the first match
            // in visual order wins, and a null or empty name matches the first element of type T.
            // The starting object itself is never tested.
            DependencyObject child = null;
            T grandChild = null;

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    {

                        T tmp = (T)child;
                        if (tmp.Name == name || string.IsNullOrEmpty(name))
                        {
                            return (T)child;
                        }
                    }

                }

                // A child that does not match, including a T with another name, is searched
                // recursively; null is returned only when no descendant matches.
                grandChild = this.GetChildObject<T>(child, name);

                if (grandChild != null)
                    return grandChild;
            }
            return null;

        }

        /// <summary>
        /// UnRegisterEvent also clears mDerailButton, so a later OnApplyTemplate has to find the
        /// button again.
        /// </summary>
        public void Dispose()
        {
            UnRegisterEvent();
            mContainer = null;
            
        }
    }

    public enum DerailStatus
    {
        Open,
        Close
    }
}
