/*
 * Lock state for one week: the week number, its LockStatus and two course sequences, one with the
 * item's own locked courses and one that also includes parent and other classes. None of these
 * raise change notifications.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

namespace RenbeZo.Models.Lock
{
    public class LockWeek : ViewModelBase
    {
        /// <summary>
        /// 周次
        /// </summary>
        public int Week
        {
            get;
            set;
        }
        /// <summary>
        /// 锁定状态
        /// </summary>
        public LockStatus LockStatus
        {
            get;
            set;
        }
        /// <summary>
        /// 锁排情况
        /// </summary>
        public IEnumerable<CourseInfo> CourseInfos { get; set; }

        /// <summary>
        /// 锁排情况（包含父班级和其他班级的锁排情况）
        /// </summary>
        public IEnumerable<CourseInfo> CourseShows { get; set; }
    }
}
