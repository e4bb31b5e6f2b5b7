using System.Collections.Generic;
using RenbeZo.Models;
using System.Threading;

namespace RenbeZo.Global
{
    public class LocalData
    {
        /// <summary>
        /// Two copies of the same course list are kept. A reader uses whichever one is not locked
        /// for rewriting.
        /// </summary>
        protected static List<CourseInfo> Courses1 = new List<CourseInfo>();

        protected static List<CourseInfo> Courses2 = new List<CourseInfo>();
        /// <summary>
        /// 线程执行完成与否
        /// </summary>
        protected static bool IfRunOver = true;
        /// <summary>
        /// 是否在更新本地数据
        /// </summary>
        protected static bool IsOnUpdateLocal = false;
      
        /// <summary>
        /// All adds and removes go through _locker. The worker takes it too when it reads Count
        /// and picks a job.
        /// </summary>
        protected static List<ThreadObject> InsertThread = new List<ThreadObject>();
       
        protected static readonly object _locker = new object(); 
        /// <summary>
        /// 线程插入表的操作类型
        /// </summary>
        protected static bool ThreadType { get; set; } = false;


        /// <summary>
        /// 表示更新数据库中数据的语句，这个值发生改变的时候，表示数据已经被改变了。需要更新本地数据库
        /// </summary>
        protected static int ReadyUpdateCount { get; set; } = 0;
        /// <summary>
        /// Auto-reset, so each Set wakes the worker at most once.
        /// </summary>
        protected static EventWaitHandle _wh = new AutoResetEvent(false);
        /// <summary>
        /// 记录是否已经启动了后台程序
        /// </summary>
        protected static bool LocalIsStatr = false;
    }
}
