/*
 * Updates the local course schedule on request and reports progress to a bound view. Each
 * UpdateLocalSchedule message starts a background task. The task pauses the shared sync loop
 * through CommonConst, waits for it to go idle, and syncs course data for the current term and
 * user through the service. It then sets TypeString, UpdateResult and IsUploading and resumes the
 * loop. A successful sync also asks the main schedule to refresh.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    public class UpResourcesViewModel : ViewModelBase
    {
        /// <summary>
        /// 网络获取资源服务
        /// </summary>
        IUpResourcesService Service;

        public UpResourcesViewModel(IUpResourcesService service)
        {
            this.Service = service;
            RegisterEvent();
            RegisterMessenger();
        }

        private String typeString = "未开始...";
        public String TypeString
        {
            get { return typeString; }
            set
            {
                if (typeString == value)
                {
                    return;
                }

                typeString = value;
                RaisePropertyChanged("TypeString");
            }
        }

        private bool? updateResult;
        public bool? UpdateResult
        {
            get { return updateResult; }
            set
            {
                if (updateResult == value)
                {
                    return;
                }

                updateResult = value;
                RaisePropertyChanged("UpdateResult");
            }
        }

        private bool isUploading;
        public bool IsUploading
        {
            get { return isUploading; }
            // Unlike TypeString and UpdateResult, this setter raises PropertyChanged on every
            // assignment, even when the value does not change.
            set
            {
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }

        public ICommand CloseWinCommand { get; set; }

        private void RegisterEvent()
        {
            CloseWinCommand = new RelayCommand(CloseWin);
        }

        private void RegisterMessenger()
        {
            // The ViewLevelEnum payload is not read. Any message sent under this token starts its
            // own task, which keeps the UI thread free during the wait and the sync.
            Messenger.Default.Register<ViewLevelEnum>(this, MessengerTokenEnum.UpdateLocalSchedule, T =>
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        IsUploading = true;
                        TypeString = "正在更新本地课表...";
                        // With a null service nothing further runs and IsUploading stays true,
                        // which also keeps CloseWin from sending the close message.
                        if (Service != null)
                        {
                            // Clearing IsStartSyncTask pauses the periodic sync. The success
                            // branch, the failure branch and the catch block all set it back to
                            // true, so an exception from the service does not leave syncing
                            // paused.
                            CommonConst.IsStartSyncTask = false;//停止更新服务
                            // Polls every 200 ms with no time limit, so SychPCCourseDate starts
                            // only after IsOnSyncData reads false.
                            while (CommonConst.IsOnSyncData) //等待服务空闲
                            {
                                Thread.Sleep(200);
                            }

                            bool status = Service.SychPCCourseDate(CommonConst.TermId, CommonConst.UserId);
                            if (status)
                            {
                                IsUploading = false;
                                TypeString = "更新课表成功！";
                                UpdateResult = true;
                                // Sends the current CommonConst.ViewLevel under
                                // RefreshMainSchedule before the sync loop is resumed.
                                Messenger.Default.Send(CommonConst.ViewLevel, MessengerTokenEnum.RefreshMainSchedule);
                                CommonConst.IsStartSyncTask = true;//恢复更新服务
                            }
                            else
                            {
                                IsUploading = false;
                                UpdateResult = false;
                                TypeString = "更新失败...";
                                CommonConst.IsStartSyncTask = true;//恢复更新服务
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        TypeString = "更新失败...";
                        UpdateResult = false;
                        IsUploading = false;
                        CommonConst.IsStartSyncTask = true;//恢复更新服务
                        Log.SaveAs(GetType(), "####行：136 更新本地课表出现异常" + e.Message + "#######");
                    }
                });
            });
        }

        private void CloseWin()
        {
            // Closing is refused while an update is running; otherwise an empty string goes out
            // under the "CloseUpdateResources" token.
            if (!IsUploading)
            {
                Messenger.Default.Send("", "CloseUpdateResources");
            }
        }

        public void StartUpdateDate()
        {
        }
    }
}
