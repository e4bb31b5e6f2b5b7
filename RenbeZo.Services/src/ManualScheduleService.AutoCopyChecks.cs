/*
 * Checks whether moving or copying a course into a grid cell (weekday, time type, section) of a
 * given week would conflict, and narrows lists of weeks or candidate courses to those that pass.
 * SearchReasons_20151110 loads that cell's week results into the shared cachedweekresult field,
 * strips the dragged cell's own results and the current user's section locks, then collects
 * reasons from the forbidding, excluded-teacher and same-time checks on sc. The auto-copy week
 * methods remove failing weeks from the caller's list in place and return it.
 * SearchReasonsValidWeeksAutoCopy and SearchInsertCourses clear
 * ServiceConflicts.PkWeekcourseDetectingInstance's ignore IDs before returning.
 */
using RenbeZo.IServices;
using System;
using System.Collections.Generic;
using RenbeZo.Models.Enums;
using RenbeZo.Models;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;
using RenbeZo.Global;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using System.Windows;
using System.Windows.Controls;
using CommonHelper;
using System.Data;
using System.Linq;
#region V8PK手动编排
/// <summary>
/// 描述：V8PK手动编排
/// </summary>
namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {
        #region public kk

        /// <summary>
        /// 校验所有原因
        /// </summary>
        /// <param name="dragitem"></param>
        /// <param name="dropItem"></param>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchReasons_20151110(string termId, int week, string objectId, ViewLevelEnum viewLevel, CourseItemEntity dragitem, CourseItemEntity dropItem, bool isClean)
        {
            // Collects the reasons from the three checks at the end; it is returned as it stands,
            // possibly empty, when the drop item has no course to test.
            List<ReasonInfo> listReasonInfos = new List<ReasonInfo>();
            List<ScheduleResult> listScheduleResults = new List<ScheduleResult>();
            List<CourseInfo> listDBCourseInfos = new List<CourseInfo>();//提取的指定时间点下所有安排结果



            // Dropping onto the same cell is not a move, so no reasons are produced; this null
            // return differs from the empty list returned further down, and callers must handle
            // both. With isClean set, the cached week result is dropped here too, so the next call
            // queries the database again.
            if (dragitem.IsSameLattice(dropItem))
            {
                if (isClean)
                {//清除静态缓存
                    if (cachedweekresult != null)
                    {
                        // Clearing before setting the field to null empties the list instance
                        // itself, so any other holder of the same reference also sees it empty.
                        cachedweekresult.Clear();
                        cachedweekresult = null;
                    }
                }
                return null;
            }

            //提取拖拽之前的每周安排结果

            if (cachedweekresult != null)
            {
                if (listDBCourseInfos != null)
                {
                    listDBCourseInfos.Clear();
                }
                // A result cached by an earlier call is reused instead of querying again. Its rows
                // are added to a separate local list, so the removals below do not shrink the
                // cache.
                listDBCourseInfos.AddRange(cachedweekresult);
            }
            else
            {
                // The query uses the dragged item's weekday, time type and section, not the drop
                // cell's, so the loaded rows are those of the source cell in the given week.
                cachedweekresult = daoServiceMiddleCourseGrid.QueryResultOneWeekByLattic(termId, dragitem.WeekDay, (int)dragitem.TimeType, dragitem.Section, week);

                if (cachedweekresult != null)
                {
                    listDBCourseInfos = new List<CourseInfo>();//提取拖拽之前的每周安排结果
                    if (cachedweekresult != null)
                    {
                        listDBCourseInfos.AddRange(cachedweekresult);
                    }
                }
            }
            CorrectCourseNameInfo(listDBCourseInfos, null, false);
            //过滤掉数据库记录200期移除
            List<string> allScheduleResultIdInLattice = dragitem.Courses.FirstOrDefault().AllScheduleResultId;
            // Removes the dragged cell's own results so they are not counted as conflicts against
            // themselves. val counts removals and the loop stops once it equals the id count; j--
            // keeps the index on the row that shifted into the removed slot. Example: ids {a,b}
            // and rows [a,x,b,y]: a is removed at j=0, x is kept, b is removed, val reaches 2 and
            // the loop ends before y.
            int val = 0;
            for (int j = 0; j < listDBCourseInfos.Count; j++)
            {
                if (allScheduleResultIdInLattice.Contains(listDBCourseInfos[j].ScheduleResultId))
                {
                    listDBCourseInfos.RemoveAt(j);
                    j--;
                    val++;
                }
                if (val == allScheduleResultIdInLattice.Count())
                {
                    break;
                }
            }

            CourseInfo foriddencourse = null;//不同方向禁排验证时所需的禁排Courseinfo不含分组
            // This checks dropItem for null, and the Courses access below checks it again, so a
            // null dropItem ends the check with an empty reason list.
            if (dropItem != null)
            {
                // Only the first course of the drop cell is used. The clone is given the dragged
                // cell's weekday, time type and section, so the checks below test the drop cell's
                // course as if placed where the dragged one was, the reverse side of a swap.
                foriddencourse = dropItem.Courses.FirstOrDefault();
                if (foriddencourse != null)
                {
                    foriddencourse = foriddencourse.Clone();
                    foriddencourse.WeekDay = dragitem.WeekDay;
                    foriddencourse.TimeType = dragitem.TimeType;
                    foriddencourse.Section = dragitem.Section;
                }
            }

            // At this point the current result has been copied into the local list, so the cache
            // can be released and the filtering below works from that copy.
            if (isClean)
            {//清除静态缓存
                if (cachedweekresult != null)
                {
                    cachedweekresult.Clear();
                    cachedweekresult = null;
                }
            }

            List<string> ObjIdList = new List<string>();
            // A drop item whose Courses is null or empty also ends the check here with the empty
            // reason list; otherwise the objects of its first course drive the forbidding check.
            if (dropItem != null && dropItem.Courses != null && dropItem.Courses.Count() > 0)
            {
                ObjIdList = dropItem.Courses.FirstOrDefault().ObjectIds;
            }
            else return listReasonInfos;

            RemoveSourceIdUnrelatedCourses(listDBCourseInfos, ObjIdList);

            if (listDBCourseInfos != null)
            {
                List<string> dragObjectIds = dragitem.ObjectIds;
                if (dragObjectIds != null)
                {
                    // Selects section-locked rows with no sub-section and no teaching class that
                    // share any admin class, teacher or classroom id with the dragged item's
                    // object ids.
                    var nTeachers = listDBCourseInfos.Where(c => c != null && c.LockType == (int)LockTypeEnum.SectionLocked && string.IsNullOrEmpty(c.SubSectionId) && string.IsNullOrEmpty(c.TeachClassId) && ((c.AdminClassIds != null && dragObjectIds.Intersect(c.AdminClassIds).Count() > 0) || (c.TeacherId != null && dragObjectIds.Intersect(c.TeacherId).Count() > 0) || (c.ClassRoomId != null && dragObjectIds.Intersect(c.ClassRoomId).Count() > 0)));
                    if (nTeachers != null)
                    {
                        //不能是其他登陆用户的安排
                        //需要作为参考的只有当前登录用户的安排
                        var omTeachers = nTeachers.Where(c => c.ScheduleUserId == CommonConst.UserId);
                        // ToList fixes the ids before the loop removes rows, because omTeachers is
                        // a deferred query over listDBCourseInfos and removing from that list
                        // while enumerating it would throw.
                        var delIds = omTeachers.Select(c => c.ScheduleResultId).ToList();
                        if (delIds != null)
                        {
                            foreach (var delId in delIds)
                            {
                                // Each id removes the first row carrying that ScheduleResultId.
                                var oitem = listDBCourseInfos.FirstOrDefault((c) => { return c.ScheduleResultId == delId; });
                                if (oitem != null)
                                {
                                    listDBCourseInfos.Remove(oitem);
                                }
                            }
                        }
                    }
                    dragObjectIds.Clear();
                }
            }

            // The remaining rows are converted to ScheduleResult, the form the sc checks take.
            var listSchedules = DataTypeConvertHelper.ConvertToScheduleResult(listDBCourseInfos);
            if (listSchedules != null)
            {
                listScheduleResults.AddRange(listSchedules);
            }

            //因为，教师视图下拖互斥的年级班（比如分班必修）会出现两条线 其中一条是巡回线
            //而年级视图下则只有个一条线 正确 因为年级本身理应有巡回安排的（每个年级都有属于自己的巡回安排）
            //情况一：拖动任意节点，对方集合中含有相同的拖动节点安排情况。如果找到，则按照一个移动处理
            //情况二：拖动任意节点，Item上有相同节点的（拖动与拖放两边的item都有相同节点），如果是，用相同节点安排代替对方集合中相应安排情况
            //如果对方集合中没有相同的，则用互斥结果继续校验
            RemoveSameDimensionArrangesForConflicts(dragitem, dropItem, listScheduleResults, viewLevel, objectId);

            if (dragitem.Courses != null)
            {
                // Runs the forbidding check for the drop objects against the remaining results
                // with the dragged cell's first course. Reasons are then kept only when their time
                // type, Knob and weekday equal the dragged cell's time type, section and weekday,
                // so forbiddings elsewhere in the week are ignored.
                List<ConflictInfo> listAdminclasesConflicts = sc.ChecklistForbidding(termId, viewLevel, ObjIdList, listScheduleResults, week, dragitem.Courses.FirstOrDefault());
                var listReason1 = DataTypeConvertHelper.ConvertToReasonInfos(listAdminclasesConflicts);
                if (listReason1.Count > 0)
                {
                    listReason1 = listReason1.Where(n => n.TimeType == dragitem.TimeType && n.Knob == dragitem.Section && n.WeekDay == dragitem.WeekDay).ToList();
                }
                listReasonInfos.AddRange(listReason1);
            }
            // The excluded-teacher and same-time checks both receive the relocated drop course,
            // not the dragged one; with no drop course they receive null.
            List<ConflictInfo> listTeacherConflicts = sc.CheckExcludeTeachers(termId, listScheduleResults, foriddencourse);
            var listReason2 = DataTypeConvertHelper.ConvertToReasonInfos(listTeacherConflicts);
            listReasonInfos.AddRange(listReason2);

            // ToList hands the check a separate list rather than listScheduleResults itself.
            List<ConflictInfo> listOneTimeConflicts = sc.IsConflictsOnSameTime(termId, listScheduleResults.ToList(), foriddencourse, true);
            var listReason3 = DataTypeConvertHelper.ConvertToReasonInfos(listOneTimeConflicts);
            listReasonInfos.AddRange(listReason3);

            return listReasonInfos;
        }



        /// <summary>
        /// 校验单个周次的冲突
        /// </summary>
        /// <param name="courses"></param>
        /// <param name="viewLevel"></param>
        /// <param name="objectId">当前对象id指老师或班级</param>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchReasons(IEnumerable<CourseInfo> courses, ViewLevelEnum viewLevel, string objectId, bool isMainShow = false)
        {
            // isMainShow selects the merged conflict search; in both branches the courses are
            // turned into a list once before being passed on.
            if (!isMainShow)
                return sc.SearchAllConflict(courses.ToList(), viewLevel, objectId);
            else
                return sc.SearchAllConflictByMerge(courses.ToList(), viewLevel, objectId);
        }

        /// <summary>
        /// Returns, for the current term, the partner id of every mutual-limit pair that a given
        /// resource id belongs to; pairs work both ways, so a match on A yields B and a match on B
        /// yields A. Example: pairs (r1,r2) and (r3,r1) with input [r1] give [r2,r3]. Null or empty
        /// input ids are skipped and duplicate partners are kept.
        /// </summary>
        private List<string> GetExcludeResourceIds(List<string> originalRecourses)
        {
            List<string> listExcludeResourceIds = new List<string>();
            if (originalRecourses == null)
            {
                return listExcludeResourceIds;
            }
            string termId = CommonConst.TermId;
            var pkScheduleLimitMutuallys = PkConditionDao.GetPkScheduleLimitMutually(termId).ToList();
            // With no mutual limits set for the term, nothing is excluded and the empty list is
            // returned.
            if (pkScheduleLimitMutuallys == null || pkScheduleLimitMutuallys.Count == 0)
            {
                return listExcludeResourceIds;
            }
            foreach (string recourseId in originalRecourses)
            {
                if (string.IsNullOrEmpty(recourseId))
                {
                    continue;
                }
                foreach (PkScheduleLimitMutually mutualLimit in pkScheduleLimitMutuallys)
                {
                    if (recourseId == mutualLimit.LIMIT_TYPE_A_ID)
                    {
                        listExcludeResourceIds.Add(mutualLimit.LIMIT_TYPE_B_ID);
                    }
                    else if (recourseId == mutualLimit.LIMIT_TYPE_B_ID)
                    {
                        listExcludeResourceIds.Add(mutualLimit.LIMIT_TYPE_A_ID);
                    }
                }
            }
            return listExcludeResourceIds;
        }

        /// <summary>
        /// kk校验可复制的周次在指定位置是否有冲突
        /// </summary>
        /// <param name="termCourses">原来的安排连线结果，传入的数据只有年级班和老师才可以</param>
        /// <param name="dragitem">当前既将拖拽的虚拟线</param>
        /// <returns></returns>
        public List<int> SearchReasonsValidWeeksAutoCopy(List<CourseInfo> termCourses, CourseInfo dragitem, ViewLevelEnum viewLevel, List<int> copyWeeks)
        {
            List<int> results = new List<int>();
            List<ReasonInfo> listReasonInfos = new List<ReasonInfo>();
            CourseInfo foriddencourse = null;//当前正在拖动的线 为了去除线上的节点 传递给防冲突校验接口  

            string termId = CommonConst.TermId;

            foriddencourse = dragitem;
            // Without a dragged course no week can be checked; the new empty list is returned, not
            // copyWeeks.
            if (foriddencourse == null) return results;

            // Each failing check removes the week at i from the caller's copyWeeks and steps i
            // back, so the next pass reads the week that shifted into slot i. Example: weeks
            // [3,4,5] with 4 failing: at i=1 week 4 is removed, i returns to 1 next pass and reads
            // 5, giving [3,5].
            for (int i = 0; i < copyWeeks.Count; i++)
            {
                var week = copyWeeks[i];
                int weekdaynum = dragitem.WeekDay;
                int pkSubSectionId = dragitem.Section;
                int pkTimeTypeId = (int)dragitem.TimeType;

                //该目标周次课程安排是否具备可共享性 只考虑年级班和老师两种情形 教室跨教研室不能实现跨视图编辑 这是一个理论上的空集合
                if (!string.IsNullOrEmpty(foriddencourse.AdminClassId) || !string.IsNullOrEmpty(foriddencourse.ClassRoomIds))
                {
                    //获取校验排课禁排
                    var listweeks = ServiceConflicts.IsForbidWeekCourse(week, new List<CourseInfo>() { foriddencourse });
                    // Any forbidden-week entry rules the week out; this check only runs when the
                    // course has an admin class or classroom ids.
                    if (listweeks.Count() > 0)
                    {
                        copyWeeks.RemoveAt(i);
                        i--;
                        continue;
                    }
                }
                if (!string.IsNullOrEmpty(foriddencourse.AdminClassId))
                {
                    var listAdmincls = new List<ConflictInfo>();
                    // Admin-class forbidding for this week, run only when the course has an admin
                    // class; any entry removes the week.
                    listAdmincls = sc.IsForbidAdminclass(termId, week, foriddencourse);
                    if (listAdmincls.Count() > 0)
                    {
                        copyWeeks.RemoveAt(i);
                        i--;
                        continue;
                    }
                }



                //将课程结果组装成对象集合
                List<ScheduleResult> listSchedules = new List<ScheduleResult>();
                List<CourseInfo> listCourses = null;
                // With termCourses null, only the forbidding checks above apply, and a week that
                // passed them stays.
                if (termCourses != null)
                {
                    //剔除当前结果线 如果加上 之前就会误把正在拖动的线和目标线公共安排当做冲突
                    listCourses = termCourses.Where(c => c.Week == week && c.WeekDay == dragitem.WeekDay && c.Section == dragitem.Section && c.TimeType == dragitem.TimeType).ToList();
                    //剔除移动线节点 才能去除校验互斥时候的错误 因为之前的移动线也是预先存在的无需校验
                    for (int j = 0; j < listCourses.Count(); j++)
                    {
                        // Rows without a teaching class, section-locked and created by the current
                        // user are dropped from the week's rows at the dragged cell, so they are
                        // not reported as conflicts with the copy.
                        var curCourseInfo = listCourses[j];
                        //注意外聘年级班级节点之外 其他如果由当前人创建 则也需要特殊处理
                        if (string.IsNullOrEmpty(curCourseInfo.TeachClassId) && curCourseInfo.ScheduleUserId == CommonConst.UserId && curCourseInfo.LockType==(int)LockTypeEnum.SectionLocked)
                        {
                            listCourses.RemoveAt(j);
                            j--;
                            continue;
                        }
                    }

                    var listSchedule = DataTypeConvertHelper.ConvertToScheduleResult(listCourses);
                    if (listSchedule != null)
                    {
                        listSchedules.AddRange(listSchedule);
                    }

                    // A same-time conflict removes the week; only when there is none does the
                    // excluded-teacher check run, and either one finding anything is enough to
                    // drop the week.
                    var tempreasons = sc.IsConflictsOnSameTime(termId, listSchedules.ToList(), dragitem, true);
                    if (tempreasons.Count > 0)
                    {
                        copyWeeks.RemoveAt(i);
                        i--;
                        continue;
                    }
                    else
                    {
                        tempreasons = null;
                        tempreasons = sc.CheckExcludeTeachers(termId, listSchedules.ToList(), dragitem);
                        if (tempreasons.Count > 0)
                        {
                            copyWeeks.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }

                }



            }
            // Resets the shared detecting instance's ignore IDs after all weeks are checked, so
            // they do not carry into later checks.
            ServiceConflicts.PkWeekcourseDetectingInstance.ClearDictIgnoreIds();
            results = copyWeeks;
            return results;
        }

        /// <summary>
        /// 自动复制校验各个目标周是否被占用多少周次
        /// </summary>
        /// <param name="teamcourse"></param>
        /// <param name="level"></param>
        /// <param name="dropItem"></param>
        /// <param name="retweek"></param>
        /// <returns></returns>
        public List<int> SearchOccupyWeeksAutoCopy(List<CourseInfo> teamcourse, ViewLevelEnum level, CourseInfo dropItem, List<int> retweek)
        {
            // The selected object id is read from CommonConst and passed with the view level to
            // FilterRowsByTCDimensionId2.
            string selectedObjID = CommonConst.SelectedObjectID;
            // With no course data retweek is returned unchanged; otherwise weeks are removed from
            // it in place, stepping i back after each removal.
            if (teamcourse == null) return retweek;
            for (int i = 0; i < retweek.Count(); i++)
            {
                var week = retweek[i];
                var fMCouser = teamcourse.Where(c => c.Week == week).ToList(); 
                // The drop course is added to the week's rows of its teaching class, and the group
                // is tested for the weekly count; any count conflict removes the week.
                var singleschedulegroup = fMCouser.Where(c => c.TeachClassId == dropItem.TeachClassId).ToList();
                singleschedulegroup.Add(dropItem);
                var weekCountConflicts = sic.GetNotMeetScheduleWeekTimesNew(singleschedulegroup, true);
                if (weekCountConflicts.Count > 0)
                {
                    retweek.RemoveAt(i);
                    i--;
                    continue;
                }
                var arrangelist = FilterRowsByTCDimensionId2(fMCouser, level, selectedObjID,true);
                if (arrangelist != null)
                {
                    var sfsitems = arrangelist.Where(c => c.WeekDay == dropItem.WeekDay && c.Section == dropItem.Section && c.TimeType == dropItem.TimeType);
                    // A week whose filtered rows already hold the drop cell is removed, unless one
                    // of those rows is the current user's own entry without a teaching class; in
                    // that case the week is kept.
                    if (arrangelist != null && sfsitems.Count() > 0)
                    {
                        var item = sfsitems.FirstOrDefault((c) => { return c.ScheduleUserId == CommonConst.UserId && string.IsNullOrEmpty(c.TeachClassId); });
                        if (item == null)
                        {
                            retweek.RemoveAt(i);
                            i--;
                            continue;
                        }
                    }
                }
            }
            return retweek;
        }

        /// <summary>
        /// 查找待锁定记录
        /// </summary>
        /// <param name="allcourses"></param>
        /// <param name="cinfo"></param>
        /// <param name="prepareLockData"></param>
        protected void FindPreLockData(IEnumerable<CourseInfo> allcourses, CourseInfo cinfo, ref List<CourseInfo> prepareLockData)
        {
            // Nothing is collected when cinfo is null or allcourses is empty. prepareLockData is
            // only appended to here, so repeated calls on the same list add up.
            if (cinfo == null || allcourses.Count() < 1) return;

            //剔除不是顾问视图下年级班的线 单独检查登陆教师的集体备课记录(因为相同节点如果另外一个线是外聘年级班 也是不能同时存在的 如果相同节点另外一个线是该登录教师的分组 也是不能存在的 只能是 他自己 这样可能会出现以为是因为集体备课而发生超数量的假象 但是这也决定了更更逻辑严密因为怎么可能没有外聘年级班线却有该登录教师的分组线 那是不合理的 其他教师教室年级班结果集是不完整的 不具备独立校验意义)
            var nTeachers = allcourses.Where(c => string.IsNullOrEmpty(c.TeachClassId) && c.LockType == (int)LockTypeEnum.SectionLocked);//找出所有的检查信息集合
            if (nTeachers != null && nTeachers.Count() > 0)
            {
                foreach (var item in nTeachers)
                {//item 分几种情况 顾问视图下 教研活动 教室 教师老师安排线 
                    // A section-locked row without a teaching class is collected only when the
                    // current user created it and it shares at least one object id with cinfo.
                    if (item.ScheduleUserId == CommonConst.UserId)
                    {
                        var allhasId = item.ObjectIds.Intersect(cinfo.ObjectIds);//相交则不为空
                        if (allhasId != null && allhasId.Count() > 0)
                        {
                            prepareLockData.Add(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 一键智能排课测试 批量自动复制 当周需额外插入或授课的课程集合
        /// </summary>
        /// <param name="currWeekitems"></param>
        /// <param name="weekTermCourses"></param>
        /// <param name="listSubsections"></param>
        /// <param name="destWeek"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchInsertCourses(List<CourseInfo> currWeekitems, List<CourseInfo> weekTermCourses, List<PkSubsection> listSubsections, int destWeek)
        {
            // View level and selected object come from CommonConst, so the result depends on the
            // current selection rather than on parameters.
            ViewLevelEnum curlevel = (ViewLevelEnum)CommonConst.ViewLevel;
            string objid = CommonConst.SelectedObjectID;
            List<CourseInfo> retlist = new List<CourseInfo>();
            if (weekTermCourses == null || currWeekitems == null || currWeekitems.Count() == 0) return retlist;

            List<CourseInfo> listall = new List<CourseInfo>();

            //制作课程：暂时以源安排周决定作为新的安排周
            foreach (CourseInfo item in currWeekitems)
            {
                if (item == null) continue;
                // CourseInfo is a class, so setting Week changes the caller's own items;
                // currWeekitems holds destWeek afterwards.
                item.Week = destWeek;
                listall.Add(item);
            }

            //取出周安排集合并注入新的缓存区结果 用以分析能否通过校验
            var listexistCourses = weekTermCourses;

            //目标周已分组的安排集合
            var listteaches = weekTermCourses.Where(c => c != null && !string.IsNullOrEmpty(c.SubSectionId) && c.Week == destWeek).ToList();
            if (listteaches == null)
            {
                listteaches = new List<CourseInfo>();
            }
            if (listall != null)
            {
                // The source items join the destination week's rows that have a sub-section, so
                // the arrangement and grouping calls below see both.
                listteaches.AddRange(listall);
            }

            List<CourseInfo> listtcinfos = new List<CourseInfo>();
            //获取校验现有资源安排结果的分组信息
            var arrangelist = GetArrangedGeneral(listteaches);
            listteaches = GetArrangedAllKindsGeneral(listteaches, true);
            var groupedarrangelist = GetGroupedCourse(listteaches, true);

            // The candidates are the general arrangements plus the grouped ones, taken from the
            // combined rows.
            listtcinfos.AddRange(arrangelist);
            listtcinfos.AddRange(groupedarrangelist);

            List<ScheduleResult> listSchedules = new List<ScheduleResult>();
            List<String> desobjIdList = new List<string>();
            string termId = CommonConst.TermId;

            List<CourseInfo> correntlistcourses = new List<CourseInfo>();

            for (int i = 0; i < listtcinfos.Count(); i++)
            {
                CourseInfo cinfo = listtcinfos[i];
                // Only candidates with a teaching class are checked; all others are neither tested
                // nor returned.
                if (!string.IsNullOrEmpty(cinfo.TeachClassId))
                {
                    // Rows at the candidate's weekday, section and time type are taken from
                    // weekTermCourses for the checks below.
                    var listCourses = weekTermCourses.Where(c => c.WeekDay == cinfo.WeekDay && c.Section == cinfo.Section && c.TimeType == cinfo.TimeType).ToList();
                    CourseInfo curinfo = null;
                    // If the selected object already has a row at that cell in the current view
                    // (admin class, classroom or teacher), the candidate is skipped. In any other
                    // view curinfo stays null and the checks always run.
                    if (curlevel == ViewLevelEnum.AdminClassView)
                    {
                        curinfo = listCourses.Find(c => c.AdminClassIds.Contains(objid));
                    }
                    else if (curlevel == ViewLevelEnum.ClassRoomView)
                    {
                        curinfo = listCourses.Find(c => c.ClassRoomId.Contains(objid));
                    }
                    else if (curlevel == ViewLevelEnum.TeacherView)
                    {
                        curinfo = listCourses.Find(c => c.TeacherId.Contains(objid));
                    }
                    if (curinfo == null)
                    {

                        listSchedules = DataTypeConvertHelper.ConvertToScheduleResult(listCourses);
                        // A candidate is returned only if four checks pass in order: same-time,
                        // excluded teachers, admin-class forbidding for destWeek and the
                        // forbidden-week check. The first one that reports anything skips the
                        // rest.
                        var tempreasons = sc.IsConflictsOnSameTime(termId, listSchedules, cinfo, true);
                        if (tempreasons.Count() <= 0)
                        {
                            tempreasons = null;
                            tempreasons = sc.CheckExcludeTeachers(termId, listSchedules, cinfo);
                            if (tempreasons.Count() <= 0)
                            {//是否存在年级班禁排点
                                tempreasons = null;
                                tempreasons = sc.IsForbidAdminclass(termId, destWeek, cinfo);

                                if (tempreasons.Count() <= 0)
                                {//教室禁排

                                    tempreasons = null;
                                    tempreasons = ServiceConflicts.IsForbidWeekCourse(destWeek, new List<CourseInfo>() { cinfo });
                                    if (tempreasons.Count() <= 0)
                                    {
                                        retlist.Add(cinfo);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (retlist.Count() > 0)
            {//过滤加课 一定是在不冲突的情况下，另外还应该校验尚未完成的授课单元是否还有剩余安排名额范围 如果没有 则不去立刻添加 先考虑剔除 状态其他的安排因素 最后才是看剩余量
                // FilterAdditional trims the passing candidates against the existing courses and
                // sub-sections of destWeek; it is skipped when nothing passed.
                retlist = FilterAdditional(retlist, listexistCourses, listSubsections, destWeek);
            }
            // The working lists are emptied and the detecting instance's ignore IDs reset before
            // returning.
            listteaches.Clear();
            arrangelist.Clear();
            groupedarrangelist.Clear();
            ServiceConflicts.PkWeekcourseDetectingInstance.ClearDictIgnoreIds();
            return retlist;
        }

        /// <summary>
        /// 一键智能排课测试 批量自动复制 当周需额外插入或授课的课程集合
        /// 支持导出预先锁定的安排
        /// </summary>
        /// <param name="currWeekitems"></param>
        /// <param name="listsDbArranges"></param>
        /// <param name="destWeek"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchInsertCourse_BatchAutocopy(List<CourseInfo> currWeekitems, List<CourseInfo> listsDbArranges, int destWeek,ref List<CourseInfo> prepareLockData)
        {
            try
            {
                // View level and selected object are read from CommonConst and passed, with
                // prepareLockData by reference, to SearchInsertCourse_BatchAutocopy2, whose list
                // is returned.
                ViewLevelEnum curlevel = (ViewLevelEnum)CommonConst.ViewLevel;
                string objid = CommonConst.SelectedObjectID;

                List<CourseInfo> retlist = new List<CourseInfo>();
                retlist = SearchInsertCourse_BatchAutocopy2(currWeekitems, listsDbArranges, destWeek, curlevel, objid, ref prepareLockData);
                return retlist;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion public
    }
}
#endregion
