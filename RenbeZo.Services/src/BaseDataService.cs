/*
 * Keeps one process-wide cache of scheduling reference data read through BaseDataDao. The private
 * constructor, reached through Instance, loads time subsections, teaching classes, teachers,
 * classrooms and admin-class links once. Each is kept both as the sequence the DAO returned and as
 * a dictionary keyed by ID, while courses load lazily on first access. Lookups return null for
 * unknown ids. Term-scoped data is read for CommonConst.TermId when the instance is built and is
 * not refreshed afterwards.
 */
namespace RenbeZo.Services
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using RenbeZo.Dao;
    using RenbeZo.Dao.DBModels;

    /// <summary>
    /// 基础数据服务接口
    /// </summary>
    public class BaseDataService
    {
        /// <summary>
        /// Every query goes through this DAO, most of them once in InitDatas.
        /// </summary>
        private BaseDataDao baseDao = new BaseDataDao();
        /// <summary>
        /// Built on the first Instance read and kept for the life of the process.
        /// </summary>
        private static BaseDataService Thisobj;
        /// <summary>
        /// 课程字典
        /// </summary>
        private Dictionary<string, KcCourse> KcCourseData;

        /// <summary>
        /// 教学班信息
        /// </summary>
        private Dictionary<string, PkTeachClass> PkTeachClassData;

        /// <summary>
        /// 时间段信息
        /// </summary>
        private Dictionary<string, PkSubsection> PkSubsectionData;

        /// <summary>
        /// 教师信息
        /// </summary>
        private Dictionary<string, PlatformSysUser> TeacherData;

        /// <summary>
        /// 教室信息
        /// </summary>
        private Dictionary<string, PlatformSysClassRoom> ClassRoomData;

        /// <summary>
        /// 行政班关联教学班信息
        /// </summary>
        private Dictionary<string, CoursePlanTeachingAdminClass> AdminClassData;

        /// <summary>
        /// Set together with KcCourseData the first time the KcCourse property is read; null until
        /// then.
        /// </summary>
        private IEnumerable<KcCourse> lstKcCourseData;

        /// <summary>
        /// 教学班信息
        /// </summary>
        private IEnumerable<PkTeachClass> lstPkTeachClassData;

        /// <summary>
        /// 时间段信息
        /// </summary>
        private IEnumerable<PkSubsection> lstPkSubsectionData;

        /// <summary>
        /// 教师信息
        /// </summary>
        private IEnumerable<PlatformSysUser> lstTeacherData;

        /// <summary>
        /// 教室信息
        /// </summary>
        private IEnumerable<PlatformSysClassRoom> lstClassRoomData;

        /// <summary>
        /// 行政班关联教学班信息
        /// </summary>
        private IEnumerable<CoursePlanTeachingAdminClass> lstAdminClassData;

        private BaseDataService()
        {
            InitDatas();
        }

        /// <summary>
        /// 将节点列表转化为字典(去除重复数据,取第一个值)
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private Dictionary<string, T> ConvertToDictionay<T>(IEnumerable<object> datas)
        {
            Dictionary<string, T> validDatas = new Dictionary<string, T>();
            foreach (object itemOri in datas)
            {
                // Each item needs a public ID property with a non-null value, found by reflection
                // on its runtime type; otherwise GetValue or ToString throws.
                PropertyInfo itemP = itemOri.GetType().GetProperty("ID");
                string itemId = itemP.GetValue(itemOri, null).ToString();
                // Duplicates keep the first item, e.g. IDs "7", "7", "9" give two entries, while
                // the matching list field still holds all three.
                if (!validDatas.ContainsKey(itemId))
                {
                    validDatas.Add(itemId, (T)itemOri);
                }
            }
            return validDatas;
        }

        public static BaseDataService Instance
        {
            get
            {
                // Building the instance runs every InitDatas query, so the first read of Instance
                // carries the database cost.
                if (Thisobj == null)
                {
                    Thisobj = new BaseDataService();
                }
                return Thisobj;
            }
        }

        #region 课程
        /// <summary>
        /// 课程
        /// </summary>
        private Dictionary<string, KcCourse> KcCourse
        {
            get
            {
                // Loaded on first use rather than in InitDatas; the dictionary and list are filled
                // together.
                if (this.KcCourseData == null)
                {
                    IEnumerable<KcCourse> lstCourse = baseDao.QueryAllCourse();
                    this.KcCourseData = this.ConvertToDictionay<KcCourse>(lstCourse);
                    this.lstKcCourseData = lstCourse;
                }
                return this.KcCourseData;
            }
        }
        #endregion

        #region 初始化所有的数据-尽量减少数据库访问
        /// <summary>
        /// The term-scoped sets use CommonConst.TermId as it is at this moment; later changes to it
        /// are not picked up.
        /// </summary>
        private void InitDatas()
        {
            //时间段信息
            IEnumerable<PkSubsection> lstPkSubsection = baseDao.GetPkSubsection(CommonConst.TermId);
            this.PkSubsectionData = this.ConvertToDictionay<PkSubsection>(lstPkSubsection);
            this.lstPkSubsectionData = lstPkSubsection;

            //教学班信息
            IEnumerable<PkTeachClass> lstPkTeachClass = baseDao.GetPkTeachClassData(CommonConst.TermId);
            this.PkTeachClassData = this.ConvertToDictionay<PkTeachClass>(lstPkTeachClass);
            this.lstPkTeachClassData = lstPkTeachClass;

            //教师信息
            IEnumerable<PlatformSysUser> lstTeacher = baseDao.QueryAllTeacher();
            this.TeacherData = this.ConvertToDictionay<PlatformSysUser>(lstTeacher);
            this.lstTeacherData = lstTeacher;

            //教室信息
            IEnumerable<PlatformSysClassRoom> lstClassRoom = baseDao.QueryAllClassRoom();
            this.ClassRoomData = this.ConvertToDictionay<PlatformSysClassRoom>(lstClassRoom);
            this.lstClassRoomData = lstClassRoom;

            //行政班关联教学班信息
            IEnumerable<CoursePlanTeachingAdminClass> lstAdminClass = baseDao.GetPlatformSysAdminClass(CommonConst.TermId);
            this.AdminClassData = this.ConvertToDictionay<CoursePlanTeachingAdminClass>(lstAdminClass);
            this.lstAdminClassData = lstAdminClass;
        }


        /// <summary>
        /// 时间段信息
        /// </summary>
        public IEnumerable<PkSubsection> PkSubsection
        {
            get
            {
                // Returns the sequence as loaded, including any duplicates the dictionary dropped.
                return this.lstPkSubsectionData;
            }
        }

        public PkSubsection GetSubsection(string id)
        {
            // ContainsKey before indexing turns an unknown id into null instead of a
            // KeyNotFoundException; a null id makes Dictionary throw. The other Get methods follow
            // the same pattern.
            if (this.PkSubsectionData.ContainsKey(id))
            {
                return this.PkSubsectionData[id];
            }
            return null;
        }


        /// <summary>
        /// 教学班信息
        /// </summary>
        private IEnumerable<PkTeachClass> PkTeachClass
        {
            get
            {
                return this.lstPkTeachClassData;
            }
        }

        public PkTeachClass GetTeachClass(string id)
        {
            if (this.PkTeachClassData.ContainsKey(id))
            {
                return this.PkTeachClassData[id];
            }
            return null;
        }

        /// <summary>
        /// 教师信息
        /// </summary>
        private IEnumerable<PlatformSysUser> Teachers
        {
            get
            {
                return this.lstTeacherData;
            }
        }

        public PlatformSysUser GetUser(string id)
        {
            if (this.TeacherData.ContainsKey(id))
            {
                return this.TeacherData[id];
            }
            return null;
        }


        /// <summary>
        /// 教室信息
        /// </summary>
        public IEnumerable<PlatformSysClassRoom> ClassRoom
        {
            get
            {
                return this.lstClassRoomData;
            }
        }

        public PlatformSysClassRoom GetClassRoom(string id)
        {
            if (this.ClassRoomData.ContainsKey(id))
            {
                return this.ClassRoomData[id];
            }
            return null;
        }

        /// <summary>
        /// 行政班级(教学班与行政班关联)
        /// </summary>
        public IEnumerable<CoursePlanTeachingAdminClass> AdminClass
        {
            get
            {
                return this.lstAdminClassData;
            }
        }

        public CoursePlanTeachingAdminClass GetAdminClass(string id)
        {
            if (this.AdminClassData.ContainsKey(id))
            {
                return this.AdminClassData[id];
            }
            return null;
        }
        #endregion
    }
}
