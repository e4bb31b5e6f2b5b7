namespace RenbeZo.Views
{
    /// <summary>
    /// 关于窗口：版本号和更新内容，App 打开时给它 AboutYNViewModel
    /// </summary>
    public partial class AboutYNView : CustomControls.NormalWindow
    {
        public AboutYNView()
        {
            InitializeComponent();
        }
    }
}
