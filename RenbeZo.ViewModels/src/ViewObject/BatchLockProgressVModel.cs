/*
 * Shows progress for a batch lock or unlock of schedules. BatchLockByCondition sets the tip text
 * and IsUploading, resolves BatchLockSchoolViewModel from the SimpleIoc container, and runs its
 * BatchLockSchool on a background task. It then reports either the base exception message or the
 * returned count. CloseWinCommand asks the view to close through the messenger only while no run
 * is in progress.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

namespace RenbeZo.ViewModels.ViewObject
{
    /// <summary>
    /// 批量锁定进度模型
    /// </summary>
    public class BatchLockProgressVModel : ViewModelBase
    {
        private bool isUploading;
        private string tipText;

        /// <summary>
        /// 关闭窗口命令
        /// </summary>
        public ICommand CloseWinCommand { get; set; }

        public BatchLockProgressVModel()
        {
            RegisterEvent();
        }

        /// <summary>
        /// 是否上传中
        /// </summary>
        public bool IsUploading
        {
            get { return isUploading; }
            set
            {
                // No equality check, so every assignment notifies; CloseWin reads this to block
                // closing.
                isUploading = value;
                RaisePropertyChanged(() => IsUploading);
            }
        }

        /// <summary>
        /// 提醒文字
        /// </summary>
        public string TipText
        {
            get { return tipText; }
            set
            {
                tipText = value;
                RaisePropertyChanged(() => TipText);
            }
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        public void RegisterEvent()
        {
            CloseWinCommand=new RelayCommand(CloseWin);
        }

        private void CloseWin()
        {
            // Closing while a run is in progress does nothing.
            if (!IsUploading)
            {
                Messenger.Default.Send(true, "CloseBatchLockView");  
            }
        }
        
        /// <summary>
        /// 批量锁定或解锁课表
        /// </summary>
        /// <param name="obj"></param>
        public void BatchLockByCondition(bool obj)
        {
            TipText = "正在" + (obj ? "锁定" : "解锁") + "...";
            IsUploading = true;
            var model = SimpleIoc.Default.GetInstance<BatchLockSchoolViewModel>();
            // BatchLockSchool runs off the calling thread, and its result is the count shown in
            // the success message.
            Task.Factory.StartNew(() => model.BatchLockSchool(obj))
                .ContinueWith(n =>
                {
                    if (n.IsFaulted)
                    {
                        // On failure the innermost exception message replaces the tip and closing
                        // is allowed again.
                        TipText = n.Exception.GetBaseException().Message;
                        IsUploading = false;
                        return;
                    }
                    TipText = string.Format("已经成功{0}课表{1}节！", obj ? "锁定" : "解锁",n.Result);
                    IsUploading = false;
                });
        }
    }
}
