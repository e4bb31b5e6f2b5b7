/*
 * Plain term record with dates, week counts, year, type, status and deletion flag, plus a copy
 * constructor and a read-only DisplayName that returns M_Name.
 */
using System;

namespace RenbeZo.Models
{
    public class TermInfo
    {
        public TermInfo(TermInfo TermInfoModel)
        {
            // A null source leaves every property at its default: strings null, numbers 0 and
            // dates DateTime.MinValue, the same as the parameterless constructor.
            if (TermInfoModel == null)
            {
                return;
            }

            // Field-by-field copy; all members are strings, ints or DateTime, so the new object
            // shares no mutable state with the source.
            M_ID = TermInfoModel.M_ID;
            M_Name = TermInfoModel.M_Name;
            M_BeginDate = TermInfoModel.M_BeginDate;
            M_EndDate = TermInfoModel.M_EndDate;
            M_TeachingPeriodBeginDate = TermInfoModel.M_TeachingPeriodBeginDate;
            M_TeachingPeriodEndDate = TermInfoModel.M_TeachingPeriodEndDate;
            M_TotalWeek = TermInfoModel.M_TotalWeek;
            M_TeachingPeriodTotalWeek = TermInfoModel.M_TeachingPeriodTotalWeek;
            M_Year = TermInfoModel.M_Year;
            M_Type = TermInfoModel.M_Type;
            M_Status = TermInfoModel.M_Status;
            M_IsDel = TermInfoModel.M_IsDel;
            M_CreateTime = TermInfoModel.M_CreateTime;
        }

        public TermInfo() { }

        public string M_ID { get; set; }
        public string M_Name { get; set; }
        public DateTime M_BeginDate { get; set; }
        public DateTime M_EndDate { get; set; }
        public DateTime M_TeachingPeriodBeginDate { get; set; }
        public DateTime M_TeachingPeriodEndDate { get; set; }
        public int M_TotalWeek { get; set; }
        public int M_TeachingPeriodTotalWeek { get; set; }
        public string M_Year { get; set; }
        public int M_Type { get; set; }
        public int M_Status { get; set; }
        public int M_IsDel { get; set; }
        public DateTime M_CreateTime { get; set; }
        /// <summary>
        /// Computed on each read, so it always follows M_Name.
        /// </summary>
        public string DisplayName { get { return M_Name; } }
    }
}
