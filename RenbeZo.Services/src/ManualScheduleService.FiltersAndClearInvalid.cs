/*
 * Selects schedule rows that belong to one teacher, classroom, admin class or teaching class, and
 * pulls in every row that shares a group number with a matched grouped row. It also deletes
 * scheduled courses that SearchInvalid reports as conflicting, either for one week of a view
 * object or across the rows in the current user's domain. Placing a course from the recycle bin
 * inserts it into the selected week under a lock. With auto-copy on, it also inserts it into later
 * clash-free weeks up to the course's WeekEnd, then deletes the displaced rows in one batch. Much
 * of the input comes from static state in CommonConst, CommonDataHelper and GlobalModule, not from
 * parameters.
 */
using CommonHelper;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.Dao;
using RenbeZo.Global;

namespace RenbeZo.Services
{
    public partial class ManualScheduleService : IManualScheduleService
    {
        #region 辅助方法
        /// <summary>
        /// Returns null, not an empty list, on null or empty input. Keys are joined into one string
        /// and tested with string.Contains, so this match is substring-based. The keys are those of
        /// FilterRowsByTCDimensionId2 (admin-class ids at class level, teaching-class ids at course
        /// level). Any other view leaves the key empty, and then only an empty dimensionId matches.
        /// </summary>
        private List<CourseInfo> FilterRowsByTCDimensionId(List<CourseInfo> dt, ViewLevelEnum viewEnum, string dimensionId)
        {
            if (dt == null || dt.Count == 0)
            {
                return null;
            }
            List<CourseInfo> coures = new List<CourseInfo>();
            List<string> groupIds = new List<string>();
            foreach (CourseInfo row in dt)
            {
                var type = -1;
                type = (int)row.TeachClassType;
                // Each view builds one comma-joined key string. The teacher view joins major and
                // adjuvant teacher ids, so a match on either counts.
                string teacherKeyName = "";
                if (viewEnum == ViewLevelEnum.GV_Teacher)
                {
                    teacherKeyName = row.MajorTeacherIds;
                    teacherKeyName = teacherKeyName + "," + row.AdjuvantTeacherIds;

                }
                else if (viewEnum == ViewLevelEnum.GV_ClassRoom)
                {
                    teacherKeyName = row.ClassRoomIds;
                }
                else if (viewEnum == ViewLevelEnum.GV_Class)
                {
                    teacherKeyName = string.Join(",", row.AdminClassIds);
                }
                else if (viewEnum == ViewLevelEnum.GV_TeachClass)
                {
                    teacherKeyName = string.Join(",", row.TeachClassIds);
                }
                // Because the test is a substring test, dimensionId "12" also matches a key string
                // "112,30".
                if (teacherKeyName.Contains(dimensionId))
                {
                    // Rows of TeachClassType 1 are taken alone. Other matching rows are not added
                    // here; they enter only through their group number in the second pass.
                    if (type == 1)
                    {
                        coures.Add(row);
                    }
                    else
                    {
                        var groupId = row.GroupNo;
                        // Empty group numbers are never collected, so a matching non-type-1 row
                        // without a group number is left out of the result.
                        if (!string.IsNullOrEmpty(groupId))
                        {
                            groupIds.Add(groupId);
                        }
                    }
                }
            }
            groupIds = groupIds.Distinct().ToList();
            // Every row whose GroupNo was collected is added, even if it did not match the
            // dimension itself. Null or empty GroupNo never matches, because none was collected.
            foreach (CourseInfo course in dt)
            {
                var groupId = course.GroupNo;
                if (groupIds.Contains(groupId))
                {
                    coures.Add(course);
                }
            }
            if (groupIds != null)
            {
                groupIds.Clear();
                groupIds = null;
            }
            return coures;
        }

