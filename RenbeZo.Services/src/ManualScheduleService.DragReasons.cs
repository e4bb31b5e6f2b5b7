/*
 * Works out why a course dragged or copied on a manual timetable cannot be placed in a target
 * slot. Each entry point starts from one week of courses, taken from the course-grid DAO or passed
 * in. It drops the rows that belong to the dragged course itself, plus rows excluded by locks,
 * teach classes or resource filters, and converts the rest to ScheduleResult rows. Those rows go
 * with the dragged course to the checks on sc: classroom clash, excluded teachers, forbidden slots
 * and same-time conflicts. SearchReasonsByOneLattice and SearchReasons return the collected
 * ReasonInfo lists, while the two private auto-copy checks return true at the first conflict
 * found. The term, view level, selected object and user id come from CommonConst, and several
 * methods remove from, fill or clear the lists their callers pass in.
 */
using GalaSoft.MvvmLight;
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// Collects the reasons the dragged course cannot go into one lattice (weekday, time type,
        /// section) of the given week, using the resources of the dragged course plus the target
        /// classroom ids. The ref cached list works as a per-caller cache: the first call queries
        /// the lattice and fills it, and later calls work on clones of its entries.
        /// </summary>
        public IEnumerable<ReasonInfo> SearchReasonsByOneLattice(CourseItemEntity citementity, CourseInfo dragitem, int week, IEnumerable<string> classroomids, List<string> removalTcIds, ref List<CourseInfo> cached)
        {
            List<ScheduleResult> lstdragitem = new List<ScheduleResult>();
            List<ReasonInfo> lstreasons = new List<ReasonInfo>();
            var termId = CommonConst.TermId;
            List<CourseInfo> results = null;

            // With no cache yet, the lattice is queried once and its courses are copied by
            // reference into cached, so cached keeps them after results is cleared further down.
            if (cached == null)
            {
                cached = new List<CourseInfo>();
                results = daoServiceMiddleCourseGrid.QueryResultOneWeekByLattic(termId, citementity.WeekDay, (int)citementity.TimeType, citementity.Section, week) ?? new List<CourseInfo>();
                if (results != null)
                {
                    cached.AddRange(results);
                }
            }
            else
            {
                results = new List<CourseInfo>();
                foreach (var item in cached)
                {
                    // Each cached course is cloned so the removals and the Clear below act on this
                    // call's copies and leave cached intact for the next call.
                    results.Add(item.Clone());
                }
            }

            if (results != null)
            {
                // Every row that ends up in tests is taken out of results below, so by default the
                // rows picked by FilterRowsByTCDimensionId2 for the current view level and
                // selected object are not checked.
                List<CourseInfo> tests = FilterRowsByTCDimensionId2(results, (ViewLevelEnum)CommonConst.ViewLevel, CommonConst.SelectedObjectID, false);

                // A non-empty removal list replaces tests rather than adding to it. With one id,
                // the ungrouped rows of that teach class are dropped; with several ids, only their
                // grouped rows (non-empty GroupNo) are dropped. An empty list leaves the filter
                // result as it is.
                if (removalTcIds != null && tests != null)
                {
                    //如果删除的只有一个teachclassId，则分组选题和混编的冲突排除掉
                    //如果有多个需要排除，则只查询混编课
                    if (removalTcIds.Count == 1)
                    {
                        tests = results.Where(c => removalTcIds.Contains(c.TeachClassId) && string.IsNullOrEmpty(c.GroupNo)).ToList<CourseInfo>();
                    }
                    else if (removalTcIds.Count > 1)
                    {
                        tests = results.Where(c => removalTcIds.Contains(c.TeachClassId) && !string.IsNullOrEmpty(c.GroupNo)).ToList<CourseInfo>();
                    }
                }
                if (tests != null)
                {
                    for (int i = 0; i < tests.Count; i++)
                    {
                        var o = tests[i];
                        if (o is CourseInfo && o != null)
                        {
                            results.Remove(o);
                        }
                    }
                }
            }

            if (citementity.Courses != null && citementity.Courses.Count > 0)
            {
                var drag = dragitem;
                // Rows already holding the dragged course are removed so the course does not clash
                // with its own current placement, but rows of type RemoveSchedule stay in.
                IEnumerable<string> ids = drag.AllScheduleResultId;
                // results is assumed non-null from here on. A null query result is replaced by an
                // empty list above.
                for (int i = 0; i < results.Count; i++)
                {
                    var s = results[i].ScheduleResultId;
                    if (results[i].TeachClassType != TeachClassTypeEnum.RemoveSchedule && s != null && ids.Contains(s))
                    {
                        results.RemoveAt(i);
                        // Stepping i back after RemoveAt makes the next pass read the element that
                        // shifted into index i.
                        i--;
                    }
                }
            }
            var lstans = DataTypeConvertHelper.ConvertToScheduleResult(results);
            if (lstans != null)
            {
                lstdragitem.AddRange(lstans);
            }
            // results is emptied once converted; it is a separate list from cached, so the cache
            // keeps its entries.
            results.Clear();
            if (lstdragitem != null)
            {
                //过滤询问用户当前可用的课程
                var user = CommonConst.UserId;
                for (int i = 0; i < lstdragitem.Count; i++)
                {
                    var v = lstdragitem[i];
                    // Whole-lattice rows (no subsection) that the current user locked are dropped
                    // before the checks, so they produce no reasons.
                    var a = v.lockType == (int)LockTypeEnum.LOCK_USER &&
                               string.IsNullOrEmpty(v.subsectionId) &&
                               v.userId == user;
                    if (a)
                    {
                        lstdragitem.Remove(v);
                        i--;
                    }
                }
            }
            // listres gathers the dragged course's teacher ids, admin class ids and course id,
            // plus the target classroom ids. The classroom, forbidding and week-forbid checks
            // below all test against it.
            List<string> listres = new List<string>();
            var g = dragitem;
            {
                listres.AddRange(g.TeacherId);
                listres.AddRange(g.AdminClassIds);
                if (g is CourseInfo)
                {
                    listres.Add(g.CourseId);
                }
                listres.AddRange(classroomids);
            }
            //6.教室冲突
            List<ConflictInfo> lstconflicts = new List<ConflictInfo>();
            // The classroom check hands its conflicts back through the out list, which is then
            // turned into reasons.
            sc.CheckClassroomSameTime(lstdragitem, listres, out lstconflicts);
            var rias = DataTypeConvertHelper.ConvertToReasonInfos(lstconflicts);
            lstreasons.AddRange(rias);

            //9.各个级别的禁止排课
            var test1 = sc.CheckExcludeTeachers(termId, lstdragitem, dragitem.Clone(), classroomids);
            var rl = DataTypeConvertHelper.ConvertToReasonInfos(test1);
            lstreasons.AddRange(rl);

            //禁止排课
            var s2 = sc.ChecklistForbidding(termId, citementity.ViewLevel, listres, lstdragitem, week, citementity.Courses.FirstOrDefault());
            var s2rl = DataTypeConvertHelper.ConvertToReasonInfos(s2);
            if (s2rl.Count > 0)
            {
                //查找拖动的单格的限制原因是否在目标单格
                s2rl = s2rl.Where(n => n.TimeType == citementity.TimeType && n.Knob == citementity.Section && n.WeekDay == citementity.WeekDay).ToList<ReasonInfo>();
            }
            lstreasons.AddRange(s2rl);

            //禁止排课
            var disallowWeekcourse = ServiceConflicts.IsForbidWeekcourse(week, listres);
            var disallowWeekCourseReason = DataTypeConvertHelper.ConvertToReasonInfos(disallowWeekcourse);
            if (disallowWeekCourseReason != null)
            {
                lstreasons.AddRange(disallowWeekCourseReason);
            }
            // Reasons come out in check order: classroom, excluded teachers, slot forbidding, week
            // forbidding.
            return lstreasons;//应该是与当前选择的那个对象
        }
        /// <summary>
        /// 自动复制单格时的检查
        /// </summary>
        /// <param name="dragitem">拖动的单格下的course</param>
        /// <returns></returns>
        private bool SearchReplacedLatticeAutoCopy(List<CourseInfo> oneweekresult, CourseInfo dragitem, CourseInfo dropItem, int replacedWeek)
        {

            if (dragitem == null)//不能把null课程复制到目标单格
            {
                return false;
            }



            PkScheduleLimitBanSlotsMiddle banSlot;
            if (dropItem != null)
            {

                //特殊禁排判断 是否超出了可排课状态
                banSlot = null;
                // The static ban is read for the dragged course's object ids at dropItem's
                // weekday, section and time type, and banSlot gets the matching ban entry.
                bool issureIllegal = sc.IsForbidStatic(dragitem.ObjectIds, dropItem.WeekDay, dropItem.Section, (int)dropItem.TimeType, out banSlot);
                if (issureIllegal)
                {
                    // A reported ban is discarded here and only restored when it is a course-type
                    // ban (LimitType 3) that matches the course. LimitTypeId is split on commas
                    // and fields 1 and 2 are compared: for "x,2,5", a course with CourseType 2 and
                    // ExecuteTerm 5 is banned, while CourseType 1 passes.
                    issureIllegal = false;

                    //对自动复制的课程类型判断，如果禁排的是实践课，但拖动的是理论课，那么返回true
                    if (banSlot.LimitType == 3) //禁排范围为课程类型
                    {
                        string[] stringInfos = banSlot.LimitTypeId.Split(',');
                        if (dragitem != null)
                        {
                            // A course with no CouserInfos is compared by its own type and term;
                            // otherwise a single matching sub-course is enough to ban the copy.
                            if (dragitem.CouserInfos == null)
                            {
                                if (dragitem.CourseType == int.Parse(stringInfos[1]) && dragitem.ExecuteTerm == int.Parse(stringInfos[2]))


                                    issureIllegal = true;//当前元素放在目标元素处违反禁排规则
                            }
                            else
                            {
                                bool matched = false;
                                foreach (var item in dragitem.CouserInfos)
                                {
                                    if (item.CourseType == int.Parse(stringInfos[1]) && item.ExecuteTerm == int.Parse(stringInfos[2]))

                                    { matched = true; break; }
                                }
                                if (matched)
                                { issureIllegal = true; }
                            }
                        }

                    }
                }
                if (issureIllegal)
                {
                    return true;//当前元素放在目标元素处违反禁排规则,直接禁止放置
                }
            }




            //判断合法性

            List<ScheduleResult> res = new List<ScheduleResult>();

            oneweekresult = oneweekresult.Where(c => c.Week == replacedWeek).ToList();

            // Each of the dragged course's schedule rows is removed once. The loop stops as soon
            // as the number removed equals the number of ids, so with two ids it ends after the
            // second match.
            List<string> allsheduleids = dragitem.AllScheduleResultId;
            int delcount = 0;
            for (int i = 0; i < oneweekresult.Count; i++)
            {
                if (allsheduleids.Contains(oneweekresult[i].ScheduleResultId))
                {
                    oneweekresult.RemoveAt(i);
                    i--;
                    delcount++;
                }
                if (delcount == allsheduleids.Count())
                {
                    break;
                }
            }
            CourseInfo dropcinfo = null;

            List<string> objids = new List<string>();
            List<string> dropTeachclassids = new List<string>();
            if (dropItem != null)
            {
                //目标课程信息都为拖动课程信息，只有objIds和teahcclassIds
                dropcinfo = dropItem.Clone();//目标课程信息都为拖动课程信息
                dropcinfo.WeekDay = dragitem.WeekDay;
                dropcinfo.TimeType = dragitem.TimeType;
                dropcinfo.Section = dragitem.Section;

                objids = dropItem.ObjectIds;
                dropTeachclassids = dropItem.TeachClassIds;

            }
            else
            {
                objids = dragitem.ObjectIds;//objIds
            }

            List<string> teachclassids = dragitem.TeachClassIds;//teahcclassIds

            //从总课程中移除目标单格及拖动课程对应的班级信息

            for (int i = 0; i < oneweekresult.Count; i++)
            {
                var o = oneweekresult[i];


                var oTeachclassids = o.TeachClassIds;
                int count2 = oTeachclassids.Intersect(teachclassids).Count();
                if (count2 == teachclassids.Count())
                {
                    oneweekresult.RemoveAt(i);
                    i--;
                }
                else
                {
                    count2 = 0;
                    count2 = oTeachclassids.Intersect(dropTeachclassids).Count();
                    if (count2 == dropTeachclassids.Count())
                    {
                        oneweekresult.RemoveAt(i);
                        i--;
                    }
                }
            }
            if (objids != null)
            {
                objids.Clear();
            }

            var lsttemp = DataTypeConvertHelper.ConvertToScheduleResult(oneweekresult);
            if (lsttemp != null)
            {
                res.AddRange(lsttemp);
            }

            // After same-dimension rows for the current view are removed, only rows at dropcinfo's
            // weekday, section and time type remain to be checked.
            RemoveSameDimensionArrangesForConflicts(null, res, (ViewLevelEnum)CommonConst.ViewLevel, CommonConst.SelectedObjectID);
            res = res.Where(c => c.day == dropcinfo.WeekDay && c.knob == dropcinfo.Section && c.timeType == (int)dropcinfo.TimeType).ToList<ScheduleResult>();

            //9.各个级别的禁止排课
            var test1 = sc.CheckExcludeTeachers(CommonConst.TermId, res, dropcinfo);
            if (test1.Count > 0)
            {
                return true;
            }



            //基础冲突检查
            var test = sc.IsConflictsOnSameTime(CommonConst.TermId, res, dropcinfo, true);
            if (test.Count() > 0)
            {
                return true;
            }


            return false;
        }
        /// <summary>
        /// 一键自动复制时的检查
        /// </summary>
        /// <param name="dragitem"></param>
        /// <param name="dropKnob"></param>
        /// <param name="dropDay"></param>
        /// <returns></returns>
        private bool SearchSingleCourseReplacesLatticeAutoCopy(List<CourseInfo> oneweekresult, CourseInfo dragitem, int replacedWeek, int dropDay, int dropKnob, int dropTimeType)
        {
            List<ScheduleResult> res = new List<ScheduleResult>();
            oneweekresult = oneweekresult.Where(c => c.Week == replacedWeek).ToList();
            List<string> allsheduleids = new List<string>();
            if (dragitem != null)
            {
                allsheduleids = dragitem.AllScheduleResultId;
            }
            int delcount = 0;
            // Same early-stopping removal of the dragged course's own rows as in the lattice copy
            // check; with no ids, the loop stops after checking the first row.
            for (int i = 0; i < oneweekresult.Count; i++)
            {
                if (allsheduleids.Contains(oneweekresult[i].ScheduleResultId))
                {
                    oneweekresult.RemoveAt(i);
                    i--;
                    delcount++;
                }
                if (delcount == allsheduleids.Count())
                {
                    break;
                }
            }
            // The clone keeps the dragged course's data and moves it to the target slot, which is
            // what both checks evaluate.
            CourseInfo dropcinfo = dragitem.Clone();//目标课程信息都为拖动课程信息只有objIds和teahcclassIds

            if (dragitem != null)
            {
                dropcinfo.WeekDay = dropDay;
                dropcinfo.TimeType = (TimeTypeEnum)dropTimeType;
                dropcinfo.Section = dropKnob;
            }

            List<string> teachclassids = new List<string>();
            if (dragitem != null)
            {
                teachclassids = dragitem.TeachClassIds;//teahcclassIds
            }
            // Rows whose teach classes include all of the dragged ones are removed. With dragged
            // {A}, rows {A} and {A,B} both go.
            for (int i = 0; i < oneweekresult.Count; i++)
            {
                var o = oneweekresult[i];

                var oTeachclassids = o.TeachClassIds;
                int count2 = 0;
                count2 = oTeachclassids.Intersect(teachclassids).Count();
                if (count2 == teachclassids.Count())
                {
                    oneweekresult.RemoveAt(i);
                    i--;
                }
            }
            var lsttemp = DataTypeConvertHelper.ConvertToScheduleResult(oneweekresult);
            if (lsttemp != null)
            {
                res.AddRange(lsttemp);
            }

            //9.各个级别的禁止排课
            var test1 = sc.CheckExcludeTeachers(CommonConst.TermId, res, dropcinfo);
            if (test1.Count > 0)
            {
                return true;
            }

            //基础冲突检查
            var test = sc.IsConflictsOnSameTime(CommonConst.TermId, res, dropcinfo, true);
            if (test.Count() > 0)
            {
                return true;
            }

            return false;

        }



        /// <summary>
        /// Loads every course of one week for the term, passing null as the third query argument
        /// and IsNew as the last.
        /// </summary>
        public List<CourseInfo> GetThisWeekAllData(string termId, int week, bool IsNew)
        {
            return daoServiceMiddleCourseGrid.QueryResultOneWeek(termId, week, null, IsNew);
        }



        /// <summary>
        /// 拖动搜索冲突信息
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchReasons(string termId, int week, string objectId, ViewLevelEnum viewLevel, CourseItemEntity dragitem, List<CourseInfo> courses, IEnumerable<CourseItemEntity> allentity)
        {
            List<ReasonInfo> lstreasons = new List<ReasonInfo>();
            CourseInfo drag = null;
            try
            {
                // An empty term id yields an empty list before any check runs.
                if (string.IsNullOrEmpty(termId)) { return lstreasons; }

                // Existing conflicts are searched on the full course list, before the dragged
                // course or locked rows are removed.
                var s1 = sc.SearchAllConflict(courses, viewLevel, objectId);
                if (s1 != null)
                {
                    lstreasons.AddRange(s1);
                }

                List<string> ids = new List<string>();

                if (dragitem != null)
                {
                    // The first course is cloned, and when its week is positive the clone's week,
                    // weekday and section are zeroed. The original's schedule rows are then
                    // removed from courses, stopping once all of its ids are matched.
                    drag = dragitem.Courses.FirstOrDefault().Clone();
                    if (drag.Week > 0)//等于0为全部移除的情形
                    {
                        drag.Week = 0;
                        drag.WeekDay = 0;
                        drag.Section = 0;

                        var objs = dragitem.Courses.FirstOrDefault().AllScheduleResultId;
                        int delcount = 0;
                        for (int i = 0; i < courses.Count; i++)
                        {
                            if (objs.Contains(courses[i].ScheduleResultId))
                            {
                                courses.RemoveAt(i);
                                i--;
                                delcount++;
                            }
                            if (delcount == objs.Count())
                            {
                                break;
                            }
                        }
                    }

                    // ids is a separate list filled from the drag's object ids, so clearing ea
                    // later does not empty it.
                    ids.AddRange(drag.ObjectIds);
                }

                if (courses != null)
                {
                    // Rows locked by the current user with no subsection and no teach class are
                    // removed when they share an admin class, teacher or classroom with the
                    // dragged course. Each is removed by looking up its ScheduleResultId, first
                    // match only.
                    var temp = courses.Where(c => c != null && c.LockType == (int)LockTypeEnum.LOCK_USER && string.IsNullOrEmpty(c.SubSectionId) && string.IsNullOrEmpty(c.TeachClassId) && ((c.AdminClassIds != null && c.AdminClassIds.Intersect(ids).Count() > 0) || (c.TeacherId != null && c.TeacherId.Intersect(ids).Count() > 0) || (c.ClassRoomId != null && c.ClassRoomId.Intersect(ids).Count() > 0))).Where(c => c.ScheduleUserId == CommonConst.UserId);
                    List<string> dels = temp.Select(c => c.ScheduleResultId).ToList();
                    if (dels != null)
                    {
                        foreach (var delId in dels)
                        {
                            var curDel = courses.FirstOrDefault(c => c.ScheduleResultId == delId);
                            if (curDel is CourseInfo)
                            {
                                courses.Remove(curDel);
                            }
                        }
                    }
                }

                List<ScheduleResult> lstdragitem = new List<ScheduleResult>();
                #region 1.教师冲突
                // Occupancy is checked with the drag that has been taken out of its slot and the
                // filtered courses.
                var s = sc.IsOccupy(courses, viewLevel, objectId, drag, true);
                var rias = DataTypeConvertHelper.ConvertToReasonInfos(s);
                lstreasons.AddRange(rias);

                // ea gains the excluded resource ids inside RemoveSourceIdUnrelatedCourses and is
                // cleared afterwards.
                var ea = drag.ObjectIds;

                RemoveSourceIdUnrelatedCourses(courses, ea);
                if (ea != null)
                {
                    ea.Clear();
                }
                var res = DataTypeConvertHelper.ConvertToScheduleResult(courses);
                if (res != null)
                {
                    lstdragitem.AddRange(res);
                }
                // The caller's courses list is empty from here on; the checks below only use
                // lstdragitem.
                courses.Clear();
                #endregion

                #region 10.禁止排课
                //禁止排课
                var s2 = sc.ChecklistForbidding(termId, viewLevel, ids, lstdragitem, week, drag);
                var s2rl = DataTypeConvertHelper.ConvertToReasonInfos(s2);
                lstreasons.AddRange(s2rl);
                #endregion

                #region 8.团队冲突
                //团队冲突
                RemoveSameDimensionArrangesForConflicts(null, lstdragitem, viewLevel, objectId);
                var test1 = sc.CheckExcludeTeachers(termId, lstdragitem, drag);
                var lr = DataTypeConvertHelper.ConvertToReasonInfos(test1);
                lstreasons.AddRange(lr);
                #endregion

                #region 基础冲突
                //基础冲突检查
                var test = sc.IsConflictsOnSameTime(termId, lstdragitem, drag, false);
                var li = DataTypeConvertHelper.ConvertToReasonInfos(test);
                lstreasons.AddRange(li);
                #endregion

                #region 日历禁排冲突
                //日历禁排冲突
                var calConflictRes = sc.CheckWeekClandarBan(drag, allentity);
                lstreasons.AddRange(calConflictRes);
                #endregion

            }
            catch (Exception e)
            {
                Log.SaveAs(this.GetType(), "查询冲突方法异常！" + e.Message, null);
                throw e;
            }
            return lstreasons;
        }

        /// <summary>
        /// Keeps only the rows related to the given resources. listResources is first extended with
        /// excluded resource ids, which changes the caller's list. A row is related when its
        /// teachers, classrooms or admin classes overlap the resources; each such row's GroupNo is
        /// recorded and unrelated ungrouped rows are removed. A second pass removes every row whose
        /// GroupNo was not recorded, so a grouped row stays only if a related row shares its group.
        /// TeacherId, ClassRoomId and AdminClassIds must be non-null, because Intersect throws on a
        /// null source.
        /// </summary>
        public void RemoveSourceIdUnrelatedCourses(List<CourseInfo> weekResult, List<string> listResources)
        {
            if (weekResult == null || listResources == null) { return; }

            List<string> excludedResourceIds = GetExcludeResourceIds(listResources);
            if (excludedResourceIds != null)
            {
                listResources.AddRange(excludedResourceIds);
            }
            if (listResources != null)
            {
                List<string> groupHashes = new List<string>();
                // len is lowered with each removal so the loop bound follows the shrinking list.
                for (int i = 0, len = weekResult.Count; i < len; i++)
                {
                    var re = weekResult[i];
                    if (re != null)
                    {
                        bool find = false;
                        var curGroupHash = re.GroupNo;
                        if (re.TeacherId.Intersect(listResources).Count() > 0)
                        {
                            find = true;
                        }
                        else if (re.ClassRoomId.Intersect(listResources).Count() > 0)
                        {
                            find = true;
                        }
                        else if (re.AdminClassIds.Intersect(listResources).Count() > 0)
                        {
                            find = true;
                        }
                        if (find)
                        {
                            // A related row records its GroupNo even when it is null or empty, so
                            // ungrouped related rows survive the second pass.
                            groupHashes.Add(curGroupHash);
                        }
                        else if (string.IsNullOrEmpty(curGroupHash))
                        {
                            weekResult.RemoveAt(i);
                            i--;
                            len--;
                        }


                    }
                }
                // Example: with resources {T}, rows R1 (teacher T, group G1), R2 (G1), R3 (G2) and
                // R4 (no group) leave only R1 and R2. R4 falls in the first pass and R3 in this
                // one.
                for (int i = 0; i < weekResult.Count; i++)
                {
                    var c = weekResult[i];
                    var cur = c.GroupNo;
                    if (!groupHashes.Contains(cur))
                    {
                        weekResult.RemoveAt(i);
                        i--;
                    }


                }
            }
        }
    }
}
