/*
 * Detects scheduling conflicts for a timetable: clashes between a dragged course and lessons
 * already in a cell, mutually exclusive teacher or room pairs, calendar and teaching-process bans,
 * week-course blocks, static arrange bans and unmet consecutive-knob requirements. Each check
 * returns ConflictInfo or ReasonInfo records, and the private GenTimepointConflictReason overloads
 * and the name helpers build their ConflicReason text. Ban, mutual-exclusion and calendar data are
 * read from PkConditionService.Instance and CommonDataHelper, while consecutive-knob rows come
 * from the DAO as DataTables. One static week-course detector serves every instance and the static
 * methods, and ChecklistForbidding and the room overload of IsForbidWeekcourse clear its ignore-id
 * cache after use.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenbeZo.Dao;
using CommonHelper;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models.View;
using TreeItemEnum = RenbeZo.Models.Enums.TreeItemType;
using DJLimitTypeEnum = RenbeZo.Models.Enums.RestrictedTypeEnum;

namespace RenbeZo.Services
{
    public class ServiceConflicts
    {
        /// <summary>
        /// The detector is static, so every ServiceConflicts instance and the static
        /// IsForbidWeekCourse and IsForbidWeekcourse methods read and refill the same subsection
        /// list, the same class-middle list and the same ignore-id cache. A list loaded through one
        /// instance is therefore already present for calls made through any other instance or
        /// through the static methods.
        /// </summary>
        static PkWeekcourseDetectingService wcds = new PkWeekcourseDetectingService();
        /// <summary>
        /// 对调查询
        /// </summary>
        ServiceConflictsDao daoConflicts = new ServiceConflictsDao();
        /// <summary>
        /// 获取周课数据
        /// </summary>
        ServiceMiddleCourseGridDao daoServiceMiddleCourseGrid = new ServiceMiddleCourseGridDao();
        /// <summary>
        /// Returns the shared detector. ChecklistForbidding clears the ignore ids through this
        /// property, which reaches the same object that the static week-course checks fill.
        /// </summary>
        public static PkWeekcourseDetectingService PkWeekcourseDetectingInstance
        {
            get { return wcds; }
        }

        /// <summary>
        /// 查询同一时间冲突
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="allResults"></param>
        /// <param name="dragCie"></param>
        /// <param name="isDragObj"></param>
        /// <returns></returns>
        public List<ConflictInfo> IsConflictsOnSameTime(string termId, List<ScheduleResult> allResults, CourseInfo dragCie, bool isDragObj)
        {
            List<ConflictInfo> listConflicts = new List<ConflictInfo>();
            // An empty input returns an empty list at once, without sorting or grouping.
            if (allResults.Count < 1) { return listConflicts; }

            // Sorting by day, knob and time type and then grouping on the same three property
            // names puts all lessons of one cell into one dictionary bucket. Week is not among the
            // key names, so lessons of different weeks at the same day, knob and time type are
            // checked together. The reassignment makes allResults a new list, so the Clear before
            // returning empties only this sorted copy and leaves the caller's list as it was.
            allResults = allResults.OrderBy(c => c.day).ThenBy(c => c.knob).ThenBy(c => c.timeType).ToList();
            string[] groupNames = new string[] { "day", "knob", "timeType" };
            Dictionary<string, List<ScheduleResult>> dicGroupSchedulerResult = CommonHelper.DataHelper.GroupEntityRows2<ScheduleResult>(allResults, groupNames);
            foreach (KeyValuePair<string, List<ScheduleResult>> itemDicScheduleresult in dicGroupSchedulerResult)
            {
                List<ScheduleResult> schedulerResult = itemDicScheduleresult.Value;
                // The helper merges each bucket before checking. A null or empty merged result
                // skips the bucket and adds no conflicts.
                schedulerResult = DataTypeConvertHelper.MergeGroupArrangesForConflict(schedulerResult);
                if (schedulerResult != null && schedulerResult.Count > 0)
                {
                    var schedulerresultitem = schedulerResult.FirstOrDefault();
                    if (schedulerresultitem != null)
                    {
                        int week = schedulerresultitem.week;
                        int day = schedulerresultitem.day;
                        int knob = schedulerresultitem.knob;
                        int timeType = schedulerresultitem.timeType;
                        //去重
                        List<ScheduleResult> schedulerResultNew = schedulerResult.Distinct().ToList();
                        List<ConflictInfo> conflictInfos = null;
                        // CheckSameTime2 assigns a fresh list to its out parameter before anything
                        // else, so AddRange never receives null even when the bucket yields no
                        // conflicts.
                        CheckSameTime2(schedulerResultNew, dragCie, out conflictInfos, isDragObj);
                        listConflicts.AddRange(conflictInfos);
                    }
                }
            }
            // The returned list does not refer to allResults, so clearing the sorted copy here
            // leaves the result intact.
            allResults.Clear();
            return listConflicts;
        }
        #region 校验目标占用状态
        /// <summary>
        /// 校验目标占用状态
        /// </summary>
        /// <param name="result"></param>
        /// <param name="viewLevel"></param>
        /// <param name="objectId"></param>
        /// <param name="dragCie"></param>
        /// <param name="isDrag"></param>
        /// <returns></returns>
        public List<ConflictInfo> IsOccupy(List<CourseInfo> result, ViewLevelEnum viewLevel, string objectId, CourseInfo dragCie, bool isDrag)
        {
            // Walks the courses of the target cell and adds at most one conflict per course. The
            // first branch fires when another user scheduled the course, its teaching class is
            // outside the current user's admin domain, and it belongs to the viewed object. The
            // second fires only for a course of the dragged teaching class that is inside the
            // admin domain, which marks a swap of the course with itself. A course that matches
            // neither branch adds nothing.
            List<ConflictInfo> list = new List<ConflictInfo>();
            foreach (var courseInfo in result)
            {
                //排课人不是自己
                if (courseInfo.ScheduleUserId != CommonConst.UserId && !CommonConst.AdminDomainTeachClassId.Contains(courseInfo.TeachClassId) && ViewLevelObject(viewLevel, objectId, courseInfo))
                {
                    string format = "排课老师：{0},已占用此节";
                    ConflictInfo conflict = new ConflictInfo();
                    conflict.ConflicReason = string.Format(format, CommonDataHelper.GetTeacherName(courseInfo.ScheduleUserId));
                    conflict.ConflictType = Enum_ConflictType.OccupyTarget;
                    // The conflict carries only the cell position. For an enum, GetHashCode
                    // returns its underlying value, so timeType receives the numeric time type.
                    conflict.ConflictOne = new ScheduleResult { day = courseInfo.WeekDay, knob = courseInfo.Section, timeType = courseInfo.TimeType.GetHashCode() };
                    list.Add(conflict);
                }
                else if (courseInfo.TeachClassId.Equals(dragCie.TeachClassId) && CommonConst.AdminDomainTeachClassId.Contains(courseInfo.TeachClassId))
                {
                    string format = "同一门课程，无需对调";
                    ConflictInfo conflict = new ConflictInfo();
                    conflict.ConflicReason = string.Format(format, CommonDataHelper.GetTeacherName(courseInfo.ScheduleUserId));
                    conflict.ConflictType = Enum_ConflictType.OriginalAdjustment;
                    conflict.ConflictOne = new ScheduleResult { day = courseInfo.WeekDay, knob = courseInfo.Section, timeType = courseInfo.TimeType.GetHashCode() };
                    list.Add(conflict);
                }
            }
            return list;
        }
        #endregion

        /// <summary>
        /// -检查同一时间冲突
        /// </summary>
        /// <param name="listResults">当前节所有排课数据</param>
        /// <param name="dragitem">+本次排课数据</param>
        /// <param name="listConflicts">返回冲突结果集</param>
        /// <param name="isDragObj">是否产生拖拽排课的冲突话术</param>
        public void CheckSameTime2(List<ScheduleResult> listResults, CourseInfo dragitem, out List<ConflictInfo> listConflicts, bool isDragObj = true)
        {
            // The out list is created before the early return, so callers always get a list, and
            // it is empty when listResults is null or empty. Each existing result can add up to
            // three entries, one each for shared admin classes, shared teachers and shared rooms.
            // Every entry pairs the existing lesson (ConflictOne) with the dragged course
            // converted to a ScheduleResult (ConflictOther).
            listConflicts = new List<ConflictInfo>();
            if (listResults == null || listResults.Count == 0) { return; }
            List<ScheduleResult> schedulerResult = new List<ScheduleResult>();
            foreach (var result in listResults)
            {
                // The existing lesson's admin class ids come from its comma string. Below they are
                // intersected with the dragged course's AdminClassIds to find classes booked twice
                // in this cell.
                List<string> adminclasslist = CommonHelper.DataHelper.SpliteData(result.adminClassIdStr);
                //批量操作时，拖拽数据与当前单元格数据相同时，过滤
                if (!string.IsNullOrEmpty(result.GroupNo) && result.GroupNo == dragitem.GroupNo)
                {
                    // A result with the same non-empty GroupNo as the dragged item belongs to the
                    // same batch. It is skipped entirely, so it can never conflict with the
                    // dragged course on classes, teachers or rooms.
                    continue;
                }
                ConflictInfo conflict1 = null;
                Enum_ConflictType ExConditionType1 = Enum_ConflictType.Adminclass;
                int sameDatas1 = 0;
                IEnumerable<string> sameids1 = adminclasslist.Intersect(dragitem.AdminClassIds);
                sameDatas1 = sameids1.Count();
                // The slot text is built once per result with week 0, from its day, time type and
                // knob, and the same text is passed to every reason for that result.
                string at1 = CommonHelper.DataHelper.FormatWeekPromptInfo(0, result.day, result.timeType, result.knob, "{0}{1}第{2}节");
                if (sameDatas1 > 0)
                {
                    // A result with lockType 2, no teaching class and the current user as owner is
                    // exempt. The continue leaves the whole loop body, so the teacher and room
                    // checks are skipped for that result as well. The same test appears in the
                    // teacher and room branches because it runs only after an overlap is found,
                    // and a result that shares no class reaches those checks unchanged.
                    if (result.lockType == 2 && string.IsNullOrEmpty(result.teachclassId) && result.userId == CommonConst.UserId)
                    {
                        continue;
                    }
                    ExConditionType1 = Enum_ConflictType.Adminclass;
                    if (sameDatas1 > 0)
                    {
                        conflict1 = new ConflictInfo();
                        conflict1.CourseInfo = dragitem;
                        conflict1.ConflictOne = result;
                        conflict1.ConflictOther = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(dragitem);
                        conflict1.ConflictType = ExConditionType1;
                        conflict1.ObjectIds = sameids1.ToList();
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(GenTimepointConflictReason(sameids1, at1, ExConditionType1, result));
                        // With isDragObj the reason has two lines: the first describes the clash
                        // from the existing lesson's side, and the second, after a newline,
                        // describes the same ids from the dragged course's side. Without the flag
                        // only the existing side is described.
                        if (isDragObj)
                        {
                            sb1.Append("\n");
                            sb1.Append(GenTimepointConflictReason(sameids1, at1, ExConditionType1, conflict1.ConflictOther));
                        }
                        conflict1.ConflicReason = sb1.ToString();
                        listConflicts.Add(conflict1);
                    }
                }
                sameids1 = null;
                #region 校验教师

                int sameDatas = 0;
                //ssr用专任
                List<string> membertecherlist = CommonHelper.DataHelper.TeacherSpliteData(result.majorTeaIdStr, result.adjuvantTeaIdStr);
                // The teacher ids merge the existing lesson's major and assistant strings, so a
                // shared teacher in either role counts. They are matched against the dragged
                // course's TeacherId list.
                IEnumerable<string> sameids = membertecherlist.Intersect(dragitem.TeacherId);
                sameDatas = sameids.Count();
                if (sameDatas > 0)
                {
                    if (result.lockType == 2 && string.IsNullOrEmpty(result.teachclassId) && result.userId == CommonConst.UserId)
                    {
                        continue;
                    }
                    #region MyRegion

                    ExConditionType1 = Enum_ConflictType.Teacher;
                    if (sameDatas > 0)
                    {

                        conflict1 = new ConflictInfo();
                        conflict1.CourseInfo = dragitem;
                        conflict1.ConflictOne = result;
                        conflict1.ConflictOther = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(dragitem);
                        conflict1.ConflictType = ExConditionType1;
                        conflict1.ObjectIds = sameids.ToList();
                        StringBuilder sb1 = new StringBuilder();
                        sb1.Append(GenTimepointConflictReason(sameids, at1, ExConditionType1, result));
                        if (isDragObj)
                        {
                            sb1.Append("\n");
                            sb1.Append(GenTimepointConflictReason(sameids, at1, ExConditionType1, conflict1.ConflictOther));
                        }
                        conflict1.ConflicReason = sb1.ToString();
                        listConflicts.Add(conflict1);
                    }

                    #endregion
                }
                sameids = null;
                #endregion
                #region 校验教室
                int sameDatas2 = 0;
                //cc 代表多个
                if (!string.IsNullOrEmpty(result.classRoomIdStr))
                {
                    // Rooms are checked only when the existing lesson names rooms, so a lesson
                    // without rooms can clash on classes or teachers but never on rooms. The room
                    // conflict uses its own variables and is added alongside any class or teacher
                    // conflict for the same result.
                    List<string> classroomIdList = CommonHelper.DataHelper.SpliteData(result.classRoomIdStr);
                    IEnumerable<string> sameids2 = classroomIdList.Intersect(dragitem.ClassRoomId);
                    sameDatas2 = sameids2.Count();
                    if (sameDatas2 > 0)
                    {
                        if (result.lockType == 2 && string.IsNullOrEmpty(result.teachclassId) && result.userId == CommonConst.UserId)
                        {
                            continue;
                        }
                        ExConditionType1 = Enum_ConflictType.ClassRoom;
                        if (sameDatas2 > 0)
                        {
                            ConflictInfo conflict2 = new ConflictInfo();
                            conflict2.CourseInfo = dragitem;
                            conflict2.ConflictOne = result;
                            conflict2.ConflictOther = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(dragitem);
                            conflict2.ConflictType = ExConditionType1;
                            conflict2.ObjectIds = sameids2.ToList();
                            StringBuilder sb2 = new StringBuilder();
                            sb2.Append(GenTimepointConflictReason(sameids2, at1, ExConditionType1, result));
                            if (isDragObj)
                            {
                                sb2.Append("\n");
                                sb2.Append(GenTimepointConflictReason(sameids2, at1, ExConditionType1, conflict2.ConflictOther));
                            }
                            conflict2.ConflicReason = sb2.ToString();
                            listConflicts.Add(conflict2);
                        }
                    }
                    sameids2 = null;
                }

                #endregion

            }

        }

        /// <summary>
        /// Reports each cached lesson that uses any of the candidate rooms. The test calls
        /// String.Contains on the lesson's comma-joined room text, so a candidate id matches
        /// whenever it appears as part of that text. The candidate side is a bare ScheduleResult
        /// that holds only the joined candidate ids and becomes ConflictOne. The cached lesson
        /// becomes ConflictOther and supplies the course, teachers and classes for the reason.
        /// </summary>
        public void CheckClassroomSameTime(IEnumerable<ScheduleResult> listResults, IEnumerable<string> classroomid, out List<ConflictInfo> listConflicts)
        {

            listConflicts = new List<ConflictInfo>();
            Enum_ConflictType conflictType = Enum_ConflictType.ClassRoom;
            foreach (var cacheResult in listResults)
            {
                int SameData1 = 0;
                SameData1 = classroomid.Cast<string>().Where(cacheId => cacheResult.classRoomIdStr.Contains(cacheId)).Count();
                if (SameData1 > 0)
                {
                    ConflictInfo conflict = new ConflictInfo();
                    ScheduleResult candidateRooms = new ScheduleResult();
                    candidateRooms.classRoomIdStr = string.Join(",", classroomid);
                    conflict.ConflictOne = candidateRooms;
                    conflict.ConflictOther = cacheResult;
                    conflict.ConflictType = conflictType;
                    conflict.ConflicReason = GenTimepointConflictReason(candidateRooms, cacheResult, conflictType);
                    listConflicts.Add(conflict);
                }
            }
        }
        /// <summary>
        /// 统一生成时间节点冲突提示话术
        /// </summary>
        /// <param name="sameids">相同数据data</param>
        /// <param name="at">时间节点文案</param>
        /// <param name="conflictType">冲突类型</param>
        /// <param name="courseModel">对象数据</param>
        /// <returns></returns>
        private string GenTimepointConflictReason(IEnumerable<string> sameids, string at, Enum_ConflictType conflictType, ScheduleResult courseModel)
        {
            // Builds a CheckSameTime2 reason: CommonDataHelper turns the shared ids and the lesson
            // into colliding course models, groups them into display lines for the clash kind, and
            // the lines are joined with newlines. The teacher case uses the major-teacher
            // collision kind. Any type other than teacher, admin class or room returns an empty
            // string.
            string desc = string.Empty;
            switch (conflictType)
            {
                case Enum_ConflictType.Teacher:
                    List<ScheduleResult> teacheritems = CommonDataHelper.GetCollisionCourseModel(sameids.ToList(), courseModel, CourseCollisionType.CourseMajorTeacher);
                    List<string> teacheritemsstring = CommonDataHelper.GroupRoomString(teacheritems, CourseCollisionType.CourseMajorTeacher);
                    desc = string.Join("\n", teacheritemsstring);
                    break;
                case Enum_ConflictType.Adminclass:
                    List<ScheduleResult> adminclassitems = CommonDataHelper.GetCollisionCourseModel(sameids.ToList(), courseModel, CourseCollisionType.AdminClass);
                    List<string> adminclassitemsstring = CommonDataHelper.GroupRoomString(adminclassitems, CourseCollisionType.AdminClass);
                    desc = string.Join("\n", adminclassitemsstring);
                    break;
                case Enum_ConflictType.ClassRoom:
                    List<ScheduleResult> classroomitems = CommonDataHelper.GetCollisionCourseModel(sameids.ToList(), courseModel, CourseCollisionType.ClassRoom);
                    List<string> classroomitemsstring = CommonDataHelper.GroupRoomString(classroomitems, CourseCollisionType.ClassRoom);
                    desc = string.Join("\n", classroomitemsstring);
                    break;
            }
            return desc;
        }
        /// <summary>
        /// 获取冲突话术
        /// </summary>
        /// <param name="one"></param>
        /// <param name="other"></param>
        /// <param name="conflictType"></param>
        /// <returns></returns>
        private string GenTimepointConflictReason(ScheduleResult one, ScheduleResult other, Enum_ConflictType conflictType)
        {
            // Builds the one-line reason used by CheckClassroomSameTime. Here `one` is the
            // candidate side and `other` is the existing lesson. Depending on the clash type, the
            // text names the shared objects, the classes concerned, the other lesson's course, and
            // its rooms or teachers. Any other type returns an empty string.
            string desc = "";
            List<string> intersectOnes = new List<string>();
            List<string> intersecOthers = new List<string>();

            string classNames = string.Empty;
            string teaName = string.Empty;
            string adminClassName = string.Empty;
            // The looked-up course name is printed only in the room case. The teacher and class
            // cases print other.CourseName as stored on the lesson.
            string otherCourseName = CommonDataHelper.GetCourseName(other.CourseId);
            string teaName2 = string.Empty;
            string classRoomStr = "无需教室";
            //先判断教室是否安排，如果是在判断时间节点是否冲突

            #region 场景：A教师1节，B课程有三个教室，A教师安排在这节课

            if (!string.IsNullOrEmpty(other.classRoomIdStr))
            {
                // The room text stays "无需教室" when the other lesson has no room string or its first
                // comma item is empty. Otherwise it is reset to null, and each room that resolves
                // appends building/name with no separator: rooms A/101 and B/202 give
                // "A/101B/202". If no id resolves, the value stays null, which string.Format
                // prints as empty.
                string[] classArr = other.classRoomIdStr.Split(',');
                if (classArr != null && classArr.Count() > 0 && !string.IsNullOrEmpty(classArr[0]))
                {
                    classRoomStr = null;
                    string[] classIds = classArr;
                    foreach (string id in classIds)
                    {
                        ClassRoomInfo classRoom = CommonDataHelper.GetClassRoom(id);
                        if (classRoom != null)
                        {
                            classRoomStr += classRoom.BuildingName + "/" + classRoom.Name;
                        }
                    }
                }
            }
            #endregion


            string at = "";

            List<string> intersecs = new List<string>();
            List<string> intersectNames = new List<string>();
            switch (conflictType)
            {
                case Enum_ConflictType.Teacher:

                    // The shared teachers are the intersection of both sides' major and assistant
                    // ids. Their names, joined with commas, open the message.
                    intersectOnes = DataHelper.TeacherSpliteData(one.majorTeaIdStr, one.adjuvantTeaIdStr);
                    intersecOthers = DataHelper.TeacherSpliteData(other.majorTeaIdStr, other.adjuvantTeaIdStr);
                    intersecs = intersectOnes.Intersect(intersecOthers).ToList();
                    foreach (var teaId in intersecs)
                    {
                        teaName = GetUserName(teaId);
                        intersectNames.Add(teaName);
                    }
                    at = string.Join(",", intersectNames);
                    #region 场景：A教师1节，逐个占用B课程的3个班级

                    // The class names of `one` are concatenated with no separator, so classes
                    // named X and Y appear as "XY". Ids that do not resolve are left out.
                    string[] adminClassIds = one.adminClassIdStr.Split(',');
                    if (adminClassIds != null && adminClassIds.Count() > 0)
                    {
                        foreach (var id in adminClassIds)
                        {
                            ClassInfo adminClass = CommonDataHelper.GetAdminClass(id);
                            if (adminClass != null)
                            {
                                classNames += adminClass.Name;
                            }

                        }
                    }

                    #endregion
                    // A course that is not any-elective gets the class names in its message, while
                    // an any-elective course prints only the teachers, the course and the rooms.
                    // This branch tests one.courseType, whereas the room case tests
                    // other.courseType.
                    if (one.courseType != ElectiveTypeEnum.AnyElective)
                    {

                        string format = "\" {0}\"已安排\"{1}\"的\"{2}\"({3})";
                        desc = string.Format(format, at, classNames, other.CourseName, classRoomStr);
                    }
                    else
                    {
                        string format = "\"{0}\",已安排\" {1}\"({2})";
                        desc = string.Format(format, at, other.CourseName, classRoomStr);
                    }

                    break;
                case Enum_ConflictType.Adminclass:
                    // The shared classes come from the two admin class strings and are named
                    // through GetAdminClassName. The other lesson's major and then assistant
                    // teachers are looked up one by one and listed next to the room text.
                    intersectOnes = DataHelper.SpliteData(one.adminClassIdStr);
                    intersecOthers = DataHelper.SpliteData(other.adminClassIdStr);
                    intersecs = intersectOnes.Intersect(intersecOthers).ToList();
                    at = "班级";
                    foreach (var admClassId in intersecs)
                    {
                        adminClassName = GetAdminClassName(admClassId);
                        intersectNames.Add(adminClassName);
                    }
                    List<string> teas = new List<string>();

                    #region 场景：A课程占用B课程的3个班级，1节，B课程只安排1个老师

                    if (!string.IsNullOrEmpty(other.majorTeaIdStr))
                    {
                        string[] teadIds = other.majorTeaIdStr.Split(',');
                        foreach (var id in teadIds)
                        {
                            teas.Add(CommonDataHelper.GetTeacherName(id));
                        }
                    }
                    if (!string.IsNullOrEmpty(other.adjuvantTeaIdStr))
                    {
                        string[] assistantsIds = other.adjuvantTeaIdStr.Split(',');
                        foreach (var id in assistantsIds)
                        {
                            teas.Add(CommonDataHelper.GetTeacherName(id));
                        }
                    }
                    string format2 = "\"{0}\"已安排\"{1}\"({2},{3})";
                    desc = string.Format(format2, string.Join(",", intersectNames), other.CourseName, string.Join(",", teas), classRoomStr);


                    #endregion
                    break;
                case Enum_ConflictType.ClassRoom:
                    // The shared rooms are named through GetClassRoomName. The other lesson's
                    // classes are concatenated into classNames, and its major and assistant
                    // teachers are listed in teas2.
                    intersectOnes = DataHelper.SpliteData(one.classRoomIdStr);
                    intersecOthers = DataHelper.SpliteData(other.classRoomIdStr);
                    intersecs = intersectOnes.Intersect(intersecOthers).ToList();
                    at = "教室";
                    foreach (var classRoomId in intersecs)
                    {

                        string roomName = GetClassRoomName(classRoomId);
                        intersectNames.Add(roomName);
                    }
                    #region 场景：A课程1节，有1个班级，B课程占用1节，1节3个班级。班级和教室一起计算冲突
                    // For a room clash, the other lesson's class names are concatenated into
                    // classNames and shown as the owner of the clash.
                    if (!string.IsNullOrEmpty(other.adminClassIdStr))
                    {
                        string[] otherAdminClassIds = other.adminClassIdStr.Split(',');
                        if (otherAdminClassIds != null && otherAdminClassIds.Count() > 0)
                        {
                            foreach (var id in otherAdminClassIds)
                            {
                                ClassInfo adminClass = CommonDataHelper.GetAdminClass(id);
                                if (adminClass != null)
                                {
                                    classNames += adminClass.Name;
                                }

                            }
                        }
                    }
                    #endregion
                    #region 场景：A课程1节，B课程占用该节，2个教师，B课程1节


                    List<string> teas2 = new List<string>();
                    if (!string.IsNullOrEmpty(other.majorTeaIdStr))
                    {
                        string[] teadIds = other.majorTeaIdStr.Split(',');
                        foreach (var id in teadIds)
                        {
                            teas2.Add(CommonDataHelper.GetTeacherName(id));
                        }
                    }
                    if (!string.IsNullOrEmpty(other.adjuvantTeaIdStr))
                    {
                        string[] assistantsIds = other.adjuvantTeaIdStr.Split(',');
                        foreach (var id in assistantsIds)
                        {
                            teas2.Add(CommonDataHelper.GetTeacherName(id));
                        }
                    }

                    #endregion

                    // Here the elective test uses the other lesson's course type. A lesson that is
                    // not any-elective shows rooms, classes, course and teachers, while an
                    // any-elective lesson leaves out the classes.
                    if (other.courseType != ElectiveTypeEnum.AnyElective)
                    {
                        string format = "\"{0}\"已安排\"{1}\"的\"{2}\"({3})";
                        desc = string.Format(format, string.Join(",", intersectNames), classNames, otherCourseName, string.Join(",", teas2));
                    }
                    else
                    {
                        string format = "\"{0}\"已安排\"{1}\"({2})";
                        desc = string.Format(format, string.Join(",", intersectNames), otherCourseName, string.Join(",", teas2));
                    }
                    break;
            }
            return desc;
        }

        /// <summary>
        /// 获取教师名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetUserName(string id)
        {
            // The name helpers follow the same pattern: a null or empty id gives "未知", otherwise
            // colons are removed before the CommonDataHelper lookup, so "T01:" and "T01" resolve
            // to the same name.
            if (string.IsNullOrEmpty(id))
            {
                return "未知";
            }
            id = id.Replace(":", "");
            return CommonDataHelper.GetTeacherName(id);
        }
        /// <summary>
        /// 获取课程名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetCourseNameById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return "未知";
            }
            id = id.Replace(":", "");
            return CommonDataHelper.GetCourseName(id);
        }
        /// <summary>
        /// 获取行政班名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetAdminClassName(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return "未知";
            }
            id = id.Replace(":", "");
            return CommonDataHelper.GetAdminClassName(id);
        }
        /// <summary>
        /// 获取教室名称
        /// </summary>
        /// <param name="id"></param>
        /// <returns>所在楼+教室名</returns>
        private string GetClassRoomName(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return "未知";
            }
            id = id.Replace(":", "");
            return CommonDataHelper.GetClassRoomName(id, false);
        }
        /// <summary>
        /// 检查空间互斥冲突
        /// </summary>
        /// <param name="listResults">源数据</param>
        /// <param name="cie">目标数据</param>
        /// <param name="classroom">目标拖拽教室</param>
        /// <returns></returns>
        public List<ConflictInfo> CheckExcludeTeachers(string termId, List<ScheduleResult> listResults, CourseInfo cie, IEnumerable<string> classroom)
        {
            // Writes the target rooms into the dragged course before checking. A theory class
            // takes them on itself, while any other class sets them only on its experiment-room
            // sub-courses. This changes the caller's CourseInfo object, so the new room ids stay
            // on it after the call.
            if (cie.TeachClassType == TeachClassTypeEnum.TheoryClass)
            {
                cie.ClassRoomIds = string.Join(",", classroom);
            }
            else
            {
                //带实验
                foreach (var courseitem in cie.CouserInfos)
                {
                    if (courseitem.ClassRoomType == ClassRoomTypeEnum.Experiment)
                    {
                        courseitem.ClassRoomIds = string.Join(",", classroom);
                    }
                }
            }
            return CheckExcludeTeachers(termId, listResults, cie);
        }
        /// <summary>
        /// 检查空间互斥冲突
        /// </summary>
        /// <param name="listResults">源数据</param>
        /// <param name="cie">拖拽数据</param>
        /// <returns></returns>
        public List<ConflictInfo> CheckExcludeTeachers(string termId, List<ScheduleResult> listResults, CourseInfo cie)
        {
            // Checks each mutual-exclusion rule that involves the dragged course against every
            // lesson in listResults. A rule applies when its A or B id is among cie.ObjectIds.
            // Each lesson's teacher and room ids are then searched for the opposite side, and each
            // hit adds one conflict, so one lesson can appear once for every rule it matches.
            List<ConflictInfo> __retList = new List<ConflictInfo>();
            List<PkScheduleLimitMutually> mutuallyList = PkConditionService.Instance.MutuallyBan;
            // No rules or no dragged course gives an empty result. The rule list is read before
            // cie is checked for null.
            if (mutuallyList.Count < 1) { return __retList; }
            if (cie == null) { return __retList; }
            // The dragged course is converted once, and the same ScheduleResult object becomes
            // ConflictOther of every conflict returned.
            ScheduleResult srConverCie = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(cie);
            bool isLimitTypeA = false;
            List<string> parentObjectIds = cie.ObjectIds;
            foreach (var item in mutuallyList)
            {

                List<string> currentObjectIds = new List<string>() { item.LIMIT_TYPE_A_ID, item.LIMIT_TYPE_B_ID };
                #region MyRegion
                if (cie != null)
                {
                    var intersects = parentObjectIds.Intersect(currentObjectIds);
                    if (intersects.Count() < 1) { continue; }
                    // Choice of side: when the dragged course holds the rule's A id, the lessons
                    // are searched for B, otherwise for A. If it holds both ids, A takes
                    // precedence and only B is searched. Example: with A=T1 and B=T2, a dragged
                    // course taught by T1 and a lesson taught by T2 produce a conflict, and a
                    // lesson taught by T1 produces none.
                    isLimitTypeA = parentObjectIds.Contains(item.LIMIT_TYPE_A_ID);
                }
                #endregion
                foreach (var sr in listResults)
                {
                    List<string> excludeIds = new List<string>();
                    // Teacher and room ids go into one pool, so a rule's id is found whether it
                    // names a teacher or a room, whatever the rule's type.
                    List<string> ids = CommonHelper.DataHelper.TeacherSpliteData(sr.majorTeaIdStr, sr.adjuvantTeaIdStr);
                    excludeIds.AddRange(ids);
                    ids = CommonHelper.DataHelper.SpliteData(sr.classRoomIdStr);
                    excludeIds.AddRange(ids);
                    Enum_ConflictType conflictType = Enum_ConflictType.Teacher;
                    // Type 2 becomes ExcludeTeacher and type 4 becomes ExcludeClassRoom. Any other
                    // LIMIT_TYPE keeps the plain Teacher type set above.
                    switch (item.LIMIT_TYPE)
                    {
                        case 2:
                            conflictType = Enum_ConflictType.ExcludeTeacher;
                            break;
                        case 4:
                            conflictType = Enum_ConflictType.ExcludeClassRoom;
                            break;
                    }
                    if (isLimitTypeA)
                    {
                        if (excludeIds.Contains(item.LIMIT_TYPE_B_ID))
                        {

                            ConflictInfo conflictInfo = null;
                            conflictInfo = new ConflictInfo();
                            conflictInfo.ConflictOne = sr;
                            conflictInfo.ConflictOther = srConverCie;
                            conflictInfo.ConflictType = conflictType;
                            conflictInfo.ConflicReason = GetExcludeReason(item.LIMIT_TYPE_A_ID, item.LIMIT_TYPE_B_ID, item.LIMIT_TYPE);
                            __retList.Add(conflictInfo);
                        }
                    }
                    else
                    {
                        if (excludeIds.Contains(item.LIMIT_TYPE_A_ID))
                        {
                            ConflictInfo conflictInfo = null;
                            conflictInfo = new ConflictInfo();
                            conflictInfo.ConflictOne = sr;
                            conflictInfo.ConflictOther = srConverCie;
                            conflictInfo.ConflictType = conflictType;
                            conflictInfo.ConflicReason = GetExcludeReason(item.LIMIT_TYPE_A_ID, item.LIMIT_TYPE_B_ID, item.LIMIT_TYPE);
                            __retList.Add(conflictInfo);
                        }
                    }
                }
            }
            return __retList;
        }
        /// <summary>
        /// 获取互斥冲突提示话术
        /// </summary>
        /// <param name="aid"></param>
        /// <param name="bid"></param>
        /// <param name="excondType"></param>
        /// <returns></returns>
        private string GetExcludeReason(string aid, string bid, int excondType)
        {
            // The wording is chosen by comparing the numeric rule type with the restricted-type
            // enum values for classroom and teacher. Any other type returns an empty string. The
            // null checks concern the CommonDataHelper lookups, because the name helpers return
            // "未知" for empty ids and never return null for them.
            string reason = "";
            string classroomformat = "教室'{0}'和'{1}'互斥";
            string teacherformat = "教师'{0}'和'{1}'互斥";
            if (excondType == (int)(DJLimitTypeEnum.Classroom))
            {
                string classname1 = GetClassRoomName(aid);
                string classname2 = GetClassRoomName(bid);
                if (classname1 != null && classname2 != null)
                {
                    reason = string.Format(classroomformat, classname1, classname2);
                }
            }
            else if (excondType == (int)(DJLimitTypeEnum.Teacher))
            {
                string classname1 = GetUserName(aid);
                string classname2 = GetUserName(bid);
                if (classname1 != null && classname2 != null)
                {
                    reason = string.Format(teacherformat, classname1, classname2);
                }
            }
            return reason;
        }
        /// <summary>
        /// 课程禁排检查
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="enumDimension"></param>
        /// <param name="objectId"></param>
        /// <param name="lists"></param>
        /// <param name="week"></param>
        ///<param name="cinfo">当前拖拽课程对象</param>
        /// <returns></returns>
        public List<ConflictInfo> ChecklistForbidding(string termId, ViewLevelEnum enumDimension, List<string> objectId, List<ScheduleResult> lists, int week, CourseInfo cinfo = null)
        {
            // Collects three kinds of bans for the dragged course in a fixed order:
            // teaching-process bans on its admin classes for the week, week-course blocks, then
            // static arrange bans for the given object ids. The shared detector's ignore-id cache
            // is cleared after the week-course check and before the static check, so the next
            // week-course check starts from a cleared cache.
            List<ConflictInfo> conflicts = new List<ConflictInfo>();

            TreeItemEnum viewTreeItemEnum = DataTypeConvertHelper.ConvertViewEnumToTreeItemEnum(enumDimension);
            // IsForbidAdminclass returns an empty list when cinfo is null.
            List<ConflictInfo> admin = IsForbidAdminclass(termId, week, cinfo);
            List<ConflictInfo> weekCourses = IsForbidWeekCourse(week, new List<CourseInfo>() { cinfo });

            //调先清除ID缓存
            if (PkWeekcourseDetectingInstance != null)
            {
                PkWeekcourseDetectingInstance.ClearDictIgnoreIds();
            }

            // The dragged course is passed along so that course-level bans can be filtered by its
            // course type and execute term.
            List<ConflictInfo> result = GetForbidStatic3(objectId, cinfo);

            // The result lists admin-class bans first, then week-course conflicts, then static
            // bans.
            conflicts.AddRange(admin);
            conflicts.AddRange(weekCourses);
            conflicts.AddRange(result);
            return conflicts;
        }


        /// <summary>
        /// 是否周课禁用
        /// </summary>
        /// <param name="week"></param>
        /// <param name="courses"></param>
        /// <returns></returns>
        public static List<ConflictInfo> IsForbidWeekCourse(int week, IEnumerable<CourseInfo> courses)
        {
            // For each course that the shared detector marks as a week course in this week,
            // reports the course's admin classes and rooms that appear in the detector's
            // ListWeekCourseResIds. Classes add at most one conflict per course, and rooms add at
            // most one more. A null courses collection returns an empty list.
            List<ConflictInfo> ret = new List<ConflictInfo>();


            if (courses == null)
            {
                return ret;
            }

            // Loads the detector's subsection and class-middle lists from PkConditionService when
            // either is missing or empty. Both are replaced together, so one empty list causes
            // both to be reloaded.
            if (wcds.ListSubsections == null || wcds.ListSubsections.Count == 0 ||
                    wcds.PkAdminTeachclassMiddle == null || wcds.PkAdminTeachclassMiddle.Count == 0)
            {
                wcds.ListSubsections = PkConditionService.Instance.PkSubsection;
                wcds.PkAdminTeachclassMiddle = PkConditionService.Instance.PkClassMiddle;
            }

            List<CourseInfo> courseList = courses.ToList();

            for (int i = 0; i < courseList.Count; i++)
            {
                CourseInfo course = courseList[i];
                bool isWeek = wcds.IsIgnoreWeekcourse(course, week);
                if (isWeek)
                {
                    // The id list is read only after the detector has evaluated this course for
                    // the week.
                    List<string> ignoreIds = wcds.ListWeekCourseResIds;
                    List<string> adminClassIds = course.AdminClassIds;
                    List<string> classRoomIds = new List<string>();
                    if (ignoreIds != null && adminClassIds != null)
                    {
                        // Example: ignore ids {C1, R3}, course classes {C1, C2} and rooms {R3}.
                        // The classes narrow to {C1} and give one class message, and the room
                        // check finds R3 and gives one room message. Both conflicts share one
                        // ScheduleResult that holds only the week and the narrowed class ids.
                        adminClassIds = ignoreIds.Intersect(adminClassIds).ToList();
                        classRoomIds = course.ClassRoomId.ToList();
                        ScheduleResult sr = new ScheduleResult();
                        sr.week = week;
                        sr.adminClassIdStr = string.Join(",", adminClassIds);

                        if (adminClassIds != null && adminClassIds.Count > 0)
                        {
                            adminClassIds = ignoreIds.Intersect(adminClassIds).ToList();
                            if (adminClassIds != null && adminClassIds.Count > 0)
                            {
                                ConflictInfo cf = new ConflictInfo();
                                cf.ConflictOne = sr;
                                cf.ConflictOther = null;
                                cf.ConflictType = Enum_ConflictType.ForbidWeekCourse;
                                string className = CommonDataHelper.GetAdminClassName(adminClassIds);
                                string format = "{0},第{1}周为周课";
                                format = string.Format(format, className, week);
                                cf.ConflicReason = format;
                                ret.Add(cf);
                            }
                        }
                        if (classRoomIds != null && classRoomIds.Count > 0)
                        {
                            List<string> ignoreClassroomIds = ignoreIds.Intersect(classRoomIds).ToList();
                            if (ignoreClassroomIds != null && ignoreClassroomIds.Count > 0)
                            {
                                ConflictInfo cf = new ConflictInfo();
                                cf.ConflictOne = sr;
                                cf.ConflictOther = null;
                                cf.ConflictType = Enum_ConflictType.ForbidWeekCourse;
                                string className = CommonDataHelper.GetClassRoomName(ignoreClassroomIds);
                                string format = "‘{0}’教室,第{1}周为周课";
                                format = string.Format(format, className, week);
                                cf.ConflicReason = format;
                                ret.Add(cf);
                            }
                            classRoomIds.Clear();
                            classRoomIds = null;
                            ignoreClassroomIds.Clear();
                            ignoreClassroomIds = null;
                        }
                        ignoreIds.Clear();
                        ignoreIds = null;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 是否周课禁用[教室]
        /// </summary>
        /// <param name="week"></param>
        /// <param name="classroomIds"></param>
        /// <returns></returns>
        public static List<ConflictInfo> IsForbidWeekcourse(int week, List<string> classroomIds)
        {
            // Room-only form. Each room that the detector marks as a week-course room in this week
            // yields one conflict whose ScheduleResult holds only the week and that room id. The
            // ignore-id cache is cleared once after all rooms are checked, not between rooms.
            List<ConflictInfo> ret = new List<ConflictInfo>();


            if (classroomIds == null)
            {
                return ret;
            }

            if (wcds.ListSubsections == null || wcds.ListSubsections.Count == 0 ||
                    wcds.PkAdminTeachclassMiddle == null || wcds.PkAdminTeachclassMiddle.Count == 0)
            {
                wcds.ListSubsections = PkConditionService.Instance.PkSubsection;
                wcds.PkAdminTeachclassMiddle = PkConditionService.Instance.PkClassMiddle;
            }

            for (int i = 0; i < classroomIds.Count; i++)
            {
                string classroomId = classroomIds[i];
                bool isWeek = wcds.IsIgnoreWeekcourse(classroomId, week);
                if (isWeek)
                {
                    ScheduleResult sr = new ScheduleResult();
                    sr.week = week;
                    // Joining a one-element array yields just the id, with no comma.
                    sr.classRoomIdStr = string.Join(",", new[] { classroomId });
                    ConflictInfo cf = new ConflictInfo();
                    cf.ConflictOne = sr;
                    cf.ConflictOther = null;
                    cf.ConflictType = Enum_ConflictType.ForbidWeekCourse;
                    string className = CommonDataHelper.GetClassRoomName(classroomId, true);
                    string format = "{0},第{1}周为周课";
                    format = string.Format(format, className, week);
                    cf.ConflicReason = format;
                    ret.Add(cf);
                }
            }
            wcds.ClearDictIgnoreIds();
            return ret;
        }

        /// <summary>
        /// 行政班级是否禁用
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <param name="cinfo"></param>
        /// <returns></returns>
        public List<ConflictInfo> IsForbidAdminclass(string termId, int week, CourseInfo cinfo)
        {
            // Reports teaching-process bans for the given week on the dragged course's admin
            // classes. Only processes with IsPk false count as bans, and a ban whose class id does
            // not resolve through CommonDataHelper is skipped. Each matching ban adds one conflict
            // that carries the converted course, the ban's week and the banned class id.
            List<ConflictInfo> ret = new List<ConflictInfo>();
            if (cinfo == null) { return ret; }
            List<PkTeachingProcess> processes = PkConditionService.Instance.TeachingProcessBan;
            if (processes == null || processes.Count == 0) { return ret; }
            IEnumerable<string> admins = cinfo.AdminClassIds;
            if (admins.Count() < 1)
            {
                return ret;
            }

            IEnumerable<PkTeachingProcess> banslots = processes.Where(c => !c.IsPk);
            // The placeholder numbers are reversed against the argument order: {1} takes the week
            // and {0} the class name, so week 5 and class X read 教学进程于5周禁排“X”班级！.
            string format = "教学进程于{1}周禁排“{0}”班级！";
            foreach (var item in banslots)
            {
                //禁用当前周
                if (item.ACTIVITY_WEEK == week)
                {
                    string classId = item.TEACHING_ADMIN_CLASS_ID;
                    ClassInfo classInfo = CommonDataHelper.GetAdminClass(classId);
                    string className = "";
                    if (classInfo != null)
                    {
                        className = classInfo.Name;
                        string info = string.Format(format, className, item.ACTIVITY_WEEK);
                        if (admins != null)
                        {
                            foreach (var adminId in admins)
                            {
                                // Only the banned class id itself matches. The break limits each
                                // ban to one conflict.
                                if (adminId == classId)
                                {
                                    ConflictInfo conflict = new ConflictInfo();
                                    conflict.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(cinfo);
                                    conflict.ConflictOne.week = item.ACTIVITY_WEEK;
                                    conflict.ConflictOther = null;
                                    conflict.ObjectIds = new List<string> { classId };
                                    conflict.ConflictType = Enum_ConflictType.ForbidWeekCourse;
                                    conflict.ConflicReason = info;
                                    ret.Add(conflict);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 是否锁定的班级禁用
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <param name="adminClassIds"></param>
        /// <returns></returns>
        public static bool IsForbidAdminclassForLockAutoCopy(string termId, int week, IEnumerable<string> adminClassIds)
        {
            // Returns false when a non-Pk teaching-process ban in this week resolves to a class
            // whose id is among the given ids. In every other case, including no bans at all, no
            // ids, or bans only in other weeks, it returns true. So true means no matching ban was
            // found.
            bool isForbid = true;
            List<PkTeachingProcess> processes = PkConditionService.Instance.TeachingProcessBan;
            if (processes == null || processes.Count == 0)
            {
                isForbid = true;
                return isForbid;
            }
            IEnumerable<string> admins = adminClassIds;
            if (admins.Count() < 1)
            {
                isForbid = true;
                return isForbid;
            }

            IEnumerable<PkTeachingProcess> banslots = processes.Where(c => !c.IsPk);

            foreach (var item in banslots)
            {
                //禁用当前周
                if (item.ACTIVITY_WEEK == week)
                {
                    string classId = item.TEACHING_ADMIN_CLASS_ID;
                    ClassInfo classInfo = CommonDataHelper.GetAdminClass(classId);
                    if (classInfo != null)
                    {
                        // Bans of this week whose class is not among the given ids are skipped;
                        // the first one that names a given class ends the loop.
                        if (adminClassIds == null)
                        {
                            break;
                        }
                        // Matching uses ClassInfo.Id rather than the raw ban id. The intersection
                        // with a one-element list has at most one element, so hasid is 0 or 1.
                        int hasid = adminClassIds.Intersect(new List<string>() { classInfo.Id }).Count();
                        if (hasid <= 0)
                        {
                            continue;
                        }
                        isForbid = false;
                        break;
                    }
                }
            }
            return isForbid;
        }

        /// <summary>
        /// 周历禁排条件判定
        /// </summary>
        /// <param name="citementity">拖拽单元格数据</param>
        /// <param name="dragitem">当前拖拽的课程实体</param>
        /// <returns></returns>
        public List<ReasonInfo> CheckWeekClandarBan(CourseItemEntity citementity, CourseInfo dragitem = null)
        {
            // Checks one target cell against PkConditionService calendar bans. Slots with BAN_TYPE
            // 2 are elective-only slots. When any exist, an any-elective course outside all of
            // them gets a reason, and a course of another type inside one gets a reason too.
            // General bans are checked on their own, so one cell can return two reasons, for
            // example for a regular course on a slot that is both elective-only and generally
            // banned. A null dragitem counts as not any-elective.
            string termId = CommonConst.TermId;
            List<ReasonInfo> ret = new List<ReasonInfo>();
            //读取当前周历,进行判断
            IEnumerable<PkTeachWeekClandarBan> listBan = PkConditionService.Instance.WeekClandarBan;
            var onlyselelctbans = listBan.Where(c => c.BAN_TYPE == 2);//专门选修的禁排数据
            var othercourseBans = listBan.Where(c => c.BAN_TYPE != 2);//非专门选修的禁排数据
            bool isAnyElective = false;
            if (dragitem != null)
            {
                isAnyElective = dragitem.ELECTIVE_TYPE == ElectiveTypeEnum.AnyElective;
            }
            //校验1：专选课程禁排判定
            var anyElecSlot = onlyselelctbans.Where(c => c.TIME_TYPE == (int)citementity.TimeType && c.DAY == citementity.WeekDay && c.KNOB == citementity.Section).FirstOrDefault();
            // With no elective-only slots the elective rule is skipped, so an any-elective course
            // may go to any slot that is not generally banned.
            if (onlyselelctbans.Count() > 0)
            {
                if (isAnyElective && anyElecSlot == null)
                {
                    ReasonInfo reasonInfo = new ReasonInfo();
                    reasonInfo.Knob = citementity.Section;
                    reasonInfo.WeekDay = citementity.WeekDay;
                    reasonInfo.TimeType = citementity.TimeType;
                    // The reason's object id is the course id of the cell being checked, not of
                    // the dragged course.
                    reasonInfo.ObjectIds = new List<string>() { citementity.CourseId };
                    string timeStr = CommonHelper.DataHelper.FormatWeekPromptInfo(0, reasonInfo.WeekDay, (int)reasonInfo.TimeType, reasonInfo.Knob, "{0}{1}第{2}节");
                    reasonInfo.Reasons = new List<string>() { (timeStr + ",禁排任意选修课！") };
                    ret.Add(reasonInfo);
                }
                else if (!isAnyElective && anyElecSlot != null)
                {
                    ReasonInfo reasonInfo = new ReasonInfo();
                    reasonInfo.Knob = citementity.Section;
                    reasonInfo.WeekDay = citementity.WeekDay;
                    reasonInfo.TimeType = citementity.TimeType;
                    reasonInfo.ObjectIds = new List<string>() { citementity.CourseId };
                    string timeStr = CommonHelper.DataHelper.FormatWeekPromptInfo(0, reasonInfo.WeekDay, (int)reasonInfo.TimeType, reasonInfo.Knob, "{0}{1}第{2}节");
                    reasonInfo.Reasons = new List<string>() { (timeStr + ",只能安排任意选修课！" ) };
                    ret.Add(reasonInfo);
                }
            }
            //校验2：通用禁排判定
            if (othercourseBans.Count() > 0)
            {
                PkTeachWeekClandarBan ban = othercourseBans.Where(c => c.TIME_TYPE == (int)citementity.TimeType && c.DAY == citementity.WeekDay && c.KNOB == citementity.Section).FirstOrDefault();
                if (ban != null)
                {
                    ReasonInfo reasonInfo = new ReasonInfo();
                    reasonInfo.Knob = citementity.Section;
                    reasonInfo.WeekDay = citementity.WeekDay;
                    reasonInfo.TimeType = citementity.TimeType;
                    reasonInfo.ObjectIds = new List<string>() { citementity.CourseId };
                    string timeStr = CommonHelper.DataHelper.FormatWeekPromptInfo(0, reasonInfo.WeekDay, (int)reasonInfo.TimeType, reasonInfo.Knob, "{0}{1}第{2}节");
                    reasonInfo.Reasons = new List<string>() { (timeStr + ",周历禁排！") };
                    ret.Add(reasonInfo);
                }
            }
            return ret;
        }

        /// <summary>
        /// 单拖周历禁排条件判定
        /// </summary>
        /// <param name="dragitem">当前拖拽的课程实体</param>
        /// <param name="courseentitys">拖拽单元格数据</param>
        /// <returns></returns>
        public List<ReasonInfo> CheckWeekClandarBan(CourseInfo dragitem, IEnumerable<CourseItemEntity> courseentitys)
        {
            // Multi-cell form built on CommonDataHelper.WeekCalendarBans and the enum ban types.
            // dragitem is dereferenced before the loop, so it must not be null. Each cell yields
            // at most one ReasonInfo, which holds the prompt text and a single WeekClandarBan
            // conflict tied to the dragged course's id.
            List<ReasonInfo> ret = new List<ReasonInfo>();
            try
            {

                bool isAnyElective = dragitem.ELECTIVE_TYPE == ElectiveTypeEnum.AnyElective;
                string banAnyElectiveStr = ",禁排任意选修课！";
                string onlyAnyElectiveStr = ",只能安排任意选修课！";
                string weekBanStr = ",周历禁排！";
                //读取当前周历,进行判断
                IEnumerable<SysWeekCalendarBan> onlyselelctbans = CommonDataHelper.WeekCalendarBans.Where(c => c.BanType == WeekClandarBanType.OnlyForBanElective);//专门选修的禁排数据
                IEnumerable<SysWeekCalendarBan> othercourseBans = CommonDataHelper.WeekCalendarBans.Where(c => c.BanType != WeekClandarBanType.OnlyForBanElective);//非专门选修的禁排数据

                // hasOnlySlot is computed once for all cells. Without elective-only slots the
                // prompt stays empty, and every cell goes on to the general check.
                bool hasOnlySlot = onlyselelctbans != null && onlyselelctbans.Count() > 0;
                string strPromt = string.Empty;
                foreach (var citementity in courseentitys)
                {
                    SysWeekCalendarBan banitem = null;
                    // The prompt is reset for every cell, so text from one cell cannot produce a
                    // reason for the next.
                    strPromt = string.Empty;
                    // In this overload, general bans are checked whenever the elective rule has
                    // not already produced a prompt for the cell.
                    if (hasOnlySlot)
                    {

                        //校验1：专选课程禁排判定
                        banitem = onlyselelctbans.Where(c => c.WeekDay == citementity.WeekDay && c.Section == citementity.Section && c.TimeType == citementity.TimeType).FirstOrDefault();

                        if (isAnyElective && banitem == null)
                        {
                            strPromt = CommonHelper.DataHelper.FormatWeekPromptInfo(0, citementity.WeekDay, (int)citementity.TimeType, citementity.Section, "{0}{1}第{2}节");
                            strPromt += banAnyElectiveStr;
                        }
                        else if (!isAnyElective && banitem != null)
                        {
                            strPromt = CommonHelper.DataHelper.FormatWeekPromptInfo(0, citementity.WeekDay, (int)citementity.TimeType, citementity.Section, "{0}{1}第{2}节");
                            strPromt += onlyAnyElectiveStr;
                        }

                    }
                    if (strPromt == string.Empty)
                    {
                        //校验2：通用禁排判定
                        banitem = othercourseBans.Where(c => c.WeekDay == citementity.WeekDay && c.Section == citementity.Section && c.TimeType == citementity.TimeType).FirstOrDefault();
                        if (banitem != null)
                        {
                            strPromt = CommonHelper.DataHelper.FormatWeekPromptInfo(0, citementity.WeekDay, (int)citementity.TimeType, citementity.Section, "{0}{1}第{2}节");
                            strPromt += weekBanStr;
                        }
                    }
                    if (strPromt != string.Empty)
                    {
                        ReasonInfo reasonInfo = new ReasonInfo();
                        reasonInfo.Knob = citementity.Section;
                        reasonInfo.WeekDay = citementity.WeekDay;
                        reasonInfo.TimeType = citementity.TimeType;
                        List<ConflictInfo> tempConfilicts = new List<ConflictInfo>();
                        // The conflict carries the WeekCalendarBan condition type and the dragged
                        // course id and has no ScheduleResult attached.
                        ConflictInfo cf = new ConflictInfo();
                        cf.ConflictType = Enum_ConflictType.WeekClandarBan;
                        cf.PkConfitionType = PkConditionType.WeekCalendarBan;
                        cf.ObjectIds = new List<string>() { dragitem.CourseId };
                        cf.ConflicReason = strPromt;
                        tempConfilicts.Add(cf);
                        reasonInfo.Confilicts = tempConfilicts;
                        reasonInfo.Reasons = new List<string>() { strPromt };
                        ret.Add(reasonInfo);
                    }
                }
                

            }
            catch (Exception exp)
            {
                throw exp;
            }
            return ret;
        }
        /// <summary>
        /// 查询所有课程的周历禁排 
        /// </summary>
        /// <param name="scheduleResult"></param>
        /// <returns></returns>
        public List<ConflictInfo> CheckWeekClandarBan(IEnumerable<CourseInfo> scheduleResult)
        {
            string termId = CommonConst.TermId;
            // Checks every scheduled course against the PkConditionService calendar bans and
            // returns at most one conflict per course. Both rules are evaluated, but the general
            // ban is tested last and overwrites the message, so a course hit by both reports only
            // ",周历禁排！". Unlike the single-cell overloads, the prompt includes the course's own
            // week.
            List<ConflictInfo> ret = new List<ConflictInfo>();

            //读取当前周历,进行判断
            IEnumerable<PkTeachWeekClandarBan> listBan = PkConditionService.Instance.WeekClandarBan;
            var onlyselelctbans = listBan.Where(c => c.BAN_TYPE == 2);//专门选修的禁排数据
            var othercourseBans = listBan.Where(c => c.BAN_TYPE != 2);//非专门选修的禁排数据

            bool hasOnlySlot = onlyselelctbans != null && onlyselelctbans.Count() > 0;
            bool isConflict = false;
            string strFormat = null;
            foreach (var item in scheduleResult)
            {
                bool isAnyElective = item.ELECTIVE_TYPE == ElectiveTypeEnum.AnyElective;
                var banitem = onlyselelctbans.Where(c => c.TIME_TYPE == (int)item.TimeType && c.DAY == item.WeekDay && c.KNOB == item.Section).FirstOrDefault();
                // The flag and message are reset for every course, so one course's result cannot
                // carry over to the next.
                isConflict = false;
                strFormat = null;

                //读取专门选修的禁排时间段，对专门选修的课程进行冲突检测
                if (hasOnlySlot)
                {
                    if (isAnyElective && banitem == null)
                    {
                        isConflict = true;
                        strFormat = ",禁排任意选修课！";
                    }
                    else if (!isAnyElective && banitem != null)
                    {
                        isConflict = true;
                        strFormat = ",只能安排任意选修课！";
                    }
                }
                //读取周历禁排时间段，对课程进行冲突检测
                if (othercourseBans.Count() > 0)
                {
                    banitem = othercourseBans.Where(c => c.TIME_TYPE == (int)item.TimeType && c.DAY == item.WeekDay && c.KNOB == item.Section).FirstOrDefault();
                    if (banitem != null)
                    {
                        isConflict = true;
                        strFormat = ",周历禁排！";
                    }
                }
                //最终判断
                if (isConflict)
                {
                    // The conflict carries the course object, its course, teaching-class and
                    // admin-class names, and its course id as the object id.
                    ConflictInfo cf = new ConflictInfo();
                    cf.ConflictOne = DataTypeConvertHelper.ConvertOneCourseToScheduleForConflict(item);
                    cf.CourseInfo = item;
                    cf.CourseName = item.CourseName;
                    cf.TeachClassName = item.TeachingClassName;
                    cf.TeachAdminName = item.AdminClassName;
                    cf.ConflictType = Enum_ConflictType.WeekClandarBan;
                    cf.PkConfitionType = PkConditionType.WeekCalendarBan;
                    cf.ObjectIds = new List<string>() { item.CourseId };
                    // Example: week 3, day 2, knob 4 are formatted through "{0}周,{1}{2}第{3}节", and
                    // the rule's suffix is appended.
                    string strPromt = CommonHelper.DataHelper.FormatWeekPromptInfo(item.Week, item.WeekDay, (int)item.TimeType, item.Section, "{0}周,{1}{2}第{3}节");
                    cf.ConflicReason = strPromt + strFormat;
                    ret.Add(cf);
                }
            }

            return ret;
        }
        /// <summary>
        /// 获取静态禁排的条件
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="infoitem"></param>
        /// <returns></returns>
        public List<ConflictInfo> GetForbidStatic3(List<string> objId, CourseInfo infoitem)
        {
            // Turns each ArrangeBan limit from CommonDataHelper.ScheduleLimitBans into a conflict
            // at its day, knob and time type. A null objId includes every ban, and otherwise only
            // bans whose LimitTypeId is in objId are used. The wording and conflict type follow
            // the ban's view level: class, teacher and room bans name the object, while course
            // bans name the course and are first filtered against the dragged course.
            List<ConflictInfo> conflictInfos = new List<ConflictInfo>();
            List<ScheduleLimitBan> limitList = CommonDataHelper.ScheduleLimitBans;
            var arrangebans = limitList.Where(c => c.ChooseType == RestrictedChooseTypeEnum.ArrangeBan);
            foreach (var item in arrangebans)
            {
                string limitid = item.LimitTypeId;
                //如果是ID模式，和当前课程ID进行判断
                if (objId == null || objId.Contains(limitid))
                {
                    int day = item.WeekDay;
                    int knob = item.Knob;
                    TimeTypeEnum timeType = item.TimeType;
                    ViewLevelEnum viewlevel = item.ViewLevel;
                    ScheduleResult sr = new ScheduleResult();
                    sr.day = day;
                    sr.knob = knob;
                    sr.timeType = (int)timeType;
                    sr.TimeType = timeType;
                    ConflictInfo cf = new ConflictInfo();
                    cf.ConflictOne = sr;
                    cf.ObjectIds = new List<string> { limitid };
                    string msg = "";
                    if (viewlevel == ViewLevelEnum.ByClass)
                    {
                        msg = string.Format("“{0}”", CommonDataHelper.GetAdminClassName(limitid));
                        msg = msg + "班级";
                        cf.ConflictType = Enum_ConflictType.Adminclass;
                    }
                    else if (viewlevel == ViewLevelEnum.ByTeacher)
                    {
                        msg = string.Format("“{0}”", CommonDataHelper.GetTeacherName(limitid));
                        msg = msg + "老师";
                        cf.ConflictType = Enum_ConflictType.Teacher;
                    }
                    else if (viewlevel == ViewLevelEnum.ByClassRoom)
                    {
                        msg = string.Format("“{0}”", CommonDataHelper.GetClassRoomName(limitid,true));
                        msg = msg + "教室";
                        cf.ConflictType = Enum_ConflictType.ClassRoom;
                    }
                    else if (viewlevel == ViewLevelEnum.ByCourse)
                    {
                        // A course ban applies only when the dragged course matches its course
                        // type and execute term. Without child courses the course's own fields are
                        // compared, and with children at least one child must match both. A null
                        // infoitem applies no filter. A course ban leaves ConflictType at its
                        // default value.
                        if (infoitem != null)
                        {
                            if (infoitem.CouserInfos == null)
                            {
                                //课程类型
                                if (infoitem.CourseType != item.CourseType)
                                {
                                    continue;
                                }
                                //执行学期
                                if (infoitem.ExecuteTerm != item.ExecuteTerm)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                bool conInfo = false;
                                foreach (var child in infoitem.CouserInfos)
                                {
                                    //课程类型
                                    if (child.CourseType == item.CourseType)
                                    {
                                        //执行学期
                                        if (child.ExecuteTerm == item.ExecuteTerm)
                                        {
                                            conInfo = true;
                                            break;
                                        }                                       
                                    }
                                }
                                if (!conInfo)
                                {
                                    continue;
                                }
                            }
                        }
                        CourseModel cor = CommonDataHelper.GetCourseInfo(limitid);
                        if (cor != null)
                        {
                            msg = string.Format("“{0}”", cor.Name);
                        }
                    }
                    // Example: a teacher ban gives “Name”老师, then 在, the formatted slot and 禁排. A
                    // ban of any other view level gets an empty name part, so the text starts with
                    // the space before 在.
                    cf.ConflicReason = msg + " 在" + CommonHelper.DataHelper.FormatWeekPromptInfo(0, day, sr.timeType, knob, "{0}{1}第{2}节") + " 禁排";
                    cf.PkConfitionType = PkConditionType.WeekCalendarBan;
                    conflictInfos.Add(cf);
                }
            }
            return conflictInfos;
        }
        /// <summary>
        /// 限排静态禁排
        /// </summary>
        /// <param name="ids">检查的ID集合</param>
        /// <param name="day">检查的第几天</param>
        /// <param name="knob">检查的第几节</param>
        /// <param name="timetype">检查的上下午</param>
        /// <param name="model">返回数据实体</param>
        /// <returns></returns>
        public bool IsForbidStatic(IEnumerable<string> ids, int day, int knob, int timetype, out PkScheduleLimitBanSlotsMiddle model)
        {
            // Returns true when a ban with ChooseType 1 matches any of the ids at the given day,
            // knob and time type. On the early returns model is a new empty object. After the
            // search it is the first matching ban, or null when the result is false.
            model = new PkScheduleLimitBanSlotsMiddle();
            bool ret = false;
            if (ids == null || ids.Count() < 1) { return ret; }
            List<PkScheduleLimitBanSlotsMiddle> limitbanmiddle = PkConditionService.Instance.LimitBan;
            var banslots = limitbanmiddle.Where(c => c.ChooseType == 1);
            if (banslots == null || banslots.Count() < 1) { return ret; }
            model = banslots.FirstOrDefault(c => ids.Contains(c.LimitTypeId) && c.DAY == day && c.KNOB == knob && c.TIME_TYPE == timetype);
            ret = (model != null);
            //格式错误提示
            if (model != null && model.LimitType == 3)
            {
                // For a matching ban of LimitType 3, the id should have at least three
                // comma-separated parts. Fewer parts are only logged and do not change the result.
                string[] arr = model.LimitTypeId.Split(new[] { ',' });
                if (arr == null || arr.Count() < 3)
                {
                    Log.SaveAs(GetType(), "插入数据时验证课程禁排，检测到服务端课程禁排数据异常，数据值：" + model.LimitTypeId, null);
                }
            }
            return ret;
        }
        /// <summary>
        /// 课程独立禁排检查
        /// </summary>
        /// <param name="infoitem"></param>
        /// <param name="day"></param>
        /// <param name="knob"></param>
        /// <param name="timetype"></param>
        /// <returns></returns>
        public bool IsForbidStatic2(CourseInfo infoitem, int day, int knob, int timetype)
        {
            bool ret = false;
            return ret;
        }

        /// <summary>
        /// 获取周内连排冲突
        /// </summary>
        /// <returns></returns>
        public List<ConflictInfo> GetContinuousConflicts(string termId, int week)
        {
            // Loads consecutive-knob rows for one week, groups them by subsection, and adds one
            // ContinuousKnob conflict for each subsection that completes fewer runs than required.
            // These conflicts have no ScheduleResult on either side. The message and the
            // TagDictionary carry the subsection, teaching class, required count and achieved
            // count.
            List<ConflictInfo> listContinuousConflicts = new List<ConflictInfo>();
            List<ContinuousResult> listAllContinuousResults = new List<ContinuousResult>();
            DataTable dt = null;

            dt = daoConflicts.GetContinuousConditions(termId, week);
            if (dt != null)
            {

                foreach (DataRow row in dt.Rows)
                {
                    ContinuousResult cr = new ContinuousResult();
                    cr.SubsectionId = row["ID"].ToString();
                    cr.TeachClassId = row["PK_TEACH_CLASS_ID"].ToString();
                    // KNOB_ROW_NUM is the required number of runs and KNOB_ROW the number of knobs
                    // in each run. Convert.ToInt32 throws on DBNull, so these numeric columns must
                    // hold values.
                    cr.TotalContinuousTimes = Convert.ToInt32(row["KNOB_ROW_NUM"]);
                    cr.TotalKnobsOneTime = Convert.ToInt32(row["KNOB_ROW"]);
                    cr.Week = Convert.ToInt32(row["Week"]);
                    cr.Day = Convert.ToInt32(row["Day"]);
                    cr.TimeType = Convert.ToInt32(row["timeType"]);
                    cr.Knob = Convert.ToInt32(row["Knob"]);
                    listAllContinuousResults.Add(cr);
                }

            }

            //分段数据分类存储,每种分段的数据
            List<List<ContinuousResult>> groupSubsectionsResults = GetGroupedCategories(listAllContinuousResults);

            // GetGroupedCategories never returns an empty group, so every group reaches the pass
            // check.
            foreach (var itemResults in groupSubsectionsResults)
            {
                var schedResult = itemResults.FirstOrDefault();
                if (schedResult != null)
                {
                    int ret = 0;
                    // ret receives the number of completed runs and is shown as the current count
                    // and as the meetTotalTimes tag.
                    bool isondPass = IsPassContinuousOneBatch(itemResults, out ret);
                    if (!isondPass)
                    {
                        ConflictInfo conflict = new ConflictInfo();
                        conflict.ConflictOne = null;
                        conflict.ConflictOther = null;
                        conflict.ConflictType = Enum_ConflictType.ContinuousKnob;

                        // Example: subsection S needs 3 runs of 2 knobs but only 1 run was found,
                        // so the message shows '3', '2' and a current count of '1'.
                        conflict.ConflicReason = string.Format("分段'{0}'不满足连排条件[连排次数:'{1}',连排节次:'{2}']，当前连排次数:'{3}'",
                            schedResult.SubsectionId,
                            schedResult.TotalContinuousTimes,
                            schedResult.TotalKnobsOneTime,
                            ret);

                        Dictionary<string, string> dicTag = new Dictionary<string, string>();
                        ContinuousResult contine = itemResults.FirstOrDefault();
                        dicTag.Add("SubsectionId", contine.SubsectionId);
                        dicTag.Add("TeachClassId", contine.TeachClassId);
                        dicTag.Add("TotalContinuousTimes", schedResult.TotalContinuousTimes.ToString());
                        dicTag.Add("meetTotalTimes", ret.ToString());

                        conflict.TagDictionary = dicTag;

                        listContinuousConflicts.Add(conflict);

                    }
                }
            }
            return listContinuousConflicts;
        }
        /// <summary>
        /// 一次性查询获取学期(检查冲突专用)
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public List<ConflictInfo> GetContinuousConflictsOneTerm(string termId)
        {
            // Term-wide form of the week check. The DAO returns rows for every week of the term,
            // and each row also carries the course name, major teacher ids, room ids and admin
            // class id. For a failing subsection these fields of its first row are copied into the
            // tags, and the course name also goes into the message.
            List<ConflictInfo> listContinuousConflicts = new List<ConflictInfo>();
            List<ContinuousResult> listAllContinuousResults = new List<ContinuousResult>();
            DataTable dt = null;

            dt = daoConflicts.GetContinuousConditionsOneTerm(termId);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    ContinuousResult cr = new ContinuousResult();
                    cr.SubsectionId = row["ID"].ToString();
                    cr.TeachClassId = row["PK_TEACH_CLASS_ID"].ToString();
                    cr.TotalContinuousTimes = Convert.ToInt32(row["KNOB_ROW_NUM"]);
                    cr.TotalKnobsOneTime = Convert.ToInt32(row["KNOB_ROW"]);
                    cr.Week = Convert.ToInt32(row["Week"]);
                    cr.Day = Convert.ToInt32(row["Day"]);
                    cr.TimeType = Convert.ToInt32(row["timeType"]);
                    cr.Knob = Convert.ToInt32(row["Knob"]);
                    // Convert.ToString and ToString both turn a DBNull cell into an empty string,
                    // so missing text columns give empty tags rather than errors.
                    cr.CourseName = Convert.ToString(row["CourseName"]);
                    cr.TeacherId = row["MAJOR_TEA_ID_STR"].ToString();
                    cr.ClassroomId = row["CLASS_ROOM_ID_STR"].ToString();
                    cr.AdminclassId = row["AdminClassId"].ToString();
                    listAllContinuousResults.Add(cr);
                }

            }

            //分段数据分类存储,每种分段的数据
            List<List<ContinuousResult>> groupSubsectionsResults = GetGroupedCategories(listAllContinuousResults);

            foreach (var itemResults in groupSubsectionsResults)
            {
                var schedResult = itemResults.FirstOrDefault();
                if (schedResult != null)
                {
                    int ret = 0;
                    bool isondPass = IsPassContinuousOneBatch(itemResults, out ret);
                    if (!isondPass)
                    {
                        ConflictInfo conflict = new ConflictInfo();
                        Dictionary<string, string> dicTag = new Dictionary<string, string>();

                        ContinuousResult contine = itemResults.FirstOrDefault();
                        dicTag.Add("SubsectionId", contine.SubsectionId);
                        dicTag.Add("TeachClassId", contine.TeachClassId);
                        dicTag.Add("TotalContinuousTimes", schedResult.TotalContinuousTimes.ToString());
                        dicTag.Add("meetTotalTimes", ret.ToString());
                        dicTag.Add("CourseName", contine.CourseName);
                        dicTag.Add("TeacherId", contine.TeacherId);
                        dicTag.Add("ClassroomId", contine.ClassroomId);
                        dicTag.Add("AdminclassId", contine.AdminclassId);
                        conflict.TagDictionary = dicTag;
                        conflict.ConflictOne = null;
                        conflict.ConflictOther = null;
                        conflict.ConflictType = Enum_ConflictType.ContinuousKnob;
                        conflict.ConflicReason = string.Format("分段'{0}'中课程'{4}'不满足连排条件[连排次数:'{1}',连排节次:'{2}']，当前连排次数:'{3}'",
                           schedResult.SubsectionId,
                           schedResult.TotalContinuousTimes,
                           schedResult.TotalKnobsOneTime,
                           ret,
                           contine.CourseName);
                        listContinuousConflicts.Add(conflict);

                    }
                }
            }
            return listContinuousConflicts;
        }

        /// <summary>
        /// 周内连排次数，分类存储
        /// </summary>
        /// <returns></returns>
        private List<List<ContinuousResult>> GetGroupedCategories(List<ContinuousResult> listAllContinuousResults)
        {
            // Sorts by SubsectionId and splits the list wherever the id changes, so each inner
            // list holds all rows of one subsection. Example: ids B, A, B become the groups [A]
            // and [B, B]. An empty input returns an empty list.
            List<List<ContinuousResult>> retList = new List<List<ContinuousResult>>();
            List<ContinuousResult> listTemp = new List<ContinuousResult>();
            //按照分段Id排序
            listAllContinuousResults = listAllContinuousResults.OrderBy(r => r.SubsectionId).ToList();
            string groupFlag = "";
            for (int i = 0; i < listAllContinuousResults.Count; i++)
            {
                ContinuousResult cr = listAllContinuousResults[i];
                if (i == 0)
                {
                    groupFlag = cr.SubsectionId;
                    listTemp.Add(cr);
                }
                else
                {
                    if (cr.SubsectionId != groupFlag)
                    {
                        // ToList copies the buffer before Clear. Adding listTemp itself would
                        // leave every stored group pointing at the same list, which later groups
                        // would empty and refill.
                        retList.Add(listTemp.ToList());
                        listTemp.Clear();
                        groupFlag = cr.SubsectionId;
                        listTemp.Add(cr);
                    }
                    else
                    {
                        //如果ID和上一个ID相同，直接放入分类数组
                        listTemp.Add(cr);
                    }
                }
            }

            // The last group is added only here, because the loop stores a group only when the
            // next id differs.
            if (listTemp.Count > 0)
            {
                retList.Add(listTemp.ToList());
            }
            return retList;
        }
        /// <summary>
        /// 检查是否满足某一分段的连排条件
        /// </summary>
        /// <param name="listScheds"></param>
        /// <param name="outputMeetTotalTimes"></param>
        /// <returns></returns>
        private bool IsPassContinuousOneBatch(List<ContinuousResult> listScheds, out int outputMeetTotalTimes)
        {
            // Splits one subsection's rows into slots with equal week, day and time type and adds
            // up the runs each slot completes. The required count and the knobs per run come from
            // the first row. The subsection passes when the sum reaches the required count.
            // Example: 2 runs of 2 knobs required, and week 1 has Monday morning knobs 1,2 and
            // Tuesday morning knobs 3,4. Each slot gives one run, 2 >= 2, so it passes.
            bool iscontinue = false;
            outputMeetTotalTimes = 0;  //已连续冲突次数

            ContinuousResult first = null;
            first = listScheds.FirstOrDefault();
            int totalContinuousTimes = first.TotalContinuousTimes;  //总连续次数
            int meetTotalTimes = 0;
            int totalKnobsOnceTime = first.TotalKnobsOneTime;           //连续一次节数

            // LINQ OrderBy is stable, so rows inside one slot keep their DataTable order, and
            // GetTotalTimesOnContinuous reads the knobs in that order.
            List<ContinuousResult> listSched = listScheds.OrderBy(e => e.Week).ThenBy(e => e.Day).ThenBy(e => e.TimeType).ToList();

            //listSched已经按照周、天、上下午进行了排序，接着对每一周、天、上下午进行分类遍历
            //分类数列的第一位
            int week = 0;
            int day = 0;
            int timeType = 0;
            //分类数据存储
            List<ContinuousResult> listClassify = new List<ContinuousResult>();
            for (int i = 0; i < listSched.Count; i++)
            {
                ContinuousResult sr = listSched[i];
                // A week, day and time type that are all 0 mean that no slot has started yet, and
                // the first row sets them.
                if (week == 0 && day == 0 && timeType == 0)
                {
                    week = sr.Week;
                    day = sr.Day;
                    timeType = sr.TimeType;
                }
                else
                {
                    // When the slot changes, the rows collected for the previous slot are scored
                    // and cleared before the current row is added below.
                    if (sr.Week != week || sr.Day != day || sr.TimeType != timeType)
                    {
                        #region 同一周、天、上下午连排节次数计算
                        int oneTimesMeet = GetTotalTimesOnContinuous(listClassify, totalKnobsOnceTime);
                        #endregion

                        #region 计算总连排次数
                        meetTotalTimes += oneTimesMeet;
                        #endregion
                        listClassify.Clear();
                        week = sr.Week;
                        day = sr.Day;
                        timeType = sr.TimeType;
                    }
                }
                listClassify.Add(sr);
            }
            // The last slot is scored after the loop, because no later row triggers its scoring.
            meetTotalTimes += GetTotalTimesOnContinuous(listClassify, totalKnobsOnceTime);


            if (meetTotalTimes >= totalContinuousTimes)
            {
                iscontinue = true;
            }
            outputMeetTotalTimes = meetTotalTimes;
            return iscontinue;

        }
        /// <summary>
        /// 一天内，同一时间连排满足的次数（连续性不判断）
        /// </summary>
        /// <param name="listSchedules"></param>
        /// <param name="onceKnobs"></param>
        /// <returns></returns>
        private int GetTotalTimesOnContinuous(List<ContinuousResult> listSchedules, int onceKnobs)
        {
            // Counts runs of onceKnobs consecutive knobs within one slot, in list order. A slot
            // with fewer rows than onceKnobs scores 0 at once. Example: knobs 1,3 with onceKnobs 2
            // score 0, because 3 minus 1 is 2 and no step of exactly one occurs.
            int totalContinuousTimes = 0;

            //如果listSchedules数量小于循环节次时
            if (listSchedules.Count < onceKnobs)
            {
                return totalContinuousTimes;
            }

            int tempKnob = 0;             //节次的临时变量：用于连排性计算的依据
            int tempMeetKnobs = 0;        //已经满足的多少节：对于节次连续性多少算多少

            for (int i = 0; i < listSchedules.Count; i++)
            {
                ContinuousResult r = listSchedules[i];
                // A knob counts only when it is exactly one after the previous reference knob. A
                // reference knob of 0 means there is no previous knob yet, so the first row of a
                // slot never counts. Example with onceKnobs = 2 and knobs 1,2: knob 2 brings the
                // count to 1, and that completes one run. So a run of onceKnobs - 1 steps spans
                // onceKnobs knobs.
                if (r.Knob - tempKnob == 1 && tempKnob != 0)
                {
                    tempMeetKnobs++;
                    if (tempMeetKnobs == onceKnobs - 1)
                    {
                        totalContinuousTimes++;
                        // After a run completes, the `continue` skips the reset below, so tempKnob
                        // keeps the knob from before the run's last one. Example with onceKnobs =
                        // 2 and knobs 1,2,3,4: knob 2 completes a run while tempKnob stays 1. Knob
                        // 3 then differs by 2 and becomes the reference, knob 4 completes a second
                        // run, so the result is 2.
                        tempMeetKnobs = 0;
                        //当满足连续时，继续下次循环
                        continue;
                    }
                }
                //节次重置
                tempKnob = r.Knob;

            }
            return totalContinuousTimes;
        }
        /// <summary>
        /// 查询所有冲突
        /// </summary>
        /// <param name="courses">当前位置课程</param>
        /// <param name="viewLevel">当前视图层级</param>
        /// <param name="objectId">当前视图对象</param>
        /// <returns></returns>
        public List<ReasonInfo> SearchAllConflict(List<CourseInfo> courses, ViewLevelEnum viewLevel, string objectId)
        {
            // Returns null, not an empty list, for a null or empty input. For every course within
            // the viewed object's scope, except declaration-only classes, it gathers the other
            // courses at the same week, day, time type and section. It reports the admin classes,
            // teachers and rooms they share with the checked course's ObjectIds. Each checked
            // course with any clash yields one ReasonInfo.
            if (courses == null || courses.Count == 0) { return null; }
            List<ReasonInfo> conflictInfos = new List<ReasonInfo>();
            //剔除数据范围以外的对象
            List<CourseInfo> checkingcourses = courses.FindAll(n => ViewLevelObject(viewLevel, objectId, n) && n.TeachClassType != TeachClassTypeEnum.DeclarationOnly).ToList();
            foreach (var courseInfo in checkingcourses)
            {
                // Only ids in the checked course's ObjectIds count, so every clash is reported
                // from this course's side.
                List<string> objectIds = courseInfo.ObjectIds;
                //同一视图层级对象ID，同一时间集合
                List<CourseInfo> sameCourse1 = courses.FindAll(n => n.Week == courseInfo.Week && n.TimeType == courseInfo.TimeType && n.WeekDay == courseInfo.WeekDay && n.Section == courseInfo.Section && n != courseInfo
                    && (string.IsNullOrEmpty(courseInfo.GroupId) || n.GroupId != courseInfo.GroupId)
                    && (string.IsNullOrEmpty(courseInfo.GroupNo) || n.GroupNo != courseInfo.GroupNo)
                    && (!(CommonConst.DomainDic.ContainsKey(n.TeachClassId) && !string.IsNullOrEmpty(n.TeachClassId))));

                //其他视图层级对象ID，同一时间集合
                List<CourseInfo> sameCourse2 = courses.FindAll(n => (n != courseInfo && n.Week == courseInfo.Week && n.TimeType == courseInfo.TimeType && n.WeekDay == courseInfo.WeekDay && n.Section == courseInfo.Section && n != courseInfo
                    && (string.IsNullOrEmpty(courseInfo.GroupId) || n.GroupId != courseInfo.GroupId)
                    && (string.IsNullOrEmpty(courseInfo.GroupNo) || n.GroupNo != courseInfo.GroupNo)
                    && ((CommonConst.DomainDic.ContainsKey(n.TeachClassId) || string.IsNullOrEmpty(n.TeachClassId)))));
                // The two filters share the time and group conditions and differ only in the
                // DomainDic test. Together they take in every other course at the same slot that
                // is outside the checked course's group and batch, where those are set. Courses in
                // the domain dictionary or without a teaching class come from the second filter.
                sameCourse1.AddRange(sameCourse2);
                if (sameCourse1 != null && sameCourse1.Count > 0)
                {
                    //冲突信息
                    List<ConflictInfo> conflicts = new List<ConflictInfo>();
                    foreach (var sameTimeCourse in sameCourse1)
                    {
                        //行政班
                        List<string> sameAdminclasss = sameTimeCourse.AdminClassIds.Intersect(objectIds).Distinct().ToList();
                        if (sameAdminclasss != null && sameAdminclasss.Count > 0)
                        {
                            // The helper turns the shared ids and the clashing course into models,
                            // and GroupRoomString turns those into display lines. Each line
                            // becomes its own ByClass conflict tied to the checked course.
                            List<CourseInfo> sameCourseModels = CommonDataHelper.GetCollisionCourseModel(sameAdminclasss, sameTimeCourse, CourseCollisionType.AdminClass);
                            List<string> messages1 = CommonDataHelper.GroupRoomString(sameCourseModels, CourseCollisionType.AdminClass);
                            foreach (var message in messages1)
                            {
                                ConflictInfo conflict1 = new ConflictInfo();
                                conflict1.ConflicReason = message;
                                conflict1.ConflictType = Enum_ConflictType.ByClass;
                                conflict1.CourseInfo = courseInfo;
                                conflicts.Add(conflict1);
                            }
                        }

                        //教师
                        List<string> sameTeachers = sameTimeCourse.TeacherId.Intersect(objectIds).Distinct().ToList();
                        if (sameTeachers != null && sameTeachers.Count > 0)
                        {
                            List<CourseInfo> sameCourseModels = CommonDataHelper.GetCollisionCourseModel(sameTeachers, sameTimeCourse, CourseCollisionType.CourseMajorTeacher);
                            List<string> messages2 = CommonDataHelper.GroupRoomString(sameCourseModels, CourseCollisionType.CourseMajorTeacher);
                            foreach (var message in messages2)
                            {
                                ConflictInfo conflict2 = new ConflictInfo();
                                conflict2.ConflicReason = message;
                                conflict2.ConflictType = Enum_ConflictType.ByTeacher;
                                conflict2.CourseInfo = courseInfo;
                                conflicts.Add(conflict2);
                            }
                        }
                        //教室
                        List<string> sameClassrooms = sameTimeCourse.ClassRoomId.Intersect(objectIds).Distinct().ToList();
                        if (sameClassrooms != null && sameClassrooms.Count > 0)
                        {
                            List<CourseInfo> sameCourseModels = CommonDataHelper.GetCollisionCourseModel(sameClassrooms, sameTimeCourse, CourseCollisionType.ClassRoom);
                            List<string> messages = CommonDataHelper.GroupRoomString(sameCourseModels, CourseCollisionType.ClassRoom);
                            foreach (var message in messages)
                            {
                                ConflictInfo conflict = new ConflictInfo();
                                conflict.ConflicReason = message;
                                conflict.ConflictType = Enum_ConflictType.ByClassRoom;
                                conflict.CourseInfo = courseInfo;
                                conflicts.Add(conflict);
                            }
                        }
                    }
                    if (conflicts != null && conflicts.Count > 0)
                    {
                        ReasonInfo reason = new ReasonInfo();
                        reason.Confilicts = conflicts;
                        reason.Knob = courseInfo.Section;
                        // Reasons repeats the conflict texts in the same order, and the cell
                        // position is taken from the checked course.
                        reason.Reasons = conflicts.Select(n => n.ConflicReason).ToList();
                        reason.TimeType = courseInfo.TimeType;
                        reason.Week = courseInfo.Week;
                        reason.WeekDay = courseInfo.WeekDay;
                        reason.ObjectIds = courseInfo.ObjectIds;
                        conflictInfos.Add(reason);
                    }
                }
            }
            return conflictInfos;
        }
        /// <summary>
        /// 查询所有冲突(归纳)
        /// </summary>
        /// <param name="courses">当前位置课程</param>
        /// <param name="viewLevel">当前视图层级</param>
        /// <param name="objectId">当前视图对象</param>
        /// <returns></returns>
        public List<ReasonInfo> SearchAllConflictByMerge(List<CourseInfo> courses, ViewLevelEnum viewLevel, string objectId)
        {
            // Runs the same scan as SearchAllConflict, but it also checks declaration-only classes
            // and stores no ConflictInfo entries. Colliding models are pooled per category across
            // all clashing courses, turned into lines once per category and made distinct, so a
            // clash that several courses repeat appears once. Reasons lists classes first, then
            // teachers, then rooms.
            if (courses == null || courses.Count == 0) { return null; }
            List<ReasonInfo> conflictInfos = new List<ReasonInfo>();
            //剔除数据范围以外的对象
            List<CourseInfo> checkingcourses = courses.FindAll(n => ViewLevelObject(viewLevel, objectId, n)).ToList();
            foreach (var courseInfo in checkingcourses)
            {
                List<CourseInfo> collisionTeachers = new List<CourseInfo>();
                List<CourseInfo> collisionClassrooms = new List<CourseInfo>();
                List<CourseInfo> collisionAdminclasss = new List<CourseInfo>();
                List<string> objectIds = courseInfo.ObjectIds;
                //同一视图层级对象ID，同一时间集合
                List<CourseInfo> sameCourse1 = courses.FindAll(n => n.Week == courseInfo.Week && n.TimeType == courseInfo.TimeType && n.WeekDay == courseInfo.WeekDay && n.Section == courseInfo.Section && n != courseInfo
                    && (string.IsNullOrEmpty(courseInfo.GroupId) || n.GroupId != courseInfo.GroupId)
                    && (string.IsNullOrEmpty(courseInfo.GroupNo) || n.GroupNo != courseInfo.GroupNo)
                    && (!(CommonConst.DomainDic.ContainsKey(n.TeachClassId) && !string.IsNullOrEmpty(n.TeachClassId))));

                //其他视图层级对象ID，同一时间集合
                List<CourseInfo> sameCourse2 = courses.FindAll(n => (n != courseInfo && n.Week == courseInfo.Week && n.TimeType == courseInfo.TimeType && n.WeekDay == courseInfo.WeekDay && n.Section == courseInfo.Section && n != courseInfo
                    && (string.IsNullOrEmpty(courseInfo.GroupId) || n.GroupId != courseInfo.GroupId)
                    && (string.IsNullOrEmpty(courseInfo.GroupNo) || n.GroupNo != courseInfo.GroupNo)
                    && ((CommonConst.DomainDic.ContainsKey(n.TeachClassId) || string.IsNullOrEmpty(n.TeachClassId)))));
                sameCourse1.AddRange(sameCourse2);
                if (sameCourse1 != null && sameCourse1.Count > 0)
                {
                    List<ConflictInfo> conflicts = new List<ConflictInfo>();

                    foreach (var sameTimeCourse in sameCourse1)
                    {
                        //行政班
                        List<string> sameAdminclasss = sameTimeCourse.AdminClassIds.Distinct().Intersect(objectIds).Distinct().ToList();
                        if (sameAdminclasss != null && sameAdminclasss.Count > 0)
                        {
                            collisionAdminclasss.AddRange(CommonDataHelper.GetCollisionCourseModel(sameAdminclasss, sameTimeCourse, CourseCollisionType.AdminClass));

                        }
                        //教师
                        List<string> sameTeachers = sameTimeCourse.TeacherId.Distinct().Intersect(objectIds).Distinct().ToList();
                        if (sameTeachers != null && sameTeachers.Count > 0)
                        {
                            collisionTeachers.AddRange(CommonDataHelper.GetCollisionCourseModel(sameTeachers, sameTimeCourse, CourseCollisionType.CourseMajorTeacher));
                        }
                        //教室
                        List<string> sameClassrooms = sameTimeCourse.ClassRoomId.Distinct().Intersect(objectIds).Distinct().ToList();
                        if (sameClassrooms != null && sameClassrooms.Count > 0)
                        {
                            collisionClassrooms.AddRange(CommonDataHelper.GetCollisionCourseModel(sameClassrooms, sameTimeCourse, CourseCollisionType.ClassRoom));
                        }

                    }
                    // A ReasonInfo is added only when at least one category found a collision.
                    if (collisionAdminclasss.Count > 0 || collisionTeachers.Count > 0 || collisionClassrooms.Count > 0)
                    {
                        ReasonInfo reason = new ReasonInfo();
                        reason.Knob = courseInfo.Section;
                        reason.Reasons = new List<string>();
                        reason.TimeType = courseInfo.TimeType;
                        reason.Week = courseInfo.Week;
                        reason.WeekDay = courseInfo.WeekDay;
                        reason.ObjectIds = courseInfo.ObjectIds;

                        if (collisionAdminclasss.Count > 0)
                        {
                            List<string> strAdminclasss = CommonDataHelper.GroupRoomString(collisionAdminclasss, CourseCollisionType.AdminClass);      //班级
                            strAdminclasss = strAdminclasss.Distinct().ToList();
                            reason.Reasons.AddRange(strAdminclasss);
                        }
                        if (collisionTeachers.Count > 0)
                        {
                            List<string> strTeachers = CommonDataHelper.GroupRoomString(collisionTeachers, CourseCollisionType.CourseMajorTeacher);       //教师
                            strTeachers = strTeachers.Distinct().ToList();
                            reason.Reasons.AddRange(strTeachers);
                        }
                        if (collisionClassrooms.Count > 0)
                        {
                            List<string> strClassrooms = CommonDataHelper.GroupRoomString(collisionClassrooms, CourseCollisionType.ClassRoom);      //教室
                            strClassrooms = strClassrooms.Distinct().ToList();
                            reason.Reasons.AddRange(strClassrooms);
                        }
                        conflictInfos.Add(reason);
                    }
                }
            }
            return conflictInfos;
        }
        /// <summary>
        /// 当前视图层级对象ID
        /// </summary>
        /// <param name="viewLevel">当前视图</param>
        /// <param name="objectId">当前ID</param>
        /// <param name="courseInfo">课程实体</param>
        /// <returns></returns>
        public static bool ViewLevelObject(ViewLevelEnum viewLevel, string objectId, CourseInfo courseInfo)
        {
            // Decides whether a course belongs to the object shown in the current view by looking
            // up objectId in the matching id list: admin classes, rooms, teachers, or teaching
            // classes for the course view. Any other view level returns false. SearchAllConflict
            // and SearchAllConflictByMerge then check no courses, and IsOccupy's first branch
            // never fires.
            switch (viewLevel)
            {
                case ViewLevelEnum.ByClass:
                    return courseInfo.AdminClassIds.Contains(objectId);
                case ViewLevelEnum.ByClassRoom:
                    return courseInfo.ClassRoomId.Contains(objectId);
                case ViewLevelEnum.ByTeacher:
                    return courseInfo.TeacherId.Contains(objectId);
                // The course view's objects are teaching classes, as in the course tab's tree.
                case ViewLevelEnum.ByCourse:
                    return courseInfo.TeachClassIds.Contains(objectId);
                default:
                    return false;
            }
        }
        /// <summary>
        /// 对调查询时，将输入条件随机
        /// </summary>
        private class RandomLimit
        {
            public string BanId { get; set; }
            /// <summary>
            /// 禁排天数
            /// </summary>
            public int LimitDay { get; set; }
            /// <summary>
            ///禁排节次
            /// </summary>
            public int LimitKnob { get; set; }
            /// <summary>
            /// 上下午
            /// </summary>
            public int LimitTimeType { get; set; }
            /// <summary>
            /// 禁排条件类型：-禁排班级 -禁排教师 -禁排学生分组 -禁排课程
            /// </summary>
            public int LimitType { get; set; }
            /// <summary>
            /// 禁排条件内容：-班级Id -教师Id  -学生分组Id -课程ID
            /// </summary>
            public string LimitTypeId { get; set; }
            /// <summary>
            /// 设置类型：1依据禁排条件 2课程类型+执行学期
            /// </summary>
            public int SetType { get; set; }
            /// <summary>
            /// 禁排选项：1禁排 2只在禁排上排课 4任选
            /// </summary>
            public int ChooseType { get; set; }
            /// <summary>
            /// 当选项类型2，且限制数为0时无课，限制数>0时课程数量，当选项类型1时，部分禁排
            /// </summary>
            public int ChooseTypeNum { get; set; }
            /// <summary>
            /// 限制连排、限制排课的100值map
            /// </summary>
            public string Reason { get; set; }
            /// <summary>
            /// 获取打乱的限制数据
            /// </summary>
            /// <param name="dt"></param>
            /// <returns></returns>
            public static List<RandomLimit> GetRandoms(DataTable dt)
            {
                List<RandomLimit> objs = new List<RandomLimit>();

                foreach (DataRow row in dt.Rows)
                {
                    RandomLimit rl = new RandomLimit()
                    {
                        BanId = row["BanId"].ToString(),                           //禁排ID

                        LimitDay = Convert.ToInt32(row["DAY"]),                  //禁排天数
                        LimitKnob = Convert.ToInt32(row["KNOB"]),                //禁排节次
                        LimitTimeType = Convert.ToInt32(row["TimeType"]),        //上下午
                        LimitType = Convert.ToInt32(row["LimitType"]),         //禁排条件类型：-禁排班级 -禁排教师 -禁排学生分组 -禁排课程
                        LimitTypeId = row["LimitTypeId"].ToString(),             //禁排条件内容：-班级Id -教师Id  -学生分组Id -课程ID
                        SetType = Convert.ToInt32(row["SetType"]),               //设置类型：1依据禁排条件 2课程类型+执行学期
                        ChooseType = Convert.ToInt32(row["ChooseType"]),         //禁排选项1禁排 2只在禁排上排课4任选
                        ChooseTypeNum = row["ChooseTypeNum"] == DBNull.Value ? 0 : Convert.ToInt32(row["ChooseTypeNum"]),       //当选项类型2，且限制数为0时无课，限制数>0时课程数量，当选项类型1时，部分禁排
                        Reason = row["Reason"].ToString()
                    };
                    objs.Add(rl);

                }
                return objs;
            }
        }

        /// <summary>
        /// 周内连排数据
        /// </summary>
        private class ContinuousResult
        {
            /// <summary>
            /// 分段Id
            /// </summary>
            public string SubsectionId { get; set; }
            /// <summary>
            /// 课程Id
            /// </summary>
            public string TeachClassId { get; set; }
            /// <summary>
            /// 总的要求次数
            /// </summary>
            public int TotalContinuousTimes { get; set; }
            /// <summary>
            /// 每次连排节数
            /// </summary>
            public int TotalKnobsOneTime { get; set; }
            /// <summary>
            /// 排课周次
            /// </summary>
            public int Week { get; set; }
            /// <summary>
            /// 排课天次
            /// </summary>
            public int Day { get; set; }
            /// <summary>
            /// 上下午类型
            /// </summary>
            public int TimeType { get; set; }
            /// <summary>
            /// 排课节次
            /// </summary>
            public int Knob { get; set; }
            /// <summary>
            ///  课程名称
            /// </summary>
            public string CourseName { get; set; }
            /// <summary>
            /// 教师ID
            /// </summary>
            public string TeacherId { get; set; }
            /// <summary>
            /// 教室ID
            /// </summary>
            public string ClassroomId { get; set; }
            /// <summary>
            /// 班级ID
            /// </summary>
            public string AdminclassId { get; set; }
        }
    }
}
