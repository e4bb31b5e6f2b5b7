/*
 * Loads one term's base scheduling data into static lists and into lookup dictionaries on
 * CommonDataHelper, then answers lookups from that cache or passes queries on to DAOs and
 * ManualScheduleService. SearchAllData must run before the lookups, because SearchTeacherBy
 * returns null until TeacherInfos is set and SearchAllAdminClass adds to a dictionary that only
 * SearchAllData creates. The load runs once: a non-null TeacherInfos makes later calls return at
 * once, and Clear resets that guard so the next call loads again. All caches are static, so every
 * instance, including the one from Instance, sees the same data.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RenbeZo.IServices;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
using RenbeZo.Dao;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;

namespace RenbeZo.Services
{
    /// <summary>
    /// The static lists below are shared across instances. Clear resets only four of them, and
    /// SearchAllData replaces all of them on its next full load.
    /// </summary>
    public class CellMinisService : ICellMinisService
    {
        /// <summary>
        /// 行政班集合
        /// </summary>
        public static List<ClassInfo> AdminClassInfos = null;
        /// <summary>
        /// 教师集合
        /// </summary>
        public static List<TeacherInfo> TeacherInfos = null;
        /// <summary>
        /// 班级教室集合
        /// </summary>
        public static List<ClassRoomInfo> ClassroomInfos = null;
        /// <summary>
        /// 课程集合
        /// </summary>
        public static List<CourseData> CourseDataInfos = null;
        /// <summary>
        /// 行政班集合
        /// </summary>
        public static Dictionary<string, RenbeZo.Models.TeachAdminClass> AllAdminClassInfos = null;
        /// <summary>
        /// 教学班集合
        /// </summary>
        public static List<PkTeachClass> ClassInfos = null;

        private ServiceMiddleCourseGridDao daoServiceMiddleCourseGrid = new ServiceMiddleCourseGridDao();

        #region 单例模式
        private static CellMinisService Thisobj;
        /// <summary>
        /// 单例模式，返回当前排课服务类对象
        /// </summary>
        public static CellMinisService Instance
        {
            get
            {
                // The object is created lazily on first access and reused after that, so every
                // caller through Instance shares the same DAO field.
                if (Thisobj == null)
                {
                    Thisobj = new CellMinisService();
                }
                return Thisobj;
            }
        }
        #endregion
        /// <summary>
        /// 方法：清除数据
        /// </summary>
        public void Clear()
        {
            // TeacherInfos becoming null is what lets the next SearchAllData call load again.
            // AllAdminClassInfos and ClassInfos are left as they are until that load replaces
            // them.
            AdminClassInfos = null;
            TeacherInfos = null;
            ClassroomInfos = null;
            CourseDataInfos = null;

        }
        /// <summary>
        /// 方法：基础数据
        /// </summary>
        public void SearchAllData(string termId)
        {
            // TeacherInfos is the "already loaded" flag, so a loaded term stays cached even if a
            // different termId is passed later, until Clear is called.
            if (TeacherInfos != null)
            {
                //已加载了，不再加载
                return;
            }
            DataTable dtAdmin = null;
            DataTable dtTeacher = null;
            DataTable dtClassRoom = null;
            // The lists are created before the query runs. TeacherInfos is only set once every
            // step has finished, so a load that throws is run again on the next call.
            List<TeacherInfo> teacherInfos = new List<TeacherInfo>();
            AdminClassInfos = new List<ClassInfo>();
            ClassroomInfos = new List<ClassRoomInfo>();
            AllAdminClassInfos = new Dictionary<string, TeachAdminClass>();
            ClassInfos = new List<PkTeachClass>();
            // The query fills the three tables and assigns ClassInfos through the out parameter,
            // so ClassInfos ends up holding the query's list, not the one created above.
            daoServiceMiddleCourseGrid.QueryInitInfos(termId, out dtAdmin, out dtTeacher,out dtClassRoom, out ClassInfos);

            //页面辅助查找教师字典
            Dictionary<string, TeacherInfo> dicTea = new Dictionary<string, TeacherInfo>();
            foreach (DataRow rItem in dtTeacher.Rows)
            {
                // Rows without an ID are skipped. Rows that share an ID are all added to the list,
                // but only the first one goes into the dictionary.
                if (rItem != null && rItem["ID"] != DBNull.Value)
                {
                    TeacherInfo tInfo = new TeacherInfo();
                    tInfo.KeyId = rItem["ID"].ToString();
                    tInfo.Name = rItem["Name"].ToString();
                    bool isdel = false;
                    if (rItem["IS_DEL"] != DBNull.Value)
                    {
                        // bool.TryParse accepts only text such as "True" or "false". A stored "1"
                        // fails to parse, leaves isdel false and gives IsDel 0.
                        bool.TryParse(rItem["IS_DEL"].ToString(), out isdel);
                    }
                    tInfo.Dimension = rItem["PLATFORM_SYS_DIMENSION_ID"] != DBNull.Value ? rItem["PLATFORM_SYS_DIMENSION_ID"].ToString() : null;                    
                    tInfo.IsDel = isdel ? 1 : 0;
                    teacherInfos.Add(tInfo);
                    if (!dicTea.ContainsKey(tInfo.KeyId))
                        dicTea.Add(tInfo.KeyId, tInfo);
                }
            }


            // An empty teacher set is logged but does not stop the load, so empty dictionaries and
            // lists are still published.
            if (dicTea.Count <= 0)
            {
                Log.SaveAs(this.GetType(), "异常：返回的教师数据为空！对象元素长度："+dicTea.Count, null);
            }

            CommonDataHelper.DicTeachers = dicTea;

            //页面辅助查找班级字典
            Dictionary<string, ClassInfo> teachClassesDict = new Dictionary<string, ClassInfo>();
            foreach (DataRow rItem in dtAdmin.Rows)
            {
                if (rItem != null && rItem["ID"] != DBNull.Value)
                {
                    ClassInfo tcInfo = new ClassInfo();
                    tcInfo.Id = rItem["ID"].ToString();
                    tcInfo.Name = rItem["Name"].ToString();
                    // Unlike the teacher loop, this uses Add without a check, so two admin class
                    // rows with the same ID throw and the load stops before TeacherInfos is set.
                    teachClassesDict.Add(tcInfo.Id, tcInfo);
                    AdminClassInfos.Add(tcInfo);
                }
            }
            CommonDataHelper.DicAdminClass = teachClassesDict;

            Dictionary<string, ClassRoomInfo> dic = new Dictionary<string, ClassRoomInfo>();
            foreach (DataRow rItem in dtClassRoom.Rows)
            {
                // A null KeyId skips the row. Any other column read with ToString turns a database
                // null into an empty string, while int.Parse on IsDel throws for a null or
                // non-numeric value.
                if (rItem["KeyId"] != DBNull.Value)
                {
                    var item = new ClassRoomInfo();
                    item.KeyId = rItem["KeyId"].ToString();
                    item.IsDel = int.Parse(rItem["IsDel"].ToString());
                    item.Name = rItem["Name"].ToString();
                    item.BuildingId = rItem["BuildingId"].ToString();
                    item.BuildingName = rItem["BuildingName"].ToString();
                    item.RoomTypeId = rItem["RoomTypeId"].ToString();
                    item.RoomTypeName = rItem["RoomTypeName"].ToString();
                    item.DisplayName = item.Name;
                    item.OrgNo = rItem["OrgNo"].ToString();
                    item.OrgName = rItem["OrgName"].ToString();
                    dic.Add(item.KeyId, item);
                    ClassroomInfos.Add(item);
                }
            }
            CommonDataHelper.DicClassRoom = dic;


            DataTable dtCourse = daoServiceMiddleCourseGrid.GetCourses();
            CourseDataInfos = new List<CourseData>();

            //课程定位缓存集合
            Dictionary<string, CourseModel> courseDict = new Dictionary<string, CourseModel>();

            // Every course row becomes a CourseData entry. For the dictionary, only the first
            // CourseModel seen for each CourseId is kept, so repeated course IDs add list entries
            // but keep a single model.
            foreach (DataRow rItem in dtCourse.Rows)
            {
                CourseData item = new CourseData();
                item.AcID = rItem["AcID"].ToString();

                item.ElectiveType = rItem["ElectiveType"].ToString();
                item.ElectiveName = rItem["ElectiveName"].ToString();
                item.TeachType = rItem["TeachType"].ToString();
                item.TeachName = rItem["TeachName"].ToString();
                item.CourseName = rItem["CourseName"].ToString();
                item.DisplayName = item.CourseName;
                item.CourseId = rItem["CourseId"].ToString();

                CourseModel model = new CourseModel();
                model.KeyId = item.CourseId;
                model.Name = item.CourseName;
                model.No = rItem["courseNo"].ToString();
                // termNumber and IsDel must be integer text, because int.Parse throws on anything
                // else and ends the load.
                model.TermNumber = int.Parse(rItem["termNumber"].ToString());
                model.IsDel = int.Parse(rItem["IsDel"].ToString());

                if (!courseDict.ContainsKey(model.KeyId))
                    courseDict.Add(model.KeyId, model);

                CourseDataInfos.Add(item);
            }

            CommonDataHelper.DicCourses = courseDict;

            var atminClass = ScheduleResultDao.GetAllAdminclass();
            foreach (TeachAdminClass item in atminClass)
            {
                // Only the first admin class returned for each adminClassId is stored, and later
                // duplicates are ignored.
                if (!AllAdminClassInfos.ContainsKey(item.adminClassId))
                    AllAdminClassInfos.Add(item.adminClassId, item);
            }

            // The week calendar and the subsections are read for CommonConst.TermId, while the
            // activities are read for the termId argument.
            CommonDataHelper.WeekCalendar = WeekCalendarDao.SearchByTermId(CommonConst.TermId);
            CommonDataHelper.ClassMiddle = PkConditionDao.GetPkClassMiddle().ToList();
            CommonDataHelper.LittleGroups = PkConditionDao.GetLittliGroup().ToList();
            CommonDataHelper.DicTeachClass = PkConditionDao.GetPkTeachclass();
            CommonDataHelper.Subsections = PkConditionDao.GetPkSubsectionCourse(CommonConst.TermId).ToList();
            CommonDataHelper.Activitys = ActivityDao.Search(termId).ToList();
            CommonDataHelper.PkAppointElectiveGroupData = PkConditionDao.GetElectiveGroup();
            TeacherInfos = teacherInfos;
        }
        #region 方法：查询老师信息
        /// <summary>
        /// 方法：查询老师信息
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IEnumerable<TeacherInfo> SearchTeacherBy(IEnumerable<string> ids)
        {
            // A null result means either no ids were given or SearchAllData has not finished. An
            // empty list means none of the ids matched.
            if (ids == null)
            {
                return null;
            }
            if (TeacherInfos == null)
            {
                return null;
            }
            List<TeacherInfo> _list = new List<TeacherInfo>();
            // Each id is a linear scan of TeacherInfos. Results keep the order of ids, ids that
            // are not found are dropped, and an id repeated in ids appears twice in the result.
            foreach (string itemId in ids)
            {
                TeacherInfo finfo = TeacherInfos.Where(c => c.KeyId == itemId).FirstOrDefault();
                if (finfo != null)
                {
                    _list.Add(finfo);
                }
            }
            return _list;
        }
        #endregion

        #region 方法：搜索课程
        /// <summary>
        /// 搜索课程
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <param name="objectId"></param>
        /// <param name="viewLevel"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchCourse(string termId, int week, string objectId, ViewLevelEnum viewLevel)
        {
            return ManualScheduleService.Instance.SearchCourse(termId, week, objectId, viewLevel);
        }
        #endregion
        #region 方法：查询班级排课
        /// <summary>
        /// 查询班级排课
        /// </summary>
        /// <param name="classIds"></param>
        /// <param name="termId"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public IEnumerable<CourseInfo> SearchCellByClassId(IEnumerable<string> classIds, string termId, string week)
        {
            List<CourseInfo> courseInfos = new List<CourseInfo>();

            DataTable dt = null;
            int iweek = 0;
            // week arrives as text and must parse as an integer, so "3" queries week 3 while "3a"
            // throws before any query runs.
            bool isparse = int.TryParse(week, out iweek);
            if (!isparse)
            {
                throw new ArgumentException("参数'" + week + "'无法转换为数字！");
            }
            try
            {
                // Only the one parsed week is queried, for class tree items matching classIds.
                // classIds must not be null, because ToArray would throw.
                dt = daoServiceMiddleCourseGrid.QueryMainGridAssociateKnobs(termId, new int[] { iweek }, TreeItemType.Class, classIds.ToArray());
                return ManualScheduleService.Instance.ConvertCourseInfoBy(dt);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// 方法：搜索所有行政班
        /// </summary>
        public void SearchAllAdminClass()
        {
            // AllAdminClassInfos must already exist, which only SearchAllData ensures. Entries
            // already present are kept, and only admin classes with new IDs are added.
            var atminClass = ScheduleResultDao.GetAllAdminclass();
            foreach (TeachAdminClass item in atminClass)
            {
                if (!AllAdminClassInfos.ContainsKey(item.adminClassId))
                    AllAdminClassInfos.Add(item.adminClassId, item);
            }
        }

        #region 方法：查询周次和日期相对应的信息
        /// <summary>
        /// 方法：查询周次和日期相对应的信息
        /// </summary>
        public SysWeekCalendar SearchWeekCalendar(string termId)
        {
            return WeekCalendarDao.SearchByTermId(termId);
        }
        #endregion
        /// <summary>
        /// 方法：调课限制查询
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public IEnumerable<SysScheduleBan> SearchScheduleBan(string termId)
        {
            return null;
        }
        /// <summary>
        /// 方法：周次限制查询
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public IEnumerable<SysWeekCalendarBan> SearchWeekCalendarBan(string termId)
        {
            return WeekCalendarDao.SearchBanByTermId(termId);
        }
        /// <summary>
        /// 方法：限制查询，禁排，限排
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="objectIds"></param>
        /// <returns></returns>
        public IEnumerable<ScheduleLimitBan> SearcheLimitBan(string termId, List<string> objectIds)
        {
            // The argument order differs from this method's parameters: the DAO takes objectIds
            // first and termId second.
            return ScheduleResultDao.SearchLimitBan(objectIds, termId);
        }
    }
}
