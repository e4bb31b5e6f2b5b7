  /*
   * Login window that keeps the password box and the view model's current LoginUser in step.
   * Closing it normally ends the whole process. On a "UserLogin" message it clears isClose,
   * closes, and sends itself as a "LoadCompleted" message.
   */
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  
  namespace V8PKLoginTool
  {
      using System.Windows;
      using System.Windows.Controls;
      using System.Windows.Input;
      using CommonWindow;
      using V8PKLoginTool.Model;
      using V8PKLoginTool.ViewModel;
  
      /// <summary>
      /// MainWindow.xaml 的交互逻辑
      /// </summary>
      public partial class MainWindow : CommonControl
      {
          /// <summary>
          /// While true, closing this window exits the process.
          /// </summary>
          private bool isClose = true;
          public MainWindow()
          {
              this.InitializeComponent();
              // A PasswordBox has no bindable password: it is copied to and from LoginUser here.
              UserLoginObject login = ((LoginViewModel)DataContext).UserLoginObject;
              txtPass.PasswordChanged += (s, e) => login.LoginUser.LoginPass = txtPass.Password;
              // When a different LoginUser is assigned, its stored password is put back into the
              // box. That raises PasswordChanged, which writes the same value back.
              login.PropertyChanged += (s, e) =>
              {
                  if (e.PropertyName == "LoginUser" && login.LoginUser != null)
                      txtPass.Password = login.LoginUser.LoginPass;
              };
              this.Closed += new EventHandler(Login_Closed);
              isClose = true;
              GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, "UserLogin", (n) =>
              {
                  // Cleared before Close so that Login_Closed does not exit the process.
                  this.isClose = false;
                  this.Close();
                  // Sent after Close, so receivers get an already closed window.
                  GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<Window>(this, "LoadCompleted");
              });
          }
  
          void Login_Closed(object sender, EventArgs e)
          {
              if (this.isClose)
              { System.Environment.Exit(0); }
          }
  
          private void Button_Click(object sender, RoutedEventArgs e)
          {
              CommonHelper.Log.SaveAs(this.GetType(), "1111119999");
          }
  
          private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
          {
          }
      }
  }
