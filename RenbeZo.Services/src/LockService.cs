/*
 * Serves the lock and unlock screen for scheduled course sessions. LoadData caches the term's
 * batch-lock schedule results, plus the subset whose teaching class is listed in
 * CommonConst.AdminDomainTeachClassId. GetItemsIds, SearchWeekItem, BatchLockSchool and the
 * dictionary overload of LockSchool all work on that cached subset. SearchWeekItem groups sessions
 * by teaching class and week and rates each week as locked, unlocked or partly locked. The two
 * lock methods move LockType between 1 and 2 for weeks after a cutoff, write the changed schedule
 * result ids through ServiceLeftTreeDao and record them with
 * ScheduleResultDao.CommitScheduleOperate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.ServiceClient;
using RenbeZo.Models.System;
using RenbeZo.Models.Enums;
using RenbeZo.Global;
using RenbeZo.Models.Lock;

namespace RenbeZo.Services
{
    public class LockService : ILockService
    {
        /// <summary>
        /// 服务中间表课程
        /// </summary>
        private ServiceMiddleCourseGridDao daoMiddleCourseGrid = new ServiceMiddleCourseGridDao();

        /// <summary>
        /// Every schedule result loaded for CommonConst.TermId; null until LoadData runs and again
        /// after ClearData.
        /// </summary>
        private List<CourseInfo> allCourseItems;
        /// <summary>
        /// The loaded rows whose ClassId is in CommonConst.AdminDomainTeachClassId; lock methods
        /// change LockType on these entries in place.
        /// </summary>
        private List<CourseInfo> adminCourseItems;

        /// <summary>
        /// 非约束冲突调用
        /// </summary>
        private ServiceInvalidConflicts sic = new ServiceInvalidConflicts();

        /// <summary>
        /// 检索左侧树数据
        /// </summary>
        /// <param name="itemType">树节点类型</param>
        /// <param name="adminDomain">行政域</param>
        public IEnumerable<TreeItem> SearchItem(TreeItemType itemType, string[] adminDomain)
        {
            // Every call throws, whatever the arguments.
            throw new Exception("勿用SearchItem方法！");
        }


        public void LoadData()
        {
            // Both lists are reset before the query, so a null or empty result leaves empty lists
            // rather than the previous load or null.
            allCourseItems = new List<CourseInfo>();
            adminCourseItems = new List<CourseInfo>();

            var list = ScheduleResultDao.GetScheduleResultByBatchLock(CommonConst.TermId);
            if (list == null || !list.Any())
            {
                return;
            }

            allCourseItems = list;
            // The filter keeps references to the entries of allCourseItems, so a LockType changed
            // through adminCourseItems is seen through allCourseItems too.
            adminCourseItems = list.Where(item => CommonConst.AdminDomainTeachClassId.Contains(item.ClassId)).ToList();
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public void ClearData()
        {
            // Both lists are emptied and then set to null; LoadData has to run again before
            // SearchWeekItem, BatchLockSchool or the dictionary overload of LockSchool, which use
            // adminCourseItems without a null check.
            if (allCourseItems != null)
            {
                allCourseItems.Clear();
                allCourseItems = null;
            }
            if (adminCourseItems != null)
            {
                adminCourseItems.Clear();
                adminCourseItems = null;
            }
        }

        /// <summary>
        /// 获取各维度行政域下的Ids
        /// </summary>
        /// <param name="itemType">维度</param>
        /// <returns></returns>
        public List<string> GetItemsIds(TreeItemType itemType)
        {
            // For each cached session the method adds the ids of the asked dimension; School and
            // any other type add nothing, so the result is empty for them.
            var resultIds = new List<string>();
            if (adminCourseItems != null)
            {
                foreach (var item in adminCourseItems)
                {
                    switch (itemType)
                    {
                        case TreeItemType.AdminClass:
                            resultIds.AddRange(item.AdminClassIds);
                            break;
                        case TreeItemType.ClassRoom:
                            resultIds.AddRange(item.ClassRoomId);
                            break;
                        case TreeItemType.Course:
                            resultIds.Add(item.CourseId);
                            break;
                        case TreeItemType.Teacher:
                            resultIds.AddRange(item.TeacherId);
                            break;
                    }
                }
                //去重
                if (resultIds.Any())
                {
                    // Blank ids are dropped before duplicates are removed, so sessions taught by
                    // "T1", "T1" and "" give just ["T1"].
                    resultIds.RemoveAll(string.IsNullOrWhiteSpace);
                    resultIds = resultIds.Distinct().ToList();
                }
            }
            return resultIds;
        }

        public IEnumerable<LockWeekItem> SearchWeekItem(TreeItemType itemType, string itemObjectId, string termId, string[] adminDomain, TreeItemType viewType = TreeItemType.None)
        {
            List<LockWeekItem> result = new List<LockWeekItem>();

            // adminCourseItems must be non-null here, so LoadData has to have run.
            var ls = adminCourseItems;
            if (!ls.Any())
            {
                return result;
            }

            List<CourseInfo> pagers = new List<CourseInfo>();
            // School and any unlisted type leave pagers empty, which makes the result an empty
            // list.
            switch (itemType)
            {
                case TreeItemType.School:
                    break;
                case TreeItemType.AdminClass:
                    pagers = ls.Where(item =>
                        item.AdminClassIds.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.Teacher:
                    pagers = ls.Where(item => item.TeacherId.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.ClassRoom:
                    pagers = ls.Where(item => item.ClassRoomId.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.Course:
                    pagers = ls.Where(item => item.CourseId == itemObjectId).ToList();
                    break;
            }

            // These middle rows link a teaching class to its administrative classes and supply the
            // names joined below.
            List<PkTeachingAdminClassMiddle> teachingAdminClassDict = PkConditionService.Instance.PkClassMiddle;

            // ToLookup groups the sessions by teaching class; the first session of each group
            // supplies the course, group and class names.
            var classIds = pagers.ToLookup(m => m.ClassId).ToList();
            foreach (var item in classIds)
            {
                //教学班对应行政班信息
                var courseName = item.First().CourseName;
                var groupNo = item.First().GroupNo;
                var teachingClassId = item.First().ClassId;
                var teachingClassName = item.First().TeachingClassName;
                // The admin class name is looked up for every middle row before filtering, and the
                // names matching this teaching class are joined with commas, for example "Class
                // 1,Class 2".
                var adminClassName = String.Join(",", teachingAdminClassDict.Select(middle => new { middle, name = CommonDataHelper.GetAdminClassName(middle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID) })
                    .Where(a => a.middle.PK_TEACH_CLASS_ID == teachingClassId).Select(a => a.name));

                var lockWeekItem = new LockWeekItem()
                {
                    ClassId = teachingClassId,
                    GroupNo = groupNo,
                    ItemName = teachingClassName,
                    ClassName = adminClassName,
                    LockWeeks = new System.Collections.ObjectModel.ObservableCollection<LockWeek>()
                };

                //按时间分组
                var timeGroup = item.OrderBy(it => it.Week).ThenBy(it => it.WeekDay).ThenBy(it => it.TimeType)
                                        .ThenBy(it => it.Section).ThenBy(it => it.Week)
                                        .GroupBy(g => g.Week)
                                        .Select(g => new { g.Key, Values = g.AsEnumerable().ToList() });

                // isChecked stays true only when every week of the teaching class is fully locked;
                // a single unlocked or partly locked week clears it.
                bool isChecked = true;

                foreach (var values in timeGroup)
                {
                    LockWeek week = new LockWeek()
                    {
                        Week = values.Key,
                        CourseInfos = values.Values
                    };

                    // LockType 2 or 3 counts as locked; with 4 sessions in a week, 4 locked gives
                    // Lock, 0 gives UnLock and 2 gives Part.
                    var tempLocked = week.CourseInfos.Count(m => m.LockType == 2 || m.LockType == 3);

                    //全锁定或不锁定不做统一操作
                    if (tempLocked >= week.CourseInfos.Count())
                    {
                        week.LockStatus = LockStatus.Lock;
                    }
                    else if (tempLocked <= 0)
                    {
                        week.LockStatus = LockStatus.UnLock;

                        isChecked = false;
                    }
                    else
                    {
                        week.LockStatus = LockStatus.Part;

                        isChecked = false;
                    }

                    lockWeekItem.LockWeeks.Add(week);
                }

                // The item shows as checked only if all of its weeks reached Lock in the loop
                // above.
                lockWeekItem.IsChecked = isChecked;


                result.Add(lockWeekItem);
            }

            return result;
        }

        #region MyRegion
        /// <summary>
        /// Queries the course grid directly for termId instead of using the cache; unlike
        /// SearchWeekItem, it takes admin class names from the sessions themselves and never sets
        /// IsChecked.
        /// </summary>
        public IEnumerable<LockWeekItem> SearchWeekItem1(TreeItemType itemType, string itemObjectId, string termId, string[] adminDomain)
        {
            List<LockWeekItem> result = new List<LockWeekItem>();

            ServiceLeftTreeDao daoLeftTree = new ServiceLeftTreeDao();

            var ls = daoMiddleCourseGrid.QueryMainGridKnobsTerm(termId, null);

            // A null or empty query result returns an empty list before adminDomain is used.
            if (ls == null || !ls.Any())
            {
                return result;
            }

            // Only sessions with a SubSectionId whose teaching class id is in adminDomain are
            // kept; adminDomain must be non-null.
            ls = ls.Where(item => !string.IsNullOrEmpty(item.SubSectionId) && adminDomain.Contains(item.ClassId)).ToList();

            if (!ls.Any())
            {
                return result;
            }
            switch (itemType)
            {
                case TreeItemType.School:
                    break;
                case TreeItemType.AdminClass:
                    ls = ls.Where(item =>
                        item.AdminClassIds.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.Teacher:
                    ls = ls.Where(item => item.TeacherId.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.ClassRoom:
                    ls = ls.Where(item => item.ClassRoomId.Contains(itemObjectId)).ToList();
                    break;
                case TreeItemType.Course:
                    ls = ls.Where(item => item.CourseId == itemObjectId).ToList();
                    break;
            }

            // Groups by teaching class; the first session of each group gives the course name,
            // class name and group number.
            var classIds = from item in ls
                           group item by item.ClassId
                               into g
                               select new
                               {
                                   g.Key,
                                   CourseName = g.First().CourseName,
                                   TeachingClassName = g.First().TeachingClassName,
                                   GroupNo = g.First().GroupNo,
                                   Value = g.AsEnumerable().ToList()
                               };

            foreach (var item in classIds)
            {
                var lockWeekItem = new LockWeekItem()
                {
                    ClassId = item.Key,
                    GroupNo = item.GroupNo,
                    ItemName = item.TeachingClassName,
                    ClassName = string.Join(",", item.Value.Select(m => m.AdminClassName).Distinct().ToList()),
                    LockWeeks = new System.Collections.ObjectModel.ObservableCollection<LockWeek>()
                };

                //按时间分组
                var timeGroup = from info in item.Value
                                group info by info.Week into g
                                select new { Week = g.Key, Values = g.AsEnumerable() };

                // Weeks are listed in ascending order, and within a week the sessions below are
                // sorted by section and then time type.
                var weekGroup = timeGroup.OrderBy(m => m.Week).ToList();

                foreach (var values in weekGroup)
                {
                    LockWeek week = new LockWeek()
                    {
                        Week = values.Week,
                        CourseInfos = values.Values.OrderBy(info => info.Section).ThenBy(info => info.TimeType).ToList()
                    };

                    // The same rule as SearchWeekItem: LockType 2 or 3 counts as locked, and the
                    // count picks Lock, UnLock or Part.
                    var tempLocked = week.CourseInfos.Count(m => m.LockType == 2 || m.LockType == 3);

                    //全锁定或不锁定不做统一操作
                    if (tempLocked >= week.CourseInfos.Count())
                    {
                        week.LockStatus = LockStatus.Lock;
                    }
                    else if (tempLocked <= 0)
                    {
                        week.LockStatus = LockStatus.UnLock;
                    }
                    else
                    {
                        week.LockStatus = LockStatus.Part;
                    }

                    lockWeekItem.LockWeeks.Add(week);
                }

                result.Add(lockWeekItem);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Yields 1 through totalWeek, so 3 gives 1, 2, 3, while 0 or a negative value gives
        /// nothing.
        /// </summary>
        private IEnumerable<int> GetWeeks(int totalWeek)
        {
            for (var i = 1; i <= totalWeek; i++)
            {
                yield return i;
            }
        }

        /// <summary>
        /// Maps a tree node type to a view level; Course maps to ViewLevelEnum.Class, and School or
        /// any unlisted type falls back to ViewLevelEnum.School.
        /// </summary>
        private ViewLevelEnum Convert(TreeItemType type)
        {
            var viewLevelEnum = ViewLevelEnum.School;
            switch (type)
            {
                case TreeItemType.AdminClass:
                    viewLevelEnum = ViewLevelEnum.AdminClass;
                    break;
                case TreeItemType.ClassRoom:
                    viewLevelEnum = ViewLevelEnum.ClassRoom;
                    break;
                case TreeItemType.Teacher:
                    viewLevelEnum = ViewLevelEnum.Teacher;
                    break;
                case TreeItemType.Course:
                    viewLevelEnum = ViewLevelEnum.Class;
                    break;
            }
            return viewLevelEnum;
        }

        /// <summary>
        /// Passes the given ids and the lock flag straight to the DAO, without touching the cached
        /// sessions.
        /// </summary>
        public void LockSchool(IEnumerable<string> schoolIds, bool isLock)
        {
            ServiceLeftTreeDao dao = new ServiceLeftTreeDao();
            dao.LockSchool(schoolIds, isLock);
        }

        /// <summary>
        /// 全院锁定
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="curWeek">截止周</param>
        /// <param name="isLock">是否锁定</param>
        /// <param name="adminDomain">行政域</param>
        /// <returns>锁定或解锁的课程数</returns>
        public int BatchLockSchool(string termId, int curWeek, bool isLock, string[] adminDomain)
        {
            // adminCourseItems must be non-null, so LoadData has to have run first.
            if (!adminCourseItems.Any())
            {
                return 0;
            }

            // Despite its name, this list collects ScheduleResultId values, which the DAO and the
            // operation record both receive.
            var classIds = new List<string>();

            foreach (var item in adminCourseItems)
            {
                //结束周之后的课程
                if (item.Week > curWeek)
                {
                    // Locking moves LockType 0 or 1 to 2, and unlocking moves only 2 back to 1;
                    // LockType 3 is left alone either way.
                    if (isLock)
                    {
                        //服务调整未锁定或者微调锁定
                        if (item.LockType == 0 || item.LockType == 1)
                        {
                            // The cached session is changed before the database write, so a later
                            // SearchWeekItem shows the new state without a reload.
                            classIds.Add(item.ScheduleResultId);
                            //微调锁定
                            item.LockType = 2;
                        }
                    }
                    else
                    {
                        //锁定的改为服务调整未锁定
                        if (item.LockType == 2)
                        {
                            classIds.Add(item.ScheduleResultId);
                            item.LockType = 1;
                        }
                    }
                }
            }

            if (classIds.Any())
            {
                //修改数据库
                ServiceLeftTreeDao dao = new ServiceLeftTreeDao();
                // The database update and the operation record are written only when at least one
                // session changed.
                dao.LockSchool(classIds, isLock);

                //提交修改记录
                ScheduleResultDao daoResult = new ScheduleResultDao();
                daoResult.CommitScheduleOperate(classIds, ScheduleResultOperateType.Update);
                // Raising this flag makes the wait loop below poll until the flag drops or the
                // network status goes false.
                CommonConst.IsHaveOpraRecord = true;   // 设置有修改操作标记，刷新状态
            }

            // The loop sleeps 500 ms per pass and returns as soon as the network status or
            // IsHaveOpraRecord is false; when i reaches 600 the wait ends after about 601 sleeps,
            // roughly five minutes. If the flag was already set beforehand, the wait also runs
            // when nothing changed here.
            for (int i = 0; ; i++)
            {
                // 网络断开，所有锁定调整退出
                if (!CommonConst.NetworkConnectStatus)
                    return classIds.Count;
                // 没有修改操作，不走循环
                if (!CommonConst.IsHaveOpraRecord)
                    return classIds.Count;

                // 始终循环，退出逻辑在循环里
                System.Threading.Thread.Sleep(500);
                if (i >= 60 * 5 * 2)          // 5分钟
                {
                    // 退出循环
                    break;
                }
            }
            // The count of changed sessions is returned whether the wait ended by a flag or by
            // timing out.
            return classIds.Count;
        }

        /// <summary>
        /// 班级二级节点调整
        /// </summary>
        /// <param name="lockParm"></param>
        /// <param name="curWeek"></param>
        /// <param name="isLock"></param>
        /// <returns>锁定或解锁的课程数</returns>
        public int LockSchool(Dictionary<LockWeekItem, List<int>> lockParm, int curWeek, bool isLock)
        {
            // Each dictionary entry pairs a teaching class row with the weeks to act on; the
            // return value sums the sessions changed across all entries.
            int count = 0;
            if (lockParm == null)
            {
                return count;
            }
            foreach (var parm in lockParm)
            {
                //要操作的周
                List<int> weeks = parm.Value;
                // Only weeks after curWeek are acted on: with curWeek 8, weeks [7, 9, 10] become
                // [9, 10], and an entry with none left is skipped.
                var operateWeeks = weeks.Where(m => m > curWeek).ToList();

                if (operateWeeks.Any())
                {
                    var classIds = new List<string>();

                    //分组号不存在时
                    if (string.IsNullOrEmpty(parm.Key.GroupNo))
                    {
                        classIds.Add(parm.Key.ClassId);
                    }
                    else
                    {
                        var groupCourses = CommonDataHelper.DicTeachClass.Select(n => n.Value);

                        var courseIds = groupCourses
                            .Where(item => item.PK_GROUP_ID == parm.Key.GroupNo)
                            .Select(item => item.ID).ToList();
                        //合班id
                        if (courseIds.Any())
                        {
                            classIds.AddRange(courseIds);
                        }
                        //班级
                        else
                        {
                            classIds.Add(parm.Key.ClassId);
                        }
                    }

                    List<string> lockIds = new List<string>();

                    // adminCourseItems must be non-null here; LockType is changed on the cached
                    // sessions in place.
                    foreach (var item in adminCourseItems)
                    {
                        //判断是否是需锁定的课程
                        if (classIds.Contains(item.ClassId) && operateWeeks.Contains(item.Week))
                        {
                            // The same transitions as BatchLockSchool apply: 0 or 1 become 2 when
                            // locking, and only 2 becomes 1 when unlocking.
                            if (isLock)
                            {
                                //服务调整未锁定或者微调锁定
                                if (item.LockType == 0 || item.LockType == 1)
                                {
                                    //修改课程Id-LockType关系
                                    lockIds.Add(item.ScheduleResultId);
                                    item.LockType = 2;
                                }
                            }
                            else
                            {
                                //锁定的改为服务调整未锁定
                                if (item.LockType == 2)
                                {
                                    lockIds.Add(item.ScheduleResultId);
                                    item.LockType = 1;
                                }
                            }
                        }
                    }

                    // A session already changed by an earlier entry no longer matches the LockType
                    // test, so it is not written or counted twice. Unlike BatchLockSchool, this
                    // method neither sets IsHaveOpraRecord nor waits.
                    if (lockIds.Any())
                    {
                        //修改数据库
                        ServiceLeftTreeDao dao = new ServiceLeftTreeDao();
                        dao.LockSchool(lockIds, isLock);

                        //提交修改记录
                        ScheduleResultDao daoResult = new ScheduleResultDao();
                        daoResult.CommitScheduleOperate(lockIds, ScheduleResultOperateType.Update);
                        count += lockIds.Count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Merges weeks into the list stored under key; a missing key yields a default pair whose
        /// Value is null, so a new list is started. Existing [1, 2] plus [2, 3] is stored as [1, 2,
        /// 3], keeping first-seen order.
        /// </summary>
        private void AddDict(Dictionary<string, List<int>> dict, string key, List<int> weeks)
        {
            var exWeeks = dict.FirstOrDefault(m => m.Key == key).Value;
            if (exWeeks == null)
            {
                exWeeks = new List<int>();
            }
            exWeeks.AddRange(weeks);
            exWeeks = exWeeks.Distinct().ToList();

            dict[key] = exWeeks;
        }
    }
}
