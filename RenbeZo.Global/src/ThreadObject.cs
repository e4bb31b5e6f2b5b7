/*
 * Runs SQLite jobs for schedule data and lets the caller wait for their outcome. A caller fills
 * ThreadType and the inputs Paratr1 and Paratr2; Processor then picks one routine by ThreadType.
 * Each routine runs its SQL through SQLiteDBHelper, stores the outcome in Result and then sets
 * IsEnd. Start polls IsEnd and returns Result, so Processor has to run on another thread while
 * Start waits. When a batch fails, the global error flags are raised, and later BatchExcuteSql
 * jobs end at once with false.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using CommonHelper;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RenbeZo.Global.Model;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Global
{
    public class ThreadObject
    {
        public ParameterizedThreadStart ParaThread { get; set; }
        public GlobalEnum ThreadType { get; set; }
        public object Paratr1 { get; set; }
        public object Paratr2 { get; set; }
        public ThreadPriority TrdPry { get; set; }

        public bool IsResultValue { get; set; }

        public string EroorMsg { get; set; }

        /// <summary>
        /// With IsRst true, the default, Start sets IsResultValue and waits. With false it returns
        /// true at once, unless IsResultValue was already set, in which case it still waits.
        /// </summary>
        public object Start(bool IsRst = true)
        {

            if (IsRst)
            {
                IsResultValue = true;
            }
            if (IsResultValue)
            {
                // Checks IsEnd every 20 ms with no time limit, so Start returns only after a
                // processing routine sets IsEnd.
                while (true)
                {
                    if (IsEnd)
                    {
                        return Result;
                    }
                    Thread.Sleep(20);
                }
            }
            else
            {
                return true;
            }
        }

        public bool IsEnd
        {
            get;
            set;
        }

        public object Result
        {
            get;
            set;
        }

        /// <summary>
        /// The obj argument is not read; all inputs come from the properties. A ThreadType not
        /// listed here does nothing and leaves IsEnd unset.
        /// </summary>
        internal void Processor(object obj)
        {
            switch (this.ThreadType)
            {
                case GlobalEnum.BatchExcuteSql:
                    if (CommonConst.InsertError)//发生错误后这里应停止执行。因为界面已弹出错误信息
                    {
                        this.Result = false;
                        IsEnd = true;
                        return;
                    }
                    BatchExcuteSqlByListStr();
                    break;
                case GlobalEnum.InsertCoures:
                    InsertCouresBylist();
                    break;
                case GlobalEnum.DeleteArrayCourse:
                    DeleteArrayCourse();
                    break;
                case GlobalEnum.DeleteCourse:
                    DeleteCourseByLits();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shared helper used by BatchExcuteSqlByListStr and CommitScheduleOperate; the other
        /// routines call SQLiteDBHelper.Instance directly.
        /// </summary>
        SQLiteDBHelper db1 = SQLiteDBHelper.Instance;
        /// <summary>
        /// 批量操作SQL
        /// </summary>
        private void BatchExcuteSqlByListStr()
        {
            try
            {
                // Paratr1 must hold a List<string> of complete SQL statements.
                var RowList = Paratr1 as List<string>;
                System.Diagnostics.Stopwatch insertSqlWatch = new System.Diagnostics.Stopwatch();
                insertSqlWatch.Start();
                var rst = db1.BatchExcuteSql(RowList);
                Console.WriteLine("《《《《《《《《《《《《《《《《《《《《《《《《《《插入数据库SQL 执行完毕");
                insertSqlWatch.Stop();
                // Only slow runs are logged: 1200 ms is logged, 999 ms is not. The same threshold
                // is used in each routine.
                if (insertSqlWatch.ElapsedMilliseconds >= 1000)
                {
                    Log.SaveAs(this.GetType(), "数据中心批量执行SQL执行时间为：" + insertSqlWatch.ElapsedMilliseconds);
                }
                // Sets both error flags, so the guard in Processor stops later batch jobs. It also
                // sends a null message using EroorMsg as the Messenger token, so only recipients
                // registered with that token get it.
                if (!rst)
                {
                    CommonConst.InsertError = true;
                    Filters.InsertSQL = true;
                    Messenger.Default.Send<object>(null, EroorMsg);
                    Log.SaveAs(this.GetType(), "发生错误，插入课程信息失败。行：133");
                }
                this.Result = rst;
                IsEnd = true;
            }
            catch (Exception ex)
            {
                // Result is not assigned on this path, so Start returns whatever Result already
                // held, which is null on a new object.
                Log.SaveAs(this.GetType(), "执行一批SQL语句出现异常!  行：142，异常信息：" + ex.Message);
                CommonConst.InsertError = true;
                Filters.InsertSQL = true;
                Messenger.Default.Send<object>(null, EroorMsg);
                IsEnd = true;
            }
        }

        /// <summary>
        ///新增课表
        /// </summary>
        public void InsertCouresBylist()
        {
            // Paratr1 must hold a List<ScheduleResult>. The stored rows for the same ids are
            // loaded so each incoming row can be checked against them.
            var lst = Paratr1 as List<ScheduleResult>;
            var ids = lst.Select(c => c.id).ToList();
            var delList = DBSQLHelper.SearchDeleteScheduleResult(ids);//防止客户端乱改id;不然服务器报错  更新时间小于服务器时间
            var sqlIns = DBSQLHelper.GetUpdateSQL();
            List<string> InsLst = new List<string>();
            foreach (var item in lst)
            {
                if (delList != null && delList.Count > 0)
                {
                    // If the stored row has userId A and the incoming row has B, the mismatch is
                    // logged. The item is then set back to A before its SQL is built, which
                    // changes the caller's object.
                    var storedRow = delList.Find(c => c.id == item.id);
                    if (storedRow != null && storedRow.userId != item.userId)
                    {
                        Log.SaveAs(typeof(GlobalModule), "#84# UpdateSchedule 非法# id=" + item.id + " , 源User=" + storedRow.userId + "，更改后User=" + item.userId);
                        item.userId = storedRow.userId;
                    }
                }

                // The template from GetUpdateSQL must have placeholders 0 to 19 in exactly this
                // field order. Every value passes through SqlText first.
                InsLst.Add(string.Format(sqlIns, SqlText(item.id), SqlText(item.week), SqlText(item.day), SqlText(item.knob), SqlText(item.timeType), SqlText(item.termId), SqlText(item.subsectionId), SqlText(item.teachclassId), SqlText(item.littleGroupId), SqlText(item.teachGroupName), SqlText(item.adminClassIdStr), SqlText(item.majorTeaIdStr), SqlText(item.adjuvantTeaIdStr), SqlText(item.classRoomIdStr), SqlText(item.orgNo), SqlText(item.lockType), SqlText(item.isAuto), SqlText(item.userId), SqlText(item.createTime), SqlText(item.UpdateTime)));
            }
            System.Diagnostics.Stopwatch insertSqlWatch = new System.Diagnostics.Stopwatch();
            insertSqlWatch.Start();
            this.Result = SQLiteDBHelper.Instance.BatchExcuteSql(InsLst); ;
            insertSqlWatch.Stop();
            if (insertSqlWatch.ElapsedMilliseconds >= 1000)
            {
                Log.SaveAs(this.GetType(), "数据中心批量执行SQL执行时间为：" + insertSqlWatch.ElapsedMilliseconds);
            }
            IsEnd = true;
        }

        /// <summary>
        /// Doubles single quotes in strings, so O'Neil becomes O''Neil. Values that are not strings
        /// come back unchanged, and string.Format turns them into text with ToString.
        /// </summary>
        private static object SqlText(object value)
        {
            var s = value as string;
            return s == null ? value : s.Replace("'", "''");
        }

        /// <summary>
        /// 按列表删除
        /// </summary>
        public void DeleteCourseByLits()
        {
            bool rst = false;
            var delLst = Paratr1 as List<string>;
            bool IsPle = false;
            // Paratr2 must not be null. Text that does not parse as a bool leaves IsPle false.
            bool.TryParse(Paratr2.ToString(), out IsPle);

            // Joining and splitting again flattens entries that hold several comma-separated ids
            // and drops empty ones: ["a,b","","c"] becomes "a,b,,c" and then [a,b,c].
            string ArryStr = string.Join(",", delLst);
            delLst = ArryStr.Split(',').Where(n => !string.IsNullOrEmpty(n)).ToList();
            // Each id is escaped and quoted, so [a,b] becomes 'a','b' inside the IN list.
            ArryStr = string.Join(",", delLst.Select(n => "'" + n.Replace("'", "''") + "'"));
            string sql = @"delete from PK_SCHEDULE_RESULTS_CLIENT where id in ({0})";
            sql = string.Format(sql, ArryStr);
            System.Diagnostics.Stopwatch insertSqlWatch = new System.Diagnostics.Stopwatch();
            insertSqlWatch.Start();
            var DelRst = SQLiteDBHelper.Instance.ExecuteNonQuery(sql, null);
            insertSqlWatch.Stop();
            if (insertSqlWatch.ElapsedMilliseconds >= 1000)
            {
                Log.SaveAs(this.GetType(), "数据中心批量执行SQL执行时间为：" + insertSqlWatch.ElapsedMilliseconds);
            }
            // The result is true when at least one row was deleted.
            if (DelRst > 0)
            {
                rst = true;
            }

            // When IsPle is false, each deleted id is also written as a DeleteSchedule operate
            // record, except for dummy data. That step does not change rst.
            if (!IsPle)
            {
                if (!CommonConst.IsDummyData)
                {
                    CommitScheduleOperate(delLst, ScheduleResultOperateType.DeleteSchedule);
                }
            }
            else
            {
                if (IsPle && DelRst < 1)
                {
                    rst = false;
                }
            }
            Result = rst;
            IsEnd = true;
        }

        /// <summary>
        /// 批量执行删除排课记录的SQL
        /// </summary>
        /// <returns></returns>
        public bool DeleteArrayCourse()
        {
            bool rst = false;
            // Paratr1 must hold complete delete statements. The batch outcome is both stored in
            // Result and returned.
            var delLst = Paratr1 as List<string>;
            System.Diagnostics.Stopwatch insertSqlWatch = new System.Diagnostics.Stopwatch();
            insertSqlWatch.Start();
            rst = SQLiteDBHelper.Instance.BatchExcuteSql(delLst);
            insertSqlWatch.Stop();
            if (insertSqlWatch.ElapsedMilliseconds >= 1000)
            {
                Log.SaveAs(this.GetType(), "数据中心批量执行SQL执行时间为：" + insertSqlWatch.ElapsedMilliseconds);
            }
            Result = rst;
            IsEnd = true;
            return rst;
        }

     
        /// <summary>
        /// Builds one operate-record statement per id, with the operation type cast to int, and
        /// runs them as one batch. A null or empty list returns true without touching the database.
        /// IsHaveOpraRecord is set after the batch whether it succeeded or not.
        /// </summary>
        public bool CommitScheduleOperate(List<string> delIds, ScheduleResultOperateType type)
        {
            if (CommonConst.IsDummyData)
                return true;
            if (delIds == null || !delIds.Any())
                return true;

            if (delIds == null)
                return false;

            List<string> sqlLst = new List<string>();
            foreach (var item in delIds)
            {
                int types = ((int)type);
                string sql = DBSQLHelper.GetScheduleOperateRecords(item, types);
                sqlLst.Add(sql);
            }

            var rst = db1.BatchExcuteSql(sqlLst);
            CommonConst.IsHaveOpraRecord = true;

            return rst;
        }
    }
}
