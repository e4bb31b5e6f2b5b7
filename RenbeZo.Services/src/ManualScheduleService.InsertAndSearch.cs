/*
 * Handles the manual scheduling grid: placing a course from the recycle bin, swapping two grid
 * cells, replacing courses in one cell across a range of weeks, and building the list of courses
 * shown for one week. The write operations first query the stored grid for the affected cells and
 * weeks, then hand the rows to UpdateFromRecycle, UpdateFromMainGrid or the daoMiddleTool SQL
 * batch. The read side loads a week, applies subsection data, merges rows into display entries
 * through the GetArranged and GetGroupedCourse helpers, fills in missing names with
 * CorrectCourseNameInfo, and publishes the result to CommonDataHelper.Courses. Shared state
 * includes InsertLock, the cached TeacherList and the dicTeachers dictionary.
 */
using GalaSoft.MvvmLight.Messaging;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using System.Threading;
using System.Diagnostics;
using RenbeZo.Dao.DBModels;
using CommonHelper;

namespace RenbeZo.Services
{
    /// <summary>
    /// 手动排课页面 业务处理
    /// </summary>
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// Places a course taken from the recycle bin into a grid cell. The return value is always
        /// null, so callers read the outcome from result, and UpdateFromRecycle fills resultData.
        /// </summary>
        public CourseItemEntity InsertCourse(AssignCourse entity, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel, out bool result, ref List<CourseInfo> resultData, string ErrorMsg = null)
        {
            // Holding InsertLock means that two inserts on this instance cannot query and update
            // the grid at the same time.
            lock (InsertLock)
            {

                var item = entity.Clone();
                var teach_classIDs = entity.CourseItemEntity.Courses.FirstOrDefault().CouserInfos;
                Console.WriteLine("从回收站往排课网格拖动----------------------------进入");
                CourseItemEntity dtnull = null;
                result = true;
                //entity为新增课程信息
                var ne_tentity = entity.CourseItemEntity.Clone();
                var desEntity = entity.SrcItemEntity;
                var IsChangeCourse = entity.IsChangeCourse;
                int serverWeek = entity.ThisSelectWeek;//服务请求周
                var msgs = new List<string>();
                // Only the first course of the new entity sets the cell (day, section, time type)
                // and the set of teaching class ids that are checked for conflicts.
                var tch = ne_tentity.Courses.FirstOrDefault();
                var updateAll = tch.AllTeachIds;
                var teachIds = new LatticResource
                {
                    TeachClassIds = updateAll
                };
                var latticeInfo = new LatticPositionInfo
                {
                    Day = tch.WeekDay,
                    Knob = tch.Section,
                    TimeType = (int)tch.TimeType
                };
                List<CourseInfo> iteamlist = new List<CourseInfo>();
                // This fetches the rows for these teaching classes at this cell from serverWeek
                // onward; the filter below narrows them.
                var items = daoServiceMiddleCourseGrid.QueryMainGridKnobsByResourceMoreThanWeek(termId, teachIds, latticeInfo, serverWeek);

                // Example: if serverWeek is 5 and rows exist for weeks 5, 6 and 8, a single-week
                // insert keeps only the week 5 rows, while auto copy keeps all three.
                if (!isAutoCopy)
                {
                    iteamlist = items.Where(c => c.Week == serverWeek).ToList();
                }
                else
                {
                    iteamlist = items.Where(c => c.Week >= serverWeek).ToList();
                }

                try
                {
                    Log.SaveAs(this.GetType(), $"排课，{serverWeek}周，{tch.WeekDay}-{tch.Section}-{tch.TimeType},教学班(id={tch.TeachClassId}, name={tch.TeachingClassName}),");
                    // The clone is passed, not the caller's entity. Any exception is logged and
                    // turns result into false rather than propagating.
                    result = UpdateFromRecycle(iteamlist, item, ref resultData, ErrorMsg, false, entity.IsArrangeCourse);
                }
                catch (Exception ex)
                {
                    Log.SaveAs(this.GetType(), "### InsertCourse操作出现异常 #####", ex);
                    result = false;
                }
                Console.WriteLine("*************************从回收站往排课网格拖动-退出***************");


                Console.WriteLine("从回收站往排课网格拖动----------------------------退出！！！");
                return dtnull;
            }
        
        }

