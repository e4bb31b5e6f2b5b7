/*
 * A view model for a WPF sync dialog that pulls the current term's teaching-task data from a
 * server through ISyncTeachTaskService and then corrects locally stored schedule results to match
 * it. StartSync2, the method bound to StartSyncCommand, snapshots the open, fully set subsections,
 * calls the service on a worker task, compares the refreshed subsections against the snapshot, and
 * runs a batch of UPDATE statements on pk_schedule_results_client. When the batch has run, a
 * dispatcher block reloads base data, notifies other views over the MvvmLight Messenger, and sets
 * the bound captions, colors and flags for success or failure. The Islocked flag keeps one sync
 * body running at a time, and IsSyncData tells the close handler whether a sync is in progress.
 */
using CommonHelper;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using RenbeZo.IServices;
using RenbeZo.Models.Enums;
using RenbeZo.Services;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using RenbeZo.Models;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using System.Linq;
using RenbeZo.Models.ClassRoom;

namespace RenbeZo.ViewModels
{
    /// <summary>
    /// Most properties are plain notifying wrappers bound by the dialog. The ones that matter for
    /// behavior are IsSyncData, IsSynJxrw, the button captions and the status texts, which the sync
    /// paths set together.
    /// </summary>
    public class SyncTeachTaskViewModel : ViewModelBase
    {

