/*
 * Reads one term's scheduling constraints and arranging state from a SQLite database and returns
 * them as DataTables or entity lists. Instance methods query through db1, which comes either from
 * the shared SQLiteDBHelper.Instance singleton or from the helper given to the second constructor;
 * the static methods use the singleton directly. GetScheduleLimits(termId) fills a static cache
 * shared by every instance, and the GetFixLimits* methods split a table with LimitType and
 * ChooseType columns into per-dimension tables. Several queries format an integer week or a
 * column-name filter into the SQL text while binding term and object ids as parameters. Some rely
 * on the custom SQLite functions CompareMultiVal and GetInvalidCourseWeek, which must be
 * registered on the connection for those queries to run.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Dao
{
    public class ServiceConflictsDao
    {
        /// <summary>
        /// Every instance query dereferences this helper. It stays null when the parameterless
        /// constructor's singleton lookup throws, or when the other constructor receives null.
        /// </summary>
        private SQLiteDBHelper db1;

        /// <summary>
        /// Static, so it is shared by all instances. Each successful run of
        /// GetScheduleLimits(termId) replaces it; the filtered overload neither reads nor writes
        /// it.
        /// </summary>
        private static DataTable ScheduleLimits;

        /// <summary>
        /// A call to new ServiceConflictsDao() binds here rather than to the optional-parameter
        /// constructor, because C# overload resolution prefers the candidate that needs no default
        /// arguments.
        /// </summary>
        public ServiceConflictsDao()
        {

            if (db1 == null)
            {
                // Any exception from the singleton is swallowed, so the failure only surfaces
                // later as a NullReferenceException on the first query.
                try
                {
                    db1 = SQLiteDBHelper.Instance;
                }
                catch { }
            }
        }

        /// <summary>
        /// An explicit null is stored as is; this constructor does not fall back to the singleton.
        /// </summary>
        public ServiceConflictsDao(SQLiteDBHelper otherDb = null)
        {
            this.db1 = otherDb;
        }


        /*  数据源说明：
         *  约束条件：
         *      排课限制条件表1（PK_SCHEDULE_LIMIT_BAN）:
         *      排课限制条件表2（PK_SCHEDULE_LIMIT_BAN_SLOTS_MIDDLE）:
         *  连坐关系表（PK_Schedule_Limit_Mutually）：
         *  排课结果
         *  分段
         * */


        public DataTable GetScheduleLimits(string termId)
        {
            //get from cache.
            if (ScheduleLimits != null && ScheduleLimits.Rows.Count > 0 && ScheduleLimits.Rows[0]["TermId"] == (object)termId)
                return ScheduleLimits;

            // The cache test above runs before this check, so a null or empty termId still
            // consults the cache and is only refused before a database query.
            if (string.IsNullOrEmpty(termId))
            {
                throw new ArgumentException("学期id为空！！！");
            }

            DataTable ret = new DataTable();
            // An inner join: a ban with no slot row yields no rows, and a ban with three slot rows
            // yields three rows sharing one BanId. IFNULL turns null DAY, KNOB and Time_Type
            // values into 0. TermId is selected so the cache test can read it from row 0.
            string sql = @"
select 
  ban.ID as BanId  /*一种限制条件*/
, IFNULL(middle.DAY,0) DAY
, IFNULL(middle.KNOB,0) KNOB
, IFNULL(middle.Time_Type,0) TimeType
, ban.LIMIT_TYPE LimitType        /*限制类型:1班级、2教师、3课程、4教室*/
,ban.LIMIT_TYPE_ID LimitTypeId    /*限制的类型的主键ID(班级，教师，课程，教室——维度id)*/
,ban.SET_TYPE SetType               /*1按天设置、2按节次设置*/
,ban.CHOOSE_TYPE ChooseType         /*选择的类型 1固定、2任选其、3至少其*/
,ban.CHOOSE_TYPE_NUM ChooseTypeNum  /*选择的类型的值*/
,ban.REASON REASON                  /*原因*/
,ban.PLATFORM_SYS_TERM_ID as TermId
from PK_SCHEDULE_LIMIT_BAN ban
join PK_SCHEDULE_LIMIT_BAN_SLOTS_MIDDLE middle on ban.id = middle.PK_SCHEDULE_LIMIT_BAN_ID
where ban.PLATFORM_SYS_TERM_ID = @termId";
            try
            {
                ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });

                // The cache is written only after the query returns; a thrown query leaves the
                // previous cache in place.
                ScheduleLimits = ret;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        public DataTable GetScheduleLimits(string termId,string objectId,ViewLevelEnum viewLevel)
        {

            DataTable ret = new DataTable();
            string limitsFilter = " ban.LIMIT_TYPE = {0} and ban.LIMIT_TYPE_ID = @objectId";
            int limitType = 0;

            // Maps the view level to the LIMIT_TYPE codes listed in the query comments; any other
            // enum value leaves limitType at 0.
            switch (viewLevel)
            {
                case ViewLevelEnum.班级: limitType = 1;
                    break;
                case ViewLevelEnum.教室: limitType = 4;
                    break;
                case ViewLevelEnum.教师: limitType = 2;
                    break;
                case ViewLevelEnum.课程: limitType = 3;
                    break;
            }
            // Only the integer is formatted into the filter, and objectId stays a bound parameter.
            // For example, the teacher view gives "ban.LIMIT_TYPE = 2 and ban.LIMIT_TYPE_ID =
            // @objectId".
            limitsFilter = string.Format(limitsFilter, limitType);


            // Same shape as the term-wide query, but without the TermId column.
            string sql = @"
select 
  ban.ID as BanId  /*一种限制条件*/
, IFNULL(middle.DAY,0) DAY
, IFNULL(middle.KNOB,0) KNOB
, IFNULL(middle.Time_Type,0) TimeType
, ban.LIMIT_TYPE LimitType        /*限制类型:1班级、2教师、3课程、4教室*/
,ban.LIMIT_TYPE_ID LimitTypeId    /*限制的类型的主键ID(班级，教师，课程，教室——维度id)*/
,ban.SET_TYPE SetType               /*1按天设置、2按节次设置,3整个周禁排  */
,ban.CHOOSE_TYPE ChooseType         /*选择的类型 1固定、2任选其、3至少其*/
,ban.CHOOSE_TYPE_NUM ChooseTypeNum  /*选择的类型的值*/
,ban.REASON REASON                  /*原因*/
from PK_SCHEDULE_LIMIT_BAN ban
join PK_SCHEDULE_LIMIT_BAN_SLOTS_MIDDLE middle on ban.id = middle.PK_SCHEDULE_LIMIT_BAN_ID
where ban.PLATFORM_SYS_TERM_ID = @termId and {0} ";

            sql = string.Format(sql, limitsFilter);

            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@objectId", objectId)
            });


            return ret;
        }

        /// <summary>
        /// Static and run through the singleton, so it works without an instance or db1. It keeps
        /// only activities with IS_PK = 0, one row per process row of the term, and a null
        /// ACTIVITY_WEEK becomes 0.
        /// </summary>
        public static DataTable GetTeachActivity(string termId)
        {
            if (string.IsNullOrEmpty(termId))
            {
                throw new ArgumentException("学期id为空！！！");
            }

            DataTable ret = new DataTable();
            string sql = @"
select
 act.ACTIVITY_NAME ACTIVITY_NAME
, pro.TEACHING_ADMIN_CLASS_ID TEACHING_ADMIN_CLASS_ID
, IFNULL(pro.ACTIVITY_WEEK,0) ACTIVITY_WEEK
from PK_TEACHING_ACTIVITY act
join PK_TEACHING_PROCESS pro on pro.PK_TEACHING_ACTIVITY_ID = act.id
where act.IS_PK=0 and pro.PLATFORM_SYS_TERM_ID = @termId ";

            try
            {
                ret = SQLiteDBHelper.Instance.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ret;
        }

        public static List<ActivityAndProcess> GetTeachActivityEntity(string termId)
        {
            var list = new List<ActivityAndProcess>();
            var table = GetTeachActivity(termId);

            // A null or empty table returns the empty list without calling the mapper.
            if (table == null || table.Rows.Count == 0) return list;

            list = SQLiteDBHelper.Instance.TableToEntity<ActivityAndProcess>(table);
            // The intermediate table's rows are discarded once mapping is done; only the list is
            // returned.
            table.Clear();
            return list;
        }

        #region 分类查询出来的约束条件

        /// <summary>
        /// (行政班级>固定)约束条件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFixLimitsAdminclass(DataTable returnTable)
        {
            // RowFilter uses DataColumn expression syntax, so the input needs LimitType and
            // ChooseType columns, as produced by GetScheduleLimits. ToTable builds a new table
            // from the matching rows and leaves the input table unchanged.
            var dv = new DataView(returnTable) { RowFilter = "LimitType = 1 and ChooseType = 1" };
            var ret = dv.ToTable();
            return ret;
        }

        /// <summary>
        ///（教师>固定）约束条件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFixLimitsTeacher(DataTable returnTable)
        {
            // LimitType 2 is the teacher code, per the query comments.
            var dv = new DataView(returnTable) { RowFilter = "LimitType = 2 and ChooseType = 1" };
            var ret = dv.ToTable();
            return ret;
        }

        /// <summary>
        ///（课程>固定）约束条件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFixLimitsCourse(DataTable returnTable)
        {
            var dv = new DataView(returnTable) { RowFilter = "LimitType = 3 and ChooseType = 1" };
            var ret = dv.ToTable();
            return ret;
        }

        /// <summary>
        /// （上课地点>固定）约束条件
        /// </summary>
        /// <returns></returns>
        public DataTable GetFixLimitsClassroom(DataTable returnTable)
        {
            // When nothing matches, ToTable still returns a table with the input's columns and
            // zero rows.
            var dv = new DataView(returnTable) { RowFilter = "LimitType = 4 and ChooseType = 1" };
            var ret = dv.ToTable();
            return ret;
        }

        #endregion


        /// <summary>
        /// 获取排他性
        /// </summary>
        /// <returns></returns>
        public DataTable GetExcludeConditions(string termId)
        {
            DataTable ret = new DataTable();
            // A null LIMIT_TYPE becomes 0 and a null CREATE_TIME becomes the text '0001-01-01', so
            // callers never see DBNull in those two columns. The A and B ids pass through as
            // stored.
            string sql = @"
select
    ID
    , IFNULL(LIMIT_TYPE, 0) LIMIT_TYPE   /*1班级、2教师、3课程、4教室*/
    , LIMIT_TYPE_A_ID
    , LIMIT_TYPE_B_ID
    , IFNULL(CREATE_TIME, '0001-01-01') CREATE_TIME
from PK_SCHEDULE_LIMIT_MUTUALLY
where PLATFORM_SYS_TERM_ID = @termId
";
            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            return ret;
        }

        /// <summary>
        /// 获取排他性-1
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public List<PkScheduleLimitMutually> GetExcludeConditions2(string termId)
        {
            var sql = @"
select  *
from PK_SCHEDULE_LIMIT_MUTUALLY
where PLATFORM_SYS_TERM_ID = @termId";
            // Selects every column for SelectList to map onto PkScheduleLimitMutually, without the
            // null substitutions the DataTable version applies.
            var ret = db1.SelectList<PkScheduleLimitMutually>(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            return ret;
        }

        /// <summary>
        /// 获取连靠连排
        /// </summary>
        /// <returns></returns>
        public DataTable GetContinuousConditions(string termId, int week)
        {
            DataTable ret = new DataTable();
            // Only subsections with both KNOB_ROW and KNOB_ROW_NUM above 1 qualify. The result has
            // one row per scheduled slot of such a subsection in the given week, joined on both
            // the subsection id and the teach class id.
            string sql = @"
select 
 IFNULL(s.ID, '') ID    /*分段id*/
, IFNULL(s.PK_TEACH_CLASS_ID, '')  PK_TEACH_CLASS_ID  /*teachClass id*/
, IFNULL(s.KNOB_ROW_NUM, 0) KNOB_ROW_NUM /*连排次数*/
, IFNULL(s.KNOB_ROW, 0) KNOB_ROW         /*连排节次*/
, IFNULL(sched.Week, 0) Week
, IFNULL(sched.Day, 0) Day
, IFNULL(sched.Knob, 0) Knob
, IFNULL(sched.TIME_TYPE, 0) timeType
, IFNULL(sched.IS_ADJUST, 0) IS_ADJUST
from PK_SUBSECTION s
join PK_SCHEDULE_RESULTS_CLIENT sched 
on sched.PK_SUBSECTION_ID = s.ID and sched.PK_TEACH_CLASS_ID = s.PK_TEACH_CLASS_ID
where s.PLATFORM_SYS_TERM_ID = @termId 
and s.KNOB_ROW >1
and s.KNOB_ROW_NUM>1
and sched.Week = {0}";
            // The int week is written into the text; week 3, for example, gives "sched.Week = 3".
            sql = string.Format(sql, week);
            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            return ret;
        }

        /// <summary>
        /// 获取某学期连靠连排
        /// </summary>
        /// <returns></returns>
        public DataTable GetContinuousConditionsOneTerm(string termId)
        {
            DataTable ret = new DataTable();
            // A term-wide variant with no week filter. It adds the teacher and classroom id
            // strings, plus the admin class id and course name from scalar subqueries. If a teach
            // class has several middle rows, SQLite returns the first row's id; no match gives
            // NULL.
            string sql = @"
select 
 IFNULL(s.ID, '') ID    /*分段id*/
, IFNULL(s.PK_TEACH_CLASS_ID, '')  PK_TEACH_CLASS_ID  /*teachClass id*/
, s.MAJOR_TEA_ID_STR MAJOR_TEA_ID_STR    
, s.CLASS_ROOM_ID_STR CLASS_ROOM_ID_STR  
, (select COURSE_PLAN_TEACHING_ADMIN_CLASS_ID from pk_teaching_admin_class_middle m where m.PK_TEACH_CLASS_ID = s.PK_TEACH_CLASS_ID) AdminClassId
, IFNULL(s.KNOB_ROW_NUM, 0) KNOB_ROW_NUM /*连排次数*/
, IFNULL(s.KNOB_ROW, 0) KNOB_ROW         /*连排节次*/
, IFNULL(sched.Week, 0) Week
, IFNULL(sched.Day, 0) Day
, IFNULL(sched.Knob, 0) Knob
, IFNULL(sched.TIME_TYPE, 0) timeType
, IFNULL(sched.IS_ADJUST, 0) IS_ADJUST
, (select k.COURSE_NAME from kc_course k where k.id = (select KC_COURSE_ID from pk_teach_class p where p.ID = s.PK_TEACH_CLASS_ID) ) as CourseName
from PK_SUBSECTION s
join PK_SCHEDULE_RESULTS_CLIENT sched 
on sched.PK_SUBSECTION_ID = s.ID and sched.PK_TEACH_CLASS_ID = s.PK_TEACH_CLASS_ID
where s.PLATFORM_SYS_TERM_ID = @termId 
and s.KNOB_ROW >1
and s.KNOB_ROW_NUM>1";
            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            return ret;
        }




        /// <summary>
        /// 通过教师id获取“教师的每天最大节次数”的约束
        /// </summary>
        /// <param name="teacherConcatId"></param>
        /// <returns></returns>
        public DataTable GetOneDayMaxSlotsByTeacher(string termId, string teacherConcatId)
        {
            DataTable ret = null;
            // Keeps teacher rows (LIMIT_TYPE 2) for which CompareMultiVal, given the stored id,
            // the passed string and a comma separator, returns 1. Null slot and day counts become
            // 0.
            string sql = @"
select 
      IFNULL(LIMIT_TYPE_ID, '') LIMIT_TYPE_ID
    , IFNULL(EVERY_DAY_MAX_SLOTS, 0)  EVERY_DAY_MAX_SLOTS
    , IFNULL(CROSS_AREA_DAYS, 0) CROSS_AREA_DAYS
from PK_SCHEDULE_LIMIT_DISTRIBUTE 
where PLATFORM_SYS_TERM_ID = @termId /*term id*/
and LIMIT_TYPE = 2
and CompareMultiVal(LIMIT_TYPE_ID, @teacherConcatId, ',')  = 1  /*teacherId  --use custom SQLite function to join. */
";

            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@teacherConcatId", teacherConcatId)
            });
            return ret;
        }

        /// <summary>
        /// 通过教师id和传入的日期集合获取“教师的不同校区之间要求间隔天数 - 间隔天数”的约束
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="teacherConcatId"></param>
        /// <returns></returns>
        public DataTable GetCrossAreaDaysByTeacher(string termId, string teacherConcatId)
        {
            DataTable ret = null;
            // Yields one row for each pairing of a matching limit row with a scheduled slot of the
            // term whose teacher string CompareMultiVal matches, so a teacher with 10 slots gives
            // 10 rows per limit row. TeacherName uses max(), an aggregate that always returns one
            // row, so a missing user becomes ''.
            string sql = @"
select 
      IFNULL(d.LIMIT_TYPE_ID, '') LIMIT_TYPE_ID
, (select IFNULL(max(NAME), '') from platform_sys_user where id = d.LIMIT_TYPE_ID) as TeacherName
, IFNULL(d.CROSS_AREA_DAYS, 0) CROSS_AREA_DAYS
, IFNULL(r.PLATFORM_SYS_ORG_NO, '') OrgNo  /*school area */
, r.Week Week
, r.Day Day
,r.IS_ADJUST as IS_ADJUST
from PK_SCHEDULE_LIMIT_DISTRIBUTE d
JOIN pk_schedule_results_client r on r.PLATFORM_SYS_TERM_ID = @termId and CompareMultiVal(d.LIMIT_TYPE_ID, r.MAJOR_TEA_ID_STR, ',') = 1
where d.PLATFORM_SYS_TERM_ID = @termId /*term id*/
and d.LIMIT_TYPE = 2
and CompareMultiVal(d.LIMIT_TYPE_ID, @teacherConcatId, ',')  = 1  /*teacherId  --use custom SQLite function to join. */
";

            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@teacherConcatId", teacherConcatId)
            });
            return ret;
        }


        /// <summary>
        /// Builds a per-subsection report for one week. The inner query t computes the raw counts
        /// for each subsection of the term, and the outer query turns them into names and status
        /// columns.
        /// </summary>
        public DataTable GetArrangingSituations(string termId, int week)
        {
            DataTable ret = new DataTable();
            // {0} occurs twice, as the constant Week column and inside the KnobArranged count, and
            // both take the same int. KnobArranged counts schedule rows of that week matching the
            // subsection, teach class and teacher string. IsScheduleOver compares WeekHour with
            // KnobArranged. With WeekHour 4: 4 arranged gives the first label, 3 arranged gives
            // the second, and 5 arranged falls to the third.
            string sql = @"SELECT
@termId as TermId 
, {0} as Week    --
,t.subsectionId as subsectionId
,t.tcId as tcId
,(select max(k.COURSE_NAME) from KC_COURSE k where k.ID = t.CourseId) as COURSE_NAME 
,(select max(tc.TEACH_CLASS_NAME) from PK_TEACH_CLASS tc where tc.ID = t.tcId) as TEACH_CLASS_NAME
,(select max(sys.Name) from PLATFORM_SYS_USER sys where sys.id = t.MAJOR_TEA_ID_STR) as TeacherName
,t.StartEndWeek as StartEndWeek
,t.WeekHour as WeekHour
/*Address地址更换为 ScheduleResult中的classroomId  2015.8.15*/
,(select max(b.Name) from PLATFORM_SYS_BUILDING b where b.id = (select max(room.PLATFORM_SYS_BUILDING_ID) from PLATFORM_SYS_CLASS_ROOM room 
  where room.id = t.ClassroomId))||':'||(select max(r.Name) from PLATFORM_SYS_CLASS_ROOM r where r.id = t.ClassroomId) as Address
,CASE WHEN t.WeekHour - t.KnobArranged =0 THEN '已满' WHEN  t.WeekHour - t.KnobArranged >0 THEN '未排满' ELSE '异常' END as IsScheduleOver
/*已连/连排要求*/
,''||t.MostContinuousTimes as MostContinuousTimes
/*某周已排/最多节次*/
,(KnobArranged||'/'||WeekMaxSlots) as SchedulingKnobs
, CASE WHEN WeekMaxSlots - KnobArranged =0 THEN 0 WHEN WeekMaxSlots - KnobArranged >0 THEN 1 ELSE 0 END as IsComplete /*0排课结束，1排课未完成*/
, ClassroomId
, MAJOR_TEA_ID_STR
, (select COURSE_PLAN_TEACHING_ADMIN_CLASS_ID from pk_teaching_admin_class_middle middle where middle.PK_TEACH_CLASS_ID = t.tcId) AdminclassId
from
(
  select 
     sub.Id as subsectionId  
    ,sub.WEEK_BEGIN||'-'||sub.WEEK_End||'('||case when sub.WEEK_TYPE=2 then '单' when sub.WEEK_TYPE=3 then '双' ELSE '' END||')'
      as StartEndWeek /*起止周*/
    ,sub.Week_Hour as WeekHour  /*周学时*/
    ,sub.CLASS_ROOM_ID_STR as ClassroomId     /*教室id*/
    ,sub.MAJOR_TEA_ID_STR as MAJOR_TEA_ID_STR /*教师id*/
    ,(select count(id) from PK_SCHEDULE_RESULTS_CLIENT sched
      where sched.PLATFORM_SYS_TERM_ID = @termId and sched.PK_SUBSECTION_ID = sub.ID and sched.WEEK = {0} and sched.PK_TEACH_CLASS_ID = sub.PK_TEACH_CLASS_ID and sched.MAJOR_TEA_ID_STR = sub.MAJOR_TEA_ID_STR) as KnobArranged
    ,sub.PK_TEACH_CLASS_ID as tcId /*教学班id*/
    ,(select max(tc.KC_COURSE_ID) from pk_teach_class tc where tc.ID = sub.PK_TEACH_CLASS_ID) as CourseId /*课程id*/
    ,sub.KNOB_ROW_NUM as MostContinuousTimes /*教师连排要求次数*/
    ,(select MAX(EVERY_DAY_MAX_SLOTS) from PK_SCHEDULE_LIMIT_DISTRIBUTE 
where PLATFORM_SYS_TERM_ID=@termId and LIMIT_TYPE=2 and LIMIT_TYPE_ID = sub.MAJOR_TEA_ID_STR )*(select max(LOOP_DAYS) - 2 from PK_TEACH_WEEK_CALENDAR where PLATFORM_SYS_TERM_ID = @termId) as WeekMaxSlots  /*教师每周最多节次*/
    , (select GROUP_CONCAT(Name) from PLATFORM_SYS_CLASS_ROOM myClassroom where sub.CLASS_ROOM_ID_STR like '%'||myClassroom.Id||'%') || 
(select GROUP_CONCAT(Name) from PLATFORM_SYS_BUILDING where id in (select PLATFORM_SYS_BUILDING_ID from PLATFORM_SYS_CLASS_ROOM myClassroom where sub.CLASS_ROOM_ID_STR like '%'||myClassroom.Id||'%')) as Address /*地点*/
    , 0 as IsComplete
  from pk_subsection sub
  where sub.PLATFORM_SYS_TERM_ID = @termId   /*arg1 -- term id*/ ) t";


            // WeekMaxSlots is the teacher's largest daily slot limit times (max LOOP_DAYS − 2):
            // for example 4 × (7 − 2) = 20, so 3 arranged shows "3/20" with IsComplete 1, and 20
            // arranged gives 0. Without a limit row, WeekMaxSlots is NULL, so the CASE falls to
            // ELSE 0 and SchedulingKnobs becomes NULL, since || with NULL yields NULL. The outer
            // Address is likewise NULL when either the building or the room is missing.
            sql = string.Format(sql, week);
            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });

            return ret;
        }

        public DataTable GetNewArrangingSituations(string termId, int week, ViewLevelEnum viewEnum, string objectId)
        {
            DataTable ret = new DataTable();
            string sql = "";


            // The placeholder takes a column name, while the object id stays bound. The classroom
            // view, for example, gives "sched.CLASS_ROOM_ID_STR like '%'||@objectId||'%'".
            string objectKey = "{0} like '%'||@objectId||'%'";

            // Any other value, the course view included, takes the default branch, which matches
            // no rows.
            switch (viewEnum)
            {
                case ViewLevelEnum.班级: objectKey = string.Format(objectKey, "sched.TEACHING_ADMIN_CLASS_ID_STR"); break;
                case ViewLevelEnum.教室: objectKey = string.Format(objectKey, "sched.CLASS_ROOM_ID_STR"); break;
                case ViewLevelEnum.教师: objectKey = string.Format(objectKey, "sched.MAJOR_TEA_ID_STR"); break;
                default: objectKey = "1 = 0"; break;
            }

            // Only subsections with at least one matching slot in the week appear, one row per
            // subsection because of the group by. count(sched.id) is the number of slots arranged
            // that week: with Week_Hour 4, four rows give IsComplete 1 and three give 0. The sched
            // columns are bare columns in an aggregate, so SQLite takes them from one of the
            // group's rows. SchedulingKnobs is always the fixed text '0/'.
            sql = @"select 
     sub.Id as subsectionId  
    ,sub.PK_TEACH_CLASS_ID as tcId
    ,sched.CLASS_ROOM_ID_STR as ClassroomId     /*教室id*/
    ,sched.MAJOR_TEA_ID_STR as MAJOR_TEA_ID_STR /*教师id*/    
    ,sub.PK_TEACH_CLASS_ID as tcId /*教学班id*/
    ,(select MAX(EVERY_DAY_MAX_SLOTS) from PK_SCHEDULE_LIMIT_DISTRIBUTE 
where PLATFORM_SYS_TERM_ID=@termId and LIMIT_TYPE=2 and LIMIT_TYPE_ID = sched.MAJOR_TEA_ID_STR )*(select max(LOOP_DAYS) - 2 from PK_TEACH_WEEK_CALENDAR where PLATFORM_SYS_TERM_ID = @termId) as WeekMaxSlots  /*教师每周最多节次*/

,(select max(k.COURSE_NAME) from KC_COURSE k where k.ID = (select max(tc.KC_COURSE_ID) from pk_teach_class tc where tc.ID = sub.PK_TEACH_CLASS_ID)) as COURSE_NAME /*课程id*/
,(select TEACH_CLASS_NAME from PK_TEACH_CLASS where id = sub.PK_TEACH_CLASS_ID) as TEACH_CLASS_NAME
,(select NAME from PLATFORM_SYS_USER where id = sched.MAJOR_TEA_ID_STR) as TeacherName
,sub.WEEK_BEGIN||'-'||sub.WEEK_End||'('||case when sub.WEEK_TYPE=2 then '单' when sub.WEEK_TYPE=3 then '双' ELSE '' END||')' as StartEndWeek /*起止周*/
,sub.Week_Hour as WeekHour  /*周学时*/
,''||sub.KNOB_ROW_NUM as MostContinuousTimes /*教师连排要求次数*/
,'0/' as SchedulingKnobs   
,(select max(b.Name) from PLATFORM_SYS_BUILDING b where b.id = (select max(room.PLATFORM_SYS_BUILDING_ID) from PLATFORM_SYS_CLASS_ROOM room where room.id = sched.CLASS_ROOM_ID_STR))||':'||(select max(r.Name) from PLATFORM_SYS_CLASS_ROOM r where r.id = sched.CLASS_ROOM_ID_STR) as Address
,CASE WHEN count(sched.id) - sub.Week_Hour = 0 THEN 1 ELSE 0 END as IsComplete   /*1--分段已排完，0--分段未排完*/
  from pk_subsection sub  
  join PK_SCHEDULE_RESULTS_CLIENT sched on sched.PLATFORM_SYS_TERM_ID = sub.PLATFORM_SYS_TERM_ID and sched.PK_SUBSECTION_ID = sub.Id
  where sub.PLATFORM_SYS_TERM_ID = @termId and sched.Week = {0} and {1} 
  group by sub.Id ";

            sql = string.Format(sql, week, objectKey);
            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@objectId", objectId)
            });

            return ret;
        }

        /// <summary>
        /// Returns every building, with no term filter.
        /// </summary>
        public DataTable GetAllBuilding()
        {
            var ret = new DataTable();
            var sql = "select id, name from PLATFORM_SYS_BUILDING";
            ret = db1.ExecuteDataTable(sql);
            return ret;
        }

        /// <summary>
        /// 获取选修组内教学班需要选择的教学班数量
        /// </summary>
        /// <param name="teachClassId"></param>
        /// <returns></returns>
        public int GetElectiveGroupChooseNum(string teachClassId)
        {
            int num = 0;
            string sql = @"select CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP where id = ( select PK_GROUP_ID from PK_TEACH_CLASS tc where tc.ID = @teachClassId and tc.TEACH_CLASS_TYPE = 3 )";
            // A missing group yields a null or DBNull result; either one leaves tempStr empty.
            object obj = db1.ExecuteScalar(sql, new SQLiteParameter[] { new SQLiteParameter("@teachClassId", teachClassId) });
            string tempStr = "";
            if (obj != null)
            {
                tempStr = obj.ToString();
            }
            // CHOOSE_NUM 2 gives 2. Empty or non-integer text fails the parse and falls back to 1,
            // as does a teach class that is not type 3 or has no group row.
            bool flag = int.TryParse(tempStr, out num);
            if (!flag)
            {
                num = 1;
            }

            return num;
        }

        /// <summary>
        /// 获取课程的有效开始、结束周[WeekBegin]、[WeekEnd]，并排课情况(必须是小于课程的有效开始、结束周)
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="dimensionType"></param>
        /// <param name="objId"></param>
        /// <returns></returns>
        public DataTable GetInvalidStartEndWeek(string termId, TreeItemType dimensionType, string objId)
        {
            DataTable ret = new DataTable();
            // Takes every scheduled slot of the term that matches the dimension filter. Each row
            // is kept only when the custom GetInvalidCourseWeek, given the term, LOOP_DAYS, the
            // subsection's begin and end weeks and the arranged week and day, returns -1. Rows are
            // ordered by admin class, course and teach class name.
            string sql = @"
SELECT
      CourseId  
    ,WeekBegin
    ,WeekEnd
    ,ArrangeWeek
    ,ArrangeDay
,IFNULL(AdminClassName, '') AdminClassName
,IFNULL(CourseName, '') CourseName
,IFNULL(TeachClassName, '') TeachClassName
FROM
(
  select 
    k.[ID] as CourseId            /*有效课程id*/
  , k.[COURSE_NAME] as CourseName /*有效课程名称*/
  , tc.ID as teachClassId                 /*教学班id*/
  , tc.TEACH_CLASS_NAME as TeachClassName /*教学班名称*/
  ,(select max(NAME) from course_plan_teaching_admin_class where ID = sched.TEACHING_ADMIN_CLASS_ID_STR) as AdminClassName
  , sub.[WEEK_BEGIN] as WeekBegin /*课程有效开始日期*/
  , sub.[WEEK_END] as WeekEnd     /*课程有效结束日期*/
  , sched.[WEEK] as ArrangeWeek    /*排课周次*/
  , sched.[DAY] as ArrangeDay     /*排课天*/
  , (SELECT MAX(LOOP_DAYS) from pk_teach_week_calendar where PLATFORM_SYS_TERM_ID = @termId) as Loopdays
  from PK_SUBSECTION sub
  join PK_TEACH_CLASS tc on tc.[ID] = sub.[PK_TEACH_CLASS_ID]
  join KC_COURSE k on k.[ID] = tc.[KC_COURSE_ID]
  join PK_SCHEDULE_RESULTS_CLIENT sched on sched.[PK_SUBSECTION_ID] = sub.[ID] and sched.[PK_TEACH_CLASS_ID] = tc.[ID]
  where sub.[PLATFORM_SYS_TERM_ID] = @termId  
  AND {0} /*Arg2: another filter comes from dimension*/
) t
WHERE GetInvalidCourseWeek(@termId, t.Loopdays, t.WeekBegin, t.WeekEnd, t.ArrangeWeek, t.ArrangeDay) = -1 /*filter invalid course items*/
ORDER BY AdminClassName, CourseName, TeachClassName";
            string filter = "";
            string column = " {0} like '%'||@objId||'%'";

            // The dimension picks which id-string column is searched. The teacher dimension, for
            // example, gives "sched.MAJOR_TEA_ID_STR like '%'||@objId||'%'".
            if (dimensionType == TreeItemType.班级) filter = "sched.TEACHING_ADMIN_CLASS_ID_STR";
            else if (dimensionType == TreeItemType.教室) filter = "sched.CLASS_ROOM_ID_STR";
            else if (dimensionType == TreeItemType.教师) filter = "sched.MAJOR_TEA_ID_STR";

            column = string.Format(column, filter);

            sql = string.Format(sql, column);

            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@objId", objId)
            });
            return ret;
        }

        /// <summary>
        /// 获取学期下所有的分段
        /// </summary>
        /// <param name="termId"></param>
        /// <returns></returns>
        public DataTable GetSubsectionInfosByTerm(string termId)
        {
            DataTable ret = null;
            // One row per subsection of the term. No IFNULL is applied here, so null columns reach
            // the caller as DBNull.
            string sql = @"
select ID
, PK_TEACH_CLASS_ID
, WEEK_BEGIN
, WEEK_END
, WEEK_TYPE/*单双周:1不限制, 2单周,3双周,4单/双周*/
 
from PK_SUBSECTION where PLATFORM_SYS_TERM_ID=@termId";

            ret = db1.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            return ret;
        }

        /// <summary>
        /// 获取所有教师
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllTeachers(string termId)
        {
            DataTable ret = null;
            // Returns every user row; IFNULL replaces a null id or name with ''.
            var sql = @"
select 
 IFNULL(sys.id,'') as TeacherId
,IFNULL(sys.Name, '') as TeacherName
from PLATFORM_SYS_USER sys
/*missing one type limitation. 2015.8.7*/";
            ret = db1.ExecuteDataTable(sql);
            return ret;
        }
        /// <summary>
        /// 获取所有教室
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllClassrooms(string termId)
        {
            DataTable ret = null;
            // Returns every classroom row, with the same '' substitution for a null id or name.
            var sql = @"
select 
 IFNULL(cr.id,'') as classroomId
,IFNULL(cr.Name, '') as classroomName
from PLATFORM_SYS_CLASS_ROOM cr";
            ret = db1.ExecuteDataTable(sql);
            return ret;
        }

        /// <summary>
        /// Static and run through the singleton. It deletes every row of the conflict table, with
        /// no term filter.
        /// </summary>
        public static void ClearUploadConflict()
        {
            string sql = @"delete from PK_SERVER_CONFLICAT";
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql);
        }

    }
}