        public static List<CourseInfo> FilterRowsByTCDimensionId2(List<CourseInfo> dt, ViewLevelEnum viewEnum, string dimensionId,bool ismydomaindata=false)
        {
            // Unlike the first filter, empty input gives an empty list rather than null.
            List<CourseInfo> coures = new List<CourseInfo>();
            if (dt == null || dt.Count == 0)
            {
                return coures;
            }
            List<string> groupIds = new List<string>();
            foreach (CourseInfo row in dt)
            {
                var type = (int)row.TeachClassType;
                // For a view other than the four handled, currKeys stays null, nothing matches,
                // and the result is empty.
                IEnumerable<string> currKeys = null;
                if (viewEnum == ViewLevelEnum.GV_Teacher)
                {
                    currKeys = row.TeacherId;
                }
                else if (viewEnum == ViewLevelEnum.GV_ClassRoom)
                {
                    currKeys = row.ClassRoomId;
                }
                else if (viewEnum == ViewLevelEnum.GV_Class)
                {
                    currKeys = row.AdminClassIds;
                }
                else if (viewEnum == ViewLevelEnum.GV_TeachClass)
                {
                    currKeys = row.TeachClassIds;
                }
                //数据权限 通过ismydomaindata来判断 查询的数据包含我负责的周课表数据 还是通用搜索
                if (currKeys != null && currKeys.Contains(dimensionId))
                {
                    if (type == 1)
                    {
                        //如果 ismydomaindata==true 表示查询负责周课表数据 则判断该班级属于我负责
                        //如果 ismydomaindata==false 表示通用搜索 则直接加数据
                        if (ismydomaindata)
                        {
                            //如果该教学班属于我负责的周课表数据--加入数据
                            if (CommonDataHelper.IsInDomain(row.TeachClassId))
                            {
                                coures.Add(row);
                            }
                        }
                        else if(ismydomaindata==false)
                        {
                            coures.Add(row);
                        }
                       
                    }
                    else
                    {
                        //let-2功能改动，临时替换添加此设置
                        if (string.IsNullOrEmpty(row.TeachClassId) && row.LockType == 2)//（教研组或者教师）
                        {
                            coures.Add(row);
                            continue;
                        }
                        var groupId = row.GroupNo;
                        if (!string.IsNullOrEmpty(groupId))
                        {
                            //如果 ismydomaindata==true 表示查询负责周课表数据 则判断该班级属于我负责
                            //如果 ismydomaindata==false 表示通用搜索 则直接加组
                            if (ismydomaindata)
                            {
                                //如果该教学班属于我负责的周课表数据--加入数据
                                if (CommonDataHelper.IsInDomain(row.TeachClassId))
                                {
                                    groupIds.Add(groupId);
                                }
                            }
                            else if (ismydomaindata == false)
                            {
                                groupIds.Add(groupId);
                            }
                            
                        }
                    }
                }
            }

            // Example: rows A and B share group G1, A is taught by T1 and B by T2. Filtering on T1
            // collects G1, so both A and B are returned. The domain check applies only to the row
            // that matched, not to the group members added here.
            groupIds = groupIds.Distinct().ToList();
            foreach (CourseInfo course in dt)
            {
                var groupId = course.GroupNo;
                if (groupIds.Contains(groupId))
                {
                    coures.Add(course);
                }
            }

            return coures;
        }

        #endregion

        public IEnumerable<SysWeekCalendarBan> SearchWeekCalendarBan(string termId)
        {
            return WeekCalendarDao.SearchBanByTermId(termId);
        }


        public IEnumerable<WeekCourse> SearchWeekCourse(string termId, ViewLevelEnum viewLevel, string objectId)
        {
            var result = SubsectionDao.SearchWeekCourse(termId, viewLevel, objectId);
            return result;
        }

        /// <summary>
        /// Each call builds a new ConfigService, so no configuration state is kept on this service.
        /// </summary>
        public string GetConfigNode(string key)
        {
            var config = new ConfigService();
            return config.ReadSetting(key);
        }

        public bool UpdateConfigNode(string key, string value)
        {
            var config = new ConfigService();
            return config.AddSetting(key, value);
        }


        public bool ClearInvalidByWeek(int week, string objectId, ViewLevelEnum viewLevel, out List<string> resultIds)
        {
            // Only the cached CommonDataHelper.Courses rows that belong to the given view object
            // are checked, across all weeks. The week filter is applied later, per conflict.
            IEnumerable<CourseInfo> courses = CommonDataHelper.Courses.Where(n => CommonDataHelper.ViewLevelObject(objectId, viewLevel, n));
            IEnumerable<ReasonInfo> results = SearchInvalid(courses, objectId, null, false);

            // Per-week clearing counts only these five conflict types. ClearInvalidAll counts
            // every conflict that carries a course.
            Enum_ConflictType[] rType = new Enum_ConflictType[] { 
                Enum_ConflictType.V8_CHECHK_RESULT_VALIDATION_TERM, 
                Enum_ConflictType.V8_CHECHK_RESULT_TIME_NOTINDB,
                Enum_ConflictType.V8_CHECHK_RESULT_STAFFCALENDAR_RULE,
                Enum_ConflictType.V8_CHECHK_RESULT_STAFFCALENDAR_BAN,
                Enum_ConflictType.V8_CHECHK_RESULT_TIME_WEEK };

            resultIds = new List<string>();

            foreach (ReasonInfo rinfo in results)
            {
                foreach (ConflictInfo conflict in rinfo.Confilicts)
                {
                    // A conflict counts only if its course is in the requested week and still
                    // belongs to the view object.
                    if (rType.Contains(conflict.ConflictType) && conflict.CourseInfo != null && conflict.CourseInfo.Week == week && CommonDataHelper.ViewLevelObject(objectId, viewLevel, conflict.CourseInfo))
                    {
                        // AllScheduleResultId is used, so every schedule result of the conflicting
                        // course is deleted, not just one.
                        List<string> schresultid = conflict.CourseInfo.AllScheduleResultId;
                        resultIds.AddRange(schresultid);
                    }
                }

            }
            // With nothing to clear, the method returns true without calling delete, and resultIds
            // is empty.
            if (resultIds == null || resultIds.Count == 0)
            {
                return true;//没有冲突
            }
            resultIds = resultIds.Distinct().ToList();
            bool result = false;
            //删除解决的
            result = GlobalModule.DeleteCourseByLits(resultIds, true, false);
            if (!result)
            {
                Log.SaveAs(this.GetType(), "清除无效课程，删除失败！行：3549");
            }
            return result;

        }

