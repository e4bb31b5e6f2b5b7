/*
 * Works out, for one term and week, which courses are still to be scheduled and what is already
 * placed, at school, department, major or grade level. SearchRecycleBinAll loads the recycle-bin
 * rows, attaches current admin class ids, regroups them and caches the result in
 * CommonDataHelper.RecycleBin. SearchRecycleBin and SearchNotCount read that shared cache, fill it
 * first when it is null (SearchRecycleBin only in dummy-data mode), keep rows active in the week,
 * and pass clones to the remaining-course helpers or the counters. SearchNotScheduleCourse instead
 * starts from GetCourses and CommonDataHelper.CourseInfos. Instance hands out one lazily created
 * object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.IServices;
using RenbeZo.Dao.DBModels;
using RenbeZo.ServiceClient;
using RenbeZo.Models;
using CommonHelper;
using RenbeZo.Dao;
using RenbeZo.Models.Enums;
using System.Data;
using RenbeZo.Global;
using LinqKit;
namespace RenbeZo.Services
{
    /// <summary>
    /// 人工排课实现类
    /// </summary>
    public partial class ManualScheduleService : IManualScheduleService
    {
        /// <summary>
        /// Backing field for Instance, created on the first read and then reused.
        /// </summary>
        private static ManualScheduleService Thisobj;
        private Action<List<CourseInfo>> actionStopWhenInvalid;
        private int forint;

        /// <summary>
        /// Read from ServiceConflicts.PkWeekcourseDetectingInstance on every access rather than
        /// stored in this object.
        /// </summary>
        private PkWeekcourseDetectingService wcds { get { return ServiceConflicts.PkWeekcourseDetectingInstance; } }
        private ServiceMiddleCourseGridDao daoServiceMiddleCourseGrid = new ServiceMiddleCourseGridDao();
        private ServiceMiddleToolDao daoMiddleTool = new ServiceMiddleToolDao();
        private LoadDataService lds = new LoadDataService();
        private ServiceConflictsDao daoConflicts = new ServiceConflictsDao();
        private ServiceConflicts sc = new ServiceConflicts();
        private ServiceInvalidConflicts sic = new ServiceInvalidConflicts();
        private ScheduleResultDao daoScheduleOperate = new ScheduleResultDao();
        private bool isValid = true;
        private readonly object InsertLock = new object();
        private readonly object _lock1 = new object();

        public ManualScheduleService()
        {
        }

        public static ManualScheduleService Instance
        {
            get
            {
                if (Thisobj == null)
                {
                    Thisobj = new ManualScheduleService();
                }
                return Thisobj;
            }
        }

        #region 查询方法

        /// <summary>
        /// 查询当前学期，选择班级/场地上课的周次
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public IEnumerable<SysActivityWeek> SearchActivityWeek(string termId ,string classId)
        {
           // Passes straight through to PkConditionService.Instance; the class id selects whose
           // activity weeks are returned.
           return   PkConditionService.Instance.SearcheActivityBy(termId, classId);
        }


        /// <summary>
        /// 查询学期校历
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public SysWeekCalendar SearchWeekCalendar(string termId)
        {
            return WeekCalendarDao.SearchByTermId(termId);
        }

        /// <summary>
        /// 查询个性化未排课程
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="weeklyId"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchNotScheduleCourse(string termId, string weeklyId, string objectId, ViewLevelEnum viewLevel)
        {
            List<CourseInfo> lastRemainingCourse = new List<CourseInfo>();

            // weeklyId is parsed with Convert.ToInt32, so a non-numeric string throws
            // FormatException and null becomes week 0.
            List<CourseInfo> Courses1 = GetCourses(viewLevel, termId, Convert.ToInt32(weeklyId), objectId).ToList();
            Courses1 = FilterInvalidSubsectionCourse(Courses1);

            // At School level the whole shared CourseInfos list is used; every other level first
            // narrows it to objectId.
            List<CourseInfo> rows = CommonDataHelper.CourseInfos;
            if (viewLevel != ViewLevelEnum.School)
            {
                rows = FilterRowsByTCDimensionId(rows, viewLevel, objectId);
            }
            // Narrowed to the week's odd/even type before splitting, so the general and grouped
            // sets only hold courses that run this week.
            Courses1 = ChosenCoursesByWeektype(Convert.ToInt32(weeklyId), Courses1);

            List<CourseInfo> generalCourses = GetGeneralCourse(Courses1);

            // The result is built from generalCourses and groupedCourses, not from anything these
            // remaining-course calls return, so they count only through what they do to the
            // objects passed in.
            GetRemainingGeneralCourse(rows, viewLevel, termId, weeklyId, objectId, generalCourses);

            var groupedCourses = GetGroupedCourse(Courses1);

            //行政班排课实体
            var adminCourseInfos = groupedCourses.Where(c => c.TeachClassType == TeachClassTypeEnum.AdminClass).ToArray();
            // adminCourseInfos is an array of objects that are also in groupedCourses, so changes
            // made to them show up in the result.
            GetRemainingElectiveCourse(rows, viewLevel, termId, weeklyId, objectId, adminCourseInfos);

            //教学班
            var techCourseInfos = groupedCourses.Where(c => c.TeachClassType == TeachClassTypeEnum.TechClass).ToArray();
            GetRecycleRemainingTechCourse(rows, viewLevel, termId, weeklyId, objectId, techCourseInfos);

            // groupedCourses already holds the admin and tech entries, plus grouped entries of any
            // other class type, which get no remaining-course pass.
            lastRemainingCourse.AddRange(generalCourses);
            lastRemainingCourse.AddRange(groupedCourses);

            // Applied once to the combined list so general and grouped entries share the same name
            // handling.
            CorrectCourseNameInfo(lastRemainingCourse);

            return lastRemainingCourse;
        }

        /// <summary>
        /// 查询回收站课程
        /// </summary>
        /// <param name="termId"></param>
        public void SearchRecycleBinAll(string termId)
        {
            List<CourseInfo> RecycleBinAll = SubsectionDao.SearchRecycleBinAll(termId).ToList();

            //将最新班级ID填入回收站
            foreach (var recycle in RecycleBinAll)
            {
                // For each row the teach class's middle records give its admin class ids, joined
                // with commas, e.g. ids A and B give "A,B".
                var classMiddles = CommonDataHelper.ClassMiddle;
                var idss = classMiddles.Where(n => n.PK_TEACH_CLASS_ID == recycle.TeachClassId).Select(n => n.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
                // With no middle records the row keeps the AdminClassId the DAO returned.
                if (idss.Count >= 1)
                {
                    recycle.AdminClassId = string.Join(",", idss);
                }
            }

            // Filtering runs after the admin ids are filled, so it sees the updated values.
            RecycleBinAll = FilterInvalidSubsectionCourse(RecycleBinAll);

            List<CourseInfo> generalCourses = GetGeneralCourse(RecycleBinAll);

            var groupedCourses = GetGroupedCourse(RecycleBinAll);
            // The list is rebuilt from the general and grouped results only; a row in neither is
            // not cached.
            RecycleBinAll = new List<CourseInfo>();

            RecycleBinAll.AddRange(generalCourses);
            RecycleBinAll.AddRange(groupedCourses);

            CorrectCourseNameInfo(RecycleBinAll, isRecycleBin: true);

            // The shared cache that SearchNotCount, QitaSchedule and SearchRecycleBin read.
            CommonDataHelper.RecycleBin = RecycleBinAll;
        }

        /// <summary>
        /// 查询未排课程数
        /// </summary>
        /// <param name="objectId"></param>
        public Dictionary<string, int> SearchNotCount(string objectId, ViewLevelEnum viewLevel)
        {
            Dictionary<string, int> returnDictionary = new Dictionary<string, int>();
            int planCount = 0;
            // The week comes from CommonConst.SelectWeek, not from a parameter.
            int week = CommonConst.SelectWeek;
            // As in SearchRecycleBin, a RecycleBin nothing has filled yet is filled first.
            if (CommonDataHelper.RecycleBin == null) SearchRecycleBinAll(CommonConst.TermId);
            /// 已排课程数和计划教师课程数
            var scheduledCourses = CommonDataHelper.RecycleBin.Where(n => CommonDataHelper.ViewLevelObject(objectId, viewLevel, n) && n.WeekBegin <= week && n.WeekEnd >= week && (n.Week_Type == 1 || (n.Week_Type == 2 && week % 2 == 1) || (n.Week_Type == 3 && week % 2 == 0) || n.Week_Type == 4) && n.isAdjust != 1).ToList();
            // Clones are used so week-type selection and counting never change the cached
            // RecycleBin objects.
            List<CourseInfo> scheduledClone = new List<CourseInfo>();
            foreach (var scheduled in scheduledCourses)
            {
                scheduledClone.Add(scheduled.Clone());
            }

            /// 通过单双周区分
            scheduledClone = ChosenCoursesByWeektype(week, scheduledClone);

            var zrbSchedule = scheduledClone.Where(n => n.TeachClassType == TeachClassTypeEnum.NaturalClass).ToList();
            // Each natural-class row adds one to planCount, unless CommonConst.TeacherAttend is
            // set, in which case none do.
            zrbSchedule.ForEach(n => ShunSchedule(n, week, ref planCount));

            var elseSchedule = scheduledClone.Where(n => n.TeachClassType == TeachClassTypeEnum.AdminClass || n.TeachClassType == TeachClassTypeEnum.TechClass).ToList();
            // An admin or tech row adds one only if RecycleBin holds a row agreeing on the fields
            // QitaSchedule compares; a row with an empty AssoTId never counts.
            elseSchedule.ForEach(n => QitaSchedule(n, week, ref planCount));
            List<CourseInfo> NotSchedule = new List<CourseInfo>();
            // A view level not listed leaves NotSchedule empty, so the returned count is 0.
            switch (viewLevel)
            {
                case ViewLevelEnum.School:
                    // School level counts CommonDataHelper.Courses, while the other levels filter
                    // CommonDataHelper.CourseInfos by their id.
                    NotSchedule = CommonDataHelper.Courses.Where(n => 1 == 1).ToList();
                    break;
                case ViewLevelEnum.Department:
                    NotSchedule = CommonDataHelper.CourseInfos.Where(n => n.DepartmentSysId == objectId).ToList();
                    break;
                case ViewLevelEnum.Major:
                    NotSchedule = CommonDataHelper.CourseInfos.Where(n => n.MajorSysId == objectId).ToList();
                    break;
                case ViewLevelEnum.Grade:
                    NotSchedule = CommonDataHelper.CourseInfos.Where(n => n.GradeSysId == objectId).ToList();
                    break;
            }
            // This counts the level's course list, not the scheduled rows found above.
            var scheduledCount = NotSchedule.Count();
            // Callers read the two counts back by these exact key strings.
            returnDictionary.Add("scheduledCounr", scheduledCount);
            returnDictionary.Add("planCount", planCount);
            return returnDictionary;
        }

        private void ShunSchedule(CourseInfo chunk, int week, ref int planCount)
        {
            // With TeacherAttend on, the call returns before counting.
            if (CommonConst.TeacherAttend)
            {
                return;
            }
            planCount += 1;
        }

        /// <summary>
        /// Adds one to planCount when RecycleBin holds a matching row for this course in the week;
        /// it adds nothing when there is none. The match needs the same class type, course code and
        /// a non-empty AssoTId, and it skips adjusted rows. When PlanCountIgnoresAdminClass is off,
        /// AdminClassId must match as well.
        /// </summary>
        private void QitaSchedule(CourseInfo chunkCourse, int week, ref int planCount)
        {
            // PredicateBuilder.True starts from an always-true condition, so after And only the
            // branch's condition decides the match.
            var predicate = PredicateBuilder.True<CourseInfo>();
            if (CommonConst.PlanCountIgnoresAdminClass)
            {
                predicate = predicate.And(n => n.TeachClassType == chunkCourse.TeachClassType
                   && n.CourseCode == chunkCourse.CourseCode
                   && n.AssoTId == chunkCourse.AssoTId && n.AssoTId != ""
                   && n.isAdjust != 1
                   && n.WeekBegin <= week && n.WeekEnd >= week
               );
            }
            else
            {
                predicate = predicate.And(n => n.TeachClassType == chunkCourse.TeachClassType
                         && n.CourseCode == chunkCourse.CourseCode
                         && n.AdminClassId == chunkCourse.AdminClassId
                         && n.AssoTId == chunkCourse.AssoTId && n.AssoTId != ""
                         && n.isAdjust != 1
                         && n.WeekBegin <= week && n.WeekEnd >= week
                 );
            }
            // The expression is compiled to a delegate on every call and run over the in-memory
            // cache.
            var scheduledResult = CommonDataHelper.RecycleBin.Where(predicate.Compile());
            // Only whether any row matches matters; the count is not used beyond that.
            if (scheduledResult.Count() <= 0)
            {
                return;
            }
            planCount += 1;
        }


        /// <summary>
        /// 查询回收站上课年级的课程
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchRecycleBin(string termId, int week, string objectId, ViewLevelEnum viewLevel)
        {
            // With nothing cached, only dummy-data mode loads the bin; otherwise an empty list is
            // returned without querying.
            if (CommonDataHelper.RecycleBin == null)
            {
                if (true == CommonConst.IsDummyData)
                {
                    SearchRecycleBinAll(termId);
                }
                else
                {
                    return new List<CourseInfo>();
                }
            }

            // A row is kept when the week lies within WeekBegin..WeekEnd and its Week_Type fits: 1
            // and 4 every week, 2 on odd weeks, 3 on even weeks, e.g. week 5 keeps types 1, 2 and
            // 4 and week 6 keeps 1, 3 and 4. Rows with isAdjust 1 are dropped.
            var scheduledCourses = CommonDataHelper.RecycleBin.Where(n => CommonDataHelper.ViewLevelObject(objectId, viewLevel, n) && n.WeekBegin <= week && n.WeekEnd >= week && (n.Week_Type == 1 || (n.Week_Type == 2 && week % 2 == 1) || (n.Week_Type == 3 && week % 2 == 0) || n.Week_Type == 4) && n.isAdjust != 1).ToList();
            /// 全校已排课程不动
            List<CourseInfo> scheduledClone = new List<CourseInfo>();
            foreach (var scheduled in scheduledCourses)
            {
                scheduledClone.Add(scheduled.Clone());
            }
            /// 计算班级缺失目标课程课次
            List<CourseInfo> allCoursesClone = CommonDataHelper.CourseInfos.ToList();

            /// 通过单双周区分
            scheduledClone = ChosenCoursesByWeektype(week, scheduledClone);

            var zrbSchedule = scheduledClone.Where(n => n.TeachClassType == TeachClassTypeEnum.NaturalClass).ToList();
            // The week goes back out as a string to fit the helpers' weeklyId parameter.
            GetRemainingGeneralCourse(allCoursesClone, viewLevel, termId, week.ToString(), objectId, zrbSchedule);

            var elseSchedule = scheduledClone.Where(n => n.TeachClassType == TeachClassTypeEnum.AdminClass || n.TeachClassType == TeachClassTypeEnum.TechClass).ToList();

            var adminCourseInfos = elseSchedule.Where(c => c.TeachClassType == TeachClassTypeEnum.AdminClass).ToArray();
            GetRemainingElectiveCourse(allCoursesClone, viewLevel, termId, week.ToString(), objectId, adminCourseInfos);

            var techCourseInfos = elseSchedule.Where(c => c.TeachClassType == TeachClassTypeEnum.TechClass).ToArray();
            GetRecycleRemainingTechCourse(allCoursesClone, viewLevel, termId, week.ToString(), objectId, techCourseInfos);

            // Clearing the copies empties only these local lists; CourseInfos and the zrb, admin
            // and tech collections built from them are not affected.
            allCoursesClone.Clear();
            allCoursesClone = null;
            scheduledClone.Clear();
            scheduledClone = null;

            // The result lists natural, then admin, then tech rows; cloned rows of any other class
            // type are left out.
            var retList = new List<CourseInfo>();
            retList.AddRange(zrbSchedule);
            retList.AddRange(adminCourseInfos);
            retList.AddRange(techCourseInfos);
            return retList;
        }
        #endregion

    }
}
