/*
 * A term-selection window driven through the MvvmLight messenger instead of direct references. The
 * constructor subscribes to three string tokens. One closes the window, and the other two pause or
 * resume the loading spinner storyboard through the dispatcher, so senders on any thread can
 * trigger them. On load the window broadcasts "Loaded". On closing it asks a listener, through an
 * Action<bool> callback, whether the close may proceed. The UserSelectedClose flag links these
 * steps, so a close already under way is not started again by the close message.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.Views
{
    /// <summary>
    /// SelectTermView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTermView : CustomControls.NormalWindow
    {
        //用户是否点击了关闭按钮，还是修改TERM时触发的关闭
        private bool UserSelectedClose = false;

        public SelectTermView()
        {
            InitializeComponent();
            Loaded += SelectTermView_Loaded;
            Closing += SelectTermView_Closing;
            Height = 330;

            //注册关闭窗体的事件
            Messenger.Default.Register<string>(this, "CloseSelectTerm", o =>
            {
                // Skipped while a close is already in progress, because Closing sets the flag
                // before it queries the listener.
                if (!UserSelectedClose)
                {
                    Close();
                }
            });

            //关闭界面加载动态旋转图
            Messenger.Default.Register<string>(this, "CloseLoadDongHua",
                o => this.Dispatcher.BeginInvoke(new System.Action(() =>
                 {
                     ((System.Windows.Media.Animation.Storyboard)FindResource("syb_DongHua")).Pause();
                 })));

            //播放界面加载动态旋转图
            Messenger.Default.Register<string>(this, "PlayLoadDongHua",
                o => this.Dispatcher.BeginInvoke(new System.Action(() =>
                 {
                     ((System.Windows.Media.Animation.Storyboard)FindResource("syb_DongHua")).Resume();
                 })));
        }

        private void SelectTermView_Closing(object sender, CancelEventArgs e)
        {
            UserSelectedClose = true;
            Messenger.Default.Send(new System.Action<bool>((IsClose) =>
            {
                if (!IsClose)
                {
                    // Messenger.Send runs the callback inside the Closing handler, so setting
                    // Cancel here still takes effect; a false reply keeps the window open and
                    // clears the flag so later close messages work again.
                    e.Cancel = true;
                    UserSelectedClose = false;
                }
            }), "closingTermSelect");
        }

        private void SelectTermView_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<string>(null, "Loaded");
        }

        private void NormalWindow_ClosingEvent(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
