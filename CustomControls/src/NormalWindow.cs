/*
 * Turns a WPF window into a custom-chromed window whose template supplies the border, title bar
 * and the maximize, minimize and close buttons. The constructor caps the size and hooks Loaded. At
 * load the named template parts are found and RegisterEvent wires them, reading CanMax, CanMin,
 * CanClose, IsHideTitleBar and IsCloseEnable once. SizeChanged swaps the max button style and
 * border spacing between normal and maximized. Closing or the close button calls Dispose, which
 * unhooks and clears the parts. WndProc maps WM_NCHITTEST positions to region values for resizing
 * and dragging.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Application = System.Windows.Application;

namespace CustomControls
{
    public class NormalWindow : Window
    {
        /// <summary>
        /// CORNER_WIDTH and MARGIN_WIDTH are device-independent distances that WndProc measures
        /// from the window's Left, Top, right and bottom edges.
        /// </summary>
        private const Int32 WM_NCHITTEST = 0x84;
        private const Int32 CORNER_WIDTH = 3;
        private const Int32 MARGIN_WIDTH = 4;
        /// <summary>
        /// Read only once, in RegisterEvent at Loaded, so it must be set before the window loads;
        /// later changes do not hide or show the title bar.
        /// </summary>
        private bool isHideTitleBar;
        public bool IsHideTitleBar
        {
            get { return isHideTitleBar; }
            set { isHideTitleBar = value; }
        }

        /// <summary>
        /// The metadata gives no default, so the default is false for bool; RegisterEvent therefore
        /// copies the value to the close button only when it has been set explicitly, leaving the
        /// button enabled otherwise.
        /// </summary>
        public static DependencyProperty IsCloseEnableProperty = DependencyProperty.Register("IsCloseEnable", typeof(bool), typeof(NormalWindow), new FrameworkPropertyMetadata(OnCloseEnableChanged));

        private readonly ResourceDictionary mWindowResouce = new ResourceDictionary();

        private Border mFussWindowBorder;
        private Button mMaxButton;
        private Button mMinButton;
        private Button mCloseButton;
        private Border mTitleBar;

        /// <summary>
        /// Reused by every hit test; each WM_NCHITTEST overwrites both coordinates before they are
        /// read.
        /// </summary>
        private Point mMousePoint = new Point();

        /// <summary>
        /// 描述是否可以最大化
        /// </summary>
        private bool mCanMax = true;

        /// <summary>
        /// 描述是否可以最小化
        /// </summary>
        private bool mCanMin = true;

        /// <summary>
        /// 描述是否可以关闭
        /// </summary>
        private bool mCanClose = true;

        /// <summary>
        /// Description：此属性描述是否iguie窗体右上角的最大化按钮
        /// </summary>
        public bool CanMax
        {
            // Like CanMin and CanClose, this plain field is read only in RegisterEvent, so a
            // change after Loaded does not update the buttons or the window style.
            get { return mCanMax; }
            set { mCanMax = value; }
        }

        /// <summary>
        /// Description：此属性描述是否iguie窗体右上角的最小化按钮
        /// </summary>
        public bool CanMin
        {
            get { return mCanMin; }
            set { mCanMin = value; }
        }

        /// <summary>
        /// Description：此属性描述是否iguie窗体右上角的关闭按钮
        /// </summary>
        public bool CanClose
        {
            get { return mCanClose; }
            set { mCanClose = value; }
        }

        #region DLL Import
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        public static extern int GetWindowLong(IntPtr hwnd, int nIndex);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        public static extern int SetWindowLong(IntPtr hMenu, int nIndex, int dwNewLong);

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, int uFlags);
        #endregion

        /// <summary>
        /// 描述是否允许窗口关闭的属性
        /// </summary>
        public bool IsCloseEnable
        {
            get { return (bool)GetValue(IsCloseEnableProperty); }
            set { SetValue(IsCloseEnableProperty, value); }
        }

        /// <summary>
        /// IsCloseEnable属性变化时的回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnCloseEnableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wb = d as NormalWindow;
            // Before the template parts are found the button is still null. The value is stored
            // anyway and RegisterEvent applies it to the button once the parts are found.
            if (wb.mCloseButton != null)
            {
                wb.mCloseButton.IsEnabled = (bool)e.NewValue;
            }
        }

        public NormalWindow()
        {
            // Caps the size to the primary screen's maximized area as read at construction, so
            // maximizing does not exceed it.
            MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight;
            Loaded += OnLoaded;
        }

        static NormalWindow()
        {
            // Points the default style key at this type, so the theme style that supplies the
            // template with the named parts is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NormalWindow), new FrameworkPropertyMetadata(typeof(NormalWindow)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // FindName returns null for a missing part, and every later use null-checks it except
            // the max button in WindowBase_SizeChanged; a part of another type makes the cast
            // throw.
            mFussWindowBorder = (Border)Template.FindName("FussWindowBorder", this);
            mTitleBar = (Border)Template.FindName("TitleBar", this);
            mMaxButton = (Button)Template.FindName("MaxButton", this);
            mMinButton = (Button)Template.FindName("MiniButton", this);
            mCloseButton = (Button)Template.FindName("CloseButton", this);
            RegisterEvent();
        }

        /// <summary>
        /// 是否禁用窗体的最大化
        /// </summary>
        /// <param name="isDisable">是否禁用</param>
        private void DisableMaxmizebox(bool isDisable)
        {
            // GWL_STYLE selects the style word; clearing or setting the maximize-box bit changes
            // only that flag.
            const int gwlStyle = -16;
            const int wsMaxmizeBox = 0x00010000;
            const int swpNoSize = 0x0001;
            const int swpNoMove = 0x0002;
            const int swpFrameChanged = 0x0020;

            IntPtr hWnd = new WindowInteropHelper(this).Handle;
            int lStyle = GetWindowLong(hWnd, gwlStyle);

            if (isDisable)
            {
                lStyle &= ~wsMaxmizeBox;
            }
            else
            {
                lStyle |= wsMaxmizeBox;
            }

            // The new style is written back, and SetWindowPos with no-size, no-move and
            // frame-changed makes the frame be recalculated without moving or resizing the window.
            // The handle exists here because this runs from Loaded.
            SetWindowLong(hWnd, gwlStyle, lStyle);
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, swpNoSize | swpNoMove | swpFrameChanged);
        }

        /// <summary>
        /// Description：注册事件
        /// </summary>
        private void RegisterEvent()
        {
            // SizeChanged is hooked before any part check, so it fires even when the template has
            // no parts.
            SizeChanged += WindowBase_SizeChanged;

            if (mMaxButton != null)
            {
                mMaxButton.Visibility = (CanMax) ? Visibility.Visible : Visibility.Collapsed;
                if (CanMax)
                {
                    // The click handler is hooked only when maximizing is allowed; a hidden button
                    // gets no handler.
                    mMaxButton.Click += mMaxButton_Click;
                }
            }

            if (!CanMax)
            {
                // Runs whether or not a max button exists, so the system maximize is removed as
                // well as the button.
                DisableMaxmizebox(true);
            }

            if (mTitleBar != null)
            {
                mTitleBar.MouseLeftButtonDown += mTitleBar_MouseLeftButtonDown;
                mTitleBar.Visibility = IsHideTitleBar ? Visibility.Collapsed : Visibility.Visible;
            }

            if (mMinButton != null)
            {
                mMinButton.Visibility = (CanMin) ? Visibility.Visible : Visibility.Collapsed;
                // Unlike the max button, the click handler is hooked even when the button is
                // collapsed.
                mMinButton.Click += mMinButton_Click;
            }

            if (mCloseButton != null)
            {
                mCloseButton.Visibility = (CanClose) ? Visibility.Visible : Visibility.Collapsed;
                if (DependencyPropertyHelper.GetValueSource(this, IsCloseEnableProperty).BaseValueSource != BaseValueSource.Default)
                {
                    mCloseButton.IsEnabled = IsCloseEnable;
                }
                mCloseButton.Click += mCloseButton_Click;
            }

            // Closed calls Dispose, so the handlers hooked above are removed once the window
            // closes.
            Closed += WindowBasicControl_Closed;
        }

        private void mTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click toggles the state only when CanMax is true; DragMove still runs
            // afterwards in both cases, as this handler only sees a pressed left button.
            if (e.ClickCount == 2 && CanMax)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            }
            DragMove();
        }

        private void mMaxButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Normal, including Minimized, goes back to Normal.
            WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
        }

        private void WindowBase_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                // Styles come from application resources, so a missing key leaves the button with
                // a null style. The 12-unit margin around the border appears only in the normal
                // state.
                mMaxButton.Style = (Style)Application.Current.Resources["Button_Windows_Max"];
                if (mFussWindowBorder != null)
                {
                    mFussWindowBorder.Margin = new Thickness(12);
                    mFussWindowBorder.Padding = new Thickness(0);
                }
            }
            else
            {
                // The else branch also covers Minimized, but the state check keeps minimizing from
                // changing anything. The style comparison skips repeated SizeChanged events while
                // already maximized.
                if (mMaxButton.Style != (Style)Application.Current.Resources["Button_Windows_Restore"]
                    && WindowState == WindowState.Maximized)
                {
                    mMaxButton.Style = (Style)Application.Current.Resources["Button_Windows_Restore"];
                    if (mFussWindowBorder != null)
                    {
                        mFussWindowBorder.Margin = new Thickness(0);
                        // When maximized the border loses its margin and gets 8 units of padding.
                        mFussWindowBorder.Padding = new Thickness(8);
                    }
                }
            }
        }

        private void mMinButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #region Events
        /// <summary>
        /// Description：关闭按钮事件
        /// </summary>
        public event EventHandler<EventArgs> ClosingEvent;

        private void mCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // With a subscriber the button does not close the window; the subscriber decides,
            // receiving the click's RoutedEventArgs as plain EventArgs.
            if (ClosingEvent != null)
            {
                ClosingEvent(this, e);
            }
            else
            {
                // Close raises Closed, which already calls Dispose, so Dispose runs twice. That is
                // harmless because UnloadEvent null-checks each part and clears it after
                // unhooking. When the close is cancelled the window stays open and keeps its
                // handlers.
                Close();
                if (!IsVisible)
                {
                    Dispose();
                }
            }
        }

        private void WindowBasicControl_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion

        #region Region
        /// <summary>
        /// Only unhooks handlers and clears the part fields; it does not close the window, and the
        /// Closed handler stays attached.
        /// </summary>
        public virtual void Dispose()
        {
            UnloadEvent();
        }

        private void UnloadEvent()
        {
            // Removing an absent handler does nothing, so repeat calls are harmless.
            SizeChanged -= WindowBase_SizeChanged;

            if (mTitleBar != null)
            {
                mTitleBar.MouseLeftButtonDown -= mTitleBar_MouseLeftButtonDown;
                mTitleBar = null;
            }

            if (mMaxButton != null)
            {
                mMaxButton.Click -= mMaxButton_Click;
                mMaxButton = null;
            }

            if (mMinButton != null)
            {
                mMinButton.Click -= mMinButton_Click;
                mMinButton = null;
            }

            if (mCloseButton != null)
            {
                mCloseButton.Click -= mCloseButton_Click;
                mCloseButton = null;
            }
        }
        #endregion

        #region Override Method
        /// <summary>
        /// Every message other than WM_NCHITTEST returns zero and leaves handled untouched.
        /// </summary>
        protected virtual IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_NCHITTEST:
                    // lParam packs the cursor position in screen coordinates, low 16 bits X and
                    // high 16 bits Y, each a signed value. The position is converted from device
                    // pixels to device-independent units before comparing against Left and Top.
                    mMousePoint.X = (short)(lParam.ToInt64() & 0xffff);
                    // The short casts keep negative coordinates, as on monitors left of or above
                    // the primary screen.
                    mMousePoint.Y = (short)((lParam.ToInt64() >> 16) & 0xffff);
                    var source = PresentationSource.FromVisual(this);
                    if (source != null && source.CompositionTarget != null)
                    {
                        mMousePoint = source.CompositionTarget.TransformFromDevice.Transform(mMousePoint);
                    }
                    // Every hit test is marked handled, so the result always comes from the checks
                    // below.
                    handled = true;

                    // In the normal state corners are tried first, then edges, then the caption
                    // strip. The first match in this order wins.
                    if (WindowState == WindowState.Normal)
                    {
                        // Corners need both distances within 3 units. Example: Left 100, Top 50,
                        // point (102, 52) gives 2 and 2, returning 13.
                        if ((mMousePoint.Y - Top) <= CORNER_WIDTH && (mMousePoint.X - Left) <= CORNER_WIDTH)
                        {
                            return new IntPtr(13);
                        }
                        else if ((ActualHeight + Top) - mMousePoint.Y <= CORNER_WIDTH && mMousePoint.X - Left <= CORNER_WIDTH)
                        {
                            return new IntPtr(16);
                        }
                        else if ((mMousePoint.Y - Top <= CORNER_WIDTH) && ((ActualWidth + (Left - mMousePoint.X)) <= CORNER_WIDTH))
                        {
                            return new IntPtr(14);
                        }
                        else if (((ActualWidth + Left) - mMousePoint.X) <= CORNER_WIDTH && ((ActualHeight + Top) - mMousePoint.Y) <= CORNER_WIDTH)
                        {
                            return new IntPtr(17);
                        }
                        else if ((mMousePoint.X - (Left + MARGIN_WIDTH)) <= MARGIN_WIDTH)
                        {
                            return new IntPtr(10);
                        }
                        else if (((ActualWidth + Left) - MARGIN_WIDTH - mMousePoint.X) <= MARGIN_WIDTH)
                        {
                            return new IntPtr(11);
                        }
                        else if ((mMousePoint.Y - (Top + MARGIN_WIDTH)) <= MARGIN_WIDTH)
                        {
                            return new IntPtr(12);
                        }
                        else if (((ActualHeight + Top) - MARGIN_WIDTH - mMousePoint.Y) <= MARGIN_WIDTH)
                        {
                            return new IntPtr(15);
                        }
                        else if ((mMousePoint.Y - Top) > 0 && ((mMousePoint.Y - Top) < (25)) && ((Left + ActualWidth) - mMousePoint.X) > 100)
                        {
                            return new IntPtr(2);
                        }
                    }
                    // When maximized the top 40 units count as caption, except within 110 units of
                    // the right edge. Y is compared with 40 directly, not relative to Top.
                    if (WindowState == WindowState.Maximized && (mMousePoint.Y < 40 && (ActualWidth - mMousePoint.X) > 110))
                    {
                        return new IntPtr(2);
                    }
                    // Anything unmatched, including the normal state with the point outside the
                    // caption strip, returns 1.
                    return new IntPtr(1);
            }
            return IntPtr.Zero;
        }
        #endregion
    }
}
