/*
 * Runs the update dialog by switching tabs of one tab control: shown without a result it opens on
 * the version-check tab, and with a JsonUpdateResult it opens on the forced or optional update
 * tab. Each tab switch sets the window height, the title text and which title-bar buttons show.
 * The Helper property must be set before the update button is used or an update tab is closed,
 * since those paths call it with the stored result or a cancel status. ShowNoRefresh and the
 * two-argument ShowMessage queue their work on the window's Dispatcher, so they can be called from
 * other threads.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UpdateDetection.Common;
using UpdateDetection.Enum;
using UpdateDetection.Model;

namespace UpdateDetection.View
{
    /// <summary>
    /// Interaction logic for WinUpdate.xaml
    /// </summary>
    internal partial class WinUpdate
    {
        /// <summary>
        /// Null while update data is still being fetched; set by ShowWindow and read by ShowUpdate,
        /// GetNewVersionInfo and the update button.
        /// </summary>
        private JsonUpdateResult result;
        /// <summary>
        /// Write-only through Helper; it is used unchecked by btnUpdate_Click and OnClosing.
        /// </summary>
        private UpdateDetectionHelper helper;
        public UpdateDetectionHelper Helper
        {
            set { helper = value; }
        }

        internal WinUpdate()
        {

            InitializeComponent();

            // Subscribed once here, so each later ShowWindow call reuses the same Loaded and
            // Closing handlers.
            this.Loaded += OnLoaded;
            Closing += OnClosing;
        }

        /// <summary>
        /// 显示检测到更新窗口
        /// </summary>
        /// <param name="result">为null表示正在获取更新数据，否则显示更新界面</param>
        public void ShowWindow(JsonUpdateResult result=null)
        {
            this.result = result;
            // The first call blocks in ShowDialog until the window closes, and OnLoaded renders
            // the stored result. On a window that is already shown, the tabs switch at once
            // through ShowUpdate, which reads result.IsMustUpdate, so result must then be
            // non-null.
            if (!IsLoaded)
            {
                this.ShowDialog();
                return;
            }
            ShowUpdate();
        }

        public void ShowNoRefresh()
        {
            // Queued with BeginInvoke so a background check can report "already latest"; selecting
            // the tab fires tabMain_SelectionChanged, which sets the height to 160.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.tabShowVersionIsNew.IsSelected = true;
                    this.txtShowVersionHint.Text = "您已经是最新版了："+CommonHelper.GetShowVersion(UpdateConfig.Instance.Config.ProVersionCode);
                }));
        }

        /// <summary>
        /// 当UI加载完毕后执行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {

            // Attached only after load, so tab selections made before this point do not resize the
            // window or retitle it.
            this.tabMain.SelectionChanged += tabMain_SelectionChanged;
            //直接启动的UI
            if (result == null)
            {
                this.tabGetVersion.IsSelected = true;
                return;
            }

            ShowUpdate();
        }
        private void tabMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Status tabs use height 160 and the two update tabs use 290 to fit the change notes.
            // Only the unzip tab collapses the close button, so that tab offers no title-bar
            // close.
            if (tabDesZipFile.IsSelected)//正在更新
            {
                Height = 160;
                txtTitle.Text = "正在更新";
                BtnTitleMinButton.Visibility= Visibility.Visible;
                BtnTitleCloseButton.Visibility= Visibility.Collapsed;
            }
            else if (tabDownloadFile.IsSelected)//下载
            {
                Height = 160;
                txtTitle.Text = "正在下载更新文件";
                BtnTitleMinButton.Visibility = Visibility.Visible;
                BtnTitleCloseButton.Visibility= Visibility.Visible;
            }
            else if (tabGetVersion.IsSelected)//正在检测更新
            {
                Height = 160;
                txtTitle.Text = "软件升级";
                BtnTitleMinButton.Visibility = Visibility.Hidden;
                BtnTitleCloseButton.Visibility = Visibility.Visible;
            }
            else if (tabShowVersionIsNew.IsSelected)//已是最新
            {
                Height = 160;
                txtTitle.Text = "软件升级";
                BtnTitleMinButton.Visibility = Visibility.Hidden;
                BtnTitleCloseButton.Visibility = Visibility.Visible;
            }
            else if (tabUpdateFalse.IsSelected)//可选升级
            {
                Height = 290;
                txtTitle.Text = "软件升级";
                BtnTitleMinButton.Visibility = Visibility.Visible;
                BtnTitleCloseButton.Visibility = Visibility.Visible;
            }
            else if (tabUpdateTrue.IsSelected)//强制升级
            {
                Height = 290;
                txtTitle.Text = "软件升级";
                BtnTitleMinButton.Visibility = Visibility.Visible;
                BtnTitleCloseButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 显示是升级界面
        /// </summary>
        private void ShowUpdate()
        {
            //根据是否强制升级 对界面进行处理
            var curVersion = CommonHelper.GetShowVersion(UpdateConfig.Instance.Config.ProVersionCode);
            // Forced and optional updates fill separate controls (the optional ones end in 1), so
            // both branches must be kept in step when fields are added.
            if (result.IsMustUpdate)
            {
                tabUpdateTrue.IsSelected = true;
                txtUpdateContent.Text = result.ChangeNote;
                txtCurVersion.Text = curVersion;
                txtNewVersion.Text = GetNewVersionInfo();
            }
            else
            {
                tabUpdateFalse.IsSelected = true;
                txtUpdateContent1.Text = result.ChangeNote;
                txtCurVersion1.Text = curVersion;
                txtNewVersion1.Text = GetNewVersionInfo();
            }
        }

        private string GetNewVersionInfo()
        {
            // Builds "new version/size"; for example, a display version and a formatted size of
            // "12MB" give "<version>/12MB".
            var newVersion = CommonHelper.GetShowVersion(result.NewesProVersionCode);
            var fileSize = CommonHelper.GetByteSizeStr(result.FileSize);

            return string.Format("{0}/{1}", newVersion, fileSize);
        }

        #region 界面事件
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Only OK starts the update program with the stored result; Cancel leaves the dialog
            // open on the same tab.
            var mr= ShowMessage("下载更新将强制关闭当前运行的程序，\r\n你确定要开始更新吗？", "提醒", MessageBoxButton.OKCancel);
            if (mr == MessageBoxResult.OK)
            {
                helper.StartUpdateExe(result);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ProDownload_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void btnCancelDownload_Click(object sender, RoutedEventArgs e)
        {
        }

        private void DpnlTitle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Begin dragging the window
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove is guarded by the pressed-state check because WPF throws if it runs
                // without the left button down.
                DragMove();
            }
        }

        #endregion

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Closing is never cancelled here; it only reports to the helper. The forced tab
            // reports CancelUpdateExit and the optional tab reports CancelUpdateLogin, while any
            // other tab reports nothing.
            if (tabShowVersionIsNew.IsSelected)
            {
                //如果显示当前已经是最新版,那么关闭窗口就是了
            }
            else if (tabShowVersionIsNew.IsSelected)
            {
                //如果执行错误,那么关闭窗口就是了
            }
            else if (tabUpdateTrue.IsSelected)
            {
                helper.OnUpdateDetectionCompleted(UpdateStatus.CancelUpdateExit, null);
            }
            else if (tabUpdateFalse.IsSelected)
            {
                helper.OnUpdateDetectionCompleted(UpdateStatus.CancelUpdateLogin, null);
            }
        }

        private void BtnTitleCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnTitleMinButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnCancelGetVersion_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }


        #region 窗口封装
        internal void ShowMessage(string caption, string title)
        {
            // Shows an OK-only popup and then closes the window, and that close runs OnClosing
            // with whatever tab is selected at the time.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ShowMessage(caption, title, MessageBoxButton.OK);
                    Close();//关闭窗口
                }));
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="caption">内容</param>
        /// <param name="title">标题</param>
        /// <param name="buttons">按钮</param>
        /// <returns></returns>
        private MessageBoxResult ShowMessage(string caption, string title, MessageBoxButton buttons= MessageBoxButton.OKCancel)
        {
            // The popup is owned by and centred on this window, so it stays above it. Its modal
            // result is returned to callers such as btnUpdate_Click.
            var mw = new MessagePopup(title,caption,buttons,MessageBoxImage.Asterisk)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            return mw.ShowDialog();
        }
        #endregion
    }
}
