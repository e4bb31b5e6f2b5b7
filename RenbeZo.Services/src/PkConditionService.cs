/*
 * Turns scheduling-constraint rows loaded through PkConditionDao into PkConditionItem display
 * entries. Each entry carries a formatted remark, the tree level it belongs to and, where known,
 * the object id, object name and week numbers. Most source lists load lazily into static fields
 * the first time a property is read, and every instance then reuses them until Clear resets them.
 * GetPkCondition also keeps its whole result in a static field, so a rebuild only happens after
 * Clear. It goes through calendar bans, class activities, fixed bans, priority slots, mutual
 * exclusions and distribution limits in that order, then adds course weeks from teaching progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models.View;
using RenbeZo.Models.Enums;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models.PkCondition;
using RenbeZo.ServiceClient;
using RenbeZo.Global;
using RenbeZo.IServices;
using CommonHelper;
using RenbeZo.Models;

namespace RenbeZo.Services
{
    /// <summary>
    /// 排课条件的服务层
    /// </summary>
    public class PkConditionService : IPkConditionService
    {
        #region 静态

        /// <summary>
        /// Shared instance returned by Instance. It is created on the first read of Instance, and
        /// because the field is public it can also be set or reset directly.
        /// </summary>
        public static PkConditionService Thisobj;
        public static PkConditionService Instance
        {
            get
            {
                if (Thisobj == null)
                {
                    Thisobj = new PkConditionService();
                }
                return Thisobj;
            }
        }

        #endregion

        #region 成员变量

        /// <summary>
        /// Cached result of GetPkCondition. Null means it has not been built yet or Clear has run.
        /// The field is static, so instances made with new share it as well.
        /// </summary>
        static IEnumerable<PkConditionItem> PkConditionList = null;

        #endregion

        #region 属性

        /// <summary>
        /// Fixed and priority ban slot rows for CommonConst.TermId. They load on the first read of
        /// LimitBan and are kept until Clear. SearcheLimitBan fills this same field using its own
        /// termId argument if it is still null.
        /// </summary>
        static List<PkScheduleLimitBanSlotsMiddle> LimitBanData;
        public List<PkScheduleLimitBanSlotsMiddle> LimitBan
        { get {
                if (LimitBanData == null)
                {
                    LimitBanData = PkConditionDao.GetPkScheduleLimitBanSlotsMiddle(CommonConst.TermId).ToList();
                }
                return LimitBanData;
            } }

        /// <summary>
        /// Teaching-calendar ban rows for CommonConst.TermId. They are cached statically until
        /// Clear and feed the first section of GetPkCondition.
        /// </summary>
        static List<PkTeachWeekClandarBan> WeekClandarBanData;
        public List<PkTeachWeekClandarBan> WeekClandarBan
        { get {
                if (WeekClandarBanData == null)
                {
                    WeekClandarBanData = PkConditionDao.GetPkTeachWeekClandarBan(CommonConst.TermId).ToList();
                }
                return WeekClandarBanData;
            } }

        /// <summary>
        /// Per-class teaching activity rows for CommonConst.TermId. They are cached statically
        /// until Clear and read by GetPkCondition to describe which weeks allow scheduling.
        /// </summary>
        static List<PkTeachingProcess> TeachingProcessData;
        public List<PkTeachingProcess> TeachingProcessBan
        {
            get
            {
                if (TeachingProcessData == null)
                {
                    TeachingProcessData = PkConditionDao.GetPkTeachingProcess(CommonConst.TermId).ToList();
                }
                return TeachingProcessData;
            }
        }

        /// <summary>
        /// Mutual-exclusion pairs (an A object and a B object) for CommonConst.TermId. They are
        /// cached statically until Clear and used by GetPkCondition and SearchMutually.
        /// </summary>
        static List<PkScheduleLimitMutually> MutuallyData;
        public List<PkScheduleLimitMutually> MutuallyBan
        { get {
                if (MutuallyData == null)
                {
                    MutuallyData = PkConditionDao.GetPkScheduleLimitMutually(CommonConst.TermId).ToList();
                }
                return MutuallyData;
            } }

        static List<PkSubsection> PkSubsectionData;
        public List<PkSubsection> PkSubsection
        { get {
                if (PkSubsectionData == null)
                {
                    // Passes null as the course filter. GetPkCondition calls the same DAO method
                    // directly with an explicit array of course ids instead of reading this
                    // property.
                    PkSubsectionData = PkConditionDao.GetPkSubsectionCourse(CommonConst.TermId, null).ToList();
                }
                return PkSubsectionData;
            } }

        static List<PkTeachingAdminClassMiddle> PkClassMiddleData;
        public List<PkTeachingAdminClassMiddle> PkClassMiddle
        { get {
                // Outside dummy-data mode this returns the shared CommonDataHelper.ClassMiddle
                // list and leaves the static field untouched. Only in dummy-data mode does the DAO
                // list get loaded and cached here.
                if (!CommonConst.IsDummyData)
                {
                    return CommonDataHelper.ClassMiddle;
                }
                else
                {
                    if (PkClassMiddleData == null)
                    {
                        PkClassMiddleData = PkConditionDao.GetPkClassMiddle().ToList();
                    }
                    return PkClassMiddleData;
                }
            } }

        /// <summary>教学活动</summary>
        List<NewPkTeachingActivity> PkTeachingActityData;
        /// <summary>
        /// This cache is an instance field rather than a static one, so its lifetime follows the
        /// service object instead of the static caches.
        /// </summary>
        public List<NewPkTeachingActivity> PkTeachingActivity
        {
            get
            {
                if (PkTeachingActityData == null)
                {
                    PkTeachingActityData = PkConditionDao.GetAllTeachActivities();
                }
                return PkTeachingActityData;
            }
        }

        #endregion

        /// <summary>
        /// 清除缓存
        /// </summary>
        public void Clear()
        {
            // Each cached list is emptied before its reference is dropped. Any caller still
            // holding a list returned by a property will see it become empty too.
            if (LimitBanData != null)
            {
                LimitBanData.Clear();
                LimitBanData = null;
            }
            if (MutuallyData != null)
            {
                MutuallyData.Clear();
                MutuallyData = null;
            }
            if (WeekClandarBanData != null)
            {
                WeekClandarBanData.Clear();
                WeekClandarBanData = null;
            }
            if (TeachingProcessData != null)
            {
                TeachingProcessData.Clear();
                TeachingProcessData = null;
            }
            // The cached conditions are typed as IEnumerable, so the reference is only dropped.
            // Callers still holding the previous result keep its items.
            if (PkConditionList != null)
            {
                PkConditionList = null;
            }
            if (PkSubsectionData != null)
            {
                PkSubsectionData.Clear();
                PkSubsectionData = null;
            }
            if (PkClassMiddleData != null)
            {
                PkClassMiddleData.Clear();
                PkClassMiddleData = null;
            }
        }

        /// <summary>
        /// 获取排课条件
        /// </summary>
        public IEnumerable<PkConditionItem> GetPkCondition(string termId)
        {
            // The cache is returned whatever termId is passed, so termId only matters for the
            // first build after Clear. The calendar, activity, fixed-ban and mutual lists come
            // from properties keyed on CommonConst.TermId. Priority slots, distribution limits and
            // teaching progress use termId.
            if (PkConditionList != null)
            {
                return PkConditionList;
            }


            List<PkConditionItem> lstResponse = new List<PkConditionItem>();
            #region 教学周历禁排

            List<PkTeachWeekClandarBan> lstWeekBan = WeekClandarBan;
            if (lstWeekBan != null && lstWeekBan.Any())
            {
                // Sorting by day, then time type, then knob puts the remarks in calendar order.
                // For example, day 1 knob 3 comes before day 2 knob 1.
                lstWeekBan = lstWeekBan.OrderBy(ban => ban.DAY).ThenBy(ban => ban.TIME_TYPE).ThenBy(ban => ban.KNOB).ToList();
                // Placeholders are filled with the weekday text, the time-of-day text, the knob
                // number and the reason text that BanToString builds from BAN_TYPE and REMARK.
                // These items sit at Knob level and carry no object id.
                string strTemplateRemark = "{0}{1}第{2}节禁排，原因：{3}";
                foreach (var ban in lstWeekBan)
                {
                    lstResponse.Add(new PkConditionItem()
                    {
                        Remark = strTemplateRemark.FormatWith(
                        CommonHelper.DataHelper.GetWeekDayStr(ban.DAY),
                        WeekConvertHelper.DayTypeToString(ban.TIME_TYPE), ban.KNOB,
                        WeekConvertHelper.BanToString(ban.BAN_TYPE, ban.REMARK)),
                        ViewLevelEnum = TreeItemType.Knob
                    });
                }
            }
            #endregion
            #region 班级教学活动内容安排
            List<PkTeachingProcess> lstTeachingProcess = TeachingProcessBan;
            if(lstTeachingProcess!=null&&lstTeachingProcess.Any())
            {
                // Filled with the class name, a "第N周" week label, the activity name, and whether
                // scheduling is allowed according to IsPk. WeekItems holds only that single
                // activity week. The item is at Class level but ViewObjectId is not set.
                string strTemplateRemark = "{0}{1}的教学活动{2}中{3}";
                foreach (var id in lstTeachingProcess)
                {
                    lstResponse.Add(new PkConditionItem()
                    {
                        Remark = strTemplateRemark.FormatWith(id.TeachingAdminClassName, "第{0}周".FormatWith(id.ACTIVITY_WEEK), id.ActivityName,  (id.IsPk ? "允许排课" : "不允许排课")),
                        ViewLevelEnum = TreeItemType.Class,
                        WeekItems = new List<int>{ id.ACTIVITY_WEEK }
                        

                    });
                }
            }
            #endregion
            #region 固定时间禁排和优先排课
            List<PkScheduleLimitBanSlotsMiddle> lstBan = LimitBan;
            if (lstBan != null && lstBan.Any())
            {
                #region 固定/优先时间禁排
                // Each BanId is one ban rule stored as several slot rows. A rule produces one item
                // per day when chooseType is 1, otherwise at most one item.
                var banGs = lstBan.GroupBy(m => m.BanId);
                foreach (var b in banGs)
                {
                    var banItemList = lstBan.Where(m => m.BanId == b.Key);
                    // Limit object, choose settings and reason are read from the earliest-day row
                    // only. Values that differ between rows of the same BanId are therefore
                    // ignored.
                    var item = banItemList.OrderBy(m => m.DAY).First();
                    var limitType = item.LimitType;
                    var liMitTypeId = item.LimitTypeId;
                    var limitTypeName = item.LimitTypeName;

                    var setType = item.SetType;
                    var chooseType = item.ChooseType;
                    var chooseNum = item.ChooseTypeNum;
                    var reason = item.Reason;
                    // Builds a prefix of level name, colon, object name and 在. GetViewLevelName
                    // throws for a LimitType outside 1 to 4, which aborts the whole build.
                    var limitName = "{0}:{1}在".FormatWith(GetViewLevelName(limitType), limitTypeName);
                    switch (chooseType)
                    {
                        // Fixed time. The rule's rows are split by day, and each day becomes its
                        // own item. For example, Monday AM knobs 2 and 1 plus Monday PM knob 5
                        // give one Monday item listing AM 第1节、第2节 and then PM 第5节. A Tuesday row
                        // would add a second item.
                        case 1:
                            {
                                #region 所有日都选相同时间--格式化显示

                                string template = "{0}{1}{2}{3}禁排";

                                var lst = banItemList.OrderBy(item2 => item2.DAY).GroupBy(item2 => item2.DAY).Select(g =>
                                     new
                                     {
                                         Day = g.Key,
                                         Values = g.AsEnumerable().ToList()
                                     }

                                     ).ToList();
                                foreach (var day in lst)
                                {
                                    var weekName = CommonHelper.DataHelper.GetWeekDayStr(day.Day);
                                    var lstType = day.Values.OrderBy(item2 => item2.TIME_TYPE).GroupBy(item2 => item2.TIME_TYPE).Select(g =>
                                        new
                                        {
                                            TimeType = g.Key,
                                            Values = g.AsEnumerable().ToList()
                                        }
                                    ).ToList();
                                    List<string> lstName = new List<string>();
                                    foreach (var type in lstType)
                                    {
                                        var tName = WeekConvertHelper.DayTypeToString(type.TimeType);
                                        var arr = type.Values.OrderBy(knob => knob.KNOB).Select(knob => "第{0}节".FormatWith(knob.KNOB)).ToList();

                                        // The time-of-day name is followed directly by its knobs
                                        // joined with 、. The time-type segments are then joined
                                        // with 、 too, so both levels share the same separator.
                                        tName = tName + string.Join("、", arr);
                                        lstName.Add(tName);
                                    }
                                    var lstTinme = string.Join("、", lstName);
                                    var remark = template.FormatWith(GetViewLevelName(limitType), limitTypeName, weekName, lstTinme);
                                    lstResponse.Add(new PkConditionItem { Remark = remark, ViewLevelEnum = GetViewLevelType(limitType), ViewObjectId = liMitTypeId, ViewObjectName = limitTypeName });
                                }
                                break;

                                #endregion
                            }
                        // Choose types 2 and 3 describe picking a number of slots out of a set,
                        // and each produces one item per rule. A setType other than 1 or 2, or a
                        // chooseType other than 1, 2 or 3, adds no item.
                        case 2:
                        case 3:
                            {
                                switch (setType)
                                {
                                    case 1:
                                        {
                                            #region 所有日选相同时间
                                            // Lists only the distinct days and the distinct time
                                            // types, without knob numbers, followed by the
                                            // choose-type name and chooseNum. For example, rows on
                                            // days 1 and 3 in the AM with chooseType 2 and
                                            // chooseNum 2 read as day1、day3的AM任选其2禁排.
                                            string template = "{0}的{1}{2}{3}禁排";
                                            string week = string.Join("、", banItemList.Select(m => m.DAY).Distinct().Select(m=>m).OrderBy(m=>m).ToArray().Select(m => CommonHelper.DataHelper.GetWeekDayStr(m)));
                                            string arr = string.Join("、", banItemList.Select(m => m.TIME_TYPE).Distinct().Select(m => m).OrderBy(m=>m).ToArray().Select(m => WeekConvertHelper.DayTypeToString(m)));

                                            lstResponse.Add(
                                            new PkConditionItem()
                                            {
                                                Remark = limitName + template.FormatWith(week, arr, GetChooseTypeName(chooseType), chooseNum),
                                                ViewLevelEnum = GetViewLevelType(limitType),
                                                ViewObjectId = liMitTypeId,
                                                ViewObjectName = limitTypeName
                                            });
                                            break;
                                            #endregion
                                        }
                                    case 2:
                                        {
                                            #region 间隔选择相同时间

                                            // Unlike setType 1, this lists the knobs under each
                                            // time type.
                                            string template = "{0}的{1}{2}{3}禁排";
                                            string week = string.Join("、", banItemList.Select(m => m.DAY).Distinct().Select(m => m).OrderBy(m => m).ToArray().Select(m => CommonHelper.DataHelper.GetWeekDayStr(m)));

                                            // Knobs are merged across all days for each time type
                                            // and de-duplicated. Each time-type segment starts
                                            // with a space. For example, Mon AM 1, Wed AM 2 and
                                            // Wed PM 6 give " AM第1节、第2节 PM第6节".
                                            var group = banItemList.GroupBy(m => m.TIME_TYPE).OrderBy(m => m.Key);
                                            string arr2 = string.Empty;
                                            foreach (var timeType in group)
                                            {

                                                arr2 += " " + WeekConvertHelper.DayTypeToString(timeType.Key);
                                                var arr3 = banItemList.Where(m => m.TIME_TYPE == timeType.Key).Select(m => m.KNOB).Distinct().Select(m => m).OrderBy(m => m).ToArray();
                                                arr2 += string.Join("、", arr3.Select(m => "第{0}节".FormatWith(m)));
                                            }

                                            var remark = limitName + template.FormatWith(
                                                week, arr2, GetChooseTypeName(chooseType), chooseNum);
                                            lstResponse.Add(new PkConditionItem
                                            {
                                                Remark = remark,
                                                ViewLevelEnum = GetViewLevelType(limitType),
                                                ViewObjectId = liMitTypeId,
                                                ViewObjectName = limitTypeName
                                            });
                                            break;
                                            #endregion
                                        }
                                }
                                break;
                            }
                    }
                }

                #endregion
            }
            #region 优先时间
            // Priority slots are fetched from the DAO with termId on every build and are not kept
            // in a static field. This section runs even when there are no ban rows.
            var lstPrior = PkConditionDao.GetPkScheduleLimitPrioritySlotsMiddle(termId);
            if (lstPrior != null && lstPrior.Any())
            {
                var priorGs = lstPrior.GroupBy(m => m.PriorId);
                foreach (var p in priorGs)
                {
                    var priorItemList = lstPrior.Where(m => m.PriorId == p.Key);
                    var item = priorItemList.OrderBy(m => m.DAY).First();
                    var limitType = item.LimitType;
                    var limitTypeId = item.LimitTypeId;
                    var limitTypeName = item.LimitTypeName;

                    var chooseType = item.ChooseType;
                    var chooseNum = item.ChooseTypeNum;
                    var reason = item.Reason;
                    // No colon and no 在 here, so the remark reads level name, object name, 优先排 and
                    // then the slot text.
                    var limitName = "{0}{1}".FormatWith(GetViewLevelName(limitType), limitTypeName);
                    var l1Name = limitName + "优先排{0}";
                    // For each day, the time types are listed with their knobs. The day label is
                    // 星期 followed by the DAY number itself, and days are appended with no
                    // separator. For example, day 2 AM knobs 1 and 2 followed by day 4 PM knob 6
                    // give 星期2AM第1节、第2节星期4PM第6节.
                    var dayGroup = priorItemList.OrderBy(m => m.DAY).GroupBy(m => m.DAY);
                    var r = string.Empty;
                    foreach (var day in dayGroup)
                    {
                        var priorItemDay = priorItemList.OrderBy(m => m.DAY).Where(m => m.DAY == day.Key);
                        var priorItemTypeDay = priorItemDay.OrderBy(m => m.TIME_TYPE).GroupBy(m => m.TIME_TYPE).Select(n => n.Key).ToList();
                        var lx = string.Empty;
                        foreach (var time in priorItemTypeDay)
                        {
                            var lstK = string.Join("、",priorItemDay.Where(knob => knob.TIME_TYPE == time).OrderBy(knob => knob.KNOB).Select(knob => "第{0}节".FormatWith(knob.KNOB)));
                            lx += CommonHelper.WeekConvertHelper.DayTypeToString(time) + lstK;
                        }

                        var week = "星期{0}".FormatWith(day.Key);
                        r += week + lx;

                    }
                    lstResponse.Add(new PkConditionItem
                    {
                        Remark = l1Name.FormatWith(r),
                        ViewLevelEnum = GetViewLevelType(limitType),
                        ViewObjectId = limitTypeId,
                        ViewObjectName = limitTypeName
                    });

                }

            }
            #endregion

            #endregion
            #region 互斥时间 
            var lstMutuallyBan = MutuallyBan;
            if (lstMutuallyBan != null && lstMutuallyBan.Any())
            {
                string strTemplateRemark = "{0}和{1}互斥";
                // Pairs are handled separately for each LIMIT_TYPE, so all objects in one group
                // share the same tree level.
                var lstBan1 = lstMutuallyBan.GroupBy(item => item.LIMIT_TYPE).Select(g =>
                  new
                  {
                      LimitType = g.Key,
                      TypeValues = g.AsEnumerable().ToList()
                  }
                ).ToList();
                foreach (var ban in lstBan1)
                {
                    var viewlevelenum = GetViewLevelType(ban.LimitType);
                    // g1 maps each A object to the names of its B partners, and g2 maps each B
                    // object to its A partners. Concatenating them and regrouping by id gives one
                    // entry per object with partners from either side. For example, pairs X–Y and
                    // Z–X give X partnered with Y and Z, and Y and Z each with X.
                    var g1 = ban.TypeValues.GroupBy(item => item.LIMIT_TYPE_A_ID).Select(g => new
                    {
                        Id = g.Key,
                        Name = g.First().LimitTypeAName,

                        Values = g.AsEnumerable().ToList().AsEnumerable().Select(val => val.LimitTypeBName).ToList()
                    }).ToList();
                    var g2 = ban.TypeValues.GroupBy(item => item.LIMIT_TYPE_B_ID).Select(g =>
                   new
                   {
                       Id = g.Key,
                       Name = g.First().LimitTypeBName,

                       Values = g.AsEnumerable().ToList().AsEnumerable().Select(val => val.LimitTypeAName).ToList()
                   }).ToList();
                    g1.Where(m => m.Values.Count == 1);
                    g2.Where(m => m.Values.Count == 1);
                    var lst3 = g1.Concat(g2).ToList();
                    var lst4 = lst3.GroupBy(item => item.Id).Select(g =>
                        new
                        {
                            Id = g.Key,
                            Name = g.First().Name,
                            Values = g.AsEnumerable().Select(val => val.Values).ToList()
                        }

                        ).ToList();
                    List<string> lst = new List<string>();
                    foreach (var group in lst4)
                    {

                        // An object's partner names from both sides are flattened, de-duplicated
                        // and joined with commas, so X with partners Y and Z yields "Y,Z".
                        List<string> lstValues = new List<string>();
                        foreach (var list in group.Values)
                            lstValues.AddRange(list);
                        lstValues = lstValues.Distinct().ToList();
                        string values = string.Join(",", lstValues);
                        string remark = strTemplateRemark.FormatWith(values, group.Name);

                        if (!lst.Contains(remark))
                        {
                            remark = strTemplateRemark.FormatWith(group.Name, values);
                            lst.Add(remark);
                        }

                        // One item is added per object in the group, so each object gets its own
                        // remark, id and name.
                        lstResponse.Add(new PkConditionItem { Remark = remark, ViewLevelEnum = viewlevelenum, ViewObjectId = group.Id, ViewObjectName = group.Name });
                    }

                }
            }
            #endregion
            #region 将要废除了
            // Each distribution row can yield up to four items: daily spread, whole-calendar
            // spread, maximum knobs per day when above zero, and the cross-campus gap in days when
            // above zero. DISTRIBUTE_TYPE 1 reads as 均匀, and any other value reads as 集中.
            var lstLimitDistribute = PkConditionDao.GetPkScheduleLimitDistribute(termId);
            if (lstLimitDistribute != null && lstLimitDistribute.Any())
            {
                foreach (var item in lstLimitDistribute)
                {
                    var viewLevelEnum = GetViewLevelType(item.LIMIT_TYPE);
                    if (item.IS_EVERY_DAY)
                    {
                        var condition = new PkConditionItem
                        {
                            ViewLevelEnum = viewLevelEnum,
                            ViewObjectId = item.LIMIT_TYPE_ID,
                            ViewObjectName = item.LimitTypeName
                        };
                        condition.Remark =
                        "{0}在当天课程{1}".FormatWith(item.LimitTypeName, item.DISTRIBUTE_TYPE == 1
                        ? "均匀" : "集中");
                        lstResponse.Add(condition);
                    }
                    if (item.IS_ALL_WEEKS)
                    {
                        var condition = new PkConditionItem { ViewLevelEnum = viewLevelEnum, ViewObjectId = item.LIMIT_TYPE_ID, ViewObjectName = item.LimitTypeName };
                        condition.Remark = "{0}在教学周历中{1}".FormatWith(item.LimitTypeName, item.DISTRIBUTE_TYPE == 1
                        ? "均匀" : "集中");
                        lstResponse.Add(condition);
                    }
                    if (item.EVERY_DAY_MAX_SLOTS > 0)
                    {
                        var condition = new PkConditionItem { ViewLevelEnum = viewLevelEnum, ViewObjectId = item.LIMIT_TYPE_ID, ViewObjectName = item.LimitTypeName };
                        condition.Remark = "{0}每天上课最大{1}节次".FormatWith(item.LimitTypeName, item.EVERY_DAY_MAX_SLOTS);
                        lstResponse.Add(condition);
                    }
                    if (item.CROSS_AREA_DAYS > 0)
                    {
                        var condition = new PkConditionItem { ViewLevelEnum = viewLevelEnum, ViewObjectId = item.LIMIT_TYPE_ID, ViewObjectName = item.LimitTypeName };
                        condition.Remark = "{0}跨校区任课间隔{1}天".FormatWith(item.LimitTypeName, item.CROSS_AREA_DAYS);
                        lstResponse.Add(condition);
                    }
                }
            }
            #endregion
            #region 教学进度
            if (lstResponse.Any())
            {
                // Only course-level items are enriched here. Their distinct object ids are the
                // course ids used to look up teaching progress.
                string[] courseIds = lstResponse.Where(m => m.ViewLevelEnum == TreeItemType.Course).Select(m => m.ViewObjectId).Distinct().ToArray();

                if (courseIds.Length > 0)
                {
                    var lstCourse = PkConditionDao.GetPkSubsectionCourse(termId, courseIds);
                    if (lstCourse != null && lstCourse.Any())
                    {
                        // Course items whose course has no teaching-progress row are dropped. When
                        // no course has any progress at all, the else branch drops every course
                        // item.
                        lstResponse.RemoveAll(m => m.ViewLevelEnum == TreeItemType.Course && !lstCourse.Any(n => n.CourseId == m.ViewObjectId));
                        var lst = lstCourse.GroupBy(m => m.CourseId);
                        foreach (var g in lst)
                        {
                            var weekList = new List<int>();

                            foreach (var k in lstCourse.Where(m => m.CourseId == g.Key))
                            {
                                // Week range is inclusive. WEEK_TYPE 2 keeps odd weeks and 3 keeps
                                // even weeks, while any other value keeps every week. For example,
                                // weeks 3 to 8 give 3,5,7 for type 2, 4,6,8 for type 3, and 3 to 8
                                // otherwise. Several progress rows for one course are unioned.
                                for (int i = k.WEEK_BEGIN; i <= k.WEEK_END; i++)
                                {
                                    switch (k.WEEK_TYPE)
                                    {
                                        case 2:
                                            if (i % 2 == 1)
                                            {
                                                weekList.Add(i);
                                            }
                                            break;
                                        case 3:
                                            if (i % 2 == 0)
                                            {
                                                weekList.Add(i);
                                            }
                                            break;
                                        default:
                                            weekList.Add(i);
                                            break;
                                    }

                                }
                            }
                            weekList = weekList.Distinct().ToList();
                            // 开课学期和授课方式取该课程的教学班，课程页按教学班的这两项筛选
                            var teachClass = CommonDataHelper.GetTheacherClassIDS(g.Key).Select(id => id.GetTeachClass()).First();
                            foreach (var obj in lstResponse.Where(m => m.ViewLevelEnum == TreeItemType.Course && m.ViewObjectId == g.Key))
                            {
                                // Every item for this course is given the same list instance, so
                                // changing WeekItems on one of them affects the others too.
                                obj.WeekItems = weekList;
                                obj.ExecuteTerm = teachClass.EXECUTE_TERM;
                                obj.CourseType = teachClass.TEACH_TYPE;
                            }
                        }

                    }
                    else
                    {
                        //没有教学进度就移除课程的条件
                        lstResponse.RemoveAll(m => m.ViewLevelEnum == TreeItemType.Course);
                    }
                }
            }
            #endregion

            // The result is stored statically and returned by later calls until Clear is run.
            PkConditionList = lstResponse;
            return lstResponse;
        }

        /// <summary>
        /// Returns one ScheduleLimitBan per slot row whose LimitTypeId appears in objectIds,
        /// without grouping rows by BanId. Duplicate ids in objectIds do not duplicate output
        /// because only the first match is taken. An empty objectIds gives an empty result.
        /// </summary>
        public IEnumerable<ScheduleLimitBan> SearcheLimitBan(string termId, List<string> objectIds)
        {
            if (LimitBanData == null)
            {
                LimitBanData = PkConditionDao.GetPkScheduleLimitBanSlotsMiddle(termId).ToList();
            }
            List<ScheduleLimitBan> lstResponse = new List<ScheduleLimitBan>();
            foreach (var it in LimitBanData)
            {
                string id = objectIds.Where(c => it.LimitTypeId == c).FirstOrDefault();
                if (id != null)
                {
                    ScheduleLimitBan item = new ScheduleLimitBan();
                    item.BanId = it.BanId;
                    item.ChooseNum = it.ChooseTypeNum;
                    // The stored choose type and time type are converted to enums. Values that
                    // match no enum member come out as the enum default.
                    item.ChooseType = GetChooseType(it.ChooseType);
                    item.Knob = it.KNOB;
                    item.LimitTypeId = it.LimitTypeId;
                    item.Reason = it.Reason;
                    item.TimeType = GetTimeType(it.TIME_TYPE);
                    item.WeekDay = it.DAY;

                    lstResponse.Add(item);
                }
            }

            return lstResponse;
        }

        /// <summary>
        /// 根据班级Id查询该班级的教学活动
        /// </summary>
        public IEnumerable<SysActivityWeek> SearcheActivityBy(string termid, string classid)
        {
            List<SysActivityWeek> lstResponse = new List<SysActivityWeek>();

            // Filters the instance's activity cache by class and term. IS_PK equal to 1 becomes
            // IsSchedul true, and any other value becomes false. With no match, the result is an
            // empty list.
            var list = PkTeachingActivity.Where(c => c.TEACHING_ADMIN_CLASS_ID == classid && c.PLATFORM_SYS_TERM_ID == termid);
            if (list != null && list.Count() > 0)
            {
                foreach (var item in list)
                {
                    SysActivityWeek a = new SysActivityWeek();
                    a.Ico = item.ACTIVITY_ICO;
                    a.IsSchedul = (item.IS_PK == 1);
                    a.Name = item.ACTIVITY_NAME;
                    a.Week = item.ACTIVITY_WEEK;
                    lstResponse.Add(a);
                }
            }
            return lstResponse;
        }

        public IEnumerable<PkScheduleLimitMutually> SearchMutually(string aid)
        {
            List<PkScheduleLimitMutually> lstResponse = new List<PkScheduleLimitMutually>();
            var lst = MutuallyBan;
            foreach (var item in lst)
            {
                // aid is a string, so Contains is a substring test. A row matches when its A id or
                // its B id occurs anywhere inside aid.
                if (aid.Contains(item.LIMIT_TYPE_A_ID) || aid.Contains(item.LIMIT_TYPE_B_ID))
                {
                    lstResponse.Add(item);
                }
            }

            return lstResponse;
        }

        /// <summary>
        /// Returns the word placed before chooseNum in ban remarks: 2 gives 任选其, 3 gives 至少其, and
        /// any other value, including 1, gives 固定.
        /// </summary>
        private string GetChooseTypeName(int type)
        {
            string result = string.Empty;
            switch (type)
            {
                case 2:
                    result = "任选其";
                    break;
                case 3:
                    result = "至少其";
                    break;
                default:
                    result = "固定";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a limit level to its display name: 1 class, 2 teacher, 3 course, 4 room. Any other
        /// value throws. GetViewLevelType uses the same numbering, so the two must change together.
        /// </summary>
        private string GetViewLevelName(int level)
        {
            string result = string.Empty;
            switch (level)
            {
                case 1:
                    result = "班级";
                    break;
                case 3:
                    result = "课程";
                    break;
                case 2:
                    result = "教师";
                    break;
                case 4:
                    result = "教室";
                    break;
                default: throw new Exception("不存在此类型Id：" + level);
            }
            return result;
        }

        /// <summary>
        /// Maps the same level numbers as GetViewLevelName to tree item types. Any other value
        /// throws instead of returning Root.
        /// </summary>
        private TreeItemType GetViewLevelType(int level)
        {
            TreeItemType type = TreeItemType.Root;
            switch (level)
            {
                case 1:
                    type = TreeItemType.Class;
                    break;
                case 3:
                    type = TreeItemType.Course;
                    break;
                case 2:
                    type = TreeItemType.Teacher;
                    break;
                case 4:
                    type = TreeItemType.Room;
                    break;
                default: throw new Exception("不存在此类型Id：" + level);
            }
            return type;
        }

        /// <summary>
        /// Converts the value to int and matches it against the underlying values of Fixed, AnyTime
        /// and OptionalTime. When nothing matches it returns default(RestrictedChooseTypeEnum).
        /// </summary>
        private RestrictedChooseTypeEnum GetChooseType(object obj)
        {
            RestrictedChooseTypeEnum type = default(RestrictedChooseTypeEnum);
            if (obj != null || obj != DBNull.Value)
            {
                int val = Convert.ToInt32(obj);
                if (val == (int)RestrictedChooseTypeEnum.Fixed) type = RestrictedChooseTypeEnum.Fixed;
                else if (val == (int)RestrictedChooseTypeEnum.AnyTime) type = RestrictedChooseTypeEnum.AnyTime;
                else if (val == (int)RestrictedChooseTypeEnum.OptionalTime) type = RestrictedChooseTypeEnum.OptionalTime;
            }
            return type;
        }

        /// <summary>
        /// Converts the value to int and matches it against the underlying values of AM, PM and
        /// EVENING. When nothing matches it returns default(TimeTypeEnum).
        /// </summary>
        private TimeTypeEnum GetTimeType(object obj)
        {
            TimeTypeEnum type = default(TimeTypeEnum);
            if (obj != null || obj != DBNull.Value)
            {
                int val = Convert.ToInt32(obj);
                if (val == (int)TimeTypeEnum.AM) type = TimeTypeEnum.AM;
                else if (val == (int)TimeTypeEnum.PM) type = TimeTypeEnum.PM;
                else if (val == (int)TimeTypeEnum.EVENING) type = TimeTypeEnum.EVENING;
            }
            return type;
        }
    }
}
