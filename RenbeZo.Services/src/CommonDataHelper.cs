/*
 * Keeps the scheduler's reference data in static fields and turns IDs into objects and display
 * names. The data arrives by one of two paths. CreateBaseData and then CreateTeachPlanData copy it
 * from server replies, while SearchBaseData and SearchTeachPlan read it through the DAO classes.
 * The plan step depends on the base step: the admin-class tree reads CommonConst.AdminDomin, and
 * the open-class list reads DicTeachClass. The string extension lookups read these fields and
 * mostly fall back to the ID when nothing matches. The collision helpers pick the clashing
 * children of a merged arrangement and build one readable clash message for each.
 */
#region
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using RenbeZo.Models.View;
using RenbeZo.ServiceClient;
using CommonModel = RenbeZo.Models;

#endregion
namespace RenbeZo.Services
{
    /// <summary>
    /// Every member is static, so all callers share one set of lookups. A reload replaces each
    /// field by assignment, and nothing here locks, so a reader during a reload can see old and new
    /// fields side by side.
    /// </summary>
    public static class CommonDataHelper
    {
        /// <summary>
        /// A single tree service builds the teacher, room, admin-class and course tree sources for
        /// both the reply path and the database path.
        /// </summary>
        static TreeService mTreeService = new TreeService();
        #region 属性

        /// <summary>
        /// GetAllUnSettingTCIds clears this list and refills it in place. Only when the result is
        /// non-empty is the field reassigned to a new deduplicated list. A reference taken earlier
        /// can therefore still hold the refilled list with its repeats.
        /// </summary>
        public static List<string> allUnSettingTeachClassIds = new List<string>();

        /// <summary>
        ///     获取系统教师，字典（k:教师ID,v:教师名称）
        /// </summary>
        public static Dictionary<string, TeacherInfo> DicTeachers = null;

        /// <summary>
        ///     获取系统教师TreeView数据源
        /// </summary>
        public static Dictionary<string, List<TreeItem>> TreeTeachers = null;

        /// <summary>
        ///     获取系统行政班的，字典（k:班级ID,v:班级名称）
        /// </summary>
        public static Dictionary<string, ClassInfo> DicAdminClass = null;

        /// <summary>
        ///     获取系统行政班TreeView数据源
        /// </summary>
        public static List<TreeItem> TreeAdminClass = null;

        /// <summary>
        /// 获取系统教室，字典（k:教室ID,v:教室名称）
        /// </summary>
        public static Dictionary<string, ClassRoomInfo> DicClassRoom = null;

        /// <summary>
        /// 获取系统教室TreeView数据源
        /// </summary>
        public static List<TreeItem> TreeClassRoom = null;

        /// <summary>
        ///     获取系统课程，字典（k:课程ID,v:课程名称）
        /// </summary>
        public static Dictionary<string, CourseModel> DicCourses = null;

        /// <summary>
        ///     获取系统课程TreeView数据源
        /// </summary>
        public static List<TreeItem> TreeCourses = null;

        /// <summary>
        ///     获取系统教学班，字典（k:硬件ID,v:教学班对象）
        /// </summary>
        public static Dictionary<string, PkTeachClass> DicTeachClass = null;

        /// <summary>
        ///     获取系统有调课权限的过滤列表
        /// </summary>
        public static IList<PkTeachLittleGroup> LittleGroups = null;

        /// <summary>
        /// 课程安排以后的
        /// </summary>
        public static IList<CourseInfo> Courses = null;

        /// <summary>
        /// 回收站
        /// </summary>
        public static IList<CourseInfo> RecycleBin = null;

        /// <summary>
        /// 系统教学周历
        /// </summary>
        public static SysWeekCalendar WeekCalendar = null;

        /// <summary>
        /// 显示系统周历的列表
        /// </summary>
        public static List<SysWeekCalendarBan> WeekCalendarBans = null;

        /// <summary>
        /// 教学进程列表
        /// </summary>
        public static List<SysActivityWeek> Activitys = null;

        /// <summary>
        /// 周课
        /// </summary>
        public static List<WeekCourse> WeekCourses = null;

        /// <summary>
        /// Each entry pairs a teach class ID with an admin class ID. The week-course builders use
        /// only the first pair found for each teach class.
        /// </summary>
        public static List<PkTeachingAdminClassMiddle> ClassMiddle = null;

        /// <summary>
        /// Each ban carries a ViewLevel and a LimitTypeId. GetLimitBan filters on both, so those
        /// two fields must be filled the same way on both load paths.
        /// </summary>
        public static List<ScheduleLimitBan> ScheduleLimitBans = null;

        /// <summary>
        /// GetSubsection reads this list by teach class and week, and SearchWeekCourse reads it to
        /// build the week courses. It is null until one of the loaders runs.
        /// </summary>
        public static List<PkSubsection> Subsections = null;

        /// <summary>
        /// Holds the elective group rows for the term. Either the plan reply or
        /// PkConditionDao.GetElectiveGroup fills it.
        /// </summary>
        public static List<PkAppointElectiveGroup> PkAppointElectiveGroupData = null;

        /// <summary>
        /// pk课程调度实体集合
        /// </summary>
        public static List<CourseInfo> CourseInfos
        {
            // Flattens merged-class arrangements into their child entries. An arrangement with no
            // children is returned itself. Returns an empty list when Courses has not been loaded.
            get
            {
                // A new list is built on every read, so adding to or removing from it never
                // changes Courses. The entries themselves are the same objects that Courses holds.
                List<CourseInfo> lst = new List<CourseInfo>();
                if (Courses.IsNull()) return lst;
                foreach (var model in Courses)
                {
                    // For example, Courses [A with no children, B with children B1 and B2] gives
                    // [A, B1, B2]. B itself is left out, because only its children are returned.
                    if (model.CouserInfos.IsNull() || model.CouserInfos.Count == 0)
                    {
                        lst.Add(model);
                    }
                    else
                    {
                        lst.AddRange(model.CouserInfos);
                    }
                }
                return lst;
            }
        }

        #endregion

        #region 方法

