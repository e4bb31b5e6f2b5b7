/*
 * Drives a panel with two independent sync jobs, teaching tasks and base data, each started by its
 * own command and run on a background task through ISyncTeachTaskService. Both jobs share a
 * spin-acquired flag, Islocked, checked and set under lockSync, so their service calls run one
 * after the other. A shared counter, syncCount, keeps IsSyncData true while any started job is
 * still pending. Each job updates its own text, colour and status properties: first in a catch
 * block if it fails, then in a UI-thread callback that sets the final success or failure state. A
 * registered Close notification asks TipCloseMessage whether the window may close, and it warns
 * while a sync is running.
 */
using CommonHelper;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RenbeZo.Dao;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Services;

namespace RenbeZo.ViewModels
{
    public class SyncTeachTaskViewModelOld : ViewModelBase
    {
        #region 变量

        //数据同步服务
        private ISyncTeachTaskService service;
        //Messenger注册键
        private string key;
        //教学任务是否正在同步
        private bool isSynJxrw = false;
        //下拉框显示提示
        private string syncHint;
        //基础数据是否正在同步
        private bool isSynJcsj = false;
        //教学任务是否同步成功
        private bool? isJxrwSyncSuccess = null;
        //基础数据是否同步成功
        private bool? isJcsjSyncSuccess = null;

        //教学任务是否正在同步
        private bool jwIsAsyncing = false;
        //基础数据是否正在同步
        private bool jcsjIsAsyncing = false;
        //基础数据当前状态
        private string synjcsj = "同步教师、教室等数据";
        //教学任务当前状态
        private string synjxrw = "开课课程、教学任务、排课条件等数据";
        /// <summary>
        /// Backing field for SyncJxrwStatus. Every completion path of StartSync sets it back to
        /// true.
        /// </summary>
        private bool syncJxrwStatus = true;
        /// <summary>
        /// Backing field for SynJcsjStatus. StartSynJcsj sets it to false while running, and both
        /// outcomes restore it to true.
        /// </summary>
        private bool synJcsjStatus = true;
        //数据是否正在同步
        private bool isSyncData;
        //同步是否占用中
        private bool Islocked;
        //占用标记的同步对象
        private readonly object lockSync = new object();
        //正在进行的同步数量
        private int syncCount;

        //教学任务按钮上的文本
        private string synJwrwBut = "开始同步";
        //基础数据按钮上的文本
        private string synJcsjBut = "开始同步";

        //教学任务按钮颜色
        private string jxButColor = "#58A143";
        //基础数据按钮颜色
        private string jcsjButColor = "#58A143";

        //教学任务提示背景
        private string jwrwFillColor = "White";
        //基础数据提示背景
        private string jcsjFillColor = "White";
        /// <summary>
        /// Backing field for JwButIsEnabled. IsSynJxrw's setter clears it, and StartSync's
        /// completion paths set it back to true afterwards.
        /// </summary>
        private bool jwButIsEnabled = true;
        #endregion 变量

        #region 属性

        /// <summary>
        /// 基础数据提示背景
        /// </summary>
        public string JcsjFillColor
        {
            get { return jcsjFillColor; }
            set
            {
                // An unchanged value returns early, so no PropertyChanged is raised. Most setters
                // below follow the same pattern.
                if (value == jcsjFillColor)
                {
                    return;
                }
                jcsjFillColor = value;
                RaisePropertyChanged("JcsjFillColor");
            }
        }

        /// <summary>
        /// 教学任务提示背景
        /// </summary>
        public string JwrwFillColor
        {
            get { return jwrwFillColor; }
            set
            {
                if (value == jwrwFillColor)
                {
                    return;
                }
                jwrwFillColor = value;
                RaisePropertyChanged("JwrwFillColor");
            }
        }

        /// <summary>
        /// 教学任务是否正在同步
        /// </summary>
        public bool JwIsAsyncing
        {
            get { return jwIsAsyncing; }
            set
            {
                if (value == jwIsAsyncing)
                {
                    return;
                }
                jwIsAsyncing = value;
                RaisePropertyChanged("JwIsAsyncing");
            }
        }

        /// <summary>
        /// 基础数据是否正在同步
        /// </summary>
        public bool JcsjIsAsyncing
        {
            get { return jcsjIsAsyncing; }
            set
            {
                if (value == jcsjIsAsyncing)
                {
                    return;
                }
                jcsjIsAsyncing = value;
                RaisePropertyChanged("JcsjIsAsyncing");
            }
        }