        public bool ClearInvalidAll(string objectId, ViewLevelEnum viewLevel, out List<string> resultIds)
        {
            // The rows are narrowed with ismydomaindata true. Only rows in the user's domain, plus
            // their group partners, are checked for conflicts.
            List<CourseInfo> courses = GlobalModule.QueryMainGridAfterWeek(CommonConst.CurWeek, true, null, true);
            courses = FilterRowsByTCDimensionId2(courses, viewLevel, objectId, true);
            IEnumerable<ReasonInfo> results = SearchInvalid(courses, objectId, null, true);
            List<CourseInfo> cids = new List<CourseInfo>();
            List<CourseInfo> allCrs = new List<CourseInfo>();
            // Every conflict that carries a course counts here, whatever its type or week.
            // Conflict lists that are null are skipped.
            foreach (var info in results)
            {
                if (info.Confilicts != null)
                {
                    foreach (ConflictInfo cinfo in info.Confilicts)
                    {
                        if (cinfo.CourseInfo != null)
                        {
                            cids.Add(cinfo.CourseInfo);
                            if (!string.IsNullOrEmpty(cinfo.CourseInfo.GroupNo))
                            {
                                allCrs.Add(cinfo.CourseInfo);
                            }
                        }
                    }

                }
            }
            //处理（关联周一样）
            if (allCrs.Count > 0)
            {
                // Grouped conflicting courses pull in their partners from the same week only. A
                // conflict on a week-5 row of group G adds every week-5 row of G, while week-6
                // rows of G stay.
                foreach (var ci in courses)
                {
                    if (allCrs.FirstOrDefault(c => c.Week == ci.Week && c.GroupNo == ci.GroupNo) != null)
                    {
                        cids.Add(ci);
                    }
                }
            }
            resultIds = new List<string>();

            if (cids.Count < 1)
            {
                return true;//没有冲突
            }

            // One ScheduleResultId per course, made distinct because the same course can appear
            // both as a conflict and as a group partner.
            resultIds = cids.Select(c => c.ScheduleResultId).Distinct().ToList();
            bool result = false;
            //删除解决的
            result = GlobalModule.DeleteCourseByLits(resultIds, true, false);
            if (!result)
            {
                Log.SaveAs(this.GetType(), "错误》》》清除所有课程，失败！行：3600");
            }
            return result;
        }