        /// <summary>
        ///   创建基础数据
        /// </summary>
        /// <param name="baseInfo"></param>
        public static void CreateBaseData(Json_FindBaseInfo baseInfo)
        {
            // Builds every base lookup from the server reply. Nothing changes unless the status is
            // "1" and a result is present.
            if (baseInfo.IsNull() || baseInfo.status != "1" || baseInfo.result.IsNull()) return;
            // The stopwatch times only the teacher and room sections, and the result goes to the
            // console. The admin-class, course and domain steps are not timed.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            //教师
            Dictionary<string, List<TreeItem>> treeTeacher = new Dictionary<string, List<TreeItem>>();
            // Both teacher trees are fetched before the first try block. An exception here leaves
            // CreateBaseData at once, before any lookup is rebuilt and before the reply is
            // released.
            List<TreeItem> listTeacher1 = mTreeService.SearchTeacher("1", true).ToList();
            List<TreeItem> listTeacher2 = mTreeService.SearchTeacher("2", true).ToList();
            // Each section below has its own try block. A failing section keeps its previous
            // lookup value, and the sections that follow still run.
            try
            {
                // TreeTeachers is replaced as soon as the two trees are in. It stays replaced even
                // if building the teacher dictionary fails later in this block.
                treeTeacher.Add("1", listTeacher1);
                treeTeacher.Add("2", listTeacher2);
                TreeTeachers = treeTeacher;

                Dictionary<string, TeacherInfo> teacherDic = new Dictionary<string, TeacherInfo>();
                // Each user becomes a TeacherInfo, and the user's organisation gives its
                // Dimension. When the user has no org link or the org is unknown, Dimension keeps
                // its default value.
                foreach (var user in baseInfo.result.user)
                {
                    TeacherInfo ti = new TeacherInfo();
                    ti.KeyId = user.userId;
                    ti.Name = user.userName;
                    // Only the first orgAndUser row for a user is used. A user listed under
                    // several organisations therefore takes the dimension of whichever row comes
                    // first.
                    var oau = baseInfo.result.orgAndUser.FirstOrDefault(n => n.userId == ti.KeyId);
                    if (oau != null)
                    {
                        var org = baseInfo.result.org.FirstOrDefault(n => n.orgNo == oau.orgNo);
                        if (org != null)
                        {
                            ti.Dimension = org.dimensionId;
                        }
                    }
                    // Duplicate user IDs keep the first entry, so a repeated user never throws
                    // here.
                    if (!teacherDic.ContainsKey(ti.KeyId))
                    {
                        teacherDic.Add(ti.KeyId, ti);
                    }
                }

                // An empty teacher set is only logged. It still replaces DicTeachers.
                if (teacherDic.Count <= 0)
                {
                    Log.SaveAs(typeof(CommonDataHelper), "异常：创建老师名称(带索引)对象值为空，元素长度：" + teacherDic.Count());
                }

                DicTeachers = teacherDic;
            }
            catch (Exception ex)
            {

                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateBaseData处理教师数据失败：", ex);
            }
            // The time printed includes the two tree searches done before the try block.
            Console.WriteLine("CommonDataHelper处理教师数据耗时:" + sw.ElapsedMilliseconds);
            sw = null;
            // A fresh stopwatch starts so that the room timing does not include the teacher work.
            sw = new Stopwatch();
            sw.Start();
            //教室
            Dictionary<string, ClassRoomInfo> classRoomDic = null;
            try
            {
                // The room tree is assigned before the room dictionary is built. A failure inside
                // the room loop still leaves the new tree in place, paired with the old
                // DicClassRoom.
                TreeClassRoom = mTreeService.SearchClassRoom(true).ToList();
                classRoomDic = new Dictionary<string, ClassRoomInfo>();
                foreach (var cr in baseInfo.result.room)
                {
                    ClassRoomInfo crModel = new ClassRoomInfo();
                    crModel.BuildingId = cr.buildId;
                    // A room whose buildId matches no building gets null for BuildingName, OrgName
                    // and OrgNo. The room is still added.
                    var build = baseInfo.result.build.FirstOrDefault(n => n.buildId == cr.buildId);
                    int i = 0;
                    // isDel goes through ToString and TryParse, so a value that cannot parse
                    // becomes 0. The lookup keeps deleted rooms too and only marks them.
                    int.TryParse(cr.isDel.ToString(), out i);
                    crModel.IsDel = i;
                    crModel.BuildingName = build == null ? null : build.buildName;
                    // The display name always has the form building name + ":" + room name. When
                    // no building matches, it starts with just ":".
                    crModel.DisplayName = crModel.BuildingName + ":" + cr.roomName;
                    crModel.KeyId = cr.roomId;
                    crModel.Name = cr.roomName;

                    // The building's orgNo is matched against org.orgId. The teacher section
                    // matches orgNo against orgNo.
                    var org = build == null ? null : baseInfo.result.org.FirstOrDefault(n => n.orgId == build.orgNo);
                    crModel.OrgName = org == null ? null : org.name;
                    crModel.OrgNo = build == null ? null : build.orgNo;

                    crModel.RoomTypeId = cr.type;
                    // The room type name comes from dictionary rows of type CLASS_ROOM_TYPE whose
                    // code equals the room's type. An unmatched type leaves RoomTypeName null.
                    var dic = baseInfo.result.dictionaryVOList.FirstOrDefault(n => n.dictTypeKey == "CLASS_ROOM_TYPE" && n.dictCode == cr.type);
                    crModel.RoomTypeName = dic == null ? null : dic.dictName;
                    // A repeated roomId throws here. The catch then leaves DicClassRoom as it was
                    // before this call.
                    classRoomDic.Add(cr.roomId, crModel);

                }

                DicClassRoom = classRoomDic;
            }
            catch (Exception ex)
            {

                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateBaseData处理教室数据失败：", ex);
            }
            Console.WriteLine("CommonDataHelper处理教室数据耗时:" + sw.ElapsedMilliseconds);
            // The admin-class and course sections that follow run untimed.
            sw = null;
            //教学班
            try
            {
                // Each admin class is keyed by adminClassId. The dictionary is assigned only after
                // the whole loop succeeds, so readers never see a half-built admin-class lookup.
                IList<TeachAdminClass> adminClasses = baseInfo.result.teachAdminClass;
                Dictionary<string, ClassInfo> adminClassDic = new Dictionary<string, ClassInfo>();
                foreach (var cr in adminClasses)
                {
                    ClassInfo ci = new ClassInfo();
                    ci.Id = cr.adminClassId;
                    ci.Name = cr.name;
                    // A non-numeric isDel throws here and abandons the whole admin-class section.
                    // The course section uses TryParse instead, which turns bad text into 0.
                    ci.IsDel = string.IsNullOrEmpty(cr.isDel) ? 0 : int.Parse(cr.isDel);
                    // A repeated adminClassId throws here. The catch then logs it and leaves
                    // DicAdminClass as it was before this call.
                    adminClassDic.Add(ci.Id, ci);
                }

                DicAdminClass = adminClassDic;
            }
            catch (Exception ex)
            {

                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateBaseData处理教学行政班数据失败：", ex);
            }
            //课程
            try
            {
                // DicCourses is only replaced when the reply carries at least one course. An empty
                // list keeps the previous courses.
                if (!baseInfo.result.course.IsNull() && baseInfo.result.course.Count > 0)
                {
                    Dictionary<string, CourseModel> courseDic = new Dictionary<string, CourseModel>();
                    foreach (var cr in baseInfo.result.course)
                    {
                        CourseModel cm = new CourseModel();
                        // If hourUnit cannot be converted to an integer, the whole course section
                        // stops and the previous DicCourses stays.
                        cm.HourUnit = Convert.ToInt32(cr.hourUnit);
                        int i = 0;
                        // For example, an isDelStr of "1" gives 1, while null, empty or
                        // non-numeric text gives 0.
                        int.TryParse(cr.isDelStr, out i);
                        cm.IsDel = i;
                        cm.KeyId = cr.courseId;
                        cm.Name = cr.courseName;
                        cm.No = cr.courseNo;
                        cm.TermNumber = cr.termNumber;
                        // A repeated courseId throws, and the catch keeps the previous course
                        // lookup.
                        courseDic.Add(cm.KeyId, cm);
                    }
                    DicCourses = courseDic;
                }
            }
            catch (Exception ex)
            {

                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateBaseData处理课程数据失败：", ex);
            }
            //处理行政班域域信息
            string[] domainTeachClassId = AdminClassDao.GetDomainStrings();
            CommonConst.AdminDomainTeachClassId = domainTeachClassId;
            // DomainDic only grows. IDs from earlier loads stay as keys, the values are always
            // null, and IsInDomain checks only the keys.
            foreach (var cr in CommonConst.AdminDomainTeachClassId)
            {
                if (!CommonConst.DomainDic.ContainsKey(cr))
                {
                    CommonConst.DomainDic.Add(cr, null);
                }
            }
            // AdminDomin has to be set before CreateTeachPlanData builds the class tree from it.
            CommonConst.AdminDomin = AdminClassDao.SearchDomainAdminClass(domainTeachClassId);
            // The single-string form of the domain IDs is read by a second DAO call and passed to
            // DomainDao.SaveAs. SearchDomain does not do this step.
            DomainDao.SaveAs(AdminClassDao.GetDomainString());
            // Releases the reply's lists once they are copied. baseInfo must not be used after
            // this call.
            baseInfo.result.ClearList();
            baseInfo = null;
        }

