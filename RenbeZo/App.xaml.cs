/*
 * Runs the WPF application's startup and most of its window navigation. The static constructor
 * prepares DispatcherHelper and a 20-minute working-set trim timer. OnStartup configures log4net,
 * software rendering and explicit shutdown, registers the Messenger handlers, reads an optional
 * comma-separated launch argument and points StartupUri at the login view. View models ask for
 * windows by sending Messenger tokens. App then creates the window, makes the current native
 * active window its owner and shows it, and reuses four long-lived windows kept in fields.
 * Unhandled exceptions log, pass an empty term id to SaveAsTermId and end the process.
 */
using GalaSoft.MvvmLight.Messaging;

using log4net.Config;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

using GalaSoft.MvvmLight.Threading;

using CommonHelper;

using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.PkCondition;
using RenbeZo.Services;
using RenbeZo.ViewModels;
using RenbeZo.Views;
using RenbeZo.Views.PkResult;

namespace RenbeZo
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// These four windows are reused rather than recreated. Each field is set back to null by
        /// its window's Closed handler, so the next open message builds a new window instead of
        /// calling Show on a closed one, which WPF rejects.
        /// </summary>
        private PkConditionView pkConditionView;
        private PKResultDissatisfy pkResultView;
        private PkResultView pkResultUselessView;
        private PkUnfinishView pkUnfinishView;

        /// <summary>
        /// Runs after the base Application constructor, so Application.Current already refers to
        /// this instance when LoadExceptionHandel subscribes through it.
        /// </summary>
        public App()
        {
            //注册全局的异常捕获
            LoadExceptionHandel();
        }

        /// <summary>
        /// FlushMemor calls this with -1 for both sizes, which asks Windows to trim as many pages
        /// as possible from the process working set.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        /// <summary>
        /// 释放内存
        /// </summary>
        public static void FlushMemor()
        {
            // The P/Invoke is only attempted on NT-family Windows.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }
        }

        /// <summary>
        /// Runs once, before the first App instance exists. The timer has no stored reference and
        /// ticks every 20 minutes for as long as the dispatcher runs.
        /// </summary>
        static App()
        {
            //初始化线程句柄，以方便锁屏的时候进行数据库操作
            DispatcherHelper.Initialize();

            DispatcherTimer timer = new DispatcherTimer() { Interval = TimeSpan.FromMinutes(20) };
            timer.Tick += (s, e) => { FlushMemor(); };
            timer.Start();
        }

        /// <summary>
        /// 加载属性转换器
        /// </summary>
        public void LoadConverter()
        { }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Loads the log4net configuration from the application config file, so the Log calls
            // below have their appenders.
            XmlConfigurator.Configure();

            //使用WPF软件渲染，理顺WPF与虚拟桌面的渲染冲突
            System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            // Handlers must be registered before the login view exists, otherwise the first
            // navigation messages would reach no recipient.
            RegisterSkip();

            // With explicit shutdown, closing the login or loading window as each handler below
            // switches views does not end the application. Only Shutdown through CloseSystem or
            // the Environment.Exit in ShowException does.
            System.Windows.Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            //加载属性转换器
            LoadConverter();

            RenbeZo.Helper.UpdateHelper.UpdateProgram();

            try
            {
                if (e != null && e.Args != null && e.Args.Length > 0)
                {
                    // Only the first argument is read, and it must hold at least four
                    // comma-separated fields: login name, password, URL and version. For example,
                    // "a,b,c,d" sets all four. "a,b" sets the name and password, then throws on
                    // args[2]; the catch logs it and clears IsExternalStartEXE, but the fields
                    // already assigned keep their values.
                    string[] args = e.Args[0].Split(',');

                    CommonConst.IsExternalStartEXE = true;
                    CommonConst.ExternalLoginName = args[0];
                    CommonConst.ExternalLoginPassWord = args[1];
                    CommonConst.Url = args[2];
                    CommonConst.ShowVersion = args[3];
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(App), "【外部调用异常】OnStartup异常信息：" + ex.Message);
                CommonConst.IsExternalStartEXE = false;
            }
            this.StartupUri = new Uri(@"views/loginview.xaml", UriKind.RelativeOrAbsolute);
        }

        public void RegisterSkip()
        {
            // Login, loading and shell form a chain: each handler shows the next window and then
            // closes the window passed in the message.
            Messenger.Default.Register<Window>(this, "UserLoginView", n =>
             {
                 new LoadingView().Show();
                 n.Close();
             });

            Messenger.Default.Register<Window>(this, "LoadCompleted", n =>
            {
                new Shell().Show();
                n.Close();
            });

            Messenger.Default.Register<string>(this, "OpenTermSelect", o =>
           {
               OpenTermSelectWindow();
           });

            Messenger.Default.Register<string>(this, "OpenLoadData", o =>
            {
                OpenLoadDataWindow();
            });

            // The message value is unused. This only brings whatever Application.MainWindow
            // currently refers to to the front.
            Messenger.Default.Register<ViewLevelEnum>(this, MessengerTokenEnum.TurnDiffWindow, m =>
            {
                MainWindow.Activate();
            });

            //打开安排班级场地
            Messenger.Default.Register<AssignCourse>(this, MessengerTokenEnum.OpenAssignClassRoomWindow, m =>
             {
                 OpenAssignClassRoomWindow(m);
             });

            //打开安排课程表
            Messenger.Default.Register<AssignCourse>(this, MessengerTokenEnum.OpenAssignCourseView, m =>
            {
                OpenAssignCourseView(m);
            });

            //学案清除
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.BatchClearCourseWindow, m =>
            {
                // The three batch windows are modal and take the currently active native window as
                // owner, so they block it until closed.
                var bcs = new RenbeZo.Views.ClearSchool.BatchClearSchoolView();
                SetWindowOwner(bcs);
                bcs.ShowDialog();
            });

            //学案复制
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.BatchCopyCourseWindow, m =>
            {
                var bcs = new RenbeZo.Views.CopySchool.BatchCopySchoolView();
                SetWindowOwner(bcs);
                bcs.ShowDialog();
            });

            Messenger.Default.Register<bool>(this, MessengerTokenEnum.BatchLockCourseWindow, m =>
            {
                RenbeZo.Views.LockSchool.BatchLockView bcs = new RenbeZo.Views.LockSchool.BatchLockView();

                SetWindowOwner(bcs);
                bcs.ShowDialog();
            });

            Messenger.Default.Register<List<object>>(this, MessengerTokenEnum.OpenCopySchoolView, m =>
           {
               // The object list from the message is passed unchanged to the view's constructor.
               RenbeZo.Views.CopySchool.CopySchoolByWeekView bcs = new RenbeZo.Views.CopySchool.CopySchoolByWeekView(m);
               SetWindowOwner(bcs);
               bcs.ShowDialog();
           });

            Messenger.Default.Register<bool>(this, MessengerTokenEnum.OpenPkResultView, m =>
            {
                OpenPkResultView();
            });

            Messenger.Default.Register<bool>(this, MessengerTokenEnum.OpenPkUselessResultView, m =>
            {
                OpenPkUselessResultView();
            });

            Messenger.Default.Register<bool>(this, MessengerTokenEnum.OpenPkUnfinishView, m =>
            {
                OpenPkUnfinishView();
            });

            Messenger.Default.Register<bool>(this, MessengerTokenEnum.OpenSyncTeachTaskView, m =>
            {
                OpenSyncTeachTaskView();
            });

            Messenger.Default.Register<PkConditionParamer>(this, MessengerTokenEnum.OpenPkConditionView, m =>
            {
                OpenPkConditionView(m);
            });

            // The flag is set before forwarding to SystemExitShell listeners, so they can already
            // see that a system exit is in progress.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.SystemExit, m =>
            {
                CommonConst.IsSystemEixt = true;
                Messenger.Default.Send<string>(null, MessengerTokenEnum.SystemExitShell);
            });

            Messenger.Default.Register<string>(this, MessengerTokenEnum.SystemLogin, M =>
            {
                System.Diagnostics.Process p = new Process();
                // Starts RenbeZo.exe from the parent of the current directory with the single
                // argument "False".
                ProcessStartInfo pi = new ProcessStartInfo(Path.GetFullPath("..") + string.Format(@"\RenbeZo.exe"), "False");
                pi.Verb = "runas";
                p.StartInfo = pi;
                p.StartInfo.WorkingDirectory = string.Format(Path.GetFullPath(".."));
                p.StartInfo.UseShellExecute = false;//是否使用操作系统shell启动
                p.StartInfo.RedirectStandardInput = true;//接受来自调用程序的输入信息
                p.StartInfo.RedirectStandardOutput = true;//由调用程序获取输出信息
                p.StartInfo.RedirectStandardError = true;//重定向标准错误输出
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                try
                {
                    // Strips the last four characters, the ".exe" extension, from the start path
                    // and looks for a running process by that name. If one is found, a notice is
                    // shown and nothing is started.
                    Process proc = Process.GetProcessesByName(p.StartInfo.FileName.Substring(0, p.StartInfo.FileName.Length - 4)).FirstOrDefault();
                    if (proc != null)
                    {
                        System.Windows.MessageBox.Show("程序已打开。");
                    }
                    else
                    {
                        p.Start();//启动程序
                        // That is the login tool (see README); this session ends through the exit path, which syncs first.
                        Messenger.Default.Send<string>(null, MessengerTokenEnum.SystemExit);
                    }
                }
                catch (Exception ex)
                {
                    // Failures to start the process are only logged, so the current session keeps
                    // running.
                    Log.SaveAs(typeof(MainViewModel), "【程序异常】MessengerTokenEnum.SystemExit方法异常：" + ex.Message);
                }                
            });

            Messenger.Default.Register<string>(this, MessengerTokenEnum.CloseSystem, m =>
            {
                // Needed because ShutdownMode is OnExplicitShutdown; closing windows alone does
                // not end the app.
                System.Windows.Application.Current.Shutdown();
            });

            Messenger.Default.Register<MessageBoxExControl>(this, "MessageBoxShowDialog", o =>
            {
                // For the exit prompt, every Shell window is shown and activated first.
                // SetWindowOwner uses the native active window, so this makes the shell the
                // dialog's owner, and CenterOwner then centers the dialog on it.
                if (o.Title == "退出提示")
                {
                    foreach (var item in Current.Windows)
                    {
                        if (item.GetType() == typeof(Shell))
                        {
                            (item as Window).Activate();
                            (item as Window).Show();
                        }
                    }
                }
                MessageBoxControl mbc = new MessageBoxControl();
                SetWindowOwner(mbc);
                mbc.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                mbc.ShowInTaskbar = false;
                mbc.ShowDialog(o);
            });

            // The bool payload is passed to DetectionUpdate as isLogin.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.DetectionUpdate, new Action<bool>(CheckUpdate));

            Messenger.Default.Register<string>(this, MessengerTokenEnum.OpenAboutYNView, M =>
            {
                AboutYNView aboutView = new AboutYNView();
                AboutYNViewModel aboutViewModel = new AboutYNViewModel();
                // The view model is created here and attached before showing, unlike the result
                // windows, which set up their own context.
                aboutView.DataContext = aboutViewModel;
                SetWindowOwner(aboutView);
                aboutView.ShowDialog();
            });
        }

        private void CheckUpdate(bool isLogin)
        {
            RenbeZo.Helper.UpdateHelper.DetectionUpdate(isLogin);
        }

        /// <summary>
        /// 冲突条件设置
        /// </summary>
        /// <param name="param"></param>
        private void OpenPkConditionView(PkConditionParamer param)
        {
            // An open request creates the window only if none exists, and the owner is fixed at
            // creation. A close request only hides the window, so the same instance and its state
            // come back on the next open.
            if (param.IsOpen)
            {
                if (pkConditionView == null)
                {
                    pkConditionView = new PkConditionView();
                    SetWindowOwner(pkConditionView);
                    pkConditionView.Closed += (sender, args) =>
                    {
                        pkConditionView = null;
                    };
                }

                // Sent on every open, including when the window already exists, so the latest
                // parameters reach SetValue listeners before the window is positioned and shown.
                Messenger.Default.Send(param, MessengerTokenEnum.SetValue);
                WindowCollection wc = Application.Current.Windows;
                SetPkConditionWindow(wc, pkConditionView);
                pkConditionView.Show();
                pkConditionView.Activate();
            }
            else
            {
                if (pkConditionView != null)
                {
                    pkConditionView.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 设置冲突条件窗口会头部尾部去显示
        /// </summary>
        /// <param name="wc"></param>
        /// <param name="view"></param>
        private void SetPkConditionWindow(WindowCollection wc, PkConditionView view)
        {
            // Anchors the condition window to the first Shell found. If there is no Shell, or
            // either argument is null, the window keeps its current position.
            if (wc != null && view != null)
            {
                Window sh = null;
                foreach (Window item in wc)
                {
                    if (item != null)
                    {
                        if (item.GetType() == typeof(Shell))
                        {
                            sh = item;
                            break;
                        }
                    }
                }
                if (sh != null)
                {
                    // A maximized shell is treated as starting at 0,0. Example: a shell at Left
                    // 100, Top 50, sized 1200x800, with a 300x200 view gives Top = 800 - 200 + 50
                    // - 30 = 620 and Left = 1200 - 300 + 100 = 1000. The view's right edge lines
                    // up with the shell's right edge, and its bottom sits 30 units above the
                    // shell's bottom.
                    double top = sh.WindowState == WindowState.Maximized ? 0 : sh.Top;
                    double left = sh.WindowState == WindowState.Maximized ? 0 : sh.Left;
                    double width = sh.Width;
                    double height = sh.Height;
                    double topT = 0;
                    double leftL = 0;
                    topT = height - view.Height + top - 30;
                    leftL = width - view.Width + left - 0;
                    view.Top = topT;
                    view.Left = leftL;
                }
            }
        }

        /// <summary>
        ///教学任务
        /// </summary>
        private void OpenSyncTeachTaskView()
        {
            // A new modal window on every request; nothing is cached.
            SyncTeachTaskView syncDataView = new SyncTeachTaskView();
            SetWindowOwner(syncDataView);
            syncDataView.ShowDialog();
        }

        /// <summary>
        /// 满意度排课结果
        /// </summary>
        private void OpenPkResultView()
        {
            // Unlike the condition window, the three result windows get no owner, so they are
            // independent top-level windows. Show and Activate do not restore a minimized window,
            // so the state is reset explicitly before activating.
            if (pkResultView == null)
            {
                pkResultView = new PKResultDissatisfy();
                pkResultView.Closed += (sender, args) =>
                {
                    pkResultView = null;
                };
            }
            pkResultView.Show();
            if (pkResultView.WindowState == WindowState.Minimized)
            {
                pkResultView.WindowState = WindowState.Normal;
            }
            pkResultView.Activate();
        }

        /// <summary>
        /// 无用排课结果
        /// </summary>
        private void OpenPkUselessResultView()
        {
            if (pkResultUselessView == null)
            {
                pkResultUselessView = new PkResultView();
                pkResultUselessView.Closed += (sender, args) =>
                {
                    pkResultUselessView = null;
                };
            }
            pkResultUselessView.Show();
            if (pkResultUselessView.WindowState == WindowState.Minimized)
            {
                pkResultUselessView.WindowState = WindowState.Normal;
            }
            pkResultUselessView.Activate();
        }

        /// <summary>
        /// 未完成排课
        /// </summary>
        private void OpenPkUnfinishView()
        {
            if (pkUnfinishView == null)
            {
                pkUnfinishView = new PkUnfinishView();
                pkUnfinishView.Closed += (sender, args) =>
                {
                    pkUnfinishView = null;
                };
            }
            pkUnfinishView.Show();
            if (pkUnfinishView.WindowState == WindowState.Minimized)
            {
                pkUnfinishView.WindowState = WindowState.Normal;
            }
            pkUnfinishView.Activate();
        }

        private void OpenAssignClassRoomWindow(AssignCourse info)
        {
            AssignTeacherAndClassRoomView classRoomView = new AssignTeacherAndClassRoomView();
            // The view's Key is passed to its view model when both are created, before the
            // DataContext is set.
            AssignTeacherAndClassRoomViewModel classRoomViewModel = new AssignTeacherAndClassRoomViewModel(info, classRoomView.Key);
            classRoomView.DataContext = classRoomViewModel;
            SetWindowOwner(classRoomView);
            classRoomView.ShowDialog();
        }

        private void OpenAssignCourseView(AssignCourse info)
        {
            AssignCourseView assignCourseView = new AssignCourseView();
            AssignCourseViewModel assignCourseViewModel = new AssignCourseViewModel(info, assignCourseView.Key);
            assignCourseView.DataContext = assignCourseViewModel;
            SetWindowOwner(assignCourseView);
            assignCourseView.ShowDialog();
        }

        private void OpenTermSelectWindow()
        {
            // ShowInTaskbar is off because the dialog is owned by the active window and should
            // appear only through it.
            SelectTermView view = new SelectTermView();
            view.ShowInTaskbar = false;
            SetWindowOwner(view);
            view.ShowDialog();
        }

        private void OpenLoadDataWindow()
        {
            LoadDataView view = new LoadDataView();
            view.ShowInTaskbar = false;
            SetWindowOwner(view);
            view.ShowDialog();
        }

        private void SetWindowOwner(Window win)
        {
            // GetActiveWindow returns the active window attached to this thread's message queue,
            // or a null handle if there is none. In that case the window is shown without an
            // owner.
            var owner = App.GetActiveWindow();
            WindowInteropHelper help = new WindowInteropHelper(win);
            help.Owner = owner;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Adds nothing to the base behaviour. The exception paths leave through Environment.Exit
        /// instead of coming here.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
        }

        /// <summary>
        /// 加载捕获异常
        /// </summary>
        private void LoadExceptionHandel()
        {
            //UI异常
            System.Windows.Application.Current.DispatcherUnhandledException += Application_DispatcherUnhandledException;
            //主线程异常
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            //线程异常
            System.Windows.Application.Current.Dispatcher.UnhandledException += Dispatcher_UnhandledException;
        }

        /// <summary>
        /// 未知Shell异常通知提示语
        /// </summary>
        private void ShowException()
        {
            // Blocks on the message box, then ends the process with exit code 0 no matter what
            // failed.
            MessageBox.Show("很抱歉，当前程序遇到一些问题，该操作已经终止，需要退出重启！", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            Environment.Exit(0);
        }

        /// <summary>
        /// 在录入记录表的时候把账号记录为未选中
        /// </summary>
        public void InitTremSelect()
        {
            // Passes an empty term id to SaveAsTermId, and every unhandled-exception path does
            // this before logging and exiting.
            LoadDataService loadDataService = new LoadDataService();
            loadDataService.SaveAsTermId("");
        }

        /// <summary>
        /// UI异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // A COMException with this specific error code is marked handled and ignored, with no
            // log entry and no exit. Any other exception is logged and ends the process.
            var typedException = e.Exception as System.Runtime.InteropServices.COMException;
            if (typedException != null && typedException.ErrorCode == -2147221040)
            {
                e.Handled = true;
                return;
            }
            InitTremSelect();
            Log.SaveAs(this.GetType(), "未检测到的异常1:", e.Exception);
            ShowException();
        }

        /// <summary>
        /// 线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Same filter as the application-level handler, applied to the dispatcher's own
            // UnhandledException event.
            var typedException = e.Exception as System.Runtime.InteropServices.COMException;
            if (typedException != null && typedException.ErrorCode == -2147221040)
            {
                e.Handled = true;
                return;
            }
            InitTremSelect();
            Log.SaveAs(this.GetType(), "未检测到的异常2:", e.Exception);
            ShowException();
        }

        /// <summary>
        /// 主线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This event cannot mark the exception handled, so the only option is to log the
            // ExceptionObject text and exit.
            InitTremSelect();
            Log.SaveAs(this.GetType(), "未检测到的异常3:" + e.ExceptionObject.ToString());
            ShowException();
        }
    }
}
