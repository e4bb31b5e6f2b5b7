/*
 * Reserves, locks and clears the timetable cells of one weekday, time period and section, or whole
 * weeks, for a class, room or other dimension object chosen by a view level. Each method fetches
 * rows from daoServiceMiddleCourseGrid or GlobalModule and narrows them with
 * FilterRowsByTCDimensionId2. It then either queues changes on daoMiddleTool, followed by
 * EndCopyArrangesOneWeek(null), or deletes rows by ScheduleResultId. The range of weeks starts at
 * CommonConst.SelectWeek or at the clicked course's week, and runs for one week or up to a later
 * end week when auto copy is on. The CourseItemEntity overload of CleanCourse passes state to the
 * CourseInfo overload through the isValid and actionStopWhenInvalid fields, and resets both after
 * the call.
 */
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.IServices;
using System.Xml.XPath;
using RenbeZo.ServiceClient;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using static RenbeZo.Global.GlobalModule;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {
        #region 固定节次预定给其他人


        /// <summary>
        /// 节次预定(v1.2)
        /// </summary>
        /// <param name="entiy">节次</param>
        /// <param name="islock"></param>
        /// <param name="objectId">行政班id/班级id/科目id</param>
        /// <param name="viewLevel">维度类型</param>
        /// <returns></returns>
        public bool PreLockSection(CourseItemEntity entiy, bool islock, string objectId, ViewLevelEnum viewLevel, out string insertId)
        {
            // isOk becomes true only when a reservation is inserted for CommonConst.SelectWeek, or
            // when releasing and at least one existing reservation was found; insertId returns the
            // id of the selected week's new or existing reservation.
            bool isOk = false;
            insertId = "";
            string dbFieldName = "";
            // The column name is passed to InsertPreLockCourse; a view level other than class,
            // room or subject yields an empty name.
            dbFieldName = GetRelatedDbField(viewLevel);

            // One query fetches the cell's rows for every week of the term; the loop below picks
            // each week's rows from this list instead of querying once per week.
            var listAllWeeksCourse = daoServiceMiddleCourseGrid.QueryResultTermByLattic(CommonConst.TermId, entiy.WeekDay, (int)entiy.TimeType, entiy.Section, CommonConst.IsAutoCopy);
            // Without auto copy only the selected week is handled; with it the range runs to
            // CommonConst.TotalWeek, e.g. selected week 4 of 18 covers weeks 4 through 18.
            int weekEnd = CommonConst.SelectWeek;
            if (CommonConst.IsAutoCopy)
            {
                weekEnd = CommonConst.TotalWeek;
            }
            int weekBegin = CommonConst.SelectWeek;

            // Collects existing reservations across all weeks; they are deleted only after the
            // loop and only when releasing.
            List<CourseInfo> deleteIds = new List<CourseInfo>();


            for (int weekIndex = weekBegin; weekIndex <= weekEnd; weekIndex++)
            {
                // The forbid checks run only when reserving; releasing goes straight to the scan
                // of existing rows.
                if (islock)
                {
                    // A probe row describing this week's cell, passed only to the two forbid
                    // checks below.
                    CourseInfo cinfo = new CourseInfo();
                    cinfo.AdminClassId = objectId;
                    cinfo.Week = weekIndex;
                    cinfo.WeekDay = entiy.WeekDay;
                    cinfo.Section = entiy.Section;
                    cinfo.TimeType = entiy.TimeType;
                    cinfo.ClassRoomIds = "";

                    if (viewLevel == ViewLevelEnum.v1_班级)
                    {
                        #region 该周，行政班上课禁排否
                        // At class level, a week in which the admin class is forbidden is skipped
                        // with continue, so no reservation is inserted for that week but later
                        // weeks are still tried.
                        var studyWeeks = sc.IsForbidAdminclass(CommonConst.TermId, weekIndex, cinfo);

                        if (studyWeeks.Count > 0)
                        {
                            Log.SaveAs(this.GetType(), viewLevel+",因教学活动周，预定,跳过周次，week=" + weekIndex+",levelId="+objectId);
                            continue;
                        }
                        #endregion
                    }


                    #region 该周，周课禁排日否
                    // The same happens for a week barred by a weekly-course rule; this check
                    // applies at every view level.
                    var weeklyConflicts = ServiceConflicts.IsForbidWeekCourse(weekIndex, new List<CourseInfo>() { cinfo });
                    if (weeklyConflicts.Count() > 0)
                    {
                        Log.SaveAs(this.GetType(), viewLevel + ",因周课，预定,跳过周次，week=" + weekIndex + ",levelId=" + objectId);
                        continue;
                    }
                    #endregion
                }
                var allCells = listAllWeeksCourse.Where(D => D.Week == weekIndex);
                bool hasInthisWeek = false;
                if (allCells != null &&allCells.Count() > 0)
                { 

                    #region 过滤查询维度
                    // Narrows the week's rows to those belonging to objectId at the given view
                    // level.
                    List<CourseInfo> listSearched = FilterRowsByTCDimensionId2(allCells.ToList(), viewLevel, objectId, true);
                    #endregion 过滤查询维度

                    if (listSearched != null && listSearched.Count > 0)
                    {
                
                        #region 有课节次
                        // A real, non-adjusted course in the cell ends the whole loop with break,
                        // not just this week: selecting week 4 with a course in week 7 reserves
                        // weeks 4 to 6 only. When the course sits in the selected week itself,
                        // nothing is inserted and isOk stays false.
                        var conflictData = listSearched.Where(c => !string.IsNullOrEmpty(c.TeachClassId) && c.isAdjust != 1);
                        if (conflictData != null && conflictData.Count() > 0)
                        {
                            hasInthisWeek = true;
                            Log.SaveAs(this.GetType(), viewLevel + ",因有课，预定,停止周次，week=" + weekIndex + ",levelId=" + objectId);
                            break;
                        }
                        #endregion
                
                        #region 无课节次
                        {
                            // Existing reservations are rows with no course, made by the current
                            // user and not adjusted data; only these are collected for release,
                            // at every level that offers a reservation.
                            var conflictDataNoCourse = listSearched.Where(c => string.IsNullOrEmpty(c.TeachClassId) && CommonConst.UserId == c.ScheduleUserId && c.isAdjust != 1);

                            // Setting hasInthisWeek keeps a second reservation from being inserted
                            // for a week that already has one; when reserving, the selected week's
                            // existing id is still returned through insertId while isOk stays
                            // false.
                            if (conflictDataNoCourse != null && conflictDataNoCourse.Count() > 0)
                            {
                                deleteIds.AddRange(conflictDataNoCourse);

                                hasInthisWeek = true;
                                if (weekIndex == CommonConst.SelectWeek)
                                {
                                    insertId = conflictDataNoCourse.FirstOrDefault().ScheduleResultId;
                                }
                            }
                        }

                        #endregion 无课节次
                    }

                }

                // Inserts for each week that passed the checks and had no course or reservation;
                // only the selected week's insert sets insertId and isOk.
                if (islock && hasInthisWeek == false)
                { 
                    string insert = daoMiddleTool.InsertPreLockCourse(weekIndex, entiy.WeekDay, entiy.Section, (int)entiy.TimeType, true, dbFieldName, objectId);
                    if (weekIndex == CommonConst.SelectWeek)
                    {
                        insertId = insert;
                        isOk = true;
                    }
                }
            }
            
            // Releasing deletes all reservations gathered over the week range in one call. isOk is
            // set to true even when the deletion reports failure; the failure is only logged.
            if (!islock && deleteIds.Count > 0)
            {
                List<string> delScheduleResultIds = deleteIds.Select(c => c.ScheduleResultId).ToList();

                bool isSuccess = false;
                isSuccess = DeleteCourseByLits(delScheduleResultIds, true, false);
                if (!isSuccess)
                {
                    Log.SaveAs(this.GetType(), "错误》》》取消预定失败。行1748");
                }

                isOk = true;
            }


            // The logged lockCount is read from daoMiddleTool.GetCopySQL() before
            // EndCopyArrangesOneWeek(null), which runs once after all weeks in both the reserving
            // and the releasing paths.
            Log.SaveAs(this.GetType(), "#1741#预定节次#，week=" + entiy.WeekDay + "-" + entiy.Section + "-" + entiy.TimeType + ",lockCount=" + daoMiddleTool.GetCopySQL().Count + ",  isLock=" + islock + ",viewLevel=" + viewLevel + ",objectId=" + objectId + ",isOK?" + isOk);
            daoMiddleTool.EndCopyArrangesOneWeek(null);
          
            return isOk;
        }

        #endregion 固定节次预定给其他人

        #region 双击锁定节次
        /// <summary>
        /// 双击锁定课程，实际上就是发布课程 (V1.2 版本使用)
        /// </summary>
        /// <param name="entiy"></param>
        /// <param name="islock"></param>
        /// <param name="objectId">班级ID/科目ID/教室ID</param>
        /// <param name="viewLevel">锁定维度（班级，科目，教室)</param>
        /// <returns>true false</returns>
        public bool LockSeciton(CourseItemEntity entiy, bool islock, string objectId, ViewLevelEnum viewLevel)
        {

            // The first course of the clicked cell drives the whole method: its TeachClassIds
            // decide which rows get locked, and its TeachClassId picks the subsection end week.
            var nowcourse = entiy.Courses.FirstOrDefault();
            bool isOk = false;
            string dbFieldName = GetRelatedDbField(viewLevel);

            var listAllWeeksCourse = daoServiceMiddleCourseGrid.QueryResultTermByLattic(CommonConst.TermId, entiy.WeekDay, (int)entiy.TimeType, entiy.Section, CommonConst.IsAutoCopy);
            int weekEnd = CommonConst.SelectWeek;
            // For auto copy or adjusted data, the range ends at the subsection's WEEK_END for the
            // selected week, with CommonConst.TotalWeek as the fallback when none is found; e.g.
            // selected week 3 with a subsection ending in week 10 covers weeks 3 to 10.
            if (CommonConst.IsAutoCopy || entiy.isAdjust == 1)
            {
                var subsection = CommonDataHelper.GetSubsection(nowcourse.TeachClassId, CommonConst.SelectWeek);
                if (subsection != null)
                {
                    weekEnd = subsection.WEEK_END;
                }
                else
                {
                    weekEnd = CommonConst.TotalWeek;
                }
            }
            int weekBegin = CommonConst.SelectWeek;



            var teachclassIds = nowcourse.TeachClassIds;
            for (int weekIndex = weekBegin; weekIndex <= weekEnd; weekIndex++)
            {
                var allCells = listAllWeeksCourse.Where(D => D.Week == weekIndex);

                if (allCells != null && allCells.Count() > 0)
                {
                    #region 过滤查询维度
                    var courseRows = FilterRowsByTCDimensionId2(allCells.ToList(), viewLevel, objectId, true);
                    // Keeps only rows whose adjusted flag matches the clicked cell, so locking
                    // adjusted data leaves regular rows untouched, and the other way round.
                    courseRows = courseRows.Where(M => M.isAdjust == entiy.isAdjust).ToList();
                    #endregion

                    if (courseRows != null && courseRows.Count > 0)
                    {
                        var conflictData = courseRows.Where(c => !string.IsNullOrEmpty(c.TeachClassId));
                        if (conflictData != null && conflictData.Count() > 0)
                        {
                            foreach (var item in conflictData)
                            {
                                // Only rows of the clicked course's teaching classes are updated;
                                // other courses sharing the cell for this object keep their lock
                                // state.
                                if (teachclassIds.Contains(item.TeachClassId))
                                {
                                    daoMiddleTool.UpdateLockCourse(item.ScheduleResultId, islock);
                                }
                            }
                        }
                        else
                        {
                            // Weeks whose filtered rows hold no course, or no rows at all, are
                            // logged and skipped rather than failing the call; weeks with no rows
                            // before filtering are skipped without a log entry.
                            Log.SaveAs(this.GetType(), "因课表数据不一致#1798#，锁定，跳过周次,week=" + weekIndex);
                        }
                    }
                    else
                    {
                        Log.SaveAs(this.GetType(), "因课表数据不一致#1803#，锁定，跳过周次,week=" + weekIndex);
                    }
                }
            }

            Log.SaveAs(this.GetType(), "#1816#锁定节次#，week=" + nowcourse.WeekDay + "-" + nowcourse.Section + "-" + nowcourse.TimeType + ",lockCount=" + daoMiddleTool.GetCopySQL().Count + ",  isLock=" + islock + ",viewLevel=" + viewLevel + ",objectId=" + objectId);
            // Success means GetCopySQL() holds at least one entry when checked, and the check
            // comes before EndCopyArrangesOneWeek(null); a cell with no matching rows in any week
            // returns false.
            if (daoMiddleTool.GetCopySQL().Count > 0)
            {
                isOk = true;
            }
            daoMiddleTool.EndCopyArrangesOneWeek(null);
            return isOk;
        }
        #endregion

        #region 锁定（所有周，当前周课表）V1.2版本


        /// <summary>
        /// 锁定当前的周课表(v1.2)
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <param name="week">周次</param>
        /// <param name="objectId">(班级ID/科目ID/教室ID)</param>
        /// <param name="isLock"></param>
        public bool LockWeekly(string termId, int week, string objectId, bool isLock, string loginUserId, ViewLevelEnum viewLevel)
        {
            // Takes the week's main grid rows from GlobalModule.QueryMainGridAfterWeek, keeps the
            // object's rows that hold a course, and sets their lock flag to isLock; empty cells
            // and reservations are not touched.
            bool isSuccess = false;
            try
            {
                List<CourseInfo> listrows = GlobalModule.QueryMainGridAfterWeek(week, false, hasGroupNo: true);
                List<CourseInfo> courseRows = FilterRowsByTCDimensionId2(listrows, viewLevel, objectId, true);

                var allRows = courseRows.Where(D => !string.IsNullOrEmpty(D.TeachClassId)).ToList();

                foreach (CourseInfo ci in allRows)
                {
                    daoMiddleTool.UpdateLockCourse(ci.ScheduleResultId, isLock);
                }
                Log.SaveAs(this.GetType(), "#1843#按维度锁定当前周课表#，week=" + week + ",lockCount=" + daoMiddleTool.GetCopySQL().Count + ",  isLock=" + isLock + ",viewLevel=" + viewLevel + ",objectId=" + objectId);
                daoMiddleTool.EndCopyArrangesOneWeek(null);
                // Returns true once the updates are queued and the batch is ended; any exception
                // is rethrown, so the method never returns false.
                isSuccess = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }

        /// <summary>
        /// 锁定所有周的课表(v1.2)
        /// </summary>
        /// <param name="termId">学期ID</param>
        /// <param name="curWeek">周次</param>
        public bool LockAllWeekly(string termId, string objectId, bool isLock, string loginUserId, ViewLevelEnum viewLevel, int curWeek)
        {
            // Works like LockWeekly, but calls QueryMainGridAfterWeek from curWeek with true as
            // its second argument, has no try block, and returns true whenever it returns.
            bool isSuccess = false;

            List<CourseInfo> listrows = GlobalModule.QueryMainGridAfterWeek(curWeek, true, hasGroupNo: true);
            List<CourseInfo> courseRows = FilterRowsByTCDimensionId2(listrows, viewLevel, objectId, true);
            var allRows = courseRows.Where(D => !string.IsNullOrEmpty(D.TeachClassId)).ToList();


            foreach (CourseInfo ci in allRows)
            {
                daoMiddleTool.UpdateLockCourse(ci.ScheduleResultId, isLock);
            }
            Log.SaveAs(this.GetType(), "#1911#按维度锁定所有周课表#，curWeek=" + curWeek + ",lockCount=" + daoMiddleTool.GetCopySQL().Count + ",  isLock=" + isLock + ",viewLevel=" + viewLevel + ",objectId=" + objectId);
            daoMiddleTool.EndCopyArrangesOneWeek(null);
            isSuccess = true;
            return isSuccess;
        }
        #endregion


        #region 获取维度关联字段
        private string GetRelatedDbField(ViewLevelEnum viewLevel)
        {
            // Class, room and subject each map to their own column; any other level gives an empty
            // string.
            string dbFieldName = "";
            if (viewLevel == ViewLevelEnum.v1_班级)
            {
                dbFieldName = "TEACHING_ADMIN_CLASS_ID_STR";
            }
            else if (viewLevel == ViewLevelEnum.v4_教室)
            {
                dbFieldName = "CLASS_ROOM_ID_STR";
            }
            else if (viewLevel == ViewLevelEnum.v2_科目)
            {
                dbFieldName = "MAJOR_TEA_ID_STR";
            }
            return dbFieldName;
        }
        #endregion 获取维度关联字段

        #region 节次清除
        /// <summary>
        /// 清除（删除）选中的节次【学校后台管理专用】
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="ciItem"></param>
        /// <param name="isAutoCopy"></param>
        public bool CleanCourse(string termId, CourseInfo ciItem, bool isAutoCopy)
        {
            // A null course returns false at once, which is what the CourseItemEntity overload
            // gets when no head course matched.
            bool isSuccess = false;
            if (ciItem == null)
            {
                return isSuccess;
            }

            // Each ScheduleResultId is formatted into this statement; listRows holds the
            // statements to run, and sqlList holds the bare ids for the operation record.
            string sqlDel = "delete from pk_schedule_results_client where id = '{0}'";
            List<string> listRows = new List<string>();//记录每一行的课程ID
            List<string> sqlList = new List<string>();

            int currentWeek = ciItem.Week;

            //最初行的周课程ID
            int day = ciItem.WeekDay;//周几
            int timeType = (int)(ciItem.TimeType);//时段
            int knob = ciItem.Section;//节次

            // Fetches the cell's rows over the term, then keeps only rows whose teaching class is
            // in CommonConst.AdminDomainTeachClassId and that belong to the currently selected
            // view level and object.
            var allRows = daoServiceMiddleCourseGrid.QueryResultTermByLattic(termId, day, timeType, knob, CommonConst.AdminDomainTeachClassId);
            allRows = allRows.Where(c => !string.IsNullOrEmpty(c.TeachClassId) && CommonConst.AdminDomainTeachClassId.Contains(c.TeachClassId)).ToList();
            allRows = FilterRowsByTCDimensionId2(allRows, (ViewLevelEnum)CommonConst.ViewLevel, CommonConst.SelectedObjectID, false);

            int weekBegin=ciItem.Week;
            int weekEnd=ciItem.WeekEnd;

            // With CouserInfos present, the group number decides which rows belong together;
            // otherwise rows must match the clicked teaching class.
            List<string> teamTeachClassIds = new List<string>() { ciItem.TeachClassId };
            string groupNo = "";
            if (ciItem.CouserInfos != null)
            {
                teamTeachClassIds = ciItem.CouserInfos.Select(c => c.TeachClassId).ToList();
                groupNo = ciItem.GroupNo;
            }
       


            if (allRows != null)
            {
                List<CourseInfo> listCourses = new List<CourseInfo>();
                // Rows start at the clicked row's week and weekEnd is not applied, so clicking
                // week 5 with rows in weeks 3 to 10 considers weeks 5 to 10.
                listCourses = allRows.Where(c => c.Week >= weekBegin && c.WeekDay == day && c.Section == knob && (int)c.TimeType == timeType).ToList();
                // isValid is an instance field set by the CourseItemEntity overload; when it is
                // false, the rows are not narrowed by adjusted flag or group, and the callback
                // receives the full list.
                if (isValid)
                {
                    if (listCourses != null)
                    {
                        // Items are removed from the list being indexed, so i is stepped back
                        // after each RemoveAt to recheck the element that moved into position i.
                        for (int i = 0; i < listCourses.Count; i++)
                        {
                            var item = listCourses[i];
                            if (item.isAdjust != ciItem.isAdjust)
                            {
                                listCourses.RemoveAt(i);
                                i--;
                                continue;
                            }

                            if (!string.IsNullOrEmpty(groupNo))
                            {
                                if (item.GroupNo != groupNo)
                                {
                                    listCourses.RemoveAt(i);
                                    i--;
                                }
                            }
                            else
                            {
                                // Without a group number, rows are compared with the first entry
                                // of teamTeachClassIds, which is ciItem.TeachClassId or, when
                                // CouserInfos is set, the first co-course's class.
                                if (item.TeachClassId != teamTeachClassIds[0])
                                {
                                    listCourses.RemoveAt(i);
                                    i--;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (actionStopWhenInvalid != null)
                    {
                        actionStopWhenInvalid(listCourses);
                    }
                }


                // Without auto copy only the clicked row's own week is kept; e.g. from weeks 5 to
                // 10 just week 5 remains.
                if (!isAutoCopy)
                {
                    listCourses = listCourses.Where(n => n.Week == currentWeek).ToList();
                }



                if (listCourses != null)
                {
                    foreach (var item in listCourses)
                    {
                        var teachclassId = item.ScheduleResultId;


                        // Only rows with LockType 1 are deleted; rows with any other lock type
                        // stay in place.
                        if (item.LockType == 1)
                        {
                            string res = string.Format(sqlDel, teachclassId);
                            listRows.Add(res);
                            sqlList.Add(teachclassId);
                        }

                    }
                }
                listCourses.Clear();
                // The delete statements run first, then the same ids are recorded with the
                // operation type 旧版清除副课, so the record lists exactly the rows deleted.
                GlobalModule.ExecuteArrayCourseByLits(listRows);

                daoScheduleOperate.CommitScheduleOperate(sqlList, ScheduleResultOperateType.旧版清除副课);
                Log.SaveAs(this.GetType(), "#2098#清除节次#，day=" + day + "-" + knob + "-" + timeType + ",isAutoCopy=" + isAutoCopy + ",delCount=" + sqlList.Count);
            }
            allRows.Clear();
            listRows.Clear();
            // Returns true whenever ciItem is not null, even if no row matched.
            isSuccess = true;
            return isSuccess;
        }


        public bool CleanCourse(string termId, CourseItemEntity cie, bool isAutoCopy)
        {
            bool isSuccess = false;


            // isValid must be set before the inner call, which reads it; it is reset to true
            // afterwards so later calls start from a valid course.
            isValid = true;//默认有效课
            if (cie.IsInvalid)
            {
                isValid = false;
            }


            //找到头部课程
            CourseInfo headCourse = new CourseInfo();
            // If no course in the cell matches the adjusted flag and the admin domain, headCourse
            // is null and the inner call returns false.
            if (cie.IsCleanLoginUser)
            {
                //【班级巡课】找到教室/班级/教师 Id中拥有当前用户的课程（班级在最上层【非调课】）
                headCourse = cie.Courses.FirstOrDefault(M => M.isAdjust == 0 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId));
            }
            else
            {
                //【行政班级】找到教室/班级/教师 Id中拥有当前用户的课程(班级在最上层)(调课数据)
                headCourse = cie.Courses.FirstOrDefault(M => M.isAdjust == 1 && CommonConst.AdminDomainTeachClassId.Contains(M.TeachClassId));
                isAutoCopy = false;//调课数据不允许撤所有周，只允许撤一周
            }
            // Stays 0 when no course in the cell matches the adjusted flag and the admin domain.
            int startWeek = headCourse != null ? headCourse.Week : 0;


            if (!isValid)
            {
                // The callback is installed only for invalid courses and is invoked by the inner
                // overload in place of its adjusted-flag and group filtering.
                actionStopWhenInvalid = (list) => {
                    List<CourseInfo> allInvalidWeeksInChild = list.Where(c => c.TeachingWeek == 0 || c.TeachingWeek == -1).ToList();
                    if (allInvalidWeeksInChild != null && allInvalidWeeksInChild.Count > 0)
                    {
                    }
                };
            }

            // The CourseInfo overload reads both fields during this call, so they are set before
            // it and cleared only after it returns.
            isSuccess = CleanCourse(termId, headCourse, isAutoCopy);

            // Clearing the callback and restoring isValid keep this call's state from reaching
            // later cleans on the same service instance.
            if (actionStopWhenInvalid != null)
            {
                actionStopWhenInvalid = null;
            }


            isValid = true;//恢复默认课程状态



            // The logged isAutoCopy is the value after the adjusted-data branch may have forced it
            // to false.
            Log.SaveAs(this.GetType(), "#2171#清除节次#，day=" + cie.WeekDay + "-" + cie.Section + "-" + cie.TimeType + ",isAutoCopy=" + isAutoCopy);
            return isSuccess;
        }
        #endregion

        #region 一周
        /// <summary>
        /// 清除当前周课程
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public bool CleanWeekly(string termId, int week, string objectId, ViewLevelEnum viewLevel, string userId)
        {
            // Deletes, in one call, every row of the given week that belongs to the object and
            // whose LockType is not 2; returns true when there is nothing to delete, and otherwise
            // the delete result.
            bool isSuccess = false;
            List<string> teachClassId = new List<string>();
            List<string> scheduleIdStr = new List<string>();

            var allData = daoServiceMiddleCourseGrid.QueryMainGridKnobsOneWeek(termId, new int[] { week }, null);
            var newAllData = FilterRowsByTCDimensionId2(allData.ToList(), viewLevel, objectId, true);
            // An empty result after filtering counts as success, so callers get true without a
            // delete call.
            if (newAllData.Count < 1)
            {
                return true;
            }

            newAllData = newAllData.Where(c => c.LockType != 2).ToList();
            if (newAllData.Count() < 1)
            {
                return true;
            }

            // The whole week's rows go into one delete call; a failure is logged and returned as
            // false.
            scheduleIdStr = newAllData.Select(c => c.ScheduleResultId).ToList();
            bool isDel = false;
            isDel = GlobalModule.DeleteCourseByLits(scheduleIdStr);
            if(!isDel)
            {
                Log.SaveAs(this.GetType(), "错误》》》清除指定周数据出现，删除失败。行：2231");
            }
            Log.SaveAs(this.GetType(), "#2209#清除当前周的课表#，count=" + scheduleIdStr.Count);
            isSuccess = isDel;

            return isSuccess;
        }

        /// <summary>
        /// 清除所有周
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="curWeek"></param>
        /// <returns></returns>
        public bool CleanAllWeekly(string termId, string objectId, ViewLevelEnum viewLevel, string userId, int curWeek = 0)
        {
            bool isSuccess = false;
            List<string> teachClassId = new List<string>();
            List<string> scheduleIdStr = new List<string>();

            // The term grid is fetched for the admin domain's teaching classes; rows without a
            // ScheduleResultId are only logged, not removed.
            var allGridData = daoServiceMiddleCourseGrid.QueryMainGridKnobsTerm(termId, CommonConst.AdminDomainTeachClassId);
            var allGridRows = allGridData.Where(M => string.IsNullOrEmpty(M.ScheduleResultId)).ToList();
            if (allGridRows.Count() > 0)
            {
                Log.SaveAs(this.GetType(),"数据异常！行2327");
            }

            // Week > curWeek is strict: with curWeek 3, weeks 4 onward are cleared and week 3 is
            // kept, and the default 0 covers every week from 1. Rows with LockType 2 are kept.
            var allData = allGridData.Where(c => c.Week > curWeek && c.LockType != 2);
            var newAllData = FilterRowsByTCDimensionId2(allData.ToList(), viewLevel, objectId, true);
            if (newAllData.Count < 1)
            {
                return true;
            }
            newAllData = newAllData.Where(c => c.LockType != 2).ToList();

            if (newAllData.Count() < 1)
            {
                return true;
            }

            // All ids go into a single delete call, and its result becomes the method's result.
            scheduleIdStr = newAllData.Select(c => c.ScheduleResultId).ToList();
            Console.WriteLine("清除清除数据长度：" + scheduleIdStr.Count);
            bool isDel = false;
            isDel = GlobalModule.DeleteCourseByLits(scheduleIdStr);
            if (!isDel)
            {
                Log.SaveAs(this.GetType(), "错误》》》清除全部周，删除失败！行：2319");
            }
            Log.SaveAs(this.GetType(), "#2259#清除所有周的课表#，count=" + scheduleIdStr.Count);
            isSuccess = isDel;

            return isSuccess;
        }



        #endregion


    }
}
