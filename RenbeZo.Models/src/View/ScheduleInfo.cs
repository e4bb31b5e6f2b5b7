/*
 * Bindable content of one schedule-result cell: course, class, teacher, room and week texts,
 * completion state, and the ids and counts behind them. Only ScheduleAndInfo, ScheduleResultInfo,
 * Address and IsComplete notify bound views; the other properties are plain, and a view bound to
 * them will not see later changes. DisplayIsComplete turns IsComplete into the text shown in the
 * cell.
 */
#region

using GalaSoft.MvvmLight;
using RenbeZo.Models.Enums;

#endregion

namespace RenbeZo.Models.View
{
    /// <summary>
    /// 安排结果数据显示
    /// </summary>
    public class ScheduleInfo : ViewModelBase
    {
        private string mScheduleAndInfo = string.Empty;
        /// <summary>
        /// 排课结果信息，课程名称等
        /// </summary>
        public string ScheduleAndInfo
        {
            get { return mScheduleAndInfo; }
            set
            {
                // Equal strings compare by value, so re-assigning the same text does not notify.
                if (mScheduleAndInfo ==value) return;

                mScheduleAndInfo = value;
                RaisePropertyChanged("ScheduleAndInfo");
            }
        }

        /// <summary>
        /// CourseName, ClassName and the teacher texts are plain properties, so set them before the
        /// cell is bound.
        /// </summary>
        public string CourseName { get; set; }

        private string mScheduleResultInfo = string.Empty;
        /// <summary>
        /// 排课的评分
        /// </summary>
        public string ScheduleResultInfo
        {
            get { return mScheduleResultInfo; }
            set
            {
                if(mScheduleResultInfo == value) return;

                mScheduleResultInfo = value;
                RaisePropertyChanged("ScheduleResultInfo");
            }
        }

        public string ClassName { get; set; }

        public string TeacherName { get; set; }

        public string MajorTeacher { get; set; }

        public string AdjuvantTeacher { get; set; }

        /// <summary>
        /// StartEndWeek, WeekHours and KnobRowNum are stored as text, while WeekHour and
        /// ArrangeKnobs below are numbers.
        /// </summary>
        public string StartEndWeek { get; set; }
        private string mAddress = string.Empty;
        /// <summary>
        /// 排课教室
        /// </summary>
        public string Address
        {
            get { return mAddress; }
            set
            {
                if(mAddress == value) return;

                mAddress = value;
                RaisePropertyChanged("Address");
            }
        }

        private bool mIsComplete;
        /// <summary>
        /// 是否排满
        /// </summary>
        public bool IsComplete
        {
            get { return mIsComplete; }
            set
            {
                if(mIsComplete == value) return;

                mIsComplete = value;
                // The change is announced under DisplayIsComplete, so the derived text refreshes
                // whenever the flag changes; for example, setting true makes the cell read 已满.
                RaisePropertyChanged("DisplayIsComplete");
            }
        }

        public string WeekHours { get; set; }
        public ClassRoomTypeEnum ClassRoomType { get; set; }
        
        /// <summary>
        /// 课程名称所在的行数
        /// </summary>
        public int KnobRow { get; set; }
        /// <summary>
        /// 课内编号
        /// </summary>
        public string KnobRowNum { get; set; }
        /// <summary>
        /// 格子是否排满
        /// </summary>
        public string DisplayIsComplete
        {
            get
            {
                // Recomputed on every read from IsComplete: true gives 已满 and false gives 未排满,
                // including for a new cell, where the flag starts false.
                return IsComplete ? "已满" : "未排满";
            }
        }

        /// <summary>
        /// 时段ID
        /// </summary>
        public string SubsectionId { get; set; }

        /// <summary>
        /// 安排老师IDs
        /// </summary>
        public string ScheduleTeacherId { get; set; }
        /// <summary>
        /// 安排教室ID
        /// </summary>
        public string ScheduleClassroomId { get; set; }
        /// <summary>
        /// 周课时
        /// </summary>
        public int WeekHour { get; set; }
        /// <summary>
        /// 周安排节数
        /// </summary>
        public int ArrangeKnobs { get; set; }
    }
}