        /// <summary>
        /// 基础数据按钮颜色
        /// </summary>
        public string JcsjButColor
        {
            get { return jcsjButColor; }
            set
            {
                if (jcsjButColor == value)
                {
                    return;
                }
                jcsjButColor = value;
                RaisePropertyChanged("JcsjButColor");
            }
        }

        /// <summary>
        /// 同步基础数据按钮文本
        /// </summary>
        public string SynJcsjBut
        {
            get { return synJcsjBut; }
            set
            {
                if (value == synJcsjBut)
                {
                    return;
                }
                synJcsjBut = value;
                // The lambda form of RaisePropertyChanged takes the property name from the
                // expression, unlike the string form most setters here use.
                RaisePropertyChanged(() => SynJcsjBut);
            }
        }

        /// <summary>
        /// 同步教学任务按钮文本
        /// </summary>
        public string SynJwrwBut
        {
            get { return synJwrwBut; }
            set
            {
                if (value == synJwrwBut)
                {
                    return;
                }
                synJwrwBut = value;
                RaisePropertyChanged(() => SynJwrwBut);
            }
        }

        /// <summary>
        /// 基础数据同步字段
        /// </summary>
        public string SynJcsj
        {
            get { return synjcsj; }
            set
            {
                if (synjcsj == value)
                {
                    return;
                }
                synjcsj = value;
                RaisePropertyChanged("SynJcsj");
            }
        }

        /// <summary>
        /// 教学数据同步字段
        /// </summary>
        public string Synjxrw
        {
            get { return synjxrw; }
            set
            {
                if (synjxrw == value) { return; }
                synjxrw = value;
                RaisePropertyChanged("Synjxrw");
            }
        }

        /// <summary>
        /// 教学任务按钮颜色
        /// </summary>
        public string JxButColor
        {
            get { return jxButColor; }
            set
            {
                if (jxButColor == value)
                {
                    return;
                }
                jxButColor = value;
                RaisePropertyChanged("JxButColor");
            }
        }

        /// <summary>
        /// 下拉框显示提示
        /// </summary>
        public string SyncHint
        {
            get
            {
                return syncHint;
            }
            set
            {
                if (syncHint == value) { return; }
                syncHint = value;
                RaisePropertyChanged("SyncHint");
            }
        }

        /// <summary>
        /// 教学任务是否开始同步
        /// </summary>
        public bool SyncJxrwStatus
        {
            get { return syncJxrwStatus; }
            set
            {
                if (syncJxrwStatus == value)
                {
                    return;
                }
                syncJxrwStatus = value;

                RaisePropertyChanged("SyncJxrwStatus");
            }
        }

        /// <summary>
        /// 基础数据是否开始同步
        /// </summary>
        public bool SynJcsjStatus
        {
            get { return synJcsjStatus; }
            set
            {
                if (synJcsjStatus == value)
                {
                    return;
                }
                synJcsjStatus = value;
                RaisePropertyChanged("SynJcsjStatus");
            }
        }

        /// <summary>
        /// 教学任务是否正在同步
        /// </summary>
        public bool IsSynJxrw
        {
            get
            {
                return isSynJxrw;
            }
            set
            {
                if (isSynJxrw == value)
                {
                    return;
                }
                // Switching on gives the green button colour and switching off gives the grey one.
                // Both branches leave JwButIsEnabled false, and StartSync sets it to true only
                // after clearing this flag.
                if (value)
                {
                    JxButColor = "#58A143";
                    JwButIsEnabled = false;
                }
                else
                {
                    JxButColor = "#6B6B6B";
                    JwButIsEnabled = false;
                }

                isSynJxrw = value;
                RaisePropertyChanged("IsSynJxrw");
            }
        }

        public bool JwButIsEnabled
        {
            get { return jwButIsEnabled; }
            set
            {
                if (jwButIsEnabled==value)
                {
                    return;
                }
                jwButIsEnabled = value;
                RaisePropertyChanged("JwButIsEnabled");
            }
        }