        /// <summary>
        /// 调课
        /// 异步执行保存
        /// 完毕后执行查询
        /// </summary>
        /// <param name="entity1">源实体</param>
        /// <param name="entity2">目标实体</param>
        /// <param name="isAutoCopy">是否执行顺排</param>
        /// <returns>插入是否成功</returns>
        public bool ChangedCourse(CourseItemEntity entity1, CourseItemEntity entity2, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel)
        {
            // Exceptions are caught below, so any failure leaves this value as false.
            bool result = false;
            int weekId = entity1.WeekId;
            
            // If the source cell has no week (0), the target's week is used instead.
            if(weekId == 0)
                weekId = entity2.WeekId;

            Stopwatch sw = new Stopwatch();
            sw.Start();
            var maxSection = PkConditionService.Instance.PkSubsection;

            int weekDay1 = entity1.WeekDay, type1 = (int)entity1.TimeType, section1 = entity1.Section,
                weekDay2 = entity2.WeekDay, type2 = (int)entity2.TimeType, section2 = entity2.Section;
            List<CourseInfo> items = new List<CourseInfo>();
            try
            {
              
         
                if (isAutoCopy)
                {
                    // One query covers both cells: their days, time types and sections are passed
                    // as paired lists. With auto copy, subsection data is then refreshed on the
                    // rows, so their teaching class and week range reflect the current subsection.
                    items = daoServiceMiddleCourseGrid.QueryResultTermByMultiLattic(termId, new List<int>() { weekDay1, weekDay2 }, new List<int>() { type1, type2 }, new List<int> { section1, section2 }, isAutoCopy, CommonConst.SelectWeek);
                    //我要找还要顺排的数据
                    UpdateSubsection_DomainCourses(items);
                }
                else
                {
                    items = daoServiceMiddleCourseGrid.QueryResultTermByMultiLattic(termId, new List<int>() { weekDay1, weekDay2 }, new List<int>() { type1, type2 }, new List<int> { section1, section2 }, false,CommonConst.SelectWeek);
                }
                
                var level = viewLevel;

                // The same weekId is used for both cells; UpdateFromMainGrid decides the swap from
                // these rows.
                result = UpdateFromMainGrid(items, entity1, entity2, weekId, level, objectId);
                sw.Stop();
                var l = sw.ElapsedMilliseconds;
                Console.WriteLine("ChangedCourse, time elapsed= " + l);
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "调课异常!", ex);
            }
            return result;
        }

        /// <summary>
        /// 更换并分配课程
        /// </summary>
        public void UpdateAndAssignCourse(CourseItemEntity entity, CourseItemEntity des, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel, out bool result)
        {
            result = false;
            // This wrapper discards the bool that UpdateAndAssignCourse2 returns and passes on
            // only the out value. Exceptions from UpdateAndAssignCourse2 reach the caller.
            UpdateAndAssignCourse2(entity, des, isAutoCopy, termId, userId, objectId, viewLevel, out result);
        }

        /// <summary>
        /// 更换并分配课程，按周逐周处理
        /// </summary>
        /// <returns>是否执行成功</returns>
        public bool UpdateAndAssignCourse2(CourseItemEntity entity, CourseItemEntity des, bool isAutoCopy, string termId, string userId, string objectId, ViewLevelEnum viewLevel, out bool result)
        {
            // For each week in range, the courses of the target teaching classes at the cell are
            // swapped out and the source course is queued for insert. The replaced rows are
            // deleted at the end, and the queued SQL batch is then executed.
            result = false;
            try
            {
                var srcCourse = entity.Courses.FirstOrDefault();
                int startWeek = CommonConst.SelectWeek;
                int endWeek = startWeek;
                // The sequential range depends on CommonConst.IsAutoCopy, not on the isAutoCopy
                // argument, and is turned off when the target is flagged as adjusted. Example:
                // with SelectWeek 3, WeekEnd 6 and des.isAdjust 0, weeks 3 to 6 are processed;
                // with isAdjust 1, only week 3 is.
                bool isSequence = CommonConst.IsAutoCopy && !(des.isAdjust == 1);
                if (isSequence)
                {
                    endWeek = srcCourse.WeekEnd;
                }
                // This loads every grid course from startWeek onward in one call, so the week loop
                // below works in memory.
                List<CourseInfo> gridCourses = GlobalModule.QueryMainGridAfterWeek(startWeek, true, null, true);
                // 被替换掉的课程
                List<CourseInfo> replacedCourses = new List<CourseInfo>();
                List<CourseInfo> insertCourses = new List<CourseInfo>();
                // A merged source course carries its member courses in CouserInfos; they are
                // inserted individually. Otherwise the course itself is inserted.
                if (srcCourse.CouserInfos != null)
                {
                    insertCourses.AddRange(srcCourse.CouserInfos);
                }
                else
                {
                    insertCourses.Add(srcCourse);
                }
                var weekGroups = gridCourses.GroupBy(c => c.Week);
                if (weekGroups == null)
                {
                    Log.SaveAs(this.GetType(), "错误数据： 按周分组为空!  行2653");
                }

                for (int weekIndex = startWeek; weekIndex <= endWeek; weekIndex++)
                {
                    int week = weekIndex;
                    // Each week starts from a fresh copy of the insert list, so clearing it for
                    // one week leaves later weeks unaffected.
                    List<CourseInfo> weekInsertCourses = insertCourses.ToList();
                    List<CourseInfo> filteredCourses = null;
                    List<CourseInfo> weekCourses = new List<CourseInfo>();
                    if (weekGroups.FirstOrDefault(c => c.Key == weekIndex) != null)
                    {
                        weekCourses = weekGroups.FirstOrDefault(c => c.Key == weekIndex).ToList();
                    }
                    // TeachClassIds builds a new list on every read, so the Remove and Clear
                    // calls below change only this week's list.
                    List<string> desTeachClassIds = des.Courses.FirstOrDefault().TeachClassIds;
                    for (int x = 0; x < weekCourses.Count; x++)
                    {
                        // Stop scanning once every target teaching class has been matched, because
                        // later rows cannot change the outcome.
                        if (desTeachClassIds.Count < 1)
                        {
                            break;
                        }
                        var course = weekCourses[x];
                        // Only courses in the source cell that are visible to objectId take part
                        // in the replacement.
                        if (course.WeekDay == entity.WeekDay && course.Section == entity.Section && course.TimeType == entity.TimeType && course.ObjectIds.Contains(objectId))
                        {
                            // In a sequential run, an adjusted course in the cell blocks this
                            // week: nothing is inserted or replaced for it.
                            if (isSequence && course.isAdjust == 1)
                            {
                                weekInsertCourses.Clear();
                                desTeachClassIds.Clear();
                                break;
                            }
                            // A course belonging to a target teaching class is replaced. It is
                            // recorded for deletion and taken out of the week, so the conflict
                            // check below does not see it. The x-- step keeps the index on the
                            // element that moved into slot x.
                            if (desTeachClassIds.Contains(course.TeachClassId))
                            {
                                replacedCourses.Add(course);
                                weekCourses.RemoveAt(x);
                                x--;
                                desTeachClassIds.Remove(course.TeachClassId);
                            }
                            else
                            {
                                // Any other course in the cell is a conflict, so this week is
                                // skipped.
                                weekInsertCourses.Clear();
                                desTeachClassIds.Clear();
                                break;
                            }
                        }
                    }
                    if (weekInsertCourses.Count >= 1)
                    {
                        // The insert list is trimmed for this week, and
                        // SearchInsertCourse_BatchAutocopy can add further rows to replacedCourses
                        // by ref. An insert is queued only if at least one course survives.
                        filteredCourses = FilterInsertCoursesByWeek(weekInsertCourses, startWeek, week);
                        filteredCourses = SearchInsertCourse_BatchAutocopy(filteredCourses, weekCourses, week, ref replacedCourses).ToList();
                        if (filteredCourses.Count > 0)
                        {
                            // The insert is built from entity for this week; it queues SQL in
                            // daoMiddleTool, which BackSQLResult executes at the end.
                            daoMiddleTool.InsertMultiTechCourses(CommonConst.TermId, CommonConst.UserId, week, entity, false, false);
                        }
                    }
                }
                if (replacedCourses.Count > 0)
                {
                    // Replaced courses are deleted by their schedule result id in one call. If the
                    // delete fails, this is only logged and the insert still proceeds.
                    List<string> scheduleIds = replacedCourses.Select(c => c.ScheduleResultId).ToList();
                    bool deleted = GlobalModule.DeleteCourseByLits(scheduleIds, true, false, ThreadPriority.BelowNormal);
                    if (!deleted)
                    {
                        Log.SaveAs(this.GetType(), "更换课程，删除预定失败！行：2700");
                    }
                }
                // The queued SQL count only decides whether a warning is logged; result is then
                // set from BackSQLResult.
                List<string> copySqls = daoMiddleTool.GetCopySQL();
                result = copySqls.Count > 0;
                if (!result)
                {
                    Log.SaveAs(this.GetType(), "警告：当前没有需要插入的信息，请检查方法！行：2708。");
                }
                result = daoMiddleTool.BackSQLResult(null, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        #region 搜索老师信息

        /// <summary>
        /// 搜索老师信息
        /// 使用正确的老师ID作为key
        /// 调课模块使用
        /// </summary>
        /// <param name="termId">当前学期id</param>
        public ObservableCollection<KeyValueEntity> SearchAllTeacherInfo(string termId)
        {
            // The list is built once and cached in TeacherList. Every later call returns the same
            // collection, whatever termId is passed.
            if (TeacherList != null)
            {
                return TeacherList;
            }
            var ts = new ObservableCollection<KeyValueEntity>();
            var items = CommonDataHelper.DicTeachers.Select(n => n.Value);

            if (items != null)
            {
                foreach (var item in items)
                {
                    ts.Add(new KeyValueEntity
                    {
                        DisplayName = item.Name,
                        KeyId = item.KeyId
                    });
                    // This also fills dicTeachers, skipping ids it already holds, so repeated keys
                    // do not throw.
                    if (!dicTeachers.ContainsKey(item.KeyId))
                    {

                        dicTeachers.Add(item.KeyId, item.Name);
                    }
                }
            }


            TeacherList = ts;
            return ts;
        }

        #endregion

        #region 修正课程信息

        /// <summary>
        /// 修正课程信息 仅针对正式信息
        /// </summary>
        /// <param name="courseinfos">课程信息集合</param>
        public void CorrectCourseNameInfo(List<CourseInfo> courseinfos, CourseInfo parent = null, bool isRecycleBin = false)
        {
            // Fills in missing display names in place, recursing into merged courses through
            // CouserInfos. Skipping the parent stops an item that lists itself among its children
            // from being visited again.
            foreach (var item in courseinfos)
            {
                if (item != parent)
                {
                    if (item.CouserInfos != null)
                    {
                        CorrectCourseNameInfo(item.CouserInfos, item, isRecycleBin);
                    }

                    // Most lookups below run only when the name is empty and the id is present, so
                    // names that are already set are kept.
                    if (!string.IsNullOrEmpty(item.CourseId)
                        && string.IsNullOrEmpty(item.CourseName))
                    {
                        item.CourseName = CommonDataHelper.GetCourseName(item.CourseId);
                    }

                    bool classRoomResolved = false;
                    if (string.IsNullOrEmpty(item.ClassRoomName)
                        && !string.IsNullOrEmpty(item.ClassRoomIds))
                    {
                        // In the recycle bin, ids are resolved to names only for Normal or Fixed
                        // classrooms. Ids that match no classroom are dropped, and if none match,
                        // ClassRoomName is left unchanged.
                        if (isRecycleBin == false || item.ClassRoomType == ClassRoomTypeEnum.Normal || item.ClassRoomType == ClassRoomTypeEnum.Fixed)
                        {
                            classRoomResolved = true;
                            var classRoomId = DataHelper.SpliteData(item.ClassRoomIds);
                            var classRoomName = new List<string>();
                            foreach (var classroom in classRoomId)
                            {
                                var classroomname = CommonDataHelper.GetClassRoomName(classroom) ;
                                if (!string.IsNullOrEmpty(classroomname))
                                {
                                    classRoomName.Add(classroomname);
                                }
                            }
                            if (classRoomName.Any())
                                item.ClassRoomName = String.Join(",", classRoomName);
                        }
                    }

                    // This fallback applies to bound courses (those with a SubSectionId) for which
                    // no classroom lookup ran above.
                    if (!classRoomResolved && !string.IsNullOrEmpty(item.SubSectionId))
                    {
                        if (isRecycleBin)
                        {
                            if (item.ClassRoomType == ClassRoomTypeEnum.Flexibled && !string.IsNullOrEmpty(item.RoomType))
                            {
                                if (CommonDataHelper.DicClassRoom != null)
                                {
                                    // If no room type matches, FirstOrDefault yields a default
                                    // pair whose Value is null, and the name becomes empty.
                                    var roomtypename = CommonDataHelper.DicClassRoom.Where(n => n.Value.RoomTypeId == item.RoomType).FirstOrDefault().Value;
                                    item.ClassRoomName = roomtypename  == null ? string.Empty : roomtypename.RoomTypeName;
                                }
                            }
                            else if (item.ClassRoomType == ClassRoomTypeEnum.Normal && string.IsNullOrEmpty(item.ClassRoomIds))
                            {
                                item.ClassRoomName = "固定教室";
                            }
                            else
                            {
                                item.ClassRoomIds = string.Empty;
                                item.ClassRoomName = "无需教室";
                            }
                        }
                        else
                        {
                            item.ClassRoomName = "无需教室";
                        }
                    }

                    // Runs only if either a main or an assistant teacher id string is present.
                    // Unknown ids are left out, so the result can be an empty string.
                    if (!(string.IsNullOrEmpty(item.MajorTeacherIds) && string.IsNullOrEmpty(item.AdjuvantTeacherIds)))
                    {
                        if (string.IsNullOrEmpty(item.TeacherName) && !string.IsNullOrEmpty(item.SubSectionId))
                        {
                            var teacherIds = DataHelper.TeacherSpliteData(item.MajorTeacherIds, item.AdjuvantTeacherIds);
                            List<string> TeacherName = new List<string>();
                            foreach (var id in teacherIds)
                            {
                                var teachername = CommonDataHelper.GetTeacherName(id);
                                if (!string.IsNullOrEmpty(teachername))
                                {
                                    TeacherName.Add(teachername);
                                }
                            }
                            item.TeacherName = String.Join(",", TeacherName);
                        }
                    }

                    if (string.IsNullOrEmpty(item.AdminClassName)
                        && !string.IsNullOrEmpty(item.AdminClassId)
                        && !string.IsNullOrEmpty(item.SubSectionId))
                    {
                        //行政班选择
                        var ids = DataHelper.SpliteData(item.AdminClassId);
                        List<string> adclassName = new List<string>();
                        foreach (var acid in ids)
                        {
                            var acName = CommonDataHelper.GetAdminClassName(acid);
                            if (!string.IsNullOrEmpty(acName))
                            {
                                adclassName.Add(acName);
                            }
                        }

                        item.AdminClassName = String.Join(",", adclassName);
                    }

                    //教学班选择
                    if (string.IsNullOrEmpty(item.TeachingClassName)
                        && !string.IsNullOrEmpty(item.TeachClassId)
                        && !string.IsNullOrEmpty(item.SubSectionId))
                    {
                        //查找
                        item.TeachingClassName = CommonDataHelper.GetTeachClassName(item.TeachClassId);
                    }
                    // The schedule user id is resolved through the teacher lookup.
                    if (string.IsNullOrEmpty(item.ScheduleUserName) && !string.IsNullOrEmpty(item.ScheduleUserId))
                    {
                        var ret = CommonDataHelper.GetTeacherName(item.ScheduleUserId);
                        item.ScheduleUserName = ret;
                    }
                }
            }
        }
        #endregion

        #region 搜索当前学期下的课程数据
        /// <summary>
        /// 搜索当前学期下的课程数据
        /// 权限可控 拍班老师、数据模板、排课网格
        /// </summary>
        /// <param name="termId">当前学期id</param>
        /// <param name="week">当前查看周次</param>
        /// <param name="objectId">根据显示级别、objectId可以定位到观察者...。</param>
        /// <param name="viewLevel">查看对象级别</param> 
        public IEnumerable<CourseInfo> SearchCourse(string termId, int week, string objectId, ViewLevelEnum viewLevel,List<CourseInfo> courses = null)
        {
            // Builds the display list for one week and stores it in CommonDataHelper.Courses. On
            // any exception, the message is logged and whatever has been gathered so far is
            // returned.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            List<CourseInfo> infos = new List<CourseInfo>();
            try
            {
                Stopwatch sw2 = new Stopwatch();
                sw2.Start();
                // Callers can pass preloaded courses to avoid the database query. If the query
                // returns null, the Where call below throws and an empty list is returned.
                if(courses == null)
                    courses = daoServiceMiddleCourseGrid.QueryResultOneWeek(termId, week);
                if (courses == null || courses.Count <= 0)
                {
                    Log.SaveAs(this.GetType(), $"无本地课表！week={week},level={viewLevel},id={objectId}");
                }

                sw2.Stop();
                Console.WriteLine("查询排课结果SQL执行耗时：" + sw2.ElapsedMilliseconds);
                // Only the rows visible at this view level get subsection data applied; the
                // merging below still works on all rows.
                var ddts = courses.Where(n => CommonDataHelper.ViewLevelObject(objectId, viewLevel, n)).ToList();
                UpdateSubsection_DomainCourses(ddts);
                // Courses without a teaching class are added unmerged. This lazy query runs over
                // the list that courses refers to at this point, not over the one assigned below.
                var items = courses.Where(n => string.IsNullOrEmpty(n.TeachClassId));
               
                var arrangeCourse = GetArrangedGeneral(courses);
                courses = GetArrangedAllKindsGeneral(courses, true);
                var lesionGroup = GetGroupedCourse(courses, true);
                infos.AddRange(arrangeCourse);
                infos.AddRange(lesionGroup);
                infos.AddRange(items);
                CorrectCourseNameInfo(infos);
                // This must run after the name correction; wcds's ignore ids are cleared as soon
                // as it has been applied to this week.
                wcds.IsIgnoreWeekcourses( infos, week);
                wcds.ClearDictIgnoreIds();
                CommonDataHelper.Courses = null;
                CommonDataHelper.Courses = infos;
                sw.Stop();
                Console.WriteLine("查询排课结果耗时：" + sw.ElapsedMilliseconds);
            }
            catch(Exception ex)
            {
                Log.SaveAs(this.GetType(), "SearchCourse方法异常："+ex.Message);
            }
            return infos;
        }

        /// <summary>
        /// For each course with a teaching class, looks up the subsection for that class and the
        /// course's own week, and overwrites the course's subsection, teaching class, room type and
        /// week range with it. A null list is ignored. int.Parse throws if WEEK_HOUR is not an
        /// integer string.
        /// </summary>
        private  void UpdateSubsection_DomainCourses(List<CourseInfo>  domainCourse)
        {
            if (domainCourse == null)
                return;
            foreach(var d in domainCourse)
            {
                int week = d.Week;
                string teachid = d.TeachClassId;
                if (!string.IsNullOrEmpty(teachid))
                {
                    PkSubsection subsection = CommonDataHelper.GetSubsection(teachid, week);
                    if (subsection != null)
                    {
                        d.SubSectionId = subsection.ID;
                        d.TeachClassId = subsection.PK_TEACH_CLASS_ID;
                        d.RoomType = subsection.ROOM_TYPE;
                        d.WeekHour = int.Parse(subsection.WEEK_HOUR);
                        d.Week_Type = subsection.WEEK_TYPE;
                        d.WeekBegin = subsection.WEEK_BEGIN;
                        d.WeekEnd = subsection.WEEK_END;
                    }
                }
            }
        }

        /// <summary>
        /// 过滤不同级别的课程数据
        /// </summary>
        private  List<CourseInfo> FilterViewlevelData(List<CourseInfo> courses, string objectId, ViewLevelEnum viewLevel)
        {
            // Merges three groups: unbound courses of the Normal type, admin-domain teaching class
            // courses filtered by view, and courses without a teaching class. Names are corrected
            // before the last group is appended, so that group keeps its stored names.
            List<CourseInfo> datas = new List<CourseInfo>();
            // 取出未绑定教学班的课程，排课课程中 teaching_type='1'
            IEnumerable<CourseInfo> data1 = courses.Where(c => string.IsNullOrEmpty(c.SubSectionId)
            && c.TeachClassType == TeachClassTypeEnum.Normal);
            datas.AddRange(data1);

            // 取出自动编班的课程 
            // 过滤出通过自动编班生成的课程，然后对他们进行过滤并汇总
            List<CourseInfo> data2 = courses.Where(c => !string.IsNullOrEmpty(c.TeachClassId)
            && CommonConst.AdminDomainTeachClassId.Contains(c.TeachClassId)).ToList();

            // 按视图过滤后的原子级别的课程数据
            data2 = FilterRowsByTCDimensionId2(data2, viewLevel, objectId);
            // Both merge steps run on the view-filtered rows, not on the whole input.
            var ret = GetArrangedGeneral(data2);

            data2 = GetArrangedAllKindsGeneral(data2, true);
            var ret2 = GetGroupedCourse(data2, true);
            datas.AddRange(ret);
            datas.AddRange(ret2);

            // 取出未绑定教学班的课程
            List<CourseInfo> data3 = courses.Where(c => string.IsNullOrEmpty(c.TeachClassId)).ToList();

            CorrectCourseNameInfo(datas);

            datas.AddRange(data3);
            return datas;
        }
        /// <summary>
        /// （将课表实体 集合转换成课程info）
        /// </summary>
        /// <param name="dt">curriculumTableEntities</param>
        /// <returns></returns>
        public List<CourseInfo> ConvertCourseInfoBy(object dt)
        {
            // A null input yields an empty list. Any other type besides DataTable or List of
            // CourseInfo leaves courses null, and GroupBy then throws.
            List<CourseInfo> datas = new List<CourseInfo>();
            if (dt != null)
            {

                List<CourseInfo> courses = null;
                if (dt is DataTable)
                {
                    courses = SQLiteDBHelper.Instance.TableToEntity<CourseInfo>(dt as DataTable);
                }
                else
                if (dt is List<CourseInfo>)
                {
                    courses = new List<CourseInfo>(dt as List<CourseInfo>);
                }
                // Courses are merged week by week, so the helpers never combine rows from
                // different weeks.
                var items = courses.GroupBy(c => c.Week);
                //遍历所有周

                foreach (var coureses in items)
                {
                    var courseList = coureses.ToList();
                    // Unbound courses of the Normal type pass through unmerged. Rows with no
                    // SubSectionId and another class type are only kept if the merge helpers
                    // return them.
                    IEnumerable<CourseInfo> data1 = courseList.Where(c => string.IsNullOrEmpty(c.SubSectionId)
                    && c.TeachClassType == TeachClassTypeEnum.Normal);
                    datas.AddRange(data1);

                    var ret = GetArrangedGeneral(courseList);
                    courseList = GetArrangedAllKindsGeneral(courseList, true);
                    var ret2 = GetGroupedCourse(courseList, true);


                    datas.AddRange(ret);
                    datas.AddRange(ret2);
                }
                // When dt was a list, this empties only the working copy.
                courses.Clear();
            }
            // Names are filled in once, over the merged results of every week.
            CorrectCourseNameInfo(datas);
            return datas;
        }
        #endregion
    }
}