        /// <summary>
        /// Created in the constructor. It does the server calls, reports the last sync time and
        /// clears the saved term id when a sync fails or is abandoned.
        /// </summary>
        private ISyncTeachTaskService service;
        /// <summary>
        /// Default status text for the base-data row. The sync paths shown here never change it.
        /// </summary>
        private string synjcsj = "同步教师、教室等数据";
        /// <summary>
        /// Background color of the base-data row. It starts as "White"; only the teaching-task row
        /// gets success or failure colors in the code shown.
        /// </summary>
        public string JcsjFillColor
        {
            get => jcsjFillColor;
            set
            {
                if (value == jcsjFillColor)
                {
                    return;
                }

                jcsjFillColor = value;
                RaisePropertyChanged("JcsjFillColor");
            }
        }
        public string JwrwFillColor
        {
            get => jwrwFillColor;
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
        /// Default status text for the teaching-task row. It is replaced with the completion or
        /// failure message when a sync ends.
        /// </summary>
        private string synjxrw = "开课课程、教学任务、排课条件等数据";

        /// <summary>
        /// Both status flags start true, and the completion and failure paths set SyncJxrwStatus
        /// back to true.
        /// </summary>
        private bool syncJxrwStatus = true;

        private bool synJcsjStatus = true;
        /// <summary>
        /// True while a teaching-task sync is running. StartSync2 and StartSync raise it before
        /// starting the task, and every end path lowers it.
        /// </summary>
        public bool JwIsAsyncing
        {
            get => jwIsAsyncing;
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
        /// Message token passed in by the creator. Cancel sends true under this token, so only
        /// recipients registered with the same key receive it.
        /// </summary>
        private string key;
        public bool JcsjIsAsyncing
        {
            get => jcsjIsAsyncing;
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

        #region 变量
        /// <summary>
        /// Active button color. IsSynJcsj switches it between this value and a grey one.
        /// </summary>
        private string jcsjButColor = "#58A143";
        public string JcsjButColor
        {
            get => jcsjButColor; set
            {
                if (jcsjButColor == value) return;
                jcsjButColor = value;
                this.RaisePropertyChanged("JcsjButColor");
            }
        }

        /// <summary>
        /// Caption of the base-data button. No method here changes it from its default.
        /// </summary>
        private string synJcsjBut = "开始同步";
        public string SynJcsjBut
        {
            get => synJcsjBut; set
            {
                if (value == synJcsjBut)
                    return;

                synJcsjBut = value;
                RaisePropertyChanged(() => SynJcsjBut);
            }
        }
        /// <summary>
        /// Caption of the teaching-task button. It goes to the in-progress text when a sync starts,
        /// the re-sync text on success and the retry text on failure.
        /// </summary>
        private string synJwrwBut = "开始同步";
        public string SynJwrwBut
        {
            get => synJwrwBut; set
            {
                if (value == synJwrwBut)
                    return;

                synJwrwBut = value;
                RaisePropertyChanged(() => SynJwrwBut);
            }
        }
        public string SynJcsj
        {
            get => synjcsj; set
            {
                if (synjcsj == value) return;
                synjcsj = value;
                this.RaisePropertyChanged();
            }
        }
        public string Synjxrw
        {
            get => synjxrw; set
            {
                if (synjxrw == value) return;
                synjxrw = value;
                this.RaisePropertyChanged("Synjxrw");
            }
        }
        private string jxButColor = "#58A143";

        public string JxButColor
        {
            get => jxButColor; set
            {
                if (jxButColor == value) return;
                jxButColor = value;
                this.RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Filled only by Init, from service.GetLastSystemTime().
        /// </summary>
        private string syncHint;

        public string SyncHint
        {
            get => syncHint; set
            {
                if (syncHint == value) return;
                syncHint = value;
                RaisePropertyChanged();
            }
        }


        private bool isSynJxrw;
        public bool SyncJxrwStatus
        {
            get => syncJxrwStatus; set
            {
                if (syncJxrwStatus == value) return;
                syncJxrwStatus = value;
                RaisePropertyChanged();
            }
        }
        public bool SynJcsjStatus
        {
            get => synJcsjStatus; set
            {
                if (synJcsjStatus == value) return;
                synJcsjStatus = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Setting true gives the teaching-task button its active color and setting false gives it
        /// grey. Either value also sets JwButIsEnabled to false, so the completion paths set
        /// JwButIsEnabled = true after it to enable the button again.
        /// </summary>
        public bool IsSynJxrw
        {
            get => isSynJxrw;
            set
            {
                if (isSynJxrw == value) return;
                if (value) { JxButColor = "#58A143"; JwButIsEnabled = false; }
                else { JxButColor = "#6B6B6B"; JwButIsEnabled = false; }

                isSynJxrw = value;
                this.RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Enabled state of the teaching-task button. It is re-enabled at the end of every sync
        /// path, after IsSynJxrw has cleared it.
        /// </summary>
        private bool jwButIsEnabled = true;
        public bool JwButIsEnabled
        {
            get => jwButIsEnabled;
            set
            {
                if (jwButIsEnabled == value) return;
                jwButIsEnabled = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Three-state result. It is null before any sync has finished, then true or false for the
        /// latest teaching-task sync.
        /// </summary>
        private bool? isJxrwSyncSuccess;
        public bool? IsJxrwSyncSuccess
        {
            get => isJxrwSyncSuccess;
            set
            {
                if (isJxrwSyncSuccess == value)
                {
                    return;
                }
                isJxrwSyncSuccess = value;
                RaisePropertyChanged("IsJxrwSyncSuccess");
            }
        }
        /// <summary>
        /// Same three states for the base-data sync. No method here assigns it.
        /// </summary>
        private bool? isJcsjSyncSuccess;

        public bool? IsJcsjSyncSuccess
        {
            get => isJcsjSyncSuccess;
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
        /// Only recolors the base-data button; unlike IsSynJxrw it leaves the enabled state alone.
        /// </summary>
        public bool IsSynJcsj
        {
            get => isSynJcsj;
            set
            {
                if (isSynJcsj == value) return;
                if (value) { JcsjButColor = "#58A143"; }
                else { JcsjButColor = "#6B6B6B"; }
                isSynJcsj = value;
                this.RaisePropertyChanged();
            }
        }

        private bool jwIsAsyncing;
        private bool jcsjIsAsyncing;
        private string jwrwFillColor = "White";
        private string jcsjFillColor = "White";

        /// <summary>
        /// Backing field of IsSyncData. TipCloseMessage reads it to decide whether closing needs
        /// confirmation.
        /// </summary>
        private bool isSyncData;

        /// <summary>
        /// Busy flag shared by the sync tasks. A task polls it once per second until it is false,
        /// then sets it true for its own run. It is cleared on the success path, in the catch block
        /// and once more at the end of each task.
        /// </summary>
        private bool Islocked;

        public ICommand CancelCommand { get; set; }


        public ICommand RetrySyncCommand { get; set; }

        public ICommand StartSyncCommand { get; set; }

        public ICommand InitCommand { get; set; }

        private bool isSynJcsj;

        /// <summary>
        /// Pending UPDATE statements. UpdateCourseInfo and UpdateData append to it. UpdateData and
        /// StartSync run the whole list through GlobalModule.ExecuteArrayCourseByLits and then
        /// clear it, so nothing carries over between batches.
        /// </summary>
        public List<string> UpdateSqlResult = new List<string>();

        #endregion
        /// <summary>
        /// The key must match the token used by whoever listens for the cancel message.
        /// </summary>
        public SyncTeachTaskViewModel(string key)
        {
            service = new SyncTeachTaskService();
            this.key = key;
            RegistCommand();
           
        }

        #region 注册事件
        /// <summary>
        /// IsSyncData is set false first, so a close before any sync starts needs no confirmation.
        /// </summary>
        private void RegistCommand()
        {
   
            IsSyncData = false;
            // Handles a "Close" request from the view. The bool passed to msg.Execute tells the
            // sender whether to go ahead and close. Other notifications are ignored.
            Messenger.Default.Register<NotificationMessageAction<bool>>(this, msg =>
            {
                if (msg.Notification == "Close")
                {
                    msg.Execute(TipCloseMessage());
                }

            });

            InitCommand = new RelayCommand(Init);
            RetrySyncCommand = new RelayCommand(RetrySync);
            // The start button runs StartSync2, not StartSync.
            StartSyncCommand = new RelayCommand(StartSync2);
            CancelCommand = new RelayCommand(Cancel);
        }
        #endregion

        /// <summary>
        /// 关闭提示
        /// </summary>
        bool TipCloseMessage()
        {
            // IsClose is returned as set. With no sync running it stays true. While a sync runs,
            // the dialog callback sets it to true on OK or false otherwise.
            bool IsClose = true;
            if (IsSyncData)
            {
                MessageBoxExControl.Default.OkText = "确定";
                MessageBoxExControl.Default.CancelText = "取消";
                MessageBoxExControl.Default.IsShowTaskBar = false;

                MessageBoxExControl.Default.ShowDialog("退出提示", "正在同步数据，如果关闭可能会导致数据异常，确定要关闭吗？", MessageType.Question, MessageBoxButtonType.OkCancel, 400, 200, new Action<MessageBoxResultType>(n=>
                {
                    if(n== MessageBoxResultType.OK)
                    {
                        // On confirmed close during a sync, the saved term id is cleared, as on
                        // the failure path. The view model then unregisters so it no longer
                        // answers Close.
                        service.SaveAsTermId("");
                        Messenger.Default.Unregister(this);
                        IsClose = true;
                        return;
                    }
                    IsClose = false;
                    return;
                }), false);
            }
            else
            {
                // No sync running: unregister and allow the close straight away.
                Messenger.Default.Unregister(this);
                IsClose = true;
            }
            return IsClose;
        }

        private void Cancel()
        {
            // The payload is always true; the meaning is left to the recipient of the key token.
            Messenger.Default.Send(true, this.key);
        }

        /// <summary>
        /// Compares two strings with null treated as empty. For example, (null, "") gives true,
        /// ("a", null) gives false and ("a", "a") gives true. The sync comparisons use it so a
        /// missing id and an empty id do not count as a change.
        /// </summary>
        public bool StrintToNull(string str1, string str2)
        {
            str1 = str1 ?? "";
            str2 = str2 ?? "";

            return str1.Equals(str2);
        }


        /// <summary>
        /// Queues, without running, the statements that copy subsection pk's teachers and a
        /// classroom onto its schedule results. With courses, it writes one row-level update for
        /// each course in pk and recomputes the classroom. Without courses, it writes one range
        /// update for pk's whole week span using pk's own classroom.
        /// </summary>
        public void UpdateCourseInfo(PkSubsection pk, List<CourseInfo> courses = null)
        {
            #region 233434
            //生成更新分段课程时间教室详情SQL
            string sql = "update pk_schedule_results_client set Update_Time='{0}', CLASS_ROOM_ID_STR='{1}',MAJOR_TEA_ID_STR ='{2}', ADJUVANT_TEA_ID_STR='{3}' where ID ='{4}'";
            string sql1 = "update pk_schedule_results_client set Update_Time='{0}',CLASS_ROOM_ID_STR='{1}', MAJOR_TEA_ID_STR ='{2}', ADJUVANT_TEA_ID_STR='{3}'  where WEEK BETWEEN {4} and {5} and PK_SUBSECTION_ID='{6}'";

            #region  纠正算法
            // A null or empty courses list both take the range-update branch below.
            if (courses != null && courses.Count > 0)
            {
                // Only courses that belong to this subsection are used, even if the caller passed
                // a wider list.
                var news = courses.FindAll(M => M.SubSectionId.Equals(pk.ID));
                foreach (CourseInfo c in news)
                {
                    CourseItemEntity date = new CourseItemEntity();
                    date.WeekDay = c.WeekDay;
                    date.Section = c.Section;
                    date.TimeType = c.TimeType;
                    date.WeekId = c.Week;
                    date.Courses = new List<CourseInfo>() { c };
                    // The classroom is recomputed for this single course at its weekday, section,
                    // time type and week. Its KeyId becomes CLASS_ROOM_ID_STR for that row.
                    var s = new RenbeZo.Services.ClassRoomService().GetClassRoom(c, date);

                    // The row is matched by ScheduleResultId, so only that course's result
                    // changes. Teachers come from the subsection.
                    UpdateSqlResult.Add(string.Format(sql, CommonConst.StrTimeNow, SqlText(s.KeyId), SqlText(pk.MAJOR_TEA_ID_STR), SqlText(pk.ADJUVANT_TEA_ID_STR), SqlText(c.ScheduleResultId)));
                }
            }
            else
            {
                // SQL BETWEEN includes both ends. With WEEK_BEGIN 3 and WEEK_END 8, all rows of
                // this subsection in weeks 3 through 8 are updated. The week numbers are formatted
                // in as-is; only string values go through SqlText.
                UpdateSqlResult.Add(string.Format(sql1, CommonConst.StrTimeNow, SqlText(pk.CLASS_ROOM_ID_STR), SqlText(pk.MAJOR_TEA_ID_STR), SqlText(pk.ADJUVANT_TEA_ID_STR), pk.WEEK_BEGIN, pk.WEEK_END, SqlText(pk.ID)));
            }
            #endregion

            #endregion
        }

        /// <summary>
        /// Recomputes the classroom for week-1 courses of one fixed administrative class and writes
        /// each result straight to CLASS_ROOM_ID_STR. Nothing is returned; failures are only
        /// logged.
        /// </summary>
        public void UpdateData()
        {

            #region  1 更新比算法录入教室和教师字段
            //生成更新分段课程时间教室详情SQL
            string sql = "update pk_schedule_results_client set Update_Time='{0}', CLASS_ROOM_ID_STR='{1}'where ID ='{2}'";
            List<PkSubsection> sourcem = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1" && int.Parse(M.MATCH_ROOM_TYPE) == (int)ClassRoomTypeEnum.LargeLecture).ToList();
            // The admin class id and week 1 are fixed here, so the method always works on the same
            // class and week.
            var courses = GlobalModule.QueryMainGridAfterWeek(1, false, null, true).Where(M => M.AdminClassIds.Contains("4f8b2537-dad7-4b1d-8415-a5586745d01b") && M.Week == 1).ToList();
            foreach (CourseInfo c in courses)
            {
                CourseItemEntity date = new CourseItemEntity();
                date.WeekDay = c.WeekDay;
                date.Section = c.Section;
                date.TimeType = c.TimeType;
                date.WeekId = c.Week;
                date.Courses = new List<CourseInfo>() { c };
                var s = new RenbeZo.Services.ClassRoomService().GetClassRoom(c, date);
                // Courses with no classroom found are skipped and leave their row unchanged.
                if (s != null)
                {

                    Console.WriteLine(s.Name);
                    UpdateSqlResult.Add(string.Format(sql, CommonConst.StrTimeNow, SqlText(s.KeyId), SqlText(c.ScheduleResultId)));
                }

                #region 2执行更新所有课程教室教室SQL
                // This call sits inside the loop, so each course's statement runs in its own
                // batch. The list is empty for that batch if no classroom was found.
                if (!GlobalModule.ExecuteArrayCourseByLits(UpdateSqlResult, true))
                {
                    Console.WriteLine("更新分段已排课程SQL执行出现异常!!###580");
                    Log.SaveLogAndUpload(GetType(), "同步教学任务，更新无效教学任务安排失败！");
                }
                // Clearing after each batch stops the next iteration from running the same
                // statement again.
                UpdateSqlResult.Clear();
                #endregion

            }
            #endregion
        }

        /// <summary>
        /// Turns a value into text for a quoted SQL literal by doubling single quotes. For example,
        /// O'Neil becomes O''Neil, so the value stays inside the surrounding quotes.
        /// Convert.ToString on a null object gives an empty string.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value)?.Replace("'", "''");
        }

        /// <summary>
        /// Builds one UPDATE that moves schedule rows of newsub's teaching class, in newsub's week
        /// range, onto newsub. It sets the teacher columns only when teacherchange is true and the
        /// classroom only when classroomchange is true. Rows flagged as manually adjusted are left
        /// alone.
        /// </summary>
        private string getCorrectSQL(PkSubsection newsub, bool teacherchange, bool classroomchange)
        {
            //生成更新分段课程时间教室详情SQL
            string sql = "update pk_schedule_results_client set Update_Time='{0}',PK_SUBSECTION_ID='{1}'";

            StringBuilder sb = new StringBuilder();
            sb.Append(string.Format(sql, CommonConst.StrTimeNow, SqlText(newsub.ID)));
            if (teacherchange)
            {
                sql = " ,MAJOR_TEA_ID_STR ='{0}', ADJUVANT_TEA_ID_STR='{1}'";

                sb.Append(string.Format(sql, SqlText(newsub.MAJOR_TEA_ID_STR), SqlText(newsub.ADJUVANT_TEA_ID_STR)));
            }
            if (classroomchange)
            {
                string newsubcalssadd = newsub.CLASS_ROOM_ID_STR;
                // Large-lecture subsections never get their classroom written here, even when
                // classroomchange is true. int.Parse throws if MATCH_ROOM_TYPE is not numeric, and
                // that ends the whole sync in its catch block.
                if (int.Parse(newsub.MATCH_ROOM_TYPE) != (int)ClassRoomTypeEnum.LargeLecture)
                {
                    sb.Append(" ,CLASS_ROOM_ID_STR='").Append(SqlText(newsubcalssadd)).Append("'");
                }

            }
            // With weeks 3 to 8 and both flags true on a non-large-lecture subsection, the result
            // is: update ... set Update_Time, PK_SUBSECTION_ID, both teacher columns,
            // CLASS_ROOM_ID_STR where WEEK BETWEEN 3 and 8 and PK_TEACH_CLASS_ID = ... and the row
            // is not adjusted. IS_ADJUST = 1 rows keep their values.
            sql = " where WEEK BETWEEN {0} and {1} and PK_TEACH_CLASS_ID='{2}' AND (IS_ADJUST = 0 OR IS_ADJUST IS NULL)";
            sb.Append(string.Format(sql, newsub.WEEK_BEGIN, newsub.WEEK_END, SqlText(newsub.PK_TEACH_CLASS_ID)));

            return sb.ToString();
        }
        /// <summary>
        /// 新的同步指令
        /// </summary>
        private void StartSync2()
        {
            // These four setters run on the calling UI thread before the task starts, so the
            // dialog shows the busy state at once.
            IsSyncData = true;
            JwIsAsyncing = true;
            IsSynJxrw = true;
            SynJwrwBut = "正在同步...";

            Task.Factory.StartNew(() =>
            {
                // Waits, one second per check, for any earlier sync body to release the flag
                // before this one starts.
                while (Islocked)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                Islocked = true;
                bool status = false;
                try
                {
                    // This snapshot is taken before the service calls, so it stands for the
                    // pre-sync state that the loop below compares against.
                    var oldsubs = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1").ToList();

                    var oldcourses = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1").ToList();

                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "开始同步基础数据...1111111111111");

                    //分页请求基础数据
                    status = service.SynJxrwStartTeach(CommonConst.TermId, CommonConst.UserId);

                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步基础数据...1111111111111");

                    // The base-data call must succeed before the full teaching-task download runs.
                    // If it fails, no SQL is built and the dispatcher block reports failure.
                    if (status)
                    {
                        List<string> CorrectSql = new List<string>();

                        // Cleared for the length of the sync. On success it is set again after the
                        // main grid init message, and the catch block sets it at once.
                        CommonConst.IsStartSyncTask = false;
                        Log.SaveAs(typeof(SyncTeachTaskViewModel), "开始同步教学任务...1111111111111############" + System.DateTime.Now.ToString("mm:ss.fff"));
                        //全量获取教学任务。
                        status = service.SyncTeachTask(CommonConst.TermId, CommonConst.UserId);
                        Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步教学任务...2222222222222############" + System.DateTime.Now.ToString("mm:ss.fff"));

                        var newsubs = new List<PkSubsection>();

                        // After SyncTeachTask this list holds the refreshed subsections compared
                        // against oldsubs.
                        var lateSubsection = CommonDataHelper.Subsections;

                        #region  算法二
                        {
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            // For each open, fully set subsection: an unchanged one adds nothing,
                            // a changed one adds one update limited to what changed, and a new one
                            // adds a full update.
                            foreach (var item in lateSubsection)
                            {
                                if (item.IS_CLOSE == "1" || item.IS_SETTING_OVER != "1") continue;
                                // Closed or unfinished subsections are skipped. The match is by
                                // subsection ID. Only subsections that were open and fully set
                                // before the sync count as existing; any other ID is handled as
                                // newly added.
                                var oldsub = oldsubs.FirstOrDefault(M => M.ID.Equals(item.ID) && M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1");

                                if (oldsub != null)
                                {
                                    //教师
                                    bool TeacherChange = !StrintToNull(oldsub.MAJOR_TEA_ID_STR, item.MAJOR_TEA_ID_STR) || !StrintToNull(oldsub.ADJUVANT_TEA_ID_STR, item.ADJUVANT_TEA_ID_STR);
                                    //教室
                                    bool ClassRoomChange = oldsub.MATCH_ROOM_TYPE != item.MATCH_ROOM_TYPE || !StrintToNull(oldsub.CLASS_ROOM_ID_STR, item.CLASS_ROOM_ID_STR) || !StrintToNull(oldsub.ROOM_TYPE, item.ROOM_TYPE);

                                    // Teachers change if either teacher string differs. The
                                    // classroom changes if the match room type, classroom id or
                                    // room type differs. Null and empty count as equal.
                                    if (TeacherChange || ClassRoomChange)
                                    {
                                        CorrectSql.Add(getCorrectSQL(item, TeacherChange, ClassRoomChange));
                                    }
                                }
                                else //新的
                                {
                                    ///连堂新增加。
                                    CorrectSql.Add(getCorrectSQL(item, true, true));
                                }
                            }

                            Console.WriteLine("开始写入数据库：" + sw.ElapsedMilliseconds);
                            // The corrections run as one batch; a failure is logged and uploaded
                            // but does not mark the sync as failed.
                            if (!GlobalModule.ExecuteArrayCourseByLits(CorrectSql, true))
                            {
                                Console.WriteLine("更新分段已排课程SQL执行出现异常!!###580");
                                Log.SaveLogAndUpload(GetType(), "同步教学任务，更新无效教学任务安排失败！");
                            }

                            sw.Stop();
                            Console.WriteLine("纠正教学任务本地算法耗时：" + sw.ElapsedMilliseconds);
                            CorrectSql.Clear();
                            // Released here so that a waiting sync task can start before this one
                            // reaches the dispatcher block.
                            Islocked = false;
                        }
                        #endregion

                    }

                }
                catch (Exception err)
                {
                    // This block runs on the worker thread. status is set to false here, so the
                    // dispatcher block below also shows the failure state and reloads base data.
                    status = false;
                    Islocked = false;
                    // Clearing the saved term id on failure matches what the close handler does
                    // when a running sync is abandoned.
                    service.SaveAsTermId("");
                    CommonConst.IsStartSyncTask = true;

                    IsJxrwSyncSuccess = false;
                    IsSyncData = false;
                    SynJwrwBut = "重 试";
                    Synjxrw = "同步失败,无法连接服务器";
                    IsSynJxrw = false;
                    JwButIsEnabled = true;
                    JwIsAsyncing = false;
                    SyncJxrwStatus = true;
                    JwrwFillColor = "#FDD1CA";
                    Log.SaveLogAndUpload(GetType(), "应用程序异常(同步教学任务)", err);
                }
                //异步结束是
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {

                    // Runs on both outcomes: base data is reloaded and both UpdateMainCourse
                    // tokens, the enum one and the string one, are sent before the result is
                    // shown.
                    CommonDataHelper.SearchBaseData();

                    Messenger.Default.Send("", MessengerTokenEnum.UpdateMainCourse);

                    Messenger.Default.Send("", "UpdateMainCourse");
                    if (status)
                    {
                        IsJxrwSyncSuccess = true;
                        Synjxrw = "同步教学任务完成";
                        SynJwrwBut = "重新同步";
                        IsSynJxrw = false;
                        JwButIsEnabled = true;
                        JwIsAsyncing = false;
                        SyncJxrwStatus = true;
                        JwrwFillColor = "#E0fccb";
                        // The notice is shown with a 2000 argument and hidden by the background
                        // task once the grid init message has been sent.
                        BubbleEx.Show("正在准备页面数据...", 0, 2000);
                        // After a 100 ms pause, this asks the main curriculum grid to initialise,
                        // then sets IsStartSyncTask back to true.
                        Task.Factory.StartNew(() =>
                        {
                            System.Threading.Thread.Sleep(100);
                            Messenger.Default.Send(true, MessengerTokenEnum.InitMainCurriculumGridEx);

                            CommonConst.IsStartSyncTask = true;
                            BubbleEx.Hide();
                        });

                    }
                    else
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
                });
                // The dispatcher block is queued, not awaited, so these resets may run before the
                // UI updates above have been applied.
                IsSyncData = false;
                Islocked = false;
            });


        }


        /// <summary>
        /// 开始同步教学任务
        /// </summary>
        private void StartSync()
        {
            // Same start, lock and base-data steps as StartSync2, but the correction works
            // differently. Only subsections that appear after the sync are examined. Each one
            // corrects the older subsections of the same teaching class whose week range contains
            // it, through UpdateCourseInfo and UpdateSqlResult.
            IsSyncData = true;
            JwIsAsyncing = true;
            IsSynJxrw = true;
            SynJwrwBut = "正在同步...";

            Task.Factory.StartNew(() =>
            {
                // Same one-second poll on Islocked as in StartSync2.
                while (Islocked)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                Islocked = true;
                bool status = false;
                try
                {
                    var oldsubs = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1").ToList();

                    var oldcourses = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1").ToList();

                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "开始同步基础数据...1111111111111");

                    //分页请求基础数据
                    status = service.SynJxrwStartTeach(CommonConst.TermId, CommonConst.UserId);

                    Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步基础数据...1111111111111");

                    if (status)
                    {
                        CommonConst.IsStartSyncTask = false;
                        Log.SaveAs(typeof(SyncTeachTaskViewModel), "开始同步教学任务...1111111111111############" + System.DateTime.Now.ToString("mm:ss.fff"));
                        //全量获取教学任务。
                        status = service.SyncTeachTask(CommonConst.TermId, CommonConst.UserId);
                        Log.SaveAs(typeof(SyncTeachTaskViewModel), "结束同步教学任务...2222222222222############" + System.DateTime.Now.ToString("mm:ss.fff"));

                        var newsubs = new List<PkSubsection>();

                        // The schedule grid is read after the sync. The filters below narrow it to
                        // each old subsection's own courses.
                        var courses = GlobalModule.QueryMainGridAfterWeek(0, true, null, true);

                        List<string> subsectionIds = oldcourses.Select(M => M.ID).ToList();

                        // Leaves only ids that are open and fully set now but were not before the
                        // sync. For example, before {A, B} and now {A, B, C} gives {C}.
                        subsectionIds = CommonDataHelper.Subsections.FindAll(M => M.IS_CLOSE != "1" && M.IS_SETTING_OVER == "1").ToList().Select(M => M.ID).ToList().Except(subsectionIds).ToList();

                        foreach (string itemId in subsectionIds)
                        {
                            Console.WriteLine("进入");
                            // An id from the list above can fail to resolve here only if the list
                            // changed in between. A null result is skipped.
                            PkSubsection item = CommonDataHelper.Subsections.Find(M => M.ID.Equals(itemId));
                            if (item != null)
                            {
                                //找到所有该连堂该教学班的记录。

                                List<PkSubsection> C = oldsubs.FindAll(M => (M != item) && (M.PK_TEACH_CLASS_ID.Equals(item.PK_TEACH_CLASS_ID)));

                                // C holds the pre-sync subsections of the same teaching class. The
                                // reference check excludes the new subsection object itself.
                                if (C != null && C.Count > 0)
                                {
                                    foreach (PkSubsection nItem in C)
                                    {
                                        // Only old subsections whose weeks contain the new one are
                                        // corrected. An old range of 1–16 and a new range of 5–8
                                        // pass; a new range of 10–18 fails because 16 < 18.
                                        if (nItem.WEEK_BEGIN <= item.WEEK_BEGIN && nItem.WEEK_END >= item.WEEK_END)
                                        {
                                            // When the new subsection is not large-lecture but the
                                            // old one is, the old subsection's courses get
                                            // per-course classrooms.
                                            if ((!item.MATCH_ROOM_TYPE.Equals(((int)ClassRoomTypeEnum.LargeLecture).ToString())) && nItem.MATCH_ROOM_TYPE.Equals(((int)ClassRoomTypeEnum.LargeLecture).ToString()))
                                            {
                                                UpdateCourseInfo(nItem, courses.FindAll(M => M.SubSectionId.Equals(nItem.ID) && M.WeekBegin >= nItem.WEEK_BEGIN && M.WeekEnd <= nItem.WEEK_END));
                                            }
                                            else if (item.MATCH_ROOM_TYPE.Equals(((int)ClassRoomTypeEnum.LargeLecture).ToString()) && (nItem.MATCH_ROOM_TYPE.Equals(((int)ClassRoomTypeEnum.LargeLecture).ToString()) && !StrintToNull(nItem.ROOM_TYPE, item.ROOM_TYPE)))
                                            {
                                                // When both are large-lecture but their room types
                                                // differ, the old subsection's courses also get
                                                // per-course classrooms.
                                                UpdateCourseInfo(nItem, courses.FindAll(M => M.SubSectionId.Equals(nItem.ID) && M.WeekBegin >= nItem.WEEK_BEGIN && M.WeekEnd <= nItem.WEEK_END));
                                            }
                                            else
                                            {
                                                // Any other case is logged and gets a range update
                                                // with the old subsection's own classroom and
                                                // teachers.
                                                Log.SaveAs(GetType(), $"#1自动纠正，分段ID：{nItem.ID}#教学班ID：{nItem.PK_TEACH_CLASS_ID}");
                                                UpdateCourseInfo(nItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        #region 2执行更新所有课程教室教室SQL
                        // All queued corrections run in one batch and the list is then cleared. A
                        // failure is logged but does not change status.
                        if (!GlobalModule.ExecuteArrayCourseByLits(UpdateSqlResult, true))
                        {
                            Console.WriteLine("更新分段已排课程SQL执行出现异常!!###580");
                            Log.SaveLogAndUpload(GetType(), "同步教学任务，更新无效教学任务安排失败！");
                        }
                        UpdateSqlResult.Clear();
                        #endregion

                        // Released before the dispatcher block, as in StartSync2, and released
                        // again at the end of the task.
                        Islocked = false;
                    }

                }
                catch (Exception err)
                {
                    status = false;
                    Islocked = false;
                    service.SaveAsTermId("");
                    CommonConst.IsStartSyncTask = true;

                    IsJxrwSyncSuccess = false;
                    IsSyncData = false;
                    SynJwrwBut = "重 试";
                    Synjxrw = "同步失败,无法连接服务器";
                    IsSynJxrw = false;
                    JwButIsEnabled = true;
                    JwIsAsyncing = false;
                    SyncJxrwStatus = true;
                    JwrwFillColor = "#FDD1CA";
                    Log.SaveLogAndUpload(GetType(), "应用程序异常(同步教学任务)", err);
                }
                //异步结束是
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {

                    CommonDataHelper.SearchBaseData();

                    Messenger.Default.Send("", MessengerTokenEnum.UpdateMainCourse);

                    Messenger.Default.Send("", "UpdateMainCourse");
                    if (status)
                    {
                        IsJxrwSyncSuccess = true;
                        Synjxrw = "同步教学任务完成";
                        SynJwrwBut = "重新同步";
                        IsSynJxrw = false;
                        JwButIsEnabled = true;
                        JwIsAsyncing = false;
                        SyncJxrwStatus = true;
                        JwrwFillColor = "#E0fccb";
                        BubbleEx.Show("正在准备页面数据...", 0, 2000);
                        Task.Factory.StartNew(() =>
                        {
                            System.Threading.Thread.Sleep(100);
                            Messenger.Default.Send(true, MessengerTokenEnum.InitMainCurriculumGridEx);

                            CommonConst.IsStartSyncTask = true;
                            BubbleEx.Hide();
                        });

                    }
                    else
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
                });
                // As in StartSync2, these run right after the UI block is queued, possibly before
                // it runs.
                IsSyncData = false;
                Islocked = false;
            });


        }

        /// <summary>
        /// 重新同步
        /// </summary>
        private void RetrySync()
        {
            // The backing field is set directly, so no change notification is raised here. The
            // actual retry is a full StartSync2 run.
            syncJxrwStatus = true;
            StartSync2();
        }

        /// <summary>
        /// Unlike the other properties, this setter raises a notification on every assignment, even
        /// when the value is unchanged. It is written from both the UI thread and the sync task.
        /// </summary>
        public bool IsSyncData { get => isSyncData; set { isSyncData = value; RaisePropertyChanged(() => IsSyncData); } }
        private void Init()

        {
            // Bound to InitCommand; the view loads the last sync time text into SyncHint through
            // it.
            SyncHint = service.GetLastSystemTime();
        }
    }
}