        /// <summary>
        /// 根据课程明细，从回收站解排课
        /// </summary>
        /// <param name="allCourses">当前班级下所有课程信息</param>
        /// <param name="courseItem">需要排课的载体</param>
        /// <param name="resultData">返回已经用掉的课</param>
        /// <param name="ErrorMsg">排课失败时的错误信息</param>
        /// <param name="IsResultThisWeek">是否已经显示完毕本周信息</param>
        /// <param name="IsArrangeCourse">是否智能排课，否则 为手动排课</param>
        /// <returns>返回排课保存是否成功</returns>
        public bool UpdateFromRecycle(List<CourseInfo> allCourses, AssignCourse courseItem, ref List<CourseInfo> resultData, string ErrorMsg = null, bool IsResultThisWeek = false, bool IsArrangeCourse = false)
        {
            // The lock serialises placements, so the shared CommonConst values read below and the
            // insert/delete sequence are not interleaved across calls on the same _lock1.
            lock (_lock1)
            {
                var resultFlag = true;
                System.Console.WriteLine("进入*********************************排课(调用) jdoe");

                // When CommonConst.InsertError is set, the method reports success without
                // inserting or deleting anything.
                if (CommonConst.InsertError)
                {
                    return true;
                }
                //获取全局的周数
                string TermId = CommonConst.TermId;
                string UserId = CommonConst.UserId;
                bool isAutoCopy = CommonConst.IsAutoCopy;//自动排课
                var objID = CommonConst.SelectedObjectID;
                var weekIndex = CommonConst.SelectWeek;
                //需要删除的课程|需要插入的课程
                if (courseItem == null)
                {
                    resultFlag = false;
                    return resultFlag;
                }

                // Only the first course of the item drives the week checks and the clash checks.
                // Inserts still pass the whole CourseItemEntity.
                CourseInfo assignedCourse = courseItem.CourseItemEntity.Courses.FirstOrDefault();
                if (assignedCourse == null)
                {
                    Console.WriteLine("待排课程为空");
                    resultFlag = false;
                    return resultFlag;
                }

                List<CourseInfo> allCos = null;
                allCos = new List<CourseInfo>();
                allCos.Add(assignedCourse.Clone());
                List<CourseInfo> delCos = new List<CourseInfo>();
                // Without auto-copy, the end week equals the selected week, so the loop below runs
                // only once.
                var week = assignedCourse.WeekEnd;
                if (!isAutoCopy)
                {
                    week = weekIndex;
                }
                // The later weeks it is copied into are only those where the target cell has no clash.
                var copyWeeks = week <= weekIndex ? new List<int>() : SearchReasonsValidWeeksAutoCopy(GlobalModule.QueryMainGridAfterWeek(weekIndex + 1),
                    assignedCourse, (ViewLevelEnum)CommonConst.ViewLevel, Enumerable.Range(weekIndex + 1, week - weekIndex).ToList());

                // Example: selected week 3 and WeekEnd 6 give candidate weeks 4, 5 and 6 (Range(4,
                // 3)). The loop visits 3 to 6 but inserts only into week 3 and those candidates
                // that SearchReasonsValidWeeksAutoCopy returned.
                for (var i = weekIndex; i <= week; i = i + 1)
                {
                    var weekIndex1 = i;
                    if (weekIndex1 != weekIndex && !copyWeeks.Contains(weekIndex1)) continue;
                    List<CourseInfo> addCoures = null;

                    List<CourseInfo> weekAllCourses = allCourses.Where(n => n.Week == weekIndex1)
                        .ToList();

                    List<CourseInfo> courses = allCos.ToList<CourseInfo>();
                    // Each week starts from a fresh copy of the cloned course list. If the week
                    // type rules out this week, it is logged and skipped, and this applies to the
                    // selected week as well.
                    addCoures = FilterInsertCoursesByWeek(courses, weekIndex, weekIndex1);
                    if (addCoures.Count < 1)
                    {
                        Log.SaveAs(this.GetType(), "#####手动排课失败，周类型不符！###" + "weekIndex=" + weekIndex1 + ",TeachClassId=" + assignedCourse.TeachClassId + ",Week_Type=" + assignedCourse.Week_Type);
                        continue;
                    }

                    // delCos is passed by ref and accumulates across all weeks, so rows displaced
                    // in every week are deleted together after the loop.
                    addCoures = SearchInsertCourse_BatchAutocopy(addCoures, weekAllCourses, weekIndex1, ref delCos).ToList();
                    if (addCoures.Count > 0)
                    {
                        if (weekIndex1 == weekIndex)
                        {
                            // The boolean argument is true only for the selected week and false
                            // for the auto-copied weeks.
                            daoMiddleTool.InsertMultiTechCourses(TermId, UserId, weekIndex1, courseItem.CourseItemEntity, true, IsArrangeCourse);
                        }
                        else
                        {
                            daoMiddleTool.InsertMultiTechCourses(TermId, UserId, weekIndex1, courseItem.CourseItemEntity, false, IsArrangeCourse);
                        }
                    }
                    else if (weekIndex1 == CommonConst.SelectWeek)
                    {
                        // Only a failed check in the selected week aborts. It returns false before
                        // the pending deletions and BackSQLResult run. Copy weeks that fail this
                        // check are skipped silently.
                        resultFlag = false;
                        Log.SaveAs(this.GetType(), "第" + weekIndex1 + "周，插入课程失败，条件不符");
                        return resultFlag;
                    }

                    if (addCoures != null)
                    {
                        addCoures.Clear();
                    }
                }
                //处理需要删除任务
                if (delCos.Count > 0)
                {
                    // Displaced rows are deleted after all inserts, by ScheduleResultId. A failed
                    // delete is only logged and does not change the returned flag.
                    var rids = delCos.Select(c => c.ScheduleResultId).ToList();
                    var result1 = false;
                    result1 = GlobalModule.DeleteCourseByLits(rids, true, false);

                    if (!result1)
                    {
                        Log.SaveAs(this.GetType(), "错误》》》排课删除预定失败!行：221");
                    }
                }
                // BackSQLResult runs once at the end with ErrorMsg, after both the inserts and the
                // deletions.
                daoMiddleTool.BackSQLResult(ErrorMsg, true);


                System.Console.WriteLine("退出*********************************排课(调用) ");

                return resultFlag;
            }
        }
    }
}
