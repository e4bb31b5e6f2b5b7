/*
 * Serves as the view model for the main shell window. It exposes bindable flags for the mask, the
 * bubble, the conflict panels, the batch-lock view and the clear-schedule panel, along with the
 * commands behind them. Most commands only send MVVM Light Messenger messages to other view
 * models, and the constructor subscribes to many tokens that set these flags in return. A
 * recurring LoadDataCenterTimeCount message advances a static tick counter. When the counter
 * reaches the configured threshold, it triggers an automatic schedule sync and a duplicate-login
 * check. Shared session state such as term, user, view level, network status and the dummy-data
 * flag lives in static CommonConst fields, which these methods read and write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Models;
using RenbeZo.IServices;
using RenbeZo.ViewModels.Helper;
using RenbeZo.Models.Enums;
using System.Diagnostics;
using System.Configuration;
using CommonHelper;
using System.Threading.Tasks;
using System.Timers;
using System.Threading;
using RenbeZo.Global;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using RenbeZo.Models.View;
using Schedule;
using System.Windows.Controls;

namespace RenbeZo.ViewModels
{
    public class ShellViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        //系统锁定学期
        private Visibility isShowLoadControl = Visibility.Collapsed;
        /// <summary>
        /// 记录时钟多少次了
        /// </summary>
        private static int timeNumber = 0;
        /// <summary>
        /// Injected through the constructor. It supplies config values, sync and clear calls,
        /// conflict checks and the auto-login record.
        /// </summary>
        private IShellService mDataService;
        private string mTitle;
        private bool mMaskVisibility = false;

        private int mSelectedIndex = 0;
        private bool mIsShowAutoLine = true;
        private bool mIsShowAutoLeftLine = true;
        /// <summary>
        /// -1 means no tool is hovered. ToolsMouseLeave returns it to this value, and
        /// ToolsMouseOver sets it to the hovered tool's parsed index.
        /// </summary>
        private int mToolsIndex = -1;
        private bool isShowUpResources = false;
        private bool mIsShowLoadData = true;
        /// <summary>
        /// Placeholder text shown until a TermSelected message supplies the chosen term name.
        /// </summary>
        private string mSelectTermName = "请选择学期";
        private bool mIsShowMore = false;
        private bool isShowUpload = false;
        private bool isOpenConflict = false;
        private bool isOpenSyncConflict = false;
        private string mUserName = string.Empty;
        private bool mNetworkStatus = true;
        private bool isShowPkResultHint = false;

        /// <summary>
        /// Backs the sync-conflict icon. It is set from IsOpenSynconflictIcon messages.
        /// </summary>
        private bool isHaveSyncConflict = false;
        /// <summary>
        /// Backs the service-conflict icon. It is set by RefreshServiceConflictStatsu and by
        /// IsOpenConflictIcon messages.
        /// </summary>
        private bool isHaveServiceConflict = false;
        private bool isAutoScheduling = false;
        private bool mIsShowCollection = false;
        /// <summary>
        /// Starts true to match InitializeClearUploaded, which marks every week as selected.
        /// </summary>
        private bool isAllSelected = true;

        /// <summary>
        /// 批量锁定界面UI
        /// </summary>
        private ViewModels.ViewObject.BatchLockProgressVModel batchLockVModel;
        /// <summary>
        /// 批量锁定界面 UI(默认不显示)
        /// </summary>
        private bool isShowBatchLockView = false;


        /// <summary>
        /// 批量锁定进度信息数据对象
        /// </summary>
        public ViewModels.ViewObject.BatchLockProgressVModel BatchLockVModel
        {
            get { return this.batchLockVModel; }
            // This setter raises a notification even when the same object is assigned again.
            set { this.batchLockVModel = value; this.RaisePropertyChanged(() => this.BatchLockVModel); }
        }

        /// <summary>
        /// 是否展示批量锁定界面
        /// </summary>
        public bool IsShowBatchLockView
        {
            get { return this.isShowBatchLockView; }
            // Shown by the lock-all and unlock-all commands, and hidden again only by a
            // CloseBatchLockView message.
            set { this.isShowBatchLockView = value; this.RaisePropertyChanged(() => this.IsShowBatchLockView); }
        }
        private string mBubbleText = string.Empty;
        private CollectionViewModel mCollectionVm;
        /// <summary>
        /// While false, mask clicks are ignored and a pending timed bubble hide is skipped. A
        /// type-0 bubble sets it to false, and HideBubble or a non-modal bubble sets it back to
        /// true.
        /// </summary>
        private bool mIsMaskClick = true;

        /// <summary>
        /// Copied from the bubble message. The same value is passed to Thread.Sleep, so it counts
        /// milliseconds.
        /// </summary>
        private int mActiveTime;
        private int mBubbleType = 0;
        private bool mBubbleIsBusy = false;

        /// <summary>
        /// Set to true when a TermSelected message arrives. Nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool mPKLoadDataSuccess = false;
        private Visibility isShowUpdateControl = Visibility.Collapsed;
        private Visibility isShowClaercaContro = Visibility.Collapsed;

        #region 5.3 清除课表

        /// <summary>
        /// 清除课表控件是否可关闭
        /// </summary>
        private bool clearanceUploadIsClose = true;

        public bool ClearanceUploadIsClose
        {
            get { return clearanceUploadIsClose; }
            set
            {
                // Returns early when the value is unchanged, so bindings are only notified of real
                // changes. Most setters below follow the same pattern.
                if (clearanceUploadIsClose == value) { return; }
                else
                {
                    clearanceUploadIsClose = value;
                    RaisePropertyChanged("ClearanceUploadIsClose");
                }
            }
        }

        /// <summary>
        /// 清除课表的控件状态
        /// </summary>
        public Visibility IsShowClaercaContro
        {
            get { return this.isShowClaercaContro; }
            set
            {
                // Raises the notification unconditionally, unlike the guarded setters.
                this.isShowClaercaContro = value;
                this.RaisePropertyChanged("IsShowClaercaContro");
            }
        }

        /// <summary>
        /// '清除课表' -》'启动'按钮，用到的方法
        /// </summary>
        public ICommand ClearUploadStart { get; set; }

        #endregion

        /// <summary>
        /// 是否展示软件锁定學期loading操作进度
        /// </summary>
        public Visibility IsShowLoadControl
        {
            get { return this.isShowLoadControl; }
            set
            {
                if (isShowLoadControl == value) return;
                isShowLoadControl = value;
                this.RaisePropertyChanged("IsShowLoadControl");
            }
        }


        /// <summary>
        /// 是否展示资源下更新控件
        /// </summary>
        public bool IsShowUpResources
        {
            get { return this.isShowUpResources; }
            set
            {
                if (isShowUpResources == value) return;
                isShowUpResources = value;
                this.RaisePropertyChanged("IsShowUpResources");
            }
        }

        public bool IsAutoScheduling
        {
            get { return this.isAutoScheduling; }
            set
            {
                if (isAutoScheduling == value) return;
                isAutoScheduling = value;
                this.RaisePropertyChanged("IsAutoScheduling");
            }
        }

        public bool IsHaveSyncConflict
        {
            get { return this.isHaveSyncConflict; }
            set
            {
                if (isHaveSyncConflict == value) return;
                isHaveSyncConflict = value;
                this.RaisePropertyChanged("IsHaveSyncConflict");
            }
        }

        public bool IsHaveServiceConflict
        {
            get { return this.isHaveServiceConflict; }
            set
            {
                if (isHaveServiceConflict == value) return;
                isHaveServiceConflict = value;
                this.RaisePropertyChanged("IsHaveServiceConflict");
            }
        }


        public string Title
        {
            get { return this.mTitle; }
            set
            {
                if (mTitle == value) return;
                mTitle = value;
                this.RaisePropertyChanged("Title");
            }
        }

        public string SelectTermName
        {
            get { return this.mSelectTermName; }
            set
            {
                if (mSelectTermName == value) return;
                // The equality check runs on the incoming text before the current-term marker is
                // stripped. For example, a stored "X" and an incoming "X【当前学期】" pass the check,
                // get stored as "X" again and raise another notification. The value must not be
                // null, because Replace is called on it.
                value = value.Replace("【当前学期】", "");
                mSelectTermName = value;
                this.RaisePropertyChanged("SelectTermName");
            }
        }


        public bool MaskVisibility
        {
            get { return this.mMaskVisibility; }
            set
            {
                if (mMaskVisibility == value) return;
                mMaskVisibility = value;
                this.RaisePropertyChanged("MaskVisibility");
            }
        }

        public bool IsShowAutoLeftLine
        {
            get { return this.mIsShowAutoLeftLine; }
            set
            {
                if (mIsShowAutoLeftLine == value) return;
                mIsShowAutoLeftLine = value;
                this.RaisePropertyChanged("IsShowAutoLeftLine");
            }
        }
        public int SelectedIndex
        {
            get { return this.mSelectedIndex; }
            set
            {
                if (mSelectedIndex == value) return;
                Console.WriteLine("-----------#1#-------" + value.ToString());
                // The field is assigned before SelectedChanged runs, because that method reads
                // SelectedIndex to persist it and to map the view level.
                mSelectedIndex = value;
                this.SelectedChanged();
                this.RaisePropertyChanged("SelectedIndex");
            }
        }

        public int ToolsIndex
        {
            get { return this.mToolsIndex; }
            set
            {
                if (mToolsIndex == value) return;
                mToolsIndex = value;
                this.RaisePropertyChanged("ToolsIndex");
            }
        }

        public bool IsShowLoadData
        {
            get { return this.mIsShowLoadData; }
            set
            {
                mIsShowLoadData = value;
                this.RaisePropertyChanged("IsShowLoadData");
            }
        }

        public bool IsShowMore
        {
            get { return this.mIsShowMore; }
            set
            {
                if (mIsShowMore == value) return;
                mIsShowMore = value;
                this.RaisePropertyChanged("IsShowMore");
            }
        }
        public bool IsShowUpload
        {
            get { return this.isShowUpload; }
            set
            {
                if (isShowUpload == value) return;
                isShowUpload = value;
                this.RaisePropertyChanged("IsShowUpload");
            }
        }

        public bool IsOpenConflict
        {
            get { return this.isOpenConflict; }
            set
            {
                if (isOpenConflict == value) return;
                isOpenConflict = value;
                this.RaisePropertyChanged("IsOpenConflict");
            }
        }
        public bool IsOpenSyncConflict
        {
            get { return this.isOpenSyncConflict; }
            set
            {
                if (isOpenSyncConflict == value) return;
                isOpenSyncConflict = value;
                this.RaisePropertyChanged("IsOpenSyncConflict");
            }
        }

        public bool IsShowPkResultHint
        {
            get { return this.isShowPkResultHint; }
            set
            {
                if (isShowPkResultHint == value) return;
                isShowPkResultHint = value;
                this.RaisePropertyChanged("IsShowPkResultHint");
            }
        }

        public string UserName
        {
            get { return this.mUserName; }
            set
            {
                if (mUserName == value) return;
                mUserName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        public bool NetworkStatus
        {
            get { return this.mNetworkStatus; }
            set
            {
                if (mNetworkStatus == value) return;
                mNetworkStatus = value;
                this.RaisePropertyChanged("NetworkStatus");
            }
        }
        /// <summary>
        /// 资源下更新控件的状态
        /// </summary>
        public Visibility IsShowUpdateControl
        {
            get { return this.isShowUpdateControl; }
            set
            {
                if (isShowUpdateControl == value) return;
                isShowUpdateControl = value;
                this.RaisePropertyChanged("IsShowUpdateControl");
            }
        }

        public CollectionViewModel CollectionVm
        {
            get { return this.mCollectionVm; }
            set
            {
                if (mCollectionVm == value) return;
                mCollectionVm = value;
                this.RaisePropertyChanged("CollectionVm");
            }
        }

        public bool IsShowCollection
        {
            get { return this.mIsShowCollection; }
            set
            {
                if (mIsShowCollection == value) return;
                mIsShowCollection = value;
                this.RaisePropertyChanged("IsShowCollection");
            }
        }

        public string BubbleText
        {
            get { return this.mBubbleText; }
            set
            {
                if (mBubbleText == value) return;
                mBubbleText = value;
                this.RaisePropertyChanged("BubbleText");
            }
        }

        public int ActiveTime
        {
            get { return this.mActiveTime; }
            set
            {
                if (mActiveTime == value) return;
                mActiveTime = value;
                this.RaisePropertyChanged("ActiveTime");
            }
        }
        public int BubbleType
        {
            get { return this.mBubbleType; }
            set
            {
                if (mBubbleType == value) return;
                mBubbleType = value;
                this.RaisePropertyChanged("BubbleType");
            }
        }

        public bool BubbleIsBusy
        {
            get { return this.mBubbleIsBusy; }
            set
            {
                if (mBubbleIsBusy == value) return;
                mBubbleIsBusy = value;
                this.RaisePropertyChanged("BubbleIsBusy");
            }
        }

        public bool IsPKLoadDataSuccess
        {
            get { return this.mPKLoadDataSuccess; }
            set
            {
                if (mPKLoadDataSuccess == value) return;
                mPKLoadDataSuccess = value;
                this.RaisePropertyChanged("IsPKLoadDataSuccess");
            }
        }

        #region 5.3.4 课程班界面周筛吸选

        //System.Windows.Controls.CheckBox的选中事件
        private bool IsCheckBoxChanged = false;

        private int _ColorBoxSelectedIndex;
        public int ColorBoxSelectedIndex
        {
            get { return _ColorBoxSelectedIndex; }
            set
            {
                if (_ColorBoxSelectedIndex == value) return;
                _ColorBoxSelectedIndex = value;
                this.RaisePropertyChanged("SelectedIndex");
            }
        }

        /// <summary>
        /// Filled by InitializeClearUploaded. CheckChanged, ClearCheChanged and
        /// StartClearUploadCommand read it, so those need it to have been built first.
        /// </summary>
        private ObservableCollection<WeekItem> weekItems;
        public ObservableCollection<WeekItem> WeekItems
        {
            get { return this.weekItems; }
            set
            {
                if (this.weekItems == value) return;
                this.weekItems = value;
                this.RaisePropertyChanged("WeekItems");
            }
        }

        #endregion

        #region 命令
        // 遮罩层
        public ICommand MaskClickCommand { get; set; }
        public ICommand SelectedChangedCommand { get; set; }
        /// <summary>
        /// The string parameter comes from the view's CommandParameter. ToolsMouseOver parses it as
        /// a number, and the view-level handlers compare it with "0" and "1".
        /// </summary>
        public RelayCommand<string> ToolsMouseOverCommand { get; set; }
        public ICommand ToolsMouseLeaveCommand { get; set; }
        public RelayCommand<string> ViewLevelMouserOverCommand { get; set; }
        public RelayCommand<string> ViewLevelMouserLeaveCommand { get; set; }
        public ICommand UpdateResourcesICommand { get; private set; }
        public ICommand UploadCommand { get; set; }
        public ICommand SelectTermCommand { get; set; }
        public ICommand MoreCommand { get; set; }
        public ICommand SyncTeachTaskCommand { get; set; }
        public ICommand PkResultCommand { get; set; }
        public ICommand PKResultUselessCommand { get; set; }
        public ICommand ExportPrintCommand { get; set; }
        public ICommand BatchCopySchoolCommand { get; set; }
        public ICommand BatchClearSchoolCommand { get; set; }
        public ICommand OperateRecordCommand { get; set; }
        public ICommand UnfinishedCommand { get; set; }
        public ICommand SyncSchoolTableCommand { get; set; }
        public ICommand OpenConflictCommand { get; set; }
        public ICommand OpenSyncConflictCommand { get; set; }
        public ICommand BatchLockSchoolCommand { get; set; }
        // 批量锁定学校的课表预览
        public ICommand BatchLockPreViewICommand { get; private set; }
        public ICommand PrewviewSchoolCommand { get; set; }
        public ICommand InitializeClearUploadedCommand { get; set; }
        public ICommand OpenWebsiteCommand { get; set; }
        public ICommand BatchClearAllSchoolCommand { get; private set; }
        // 一键全锁
        public ICommand LockAllSchoolIComannd { get; private set; }
        // 一键全解锁
        public ICommand UnLockAllSchoolIComannd { get; private set; }
        public ICommand CollectionCommand { get; set; }
        public ICommand ExitCommand { get; set; }
        public ICommand ResultHintClickCommand { get; set; }
        // 关于
        public ICommand AboutYnCommand { get; set; }

        public ICommand OpenAutoCyclePlanView { get; set; }

        public ICommand ClearanceUploadCloseBut { get; set; }

        #endregion

        /// <summary>
        /// Reads the auto-sync interval and turns it into the tick threshold. It then creates the
        /// child view models, wires commands, restores title, user and view level, and registers
        /// every messenger handler this shell reacts to.
        /// </summary>
        public ShellViewModel(IShellService dataSercice)
        {
            mDataService = dataSercice;
            int interval = 0;
            // If the config node is missing or not a number, TryParse leaves interval at 0, so the
            // threshold becomes 0 and every tick qualifies.
            int.TryParse(mDataService.GetConfigNode("AutoSyncScheduleInterval"), out interval);
            this.BatchLockVModel = new ViewModels.ViewObject.BatchLockProgressVModel();
            // Integer division by 1000. For example, "60000" gives a threshold of 60 ticks and
            // "1500" gives 1.
            CommonConst.AutoSyncScheduleMinInterval = interval / 1000;
            CollectionVm = new CollectionViewModel();
            this.RegisterEvent();
            // Init runs after RegisterEvent. If the stored view level differs from 0, the
            // SelectedIndex setter calls SelectedChanged, which persists the value and sends
            // ViewLevelChanged.
            this.Init();

            Messenger.Default.Register<string>(this, MessengerTokenEnum.LoadDataCenterTimeCount, (m) =>
               {
                   // The counter grows on every tick, including while IsForced blocks the sync.
                   // Once the threshold is reached it keeps qualifying until it is reset.
                   timeNumber++;
                   // IsForced becomes true after SearchIsNormalLogin detects another login. From
                   // then on, neither the sync nor the login check runs again.
                   if (timeNumber >= CommonConst.AutoSyncScheduleMinInterval && !CommonConst.IsForced)
                   {
                       // Returns before the reset, so with dummy data the counter keeps climbing
                       // and nothing syncs.
                       if (CommonConst.IsDummyData) return;
                       // Both calls run synchronously on whichever thread sent the tick message.
                       // The sync comes first, then the login check, then the counter reset.
                       this.AutoSyncScheduleTabel();
                       this.SearchIsNormalLogin();
                       timeNumber = 0;
                   }
               });


            #region mvvmlight

            // Lets other view models show or hide the shell's mask by sending a bool on the "mask"
            // token.
            Messenger.Default.Register<bool>(this, "mask", o =>
            {
                this.MaskVisibility = o;
            });
            Messenger.Default.Register<string>(this, RenbeZo.Models.Enums.MessengerTokenEnum.OpenWebsite, m =>
            {
                this.IsShowLoadControl =  Visibility.Visible;
            });
            Messenger.Default.Register<RenbeZo.Models.Enums.ViewLevelEnum>(this, MessengerTokenEnum.OpenUpdateResources, m =>
            {
                this.IsShowUpResources = true;
            });
            Messenger.Default.Register<string>(this, "CloseUpdateResources", M =>
            {
                if (this.IsShowUpResources == true)
                {
                    this.IsShowUpResources = false;
                }
            });
            Messenger.Default.Register<string>(this, RenbeZo.Models.Enums.MessengerTokenEnum.CloseWebsite, m =>
            {
                this.IsShowLoadControl = Visibility.Collapsed;
            });
            //关闭批量锁定按钮界面
            Messenger.Default.Register<bool>(this, "CloseBatchLockView", m =>
            {
                // After a lock or unlock run, the current ViewLevel is cast back to the enum and
                // sent with ReSetAll, so the active view reloads.
                this.IsShowBatchLockView = false;
                Messenger.Default.Send((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.ReSetAll);
            });
            // Type 0 is a modal bubble: the mask is shown, mask clicks are disabled, and it stays
            // until a HideBubble message. Any other type hides the mask and starts a background
            // task that hides the bubble after ActiveTime milliseconds. For example, type 1 with
            // ActiveTime 3000 hides after roughly three seconds.
            Messenger.Default.Register<BubbleMsg>(this, "ShowBubble", (o) => {
                BubbleText = o.Text;
                ActiveTime = o.ActiveTime;
                BubbleType = o.Type;
                BubbleIsBusy = true;

                if (o.Type == 0) {
                    mIsMaskClick = false;
                    MaskVisibility = true;
                }
                // The second check ends the handler for modal bubbles, so no timer is started for
                // them.
                if (o.Type == 0) return;
                MaskVisibility = false;
                mIsMaskClick = true;

                Task.Factory.StartNew(() => {
                    Thread.Sleep(o.ActiveTime);
                    // If a modal bubble arrived during the sleep, mIsMaskClick is false and this
                    // timed hide is skipped.
                    if (!mIsMaskClick) return;
                    BubbleIsBusy = false;
                    MaskVisibility = false;
                    mIsMaskClick = true;
                });
            });


            Messenger.Default.Register<Dictionary<string, string>>(this, "UploadPCData", G =>
            {
                // The dictionary must contain "Tid" and "Uid". A missing key makes the indexer
                // throw KeyNotFoundException before the upload.
                Log.SaveAs(this.GetType(), "##切换学期前，上传本地操作记录,学期号：" + G["Tid"].ToString() + "##");
                this.SyncSchoolTableByID(G["Tid"].ToString(), G["Uid"].ToString());

            });

            Messenger.Default.Register<string>(this, "HideBubble", o => {
                mIsMaskClick = true;
                BubbleIsBusy = false;
                MaskVisibility = false;
            });

            Messenger.Default.Register<string>(this, "thisIsData", o => {

            });
            Messenger.Default.Register<string>(this, MessengerTokenEnum.PkResult, o =>
            {
                this.PkResult(0);
            });
            // Runs on the UI thread. It checks local data and uploads pending operation records.
            // It then exits the process if IsSystemEixt is set, after notifying the tray.
            // Otherwise it exits only when IsUndoClosing is false, and if neither holds the app
            // keeps running.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.ExitApp, o =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    try
                    {
                        // Called before IsHaveOpraRecord is read on the next line.
                        // StartAutoSyncScheduleTable uses the same pairing.
                        mDataService.DetectionPCIsData();
                        if (CommonConst.IsHaveOpraRecord)
                        {
                            this.SyncSchoolTable();
                        }
                        if (CommonConst.IsSystemEixt)
                        {
                            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(null, MessengerTokenEnum.SystemTrayEixt);
                            Environment.Exit(0);
                        }
                        else if (!CommonConst.IsUndoClosing) //欲执行关闭操作，系统重启才真正的关闭
                        {
                            Environment.Exit(0);
                        }

                    }
                    catch (Exception ex)
                    {
                        // After a failed exit, IsStartSyncTask is turned on so the timed auto sync
                        // can run again. The error is then logged.
                        CommonConst.IsStartSyncTask = true;
                        Log.SaveAs(this.GetType(), "#####退出时出现异常！！" + ex.Message);
                    }
                });
            });
            Messenger.Default.Register<ClearSchoolParamInfo>(this, MessengerTokenEnum.ClearClassLevelSchool, m =>
            {
                // Clears every unlocked schedule in the current term for every week that ToWeekly
                // returns for TotalWeek. The clear is limited to AdminDomainTeachClassId. It runs
                // synchronously on the sender's thread, and BatchClearAllSchool sends this message
                // from the dispatcher.
                new RenbeZo.Dao.ServiceMiddleToolDao().ClearAllUnLockSchool(CommonConst.TermId, ScheduleHelper.ToWeekly(CommonConst.TotalWeek).Select(w => w.KeyId).ToList(), CommonConst.AdminDomainTeachClassId);
                // The current view is told to reload after the clear, using the same ReSetAll
                // pattern as the batch-lock close.
                Messenger.Default.Send((ViewLevelEnum)CommonConst.ViewLevel, MessengerTokenEnum.ReSetAll);
            });
            Messenger.Default.Register<string>(this, "TermSelected", o =>
            {
                this.SelectTermName = o;
                // Marks the term data as loaded. Conflict checking is skipped for dummy data.
                this.IsPKLoadDataSuccess = true;
                if (!CommonConst.IsDummyData)
                {
                    CheckConflict(CommonConst.IsHaveServiceConflict);
                }
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CheckInValidCourse, m =>
            {
                CheckInValidCourse();
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CloseUpload, m =>
            {
                this.IsShowUpload = false;
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.OpenConflict, m =>
            {
                this.OpenConflict(m);
            });
            //改成可以接受集合数据
            Messenger.Default.Register<List<int>>(this, MessengerTokenEnum.OpenSyncConflict, m =>
            {
                // The week list is forwarded unchanged as the LoadSyncConflict payload.
                this.OpenSyncConflict(true, m);
            });
            // This token is registered twice with different payload types, and Messenger routes by
            // type. A bool sets the conflict flag to that value and reloads with null weeks.
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CloseConflictByHottime, M =>
            {
                RefreshServiceConflictStatsu(M, null);
            });
            // A list of week numbers always sets the flag to true and reloads only those weeks,
            // converted to strings. For example, [3, 5] becomes ["3", "5"].
            Messenger.Default.Register<List<int>>(this, MessengerTokenEnum.CloseConflictByHottime, M =>
            {
                List<string> weeks = new List<string>();
                M.ForEach(obj => weeks.Add(obj.ToString()));
                RefreshServiceConflictStatsu(true, weeks);
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.IsOpenConflictIcon, M =>
            {
                this.IsHaveServiceConflict = M;
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.IsOpenSynconflictIcon, M =>
            {
                this.IsHaveSyncConflict = M;
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.RefreshConflictData, m =>
            {
                this.IsShowUpload = false;
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.RefreshShellUpload, m =>
            {
                // true hides the upload panel and false shows it.
                if (m)
                {
                    this.IsShowUpload = false;
                }
                else {
                    this.IsShowUpload = true;
                }
            });
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CloseConflictByWeek, isUpload =>
            {
                // The payload chooses which panel closes: true closes the upload conflict panel,
                // false closes the sync conflict panel.
                if (isUpload)
                {
                    this.IsOpenConflict = false;
                }
                else
                {
                    this.IsOpenSyncConflict = false;
                }
            });
            Messenger.Default.Register<string>(this, "SelectMenuId", m =>
                {
                    this.SelectedChanged();
                });
            Messenger.Default.Register<RenbeZo.Models.Enums.ViewLevelEnum>(this, MessengerTokenEnum.SetViewLevel, m =>
            {
                // Maps each view level to its tab index 0 to 3. Any other value leaves the tab
                // unchanged. Setting an index equal to the current one does not run
                // SelectedChanged.
                switch (m)
                {
                    //班级模式
                    case RenbeZo.Models.Enums.ViewLevelEnum.classLevel:
                        this.SelectedIndex = 0;
                        break;
                    //课程班模式
                    case RenbeZo.Models.Enums.ViewLevelEnum.teachTaskLevel:
                        this.SelectedIndex = 1;
                        break;
                    //学校模式
                    case RenbeZo.Models.Enums.ViewLevelEnum.schoolLevel:
                        this.SelectedIndex = 2;
                        break;
                    //班主任模式
                    case RenbeZo.Models.Enums.ViewLevelEnum.headmasterLevel:
                        this.SelectedIndex = 3;
                        break;
                    default:
                        break;
                }
            });
            
            Messenger.Default.Register<bool>(this, RenbeZo.Models.Enums.MessengerTokenEnum.AutoSchedulingState, m =>
            {
                this.IsAutoScheduling = m;
            }); 



            #endregion
        }
        /// <summary>
        /// The two conflict panels are mutually exclusive, so opening this one closes the sync
        /// panel first. Opening also asks for a conflict load with an empty week list. Closing only
        /// sets the flag.
        /// </summary>
        private void OpenConflict(bool isConflict)
        {
            if (isConflict) this.IsOpenSyncConflict = false;
            if (isConflict)
            {
                Messenger.Default.Send<List<string>>(new List<string>(), MessengerTokenEnum.LoadConflict);
            }
            this.IsOpenConflict = isConflict;
        }
        /// <summary>
        /// Updates the service-conflict icon, then always requests a conflict reload. weeks is null
        /// unless the caller passes specific weeks.
        /// </summary>
        private void RefreshServiceConflictStatsu(bool isConfilict, List<string> weeks = null)
        {
            this.IsHaveServiceConflict = isConfilict;
            Messenger.Default.Send<List<string>>(weeks, MessengerTokenEnum.LoadConflict);
        }
        /// <summary>
        /// Used after a term is selected. The reload is requested first, then the panel opens only
        /// if there are service conflicts. When there are conflicts, LoadConflict is therefore sent
        /// twice: once with null and once with an empty list.
        /// </summary>
        private void CheckConflict(bool isHave)
        {
            RefreshServiceConflictStatsu(isHave);
            this.OpenConflict(IsHaveServiceConflict);
        }
        /// <summary>
        /// 检查是否有重复登录
        /// </summary>
        private void SearchIsNormalLogin()
        {
            // Dummy-data sessions and offline states skip the server check entirely.
            if (CommonConst.IsDummyData) return;
            if (!CommonConst.NetworkConnectStatus) return;
            bool isNormalLogin = SimpleIoc.Default.GetInstance<ILoadDataService>().CheckUserLogin();
            // A true result from CheckUserLogin is handled as the account being logged in
            // elsewhere. IsForced is set before the dialog, so later ticks stop both syncing and
            // checking.
            if (isNormalLogin && !CommonConst.IsForced)
            {
                CommonConst.IsForced = true;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    MessageBoxExControl.Default.OkText = "确定";

                    MessageBoxExControl.Default.IsShowTaskBar = false;

                    MessageBoxExControl.Default.ShowDialog("退出提示", "您的账号已在其它地方登录！\n如非自己操作，可能账号密码已泄露，请及时修改密码。",
                      MessageType.Tip, MessageBoxButtonType.Ok, 300, 200, null, false, 3000, "确定");
                    // After the notice, the stored auto-login record is updated and RelogNotice is
                    // sent. Exit uses the same sequence for a voluntary logout.
                    mDataService.UpdateLastHistoryAutoLogin();
                    Messenger.Default.Send<string>("", MessengerTokenEnum.RelogNotice);
                });
            }
        }

        /// <summary>
        /// 自动同步课表
        /// </summary>
        private void AutoSyncScheduleTabel()
        {
            // Both the auto-sync switch and real data are required before any sync starts.
            if (!CommonConst.IsAutoSync) return;
            if (CommonConst.IsDummyData) return;
            StartAutoSyncScheduleTable();
        }

        /// <summary>
        /// Does nothing unless IsStartSyncTask is set. If local operation records exist, it uploads
        /// them with the loading control shown and IsOnSyncData raised for the duration. Otherwise
        /// it only asks the server for sync results, and the bool answer becomes the network
        /// status. Exceptions are logged.
        /// </summary>
        private void StartAutoSyncScheduleTable()
        {
            try
            {
                if (CommonConst.IsStartSyncTask)
                {
                    mDataService.DetectionPCIsData();
                    if (CommonConst.IsHaveOpraRecord)
                    {
                        Messenger.Default.Send<string>(null, MessengerTokenEnum.OpenWebsite);
                        CommonConst.IsOnSyncData = true;
                        this.SyncSchoolTable();
                        CommonConst.IsOnSyncData = false;
                        Messenger.Default.Send<string>(null, MessengerTokenEnum.CloseWebsite);
                    }
                    else
                    {
                        bool result = mDataService.GetSyncAllPCResults(CommonConst.TermId, CommonConst.UserId);
                        // The result updates both the shared status, which other guards such as
                        // SyncSchoolTableByID read, and the bound NetworkStatus.
                        CommonConst.NetworkConnectStatus = result;
                        this.NetworkStatus = result;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "【自动同步课表】方法异常：" + ex);
            }
        }

        /// <summary>
        /// 初始化处理
        /// </summary>
        private void Init()
        {
            var version = CommonConst.ShowVersion;
            if (version == null)
            {
                version = string.Empty;
            }
            // If the key is missing, AppSettings returns null, and concatenation treats that as
            // empty text.
            Title = ConfigurationManager.AppSettings["title"] + version;
            SysUserInfo user = MemoryCacheHelper.Default.Get("user") as SysUserInfo;
            if (user != null)
            {
                UserName = user.M_Name;
            }
            string level = mDataService.GetConfig("viewLevel");
            if (!string.IsNullOrEmpty(level))
                SelectedIndex = Convert.ToInt32(level);
        }
        /// <summary>
        /// 注册事件处理
        /// </summary>
        private void RegisterEvent()
        {
            this.MaskClickCommand = new RelayCommand(this.MaskClick);
            this.SelectedChangedCommand = new RelayCommand(this.SelectedChanged);
            this.ToolsMouseOverCommand = new RelayCommand<string>((o) =>
            {
                this.ToolsMouseOver(o);
            });
            this.ToolsMouseLeaveCommand = new RelayCommand(this.ToolsMouseLeave);
            this.UpdateResourcesICommand = new RelayCommand(this.UpdateCourseResourcesCommand);
            this.ViewLevelMouserOverCommand = new RelayCommand<string>((o) =>
            {
                this.ViewLevelMouserOver(o);
            });
            this.ViewLevelMouserLeaveCommand = new RelayCommand<string>((o) =>
            {
                this.ViewLevelMouserLeave(o);
            });

            this.SelectTermCommand = new RelayCommand(this.SelectTerm);

            this.MoreCommand = new RelayCommand(this.More);
            this.OpenWebsiteCommand = new RelayCommand(OpenWebsite);
            this.BatchClearAllSchoolCommand = new RelayCommand(this.BatchClearAllSchool);

            this.UploadCommand = new RelayCommand(this.Upload);
            this.SyncTeachTaskCommand = new RelayCommand(this.SyncTeachTask);
            this.PkResultCommand = new RelayCommand<int>(this.PkResult);
            this.PKResultUselessCommand = new RelayCommand(this.OpenPKResultUseless);
            this.ExportPrintCommand = new RelayCommand(this.ExportPrint);
            this.BatchCopySchoolCommand = new RelayCommand(this.BatchCopySchool);
            this.BatchClearSchoolCommand = new RelayCommand(this.BatchClearSchool);
            this.OperateRecordCommand = new RelayCommand(this.OperateRecord);
            this.UnfinishedCommand = new RelayCommand(this.Unfinished);
            this.OpenConflictCommand = new RelayCommand(() =>
            {
                // The toggle reads the backing fields, so each click flips the panel's current
                // state.
                this.OpenConflict(!this.isOpenConflict);
            });
            this.OpenSyncConflictCommand = new RelayCommand(() =>
            {
                this.OpenSyncConflict(!this.isOpenSyncConflict);
            });
            // 课表操作界全班级周自动排课
            this.BatchLockSchoolCommand = new RelayCommand(BatchLockSchool);
            // 批量锁定课表课表时预览
            this.BatchLockPreViewICommand = new RelayCommand(this.BatchLockPreViewCommand);
            this.SyncSchoolTableCommand = new RelayCommand(SyncSchoolTable);
            this.InitializeClearUploadedCommand = new RelayCommand(InitializeClearUploaded);
            this.CollectionCommand = new RelayCommand(Collection);
            this.PrewviewSchoolCommand = new RelayCommand(PrewviewSchool);
            this.ExitCommand = new RelayCommand(Exit);
            this.ResultHintClickCommand = new RelayCommand(ResultHintClick);
            this.AboutYnCommand = new RelayCommand(AboutYnClick);
            this.OpenAutoCyclePlanView = new RelayCommand(OpenAutoPKView);
            // The bool CommandParameter is passed straight through: false hides the clear-schedule
            // panel and true shows it.
            this.ClearanceUploadCloseBut = new RelayCommand<bool>(ClearUploadCloseCommand);
            this.ClearUploadStart = new RelayCommand(StartClearUploadCommand);
            this.LockAllSchoolIComannd = new RelayCommand(LockAllSchoolComannd);
            this.UnLockAllSchoolIComannd = new RelayCommand(this.UnLockAllSchoolComannd);
        }

        #region 命令绑定事件
        /// <summary>
        /// 资源下载（资源包升级）
        /// </summary>
        private void UpdateCourseResourcesCommand()
        {
            // Always sends classLevel as the payload. The OpenUpdateResources handler in the
            // constructor then shows the resource-update control.
            Messenger.Default.Send(ViewLevelEnum.classLevel, MessengerTokenEnum.OpenUpdateResources);
        }


        /// <summary>
        /// 自动排课：批量锁定课表预览
        /// </summary>
        private void BatchLockPreViewCommand()
        {
            //弹出预览框
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.BatchLockPreView);
        }

        //一键全解锁

        private void UnLockAllSchoolComannd()
        {
            this.IsShowBatchLockView = true;
            this.BatchLockVModel.BatchLockByCondition(false);
        }

        //一键全锁
        private void LockAllSchoolComannd()
        {
            this.IsShowBatchLockView = true;
            // Same flow as unlock-all, with true passed to BatchLockByCondition to lock.
            this.BatchLockVModel.BatchLockByCondition(true);
        }

        private void AboutYnClick()
        {
            Messenger.Default.Send<string>("", MessengerTokenEnum.AboutYN);
        }

        /// <summary>
        /// 排课提示用处不大
        /// </summary>
        private void OpenPKResultUseless()
        {
            // Hides the hint before asking for the scheduling-result view to open.
            IsShowPkResultHint = false;
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.OpenPKResult);
        }

        private void ResultHintClick()
        {
            IsShowPkResultHint = false;
        }

        /// <summary>
        /// Asks for confirmation. Only OK updates the auto-login record and sends RelogNotice, and
        /// Cancel leaves the session unchanged.
        /// </summary>
        private void Exit()
        {
            MessageBoxExControl.Default.ShowDialog("提示",
                         "您确认要注销当前账号吗？",
                         MessageType.Tip, MessageBoxButtonType.OkCancel, 300, 150, o =>
                         {
                             if (o == MessageBoxResultType.OK)
                             {
                                 mDataService.UpdateLastHistoryAutoLogin();
                                 Messenger.Default.Send<string>(null, MessengerTokenEnum.RelogNotice);
                             }
                         }, false, 3000, "确定");
        }
        /// <summary>
        /// 预览打印课表
        /// </summary>
        private void PrewviewSchool()
        {
            // Passes the current term and user from CommonConst to the service.
            mDataService.PrewviewSchool(CommonConst.TermId, CommonConst.UserId);
        }

        private void Collection()
        {
            IsShowCollection = !IsShowCollection;
        }

        /// <summary>
        /// Mirrors OpenConflict: opening closes the service-conflict panel. Only opening sends
        /// LoadSyncConflict. weeks is null when this is triggered by the toggle command.
        /// </summary>
        private void OpenSyncConflict(bool isConflict, List<int> weeks = null)
        {
            if (isConflict) IsOpenConflict = false;
            IsOpenSyncConflict = isConflict;
            if (isConflict)
            {
                Messenger.Default.Send<List<int>>(weeks, MessengerTokenEnum.LoadSyncConflict);
            }
        }

        private void OpenWebsite()
        {
            // Process.Start hands the address to the system, which opens it with its default
            // handler.
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = "http://www.vendor.example/";
            myProcess.Start();
        }
        //打开全班周自动排课页面
        private void OpenAutoPKView()
        {
            // Sends the same AutoSchedulingState token this class listens to, so IsAutoScheduling
            // is also set to true here.
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.AutoSchedulingState);
        }

        /// <summary>
        /// 清除课表【优化后清除已上传课表】按钮(默认全选)运行
        /// </summary>
        private void InitializeClearUploaded()
        {
            List<WeekItem> weeks = new List<WeekItem>();
            IList<WeeklyInfo> items = ScheduleHelper.ToWeekly(CommonConst.TotalWeek);
            foreach (var weekly in items)
            {
                WeekItem week = new WeekItem();
                week.WeekNumber = weekly.KeyId;
                week.IsSelected = true;
                week.CheckAction = CheckChanged;
                if (CommonConst.CurWeek == weekly.KeyId) week.IsThisWeek = true;
                weeks.Add(week);
            }
            WeekItems = new ObservableCollection<WeekItem>(weeks);
            // If IsAllSelected is already true, the setter returns early. The items are already
            // selected here, so nothing else changes.
            this.IsAllSelected = true;
            OpenAndCloseClaercaControl(true);
        }
        /// <summary>
        /// 打开清除课表控件
        /// </summary>
        /// <param name="value"></param>
        public void OpenAndCloseClaercaControl(bool value)
        {
            if (value)
            {
                IsShowClaercaContro = Visibility.Visible;
            }
            else
            {
                IsShowClaercaContro = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 同步课表根据id
        /// </summary>
        /// <param name="tid"></param>
        /// <param name="uid"></param>
        private void SyncSchoolTableByID(string tid, string uid)
        {
            // Skips the upload during automatic scheduling, during a drag, or while offline.
            // Unlike SyncSchoolTable, the result does not update the network status.
            if (CommonConst.IsAutoSchedling) return;
            if (CommonConst.IsDraging) return;
            if (!CommonConst.NetworkConnectStatus) return;
            try
            {
                mDataService.SyncSchoolTable(tid, uid);
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "同步课表失败###1264#：", ex);
            }
        }

        /// <summary>
        /// 勾选事件
        /// </summary>
        private void CheckChanged()
        {
            IsCheckBoxChanged = true;
            if (this.weekItems != null && this.weekItems.Count() > 0)
            {
                this.IsAllSelected = this.weekItems.FirstOrDefault(M => !M.IsSelected) == null ? true : false;
            }
            IsCheckBoxChanged = false;
        }

        /// <summary>
        /// Copies the select-all value onto every week item, unless the change came from
        /// CheckChanged. weekItems must already be built by InitializeClearUploaded.
        /// </summary>
        private void ClearCheChanged(bool value)
        {
            if (IsCheckBoxChanged) return;
            foreach (var item in weekItems)
            {
                item.IsSelected = value;
            }
        }

        /// <summary>
        /// 同步课表
        /// </summary>
        private void SyncSchoolTable()
        {
            if (CommonConst.IsAutoSchedling) return;
            if (CommonConst.IsDraging) return;
            try
            {
                Log.SaveAs(this.GetType(), "---------------同步课表方法，开始执行：" + CommonConst.StrTimeNow + "--------------------");
                // Uses the current term and user from CommonConst, while SyncSchoolTableByID
                // receives explicit ids before a term switch.
                bool result = mDataService.SyncSchoolTable(CommonConst.TermId, CommonConst.UserId);
                Log.SaveAs(this.GetType(), "---------------同步课表方法，结束执行：" + CommonConst.StrTimeNow + "返回值：" + result.ToString() + "--------------------");
                CommonConst.NetworkConnectStatus = result;
                this.NetworkStatus = result;
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "同步课表失败：", ex);
            }
        }
        /// <summary>
        /// 自动排课：打开排课主菜单
        /// </summary>
        private void BatchLockSchool()
        {
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.BatchLockPkMenu);
        }

        /// <summary>
        /// 上传课表（没用到）
        /// </summary>
        private void Upload()
        {
            IsShowUpload = true;
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.ShowUpload);
        }

        private void OperateRecord()
        {

        }
        /// <summary>
        /// 清除课程班
        /// </summary>
        private void BatchClearSchool()
        {
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.BatchClearSchool);
        }
        /// <summary>
        /// 一键待排
        /// </summary>
        private void BatchCopySchool()
        {
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.BatchCopySchool);
        }

        private void ExportPrint()
        {

        }

        /// <summary>
        /// 班级PK排课结果
        /// </summary>
        /// <param name="num"></param>
        private void PkResult(int num = 0)
        {
            // Closes the hint before the result view is opened through ShowPkResult.
            IsShowPkResultHint = false;
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.ShowPkResult);
        }
        /// <summary>
        /// 未完成任务列表
        /// </summary>
        private void Unfinished()
        {
            IsShowPkResultHint = false;
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.ShowUnfinished);
        }
        /// <summary>
        /// 课程班教学周任务同步
        /// </summary>
        private void SyncTeachTask()
        {
            Messenger.Default.Send<bool>(true, MessengerTokenEnum.ShowTeachUpdate);
        }

        /// <summary>
        /// 显示或隐藏更多菜单
        /// </summary>
        private void More()
        {
            IsShowMore = !IsShowMore;
        }

        /// <summary>
        /// 列表中全选
        /// </summary>
        public bool IsAllSelected
        {
            get { return this.isAllSelected; }
            set
            {
                if (this.isAllSelected == value) return;
                this.isAllSelected = value;
                this.ClearCheChanged(value);
                this.RaisePropertyChanged("IsAllSelected");
            }
        }
        /// <summary>
        /// 切换学期
        /// </summary>
        private void SelectTerm()
        {
            // The order matters: the term list is refreshed before the selection dialog is opened.
            Messenger.Default.Send<string>(null, "ReTermSelect");//重新显示已经排课的学期
            Messenger.Default.Send<string>(null, "OpenTermSelect");//弹出选择学期框
        }

        /// <summary>
        /// 单击遮罩层
        /// </summary>
        private void MaskClick()
        {
            // Clicks are ignored while a modal bubble is shown. Otherwise the mask is hidden and
            // listeners are told it was clicked.
            if (!mIsMaskClick) return;
            MaskVisibility = false;
            Messenger.Default.Send<string>(null, "maskClick");
        }
        /// <summary>
        /// 大班班级课表模式划好的课表处理，已排课程全部清除
        /// </summary>
        private void BatchClearAllSchool()
        {
            // Asks for confirmation. On OK it sends ClearClassLevelSchool from the UI thread, and
            // the handler registered in the constructor performs the clear and reset.
            MessageBoxExControl.Default.ShowDialog("清除提示", "注：使用“一键清除本地课表”功能，会将您管理域内未被锁定的课表进行清除，请谨慎使用！\n   您确定要清除吗？", MessageType.Tip, MessageBoxButtonType.OkCancel, 350, 200, o =>
            {
                if (o == MessageBoxResultType.OK)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            ClearSchoolParamInfo param = new ClearSchoolParamInfo()
                            {
                                ItemType = RenbeZo.Models.Enums.TreeItemType.Class
                            };
                            Messenger.Default.Send<ClearSchoolParamInfo>(param, MessengerTokenEnum.ClearClassLevelSchool);
                        });
                }
            }, false, 3000, "确定");
        }

        //切换视图级别
        private void SelectedChanged()
        {
            // The index is persisted on every change, including 4, before any early return.
            mDataService.UpdateConfig("viewLevel", SelectedIndex.ToString());
            // The left divider is hidden only while the first tab is selected.
            IsShowAutoLeftLine = SelectedIndex != 0;
            // Index 4 is persisted, but the view level and the ViewLevelChanged message are left
            // unchanged.
            if (SelectedIndex == 4) return; //其中“automatic”视图比较特殊

            ViewLevelEnum viewLevel = ViewLevelEnum.classLevel;
            // Indexes outside 0 to 3 keep the classLevel default. For example, 2 maps to
            // schoolLevel.
            switch (SelectedIndex)
            {
                case 0: viewLevel = ViewLevelEnum.classLevel; break;
                case 1: viewLevel = ViewLevelEnum.teachTaskLevel; break;
                case 2: viewLevel = ViewLevelEnum.schoolLevel; break;
                case 3: viewLevel = ViewLevelEnum.headmasterLevel; break;
            }
            //当前级别值（-->公共资源）
            CommonConst.ViewLevel = viewLevel.GetHashCode();
            //点击首次进入功能选单时的（班级0、课程班1、学校模式2、班主任模式3）处理
            Messenger.Default.Send<ViewLevelEnum>(viewLevel, "ViewLevelChanged");
        }

        /// <summary>
        /// 鼠标放在tools上的效果
        /// </summary>
        /// <param name="index"></param>
        private void ToolsMouseOver(string index)
        {
            // Convert.ToInt32 turns a null parameter into 0 and throws FormatException for
            // non-numeric text.
            ToolsIndex = Convert.ToInt32(index);
        }

        private void ToolsMouseLeave()
        {
            ToolsIndex = -1;
        }

        //视图级别划过
        private void ViewLevelMouserOver(string par)
        {
            // Hovering "0" hides the divider, and hovering "1" shows it only when a later tab is
            // selected. Any other parameter shows it. A null parameter throws, because Equals is
            // called on it.
            if (par.Equals("0"))
            {
                IsShowAutoLeftLine = false;
            }
            else if (par.Equals("1"))
            {
                //Auto
                if (this.SelectedIndex > 0)
                {
                    IsShowAutoLeftLine = true;
                }
                else
                {
                    IsShowAutoLeftLine = false;
                }
            }
            else
            {
                IsShowAutoLeftLine = true;
            }
        }

        private void ViewLevelMouserLeave(string par)
        {
            // Leaving "0" restores the divider unless the first tab is selected. Leaving "1"
            // applies the same rule as hovering it, and other parameters change nothing.
            if (par.Equals("0"))
            {
                if (SelectedIndex == 0) return;
                IsShowAutoLeftLine = true;
            }
            else if (par.Equals("1"))
            {
                //Auto
                if (this.SelectedIndex > 0)
                {
                    IsShowAutoLeftLine = true;
                }
                else
                {
                    IsShowAutoLeftLine = false;
                }
            }
        }

        #endregion

        #region 清除课表相关

        /// <summary>
        /// 清除课表『关闭按钮』
        /// </summary>
        /// <param name="obj"></param>
        private void ClearUploadCloseCommand(bool obj)
        {
            // The close command reuses the show/hide helper, so the bound parameter decides the
            // panel state.
            OpenAndCloseClaercaControl(obj);
        }
        /// <summary>
        /// 清除课表 『启动按钮』
        /// </summary>
        private void StartClearUploadCommand()
        {
            // Collects the week numbers of the checked items, for example [1, 2, 5], and needs
            // weekItems to have been built first. An empty selection shows a warning and stops.
            List<int> weeks = weekItems.Where(M => M.IsSelected).Select(M => M.WeekNumber).ToList();
            if (weeks.Count <= 0)
            {
                MessageBoxExControl.Default.ShowDialog("清除课表", "请选择需要清除的周次", MessageType.Warn, MessageBoxButtonType.Ok, 300, 150, null, false, 3000, "确定");

                return;
            }

            // The service call runs on a worker task. The close button is disabled until it
            // returns or fails. Dispatcher.Invoke performs the UI work, which hides the panel and
            // shows a success or failure dialog.
            Task.Factory.StartNew(() =>
            {
                bool isSubmit = false;
                try
                {
                    ClearanceUploadIsClose = false;
                    isSubmit = mDataService.ClearUploadedSchool(CommonConst.TermId, CommonConst.UserId, weeks);
                    ClearanceUploadIsClose = true;
                }
                catch (Exception ex)
                {
                    Log.SaveAs(this.GetType(), "清除课程失败", ex);
                    isSubmit = false;
                    // On failure the panel is hidden and closing is re-enabled. The shared result
                    // dialog below then reports the failure.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        OpenAndCloseClaercaControl(false);
                    }));
                    ClearanceUploadIsClose = true;
                }

                string text = isSubmit ? "清除已上传课表成功！" : "清除已上传课表失败!";
                MessageType type = isSubmit ? MessageType.Success : MessageType.Warn;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OpenAndCloseClaercaControl(false);
                    MessageBoxExControl.Default.ShowDialog("清除课表", text, type, MessageBoxButtonType.Ok, 300, 150, null, false, 3000, "确定");
                }));
            });
        }
        /// <summary>
        /// Waits 100 ms, then asks the service off the UI thread whether invalid courses exist. An
        /// exception is logged and counts as false. The continuation copies the answer into
        /// IsShowPkResultHint.
        /// </summary>
        private void CheckInValidCourse()
        {
            Task.Factory.StartNew<bool>(() =>
                {
                    try
                    {
                        Thread.Sleep(100);
                        return mDataService.IsHaveInvalidCourse();
                    }
                    catch (Exception ex)
                    {
                        Log.SaveAs(this.GetType(), "检测无效课程失败：", ex);
                        return false;
                    }
                }).ContinueWith(task =>
                {
                    bool ret = task.Result;
                    IsShowPkResultHint = ret;
                });
        }
        #endregion
    }
}
