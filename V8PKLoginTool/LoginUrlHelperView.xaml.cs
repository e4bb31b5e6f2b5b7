  /*
   * Modal window opened on a LoginUrlEdit message; its constructor only loads the content defined
   * in XAML.
   */
  using System.Windows;
  using System.Windows.Controls;
  using CustomControls;
  
  namespace V8PKLoginTool
  {
      /// <summary>
      /// LoginUrlHelperView.xaml 的交互逻辑
      /// </summary>
      public partial class LoginUrlHelperView : NormalWindow
      {
          public LoginUrlHelperView()
          {
              InitializeComponent();
          }
      }
  }