        /// <summary>
        /// 教学任务是否同步成功
        /// </summary>
        public bool? IsJxrwSyncSuccess
        {
            get { return isJxrwSyncSuccess; }
            set
            {
                // Nullable: null until a teaching-task sync first finishes, then true or false for
                // the last outcome.
                if (isJxrwSyncSuccess == value)
                {
                    return;
                }
                isJxrwSyncSuccess = value;
                RaisePropertyChanged("IsJxrwSyncSuccess");
            }
        }

        /// <summary>
        /// 基础数据是否同步成功
        /// </summary>
        public bool? IsJcsjSyncSuccess
        {
            // Nullable in the same way: null until the base-data job first finishes.
            get { return isJcsjSyncSuccess; }
            set
            {
                if (isJcsjSyncSuccess == value)
                {
                    return;
                }
                isJcsjSyncSuccess = value;
                RaisePropertyChanged("IsJcsjSyncSuccess");
            }
        }

        /// <summary>
        /// 基础数据是否正在同步
        /// </summary>
        public bool IsSynJcsj
        {
            get
            {
                return isSynJcsj;
            }
            set
            {
                if (isSynJcsj==value)
                {
                    return;
                }
                // Same green/grey colour switch as IsSynJxrw, but the base-data button's enabled
                // state is not touched here.
                if (value)
                {
                    //同步状态
                    JcsjButColor = "#58A143";
                }
                else
                {
                    JcsjButColor = "#6B6B6B";
                }
                isSynJcsj = value;
                RaisePropertyChanged("IsSynJcsj");
            }
        }

        /// <summary>
        /// 取消同步
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 重新同步
        /// </summary>
        public ICommand RetrySyncCommand { get; set; }

        /// <summary>
        /// 开始同步教学任务
        /// </summary>
        public ICommand StartSyncCommand { get; set; }

        /// <summary>
        /// 开始同步基础数据
        /// </summary>
        public ICommand SynJcsjCommand { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public ICommand InitCommand { get; set; }

        /// <summary>
        /// 数据是否正在同步
        /// </summary>
        public bool IsSyncData
        {
            get
            {
                return isSyncData;
            }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged,
                // including a repeated false.
                isSyncData = value;
                RaisePropertyChanged(() => IsSyncData);
            }
        }

        #endregion 属性
        /// <summary>
        /// Creates a concrete SyncTeachTaskService. key is the Messenger token that Cancel sends
        /// on.
        /// </summary>
        public SyncTeachTaskViewModelOld(string key)
        {
            service = new SyncTeachTaskService();
            this.key = key;
            RegistCommand();
        }

        /// <summary>
        /// 命令初始化注册
        /// </summary>
        private void RegistCommand()
        {
            IsSyncData = false;

            // Any NotificationMessageAction<bool> whose text is "Close" gets TipCloseMessage's
            // answer as its callback argument; other notifications are ignored. This registration
            // is removed once a close is allowed.
            Messenger.Default.Register<NotificationMessageAction<bool>>(this, (msg) =>
            {
                if (msg.Notification == "Close")
                {
                    msg.Execute(TipCloseMessage());
                }
                return;
            });

            InitCommand = new RelayCommand(Init);

            RetrySyncCommand = new RelayCommand(RetrySync);

            StartSyncCommand = new RelayCommand(StartSync);

            CancelCommand = new RelayCommand(Cancel);

            SynJcsjCommand = new RelayCommand(StartSynJcsj);
        }

        /// <summary>
        /// 关闭提示
        /// </summary>
        /// <returns></returns>
        private bool TipCloseMessage()
        {
            bool IsClose = true;
            // With no sync running, the messenger registrations are dropped and closing is allowed
            // at once.
            if (IsSyncData)
            {
                MessageBoxExControl msgBox = MessageBoxExControl.Default;
                msgBox.OkText = "确定";
                msgBox.CancelText = "取消";
                //设置任务栏图标显示
                msgBox.IsShowTaskBar = false;
                // The dialog callback decides IsClose; confirming clears the saved term id and
                // unregisters from Messenger. The returned value is whatever IsClose holds when
                // ShowDialog returns, and it starts as true.
                msgBox.ShowDialog("退出提示", "正在同步数据，如果关闭可能会导致数据异常，确定要关闭吗？", MessageType.Information, MessageBoxButtonType.OkCancel, 400, 200, (o) =>
                {
                    if (o == MessageBoxResultType.Yes)
                    {
                        //取消时清除同步的学期，避免再次读取到没有同步完的数据
                        service.SaveAsTermId("");
                        Messenger.Default.Unregister(this);
                        IsClose = true;
                    }
                    else
                    {
                        IsClose = false;
                    }
                }, false, 3000);
            }
            else
            {
                Messenger.Default.Unregister(this);
                IsClose = true;
            }
            return IsClose;
        }

