namespace RenbeZo.Views
{
    /// <summary>
    /// 排课条件窗口：App 在 OpenPkConditionView 时打开并复用它，数据来自 ViewModelLocator.PkCondition
    /// </summary>
    public partial class PkConditionView : CustomControls.NormalWindow
    {
        public PkConditionView()
        {
            InitializeComponent();
        }
    }
}