        public static void GetAllUnSettingTCIds()
        {
            // Rebuilds the list of teach classes still open for scheduling. It reads
            // DicTeachClass, so that lookup must be loaded first.
            allUnSettingTeachClassIds.Clear();
            // The subsections come from PkConditionService, not from this class's Subsections
            // field. The two sources can hold different data at the same moment.
            var subsection = PkConditionService.Instance.PkSubsection;
            // A subsection counts when it is not marked settled ("0") or when it has fixed
            // teaching weeks.
            var tmpSubsection = subsection.Where(P => P.IS_SETTING_OVER == "0" || !string.IsNullOrEmpty(P.TEACH_WEEKS)).ToList();
            List<string> lstGroupId = new List<string>();
            foreach (var item in tmpSubsection)
            {
                // The teach class ID is added even when GetTeachClass finds no matching class.
                // Such a class simply adds no group.
                allUnSettingTeachClassIds.Add(item.PK_TEACH_CLASS_ID);
                var teachClass = GetTeachClass(item.PK_TEACH_CLASS_ID);
                if (teachClass.IsNotNull() && !string.IsNullOrEmpty(teachClass.PK_GROUP_ID))
                {
                    lstGroupId.Add(teachClass.PK_GROUP_ID);
                }
            }
            // Every teach class that shares a group with an open one is added too, so grouped
            // classes are handled together.
            if (lstGroupId.Count > 0)
            {
                foreach (var gid in lstGroupId)
                {
                    // This scans every teach class once for each collected group ID. Two open
                    // classes in the same group repeat the scan, and the Distinct below absorbs
                    // the resulting repeats.
                    var tc = DicTeachClass.Values.ToList().Where(c => c.PK_GROUP_ID == gid);
                    var ids = tc.Select(c => c.ID);
                    allUnSettingTeachClassIds.AddRange(ids);
                }
            }
            if (allUnSettingTeachClassIds.Count > 0)
            {
                // The same class can arrive both directly and through its group. Distinct leaves
                // each ID once.
                allUnSettingTeachClassIds = allUnSettingTeachClassIds.Distinct().ToList();
            }
        }
        /// <summary>
        ///   创建教学进程基础数据
        /// </summary>
        /// <param name="teachPlan"></param>
        public static void CreateTeachPlanData(Json_FindTeachPlan teachPlan)
        {
            //周历
            try
            {
                // Only the calendar for the current CommonConst.TermId is used. If none matches,
                // WeekCalendar keeps its previous value.
                var dimension = teachPlan.result.weekCalendar.FirstOrDefault(n => n.termId == CommonConst.TermId);
                // When a calendar matches but am, pm, night or loopDays cannot convert, the catch
                // logs it and WeekCalendar keeps its previous object.
                if (dimension != null)
                {
                    WeekCalendar = new SysWeekCalendar
                    {
                        AM = Convert.ToInt32(dimension.am),
                        LoopDays = Convert.ToInt32(dimension.loopDays),
                        Night = Convert.ToInt32(dimension.night),
                        PM = Convert.ToInt32(dimension.pm)
                    };
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData转换教学周历失败", ex);
            }

            // Bans from other terms are dropped. This list always replaces WeekCalendarBans, even
            // when it is empty. A conversion error here is not caught inside this method.
            List<SysWeekCalendarBan> lstBans = new List<SysWeekCalendarBan>();
            if (teachPlan.result.weekCalendarBan != null &&
            teachPlan.result.weekCalendarBan.Count > 0)
            {
                foreach (var ban in teachPlan.result.weekCalendarBan)
                {
                    if (ban.termId == CommonConst.TermId)
                    {
                        SysWeekCalendarBan sysBan = new SysWeekCalendarBan();
                        // banType and timeType are cast to their enums without a range check. A
                        // number outside the defined members is stored as it is.
                        sysBan.BanType = (WeekClandarBanType)Convert.ToInt32(ban.banType);
                        sysBan.Remark = ban.remark;
                        // knob becomes the ban's Section and day becomes WeekDay. Both are stored
                        // as plain integers.
                        sysBan.Section = Convert.ToInt32(ban.knob);
                        sysBan.TimeType = (TimeTypeEnum)Convert.ToInt32(ban.timeType);
                        sysBan.WeekDay = Convert.ToInt32(ban.day);
                        lstBans.Add(sysBan);
                    }
                }
            }
            WeekCalendarBans = lstBans;
                ////班级
            try
            {
                // Depends on CommonConst.AdminDomin, which CreateBaseData or SearchDomain fills.
                var trees = mTreeService.SearchClassInfo(CommonConst.TermId, CommonConst.AdminDomin, true).ToList();
                // The class tree is replaced only when SearchClassInfo succeeds. On failure
                // TreeAdminClass keeps the tree from the previous load.
                TreeAdminClass = trees;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData转换班级数据失败", ex);
            }

            //教学进程--活动
            try
            {
                List<SysActivityWeek> lstTmp = new List<SysActivityWeek>();
                // Both lists must be present. When either is null, Activitys becomes an empty list
                // rather than keeping the old one.
                if (teachPlan.result.activity != null && teachPlan.result.activityAndProcess != null)
                {
                    foreach (ActivityAndProcess pro in teachPlan.result.activityAndProcess)
                    {
                        SysActivityWeek sysAW = new SysActivityWeek();
                        // Process rows whose activity is missing are skipped.
                        var activity = teachPlan.result.activity.FirstOrDefault(n => n.activityId == pro.activityId);
                        if (activity != null)
                        {
                            sysAW.Ico = activity.activityIco;
                            // isPk is turned into a number and then into a bool. 0 means not
                            // scheduled, and any other number means scheduled.
                            sysAW.IsSchedul = Convert.ToBoolean(Convert.ToInt32(activity.isPk));
                            sysAW.Name = activity.activityName;
                            // A week or isPk value that cannot convert stops the loop. Activitys
                            // then keeps its previous list.
                            sysAW.Week = Convert.ToInt32(pro.week);
                            sysAW.AdminClassId = pro.adminClassId;
                            lstTmp.Add(sysAW);
                        }
                    }
                }
                Activitys = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData教学进程处理失败", ex);
            }
            //教学班
            try
            {
                // DicTeachClass is only replaced when the plan holds teach classes. A repeated
                // teachClassId throws and keeps the old lookup.
                if (teachPlan.result.teaclass != null &&
                teachPlan.result.teaclass.Count > 0)
                {
                    Dictionary<string, PkTeachClass> teachClassDic = new Dictionary<string, PkTeachClass>();
                    foreach (var cr in teachPlan.result.teaclass)
                    {
                        var pkTeach = new PkTeachClass();
                        // electiveType, isLock, teachClassType and teachType must convert to
                        // integers. Any failure abandons the whole teach-class lookup for this
                        // load.
                        pkTeach.ELECTIVE_TYPE = Convert.ToInt32(cr.electiveType);
                        pkTeach.EXECUTE_TERM = cr.executeTerm;
                        pkTeach.ID = cr.teachClassId;
                        pkTeach.IS_CLOSE = cr.isClose;
                        pkTeach.IS_DEL = cr.isDel;
                        pkTeach.IS_LOCK = Convert.ToInt32(cr.isLock);
                        pkTeach.IS_SETTING_OVER = cr.isSettingOver;
                        pkTeach.KC_COURSE_ID = cr.courseId;
                        pkTeach.PK_GROUP_ID = cr.groupId;
                        int i = 0;
                        // For example, a planWeeks of "16" gives 16, and an empty or non-numeric
                        // value gives 0 without stopping the section.
                        int.TryParse(cr.planWeeks, out i);
                        pkTeach.PLAN_WEEKS = i;
                        pkTeach.PLATFORM_SYS_ORG_NO = cr.orgNo;
                        pkTeach.TEACH_CLASS_NAME = cr.teachClassName;
                        pkTeach.TEACH_CLASS_TYPE = Convert.ToInt32(cr.teachClassType);
                        pkTeach.TEACH_TYPE = Convert.ToInt32(cr.teachType);
                        teachClassDic.Add(cr.teachClassId, pkTeach);
                    }
                    DicTeachClass = teachClassDic;
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData教学班处理失败", ex);
            }
            //教学班与班级中间表
            try
            {
                // Unlike the teach-class lookup, ClassMiddle is always replaced here. An empty or
                // missing list in the reply clears it.
                List<PkTeachingAdminClassMiddle> lstTmp = new List<PkTeachingAdminClassMiddle>();
                if (teachPlan.result.teaclassAndAdminClass != null &&
                    teachPlan.result.teaclassAndAdminClass.Count > 0)
                {
                    foreach (var cr in teachPlan.result.teaclassAndAdminClass)
                    {
                        var pkModel = new PkTeachingAdminClassMiddle();
                        pkModel.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID = cr.adminClassId;
                        pkModel.PK_TEACH_CLASS_ID = cr.teachClassId;
                        lstTmp.Add(pkModel);
                    }
                }
                // The week-course section below reads this list, so this section must stay ahead
                // of it.
                ClassMiddle = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData教学行政班与教学班中间表处理失败", ex);
            }
            // Must run after the teach-class section, because it reads DicTeachClass through
            // GetTeachClass.
            GetAllUnSettingTCIds();
            //排课选修组
            try
            {
                // When appointGroup is missing or empty, PkAppointElectiveGroupData becomes an
                // empty list.
                List<PkAppointElectiveGroup> lstTmp = new List<PkAppointElectiveGroup>();
                if (teachPlan.result.appointGroup != null &&
                    teachPlan.result.appointGroup.Count > 0)
                {
                    foreach (var cr in teachPlan.result.appointGroup)
                    {
                        var pkModel = new PkAppointElectiveGroup();
                        // A non-numeric num or totalNum throws and drops the whole elective group
                        // list for this load.
                        pkModel.CHOOSE_NUM = int.Parse(cr.num);
                        pkModel.CHOOSE_TOTAL_NUM = int.Parse(cr.totalNum);
                        pkModel.PLATFORM_SYS_TERM_ID = cr.termId;
                        pkModel.ID = cr.appointGroupId;
                        lstTmp.Add(pkModel);
                    }
                }
                PkAppointElectiveGroupData = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData教学行政班与教学班中间表处理失败", ex);
            }
            //课程
            try
            {
                // A null ClassMiddle, left by an earlier failure with no previous list, makes
                // WeekCourses an empty list.
                List<WeekCourse> lstTmp = new List<WeekCourse>();
                if (teachPlan.result.subsection != null &&
                    teachPlan.result.subsection.Count > 0 && ClassMiddle != null)
                {
                    // Only subsections with fixed teaching weeks produce a week course.
                    // Subsections that carry only a week range are skipped.
                    foreach (var sub in teachPlan.result.subsection)
                    {
                        //处理周定排10-19周,21-30
                        if (!string.IsNullOrEmpty(sub.teachWeeks))
                        {
                            // Turns the fixed week text into numbers. For example, "10,11,12,"
                            // gives [10,11,12], since empty pieces are skipped.
                            int[] weeks = sub.teachWeeks.Split(',').Where(n => !string.IsNullOrEmpty(n)).Select(n => Convert.ToInt32(n)).ToArray();
                            WeekCourse sysCourse = new WeekCourse();
                            // Only the first admin class linked to the teach class is used.
                            // Subsections without a linked admin class get no week course.
                            var model = ClassMiddle.FirstOrDefault(n => n.PK_TEACH_CLASS_ID == sub.teachClassId);
                            if (model != null && !string.IsNullOrEmpty(model.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID))
                            {
                                sysCourse.AdminClassId = model.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID;
                                sysCourse.SusectionId = sub.subsectionId;
                                sysCourse.Weeks = weeks;
                                // Empty pieces are not removed from the room IDs. For example,
                                // "r1,,r2" gives ["r1", "", "r2"].
                                sysCourse.ClassRoomIds = string.IsNullOrEmpty(sub.classRoomIdStr) ? new List<string>() : sub.classRoomIdStr.Split(',').ToList();
                                lstTmp.Add(sysCourse);
                            }
                        }
                    }
                }
                WeekCourses = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData周课处理失败", ex);
            }
            try
            {
                // Neither banAndSlots nor ban is checked for null before use. A missing list ends
                // in the catch, and ScheduleLimitBans keeps its old value.
                List<ScheduleLimitBan> lstBan = new List<ScheduleLimitBan>();
                foreach (var item in teachPlan.result.banAndSlots)
                {
                    // Each slot row is joined to its ban by banId. A ban with three slots gives
                    // three entries that share the ban's fields, and a slot with no ban is
                    // skipped.
                    var ban = teachPlan.result.ban.FirstOrDefault(n => n.banId == item.banId);
                    if (ban != null)
                    {
                        ScheduleLimitBan columnTimeBan = new ScheduleLimitBan();
                        columnTimeBan.BanId = item.banId;
                        columnTimeBan.ChooseNum = Convert.ToInt32(ban.chooseTypeNum);
                        columnTimeBan.ChooseType = (RestrictedChooseTypeEnum)Convert.ToInt32(ban.chooseType);
                        // Knob, TimeType and WeekDay come from the slot. ChooseNum, ChooseType,
                        // LimitTypeId, Reason and SetType come from the ban.
                        columnTimeBan.Knob = Convert.ToInt32(item.knob);
                        columnTimeBan.LimitTypeId = ban.limitTypeId;
                        columnTimeBan.Reason = ban.reason;
                        columnTimeBan.SetType = Convert.ToInt32(ban.setType);
                        columnTimeBan.TimeType = (TimeTypeEnum)Convert.ToInt32(item.timeType);
                        // limitType 1, 2 and 4 map to admin class, teacher and classroom. Any
                        // other value is treated as a teach-class ban.
                        switch (Convert.ToInt32(ban.limitType))
                        {
                            case 1:
                                columnTimeBan.ViewLevel = ViewLevelEnum.AdminClass;
                                break;
                            case 2:
                                columnTimeBan.ViewLevel = ViewLevelEnum.Teacher;
                                break;
                            case 4:
                                columnTimeBan.ViewLevel = ViewLevelEnum.ClassRoom;
                                break;
                            default:
                                columnTimeBan.ViewLevel = ViewLevelEnum.TeachClass;
                                // Teach-class bans pack "id,courseType,executeTerm" into
                                // limitTypeId. For example, "abc,2,3" gives the ID "abc", type 2
                                // and term 3. Unparsable parts become 0. Any other shape keeps the
                                // raw text and is logged.
                                string[] limitIds = ban.limitTypeId.Split(',');
                                if (limitIds.Count() == 3)
                                {
                                    columnTimeBan.LimitTypeId = limitIds[0];
                                    int type = 0;
                                    int.TryParse(limitIds[1].ToString(), out type);
                                    columnTimeBan.CourseType = type;
                                    int term = 0;
                                    int.TryParse(limitIds[2].ToString(), out term);
                                    columnTimeBan.ExecuteTerm = term;
                                }
                                else
                                {
                                    Log.SaveAs(typeof(CommonDataHelper), "获取课程禁排数据出错！limitTypeId：" + ban.limitTypeId);
                                }
                                break;
                        }
                        columnTimeBan.WeekDay = Convert.ToInt32(item.day);
                        lstBan.Add(columnTimeBan);
                    }
                }
                ScheduleLimitBans = lstBan;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData维度禁排", ex);
            }
            try
            {
                List<PkSubsection> lstTmp = new List<PkSubsection>();
                // subsection is read here without the null check the week-course section uses. A
                // missing list ends in the catch and keeps the old Subsections.
                foreach (var item in teachPlan.result.subsection)
                {
                    PkSubsection subModel = new PkSubsection();

                    subModel.ADJUVANT_TEA_ID_STR = item.adjuvantTeaIdStr;
                    subModel.CLASS_ROOM_ID_STR = item.classRoomIdStr;

                    // Needs DicTeachClass loaded to fill CourseId. An unknown class leaves
                    // CourseId null.
                    var teachClassModel = GetTeachClass(item.teachClassId);
                    subModel.CourseId = teachClassModel == null ? null : teachClassModel.KC_COURSE_ID;

                    subModel.CREATE_TIME = item.createTime;
                    subModel.ID = item.subsectionId;
                    subModel.IS_CLOSE = item.isClose;
                    // Empty numeric fields become 0. Non-numeric text throws and drops the whole
                    // subsection list.
                    subModel.IS_LOCK = string.IsNullOrEmpty(item.isLock) ? 0 : Convert.ToInt32(item.isLock);
                    subModel.IS_SETTING_OVER = item.isSettingOver;
                    // For example, a knobRow of "" gives 0, and "2" gives 2.
                    subModel.KNOB_ROW = string.IsNullOrEmpty(item.knobRow) ? 0 : Convert.ToInt32(item.knobRow);
                    subModel.KNOB_ROW_NUM = string.IsNullOrEmpty(item.knobRowNum) ? 0 : Convert.ToInt32(item.knobRowNum);
                    subModel.MAJOR_TEA_ID_STR = item.majorTeaIdStr;
                    subModel.MATCH_ROOM_TYPE = item.matchRoomType;
                    subModel.PK_TEACH_CLASS_ID = item.teachClassId;
                    subModel.PLAN_NUM = string.IsNullOrEmpty(item.planNum) ? 0 : Convert.ToInt32(item.planNum);
                    subModel.PLATFORM_SYS_ORG_NO = item.orgNo;
                    subModel.ROOM_TYPE = item.roomType;
                    subModel.TEACH_WEEKS = item.teachWeeks;
                    // WEEK_BEGIN and WEEK_END feed GetSubsection's inclusive week test. An empty
                    // pair becomes 0 to 0, which matches only week 0.
                    subModel.WEEK_BEGIN = string.IsNullOrEmpty(item.weekBegin) ? 0 : Convert.ToInt32(item.weekBegin);
                    subModel.WEEK_END = string.IsNullOrEmpty(item.weekEnd) ? 0 : Convert.ToInt32(item.weekEnd);
                    subModel.WEEK_HOUR = item.weekHour;
                    subModel.WEEK_TYPE = string.IsNullOrEmpty(item.weekType) ? 0 : Convert.ToInt32(item.weekType);
                    lstTmp.Add(subModel);
                }
                Subsections = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData维度信息", ex);
            }
            try
            {
                List<PkTeachLittleGroup> lstTmp = new List<PkTeachLittleGroup>();
                // A missing littleGroup list clears LittleGroups to an empty list.
                if (teachPlan.result.littleGroup != null)
                {
                    foreach (var item in teachPlan.result.littleGroup)
                    {
                        PkTeachLittleGroup model = new PkTeachLittleGroup();
                        model.GROUP_NAME = item.groupName;
                        model.ID = item.littleGroupId;
                        model.PK_TEACH_GROUP_ID = item.groupId;
                        lstTmp.Add(model);
                    }
                }
                LittleGroups = lstTmp;
            }
            catch (Exception ex)
            {
                Log.SaveAs(typeof(CommonDataHelper), "CommonDataHelper.CreateTeachPlanData教学组", ex);
            }

            //课程
            SearchCourseTree(true);
            // Releases the plan reply's lists. teachPlan must not be used after this call.
            teachPlan.result.ClearList();
            teachPlan = null;
        }


        /// <summary>
        /// 硬件:根据教师ID获取实体
        /// </summary>
        /// <param name="key">教师ID</param>
        /// <returns></returns>
        public static TeacherInfo GetTeacher(this string key)
        {
            // A null or empty key, an unloaded dictionary and an unknown ID all give null. Callers
            // must handle null rather than expect a placeholder object.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            if (DicTeachers != null && DicTeachers.ContainsKey(key))
            {
                return DicTeachers[key];
            }
            return null;
        }

        /// <summary>
        ///     硬件:根据行政班ID获取实体
        /// </summary>
        /// <param name="key">行政班ID</param>
        /// <returns></returns>
        public static ClassInfo GetAdminClass(this string key)
        {
            // Follows the same rules as GetTeacher: null comes back for an empty key, an unloaded
            // lookup or an unknown ID.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            if (DicAdminClass != null && DicAdminClass.ContainsKey(key))
            {
                return DicAdminClass[key];
            }
            return null;
        }

        /// <summary>
        ///     硬件:根据教室ID获取实体
        /// </summary>
        /// <param name="key">教室ID</param>
        /// <returns></returns>
        public static ClassRoomInfo GetClassRoom(this string key)
        {
            // An empty or null key returns null before DicClassRoom is touched.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            // Unlike the other lookups, this does not guard against DicClassRoom being null.
            if (DicClassRoom.ContainsKey(key))
            {
                return DicClassRoom[key];
            }
            return null;
        }

        /// <summary>
        ///     硬件:根据课程ID获取实体
        /// </summary>
        /// <param name="key">课程ID</param>
        /// <returns></returns>
        public static CourseModel GetCourseInfo(this string key)
        {
            // A null key is not screened here before the lookup.
            if (DicCourses != null && DicCourses.ContainsKey(key))
            {
                // A course that is found comes back as the stored object itself, so changes made
                // by the caller show up in the shared lookup.
                return DicCourses[key];
            }
            return null;
        }


        /// <summary>
        ///     硬件:根据教学班ID获取实体
        /// </summary>
        /// <param name="key">教学班ID</param>
        /// <returns></returns>
        public static PkTeachClass GetTeachClass(this string key)
        {
            // The guard here is the IsNull extension rather than string.IsNullOrEmpty, so an empty
            // key still goes on to the dictionary lookup.
            if (key.IsNull())
            {
                return null;
            }
            if (DicTeachClass != null && DicTeachClass.ContainsKey(key))
            {
                return DicTeachClass[key];
            }
            return null;
        }
        /// <summary>
        ///    根据课程ID获取教学班ID列表
        /// </summary>
        /// <param name="cId"></param>
        /// <returns></returns>
        public static List<string> GetTheacherClassIDS(string cId)
        {
            List<string> strList = new List<string>();
            if (!string.IsNullOrEmpty(cId))
            {
                // Returns the IDs of every teach class whose course matches. An empty or null
                // course ID gives an empty list.
                var tclass = DicTeachClass.Values.Where(M => M.KC_COURSE_ID.Equals(cId));
                if (tclass != null)
                {
                    foreach (var item in tclass)
                    {
                        strList.Add(item.ID);
                    }
                }
            }
            return strList;
        }

        /// <summary>
        ///     硬件:根据教师ID返回名称
        /// </summary>
        /// <param name="key">教师ID</param>
        /// <returns>教师名称</returns>
        public static string GetTeacherName(this string key)
        {
            // Falls back to the ID itself when the teacher is unknown. The result is therefore
            // only empty for an empty key or an empty stored name.
            if (string.IsNullOrEmpty(key))
            {
                // An empty key gives an empty string, not null. That lets the list form join it
                // without a special case.
                return string.Empty;
            }
            string result = string.Empty;
            if (DicTeachers != null && DicTeachers.ContainsKey(key))
            {
                var model = DicTeachers[key];
                if (model != null)
                {
                    result = model.Name;
                }
                else
                {
                    // A stored null entry is treated like an unknown teacher and shows the raw ID.
                    result = key;
                }
            }
            else
            {
                result = key;
            }
            return result;
        }

        /// <summary>
        /// 根据教师ID返回所有名称
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string GetTeacherName(this IEnumerable<string> keys)
        {
            if (keys==null || !keys.Any())
            {
                return string.Empty;
            }
            List<string> lstNames = new List<string>();
            foreach (var item in keys)
            {
                // For example, ["t1", "x9"], where only t1 is known as "TeacherA", gives
                // "TeacherA,x9".
                lstNames.Add(GetTeacherName(item));
            }
            // Names keep the input order and are joined with commas, so duplicate IDs give
            // duplicate names.
            return string.Join(",", lstNames);
        }

        /// <summary>
        ///     硬件:根据行政班ID返回名称
        /// </summary>
        /// <param name="key">行政班ID</param>
        /// <returns>行政班名称</returns>
        public static string GetAdminClassName(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string result = string.Empty;
            // An unknown ID comes back unchanged. A known ID with a null entry gives an empty
            // string.
            if (DicAdminClass != null && DicAdminClass.ContainsKey(key))
            {
                // Unlike the teacher lookup, a stored null entry gives an empty string here rather
                // than the ID.
                var model = DicAdminClass[key];
                if (model != null)
                {
                    result = model.Name;
                }
            }
            else
            {
                return key;
            }
            return result;
        }

        /// <summary>
        /// 根据行政班ID返回所有名称
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string GetAdminClassName(this IEnumerable<string> keys)
        {
            if (keys == null || !keys.Any())
            {
                return string.Empty;
            }
            List<string> lstNames = new List<string>();
            foreach (var item in keys)
            {
                // For example, ["c1", ""] gives "Class1," because the empty ID contributes an
                // empty piece.
                lstNames.Add(GetAdminClassName(item));
            }
            return string.Join(",", lstNames);
        }


        /// <summary>
        ///  获取冲突安排列表
        /// </summary>
        /// <param name="objIds">教师ID,班级ID,教室ID</param>
        /// <param name="model">课程安排model</param>
        /// <param name="type">0班级，1教室，2教师</param>
        /// <returns></returns>
        public static List<CourseInfo> GetCollisionCourseModel(List<string> objIds, CourseInfo model, CourseCollisionType type)
        {
            // For merged classes, keeps only the child entries whose class, room or teacher
            // matches objIds. A single arrangement is returned as it is, without matching.
            List<CourseInfo> list = new List<CourseInfo>();
            //多班合班情况
            if (model.CouserInfos != null && model.CouserInfos.Count() > 0)
            {
                foreach (var cs in model.CouserInfos)
                {
                    switch (type)
                    {
                        // For example, a child with AdminClassId "c1,c2" and objIds ["c2", "c3"]
                        // matches once through c2.
                        case CourseCollisionType.AdminClass:
                            if (!string.IsNullOrEmpty(cs.AdminClassId))
                            {
                                // A child is added once per matching ID. The Distinct at the end
                                // removes these repeats.
                                var ids = cs.AdminClassId.Split(',');
                                foreach (var id in ids)
                                {
                                    if (objIds.Contains(id))
                                    {
                                        list.Add(cs);
                                    }
                                }
                            }
                            break;

                        case CourseCollisionType.Room:
                            // The room ID text is split, and a child matches when any of its
                            // rooms is in objIds.
                            if (!string.IsNullOrEmpty(cs.ClassRoomIds) && cs.ClassRoomIds.Split(',').Any(id => objIds.Contains(id)))
                            {
                                list.Add(cs);
                            }
                            break;

                        case CourseCollisionType.Teacher:
                            // Teachers are matched through the combined TeacherIds string of the
                            // child.
                            if (!string.IsNullOrEmpty(cs.TeacherIds))
                            {
                                var ids = cs.TeacherIds.Split(',');
                                foreach (var id in ids)
                                {
                                    if (objIds.Contains(id))
                                    {
                                        list.Add(cs);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else//不是合班
            {
                // The unmerged arrangement is returned without checking objIds against it. The
                // caller is expected to have found the clash already.
                list.Add(model);
            }
            //去重
            return list = list.Distinct().ToList();
        }

        /// <summary>
        ///  获取冲突安排列表
        /// </summary>
        /// <param name="objIds">教师ID,班级ID,教室ID</param>
        /// <param name="model">课程安排model</param>
        /// <param name="type">0班级，1教室，2教师</param>
        /// <returns></returns>
        public static List<ScheduleResult> GetCollisionCourseModel(List<string> objIds, ScheduleResult model, CourseCollisionType type)
        {
            List<ScheduleResult> list = new List<ScheduleResult>();
            //多班合班情况
            if (model.CourseInfos != null && model.CourseInfos.Count() > 0)
            {
                foreach (var cs in model.CourseInfos)
                {
                    // Each child is copied into a new ScheduleResult, so the returned entries are
                    // separate objects from the model's children.
                    ScheduleResult childResult = new ScheduleResult();
                    childResult.CourseId = cs.CourseId;
                    childResult.adminClassIdStr = cs.AdminClassId;
                    childResult.majorTeaIdStr = cs.MajorTeacherIds;
                    childResult.adjuvantTeaIdStr = cs.AdjuvantTeacherIds;
                    childResult.classRoomIdStr = cs.ClassRoomIds;
                    // lockType is not copied into the child result. The lock message in
                    // GroupRoomString therefore never applies to children produced here.
                    childResult.courseType = cs.ELECTIVE_TYPE;
                    childResult.teachclassId = cs.TeachClassId;
                    childResult.isAdjust = cs.isAdjust;
                    switch (type)
                    {
                        case CourseCollisionType.AdminClass:
                            if (!string.IsNullOrEmpty(cs.AdminClassId))
                            {
                                var ids = cs.AdminClassId.Split(',');
                                foreach (var id in ids)
                                {
                                    if (objIds.Contains(id))
                                    {
                                        // The same childResult object is added once for each
                                        // matching ID, and the Distinct at the end drops those
                                        // repeats.
                                        list.Add(childResult);
                                    }
                                }
                            }
                            break;

                        case CourseCollisionType.Room:
                            if (!string.IsNullOrEmpty(cs.ClassRoomIds) && cs.ClassRoomIds.Split(',').Any(id => objIds.Contains(id)))
                            {
                                list.Add(childResult);
                            }
                            break;

                        case CourseCollisionType.Teacher:
                            if (!string.IsNullOrEmpty(cs.TeacherIds))
                            {
                                var ids = cs.TeacherIds.Split(',');
                                foreach (var id in ids)
                                {
                                    if (objIds.Contains(id))
                                    {
                                        list.Add(childResult);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            else//不是合班
            {
                // The model itself is returned, not a copy. Any change the caller makes to the
                // list entry changes the original result.
                list.Add(model);
            }
            //去重
            return list = list.Distinct().ToList();
        }

        /// <summary>
        /// 拼装班级教师课程教室合班冲突提示信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<string> GroupRoomString(List<ScheduleResult> list, CourseCollisionType type)
        {
            // Builds one clash message for each result, in the shape set by the clash type, then
            // drops exact duplicate messages. The order follows the input list.
            List<string> lst = new List<string>();

            foreach (var model in list)
            {
                // The formats are rebuilt on every pass because the lock case below replaces
                // remark1Format for one result only. Hoisting them would carry that text on to
                // later results.
                string remarkFormat = "“{0}”已安排“{1}”({2},{3})";
                string remark1Format = "“{0}”已安排{1}({2})";
                string remark2Format = "“{0}”已安排{1}({2})";
                // A teacher clash with lockType 2 is reported as a reserved cell. That format uses
                // only the teacher names.
                if (type == CourseCollisionType.Teacher && model.lockType == 2)//锁定冲突提示
                {
                    remark1Format = "“{0}”已预订此格子";
                }
                // Class clashes and all public courses list class names. Non-public courses in
                // room or teacher clashes leave the class names out.
                if (type == CourseCollisionType.AdminClass || model.courseType != ElectiveTypeEnum.NonPublic)
                {
                    List<string> lstTeachers = new List<string>();
                    List<string> lstCourse = new List<string>();
                    List<string> lstRooms = new List<string>();
                    List<string> lstClass = new List<string>();
                    //处理教师
                    if (!string.IsNullOrEmpty(model.adjuvantTeaIdStr) || !string.IsNullOrEmpty(model.majorTeaIdStr))
                    {
                        string s1 = model.majorTeaIdStr;
                        string s2 = model.adjuvantTeaIdStr;
                        // For example, major "t1,t2" with assistant "t2" becomes "t1,t2,t2", which
                        // the Distinct below turns into t1 and t2.
                        if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
                        {
                            s1 = s1 + "," + s2;
                        }
                        if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
                        {
                            s1 = s2;
                        }
                        // Main and assistant teachers are merged, and IDs appearing in both are
                        // shown once.
                        var tids = s1.Split(',').Distinct().ToList();
                        foreach (var id in tids)
                        {
                            var tec = GetTeacherName(id);
                            // GetTeacherName returns the ID itself for unknown teachers. This log
                            // branch is reached only for an empty piece, such as one from a
                            // trailing comma, or for a stored empty name.
                            if (!string.IsNullOrEmpty(tec))
                            {
                                lstTeachers.Add(tec);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取教师数据失败。。行：1080 CourseID:" + model.CourseId);
                            }
                        }
                    }
                    //处理课程
                    if (!string.IsNullOrEmpty(model.CourseId))
                    {
                        // The teach class decides only the "(实)" suffix. With no teach class the
                        // bare course name is used.
                        var teachClass = GetTeachClass(model.teachclassId);
                        if (teachClass != null)
                        {
                            // GetCourseName falls back to the course ID, so an unknown course
                            // shows its ID rather than going to the log.
                            var cName = GetCourseName(model.CourseId);
                            if (!string.IsNullOrEmpty(cName))
                            {
                                // A TEACH_TYPE of 1 shows the plain course name. Any other value
                                // adds "(实)".
                                var tp = teachClass.TEACH_TYPE == 1 ? "" : "(实)";
                                lstCourse.Add(cName = cName + tp);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1121 CourseID:" + model.CourseId);
                            }
                        }
                        else
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!cName.IsNullOrEmpty())
                            {
                                lstCourse.Add(cName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1129 CourseID:" + model.CourseId);
                            }

                        }
                    }
                    //处理教室
                    if (!string.IsNullOrEmpty(model.classRoomIdStr))
                    {
                        var roomIds = model.classRoomIdStr.Split(',');
                        foreach (var roomId in roomIds)
                        {
                            var room = GetClassRoom(roomId);
                            if (room != null && !string.IsNullOrEmpty(room.Name))
                            {
                                // Rooms are shown as "building/room" here, while GetClassRoomName
                                // joins them with a full-width colon.
                                lstRooms.Add(room.BuildingName + "/" + room.Name);
                            }
                            else
                            {
                                // An unknown room shows its raw ID here. The CourseInfo overload
                                // shows "无需教室" instead.
                                lstRooms.Add(roomId);
                            }
                        }
                    }
                    else
                    {
                        lstRooms.Add("无需教室");
                    }
                    //处理班级
                    if (!string.IsNullOrEmpty(model.adminClassIdStr))
                    {
                        var ids = model.adminClassIdStr.Split(',');
                        foreach (var id in ids)
                        {
                            // An unknown admin class shows its ID. Only empty pieces or stored
                            // null entries reach the log.
                            var ccName = GetAdminClassName(id);
                            if (!string.IsNullOrEmpty(ccName))
                            {
                                lstClass.Add(ccName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取班级数据失败。。行：1116 CourseID:" + model.CourseId);
                            }
                        }
                    }
                    switch (type)
                    {
                        case CourseCollisionType.AdminClass:
                            // remarkFormat has four slots: classes, courses, teachers and rooms,
                            // each joined with commas.
                            lst.Add(string.Format(remarkFormat, string.Join(",", lstClass), string.Join(",", lstCourse), string.Join(",", lstTeachers), string.Join(",", lstRooms)));
                            break;

                        case CourseCollisionType.Room:
                            // In the room message, the room names fill the first slot, class and
                            // course together fill the second, and the teachers fill the third.
                            lst.Add(string.Format(remark2Format, string.Join(",", lstRooms), "“" + string.Join(",", lstClass) + "”的”" + string.Join(",", lstCourse) + "“", string.Join(",", lstTeachers)));
                            break;

                        case CourseCollisionType.Teacher:
                            if (model.lockType == 2)
                            {
                                // The reserved-cell format has one slot, so only the teacher names
                                // appear.
                                lst.Add(string.Format(remark1Format, string.Join(",", lstTeachers)));
                            }
                            else
                            {
                                lst.Add(string.Format(remark1Format, string.Join(",", lstTeachers), "“" + string.Join(",", lstClass) + "“的”" + string.Join(",", lstCourse) + "“", string.Join(",", lstRooms)));
                            }
                            break;

                        default:
                            // This branch is taken only for a clash type other than the three
                            // handled above.
                            lst.Add("拼装异常，行：1138");
                            break;
                    }
                }
                else if (model.courseType == ElectiveTypeEnum.NonPublic)
                {
                    List<string> lstTeachers = new List<string>();
                    List<string> lstCourse = new List<string>();
                    List<string> lstRooms = new List<string>();
                    //处理教师
                    if (!string.IsNullOrEmpty(model.adjuvantTeaIdStr) || !string.IsNullOrEmpty(model.majorTeaIdStr))
                    {
                        string s1 = model.majorTeaIdStr;
                        string s2 = model.adjuvantTeaIdStr;
                        if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
                        {
                            s1 = s1 + "," + s2;
                        }
                        if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
                        {
                            s1 = s2;
                        }
                        var tids = s1.Split(',').Distinct().ToList();
                        foreach (var id in tids)
                        {
                            var tec = GetTeacherName(id);
                            if (!string.IsNullOrEmpty(tec))
                            {
                                lstTeachers.Add(tec);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取教师数据失败。。行：1172 CourseID:" + model.CourseId);
                            }
                        }
                    }
                    //处理课程
                    if (!string.IsNullOrEmpty(model.CourseId))
                    {
                        var teachClass = GetTeachClass(model.teachclassId);
                        if (teachClass != null)
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!string.IsNullOrEmpty(cName))
                            {
                                var tp = teachClass.TEACH_TYPE == 1 ? "" : "(实)";
                                lstCourse.Add(cName = cName + tp);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1232 CourseID:" + model.CourseId);
                            }
                        }
                        else
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!cName.IsNullOrEmpty())
                            {
                                lstCourse.Add(cName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1240 CourseID:" + model.CourseId);
                            }

                        }
                    }
                    //处理教室
                    if (!string.IsNullOrEmpty(model.classRoomIdStr))
                    {
                        var roomIds = model.classRoomIdStr.Split(',');
                        foreach (var roomId in roomIds)
                        {
                            var room = GetClassRoom(roomId);
                            if (room != null && !string.IsNullOrEmpty(room.Name))
                            {
                                lstRooms.Add(room.BuildingName + "/" + room.Name);
                            }
                            else
                            {
                                lstRooms.Add("无需教室");
                            }
                        }
                    }
                    else
                    {
                        lstRooms.Add("无需教室");
                    }
                    switch (type)
                    {
                        case CourseCollisionType.Room:
                            lst.Add(string.Format(remark2Format, string.Join(",", lstRooms), "”" + string.Join(",", lstCourse) + "“", string.Join(",", lstTeachers)));
                            break;

                        case CourseCollisionType.Teacher:
                            // When lockType is 2, remark1Format is the one-slot reserved text.
                            // string.Format ignores the extra arguments, so the message names only
                            // the teachers.
                            lst.Add(string.Format(remark1Format, string.Join(",", lstTeachers), "”" + string.Join(",", lstCourse) + "“", string.Join(",", lstRooms)));
                            break;

                        default:
                            lst.Add("拼装异常，行：1019");
                            break;
                    }
                }
            }
            //去重
            return lst = lst.Distinct().ToList();
        }

        /// <summary>
        /// 拼装班级教师课程教室合班冲突提示信息
        /// </summary>
        /// <param name="list"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<string> GroupRoomString(List<CourseInfo> list, CourseCollisionType type)
        {
            // Follows the ScheduleResult form, with three differences. It adds the adjusted-lesson
            // prefix, takes teachers from TeacherIds, and shows unknown rooms as "无需教室". It has no
            // lock message.
            List<string> lst = new List<string>();

            foreach (var model in list)
            {
                string remarkFormat = "“{0}”已安排“{1}”({2},{3})";
                string remark1Format = "“{0}”已安排{1}({2})";
                string remark2Format = "“{0}”已安排{1}({2})";
                // Arrangements with isAdjust of 1 get a prefix marking a clash with an adjusted
                // lesson.
                if (model.isAdjust == 1)
                {
                    remarkFormat = "与调课冲突：" + remarkFormat;
                    remark1Format = "与调课冲突：" + remark1Format;
                    remark2Format = "与调课冲突：" + remark2Format;
                }
                if (type == CourseCollisionType.AdminClass || model.ELECTIVE_TYPE != ElectiveTypeEnum.NonPublic)
                {
                    List<string> lstTeachers = new List<string>();
                    List<string> lstCourse = new List<string>();
                    List<string> lstRooms = new List<string>();
                    List<string> lstClass = new List<string>();
                    //处理教师
                    if (!string.IsNullOrEmpty(model.TeacherIds))
                    {
                        // Repeated teacher IDs collapse to one name. For example, "t1,t1,t2" gives
                        // two names.
                        var tids = model.TeacherIds.Split(',').Distinct().ToList();
                        foreach (var id in tids)
                        {
                            var tec = GetTeacherName(id);
                            if (!string.IsNullOrEmpty(tec))
                            {
                                lstTeachers.Add(tec);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取教师数据失败。。行：1246");
                            }
                        }
                    }
                    //处理课程
                    if (!string.IsNullOrEmpty(model.CourseId))
                    {
                        var teachClass = GetTeachClass(model.TeachClassId);
                        if (teachClass != null)
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!string.IsNullOrEmpty(cName))
                            {
                                var tp = teachClass.TEACH_TYPE == 1 ? "" : "(实)";
                                lstCourse.Add(cName = cName + tp);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1336 CourseID:" + model.CourseId);
                            }
                        }
                        else
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!cName.IsNullOrEmpty())
                            {
                                lstCourse.Add(cName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1343 CourseID:" + model.CourseId);
                            }
                        }
                    }
                    //处理教室
                    if (!string.IsNullOrEmpty(model.ClassRoomIds))
                    {
                        var roomIds = model.ClassRoomIds.Split(',');
                        foreach (var roomId in roomIds)
                        {
                            var room = GetClassRoom(roomId);
                            if (room != null && !string.IsNullOrEmpty(room.Name))
                            {
                                lstRooms.Add(room.BuildingName + "/" + room.Name);
                            }
                            else
                            {
                                lstRooms.Add("无需教室");
                            }
                        }
                    }
                    else
                    {
                        lstRooms.Add("无需教室");
                    }
                    //处理班级
                    if (!string.IsNullOrEmpty(model.AdminClassId))
                    {
                        var ids = model.AdminClassId.Split(',');
                        foreach (var id in ids)
                        {
                            var ccName = GetAdminClassName(id);
                            if (!string.IsNullOrEmpty(ccName))
                            {
                                lstClass.Add(ccName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取班级数据失败。。行：1285");
                            }
                        }
                    }

                    switch (type)
                    {
                        case CourseCollisionType.AdminClass:
                            // Gives one line per arrangement. Arrangements with identical text
                            // collapse in the final Distinct.
                            lst.Add(string.Format(remarkFormat, string.Join(",", lstClass), string.Join(",", lstCourse), string.Join(",", lstTeachers), string.Join(",", lstRooms)));
                            break;

                        case CourseCollisionType.Room:
                            lst.Add(string.Format(remark2Format, string.Join(",", lstRooms), "“" + string.Join(",", lstClass) + "”的“" + string.Join(",", lstCourse) + "“", string.Join(",", lstTeachers)));
                            break;

                        case CourseCollisionType.Teacher:
                            // For a teacher clash, the teacher names lead, then the classes and
                            // course, then the rooms in brackets.
                            lst.Add(string.Format(remark1Format, string.Join(",", lstTeachers), "”" + string.Join(",", lstClass) + "”的“" + string.Join(",", lstCourse) + "“", string.Join(",", lstRooms)));
                            break;

                        default:
                            lst.Add("拼装异常，行：962");
                            break;
                    }
                }
                else if (model.ELECTIVE_TYPE == ElectiveTypeEnum.NonPublic)
                {
                    // No class list is built for non-public courses, so these messages name only
                    // rooms, courses and teachers.
                    List<string> lstTeachers = new List<string>();
                    List<string> lstCourse = new List<string>();
                    List<string> lstRooms = new List<string>();

                    //处理教师
                    if (!string.IsNullOrEmpty(model.TeacherIds))
                    {
                        var tids = model.TeacherIds.Split(',').Distinct().ToList();
                        foreach (var id in tids)
                        {
                            var tec = GetTeacherName(id);
                            if (!string.IsNullOrEmpty(tec))
                            {
                                lstTeachers.Add(tec);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取教师数据失败。。行：1333");
                            }
                        }
                    }

                    //处理课程
                    if (!string.IsNullOrEmpty(model.CourseId))
                    {
                        var teachClass = GetTeachClass(model.TeachClassId);
                        if (teachClass != null)
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!string.IsNullOrEmpty(cName))
                            {
                                var tp = teachClass.TEACH_TYPE == 1 ? "" : "(实)";
                                lstCourse.Add(cName = cName + tp);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1089 CourseID:" + model.CourseId);
                            }
                        }
                        else
                        {
                            var cName = GetCourseName(model.CourseId);
                            if (!cName.IsNullOrEmpty())
                            {
                                lstCourse.Add(cName);
                            }
                            else
                            {
                                Log.SaveAs(typeof(CommonDataHelper), "出现异常：获取课程数据失败。。行：1089 CourseID:" + model.CourseId);
                            }
                        }
                    }

                    //处理教室
                    if (!string.IsNullOrEmpty(model.ClassRoomIds))
                    {
                        var roomIds = model.ClassRoomIds.Split(',');
                        foreach (var roomId in roomIds)
                        {
                            var room = GetClassRoom(roomId);
                            if (room != null && !string.IsNullOrEmpty(room.Name))
                            {
                                lstRooms.Add(room.BuildingName + "/" + room.Name);
                            }
                            else
                            {
                                lstRooms.Add("无需教室");
                            }
                        }
                    }
                    else
                    {
                        lstRooms.Add("无需教室");
                    }

                    switch (type)
                    {
                        case CourseCollisionType.Room:
                            lst.Add(string.Format(remark2Format, string.Join(",", lstRooms), "”" + string.Join(",", lstCourse) + "“", string.Join(",", lstTeachers)));
                            break;

                        case CourseCollisionType.Teacher:
                            // Unlike the ScheduleResult form, there is no reserved-cell check, so
                            // every teacher clash here uses the full three-slot text.
                            lst.Add(string.Format(remark1Format, string.Join(",", lstTeachers), "”" + string.Join(",", lstCourse) + "“", string.Join(",", lstRooms)));
                            break;

                        default:
                            lst.Add("拼装异常，行：1019");
                            break;
                    }
                }
            }
            //去重
            return lst = lst.Distinct().ToList();
        }

        /// <summary>
        ///     硬件:根据教室ID返回名称
        /// </summary>
        /// <param name="key">教室ID</param>
        /// <returns>教室名称</returns>
        public static string GetClassRoomName(this string key, bool isBuilding = true)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string result = string.Empty;
            // For example, a room "101" in building "B1" gives "B1：101" with isBuilding, and "101"
            // without it.
            if (DicClassRoom != null && DicClassRoom.ContainsKey(key))
            {
                var model = DicClassRoom[key];
                if (model != null)
                {
                    if (isBuilding)
                    {
                        // Building and room are joined with a full-width colon. Unknown IDs return
                        // the ID itself.
                        result = model.BuildingName + "：" + model.Name;
                    }
                    else
                    {
                        result = model.Name;
                    }
                }
                else
                {
                    // A stored null entry shows the raw ID, the same as an unknown room.
                    result = key;
                }
            }
            else
            {
                result = key;
            }
            return result;
        }

        /// <summary>
        /// 根据教室ID获取名称
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string GetClassRoomName(this IEnumerable<string> keys)
        {
            if (keys == null || !keys.Any())
            {
                return string.Empty;
            }
            List<string> lstNames = new List<string>();
            foreach (var item in keys)
            {
                // The list form shows room names without the building.
                lstNames.Add(GetClassRoomName(item, false));
            }
            // Unknown rooms keep their raw IDs in the joined text.
            return string.Join(",", lstNames);
        }

        /// <summary>
        ///     硬件:根据课程ID返回名称
        /// </summary>
        /// <param name="key">课程ID</param>
        /// <returns>课程名称</returns>
        public static string GetCourseName(this string key)
        {
            // There is no guard for an empty key. When DicCourses is loaded, a null key makes
            // ContainsKey throw, so callers must pass a non-null ID.
            string result = string.Empty;
            if (DicCourses != null && DicCourses.ContainsKey(key))
            {
                var model = DicCourses[key];
                if (model != null)
                {
                    result = model.Name;
                }
                else
                {
                    // A stored null entry falls back to the ID, the same as an unknown course.
                    result = key;
                }
            }
            else
            {
                result = key;
            }
            // An empty result is logged. This happens only for an empty key, or for a course whose
            // stored name is empty.
            if (string.IsNullOrEmpty(result))
            {
                Log.SaveAs(typeof(CommonDataHelper), "###646####获取课程名称时Name为空KEY为：" + key);
            }
            return result;
        }

        /// <summary>
        ///     硬件:根据教学班ID返回名称
        /// </summary>
        /// <param name="key">教学班ID</param>
        /// <returns>教学班名称</returns>
        public static string GetTeachClassName(this string key)
        {
            // When DicTeachClass is loaded, a null key makes ContainsKey throw, so callers must
            // pass a non-null ID. An unknown ID comes back unchanged.
            string result = string.Empty;
            if (DicTeachClass != null && DicTeachClass.ContainsKey(key))
            {
                PkTeachClass model = DicTeachClass[key];
                if (model != null)
                {
                    result = model.TEACH_CLASS_NAME;
                }
                else
                {
                    result = key;
                }
            }
            else
            {
                result = key;
            }
            return result;
        }

        /// <summary>
        /// 根据教学班ID判断是否是行政班域教学班
        /// </summary>
        /// <param name="teachclassId"></param>
        /// <returns></returns>
        public static bool IsInDomain(this string teachclassId)
        {
            if (CommonConst.DomainDic.IsNull())
            {
                return false;
            }
            // Only membership counts, since the stored values are always null. A null teachclassId
            // throws from ContainsKey, so callers pass a real ID.
            return CommonConst.DomainDic.ContainsKey(teachclassId);
        }

        public static List<ScheduleLimitBan> GetLimitBan(string objectId, ViewLevelEnum viewLevel)
        {
            // Returns null, not an empty list, when the ID or the ban list is missing.
            if (objectId.IsNull() || ScheduleLimitBans.IsNull())
            {
                return null;
            }
            // When both inputs are present, FindAll returns a new list. It is empty, not null,
            // when nothing matches.
            return ScheduleLimitBans.FindAll(n => n.ViewLevel == viewLevel && n.LimitTypeId == objectId);
        }

        /// <summary>
        /// 类型教室安排类型字符串
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ClassRoomTypeToString(ClassRoomTypeEnum type)
        {
            // Any value not listed, including undefined numbers, gives "未知".
            string s = "未知";
            switch (type)
            {
                case ClassRoomTypeEnum.FixedClassRoom:
                    s = "指定具体教室";
                    break;

                case ClassRoomTypeEnum.MatchType:
                    s = "指定教室类型";
                    break;

                case ClassRoomTypeEnum.Fixed:
                    s = "固定教室";
                    break;

                case ClassRoomTypeEnum.NoClassRoom:
                    s = "无需教室";
                    break;
            }
            return s;
        }

        public static string ClassRoomTypeToString(int type)
        {
            // tp starts at the enum's zero value. That value is replaced only when TryParse
            // succeeds.
            ClassRoomTypeEnum tp = 0;
            // Any integer text parses, even one that is not a defined member, so undefined values
            // fall through to "未知".
            Enum.TryParse(type.ToString(), out tp);
            return ClassRoomTypeToString(tp);
        }

        public static PkSubsection GetSubsection(this string teachClassId, int week)
        {
            // A missing or empty subsection list gives null, the same as no subsection covering
            // the week.
            if (Subsections == null || Subsections.Count == 0)
            {
                return null;
            }
            PkSubsection model = null;
            // Weeks are inclusive at both ends. For example, week 10 matches a subsection with
            // WEEK_BEGIN 10 and WEEK_END 19. The first match is returned.
            model = Subsections.FirstOrDefault(n => n.PK_TEACH_CLASS_ID.Equals(teachClassId) && (week >= n.WEEK_BEGIN && week <= n.WEEK_END));
            return model;
        }

        public static bool ViewLevelObject(string objectId, ViewLevelEnum viewLevel, CourseInfo courseInfo)
        {
            try
            {
                // Each level tests a different collection on the arrangement. Any level not listed
                // falls back to AllCourseId.
                switch (viewLevel)
                {
                    case ViewLevelEnum.AdminClass:
                        return courseInfo.AdminClassIds.Contains(objectId);
                    case ViewLevelEnum.ClassRoom:
                        return courseInfo.ClassRoomId.Contains(objectId);
                    case ViewLevelEnum.Teacher:
                        return courseInfo.TeacherId.Contains(objectId);
                    case ViewLevelEnum.TeachClass:
                        return courseInfo.TeachClassIds.Contains(objectId);
                    default:
                        return courseInfo.AllCourseId.Contains(objectId);
                }
            }
            catch (Exception)
            {
                // The catch only rethrows, so exceptions reach the caller as they would without
                // the try.
                throw;
            }
        }

        #region  查询数据库
        //查询基础数据
        public static void SearchBaseData()
        {
            // This is the database form of CreateBaseData. It has no try blocks, so the first
            // exception stops every load after it. Each dictionary comes before its tree.
            SearchTeacher();//查询老师
            SearchTeacherTree();
            SearchClassRoom();//查询教室
            SearchClassRoomTree();
            SearchAdminClass();//查询班级
            SearchCourse();//查询课程
        }

        public static void SearchTeacherTree()
        {
            // The same two keys as in CreateBaseData are used, so readers of TreeTeachers work
            // with either load path.
            Dictionary<string, List<TreeItem>> treeTeacher = new Dictionary<string, List<TreeItem>>();
            List<TreeItem> listTeacher1 = mTreeService.SearchTeacher("1", true).ToList();
            List<TreeItem> listTeacher2 = mTreeService.SearchTeacher("2", true).ToList();
            treeTeacher.Add("1", listTeacher1);
            treeTeacher.Add("2", listTeacher2);
            TreeTeachers = treeTeacher;
        }
        //查询用户数据
        public static void SearchTeacher()
        {
            Dictionary<string, TeacherInfo> teacherDic = new Dictionary<string, TeacherInfo>();
            List<TeacherInfo> teachers = UserInfoDao.SearchAllTeacher();
            if (teachers != null)
            {
                teachers.ForEach(n =>
                {
                    // A repeated KeyId keeps the first teacher and never throws.
                    if (!teacherDic.ContainsKey(n.KeyId))
                    {
                        teacherDic.Add(n.KeyId, n);
                    }
                });
            }
            if (teacherDic.Count <= 0)
            {
                // An empty result is only logged. DicTeachers is still replaced with the empty
                // dictionary.
                Log.SaveAs(typeof(CommonDataHelper), "查询老师数据（基础数据）值为空！行：1126" + teacherDic.Count());
            }
            DicTeachers = teacherDic;
        }


        public static void SearchClassRoomTree()
        {
            // This passes false where CreateBaseData passes true to the same tree search.
            TreeClassRoom = mTreeService.SearchClassRoom(false).ToList();
        }
        //查询教室数据
        public static void SearchClassRoom()
        {
            Dictionary<string, ClassRoomInfo> classRoomDic = new Dictionary<string, ClassRoomInfo>();
            List<ClassRoomInfo> classRooms = ClassRoomDao.SearchAll();
            if (classRooms != null)
            {
                classRooms.ForEach(n =>
                {
                    // DisplayName is set to the bare room name, while the reply path builds
                    // "building:room".
                    n.DisplayName = n.Name;
                    // A repeated room ID in the database throws here, and DicClassRoom is not
                    // replaced.
                    classRoomDic.Add(n.KeyId, n);
                });

            }
            // Clears the old dictionary in place before replacing it. Any code still holding the
            // old reference then sees it empty.
            if (!DicClassRoom.IsNull() && DicClassRoom.Count > 0)
            {
                DicClassRoom.Clear();
            }
            DicClassRoom = classRoomDic;
        }

        public static void SearchAdminClassTree()
        {
            // This reads CommonConst.AdminDomin, so SearchDomain must run first. SearchTeachPlan
            // keeps that order.
            TreeAdminClass = mTreeService.SearchClassInfo(CommonConst.TermId, CommonConst.AdminDomin, false).ToList();
        }
        public static void SearchCourseTree(bool isInit = false)
        {
            // CreateTeachPlanData passes true and SearchTeachPlan passes false. The flag goes
            // straight to SearchMainCourse.
            TreeCourses = mTreeService.SearchMainCourse(isInit).ToList();
        }

        public static void RefreshCourseTree()
        {
        }

        //查询行政班数据
        public static void SearchAdminClass()
        {
            Dictionary<string, ClassInfo> adminClassDic = new Dictionary<string, ClassInfo>();
            List<ClassInfo> adminClass = RenbeZo.Dao.AdminClassDao.SearchAll();
            if (adminClass != null)
            {
                // A repeated Id throws out of the ForEach, and DicAdminClass keeps its previous
                // dictionary.
                adminClass.ForEach(n => { adminClassDic.Add(n.Id, n); });
            }
            DicAdminClass = adminClassDic;
        }
        public static void SearchCourse()
        {
            Dictionary<string, CourseModel> courseDic = new Dictionary<string, CourseModel>();
            List<CourseModel> course = CourseDao.SearchAll();
            if (course != null)
            {
                // A repeated KeyId throws, and DicCourses keeps its previous dictionary.
                course.ForEach(n => { courseDic.Add(n.KeyId, n); });
            }
            DicCourses = courseDic;
        }

        //查询域数据
        public static void SearchDomain()
        {
            // Does the same domain work as CreateBaseData, but without DomainDao.SaveAs. Keys
            // already in DomainDic stay in it.
            CommonConst.AdminDomainTeachClassId = AdminClassDao.GetDomainStrings();
            foreach (var item in CommonConst.AdminDomainTeachClassId)
            {
                if (!CommonConst.DomainDic.ContainsKey(item))
                {
                    CommonConst.DomainDic.Add(item, null);
                }
            }
            CommonConst.AdminDomin = AdminClassDao.SearchDomainAdminClass(CommonConst.AdminDomainTeachClassId);
        }

        //查询教学进程相关的所有数据
        public static void SearchTeachPlan()
        {
            // The order matches the reply path. The domain comes first for the class tree, and
            // teach classes come before GetAllUnSettingTCIds. Subsections and ClassMiddle come
            // before SearchWeekCourse.
            SearchDomain();//查询域
            SearchWeekCalendar();//查询基础数据--周历
            SearchWeekCalendarLimits(); //查询维度禁排
            SearchAdminClassTree(); //查询班级
            SearchProcess();//查询教学进程
            SearchTeachClass();//查询教学班
            SearchClassMiddle();//查询教学班和班级中间表
            GetAllUnSettingTCIds();//查询所有未安排的教学班ID
            SearchAppointElectiveGroup();//查询排课选修组
            SearchViewLevelLimits();//查询禁排
            SearchSubsection();//查询维度
            SearchWeekCourse();//查询周课
            SearchTeachGroup();//查询教学组
            SearchCourseTree(false);
        }

        public static void SearchWeekCalendar()
        {
            WeekCalendar = WeekCalendarDao.SearchByTermId(CommonConst.TermId);
        }
        public static void SearchWeekCalendarLimits()
        {
            WeekCalendarBans = WeekCalendarDao.SearchBanByTermId(CommonConst.TermId).ToList();
        }
        public static void SearchProcess()
        {
            Activitys = ActivityDao.Search(CommonConst.TermId).ToList();
        }
        public static void SearchTeachClass()
        {
            DicTeachClass = PkConditionDao.GetPkTeachclass();
        }
        public static void SearchClassMiddle()
        {
            ClassMiddle = PkConditionDao.GetPkClassMiddle().ToList();
        }
        public static void SearchAppointElectiveGroup()
        {
            PkAppointElectiveGroupData = PkConditionDao.GetElectiveGroup();
        }
        public static void SearchViewLevelLimits()
        {
            // The list is assigned first and then changed in place, so anyone reading
            // ScheduleLimitBans during the ForEach sees partly converted entries.
            ScheduleLimitBans = LimitBanDao.SearchAll();
            ScheduleLimitBans.ForEach(M =>
              {
                  // The stored LimitType is cast straight to ViewLevelEnum. Only type 3 carries
                  // the packed "id,courseType,executeTerm" form.
                  M.ViewLevel = (ViewLevelEnum)M.LimitType;
                  // Entries of other types keep LimitTypeId as stored. A type-3 entry that is not
                  // in the three-part form keeps its raw text and is logged.
                  if (M.LimitType == 3 && M.LimitTypeId != null)
                  {
                      string[] limitIds = M.LimitTypeId.Split(',');
                      if (limitIds.Count() == 3)
                      {
                          M.LimitTypeId = limitIds[0];
                          int type = 0;
                          int.TryParse(limitIds[1].ToString(), out type);
                          M.CourseType = type;
                          int term = 0;
                          int.TryParse(limitIds[2].ToString(), out term);
                          M.ExecuteTerm = term;
                      }
                      else
                      {
                          Log.SaveAs(typeof(CommonDataHelper), "获取课程禁排数据出错！limitTypeId：" + M.LimitTypeId);
                      }
                  }
              });
        }
        public static void SearchSubsection()
        {
            Subsections = PkConditionDao.GetPkSubsectionCourse(CommonConst.TermId, null).ToList();
        }
        public static void SearchWeekCourse()
        {
            List<WeekCourse> lstTmp = new List<WeekCourse>();
            // Reads Subsections and ClassMiddle, so both must be loaded before this runs.
            foreach (var subsection in Subsections)
            {
                //处理周定排10-19周,21-30
                if (!string.IsNullOrEmpty(subsection.TEACH_WEEKS))
                {
                    string[] weekStr = subsection.TEACH_WEEKS.Split(',');
                    // The rules match the reply path. For example, "10,11," gives [10,11], and a
                    // non-numeric piece throws.
                    var weeks = weekStr.Where(n => !string.IsNullOrEmpty(n)).Select(n => Convert.ToInt32(n)).ToArray();
                    WeekCourse sysCourse = new WeekCourse();
                    // Only the first admin class linked to the teach class is used. A subsection
                    // with no link gets no week course.
                    var model = ClassMiddle.FirstOrDefault(n => n.PK_TEACH_CLASS_ID == subsection.PK_TEACH_CLASS_ID);
                    if (model != null && !string.IsNullOrEmpty(model.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID))
                    {
                        sysCourse.AdminClassId = model.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID;
                        sysCourse.SusectionId = subsection.ID;
                        sysCourse.Weeks = weeks;
                        sysCourse.ClassRoomIds = string.IsNullOrEmpty(subsection.CLASS_ROOM_ID_STR)
                            ? new List<string>()
                            : subsection.CLASS_ROOM_ID_STR.Split(',').ToList();
                        lstTmp.Add(sysCourse);
                    }
                }
            }
            WeekCourses = lstTmp;
        }
        public static void SearchTeachGroup()
        {
            // LittleGroups is replaced by the DAO result with no null check.
            LittleGroups = PkConditionDao.GetLittliGroup().ToList();
        }

        #endregion

        #region  自定义验证方法


        /// <summary>
        /// 验证课程是否平均
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="courseCount"></param>
        /// <param name="focus"></param>
        /// <returns></returns>
        public static bool CourseAverageReview(IGrouping<int, CourseInfo> lst, int courseCount, bool focus)
        {
            // Checks whether one group of arranged lessons is balanced between single-week and
            // dual-week slots. An empty or null group counts as balanced. "isO" is true when
            // courseCount is even.
            bool isAverage = true;
            if (lst != null && lst.Count() > 0)
            {
                if (focus)
                {
                    // With focus, every lesson must be placed. An even courseCount needs exactly
                    // as many single as dual entries. An odd courseCount allows one more of either
                    // kind. Examples: courseCount 4 with 2 single and 2 dual gives true; 3 and 1
                    // gives false. courseCount 5 with 3 and 2, or with 2 and 3, gives true.
                    bool isO = (courseCount % 2) != 0 ? false : true;
                    int odd = 0;
                    int even = 0;
                    // Entries whose TimeType is neither Single nor Dual are counted in neither
                    // total.
                    odd=lst.ToList().Where(M => M.TimeType == TimeTypeEnum.Single).ToList().Count();
                    even = lst.ToList().Where(M => M.TimeType == TimeTypeEnum.Dual).ToList().Count();
                    // If the counts are equal but their sum differs from courseCount, this test
                    // fails. The else branch then sees a difference of zero and returns false.
                    if (odd == even && odd + even == courseCount)
                    {
                        return true;
                    }
                    else if (odd > even)
                    {
                        // In this branch the difference is always at least 1, so an even
                        // courseCount returns false straight away.
                        if (odd - even >= 1)
                        {
                            if (isO)
                            {
                                return false;
                            }
                        }
                        if (!isO && odd - even == 1 && odd + even == courseCount)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        if (even - odd >= 1)
                        {
                            if (isO)
                            {
                                return false;
                            }
                        }
                        // For example, courseCount 5 with 2 single and 3 dual passes all three
                        // tests and gives true.
                        if ((even - odd) == 1 && !isO && odd + even == courseCount)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else if (!focus)
                {
                    // Without focus, the group is flagged (true) once either kind goes over a cap.
                    // An even courseCount gives a cap of half, so 4 gives 2. An odd courseCount
                    // gives the integer half minus one, so 5 gives 2, then 1.
                    bool isO = (courseCount % 2) != 0 ? false : true;
                    int count = 0;
                    // A courseCount of 1 or less leaves the cap at 0. Any single or dual entry
                    // then returns true.
                    if (courseCount > 1)
                    {
                        if (isO)
                        {
                            count = courseCount / 2;
                        }
                        else
                        {
                            // courseCount / 2 is integer division before the conversion. For 5
                            // this yields 2, and the decrement below makes the cap 1.
                            count = int.Parse(Math.Ceiling(double.Parse((courseCount / 2).ToString())).ToString());
                            count--;
                        }

                    }
                    int odd = 0;
                    int even = 0;
                    odd = lst.ToList().Where(M => M.TimeType == TimeTypeEnum.Single).ToList().Count();
                    even = lst.ToList().Where(M => M.TimeType == TimeTypeEnum.Dual).ToList().Count();
                    // For example, courseCount 4 gives a cap of 2, so 3 singles return true while
                    // 2 and 2 return false. For 5 the cap is 1, so 2 singles already return true.
                    if (odd > count || even > count)
                    {
                        return true;
                    }
                    return false;
                }
            }
            // Only a null or empty group reaches this line, so it always returns true.
            return isAverage;
        }


        #endregion

        #endregion
    }
}