        /// <summary>
        /// 开始同步基础数据
        /// </summary>
        private void StartSynJcsj()
        {
            // The counter is raised before the background task starts, so IsSyncData stays true
            // until every started job has decremented it. For example, with both jobs running the
            // count is 2, and the first one to finish leaves 1, so IsSyncData stays true.
            Interlocked.Increment(ref syncCount);
            IsSyncData = true;
            JcsjIsAsyncing = true;
            IsSynJcsj = true;
            SynJcsjStatus = false;
            SynJcsjBut = "正在同步...";
            //基础数据同步完成后通知课程管理页面重读基础数据
            Task.Factory.StartNew(() =>
            {
                var status = false;
                try
                {
                    // Waits until the other job releases the shared flag, so the service calls of
                    // the two jobs run one after the other.
                    AcquireLock();
                    Log.SaveAs(typeof (SyncTeachTaskViewModel), "开始同步基础数据...1111111111111");
                    // The base-data job calls SynJxrwStartTeach with the current term and user,
                    // and its bool result decides the UI outcome below.
                    status = service.SynJxrwStartTeach(CommonConst.TermId, CommonConst.UserId);
                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步基础数据...1111111111111");
                    Islocked = false;
                }
                catch (Exception ex)
                {
                    //同步异常，清空已同步学习ID
                    service.SaveAsTermId("");
                    // On an exception, the saved term id is cleared first and the failure state is
                    // set here on the background thread. The UI block below then applies the same
                    // failure values again, because status stays false.
                    IsJcsjSyncSuccess = false;

                    Islocked = false;
                    JcsjFillColor = "#FDD1CA";
                    status = false;
                    SynJcsjStatus = true;
                    JcsjIsAsyncing = false;
                    SynJcsj = "同步失败，无法连接服务器";
                    SynJcsjBut = "重 试";
                    Log.SaveAs(GetType(),"###########同步基础数据异常#############",ex);
                }
                // This block runs on success and failure alike: base data is reread and both
                // listeners are notified even when the sync failed.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    //更新数据常用数据
                    CommonDataHelper.SearchBaseData();
                    //基础数据同步完成后通知课程管理页面重读基础数据
                    Messenger.Default.Send("", MessengerTokenEnum.BackstageLoadBase);
                    Messenger.Default.Send("", "UpdateMainCourse");
                    #region 更新Main窗体
                    if (!status)
                    {
                        IsJcsjSyncSuccess = false;
                        JcsjFillColor = "#FDD1CA";
                        SynJcsjBut = "重 试";
                        SynJcsj = "同步失败，无法连接服务器";
                        SynJcsjStatus = true;
                    }
                    else
                    {
                        IsJcsjSyncSuccess = true;
                        SynJcsj = "同步基础数据完成";
                        SynJcsjBut = "重新同步";
                        JcsjFillColor = "#E0fccb";
                        SynJcsjStatus = true;
                    }
                    // Clearing IsSynJcsj switches the base-data button colour back to grey.
                    IsSynJcsj = false;
                    #endregion
                });
                
                // Islocked is cleared again once the UI work is queued, which covers both the
                // success path and the exception path.
                Islocked = false;
                // The result of the decrement decides IsSyncData: it stays true only while another
                // job is still counted.
                IsSyncData = Interlocked.Decrement(ref syncCount) > 0;
                JcsjIsAsyncing = false;
            });
            
        }

        /// <summary>
        /// 取消当前同步
        /// </summary>
        private void Cancel()
        {
            // Sends true on the constructor's key token; what happens next depends on whoever
            // receives it.
            Messenger.Default.Send(true, key);
        }

        /// <summary>
        /// 等待并占用同步标记
        /// </summary>
        private void AcquireLock()
        {
            // The check and the set happen together under lockSync, so two tasks cannot both claim
            // the flag; Thread.Yield gives up the time slice between tries. Releasing the flag is
            // a plain assignment outside the lock.
            while (true)
            {
                lock (lockSync)
                {
                    if (!Islocked)
                    {
                        Islocked = true;
                        return;
                    }
                }
                Thread.Yield();
            }
        }

        /// <summary>
        /// 开始同步教学任务
        /// </summary>
        private void StartSync()
        {
            // Same counter bookkeeping as StartSynJcsj, shared with it through syncCount.
            Interlocked.Increment(ref syncCount);
            IsSyncData = true;
            JwIsAsyncing = true;
            IsSynJxrw = true;
            SynJwrwBut = "正在同步...";
            Task.Factory.StartNew(() =>
            {
                // Unlike the base-data job, this one waits for the shared flag before entering the
                // try block.
                AcquireLock();
                var status = false;
                try
                {

                    // IsStartSyncTask stays false from here until the job fails or the follow-up
                    // task after a success finishes.
                    CommonConst.IsStartSyncTask = false;
                    // The timestamps show minutes, seconds and milliseconds, which is enough to
                    // time the service call within an hour.
                    Log.SaveAs(typeof (SyncTeachTaskViewModel), "开始同步教学任务...1111111111111############" + DateTime.Now.ToString("mm:ss.fff"));
                    status = service.SyncTeachTask(CommonConst.TermId, CommonConst.UserId);
                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步教学任务...2222222222222############" + DateTime.Now.ToString("mm:ss.fff"));
                    Islocked = false;
                }
                catch (Exception ex)
                {
                    Islocked = false;
                    //同步异常，清空已同步学习ID
                    service.SaveAsTermId("");
                    //开始同步任务后状态
                    CommonConst.IsStartSyncTask = true;
                    // The failure state is set here and again in the UI block, because status is
                    // still false after an exception.
                    IsJxrwSyncSuccess = false;
                    SynJwrwBut = "重 试";
                    Synjxrw = "同步失败,无法连接服务器";
                    IsSynJxrw = false;
                    JwButIsEnabled = true;
                    JwIsAsyncing = false;
                    SyncJxrwStatus = true;
                    JwrwFillColor = "#FDD1CA";
                    Log.SaveAs(GetType(), "##############同步教学任务异常#############", ex);
                }
                // Runs on the UI thread through DispatcherHelper whatever the outcome. It only
                // sets properties and, on success, starts the follow-up task.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (!status)
                    {
                        IsJxrwSyncSuccess = false;
                        SynJwrwBut = "重 试";
                        Synjxrw = "同步失败,无法连接服务器";
                        IsSynJxrw = false;
                        JwIsAsyncing = false;
                        JwButIsEnabled = true;
                        SyncJxrwStatus = true;
                        JwrwFillColor = "#FDD1CA";
                    }
                    else
                    {
                        IsJxrwSyncSuccess = true;
                        Synjxrw = "同步教学任务完成";
                        SynJwrwBut = "重新同步";
                        IsSynJxrw = false;
                        JwButIsEnabled = true;
                        JwIsAsyncing = false;
                        SyncJxrwStatus = true;
                        JwrwFillColor = "#E0fccb";
                        //页面数据操作
                        BubbleEx.Show("正在准备页面数据...", 0, 2000);
                        // The follow-up runs on another task after a 100 ms pause. It sends
                        // InitClassBreak with true, marks IsStartSyncTask true, and hides the
                        // bubble shown just before.
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(100);
                            //初始化上下课
                            Messenger.Default.Send(true, MessengerTokenEnum.InitClassBreak);
                            //同步状态
                            CommonConst.IsStartSyncTask = true;
                            BubbleEx.Hide();
                        });
                    }
                });
                // The decrement happens once the UI work is queued, not once it has run, so
                // IsSyncData can turn false before the final properties are applied.
                IsSyncData = Interlocked.Decrement(ref syncCount) > 0;
                Islocked = false;
            });
        }

        /// <summary>
        /// 重试同步
        /// </summary>
        private void RetrySync()
        {
            // Assigns the backing field directly, so no SyncJxrwStatus change notification is
            // sent. The sync then restarts exactly as the start command does.
            syncJxrwStatus = true;
            StartSync();
        }

        /// <summary>
        /// 初始化时获取上次同步时间
        /// </summary>
        private void Init()
        {
            // Fills the hint text shown in the view with the last time value the service returns.
            SyncHint = service.GetLastSystemTime();
        }
    }
}
