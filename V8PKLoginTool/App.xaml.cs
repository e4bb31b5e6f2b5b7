  /*
   * Starts the application: it configures log4net logging and reads the first command-line
   * argument as a comma-separated list whose first field sets the external-start flags in
   * CommonHelper.CommonConst. It then initializes the MVVM Light dispatcher helper and registers
   * two bool messages on the default Messenger. CheckUpdate runs update detection, and
   * LoginUrlEdit opens a LoginUrlHelperView as a modal dialog owned by the currently active
   * window.
   */
  using GalaSoft.MvvmLight.Threading;
  using System;
  using System.Runtime.InteropServices;
  using System.Windows;
  using RenbeZo;
  using RenbeZo.Helper;
  using RenbeZo.Models.Enums;
  
  namespace V8PKLoginTool
  {
      /// <summary>
      /// App.xaml 的交互逻辑
      /// </summary>
      public partial class App : Application
      {
          #region GetActiveWindow
          /// <summary>
          /// 父窗口
          /// </summary>
          /// <returns></returns>
          [DllImport("user32.dll")]
          public static extern IntPtr GetActiveWindow();
          #endregion
          protected override void OnStartup(StartupEventArgs e)
          {
              base.OnStartup(e);
              log4net.Config.XmlConfigurator.Configure();
              CommonHelper.Log.SaveAs(typeof(App), "<<<<<<<<<<<<<<进入启动程序");
              if (e != null && e.Args != null && e.Args.Length > 0)
              {
                  CommonHelper.Log.SaveAs(typeof(App), "<<<<<<<<<<<<<接收值" + e.Args[0]);
                  string[] args = e.Args[0].Split(',');               
                  CommonHelper.CommonConst.IsExternalStartEXE = true;
                  // Only the exact, case-sensitive text "False" gives false; any other value, such
                  // as "false" or "0", gives true.
                  CommonHelper.CommonConst.ExternalSelectedType = args[0] == "False" ? false : true;
              }
              DispatcherHelper.Initialize();
              RegisterSkip();
          }
          public void RegisterSkip()
          {
              GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, MessengerTokenEnum.CheckUpdate, CheckUpdate);           
              // The bool payload is ignored; each message opens a new dialog.
              GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, MessengerTokenEnum.LoginUrlEdit, (M) =>
              {
                  LoginUrlHelperView control = new LoginUrlHelperView();
                  SetWindowOwner(control);
                  control.ShowDialog();
              }
              );
          }
          private void CheckUpdate(bool isLogin)
          {
              UpdateHelper.DetectionUpdate(isLogin);
          }
          private void SetWindowOwner(Window win)
          {
              // GetActiveWindow only sees windows on the calling thread's message queue, and
              // returns IntPtr.Zero if none is active.
              IntPtr _handle = App.GetActiveWindow();
              System.Windows.Interop.WindowInteropHelper Helper = new System.Windows.Interop.WindowInteropHelper(win);
              Helper.Owner = _handle;
          }
      }
  }
