/*
 * Loads whole rows from base tables of the local SQLite database into the DBModels classes through
 * select *. The mapping relies on each model's property names matching the column names.
 * Term-specific tables are filtered by PLATFORM_SYS_TERM_ID and the rest are returned in full.
 * Unlike the static DAOs, these methods need an instance.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;

namespace RenbeZo.Dao
{
    public class BaseDataDao
    {
        /// <summary>
        /// 获取排课时段
        /// </summary>
        public IEnumerable<PkSubsection> GetPkSubsection(string termId)
        {
            string sql = null;
            sql = "select *  from PK_SUBSECTION  where PLATFORM_SYS_TERM_ID=@TermId";
            // A null term is bound as '', which matches only rows whose term id is an empty
            // string.
            SQLiteParameter[] parameters = { new SQLiteParameter("@TermId", termId ?? string.Empty) };
            return SQLiteDBHelper.Instance.SelectList<PkSubsection>(sql, parameters);
        }

        public IEnumerable<KcCourse> QueryAllCourse()
        {
            // Columns such as COURSE_NO and HOUR_UNIT land on the KcCourse properties of the same
            // name.
            string sql = "select * from kc_course";
            return SQLiteDBHelper.Instance.SelectList<KcCourse>(sql);
        }

        public IEnumerable<PlatformSysClassRoom> QueryAllClassRoom()
        {
            string sql = "select * from platform_sys_class_room";
            return SQLiteDBHelper.Instance.SelectList<PlatformSysClassRoom>(sql);
        }

        public IEnumerable<PlatformSysUser> QueryAllTeacher()
        {
            string sql = "select * from platform_sys_user";
            return SQLiteDBHelper.Instance.SelectList<PlatformSysUser>(sql);
        }
        /// <summary>
        /// 获取班级数据
        /// </summary>
        public IEnumerable<PkTeachClass> GetPkTeachClassData(string teamid)
        {
            string sql = "select * from pk_teach_class where PLATFORM_SYS_TERM_ID=@TermId";
            SQLiteParameter[] parameters = { new SQLiteParameter("@TermId", teamid ?? string.Empty) };

            return SQLiteDBHelper.Instance.SelectList<PkTeachClass>(sql, parameters);
        }

        /// <summary>
        /// The parameterless overload returns activity definitions. The term overload below returns
        /// pk_teaching_process rows, a different type despite the shared name.
        /// </summary>
        public IEnumerable<PkTeachingActivity> GetPkTeachingActivity()
        {
            string sql = @"select * from pk_teaching_activity ";
            return SQLiteDBHelper.Instance.SelectList<PkTeachingActivity>(sql);
        }


        public IEnumerable<PkTeachingProcess> GetPkTeachingActivity(string teamid)
        {
            string sql = @"select * from pk_teaching_process where PLATFORM_SYS_TERM_ID=@TermId";
            SQLiteParameter[] parameters = { new SQLiteParameter("@TermId", teamid ?? string.Empty) };
            return SQLiteDBHelper.Instance.SelectList<PkTeachingProcess>(sql, parameters);
        }

        /// <summary>
        /// Little groups and their student links are read with no filter.
        /// </summary>
        public IEnumerable<PkTeachLittleGroup> GetPkTeachLittleGroup()
        {
            string sql = "select * from pk_teach_little_group";
            return SQLiteDBHelper.Instance.SelectList<PkTeachLittleGroup>(sql);
        }

        public IEnumerable<PkTeachLittleGroupStuMiddle> GetPkTeachLittleGroupStuMiddle()
        {
            string sql = @"select * from pk_teach_little_group_stu_middle";
            return SQLiteDBHelper.Instance.SelectList<PkTeachLittleGroupStuMiddle>(sql);
        }


        /// <summary>
        /// The query has no filter, so every row of course_plan_teaching_admin_class is returned
        /// whatever term is passed.
        /// </summary>
        public IEnumerable<CoursePlanTeachingAdminClass> GetPlatformSysAdminClass(string team)
        {
            string sql = @"select * from course_plan_teaching_admin_class";
            return SQLiteDBHelper.Instance.SelectList<CoursePlanTeachingAdminClass>(sql);
        }

    }
}
