/*
 * Reuses PkResultView with a null constructor argument, then sets its own title and a
 * PkResultViewModel built with false.
 */
using RenbeZo.ViewModels;

namespace RenbeZo.Views.PkResult
{
    /// <summary>
    /// 满意度排课结果：与 PkResultView 同一界面，结果视图模型取条件树（false），PkResultView 取要求树（true）
    /// </summary>
    public class PKResultDissatisfy : PkResultView
    {
        public PKResultDissatisfy() : base(null)
        {
            Title = "满意度排课结果";
            DataContext = new PkResultViewModel(false);
        }
    }
}
