/*
 * Describes one banned week-calendar slot (weekday, time type, section and term) and its kind of
 * ban. Remark returns the stored text or, when none is set, a label chosen from BanType.
 * IsPKEnabled is true only for ElectiveCourse.
 */
namespace RenbeZo.Models
{
    using Enums;

    public class SysWeekCalendarBan
    {
        public int WeekDay { get; set; }
        public TimeTypeEnum TimeType { get; set; }
        public int Section { get; set; }
        public WeekClandarBanType BanType { get; set; }

        public string TermId { get; set; }

        private string remark;
        public string Remark
        {
            get
            {
                // A null or empty stored remark falls back to the BanType label, so setting Remark
                // to "" still reads back that label. An undefined BanType value gets the same
                // label as None.
                if (string.IsNullOrEmpty(remark))
                {
                    var s = "";
                    switch (this.BanType)
                    {
                        case WeekClandarBanType.ElectiveCourse: { s = "任意选修课"; } break;
                        case WeekClandarBanType.MorningReading: { s = "早读"; } break;
                        case WeekClandarBanType.None: { s = "不上课"; } break;
                        case WeekClandarBanType.ClassMeeting: { s = "班会"; } break;
                        case WeekClandarBanType.LateStudy: { s = "晚自习"; } break;
                        default: { s = "不上课"; } break;
                    }
                    return s;
                }
                else
                {
                    return remark;
                }
            }
            set
            {
                remark = value;

            }
        }

        /// <summary>
        /// SysWeekCalendarBan对象中BanType为ElectiveCourse的才可参与Pk计算
        /// </summary>
        public bool IsPKEnabled
        {
            get
            {
                return BanType == WeekClandarBanType.ElectiveCourse;
            }
        }

    }
}
