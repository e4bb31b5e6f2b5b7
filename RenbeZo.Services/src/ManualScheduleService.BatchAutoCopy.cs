/*
 * Copies arranged courses into a destination week for the manual scheduling service, and provides
 * helpers that trim, check and reshape course lists around that copy.
 * SearchInsertCourse_BatchAutocopy2 moves each candidate to the destination week and runs it
 * through a chain of slot, ban and weekly-hours checks. It returns only the candidates that pass,
 * and grouped candidates that share a slot are dropped together. FilterInsertCoursesByWeek and
 * FilterAdditional prune lists in place, either by single/double-week parity and week range or by
 * clashes with the selected object. The RemoveSameDimensionArrangesForConflicts overloads strip
 * the viewed object's own arrangements and their group partners from a result list. Shared values
 * such as the term, user, selected week and selected object are read from CommonConst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global.Helper;
using RenbeZo.ServiceClient;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IServices.IManualScheduleService
    {
        /// <summary>
        /// 搜索全自动重复插入对应效果
        /// </summary>
        /// <param name="currWeekitems"></param>
        /// <param name="listsDbArranges"></param>
        /// <param name="destWeek"></param>
        /// <param name="level"></param>
        /// <param name="objid"></param>
        /// <param name="prepareLockData"></param>
        /// <returns></returns>
        public List<CourseInfo> SearchInsertCourse_BatchAutocopy2(List<CourseInfo> currWeekitems, List<CourseInfo> listsDbArranges,
            int destWeek, ViewLevelEnum level, string objid, ref List<CourseInfo> prepareLockData)
        {
            // Accumulates the candidates that pass every check; this is the list returned on
            // success.
            List<CourseInfo> listCanCopy = new List<CourseInfo>();
            try
            {
                List<CourseInfo> listPending = new List<CourseInfo>();
                // Null or empty input returns a new empty list, so callers never receive null.
                if (currWeekitems == null || currWeekitems.Count == 0)
                {
                    return listPending;
                }
                else
                {
                    foreach (CourseInfo item in currWeekitems)
                    {
                        if (item != null)
                        {
                            // The incoming CourseInfo objects are changed in place, so the
                            // caller's items also point at destWeek after this call.
                            item.Week = destWeek;
                            listPending.Add(item);
                        }
                    }
                }

                List<ScheduleResult> listsTmp = new List<ScheduleResult>();


                string term = CommonConst.TermId;

                // This working copy grows as candidates are processed (see the Add below), so the
                // weekly-hours check for a later candidate of the same teach class also counts
                // earlier candidates from this batch; the caller's list is left untouched.
                List<CourseInfo> allDbarragCntList = listsDbArranges.ToList();
                // Holds only rejected candidates that carry a GroupNo; the pass after the loop
                // uses it to pull their accepted group partners back out.
                List<CourseInfo> listInvalid = new List<CourseInfo>();
                for (int i = 0; i < listPending.Count; i++)
                {
                    CourseInfo ci = listPending[i];
                    // Candidates without a TeachClassId are silently skipped: they are neither
                    // copied nor recorded as invalid.
                    if (!string.IsNullOrEmpty(ci.TeachClassId))
                    {
                        List<CourseInfo> listCurrWeekCourseItem = new List<CourseInfo>();

                        if (listsDbArranges != null)
                        {
                            // Existing arrangements in the same weekday, section and time type as
                            // the candidate; every slot-based check below works against this
                            // subset only.
                            listCurrWeekCourseItem.AddRange(listsDbArranges.Where(c => c.WeekDay == ci.WeekDay && c.Section == ci.Section && c.TimeType == ci.TimeType));
                        }
                        // prepareLockData is passed by reference, so this call and the lock
                        // handling below share and extend the same caller-owned list.
                        FindPreLockData(listCurrWeekCourseItem, ci, ref prepareLockData);
                        // Looks for an existing arrangement in this slot that already belongs to
                        // the viewed object, using substring Contains on the id strings; for any
                        // other view level findclassOrObj stays null and this step is skipped.
                        CourseInfo findclassOrObj = null;
                        if (level == ViewLevelEnum.班级)
                            findclassOrObj = listCurrWeekCourseItem.Find(c => c.AdminClassIds.Contains(objid));
                        else if (level == ViewLevelEnum.教室)
                            findclassOrObj = listCurrWeekCourseItem.Find(c => c.ClassRoomId.Contains(objid));
                        else if (level == ViewLevelEnum.教师)
                            findclassOrObj = listCurrWeekCourseItem.Find(c => c.TeacherId.Contains(objid));
                        else if (level == ViewLevelEnum.教学班)
                            findclassOrObj = listCurrWeekCourseItem.Find(c => c.TeachClassId.Contains(objid));
                        //我占用的位置特殊处理
                        if (findclassOrObj != null)
                        {
                            // A slot held with LockType 2 by the current user is not treated as a
                            // clash: it is queued in prepareLockData and the candidate continues
                            // to the remaining checks. Any other occupant rejects the candidate.
                            if (findclassOrObj.LockType == 2 && findclassOrObj.ScheduleUserId == CommonConst.UserId)
                            {
                                prepareLockData.Add(findclassOrObj);
                            }
                            else
                            {
                                var findedDomain = CommonDataHelper.IsInDomain(findclassOrObj.TeachClassId);
                                if (!string.IsNullOrEmpty(ci.GroupNo))
                                {
                                    listInvalid.Add(ci);
                                }
                                continue;
                            }
                        }

                        //禁排禁用
                        PkScheduleLimitBanSlotsMiddle PkSchedLimitBanSlotsItem = null;
                        bool isStaticForbid = sc.IsForbidStatic(ci.ObjectIds, ci.WeekDay, ci.Section, (int)ci.TimeType, out PkSchedLimitBanSlotsItem);
                        // Every rejection below follows the same pattern: grouped candidates are
                        // recorded in listInvalid, and the loop moves to the next candidate
                        // without adding this one to listCanCopy.
                        if (isStaticForbid)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        //时间排课冲突
                        listsTmp = DataTypeConvertHelper.ConvertToScheduleResult(listCurrWeekCourseItem);
                        List<ConflictInfo> conflictInfoLst =
                            sc.IsConflictsOnSameTime(term, listsTmp, ci, true);
                        if (conflictInfoLst.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        //周历禁用冲突
                        conflictInfoLst = sc.CheckWeekClandarBan(new List<CourseInfo>() { ci });
                        if (conflictInfoLst.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        conflictInfoLst = sc.CheckExcludeTeachers(term, listsTmp, ci);
                        if (conflictInfoLst.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        //行政班排斥冲突
                        conflictInfoLst =
                            sc.IsForbidAdminclass(term, destWeek, ci);
                        if (conflictInfoLst.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        conflictInfoLst = ServiceConflicts.IsForbidWeekCourse(destWeek, new List<CourseInfo>() { ci });
                        if (conflictInfoLst.Count() > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }

                        // Gathers the stored and already-processed arrangements for this teach
                        // class in the destination week, because ci.Week was set to destWeek. The
                        // candidate is then appended so the weekly-hours check sees the total
                        // after insertion.
                        List<CourseInfo> allCourses = allDbarragCntList.Where(c => c.TeachClassId == ci.TeachClassId && c.Week == ci.Week).ToList();
                        allCourses.Add(ci);
                        // The candidate is added to the running list before its weekly-hours
                        // result is known, so it is counted for later candidates even if it is
                        // rejected here.
                        allDbarragCntList.Add(ci);
                        List<ConflictInfo> conflicts = sic.GetNotMeetScheduleWeekTimesNew(allCourses, true);
                        if (conflicts.Count > 0)
                        {
                            if (!string.IsNullOrEmpty(ci.GroupNo))
                            {
                                listInvalid.Add(ci);
                            }
                            continue;
                        }
                        else
                        {
                            listCanCopy.Add(ci);
                        }
                    }
                }
                // Group pass: an accepted candidate is removed when an invalid candidate has the
                // same GroupNo at the same weekday, section and time type. For example, if two
                // Monday section-3 courses share group G1 and one fails the teacher check, the
                // other is removed here too.
                if (listInvalid.Count > 0)
                {
                    for (int i = 0; i < listCanCopy.Count; i++)
                    {
                        CourseInfo ci = listCanCopy[i];
                        if (!string.IsNullOrEmpty(ci.GroupNo))
                        {
                            var db = listInvalid.FirstOrDefault(c => c.WeekDay == ci.WeekDay && ci.Section == c.Section && c.TimeType == ci.TimeType && ci.GroupNo == c.GroupNo);
                            if (db != null)
                            {
                                listCanCopy.RemoveAt(i);
                                // Steps the index back after RemoveAt so the element that shifted
                                // into position i is not skipped.
                                i--;
                            }
                        }
                    }
                }
                // Runs only when the method completes normally; an exception jumps to the catch
                // and bypasses this reset.
                ServiceConflicts.PkWeekcourseDetectingInstance.ClearDictIgnoreIds();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return listCanCopy;
        }
        /// <summary>
        /// 获取开始周
        /// </summary>
        /// <param name="teachclassids"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public int GetWeekStartBy(IEnumerable<string> teachclassids, int week)
        {
            int result = 0;
            // Null or empty input returns 0, which is also the result when no subsection or
            // arrangement is found.
            if (teachclassids == null || teachclassids.Count() < 1) return result;
            const int SPECICAL_WEEK_TYPE = 4;
            // Only the first teach class is used to look up the subsection for the given week.
            PkSubsection sub = CommonDataHelper.GetSubsection(teachclassids.First(), week);
            if (sub != null)
            {
                // For week type 4 the subsection's WEEK_BEGIN is not used; the start is taken as
                // the smallest Week among the term's stored arrangements for all of the given
                // teach classes.
                if (sub.WEEK_TYPE == SPECICAL_WEEK_TYPE)         //单双周
                {
                    List<CourseInfo> listcur = this.daoServiceMiddleCourseGrid.QueryResultByTeachClass(CommonConst.TermId, teachclassids, int.MaxValue, 0, 0, 0);
                    if (listcur != null && listcur.Count > 0)
                    {
                        result = listcur.OrderBy(c => c.Week).First().Week;
                    }
                }
                else
                    result = sub.WEEK_BEGIN;
            }

            return result;
        }

        /// <summary>
        /// 插入时根据开始周修剪selection, 如当前选中的所有课程都是(第二周-第十四周)的课,开始周是第一周.故将第二周修剪掉,否则计算出来的是第三周.
        /// </summary>
        /// <param name="listPending">选中课程集</param>
        /// <param name="startWeek">选中课程集的开始周</param>
        /// <param name="insertWeek">推送课程集的开始周</param>
        /// <returns></returns>
        public static List<CourseInfo> FilterInsertCoursesByWeek(List<CourseInfo> listPending, int startWeek, int insertWeek)
        {
            // Trims the same list it receives and returns that same instance; null or empty input
            // comes back unchanged.
            if (listPending == null || listPending.Count == 0)
                return listPending;
            for (int i = 0; i < listPending.Count; i++)
            {
                //先去掉不需要的周次数
                CourseInfo c = listPending[i];
                // Null entries are neither tested nor removed.
                if (c != null)
                {
                    int Week_Type = c.Week_Type;
                    switch (Week_Type)
                    {
                        // A single-week course survives only for an odd insertWeek; for example,
                        // insertWeek 4 gives 4 % 2 == 0, so the course is removed. A `break` falls
                        // through to the week-range test, while a `continue` after removal skips
                        // it.
                        case EnumWeekType.WeekTypeSingleType:
                            if (insertWeek % 2 == 1) break;
                            listPending.Remove(c);
                            i--;
                            continue;
                        case EnumWeekType.WeekTypeDoubleType:
                            if (insertWeek % 2 == 0) break;
                            listPending.Remove(c);
                            i--;
                            continue;
                        // For this type, parity is measured against startWeek rather than odd or
                        // even: with startWeek 1 and insertWeek 4, 0 != 1, so the course is
                        // dropped. With insertWeek 5 the parities match and the course is kept.
                        case EnumWeekType.WeekTypeStatusSingleDoubleType:
                            if (insertWeek % 2 != startWeek % 2)
                            {
                                listPending.Remove(c);
                                i--;
                                continue;
                            }

                            break;
                    }
                    //修剪掉插入周课程开始结束周之外的课程.
                    if (insertWeek > c.WeekEnd || insertWeek < c.WeekBegin)
                    {
                        listPending.Remove(c);
                        i--;
                    }
                }
            }
            return listPending;
        }

        /// <summary>
        /// Trims currWeekCourses in place and returns it. The parity rules match
        /// FilterInsertCoursesByWeek, but the single/double-alternating type compares destWeek with
        /// each course's own Week instead of a shared start week.
        /// </summary>
        private List<CourseInfo> FilterAdditional(List<CourseInfo> currWeekCourses, List<CourseInfo> termCourses, List<PkSubsection> allSubsections, int destWeek)
        {
            // If either list is null, nothing is filtered and currWeekCourses is returned as is.
            if ((currWeekCourses == null) || (termCourses == null)) return currWeekCourses;

            for (int i = 0; i < currWeekCourses.Count; i++)
            {
                //先去掉不需要的周次数
                CourseInfo c = currWeekCourses[i];
                int Week_Type = c.Week_Type;
                switch (Week_Type)
                {
                    case EnumWeekType.WeekTypeSingleType:
                        if (destWeek % 2 == 1) break;
                        currWeekCourses.Remove(c);
                        i--;
                        continue;
                    case EnumWeekType.WeekTypeDoubleType:
                        if (destWeek % 2 == 0) break;
                        currWeekCourses.Remove(c);
                        i--;
                        continue;
                    case EnumWeekType.WeekTypeStatusSingleDoubleType:
                        //如果开始周为单周，选中课程集的开始周就不需要调整;否则单双周课程要相应偏移一周
                        int startWeek = 0;
                        if (c != null)
                        {
                            startWeek = c.Week;
                        }
                        if (destWeek % 2 != startWeek % 2)
                        {
                            currWeekCourses.Remove(c);
                            i--;
                            continue;
                        }
                        break;
                }
                // The selected object's id is matched by substring against admin class, teacher
                // and classroom id strings of term courses.
                string viewEnumId = CommonConst.SelectedObjectID;
                //根据不同视图判断是否和选中对象有冲突 
                if (c != null)
                {
                    string termId = CommonConst.TermId;
                    List<CourseInfo> listTermCourse = termCourses;
                    if (listTermCourse != null)
                    {
                        int day = c.WeekDay;
                        int knob = c.Section;
                        int timeType = (int)c.TimeType;
                        String strSubsectionId = c.SubSectionId;
                        PkSubsection subsectionItem = CommonDataHelper.GetSubsection(c.TeachClassId, c.Week);
                        int wekoldIndex = destWeek;
                        // Matches term courses in destWeek at the same weekday, section and time
                        // type that involve the selected object through any of those four id
                        // fields.
                        IEnumerable<CourseInfo> teachdayLst = listTermCourse.Where(t =>
                        {
                            if ((t.Week == wekoldIndex && t.WeekDay == day && t.Section == knob && (int)t.TimeType == timeType))
                            {
                                return ((!string.IsNullOrEmpty(t.AdminClassId) && t.AdminClassId.Contains(viewEnumId)) ||
                                (!string.IsNullOrEmpty(t.MajorTeacherIds) && t.MajorTeacherIds.Contains(viewEnumId)) ||
                                (!string.IsNullOrEmpty(t.AdjuvantTeacherIds) && t.AdjuvantTeacherIds.Contains(viewEnumId)) ||
                                (!string.IsNullOrEmpty(t.ClassRoomIds) && t.ClassRoomIds.Contains(viewEnumId)));
                            }
                            return false;
                        });

                        List<CourseInfo> needDelete = teachdayLst.ToList();
                        // A single match is enough to drop the candidate from currWeekCourses.
                        if (needDelete != null && needDelete.Count > 0)
                        {
                            currWeekCourses.RemoveAt(i);
                            i--;
                            continue;
                        }
                        else
                        {
                            needDelete.Clear();
                        }

                    }
                }
            }
            return currWeekCourses;
        }

        /// <summary>
        /// Returns true when course or subsection is null. Otherwise it counts term courses with
        /// this subsection id in weekIndex and returns true only if WEEK_HOUR parses as an integer
        /// above that count. For example, WEEK_HOUR "4" with 3 courses gives true, and with 4
        /// courses gives false.
        /// </summary>
        private static bool MeetMaxCourseCount(CourseInfo course, PkSubsection subsectionItem, List<CourseInfo> listTermCourse, int weekIndex)
        {
            bool result = false;
            if (course == null || subsectionItem == null)
            {
                result = true;
                return result;
            }
            String strSubsectionId = subsectionItem.ID;

            int desCntTmp = 0;
            // A WEEK_HOUR that does not parse as an integer leaves result false.
            bool isInt = int.TryParse(subsectionItem.WEEK_HOUR, out desCntTmp);
            List<CourseInfo> selectedCnt = listTermCourse.Where(c => c.SubSectionId == strSubsectionId && c.Week == weekIndex).ToList();
            if (isInt)
            {
                int allDesAfterInsertTime = 0;
                allDesAfterInsertTime = selectedCnt == null ? 0 : selectedCnt.Count;
                if (allDesAfterInsertTime < desCntTmp)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// 搜索某个课程存在冲突的原因
        /// </summary>
        /// <param name="allitems">需要检测的集合</param>
        /// <param name="objectId">高亮对象id</param>
        /// <param name="choooseCourses">选中集合</param>
        /// <param name="isAllTerm">是否全学期冲突检测</param>
        /// <returns></returns>
        public IEnumerable<ReasonInfo> SearchInvalid(IEnumerable<CourseInfo> allitems, string objectId, List<CourseInfo> choooseCourses = null
             , bool isAllTerm = false)
        {
            List<ReasonInfo> listReasons = new List<ReasonInfo>();

            List<CourseInfo> coursesToCheck = new List<CourseInfo>();
            //过滤已取消排课和开课单位不存在的，不进行检测
            foreach (CourseInfo c in allitems)
            {
                // Only courses with a SubSectionId and a TeachClassId that is a key in
                // CommonConst.DomainDic are checked.
                if (!string.IsNullOrEmpty(c.SubSectionId) && !string.IsNullOrEmpty(c.TeachClassId) && CommonConst.DomainDic.ContainsKey(c.TeachClassId))
                {
                    coursesToCheck.Add(c);
                }
            }

            // For a single-week check, stored results from every other week are added, and the
            // selected week is represented by the incoming items. These stored courses skip the
            // domain filter above.
            if (!isAllTerm)
            {
                //取数据库原先的成果
                if (choooseCourses == null)
                {
                    // When no chosen courses are passed in, the stored results are loaded from the
                    // data layer.
                    choooseCourses = this.daoServiceMiddleCourseGrid.GetChooseResult();
                }
                choooseCourses = choooseCourses.Where(n => n.Week != CommonConst.SelectWeek).ToList();
                coursesToCheck.AddRange(choooseCourses);
            }

            // All gathered courses are checked together in one call.
            listReasons = this.sic.SearchInvalidReasons(coursesToCheck, false).ToList();

            return listReasons;
        }

        /// <summary>
        /// 移除对应维度下的周内排课成果
        /// </summary>
        /// <param name="dropItem"></param>
        /// <param name="lists"></param>
        /// <returns></returns>
        private void RemoveSameDimensionArrangesForConflicts(CourseItemEntity dropItem, List<ScheduleResult> lists, ViewLevelEnum view, string objectId)
        {
            // Arrangements of the viewed object are matched by substring on the id strings. The
            // teach-class view and other levels leave findResult empty, so only an empty-GroupNo
            // pass runs on lists.
            List<ScheduleResult> findResult = new List<ScheduleResult>();
            if (view == ViewLevelEnum.班级)
            {
                findResult = lists.Where(c => !string.IsNullOrEmpty(c.adminClassIdStr) && c.adminClassIdStr.Contains(objectId)).ToList();
            }
            else if (view == ViewLevelEnum.教室)
            {
                findResult = lists.Where(c => !string.IsNullOrEmpty(c.classRoomIdStr) && c.classRoomIdStr.Contains(objectId)).ToList();
            }
            else if (view == ViewLevelEnum.教师)
            {
                findResult = lists.Where(c => (!string.IsNullOrEmpty(c.majorTeaIdStr) && c.majorTeaIdStr.Contains(objectId))
                    || (!string.IsNullOrEmpty(c.adjuvantTeaIdStr) && c.adjuvantTeaIdStr.Contains(objectId))).ToList();
            }
            // The first of the object's arrangements that sits in the drop slot is taken out of
            // findResult, so it is not removed from lists in the next loop.
            if (dropItem != null)
            {
                int sDay = dropItem.WeekDay;
                int sKnob = dropItem.Section;
                int sTimeType = (int)dropItem.TimeType;
                ScheduleResult sRes = null;
                if (findResult != null)
                {
                    sRes = findResult.FirstOrDefault(c => c.day == sDay && c.knob == sKnob && c.timeType == sTimeType);
                }
                if (sRes != null)
                {
                    findResult.Remove(sRes);
                }
            }
            // Removes every other arrangement of the viewed object from lists and records their
            // non-empty group numbers.
            List<string> allGrouoNos = new List<string>();
            for (int i = 0; i < findResult.Count; i++)
            {
                var item = findResult[i];
                if (item != null)
                {
                    string groupNo = item.GroupNo;
                    if (!string.IsNullOrEmpty(groupNo))
                    {
                        allGrouoNos.Add(groupNo);
                    }
                    lists.Remove(item);
                }
            }
            // Second pass: any remaining entry in lists whose GroupNo was recorded is removed as
            // well. This can include the drop-slot entry spared above if it shares a group with a
            // removed arrangement.
            if (lists != null)
            {
                for (int i = 0; i < lists.Count; i++)
                {
                    var item = lists[i];
                    string groupNo = item.GroupNo;
                    if (allGrouoNos.Contains(groupNo))
                    {
                        lists.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Works like the single-item overload but spares two of the viewed object's arrangements,
        /// one in the drop slot and one in the drag slot, and both are looked up only when dropItem
        /// is not null.
        /// </summary>
        private void RemoveSameDimensionArrangesForConflicts(CourseItemEntity dragItem, CourseItemEntity dropItem, List<ScheduleResult> lists, ViewLevelEnum view, string objectId)
        {
            List<ScheduleResult> findResult = new List<ScheduleResult>();
            if (view == ViewLevelEnum.班级)
            {
                findResult = lists.Where(c => c.adminClassIdStr.Contains(objectId)).ToList();
            }
            else if (view == ViewLevelEnum.教室)
            {
                findResult = lists.Where(c => c.classRoomIdStr.Contains(objectId)).ToList();
            }
            else if (view == ViewLevelEnum.教师)
            {
                findResult = lists.Where(c => (!string.IsNullOrEmpty(c.majorTeaIdStr) && c.majorTeaIdStr.Contains(objectId))
                    || (!string.IsNullOrEmpty(c.adjuvantTeaIdStr) && c.adjuvantTeaIdStr.Contains(objectId))).ToList();
            }

            if (dropItem != null)
            {
                int sDay = dropItem.WeekDay;
                int sKnob = dropItem.Section;
                int sTimeType = (int)dropItem.TimeType;
                ScheduleResult sRes = null;
                // Each slot spares at most one arrangement, the first one found there.
                sRes = findResult.FirstOrDefault(c => c.day == sDay && c.knob == sKnob && c.timeType == sTimeType);
                if (sRes != null)
                {
                    findResult.Remove(sRes);
                }
                int dDay = dragItem.WeekDay;
                int dKnob = dragItem.Section;
                int dTimeType = (int)dragItem.TimeType;
                ScheduleResult dRes = null;
                dRes = findResult.FirstOrDefault(c => c.day == dDay && c.knob == dKnob && c.timeType == dTimeType);
                if (dRes != null)
                {
                    findResult.Remove(dRes);
                }
            }
            // Same two-pass removal as the other overload: first the object's remaining
            // arrangements, then everything in lists that shares one of their group numbers.
            List<string> allGrouoNos = new List<string>();
            for (int i = 0; i < findResult.Count; i++)
            {
                var item = findResult[i];
                if (item != null)
                {
                    string groupNo = item.GroupNo;
                    if (!string.IsNullOrEmpty(groupNo))
                    {
                        allGrouoNos.Add(groupNo);
                    }
                    lists.Remove(item);
                }
            }
            if (lists != null)
            {
                for (int i = 0; i < lists.Count; i++)
                {
                    var item = lists[i];
                    string groupNo = item.GroupNo;
                    if (allGrouoNos.Contains(groupNo))
                    {
                        lists.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// 生成周历禁用
        /// </summary>
        /// <returns></returns>
        private List<PkTeachWeekClandarBan> ConvertSysbansToPkTeachweekCalendarBans()
        {
            List<PkTeachWeekClandarBan> listRes = new List<PkTeachWeekClandarBan>();
            // When the system ban list is null, an empty list is returned.
            List<SysWeekCalendarBan> arrBan = CommonDataHelper.WeekCalendarBans;
            if (arrBan != null)
            {
                int i = 1;
                foreach (SysWeekCalendarBan item in arrBan)
                {
                    // Day, time type, section and ban type are copied over, with the enum values
                    // cast to int.
                    PkTeachWeekClandarBan existBan = new PkTeachWeekClandarBan();
                    existBan.ID = i.ToString();
                    existBan.DAY = item.WeekDay;
                    existBan.TIME_TYPE = (int)item.TimeType;
                    existBan.KNOB = item.Section;
                    existBan.BAN_TYPE = (int)item.BanType;
                    listRes.Add(existBan);
                }
            }
            return listRes;
        }
    }
}
