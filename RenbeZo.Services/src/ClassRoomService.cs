/*
 * Works out which classrooms can host a course in a timetable cell and labels each one Normal
 * ("可用") or InUse with the reasons. GetClassRoomByCourseInfo narrows the cached
 * CommonDataHelper.DicClassRoom to the teaching class's organisation and the course's room types.
 * It then asks ManualScheduleService to check conflicts for one room at a time, and keeps only the
 * classroom-related conflict reasons. RemovalTcIds is state set by the caller: those teaching
 * classes are excluded from the conflict check and the list is emptied at the end of each call, so
 * it applies to one call only. GetCrsEntities instead checks raw room rows against cached limit
 * rows, formatted by GenerateLimitInfoByRow. Room and teacher changes are passed on to the DAO.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.ClassRoom;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;

namespace RenbeZo.Services
{
    public class ClassRoomService : IClassRoomService
    {
        /// <summary>
        /// Teaching class IDs to leave out of the conflict check. GetClassRoomByCourseInfo creates
        /// the list if it is null and clears it before returning.
        /// </summary>
        public List<string> RemovalTcIds { get; set; }

        private ServicePopupMenuDao daoPopup = new ServicePopupMenuDao();
        private ServiceMiddleCourseGridDao daoMiddleCourse = new ServiceMiddleCourseGridDao();
        private ServiceConflicts serviceConflict = new ServiceConflicts();
        ServiceConflictsDao daoConflicts = new ServiceConflictsDao();
        private DataTable dtAllScheduleLimits;

        /// <summary>
        /// The limits table is loaded on the first call and kept for the life of this instance, so
        /// later calls get that same table whatever termId they pass.
        /// </summary>
        private DataTable GetAllScheduleLimits(string termId)
        {
            if (dtAllScheduleLimits == null)
            {
                dtAllScheduleLimits = daoConflicts.GetScheduleLimits(termId);
            }
            return dtAllScheduleLimits;
        }

        public List<ClassRoomShow> GetClassRoomByCourseInfo(CourseItemEntity courseItemEntity, CourseInfo dropitem)
        {
            var list = new List<ClassRoomShow>();

            string termId = CommonConst.TermId;
            int week = courseItemEntity.WeekId;

            // 获取班级所在组织名称
            PkTeachClass teachClassByClassId = daoMiddleCourse.QueryTeachclassBy(dropitem.TeachClassId).FirstOrDefault();
            PlatformSysOrg teachClassOrg = daoMiddleCourse.GetSchoolOrgBy(teachClassByClassId.PLATFORM_SYS_ORG_NO);

            // When no organisation is found, the filter keeps every room. Otherwise only rooms
            // with that ORG_NO are kept. The query is lazy and runs over the shared dictionary
            // while the loop enumerates it.
            var classRoomInfos = CommonDataHelper.DicClassRoom.Select(n => n.Value).Where(c => teachClassOrg != null ? c.OrgNo == teachClassOrg.ORG_NO : true);

            // RoomType may list several room type IDs, and a room is a candidate only if its
            // RoomTypeId is one of them.
            var roomTypeIds = CommonHelper.DataHelper.SpliteData(dropitem.RoomType);
            List<CourseInfo> CourseScheduleEntities = new List<CourseInfo>();
            List<CourseInfo> Courses = null;

            foreach (var item in classRoomInfos)
            {
                if (!roomTypeIds.Contains(item.RoomTypeId))
                {
                    continue;//排除与排课科目不上的教室类型
                }

                ClassRoomShow crs = new ClassRoomShow();
                crs.KeyId = item.KeyId;
                crs.Name = item.Name;
                crs.RoomTypeId = item.RoomTypeId;
                crs.RoomTypeName = item.RoomTypeName;
                crs.BuildingName = item.BuildingName;
                crs.FloorNum = item.FloorNum;
                crs.OrgNo = item.OrgNo;
                crs.OrgName = item.OrgName;
                crs.AnalyseResult = AnalyseResult.Normal;
                crs.Remark = "可用";
                
                IEnumerable<ReasonInfo> reasons;
                // Set before the first conflict check and reused for every room in this call.
                if (RemovalTcIds == null)
                    RemovalTcIds = new List<string>();

                // Conflicts are checked one room at a time, each with the same excluded teaching
                // classes. The first call fills Courses with the cell's rows, and the later calls
                // reuse it as their cache.
                reasons = ManualScheduleService.Instance.SearchReasonsByOneLattice(courseItemEntity, dropitem, week, new List<string>() { item.KeyId}, RemovalTcIds, ref Courses);

                // A room is marked InUse only when at least one conflict is about classrooms.
                // Reasons about teachers or classes alone leave the room Normal.
                if (reasons != null && reasons.Count() > 0)
                {
                    List<string> remarks = new List<string>();
                    foreach (ReasonInfo reason in reasons)
                    {
                        foreach (ConflictInfo conlic in reason.Confilicts)
                        {
                            if (conlic.ConflictType == Enum_ConflictType.ClassRoom || conlic.ConflictType == Enum_ConflictType.ClassRoomSize || conlic.ConflictType == Enum_ConflictType.ClassRoomType ||
                                conlic.ConflictType == Enum_ConflictType.ClassRoomBan ||
                                conlic.ConflictType == Enum_ConflictType.ClassRoomMutually || conlic.ConflictType == Enum_ConflictType.ClassRoomConflict ||
                                conlic.ConflictType == Enum_ConflictType.ClassRoomLimit
                                )
                            {
                                remarks.Add(conlic.ConflicReason);
                            }
                        }
                    }
                    if (remarks != null && remarks.Count > 0)
                    {
                        crs.AnalyseResult = AnalyseResult.InUse;
                        // Repeated reasons from different conflicts are shown once, one per line.
                        crs.Remark = string.Join("\n", remarks.Distinct());
                    }
                }
                list.Add(crs);
            }
            // Clearing here means the exclusions and the cached cell rows do not carry over to the
            // next call. Courses is local, so clearing it only empties the list the conflict
            // search filled.
            if (RemovalTcIds != null)
                RemovalTcIds.Clear();
            if (Courses != null) {
                Courses.Clear();
            }

            return list;
        }

        /// <summary>
        /// 课程在格子中第一间可用的教室，没有时为 null
        /// </summary>
        public ClassRoomShow GetClassRoom(CourseInfo course, CourseItemEntity cell)
        {
            // Rooms are tried in the order the cached classroom dictionary enumerates them.
            // Because this runs the full analysis, it also clears RemovalTcIds.
            return GetClassRoomByCourseInfo(cell, course).FirstOrDefault(m => m.AnalyseResult == AnalyseResult.Normal);
        }

        public PlatformSysOrg GetCourseOrg(CourseInfo info)
        {
            // 获取班级所在组织名称
            PkTeachClass teachClassByClassId = daoMiddleCourse.QueryTeachclassBy(info.TeachClassId).FirstOrDefault();
            // As in GetClassRoomByCourseInfo, the teaching class must exist. The result can be
            // null if no organisation matches its number.
            PlatformSysOrg teachClassOrg = daoMiddleCourse.GetSchoolOrgBy(teachClassByClassId.PLATFORM_SYS_ORG_NO);
            return teachClassOrg;
        }

        public List<PkScheduleLimitMutually> SearchTeacherMutually()
        {
            List<PkScheduleLimitMutually> obj = new List<PkScheduleLimitMutually>();
            ServiceConflictsDao daoConflicts = new ServiceConflictsDao();
            List<PkScheduleLimitMutually> sscTec = daoConflicts.GetExcludeConditions2(CommonConst.TermId);
            if (sscTec != null)
            {
                foreach (var item in sscTec)
                {
                    // Only entries whose LIMIT_TYPE is 4 are returned. A null result from the DAO
                    // gives an empty list.
                    if (item.LIMIT_TYPE == 4)
                    {
                        obj.Add(item);
                    }
                }
            }
            return obj;
        }

        #region 方法:转换为课程页面集合对象
        private List<ClassRoomShow> GetCrsEntities(CourseInfo info, string termId, int week, IEnumerable<DataRow> enumRows)
        {
            var list = new List<ClassRoomShow>();
            DataTable dtMainGridResult = daoMiddleCourse.QueryMainResultsByTerm(termId);
            // The RowFilter keeps only rows of the requested week, for example "WEEK = 5" when
            // week is 5.
            dtMainGridResult = new DataView(dtMainGridResult) { RowFilter = string.Format("WEEK = {0}", week), }.ToTable();

            List<ScheduleResult> LstScheduleResults = new List<ScheduleResult>();

            DataTable dtLimits = GetAllScheduleLimits(termId);

            foreach (DataRow rItem in enumRows)
            {
                if (rItem != null)
                {
                    ClassRoomShow crs = new ClassRoomShow();
                    crs.KeyId = rItem["ID"].ToString();
                    crs.Name = rItem["NAME"].ToString();
                    crs.RoomTypeId = rItem["TYPE"].ToString();
                    crs.RoomTypeName = rItem["TypeName"].ToString();
                    crs.BuildingName = rItem["buildName"].ToString();
                    // Convert.ToInt32 throws if FLOOR_NUM is a database null.
                    crs.FloorNum = Convert.ToInt32(rItem["FLOOR_NUM"]);
                    crs.AnalyseResult = AnalyseResult.Normal;
                    crs.Remark = "可用";
                    crs.DisplayName = rItem["NAME"].ToString();
                    string classroomId = crs.KeyId;

                    //存在限制禁排
                    DataRow matchedLimitRow = dtLimits.Rows.Cast<DataRow>().Where(limitRow =>
                    {
                        if (string.IsNullOrEmpty(classroomId))
                        {
                            return false;
                        }

                        return classroomId.Contains(limitRow["LimitTypeId"].ToString());
                    }).FirstOrDefault();

                    if (matchedLimitRow != null)
                    {
                        crs.Remark = GenerateLimitInfoByRow(matchedLimitRow, info);
                        // A matched limit row that does not hit the course's own slot returns
                        // "可用", so the room stays Normal.
                        if (!crs.Remark.Equals("可用"))
                        {
                            crs.AnalyseResult = AnalyseResult.InUse;
                        }
                        else
                        {
                            crs.AnalyseResult = AnalyseResult.Normal;
                        }
                    }

                    list.Add(crs);
                }
            }
            return list;
        }

        private string GenerateLimitInfoByRow(DataRow rItem, CourseInfo courseInfo = null)
        {
            // A null row gives an empty string, not "可用". When a row is given, courseInfo must be
            // non-null because its slot fields are read below.
            if (rItem == null)
            {
                return "";
            }

            var templateStr = "该{0}在周{1}{2}第{3}节禁排";


            var dayAnalysis = Convert.ToInt32(rItem["DAY"]);
            var knobAnalysis = Convert.ToInt32(rItem["KNOB"]);

            var timdTypeValue = Convert.ToInt32(rItem["TimeType"]);

            var chooseTypeValue = Convert.ToInt32(rItem["ChooseType"]);

            var LimitTypeValue = Convert.ToInt32(rItem["LimitType"]);

            var limitObjectTypeStr = "";
            // LimitType values other than 1 to 4 leave the label empty, and a TimeType outside 1
            // to 3 leaves the period text empty.
            switch (LimitTypeValue)
            {
                case 1:
                    limitObjectTypeStr = "班级";
                    break;

                case 2:
                    limitObjectTypeStr = "教师";
                    break;

                case 3:
                    limitObjectTypeStr = "课程";
                    break;

                case 4:
                    limitObjectTypeStr = "教室";
                    break;
            }

            string weekDay = dayAnalysis.ToString();
            string weekTimType = "";
            if (timdTypeValue == 1)
            {
                weekTimType = "上午";
            }
            else if (timdTypeValue == 2)
            {
                weekTimType = "下午";
            }
            else if (timdTypeValue == 3)
            {
                weekTimType = "晚上";
            }
            string StartKnob = knobAnalysis.ToString();

            // The ban text is returned only for ChooseType 1 on the course's exact day, period and
            // section. For example, DAY 2, TimeType 1, KNOB 3, LimitType 4 and ChooseType 1,
            // against a course on day 2, morning, section 3, gives "该教室在周2上午第3节禁排". The day stays
            // a number.
            if (dayAnalysis == courseInfo.WeekDay &&
                courseInfo.Section == knobAnalysis &&
                timdTypeValue == (int)courseInfo.TimeType &&
                chooseTypeValue == 1)
            {
                templateStr = string.Format(templateStr, limitObjectTypeStr, weekDay, weekTimType, StartKnob);
                return templateStr;
            }

            return "可用";
        }

        private ScheduleResult GenNewSchedule(ClassRoomShow crs, CourseInfo ci)
        {
            ScheduleResult result = new ScheduleResult();
            // With a null course, the result keeps its default field values, and the room is not
            // recorded.
            if (ci != null)
            {
                result.week = ci.Week;
                result.day = ci.WeekDay;
                result.timeType = (int)ci.TimeType;
                result.knob = ci.Section;
                result.adminClassIdStr = "";
                // All of the course's teacher IDs are joined into one string by the DAO helper.
                result.majorTeaIdStr = ServiceMiddleCourseGridDao.ConcatList(ci.TeacherId.ToList());
                result.classRoomIdStr = crs.KeyId;
                result.CourseId = ci.CourseId;
                result.teachclassId = ci.TeachClassId;
            }
            return result;
        }

        public bool SetCourseOfClassRoom(CourseInfo courseInfo, IEnumerable<ClassRoomShow> classRoomInfo)
        {
            bool isSuccess = false;
            return isSuccess;
        }

        public bool IsScheduleIdExist(CourseItemEntity cie)
        {
            bool isExists = false;
            return isExists;
        }

        public void ChangeClassRomm(List<CourseInfo> courses)
        {
            daoMiddleCourse.ChangeClassRomm(courses);
        }

        /// <summary>
        /// 更换课程的教室和主讲教师，并记入待上传的修改记录
        /// </summary>
        public void ChangeClassRoomAndTeacher(CourseInfo course)
        {
            // The single course is wrapped in a list to use the batch DAO call. The update is
            // written first, and then an Update operation is recorded for every schedule result ID
            // the course carries.
            daoMiddleCourse.ChangeClassRoomAndTeacher(new List<CourseInfo> { course });
            new ScheduleResultDao().CommitScheduleOperate(course.AllScheduleResultId, ScheduleResultOperateType.Update);
        }

        #endregion
    }
}
