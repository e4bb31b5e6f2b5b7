/*
 * Builds the rows and teacher lists shown when placing a course into a timetable cell.
 * GetCourseInfoByCurWeek takes each unscheduled course of an AssignCourse and asks
 * ManualScheduleService for conflict reasons against the target cell. It turns each course into a
 * CourseInfoAssign with class name, course names, week ranges, teachers, a Yes/No result and
 * remarks. GetTeacherInfoByCurWeek lists every cached teacher with that week's lesson count and
 * whether they can take the cell. Shared data comes from the static CommonDataHelper and
 * GlobalModule.
 */
using CommonHelper;
using GalaSoft.MvvmLight.Ioc;
using RenbeZo.Dao;
using RenbeZo.Global;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Courses;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenbeZo.Services
{
    /// <summary>
    /// 课程管理服务类
    /// </summary>
    public class CourseService : ICourseService
    {
        /// <summary>
        /// Returns one CourseInfoAssign per entry of NotSchduleCourse, in the same order, or an
        /// empty list when NotSchduleCourse is null. Each entry is judged by its first course only.
        /// </summary>
        public List<CourseInfoAssign> GetCourseInfoByCurWeek(string termId, AssignCourse courseInfo)
        {
            List<CourseInfoAssign> list = new List<CourseInfoAssign>();
            CourseItemEntity cc = courseInfo.CourseItemEntity;
            if (courseInfo.NotSchduleCourse == null)
            {
                return list;
            }
            ManualScheduleService manualSchedule = ManualScheduleService.Instance;
            foreach (CourseItemEntity canceSchedule in courseInfo.NotSchduleCourse)
            {
                // Reasons are looked up between the target cell and the candidate's first course.
                // Their positions are compared with cc below.
                IEnumerable<ReasonInfo> reasons = manualSchedule.SearchReasonsByOneLattice(cc, canceSchedule.Courses.FirstOrDefault());

                CourseInfoAssign assign = new CourseInfoAssign();
                var item = canceSchedule.Courses.FirstOrDefault();
                // When CouserInfos is present, each sub-course adds its own week range, name and
                // teacher. Otherwise the first course itself supplies the single entry.
                List<CourseInfo> sndCourses = item.CouserInfos;
                // A stored name wins; otherwise the name is built from the comma-split admin class
                // ids.
                if (string.IsNullOrEmpty(item.AdminClassName))
                {
                    assign.ClassName = GetAdminclassName(item.AdminClassId);
                }
                else
                {
                    assign.ClassName = item.AdminClassName;
                }
                assign.CourseInfo = item;
                if (sndCourses == null)
                {
                    GetAssignCourse(assign, item);
                }
                else
                {
                    foreach (var cours in sndCourses)
                    {
                        GetAssignCourse(assign, cours);
                    }
                }

                assign.Remark = new List<string>();
                // With reasons present, the result is No if any reason matches the rule below,
                // otherwise Yes. With no reasons it is always Yes.
                if (reasons!=null&&reasons.Count()>0)
                {
                    bool isBlocked = false;
                    foreach (var reason in reasons)
                    {
                        // A reason blocks the course when it sits exactly on the target weekday,
                        // section and time type. It also blocks when its first conflict is
                        // NotLeisure, whatever its position.
                        if ((reason.WeekDay == cc.WeekDay && reason.Knob == cc.Section && reason.TimeType == cc.TimeType) || reason.Confilicts != null &&( reason.Confilicts.Count > 0 && reason.Confilicts.FirstOrDefault().ConflictType == Enum_ConflictType.NotLeisure))
                        {
                            isBlocked = true;
                            assign.AnalyseResult = Models.Enums.AnalyseResult.No;
                            if (reason.Reasons != null && reason.Reasons.Count >= 1)
                            {
                                
                                // All texts of one reason are joined into one remark, e.g. Reasons
                                // ["A","B"] gives "A,B". An identical joined string from another
                                // reason is not added twice.
                                string reasonstr = string.Join(",", reason.Reasons);
                                if (!assign.Remark.Contains(reasonstr))
                                {
                                    assign.Remark.Add(reasonstr);
                                }
                             }
                        }
                    }
                    // Reasons that did not block leave no remark. Only the "can be scheduled" text
                    // 可排 is added.
                    if (!isBlocked)
                    {

                        assign.Remark.Add("可排");
                        assign.AnalyseResult = Models.Enums.AnalyseResult.Yes;
                    }
                }
                else
                {
                    assign.AnalyseResult = Models.Enums.AnalyseResult.Yes;
                    assign.Remark.Add("可排");
                }

                list.Add(assign);

            }
            return list;
        }

        /// <summary>
        /// Adds one entry to each of the three parallel lists, so the same index in StartEndWeeks,
        /// CourseNames and TeacherNames refers to one course. For example, WeekBegin 1 and WeekEnd
        /// 16 give "1-16".
        /// </summary>
        private void GetAssignCourse(CourseInfoAssign cia, CourseInfo item)
        {
            cia.StartEndWeeks.Add(string.Format("{0}-{1}", item.WeekBegin, item.WeekEnd));
            cia.CourseNames.Add(GetCourseName(item));
            cia.TeacherNames.Add(item.TeacherName);
        }

        /// <summary>
        /// Produces "Name(TeachingClass)" or, with a little group, "Name(TeachingClass,Group)". For
        /// example, "Math", "T1" and "G2" give "Math(T1,G2)".
        /// </summary>
        private string GetCourseName(CourseInfo info)
        {
            string CourseName = info.CourseName;
            string format = "{0}({1}{2})";
            string groupName = string.Empty;
            if (!string.IsNullOrEmpty(info.TeachLittleGroupName))
            {
                groupName = "," + info.TeachLittleGroupName;
            }
            return string.Format(format, CourseName, info.TeachingClassName, groupName);
        }
        /// <summary>
        /// 通过行政班id获取行政班名称
        /// </summary>
        /// <param name="tcId">行政班id</param>
        /// <returns></returns>
        private string GetAdminclassName(string tcId)
        {
            // A null split result gives "". Ids with no cached admin class are skipped, so the
            // result may name fewer classes than ids given.
            List<string> clIds = DataHelper.SpliteData(tcId);
            if (clIds == null)
            {
                return "";
            }
            string result = "";
            List<string> names = new List<string>();
            foreach (string clId in clIds)
            {
                ClassInfo adclass = CommonDataHelper.GetAdminClass(clId);
                if (adclass != null)
                {
                    names.Add(adclass.Name);
                }
             }
            result = string.Join(",", names);
            return result;
        }

        /// <summary>
        /// 安排课程
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="courseInfo"></param>
        /// <returns></returns>
        public bool AssighCourseInfo(string termId, string userId, CourseInfo courseInfo, CourseInfoAssign assignInfo)
        {
            bool result = false;
            if (courseInfo != null)
            {


            }
            return result;
        }

        /// <summary>
        /// Teachers to choose for the lesson in courseInfo's cell, with their lessons in that week.
        /// The lesson's own teacher is Equal; a teacher who already has a lesson in the cell is No.
        /// </summary>
        public List<TeacherItemInfo> GetTeacherInfoByCurWeek(string termId, AssignCourse courseInfo)
        {
            List<TeacherItemInfo> list = new List<TeacherItemInfo>();
            CourseItemEntity cell = courseInfo.CourseItemEntity;
            if (cell == null || CommonDataHelper.DicTeachers == null)
            {
                return list;
            }
            // A WeekId of 0 makes the lookup fall back to the week the user selected.
            int week = cell.WeekId == 0 ? courseInfo.ThisSelectWeek : cell.WeekId;
            var weekCourses = GlobalModule.QueryMainGridAfterWeek(week, false);
            // The current lesson's major teacher ids; with no lesson this is empty, so no teacher
            // is marked Equal.
            var current = courseInfo.CourseInfo == null ? new List<string>() : DataHelper.SpliteData(courseInfo.CourseInfo.MajorTeacherIds);
            foreach (var teacher in CommonDataHelper.DicTeachers.Values)
            {
                // ScheduleWeekHour is the number of that week's lessons whose TeacherId contains
                // this teacher's key.
                var lessons = weekCourses.Where(c => c.TeacherId != null && c.TeacherId.Contains(teacher.KeyId)).ToList();
                var item = new TeacherItemInfo { KeyId = teacher.KeyId, Name = teacher.Name, ScheduleWeekHour = lessons.Count, AnalyseResult = AnalyseResult.Yes, Remark = "可排" };
                // The current-teacher check runs first, so the lesson's own teacher is Equal even
                // if they also have a lesson in this cell.
                if (current.Contains(teacher.KeyId))
                {
                    item.AnalyseResult = AnalyseResult.Equal;
                    item.Remark = "当前教师";
                }
                else if (lessons.Any(c => c.WeekDay == cell.WeekDay && c.Section == cell.Section && c.TimeType == cell.TimeType))
                {
                    item.AnalyseResult = AnalyseResult.No;
                    item.Remark = "该节次已有课";
                }
                list.Add(item);
            }
            return list;
        }
    }
}
