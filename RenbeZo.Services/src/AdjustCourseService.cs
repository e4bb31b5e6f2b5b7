/*
 * Collects the reasons a course timetable adjustment was rejected and turns them into a week list
 * or a readable message. InvalidResultReason keeps two separate dictionaries keyed by reason text.
 * AddReason fills Reasons with weeks only, and only GetWeek reads it. AddNewReason fills
 * NewReasons with weeks plus weekday, time-of-day and section slots, and only GetNotReason reads
 * it. ReasonItem is the per-reason record and ReasonWeekDayItem is one slot inside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    internal class InvalidResultReason
    {

        /// <summary>
        /// 将该课程提交时当前的数据保存到变量中
        /// 方便获取没有老师冲突的时间段
        /// </summary>
        public RenbeZo.Models.CourseInfo Lattic;


        /// <summary>
        /// 被调整的行政班Id
        /// </summary>
        public string TeachClassId;

        /// <summary>
        /// One entry per distinct reason text; repeated calls with the same text only append weeks,
        /// so a week can appear more than once in the list.
        /// </summary>
        Dictionary<string, ReasonItem> Reasons = new Dictionary<string, ReasonItem>();

        /// <summary>
        /// Same keying as Reasons, but each entry may also carry timetable slots used to build the
        /// message.
        /// </summary>
        Dictionary<string, ReasonItem> NewReasons = new Dictionary<string, ReasonItem>();

        public void AddReason(string reson, int week)
        {
            if (!Reasons.ContainsKey(reson))
            {
                ReasonItem item = new ReasonItem();
                item.Reason = reson;
                item.Weeks.Add(week);
                Reasons.Add(reson, item);
                return;
            }
            else
            {
                // Weeks are not deduplicated here; GetWeek removes duplicates when it reads them.
                Reasons[reson].Weeks.Add(week);
            }
        }

        public void AddNewReason(string reson, int weekDay, int week, int section, TimeTypeEnum type = TimeTypeEnum.Am)
        {
            if (!NewReasons.ContainsKey(reson))
            {

                ReasonItem reasonItem = new ReasonItem();
                ReasonWeekDayItem item = new ReasonWeekDayItem();
                reasonItem.Reason = reson;
                reasonItem.Weeks.Add(week);
                // A weekDay or section of zero records only the week and no slot.
                if (weekDay == 0 || section == 0)
                {
                    NewReasons.Add(reson, reasonItem);
                    return;
                }
                
                item.TimeType = type;
                item.WeekDay = weekDay;
                item.Section = section;
                reasonItem.item.Add(item);
                NewReasons.Add(reson, reasonItem);
            }
            else
            {
                NewReasons[reson].Weeks.Add(week);
                if (weekDay == 0 || section == 0)
                {
                    return;
                }
                // The same weekday, time type and section is stored once per reason, even though
                // the week is still appended.
                if (NewReasons[reson].item.FirstOrDefault(M => M.Section == section && M.TimeType == type && M.WeekDay == weekDay) == null)
                {
                    ReasonWeekDayItem item = new ReasonWeekDayItem();
                    item.TimeType = type;
                    item.WeekDay = weekDay;
                    item.Section = section;
                    NewReasons[reson].item.Add(item);
                }
            }
         
            
        }

        /// <summary>
        /// 获取课表调整失败的原因
        /// </summary>
        /// <returns></returns>
        public string GetNotReason()
        {
            // 第
            string ReaseDesc = "第";
            // 重新选择时间条件
            string NewReasonDesc = string.Empty;
            //这门课冲突的周
            List<int> Weeks = new List<int>();
            // Weeks from every reason are merged into one list, while slots are listed reason by
            // reason, so a slot held under two reasons is written twice.
            foreach (var item in NewReasons)
            {
                Weeks.AddRange(item.Value.Weeks);
                var ReasonList = item.Value.item.OrderBy(M => M.WeekDay).ToList();
                if (ReasonList != null)
                {
                    // Example: slots (2, Am, 1), (2, Am, 3) and (4, Pm, 5) with weeks 3, 3 and 5
                    // give "第3、5周星期2上午第1、3节,星期4下午第5节,", with the trailing comma kept.
                    var ReasonListGroupByDay = ReasonList.GroupBy(M => M.WeekDay);
                    foreach (var reasoEach in ReasonListGroupByDay)
                    {
                        var TimeTypeS = reasoEach.Where(M => M.TimeType == TimeTypeEnum.Am).ToList();
                        var TimeTypeC = reasoEach.Where(M => M.TimeType == TimeTypeEnum.Pm).ToList();
                        var TimeTypeY = reasoEach.Where(M => M.TimeType == TimeTypeEnum.Ng).ToList();
                        if (TimeTypeS != null && TimeTypeS.Count > 0)
                        {
                            NewReasonDesc += "星期" + reasoEach.Key + "上午第" + string.Join<int>("、",TimeTypeS.Select(M=>M.Section)) + "节,";
                        }

                        if (TimeTypeC != null && TimeTypeC.Count > 0)
                        {
                            NewReasonDesc += "星期" + reasoEach.Key + "下午第" +string.Join<int>("、", TimeTypeC.Select(M => M.Section)) + "节,";
                        }

                        if (TimeTypeY != null && TimeTypeY.Count > 0)
                        {
                            NewReasonDesc += "星期" + reasoEach.Key + "晚上第" + string.Join<int>("、", TimeTypeY.Select(M => M.Section)) + "节,";
                        }
                    }
                }
            }
            // With no entries in NewReasons, the result is just "第周".
            return ReaseDesc + string.Join<int>("、", Weeks.Distinct()) + "周" + NewReasonDesc;
        }

        public List<int> GetWeek()
        {
            List<int> Weeks = new List<int>();
            foreach (var reason in Reasons)
            {
                // Sorts the stored list in place, so later reads see it sorted.
                reason.Value.Weeks.Sort();
                var reasonList = reason.Value.Weeks.Distinct();
                // Duplicates are removed only within one reason; for example, A = [5, 2, 5] and B
                // = [2] return [2, 5, 2].
                Weeks.AddRange(reasonList);
            }

            return Weeks;
        }
    }

    internal class ReasonItem
    {
        /// <summary>
        /// 原因
        /// </summary>
        public string Reason;
        /// <summary>
        /// 周次
        /// </summary>
        public List<int> Weeks = new List<int>();

        /// <summary>
        /// Only AddNewReason fills this list of slots; entries created by AddReason leave it empty.
        /// </summary>
        public List<ReasonWeekDayItem> item = new List<ReasonWeekDayItem>();
    }

    internal class ReasonWeekDayItem
    {
        /// <summary>
        /// 周几
        /// </summary>
        public int WeekDay;

        /// <summary>
        /// 时间段
        /// </summary>
        public TimeTypeEnum TimeType;

        /// <summary>
        /// 节次
        /// </summary>
        public int Section;
    }
}
