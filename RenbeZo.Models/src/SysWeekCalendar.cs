using System;

namespace RenbeZo.Models
{
    /// <summary>
    /// 节次
    /// </summary>
    public class SysWeekCalendar
    {
        /// <summary>
        /// 学期ID
        /// </summary>
        public string TermId
        {
            get;
            set;
        }
        /// <summary>
        /// 循环天数
        /// </summary>
        public int LoopDays
        {
            get;
            set;
        }
        /// <summary>
        /// 每节上课时间
        /// </summary>
        public int SectionTime
        {
            get;
            set;
        }

        /// <summary>
        /// 上午上课节次
        /// </summary>
        public int AM
        {
            get;
            set;
        }
        /// <summary>
        /// 下午上课节次
        /// </summary>
        public int PM
        {
            get;
            set;
        }

        /// <summary>
        /// 晚上上课节次
        /// </summary>
        public int Night
        {
            get;
            set;
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime CreateTime
        {
            get;
            set;
        }

        /// <summary>
        /// For example, AM 4, PM 4 and Night 2 give 10 sections per day.
        /// </summary>
        public int SectionCount
        {
            get { return AM + PM + Night; }
        }


        /// <summary>
        /// 正常课
        /// 是否开启冲突排课时中的 统考/统测冲突排课类型：
        ///0--开启（转冲突排课，冲突单元格外框为橘红色）；
        ///1--禁止（转重排，被排课程会撤销）
        /// </summary>
        public bool IsNormalCourse
        {
            get;
            set;
        }

    }
}
