/*
 * Drives a data-loading screen: Init starts a download on a pool thread, and the service reports
 * each finished stage to LoadDataComplete with a stage index and a success flag. Stages 0 to 2 set
 * the progress bar to a fixed value, show a red or green status and start Progress, which then
 * ticks the bar forward in the background. Stage 3 ends the load, re-enables the retry and cancel
 * commands and, if every stage succeeded, sends messages so other views reload for the cached
 * term. mIsLoadSuccess is shared by all stages and read only at stage 3.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using CommonHelper;
using System;
using System.Threading;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ViewModels.ViewObject;

namespace RenbeZo.ViewModels
{
    public class LoadDataViewModel : ViewModelBase
    {
        private readonly ILoadDataService mDataService;
        /// <summary>
        /// Commands are attached by RegisterEvent to the object created in the field initializer,
        /// so an object assigned here later carries no commands unless the caller sets them.
        /// </summary>
        public LoadDataObject ViewObject
        {
            get { return this.mViewObject; }
            set
            {
                if (this.mViewObject == value) { return; }
                this.mViewObject = value;
                RaisePropertyChanged("ViewObject");
            }
        }

        LoadDataObject mViewObject = new LoadDataObject();

        /// <summary>
        /// Set true at the start of every load (Init, also reached by a retry) and false when any
        /// step fails.
        /// </summary>
        bool mIsLoadSuccess = true;

        /// <summary>
        /// The field initializer for mViewObject runs before this body, so RegisterEvent always
        /// finds a non-null ViewObject.
        /// </summary>
        public LoadDataViewModel(ILoadDataService dataService)
        {
            mDataService = dataService;
            RegisterEvent();
        }

        /// <summary>
        /// The retry and cancel commands stay disabled until stage 3 re-enables them, so a second
        /// load cannot start while one is running through these buttons.
        /// </summary>
        public void Init()
        {
            mIsLoadSuccess = true;
            ViewObject.CanCancel = false;
            ViewObject.CanTryAgain = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    mDataService.DownLoadData(CommonConst.TermId, CommonConst.UserId, LoadDataComplete);
                }
                catch (Exception ex)
                {
                    Log.SaveLogAndUpload(GetType(), "应用程序异常(下载所有数据)", ex);
                    // Reporting a failed stage 3 marks the load as failed and still re-enables the
                    // buttons, so the user can retry after an exception.
                    LoadDataComplete(3, false);
                }
            });
        }

        private void RegisterEvent()
        {
            ViewObject.TryAgainCommand = new RelayCommand(TryAgain);
            ViewObject.CancelCommand = new RelayCommand(CancelLoad);
            // The page load command runs Init, so loading begins when the view loads and again on
            // each retry.
            ViewObject.PageLoadCommand = new RelayCommand(Init);
        }

        private void LoadDataComplete(int value, bool result)
        {
            // A failure is latched: a later successful stage does not reset the flag, only the
            // next Init does.
            if (!result)
            {
                mIsLoadSuccess = false;
            }
            switch (value)
            {
                // 基表数据
                case 0:
                    ViewObject.SuccessRate = 15;
                    SetSchedule(result ? "基表数据更新成功" : "基表数据更新失败", !result);
                    ViewObject.BasicInfoImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    // Example: the bar is set to 15, then Progress adds 1 every 250 ms; after ten
                    // ticks it reaches 25, shows the next step's text in gray and stops.
                    Progress(250, 40, 25, "正在更新教学任务...");
                    break;
                // 教学任务
                case 1:
                    ViewObject.SuccessRate = 40;
                    SetSchedule(result ? "教学任务更新成功" : "教学任务更新失败", !result);
                    ViewObject.TeachingTaskImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    Progress(200, 70, 50, "正在更新课表数据...");

                    // Grid refresh messages are sent only for real data, not for dummy data.
                    if (!CommonConst.IsDummyData)
                    {
                        Messenger.Default.Send("", MessengerTokenEnum.ArrangeData_Refresh);
                        Messenger.Default.Send("", MessengerTokenEnum.PKConditionDataGrid_Refresh);
                    }
                    break;
                // 课表数据
                case 2:
                    ViewObject.SuccessRate = 70;
                    SetSchedule(result ? "课表数据更新成功" : "课表数据更新失败", !result);
                    ViewObject.ScheduleTooltipImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    Progress(100, 100, 80, "正在完成操作...");
                    break;
                // 完成操作
                case 3:
                    // The UI update is posted through the dispatcher, because this callback may
                    // arrive on the pool thread that ran the download.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.CompleteImage = mIsLoadSuccess ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                        if (mIsLoadSuccess)
                        {
                            SetSchedule("加载完成", false);
                        }
                        else
                        {
                            SetSchedule("加载失败", true);
                        }
                        ViewObject.CanCancel = true;
                        ViewObject.CanTryAgain = true;
                    });

                    if (mIsLoadSuccess)
                    {
                        string termName = string.Empty;
                        // The term name stays empty when the cache has no "term" entry; the name
                        // is captured here so the UI-thread lambda sends it with TermSelected.
                        if (MemoryCacheHelper.Default.Get("term") != null)
                        {
                            termName = (MemoryCacheHelper.Default.Get("term") as TermInfo).M_Name;
                        }
                        CommonConst.IsInitComplete = true;
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {

                                Messenger.Default.Send<string>(null, "ClearBaseData");
                                Messenger.Default.Send<string>(termName, "TermSelected");
                            }
                        );
                    }
                    break;
            }
        }

        /// <summary>
        /// Same success path as stage 3, but it also sends CloseLoadData before the other two
        /// messages.
        /// </summary>
        private void LoadSuccess()
        {
            string termName = string.Empty;
            if (MemoryCacheHelper.Default.Get("term") != null)
            {
                termName = (MemoryCacheHelper.Default.Get("term") as TermInfo).M_Name;
            }
            CommonConst.IsInitComplete = true;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<string>(null, "CloseLoadData");
                    Messenger.Default.Send<string>(null, "ClearBaseData");
                    Messenger.Default.Send<string>(termName, "TermSelected");
                }
            );
        }

        private void SetSchedule(string message, bool isError)
        {
            ViewObject.Schedule = message;
            ViewObject.ScheduleColor = isError ? "Red" : "Green";
        }

        /// <summary>
        /// Each call queues one tick: it sleeps msec, adds 1 to SuccessRate while it is below
        /// maxValue, and queues itself again until the rate equals ingValue or reaches maxValue. If
        /// the rate already starts past ingValue, the ticks run up to maxValue and no text is
        /// shown. SuccessRate is changed on the pool thread, while only the status text goes
        /// through the dispatcher.
        /// </summary>
        private void Progress(int msec, int maxValue, int ingValue, string ingText)
        {
            ThreadPool.QueueUserWorkItem(o =>
                {
                    Thread.Sleep(msec);
                    if (ViewObject.SuccessRate < maxValue)
                    {
                        ViewObject.SuccessRate += 1;
                    }
                    if (ViewObject.SuccessRate == ingValue)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                ViewObject.Schedule = ingText;
                                ViewObject.ScheduleColor = "Gray";
                            });
                    }
                    else
                    {
                        if (ViewObject.SuccessRate < maxValue)
                        {
                            Progress(msec, maxValue, ingValue, ingText);
                        }
                    }
                });
        }

        public void TryAgain()
        {
            Init();
        }

        /// <summary>
        /// Cancelling sends the four messages in this order and does not stop a download already
        /// queued by Init.
        /// </summary>
        public void CancelLoad()
        {
            Messenger.Default.Send<string>(null, "CloseLoadData");
            Messenger.Default.Send<string>(null, "CancelLoadData");
            Messenger.Default.Send<string>(null, "ReTermSelect");
            Messenger.Default.Send<string>(null, "OpenTermSelect");
        }
    }
}
