/*
 * Runs the term-selection window. On a pool thread it fetches the term list and preselects a term.
 * After the user confirms, or automatically for the term saved in configuration, it loads that
 * term's data through the injected ILoadDataService and reports progress on the bound
 * SelectTermObject. Loading runs SelectedTermOk, then SelectedTerm, then InitData. InitData
 * downloads everything through DownAllData, re-fetches through GetJxjhDataAndDeleteThisPC or
 * GetJXTechPlan, or reuses local data. The service reports each stage through LoadDataComplete as
 * stages 0 to 3, and a successful finish ends in LoadSuccess, which saves the term id and sends
 * messages that close the window. State is shared with the rest of the program through
 * CommonConst, the cache keys "user" and "term", and Messenger tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using RenbeZo.ViewModels.ViewObject;
using RenbeZo.Global;
using CommonHelper.Exceptions;
using System.Runtime.Caching;
using CommonHelper;

namespace RenbeZo.ViewModels
{
    public class SelectTermViewModel : ViewModelBase
    {
        #region 字段属性
        /// <summary>
        /// Bound object for the window. Many methods write to it from pool or task threads, while
        /// the Schedule text and color are mostly set through the UI dispatcher.
        /// </summary>
        private SelectTermObject mViewObject = new SelectTermObject();

        public SelectTermObject ViewObject
        {
            get { return mViewObject; }
            set
            {
                // Assigning the same instance again raises no change notification.
                if (mViewObject == value)
                    return;
                mViewObject = value;
                RaisePropertyChanged("ViewObject");
            }
        }

        /// <summary>
        /// Set back to true when SearchTerms or SelectedTermOk starts, and set to false when any
        /// stage reports failure or a load throws. LoadDataComplete stage 3 reads it to choose
        /// between LoadSuccess and the retry state, and SelectedTerm reads it when deciding whether
        /// to request an upload.
        /// </summary>
        private bool mIsLoadSuccess = true;

        /// <summary>
        /// Term id read from configuration by GetConfigTermInfo and SelectedTerm. When it is empty,
        /// InitData always takes the full-download path.
        /// </summary>
        private string mTermId = string.Empty;//之前登录的学期的id

        /// <summary>
        /// 初始化数据(是否需要用到用户+学期信息)
        /// </summary>
        private bool IsInitData = true;

        /// <summary>
        /// 判断是否是配置文件中保存的选中学期选择时加载数据状态
        /// </summary>
        private bool IsinitialLoad;

        /// <summary>
        /// 表示只要加载的学期
        /// </summary>
        private bool banPageInit;

        /// <summary>
        /// 计时器
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// 是否为同步课表，切换账号导致
        /// </summary>
        private bool IsSyncCourse;

        /// <summary>
        /// 当前选择的学期ID
        /// </summary>
        private string thisSltTremId;

        /// <summary>
        /// Every data call goes through this service. Calls that take a (value, result) callback
        /// route each stage into LoadDataComplete.
        /// </summary>
        private readonly ILoadDataService mDataService;

        /// <summary>
        ///  判断是否是加载成功
        /// </summary>
        private bool IsLoadedSucceed;
        #endregion

        #region 构造函数

        /// <summary>
        /// RegisterEvent runs before SearchTerms so the commands exist before any term is selected.
        /// SearchTerms(true) sleeps 500 ms on the calling thread before queuing its work, so
        /// construction takes at least that long.
        /// </summary>
        public SelectTermViewModel(ILoadDataService dataService)
        {
            // Each "Loaded" message resets the loading panel through ThisSelectTremIsLoad.
            Messenger.Default.Register<string>(this, "Loaded", (o) =>
            {
                ThisSelectTremIsLoad();
            });
            // The sender passes a callback that receives whether closing may go on. When
            // IsLoadedSucceed is true the callback gets true at once. Otherwise, on the UI thread,
            // an OK/Cancel prompt is shown, choosing OK ends the process with exit code 0, and the
            // callback is then handed false.
            Messenger.Default.Register<Action<bool>>(this, "closingTermSelect", (T) =>
            {
                bool backValue = true;
                if (!IsLoadedSucceed)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        MessageBoxExControl messageBox = MessageBoxExControl.Default;
                        messageBox.OkText = "确定";
                        messageBox.CancelText = "取消";
                        messageBox.IsShowTaskBar = false;
                        messageBox.ShowDialog("退出提示", "确定要退出程序？",
                            MessageType.Question, MessageBoxButtonType.OkCancel, 400, 200, o =>
                            {
                                if (o == MessageBoxResultType.OK)
                                {
                                    Environment.Exit(0);
                                }
                                else
                                {
                                    backValue = false;
                                }
                            });
                        T(backValue = false);
                    });
                    // Returning here keeps the callback from being invoked a second time with true
                    // on the unsuccessful path.
                    return;
                }
                T(backValue);
            });
            mDataService = dataService;
            RegisterEvent();
            SearchTerms(true);
        }
        #endregion

        /// <summary>
        /// Asks the service for the teaching plan of the current CommonConst.UserId and
        /// CommonConst.TermId, and feeds stage results to LoadDataComplete. InitData calls it for
        /// the same user when GetDataByTermId finds no local data.
        /// </summary>
        public void GetJXTechPlan()
        {
            try
            {
                mDataService.GetJXTechPlanById(CommonConst.UserId, CommonConst.TermId, (value, result) =>
                {
                    LoadDataComplete(value, result);
                });
            }
            catch (PKException e2) //自定义异常
            {
                // CommonConst.TermId is restored from configuration before SaveAsTermId("") clears
                // the saved term. With that entry empty, GetConfigTermInfo will not auto-load a
                // term at the next start.
                CommonConst.TermId = mDataService.GetTermIdConfig();
                Thread.Sleep(2000);
                mIsLoadSuccess = false;
                ViewObject.ButText = "重  试";
                IsLoadedSucceed = false;
                ViewObject.ComIsEnabled = true;
                ViewObject.ImgIsEnabled = true;
                mDataService.SaveAsTermId("");
                mIsLoadSuccess = false;
                ViewObject.CanTryAgain = true;
                Thread.Sleep(100);

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // A PKException shows its own message in red, while other exceptions below
                    // show a fixed failure text and set SuccessRate to 100.
                    ViewObject.Schedule = e2.Message;
                    ViewObject.ScheduleColor = "Red";
                });
                ViewObject.CanCancel = true;
                Log.SaveLogAndUpload(typeof(SelectTermViewModel), e2);
            }
            catch (Exception e2)
            {
                CommonConst.TermId = mDataService.GetTermIdConfig();
                mIsLoadSuccess = false;
                ViewObject.ComIsEnabled = true;
                ViewObject.ImgIsEnabled = true;
                IsLoadedSucceed = false;
                mDataService.SaveAsTermId("");
                mIsLoadSuccess = false;
                ViewObject.ButText = "重  试";
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ViewObject.Schedule = "加载数据失败";
                    ViewObject.ScheduleColor = "Red";
                });
                ViewObject.CanCancel = true;
                ViewObject.CanTryAgain = true;
                ViewObject.SuccessRate = 100;
                Log.SaveLogAndUpload(typeof(SelectTermViewModel), "加载数据失败", e2);
            }
        }

        /// <summary>
        /// 获取服务器时间
        /// </summary>
        private void GetServerTime()
        {
            // Seeds the locally counted clock with the server's time and logs the value.
            DateTime dt = mDataService.GetServerTime();
            Log.SaveAs(GetType(), "##397#服务器 Time=" + dt);
            UpdateServerTime(dt);
        }

        /// <summary>
        /// 更新服务器时间
        /// </summary>
        /// <param name="time"></param>
        private void UpdateServerTime(DateTime time)
        {
            // When the timer already exists it is disabled while the new time is written and then
            // enabled again, so the one-second counting restarts from the server value.
            if (timer != null)
            {
                timer.Enabled = false;
                CommonConst.DtTimeNow = time;
                timer.Enabled = true;
            }
            else
            {
                CommonConst.DtTimeNow = time;
                // A 1000 ms System.Timers.Timer repeats by default and raises Elapsed on a pool
                // thread.
                timer = new System.Timers.Timer(1000) { };
                timer.Elapsed += TimerOnElapsed;
                timer.Start();
            }
        }

        /// <summary>
        /// 事件时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="elapsedEventArgs"></param>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // Adds one second per tick, so DtTimeNow is the last server reading plus the elapsed
            // ticks. Each tick also broadcasts LoadDataCenterTimeCount with a null payload.
            CommonConst.DtTimeNow = CommonConst.DtTimeNow.AddSeconds(1);
            Messenger.Default.Send<string>(null, MessengerTokenEnum.LoadDataCenterTimeCount);
        }

        /// <summary>
        /// 从PC重新获得数据
        /// schoolCourseTask
        /// </summary>
        public void GetJxjhDataAndDeleteThisPC()
        {
            // Works like GetJXTechPlan but calls GetWebJxjhData. InitData uses it when the user
            // saved with the last login differs from CommonConst.UserId, and failures get the same
            // retry-state handling.
            try
            {
                //业务：这个方法又要删除PC的本地数据，又要去重新下载。如果有异地登录。
                //这个后台服务器上删除本机的课表数据
                mDataService.GetWebJxjhData(CommonConst.UserId, CommonConst.TermId, (value, result) =>
                {
                    LoadDataComplete(value, result);
                });
            }
            catch (PKException e2) //自定义异常
            {
                CommonConst.TermId = mDataService.GetTermIdConfig();
                Thread.Sleep(2000);
                mIsLoadSuccess = false;
                ViewObject.ButText = "重  试";
                IsLoadedSucceed = false;
                ViewObject.ComIsEnabled = true;
                ViewObject.ImgIsEnabled = true;
                mDataService.SaveAsTermId("");
                mIsLoadSuccess = false;
                ViewObject.CanTryAgain = true;
                Thread.Sleep(100);

                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ViewObject.Schedule = e2.Message;
                    ViewObject.ScheduleColor = "Red";
                });
                ViewObject.CanCancel = true;
                Log.SaveLogAndUpload(typeof(SelectTermViewModel), e2);
            }
            catch (Exception e2)
            {
                CommonConst.TermId = mDataService.GetTermIdConfig();
                mIsLoadSuccess = false;
                ViewObject.ComIsEnabled = true;
                ViewObject.ImgIsEnabled = true;
                IsLoadedSucceed = false;
                mDataService.SaveAsTermId("");
                mIsLoadSuccess = false;
                ViewObject.ButText = "重  试";
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ViewObject.Schedule = "加载数据失败";
                    ViewObject.ScheduleColor = "Red";
                });
                ViewObject.CanCancel = true;
                ViewObject.CanTryAgain = true;
                ViewObject.SuccessRate = 100;
                Log.SaveLogAndUpload(typeof(SelectTermViewModel), "加载数据失败", e2);
            }
        }

        /// <summary>
        /// 下载所有数据
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="userId"></param>
        public void DownAllData(string termId, string userId)
        {
            // The download and its error handling run inside the queued work item, so exceptions
            // are caught there and never leave the pool thread.
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    mDataService.DownLoadData(termId, userId,
                       (value, result) =>
                       {
                           LoadDataComplete(value, result);
                       });
                }
                catch (PKException e1) //自定义异常
                {
                    // Restores CommonConst.TermId from configuration, then clears the saved term.
                    // Like the other loaders, it leaves Retry enabled with the combo box and
                    // refresh image usable.
                    CommonConst.TermId = mDataService.GetTermIdConfig();
                    Thread.Sleep(2000);
                    ViewObject.ButText = "重  试";
                    IsLoadedSucceed = false;
                    ViewObject.ComIsEnabled = true;
                    ViewObject.ImgIsEnabled = true;
                    mDataService.SaveAsTermId("");
                    mIsLoadSuccess = false;
                    ViewObject.CanTryAgain = true;
                    Thread.Sleep(100);

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.Schedule = e1.Message;
                        ViewObject.ScheduleColor = "Red";
                    });
                    ViewObject.CanCancel = true;
                }
                catch (Exception ex)
                {
                    CommonConst.TermId = mDataService.GetTermIdConfig();
                    ViewObject.ComIsEnabled = true;
                    ViewObject.ImgIsEnabled = true;
                    IsLoadedSucceed = false;
                    mDataService.SaveAsTermId("");
                    mIsLoadSuccess = false;
                    ViewObject.ButText = "重  试";
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.Schedule = "加载数据失败";
                        ViewObject.ScheduleColor = "Red";
                    });
                    ViewObject.CanCancel = true;
                    ViewObject.CanTryAgain = true;
                    ViewObject.SuccessRate = 100;
                    Log.SaveLogAndUpload(GetType(), "应用程序异常(下载所有数据)", ex);
                }
            });
        }

        /// <summary>
        /// 初始化学期数据
        /// </summary>
        public void InitData()
        {
            // The user and term ids are read from the cache on the calling thread before the work
            // is queued. Each stays empty when its cache entry is absent.
            string userId = string.Empty;
            if (MemoryCacheHelper.Default.Get("user") != null)
            {
                userId = (MemoryCacheHelper.Default.Get("user") as SysUserInfo).M_ID;
            }
            string termId = string.Empty;
            if (MemoryCacheHelper.Default.Get("term") != null)
            {
                termId = (MemoryCacheHelper.Default.Get("term") as TermInfo).M_ID;
            }

            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                // The returned dictionary holds the previous login's "UseUrl" and "UseUserID",
                // which are compared below.
                Dictionary<string, object> newlyLoginUrl = mDataService.GetNewlyLoginUrl();
                var shellService = SimpleIoc.Default.GetInstance<IShellService>();
                //读取配置文件中保存的登录Url，用户Id，学期Id
                if (!CommonConst.IsDummyData)
                {
                    shellService.DetectionPCIsData();
                }

                // A full download through DownAllData happens in any of these cases: the service
                // reports that the login loaded no data, there is no previous-login record, dummy
                // data is in use, or no term is saved. DownAllData queues its own work, so this
                // item returns straight away.
                if (!mDataService.LoginIsLoadDate() || newlyLoginUrl == null || CommonConst.IsDummyData ||
                    string.IsNullOrEmpty(mTermId))
                {
                    DownAllData(termId, userId); //这里面加载了学期数据
                    IsInitData = false;
                    IsinitialLoad = false;
                    return;
                }
                var tid = (ViewObject.SelectedTerm as TermInfo).M_ID.ToString();
                // A changed server URL, or a multi-location login flagged by CheckUserLogin in
                // SelectedTerm, also forces a full download.
                if (!CommonConst.Url.Equals(newlyLoginUrl["UseUrl"].ToString()) || //换服务器地址
                    IsSyncCourse || string.IsNullOrEmpty(mTermId)) //是同步课表预警 //代表 UseTerm为空
                {
                    DownAllData(termId, userId);//这里面加载了学期数据
                    IsInitData = false;
                    return;
                }

                // Clears stored schedule results for every listed term id before data is reused or
                // re-fetched. This relies on ItemsSource having been filled by SearchTerms.
                mDataService.CleanScheduleResultByTeamID(ViewObject.ItemsSource.Select(T => T.M_ID).ToArray());

                    // A different user gets refreshed base data and a server re-fetch. The same
                    // user reuses local data when GetDataByTermId finds it.
                    if (newlyLoginUrl["UseUserID"].ToString() != CommonConst.UserId) //换用户
                    {
                        CommonDataHelper.SearchBaseData();
                        ViewObject.BasicInfoImage = "Image_LoadData_LoadItemComplete";
                        GetJxjhDataAndDeleteThisPC();
                    }
                    else //同一用户，重复登录
                    {
                        //清除左侧班级检索中间临时数据
                        Messenger.Default.Send<string>(null, "ClearBaseData");
                        CommonDataHelper.SearchBaseData();
                        ViewObject.BasicInfoImage = "Image_LoadData_LoadItemComplete";
                        ViewObject.SuccessRate = 40;
                        Thread.Sleep(200);
                        // With local data found, the stages are shown through timed Progress calls
                        // and finished by LoadPageData, which calls LoadSuccess. For example, with
                        // SuccessRate at 40, Progress(0, 50, 50, ...) raises it by one ten times
                        // and sets the text at 50. When no local data is found, GetJXTechPlan
                        // loads from the server instead.
                        if (mDataService.GetDataByTermId((ViewObject.SelectedTerm as TermInfo).M_ID))
                        {
                            Progress(0, 50, 50, "正在更新教学任务...");
                            ViewObject.TeachingTaskImage = "Image_LoadData_LoadItemComplete";
                            SetSchedule("教学任务更新成功", false);
                            Thread.Sleep(1000);
                            Progress(0, 70, 70, "正在更新课表数据...");
                            Thread.Sleep(1000);
                            ViewObject.SuccessRate = 70;
                            SetSchedule("课表数据更新成功", false);
                            ViewObject.ScheduleTooltipImage = "Image_LoadData_LoadItemComplete";
                            Thread.Sleep(1000);
                            //更新页面的数据
                            LoadPageData();
                            Progress(0, 100, 100, "正在完成操作...");
                            ViewObject.CompleteImage = "Image_LoadData_LoadItemComplete";
                        }
                        else
                        {
                            GetJXTechPlan();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in this work item puts the panel into the retry state. It is
                    // only logged locally through Log.SaveAs.
                    IsLoadedSucceed = false;
                    mIsLoadSuccess = false;
                    ViewObject.ButText = "重  试";
                    ViewObject.ComIsEnabled = true;
                    ViewObject.ImgIsEnabled = true;
                    ViewObject.CanTryAgain = true;
                    ViewObject.CanCancel = true;
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.Schedule = "加载数据失败";
                        ViewObject.ScheduleColor = "Red";
                    });
                    Log.SaveAs(GetType(), "学期数据初始化失败", ex);
                }
            });
        }

        /// <summary>
        /// 重置页面
        /// </summary>
        private void ResetPage()
        {
            // Restores the panel to its pre-load look: all four stage images blank, height 330,
            // progress 0, controls enabled and the start button text.
            const string loadItemNull = "Image_LoadData_LoadItemNull";      //默认图片
            ViewObject.IsShowLoadGrid = Visibility.Visible;
            ViewObject.BasicInfoImage = loadItemNull;
            ViewObject.TeachingTaskImage = loadItemNull;
            ViewObject.ScheduleTooltipImage = loadItemNull;
            ViewObject.CompleteImage = loadItemNull;
            ViewObject.WinHeight = 330;
            ViewObject.SuccessRate = 0;
            ViewObject.ImgIsEnabled = true;
            ViewObject.ComIsEnabled = true;
            ViewObject.TermFailure = false;
            ViewObject.ButText = "开始加载";

        }

        /// <summary>
        /// 当前选择学期账号是否加载
        /// </summary>
        public void ThisSelectTremIsLoad()
        {
            // ResetPage and disabling Retry always happen. While an automatic term search is
            // running (banPageInit), nothing more is written. Reselecting the term that was last
            // loaded successfully shows a red notice, and any other term shows the not-started
            // state with Retry enabled.
            ResetPage();
            ViewObject.CanTryAgain = false;
            if (banPageInit) return;
            if (!string.IsNullOrEmpty(thisSltTremId) &&
                thisSltTremId == (ViewObject.SelectedTerm as TermInfo).M_ID &&
                IsLoadedSucceed)
            {
                ViewObject.Schedule = "已经加载此学期的数据，无需重复加载！";
                ViewObject.ScheduleColor = "Red";
            }
            else
            {
                ViewObject.Schedule = "未开始";
                ViewObject.ScheduleColor = "Green";
                mViewObject.CanTryAgain = true;
                Thread.Sleep(100);
                // SuccessRate was just reset to 0, so Progress(0, 0, 0, ...) adds nothing. Because
                // 0 equals ingValue, it rewrites the same text on the UI thread with the color
                // Gray.
                Progress(0, 0, 0, "未开始");
            }
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        private void RegisterEvent()
        {
            // Retry and OK both run SelectedTermOk. PageLoad and SelectTrem both end in
            // ThisSelectTremIsLoad, and Cancel only broadcasts CloseSelectTerm.
            ViewObject.TryAgainCommand = new RelayCommand(SelectedTermOk);
            ViewObject.RefreshCommand = new RelayCommand(UpdateTrem);
            ViewObject.SelectTremCommand = new RelayCommand(ThisSelectTremChange);
            ViewObject.OkCommand = new RelayCommand(SelectedTermOk);
            ViewObject.CancelCommand = new RelayCommand(() => Messenger.Default.Send<string>(null, "CloseSelectTerm"));
            ViewObject.PageLoadCommand = new RelayCommand(ThisSelectTremIsLoad);
        }

        /// <summary>
        /// 手动更新学期数据命令
        /// </summary>
        private void UpdateTrem()
        {
            // Passing false leaves banPageInit unset and makes GetConfigTermInfo select the first
            // term instead of auto-loading the saved one.
            SearchTerms(false);//学期数据
        }

        /// <summary>
        /// 改变学期命令
        /// </summary>
        private void ThisSelectTremChange()
        {
            ThisSelectTremIsLoad();
        }

        /// <summary>
        /// 加载页面数据
        /// </summary>
        public void LoadPageData()
        {
            //更新页面上的数据情况
            CommonDataHelper.SearchTeachPlan();
            // Used only on the local-data path of InitData. Clearing IsInitData afterwards makes
            // the next SelectedTerm go through the upload wait or upload request.
            if (!CommonConst.IsDummyData)
            {
                Messenger.Default.Send("", MessengerTokenEnum.SearchResults);
            }

            LoadSuccess();
            IsInitData = false;
        }

        /// <summary>
        /// 加载成功的操作
        /// </summary>
        private void LoadSuccess()
        {
            // Saves the loaded term id to configuration so the next automatic start selects and
            // loads it. Setting IsLoadedSucceed lets the window close without a prompt and marks
            // the term as already loaded for ThisSelectTremIsLoad.
            mDataService.SaveAsTermId((ViewObject.SelectedTerm as TermInfo).M_ID);
            IsLoadedSucceed = true;
            string termName = string.Empty;
            if (MemoryCacheHelper.Default.Get("term") != null)
            {
                termName = (MemoryCacheHelper.Default.Get("term") as TermInfo).M_Name;
            }
            // With real data, it saves the user's init info and sets IsStartSyncTask, which
            // SelectedTerm clears at the start of the next load.
            if (!CommonConst.IsDummyData)
            {
                mDataService.SaveUserInitDataInfo();
                CommonConst.IsStartSyncTask = true;
            }

            // On the UI thread it marks initialization complete and broadcasts the term name,
            // which is empty when no "term" is cached. It then closes the window and asks for
            // conditions to be read, in that order.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                CommonConst.IsInitComplete = true;
                Messenger.Default.Send<string>(termName, "TermSelected");
                Messenger.Default.Send<string>(termName, MessengerTokenEnum.TermChanged);
                Messenger.Default.Send<string>(null, "CloseSelectTerm");
                Messenger.Default.Send<string>(null, "ReadCondition");
               
            });
        }

        /// <summary>
        /// 加载学期数据
        /// </summary>
        /// <param name="IsAutoLoad"></param>
        public void SearchTerms(bool IsAutoLoad = true)
        {
            // An automatic search sets banPageInit so "Loaded" messages meanwhile only reset the
            // panel. The finally block clears it. The window stays at height 170 with the controls
            // disabled until terms arrive.
            if (IsAutoLoad)
            {
                banPageInit = true;
            }

            Thread.Sleep(500);
            ViewObject.WinHeight = 170;
            mIsLoadSuccess = true;
            ViewObject.ImgIsEnabled = false;
            ViewObject.ComIsEnabled = false;
            ViewObject.TermFailure = false;
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    Messenger.Default.Send<string>(null, "PlayLoadDongHua");
                    ViewObject.TermBusy = true;
                    ViewObject.ItemsSource = mDataService.SearchTerms();
                    if (ViewObject.ItemsSource != null && ViewObject.ItemsSource.Count > 0)
                    {
                        Messenger.Default.Send<string>(null, "CloseLoadDongHua");
                        ViewObject.TermBusy = false;

                        ViewObject.WinHeight = 330;
                        ViewObject.IsShowLoadGrid = Visibility.Visible;

                        // The term with M_Status 1 is preferred and gets a label appended to its
                        // M_Name. When no term has that status, the first term is used.
                        TermInfo data = ViewObject.ItemsSource.FirstOrDefault(T => T.M_Status == 1);
                        if (data != null)
                        {
                            data.M_Name = data.M_Name + "【当前学期】";
                        }
                        else
                        {
                            data = ViewObject.ItemsSource.FirstOrDefault();
                        }
                        Thread.Sleep(500);
                        ViewObject.SelectedTerm = data;  //学期下拉列表框
                        // Runs on the same pool thread. In automatic mode it may start loading the
                        // saved term right away.
                        GetConfigTermInfo(IsAutoLoad);  //配置文件缓存中的学期
                    }
                    else  //没有加载到学期数据  服务作器维护或未知问题
                    {
                        // A null or empty list leaves the window in the failure layout. Only the
                        // refresh image is enabled, so the user can retry the search.
                        ViewObject.WinHeight = 170;
                        ViewObject.TermBusy = false;
                        ViewObject.TermFailure = true;

                        //是根本就没有登录成功的//更新按钮可用 点击可以获得所有的URL数据。
                        ViewObject.ImgIsEnabled = true;
                        ViewObject.ComIsEnabled = false;
                    }
                }
                catch (Exception ex)
                {
                    ViewObject.WinHeight = 170;
                    ViewObject.ImgIsEnabled = true;
                    ViewObject.TermBusy = false;
                    ViewObject.TermFailure = true;
                    ViewObject.ComIsEnabled = false;

                    Log.SaveLogAndUpload(GetType(), "应用程序异常(加载学期失败)", ex);
                }
                finally
                {
                    // Whatever the outcome, banPageInit is cleared and the server time is
                    // refreshed, which starts or resets the clock timer.
                    banPageInit = false;
                    GetServerTime();
                }
            });
        }

        /// <summary>
        /// 根据配置文件的学期ID选中相应的学期
        /// </summary>
        /// <param name="IsAutoLoad"></param>
        public void GetConfigTermInfo(bool IsAutoLoad = true)
        {
            // With no saved term, it enables the controls and keeps the selection made by
            // SearchTerms, in manual mode too. In automatic mode a saved term found in the list is
            // selected, cached and loaded at once. A saved term missing from the list leaves the
            // default selection for the user. In manual mode the first listed term is selected and
            // the panel is reset.
            mTermId = mDataService.GetTermIdConfig();
            if (string.IsNullOrEmpty(mTermId))
            {
                ViewObject.CanOk = true;
                ViewObject.ComIsEnabled = true;
                ViewObject.CanTryAgain = true;
                ViewObject.ImgIsEnabled = true;
                return;
            }
            if (ViewObject.ItemsSource != null && ViewObject.ItemsSource.Count > 0)
            {
                if (IsAutoLoad)//如果为真，则是程序加载选中学期
                {
                    TermInfo termData = ViewObject.ItemsSource.FirstOrDefault(n => n.M_ID == mTermId);
                    if (termData != null)//配置文件中的学期存在
                    {
                        ViewObject.SelectedTerm = termData;
                        // The "term" entry is removed from MemoryCache.Default before the helper
                        // adds the new selection. Other methods read the selected term back
                        // through MemoryCacheHelper.Default.Get("term").
                        if (MemoryCache.Default.Contains("term"))
                        {
                            MemoryCache.Default.Remove("term");
                        }
                        MemoryCacheHelper.Default.Add("term", ViewObject.SelectedTerm, null, null);
                        SelectedTermOk();
                    }
                    else //否则选中当前学期
                    {
                        ViewObject.CanOk = true;
                        ViewObject.ComIsEnabled = true;
                        ViewObject.CanTryAgain = true;
                        ViewObject.ImgIsEnabled = true;
                    }
                }
                else  //手动加载的学期，默认选中
                {
                    ViewObject.SelectedTerm = ViewObject.ItemsSource.FirstOrDefault();  //或当学期
                    ViewObject.CanOk = true;
                    ViewObject.ComIsEnabled = true;
                    ViewObject.CanTryAgain = true;
                    ViewObject.ImgIsEnabled = true;
                    ThisSelectTremIsLoad();
                }
            }
        }

        /// <summary>
        /// 选中的学期更新数据功能
        /// </summary>
        public void SelectedTermOk()
        {
            // Does nothing when no term is selected or its id is empty. It prepares the panel on
            // the calling thread, and InhibitBut disables the controls and clears IsLoadedSucceed.
            // SelectedTerm then runs on a task after 200 ms.
            if (ViewObject.SelectedTerm == null || string.IsNullOrEmpty((ViewObject.SelectedTerm as TermInfo).M_ID)) return;
            ViewObject.SuccessRate = 0;
            ViewObject.Schedule = "正在加载基表数据...";
            ViewObject.ScheduleColor = "Gray";
            ViewObject.CanCancel = false;
            mIsLoadSuccess = true;
            Progress(0, 5, 0, "正在更新基表数据...");
            ViewObject.CanTryAgain = false;
            InhibitBut();
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(200);
                SelectedTerm();
            });
        }

        /// <summary>
        /// 加载选中学期
        /// </summary>
        public void SelectedTerm()
        {
            // After the first load (IsInitData false), a running upload is awaited by polling
            // IsOnSyncData every 100 ms, blocking this task thread until the flag clears. If no
            // upload is running, a saved term exists and mIsLoadSuccess is set, an UploadPCData
            // message is sent synchronously on the UI dispatcher first.
            CommonConst.IsStartSyncTask = false;
            //注：加载某学期后，点击数据各种上传，此时后台程序停止运行，上一次的数据不能同步(正在排课除外)
            if (!IsInitData)
            {
                if (CommonConst.IsOnSyncData)//IsOnSyncData目前指的是数据上传
                {
                    CommonConst.IsStartSyncTask = false;
                    Log.SaveAs(GetType(), "####切换学期-《《开始加载》》正在等待数据上传####【时间" + DateTime.Now.ToString("yyyy-MM-dd HH:mmss.fff") + @"】");
                    while (CommonConst.IsOnSyncData)
                    {
                        Thread.Sleep(100);
                    }

                    Log.SaveAs(GetType(), "####切换学期-《《开始加载》》结束数据上传####【时间" + DateTime.Now.ToString("yyyy-MM-dd HH:mmss.fff") + @"】");
                }
                else if (!string.IsNullOrEmpty(mDataService.GetTermIdConfig())//判断配置文件中的学期Id
                         && mIsLoadSuccess) //代表第一次启动不是成功加载过数据。
                {
                    Log.SaveAs(GetType(), "####切换学期-《《开始加载》》手动开始数据上传####【时间" + DateTime.Now.ToString("yyyy-MM-dd HH:mmss.fff") + @"】");
                    var dic = new Dictionary<string, string>();
                    dic.Add("Uid", CommonConst.UserId);
                    dic.Add("Tid", mDataService.GetTermIdConfig());
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Messenger.Default.Send(dic, "UploadPCData");
                    });
                    Log.SaveAs(GetType(), "####切换学期-《《开始加载》》手动结束数据上传####【时间" + DateTime.Now.ToString("yyyy-MM-dd HH:mmss.fff") + @"】");
                }
            }

            // The upload and last-sync time strings are cleared before the new term loads.
            CommonConst.UploadDateTimeString = null;
            CommonConst.StrLastSyncSchoolTime = null;
            // Remembers the term being loaded so ThisSelectTremIsLoad can recognise a reselection
            // of it.
            if (thisSltTremId != (ViewObject.SelectedTerm as TermInfo).M_ID) //记录新选择的学期
            {
                thisSltTremId = (ViewObject.SelectedTerm as TermInfo).M_ID;
            }

            if (MemoryCache.Default.Contains("term"))
            {
                MemoryCache.Default.Remove("term");
            }
            MemoryCacheHelper.Default.Add("term", ViewObject.SelectedTerm, null, null);
            CommonConst.IsShowReasons = mDataService.GetShowReasons();
            ViewObject.ImgIsEnabled = false;
            ViewObject.ComIsEnabled = false;
            ViewObject.CanTryAgain = false;
            Thread.Sleep(50);
            // CommonConst.TermId must be set before InitData, because GetJXTechPlan and
            // GetJxjhDataAndDeleteThisPC read it.
            CommonConst.TermId = (ViewObject.SelectedTerm as TermInfo).M_ID;
            Log.SaveAs(GetType(), "加载学期，点击加载的学期值ID为：" + CommonConst.TermId);
            string userId = string.Empty;
            if (MemoryCacheHelper.Default.Get("user") != null)
            {
                userId = (MemoryCacheHelper.Default.Get("user") as SysUserInfo).M_ID;
            }
            // Still the previously saved term, since only LoadSuccess saves the new one. InitData
            // uses an empty value here to choose the full download.
            mTermId = mDataService.GetTermIdConfig();

            if (!CommonConst.IsDummyData)
            {
                // IsSyncCourse is kept for InitData, where true forces a full download. The login
                // result is saved only after this check.
                IsSyncCourse = mDataService.CheckUserLogin(); //只有同一个账户多地登录时存在
                if (IsSyncCourse)
                {
                    Log.SaveAs(GetType(), "登录加载数据，此账号已在异地登录，此次同步全部数据。。");
                }
                mDataService.SaveLoginResult(CommonConst.UserId, CommonConst.TermId);

                GlobalModule.StartupLocal();
            }
            try
            {
                // InitData queues its own work, so this catch only sees exceptions raised before
                // queuing, such as while reading the cached user.
                PkConditionService.Instance.Clear();
                InitData(); //初始化Data数据
            }
            catch (Exception e1)
            {
                Log.SaveAs(GetType(), "保存学期配置", e1);
            }
        }

        /// <summary>
        /// 禁止控件操作
        /// </summary>
        public void InhibitBut()
        {
            // Runs on the UI thread. Clearing IsLoadedSucceed makes closing prompt during the load
            // and stops ThisSelectTremIsLoad from calling the term already loaded.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                mViewObject.ComIsEnabled = false;
                mViewObject.CanTryAgain = false;
                mViewObject.ImgIsEnabled = false;
                IsLoadedSucceed = false;
            });
        }
        #region 工作线程方法
        /// <summary>
        /// 线程等待样式的编写控件变化不能用异步
        /// </summary>
        /// <param name="msec"></param>
        /// <param name="maxValue"></param>
        /// <param name="ingValue"></param>
        /// <param name="ingText"></param>
        private void Progress(int msec, int maxValue, int ingValue, string ingText)
        {
            // Each call queues one step that waits msec, adds 1 while SuccessRate is below
            // maxValue, and queues the next step until the rate reaches ingValue or maxValue. For
            // example, Progress(0, 100, 80, ...) from 70 climbs to 80, sets the text there and
            // stops.
            ThreadPool.QueueUserWorkItem(o =>
            {
                Thread.Sleep(msec);
                if (ViewObject.SuccessRate < maxValue)
                    ViewObject.SuccessRate++;  //显示进度条效果
                if (ViewObject.SuccessRate == ingValue)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.Schedule = ingText;
                        ViewObject.ScheduleColor = "Gray";
                    });
                }
                else if (ViewObject.SuccessRate < maxValue)
                    Progress(msec, maxValue, ingValue, ingText);
            });
        }

        /// <summary>
        /// 每次下载完成
        /// </summary>
        /// <param name="value"></param>
        /// <param name="result"></param>
        private void LoadDataComplete(int value, bool result)
        {
            // A single failed stage clears mIsLoadSuccess for the rest of the load, so stage 3
            // then reports failure even if later stages succeed.
            if (!result)
                mIsLoadSuccess = false;
            switch (value)
            {
                // Each stage jumps SuccessRate to a fixed value, then lets Progress animate toward
                // the next one: 15 to 25, 40 to 70, and 70 to 80.
                case 0: //基础数据
                    ViewObject.SuccessRate = 15;
                    SetSchedule(result ? "基表数据更新成功" : "基表数据更新失败", !result);
                    Progress(0, 25, 25, "正在更新教学任务...");
                    ViewObject.BasicInfoImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    if (CommonConst.IsDummyData)
                    {
                        Messenger.Default.Send<string>(null, "ClearBaseData");
                    }
                    break;
                case 1: //教学任务数据
                    ViewObject.SuccessRate = 40;
                    SetSchedule(result ? "教学任务更新成功" : "教学任务更新失败", !result);
                    Progress(0, 70, 70, "正在更新课表数据...");
                    ViewObject.TeachingTaskImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    if (!CommonConst.IsDummyData)
                    {
                        Messenger.Default.Send("", MessengerTokenEnum.SearchResults);
                    }
                    break;
                case 2: //课表数据
                    ViewObject.SuccessRate = 70;
                    SetSchedule(result ? "课表数据更新成功" : "课表数据更新失败", !result);
                    Progress(0, 100, 80, "正在完成操作...");
                    ViewObject.ScheduleTooltipImage = result ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                    break;
                // On success, LoadSuccess runs before the UI block that sets 100%. On failure, the
                // panel returns to the retry state with Cancel enabled.
                case 3: //完成
                    if (mIsLoadSuccess)
                    {
                        LoadSuccess();
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ViewObject.SuccessRate = 100;
                        ViewObject.CompleteImage = mIsLoadSuccess ? "Image_LoadData_LoadItemComplete" : "Image_LoadData_LoadItemFailure";
                        if (mIsLoadSuccess)
                        {
                            SetSchedule("加载完成", false);
                        }
                        else
                        {
                            SetSchedule("加载失败", true);
                            IsLoadedSucceed = false;
                            ViewObject.ButText = "重  试";
                            ViewObject.ComIsEnabled = true;
                            ViewObject.ImgIsEnabled = true;
                            ViewObject.CanTryAgain = true;
                            ViewObject.CanCancel = true;
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// 设置进度条
        /// </summary>
        /// <param name="message"></param>
        /// <param name="isError"></param>
        private void SetSchedule(string message, bool isError)
        {
            // Writes the text directly on the caller's thread, in red for errors and green
            // otherwise.
            ViewObject.Schedule = message;
            ViewObject.ScheduleColor = isError ? "Red" : "Green";
        }
        #endregion
    }
}
