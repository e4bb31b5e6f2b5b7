/*
 * Runs the dialog that uploads the local schedule for chosen weeks to the school, exposing status
 * properties for the view and commands to retry, cancel, run in the background and view conflicts.
 * InitCommand builds the week list when an UpdateUploadSchoolCommand message arrives, and
 * UploadSchool reads that list, so the message must come first. UploadSchool checks the selection
 * and asks messenger recipients about admin-domain conflicts on a worker task. If there are none,
 * it calls the service with a callback that maps each UploadSchoolStatus to hint text and flags.
 * The fields isUploading, isBack and isSynConfilict carry state between that callback,
 * ShowConflict and Cancel.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.ViewModels.Helper;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// 上传Visul Model
    /// </summary>
    public class UploadSchoolViewModel : ViewModelBase
    {
        /// <summary>
        /// 上传课表服务
        /// </summary>
        IUploadSchoolService service;

        /// <summary>
        /// Set true when UploadSchool starts and false on every finished outcome. Cancel reads the
        /// field to choose between cancelling the service and resetting the dialog.
        /// </summary>
        private bool isUploading;
        /// <summary>
        /// 正在上传
        /// </summary>
        public bool IsUploading
        {
            get { return isUploading; }
            set
            {
                if (isUploading == value) { return; }
                isUploading = value;
                RaisePropertyChanged("IsUploading");
            }
        }

        /// <summary>
        /// Starts true and is reset to true at each upload start. Only failures, conflicts and an
        /// empty selection set it false.
        /// </summary>
        private bool isUploadSuccess = true;
        /// <summary>
        /// 上传必须成功
        /// </summary>
        public bool IsUploadSuccess
        {
            get { return isUploadSuccess; }
            set
            {
                if (isUploadSuccess == value) { return; }
                isUploadSuccess = value;
                RaisePropertyChanged("IsUploadSuccess");
            }
        }

        private bool uploadResult = true;
        /// <summary>
        /// 上传结果
        /// </summary>
        public bool UploadResult
        {
            get { return uploadResult; }
            set
            {
                if (uploadResult == value) { return; }
                uploadResult = value;
                RaisePropertyChanged("UploadResult");
            }
        }

        private string uploadHint = "等待开始...";
        /// <summary>
        /// 上传提示
        /// </summary>
        public string UploadHint
        {
            get { return uploadHint; }
            set
            {
                if (uploadHint == value) { return; }
                uploadHint = value;
                RaisePropertyChanged("UploadHint");
            }
        }

        private bool isConfilict;
        /// <summary>
        /// 是不是冲突
        /// </summary>
        public bool IsConfilict
        {
            get { return isConfilict; }
            set
            {
                if (isConfilict == value) { return; }
                isConfilict = value;
                RaisePropertyChanged("IsConfilict");
            }
        }

        /// <summary>
        /// 取消处理
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 运行在后台
        /// </summary>
        public ICommand RunBackCommand { get; set; }

        /// <summary>
        /// 重试上传
        /// </summary>
        public ICommand RetryUploadCommand { get; set; }

        /// <summary>
        /// 查看冲突
        /// </summary>
        public ICommand ShowConflictCommand { get; set; }

        /// <summary>
        /// 全选选中变化
        /// </summary>
        public ICommand AllCheckedChanged { get; set; }

        /// <summary>
        /// Starts true to match InitCommand, which creates every week already selected.
        /// </summary>
        private bool isAllSelected = true;
        /// <summary>
        /// 是不是全选
        /// </summary>
        public bool IsAllSelected
        {
            get { return isAllSelected; }
            set
            {
                if (isAllSelected == value) { return; }
                isAllSelected = value;
                RaisePropertyChanged("IsAllSelected");
            }
        }

        private bool isStartUpload;
        public bool IsStartUpload
        {
            get { return isStartUpload; }
            set
            {
                if (isStartUpload == value)
                {
                    return;
                }

                isStartUpload = value;
                RaisePropertyChanged("IsStartUpload");
            }
        }

        /// <summary>
        /// Shows "开始" at first, "重试" after a failed or refused upload, and "上传" after Cancel or
        /// Cleanup.
        /// </summary>
        private string startButContent = "开始";
        public string StartButContent
        {
            get { return startButContent; }
            set
            {
                if (startButContent == value)
                {
                    return;
                }

                startButContent = value;
                RaisePropertyChanged("StartButContent");
            }
        }

        private bool satartButIsEnabled = true;
        public bool SatartButIsEnabled
        {
            get { return satartButIsEnabled; }
            set
            {
                if (satartButIsEnabled == value)
                {
                    return;
                }

                satartButIsEnabled = value;
                RaisePropertyChanged("SatartButIsEnabled");
            }
        }

        /// <summary>
        /// A command that runs Cancel, the same handler as CancelCommand.
        /// </summary>
        public ICommand CloseButtonIsEnabled { get; set; }

        private ObservableCollection<WeekItem> weekItems;
        public ObservableCollection<WeekItem> WeekItems
        {
            get { return weekItems; }
            set
            {
                if (weekItems == value)
                {
                    return;
                }

                weekItems = value;
                RaisePropertyChanged("WeekItems");
            }
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="service">上传服务</param>
        public UploadSchoolViewModel(IUploadSchoolService service)
        {
            this.service = service;
            CancelCommand = new RelayCommand(Cancel);
            RunBackCommand = new RelayCommand(RunBack);
            RetryUploadCommand = new RelayCommand(RetryUpload);
            ShowConflictCommand = new RelayCommand(ShowConflict);
            // The checkbox state arrives as the command parameter and is applied to every week.
            AllCheckedChanged = new RelayCommand<bool>(AllSelecedChanged);
            CloseButtonIsEnabled = new RelayCommand(Cancel);
            // The bool payload is ignored. Each message calls InitCommand, which builds the week
            // list only while it is missing or empty.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.UpdateUploadSchoolCommand, m => InitCommand());
        }

        /// <summary>
        /// True only while CheckChanged recomputes IsAllSelected. AllSelecedChanged does nothing
        /// while it is set, so updating the header state is not pushed back onto every week.
        /// </summary>
        private bool IsCheckBoxChanged;
        /// <summary>
        /// 检查变化
        /// </summary>
        private void CheckChanged()
        {
            IsCheckBoxChanged = true;
            if (weekItems != null && weekItems.Count() > 0)
            {
                // All-selected holds only when no week is unselected. With 20 weeks and week 3
                // cleared, FirstOrDefault returns week 3 and IsAllSelected becomes false. An empty
                // or missing list leaves it unchanged.
                IsAllSelected = weekItems.FirstOrDefault(M => !M.IsSelected) == null;
            }
            IsCheckBoxChanged = false;
        }

        private void AllSelecedChanged(bool value)
        {
            if (weekItems != null && !IsCheckBoxChanged)
            {
                foreach (WeekItem item in weekItems)
                {
                    item.IsSelected = value;
                }
                // The collection instance is unchanged, so the notification is raised explicitly
                // for bindings to re-read the items.
                RaisePropertyChanged("WeekItems");
            }
        }

        /// <summary>
        /// 弹出上传中提示
        /// </summary>
        private void ShowUploadingMessage()
        {
            MessageBoxExControl.Default.ShowDialog("提示", "前一次上传操作还未完成，请等待上传完成后在上传。", MessageType.提示, 300, 200, null, false, 3000);
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void InitCommand()
        {
            // Builds one selected item per week from
            // ScheduleHelper.ToWeekly(CommonConst.TotalWeek). Each KeyId becomes the week number,
            // each item gets CheckChanged as its CheckAction, and the week equal to
            // CommonConst.CurWeek is flagged. An existing non-empty list is kept, so selections
            // survive repeated messages.
            if (WeekItems == null || weekItems.Count <= 0)
            {
                List<WeekItem> items = new List<WeekItem>();
                IList<WeeklyInfo> weeklyInfos = ScheduleHelper.ToWeekly(CommonConst.TotalWeek);
                foreach (WeeklyInfo week in weeklyInfos)
                {
                    WeekItem item = new WeekItem();
                    item.WeekNumber = week.KeyId;
                    item.IsSelected = true;
                    item.CheckAction = CheckChanged;
                    if (CommonConst.CurWeek == week.KeyId)
                    {
                        item.IsThisWeek = true;
                    }
                    items.Add(item);
                }
                WeekItems = new ObservableCollection<WeekItem>(items);
            }
        }

        bool isSynConfilict = false;
        private void ShowConflict()
        {
            // isSynConfilict is set only when the admin-domain check refused the upload. In that
            // case the selected week numbers go out under ShowSyncConflict; otherwise
            // ShowUploadConflict is sent. Cancel follows, which resets the dialog, or cancels the
            // service if an upload is still running.
            if (isSynConfilict)
            {
                Messenger.Default.Send(weekItems.Where(M => M.IsSelected).ToList().Select(g => g.WeekNumber).ToList(), MessengerTokenEnum.ShowSyncConflict);
            }
            else
            {
                Messenger.Default.Send(true, MessengerTokenEnum.ShowUploadConflict);
            }
            Cancel();
        }

        /// <summary>
        /// 上传校本
        /// </summary>
        private void UploadSchool()
        {
            // Puts every status property into its in-progress state before validation, so an
            // earlier failure or conflict no longer shows.
            SatartButIsEnabled = false;
            IsUploading = true;
            IsUploadSuccess = true;
            UploadResult = true;
            UploadHint = "等待上传...";
            IsConfilict = false;
            IsStartUpload = false;
            // With no week selected nothing is sent: the hint asks for a selection and the button
            // comes back as "重试".
            if (weekItems.Where(M => M.IsSelected).ToList().Count <= 0)
            {
                UploadHint = "请选择需要上传周次";
                SatartButIsEnabled = true;
                IsUploadSuccess = false;
                IsUploading = false;
                IsStartUpload = false;
                UploadResult = false;
                StartButContent = "重试";
                return;
            }

            Task.Factory.StartNew(() =>
            {
                // The admin-domain check runs on the worker thread. A conflict stops here before
                // the service is called and sets isSynConfilict, so ShowConflict opens the sync
                // conflict list for the selected weeks.
                if (SearchAdminDomainConflict())
                {
                    UploadHint = "您上传的课表在您负责的管理域内存在冲突，不能上传";
                    IsUploadSuccess = false;
                    IsUploading = false;
                    UploadResult = false;
                    IsConfilict = true;
                    isSynConfilict = true;
                    SatartButIsEnabled = true;
                    IsStartUpload = false;
                    StartButContent = "重试";
                }
                else
                {
                    // Passes the term, the user and the selected week numbers. The callback's
                    // info.Status picks one of the branches below.
                    service.UploadSchool(CommonConst.TermId, CommonConst.UserId, weekItems.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList(), (info) =>
                    {
                        switch (info.Status)
                        {
                            // Handles the start and progress statuses, which leave the upload
                            // running, and the failure, busy and conflict statuses, which end it.
                            // A status matched by no case ends it as a failure with an empty hint,
                            // since isReturn starts true.
                            default:
                                string hint = string.Empty;
                                bool conflict = false;
                                bool isReturn = true;
                                bool isUpload = false;
                                switch (info.Status)
                                {
                                    case UploadSchoolStatus.开始上传:
                                        hint = info.Message;
                                        isReturn = false;
                                        break;
                                    case UploadSchoolStatus.正在上传:
                                        isUpload = true;
                                        hint = info.Message;
                                        isReturn = false;
                                        break;
                                    case UploadSchoolStatus.上传失败:
                                        // IsStartUpload is set true here for this status, but the
                                        // UI block below then assigns isUpload, which is false, so
                                        // the final value is false.
                                        StartButContent = "重试";
                                        hint = "上传课表失败！";
                                        SatartButIsEnabled = true;
                                        IsStartUpload = true;
                                        break;
                                    case UploadSchoolStatus.服务器繁忙请稍后再试:
                                        hint = "系统繁忙，请稍后再试！";
                                        StartButContent = "重试";
                                        IsStartUpload = false;
                                        SatartButIsEnabled = true;
                                        break;
                                    case UploadSchoolStatus.冲突和校验:
                                        hint = "上传课表失败，本地课表与服务器课表存在冲突...";
                                        StartButContent = "重试";
                                        SatartButIsEnabled = true;
                                        IsStartUpload = false;
                                        conflict = true;
                                        break;
                                }
                                // hint, conflict, isReturn and isUpload are locals of this
                                // callback, so the UI block applies the values decided for this
                                // status even if another status arrives before it runs.
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    UploadHint = hint;
                                    IsStartUpload = isUpload;
                                    if (isReturn)
                                    {
                                        IsUploadSuccess = false;
                                        IsUploading = false;
                                        UploadResult = false;
                                        IsConfilict = conflict;
                                        // A server conflict also sends the selected week numbers
                                        // under RefreshUploadConflict.
                                        if (conflict)
                                        {
                                            Messenger.Default.Send(weekItems.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList(), MessengerTokenEnum.RefreshUploadConflict);
                                        }
                                        // When the dialog was sent to the background, QuitProcess
                                        // carries false for every ending handled in this branch.
                                        if (isBack)
                                        {
                                            Messenger.Default.Send(false, MessengerTokenEnum.QuitProcess);
                                        }
                                    }
                                });
                                break;
                            // On success this sends RefreshUploadConflict with false and
                            // QuitProcess with true, then calls Cleanup. Cleanup replaces the
                            // "上传成功!" hint with "等待上传...", reselects all weeks and unregisters
                            // this instance from the messenger, so later UpdateUploadSchoolCommand
                            // messages no longer reach it.
                            case UploadSchoolStatus.成功:
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    UploadHint = "上传成功!";
                                    IsUploadSuccess = true;
                                    IsUploading = false;
                                    UploadResult = true;
                                    Messenger.Default.Send(false, MessengerTokenEnum.RefreshUploadConflict);
                                    isBack = false;
                                    SatartButIsEnabled = true;
                                    Messenger.Default.Send(true, MessengerTokenEnum.QuitProcess);
                                    Cleanup();
                                    MessageBoxExControl.Default.ShowDialog("提示", "上传成功。", MessageType.成功, 300, 150, null, false, 3000);
                                });
                                break;
                            // A cancelled upload is not counted as a failure: UploadResult and
                            // IsUploadSuccess stay true and ReturnUpload is sent.
                            case UploadSchoolStatus.中断上传:
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    UploadHint = "上传取消!";
                                    IsUploadSuccess = true;
                                    IsUploading = false;
                                    UploadResult = true;
                                    IsStartUpload = false;
                                    SatartButIsEnabled = true;
                                    isBack = false;
                                    Messenger.Default.Send<bool>(true, MessengerTokenEnum.ReturnUpload);
                                });
                                break;
                            // No data to upload also counts as success; the service's own
                            // info.Message is shown in the dialog.
                            case UploadSchoolStatus.本次上传无数据:
                                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                {
                                    UploadHint = "没有需要上传的数据!";
                                    IsStartUpload = false;
                                    IsUploadSuccess = true;
                                    SatartButIsEnabled = true;
                                    IsUploading = false;
                                    UploadResult = true;
                                    isBack = false;
                                    Messenger.Default.Send(true, MessengerTokenEnum.QuitProcess);
                                    MessageBoxExControl.Default.ShowDialog("提示", info.Message, MessageType.提示, 300, 150, null, false, 3000);
                                });
                                break;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 重试上传
        /// </summary>
        private void RetryUpload()
        {
            UploadSchool();
        }

        /// <summary>
        /// 搜索管理域冲突
        /// </summary>
        /// <returns></returns>
        private bool SearchAdminDomainConflict()
        {
            // Sends the selected weeks under SearchAdminDomianConflict, then a
            // NotificationMessageAction whose callback sets rut on true. Messenger.Send invokes
            // the registered recipients before returning, so rut holds only what a recipient
            // reported during that call. With no recipient or no callback, the result is false.
            bool rut = false;
            Messenger.Default.Send<List<int>>(weekItems.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList(), MessengerTokenEnum.SearchAdminDomianConflict);
            NotificationMessageAction<bool> search = new NotificationMessageAction<bool>("SearchAdminDomian", (res) =>
            {
                if (res)
                {
                    rut = true;
                }
            });
            if (search != null)
            {
                Messenger.Default.Send(search);
            }
            return rut;
        }

        private bool isBack;
        /// <summary>
        /// 后台运行
        /// </summary>
        private void RunBack()
        {
            // isBack makes the failure, busy and conflict outcomes send QuitProcess with false.
            // Success, cancellation and empty outcomes clear it again.
            isBack = true;
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.BackRunDataRefresh);
        }

        bool isCancel;
        /// <summary>
        /// 取消处理
        /// </summary>
        private void Cancel()
        {
            // While an upload runs, Cancel only asks the service to stop and leaves the dialog
            // state to the callback. Otherwise it resets the status properties to their start
            // values and sends ReturnUpload.
            isCancel = true;
            if (isUploading)
            {
                service.CancelUpload();
            }
            else
            {
                UploadHint = "等待上传...";
                UploadResult = true;
                isBack = false;
                isAllSelected = true;
                IsConfilict = false;
                IsUploadSuccess = true;
                IsUploading = false;
                isSynConfilict = false;
                SatartButIsEnabled = true;
                IsStartUpload = false;
                StartButContent = "上传";
                //返回
                Messenger.Default.Send<bool>(true, MessengerTokenEnum.ReturnUpload);
            }
        }

        /// <summary>
        /// Resets the hint and button and reselects all weeks through AllSelecedChanged. It then
        /// runs the base cleanup and removes every messenger registration of this instance,
        /// including the one made in the constructor.
        /// </summary>
        public override void Cleanup()
        {
            UploadHint = "等待上传...";     
            StartButContent = "上传";
            IsStartUpload = false;
            AllSelecedChanged(true);
            base.Cleanup();
            Messenger.Default.Unregister(this);
        }
    }
}
