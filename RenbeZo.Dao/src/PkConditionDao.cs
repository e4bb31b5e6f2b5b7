/*
 * Reads course-scheduling constraints, teaching-class data and schedule results for a term from a
 * SQLite database, and deletes uploaded conflict records. Every method is static and builds one
 * SQL statement, then runs it through the shared SQLiteDBHelper.Instance singleton, so the class
 * holds no state between calls. Most queries bind the term id as the @termId parameter, while a
 * few read whole tables regardless of term. The constraint queries turn a numeric LIMIT_TYPE and
 * its id into a display name inside SQL, so callers receive ready-to-show rows. Where a variable
 * list of ids is needed, the values are either escaped into quoted literals or bound as numbered
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Conflict;

namespace RenbeZo.Dao
{
    /// <summary>
    /// Stateless holder of static query methods; the caller supplies the term id, except in
    /// GetPkTeachclass, which reads CommonConst.TermId itself.
    /// </summary>
    public sealed class PkConditionDao
    {

        /// <summary>
        /// 获取教学周日历禁排
        /// </summary>
        public static IEnumerable<PkTeachWeekClandarBan> GetPkTeachWeekClandarBan(string termId)
        {
            // Returns every column for the term's teaching-week calendar bans, mapped onto
            // PkTeachWeekClandarBan by the helper.
            var sql = @"select * from PK_TEACH_WEEK_CLANDAR_BAN where PLATFORM_SYS_TERM_ID=@termId";
            return SQLiteDBHelper.Instance.SelectList<PkTeachWeekClandarBan>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取教学活动
        /// </summary>
        public static IEnumerable<PkTeachingProcess> GetPkTeachingProcess(string termId)
        {
            // Inner joins mean a process row is returned only when both its activity and its
            // administrative class exist; IS_PK=0 further keeps only activities with that flag
            // cleared. The aliases rename the joined columns to the model's property names.
            var sql = @"select process.ACTIVITY_WEEK,
                process.TEACHING_ADMIN_CLASS_ID,
                class.[Name] as 'TeachingAdminClassName',
                activity.ACTIVITY_NAME as 'ActivityName',
                activity.IS_PK as 'IsPk'
                from PK_TEACHING_PROCESS process,
                PK_TEACHING_ACTIVITY activity,
                COURSE_PLAN_TEACHING_ADMIN_CLASS class
                where process.PK_TEACHING_ACTIVITY_ID=activity.[ID] 
                and process.TEACHING_ADMIN_CLASS_ID=class.[ID]
                and process.PLATFORM_SYS_TERM_ID=@termId
                and activity.IS_PK=0
                ";
            return SQLiteDBHelper.Instance.SelectList<PkTeachingProcess>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取绑定时间禁排
        /// </summary>
        public static IEnumerable<PkScheduleLimitBanSlotsMiddle> GetPkScheduleLimitBanSlotsMiddle(string termId)
        {
            // The CASE turns LIMIT_TYPE into a name by looking up LIMIT_TYPE_ID in a table chosen
            // by type: 1 admin class, 2 teacher, 3 course, 4 classroom. An unmatched id or any
            // other type yields '未知', and limit 1 keeps the subquery scalar even if the id
            // repeats. Each joined slot row carries its ban's fields, so a ban with three slots
            // produces three rows sharing one BanId.
            var sql = @"select 
                nuddle.[DAY],
                nuddle.KNOB,
                nuddle.TIME_TYPE,
                ban.LIMIT_TYPE_ID as 'LimitTypeId',
                ban.LIMIT_TYPE as 'LimitType',
                ban.SET_TYPE as 'SetType',
                ban.CHOOSE_TYPE as 'ChooseType',
                ban.CHOOSE_TYPE_NUM as 'ChooseTypeNum',
                ban.REASON as 'Reason',
                ban.ID as 'BanId',
                case ban.LIMIT_TYPE
                    when 1 then ifnull((select c.[NAME] from COURSE_PLAN_TEACHING_ADMIN_CLASS c where c.[ID]=ban.LIMIT_TYPE_ID limit 1),'未知')/*teach admin class name*/
                    when 2 then ifnull((select teacher.[NAME] from PLATFORM_SYS_USER teacher where teacher.[ID]=ban.LIMIT_TYPE_ID limit 1),'未知')/*teacher name*/
                    when 3 then ifnull((select course.COURSE_NAME from KC_COURSE course where course.[ID]=ban.LIMIT_TYPE_ID limit 1),'未知')/*course name*/
                    when 4 then ifnull((select room.[NAME] from PLATFORM_SYS_CLASS_ROOM room where room.[ID]=ban.LIMIT_TYPE_ID limit 1),'未知')/*class room name*/
                else '未知'
                end as 'LimitTypeName'
                from 
                PK_SCHEDULE_LIMIT_BAN_SLOTS_MIDDLE nuddle
                join PK_SCHEDULE_LIMIT_BAN ban on nuddle.PK_SCHEDULE_LIMIT_BAN_ID=ban.[ID]
                where ban.PLATFORM_SYS_TERM_ID=@termId";
            return SQLiteDBHelper.Instance.SelectList<PkScheduleLimitBanSlotsMiddle>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取绑定时间优先
        /// </summary>
        public static IEnumerable<PkScheduleLimitPrioritySlotsMiddle> GetPkScheduleLimitPrioritySlotsMiddle(string termId)
        {
            // Same slot-per-row shape and LIMIT_TYPE name lookup as the ban query, but read from
            // the priority tables, with the owning record's id returned as PriorId.
            var sql = @"select middle.DAY,
                middle.KNOB,
                middle.TIME_TYPE,
                prior.Limit_TYPE as 'LimitType',
                prior.LIMIT_TYPE_ID as 'LimitTypeId',
                prior.REASON as 'Reason',
                prior.ID as 'PriorId',
                                case prior.LIMIT_TYPE
                                    when 1 then ifnull((select c.[NAME] from COURSE_PLAN_TEACHING_ADMIN_CLASS c where c.[ID]=prior.LIMIT_TYPE_ID limit 1),'未知')/*teach admin class name*/
                                    when 2 then ifnull((select teacher.[NAME] from PLATFORM_SYS_USER teacher where teacher.[ID]=prior.LIMIT_TYPE_ID limit 1),'未知')/*teacher name*/
                                    when 3 then ifnull((select course.COURSE_NAME from KC_COURSE course where course.[ID]=prior.LIMIT_TYPE_ID limit 1),'未知')/*course name*/
                                    when 4 then ifnull((select room.[NAME] from PLATFORM_SYS_CLASS_ROOM room where room.[ID]=prior.LIMIT_TYPE_ID limit 1),'未知')/*class room name*/
                                else '未知'
                                end as 'LimitTypeName'
                from PK_SCHEDULE_LIMIT_PRIORITY_SLOTS_MIDDLE middle
                join PK_SCHEDULE_LIMIT_PRIORITY prior on middle.PK_SCHEDULE_LIMIT_PRIORITY_ID=prior.ID
                where prior.PLATFORM_SYS_TERM_ID=@termId";
            return SQLiteDBHelper.Instance.SelectList<PkScheduleLimitPrioritySlotsMiddle>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取绑定互排记录
        /// </summary>
        public static IEnumerable<PkScheduleLimitMutually> GetPkScheduleLimitMutually(string termId)
        {
            // One LIMIT_TYPE applies to both sides of the pair, so A and B ids are resolved
            // against the same table. For example, type 2 looks up both ids among users, giving
            // two teacher names.
            var sql = @"select 
                        mut.LIMIT_TYPE,
                        mut.LIMIT_TYPE_A_ID,
                        case mut.LIMIT_TYPE
                            when 1 then ifnull((select c.[NAME] from COURSE_PLAN_TEACHING_ADMIN_CLASS c where c.[ID]=mut.LIMIT_TYPE_A_ID limit 1),'未知')/*teach admin class name*/
                            when 2 then ifnull((select teacher.[NAME] from PLATFORM_SYS_USER teacher where teacher.[ID]=mut.LIMIT_TYPE_A_ID limit 1),'未知')/*teacher name*/
                            when 3 then ifnull((select course.COURSE_NAME from KC_COURSE course where course.[ID]=mut.LIMIT_TYPE_A_ID limit 1),'未知')/*course name*/
                            when 4 then ifnull((select room.[NAME] from PLATFORM_SYS_CLASS_ROOM room where room.[ID]=mut.LIMIT_TYPE_A_ID limit 1),'未知')/*class room name*/
                        else '未知'
                        end as 'LimitTypeAName',
                        mut.LIMIT_TYPE_B_ID,
                        case mut.LIMIT_TYPE
                            when 1 then ifnull((select c.[NAME] from COURSE_PLAN_TEACHING_ADMIN_CLASS c where c.[ID]=mut.LIMIT_TYPE_B_ID limit 1),'未知')/*teach admin class name*/
                            when 2 then ifnull((select teacher.[NAME] from PLATFORM_SYS_USER teacher where teacher.[ID]=mut.LIMIT_TYPE_B_ID limit 1),'未知')/*teacher name*/
                            when 3 then ifnull((select course.COURSE_NAME from KC_COURSE course where course.[ID]=mut.LIMIT_TYPE_B_ID limit 1),'未知')/*course name*/
                            when 4 then ifnull((select room.[NAME] from PLATFORM_SYS_CLASS_ROOM room where room.[ID]=mut.LIMIT_TYPE_B_ID limit 1),'未知')/*class room name*/
                        else '未知'
                        end as 'LimitTypeBName'
                        from PK_SCHEDULE_LIMIT_MUTUALLY mut
                        where mut.PLATFORM_SYS_TERM_ID=@termId";

            return SQLiteDBHelper.Instance.SelectList<PkScheduleLimitMutually>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取绑定负荷记录
        /// </summary>
        public static IEnumerable<PkScheduleLimitDistribute> GetPkScheduleLimitDistribute(string termId)
        {
            // One row per distribution (load) limit, with no slot join; the owner's name is
            // resolved with the same four-way LIMIT_TYPE lookup and '未知' fallback.
            var sql = @"select dis.LIMIT_TYPE,
                dis.LIMIT_TYPE_ID,
                dis.DISTRIBUTE_TYPE,
                dis.IS_EVERY_DAY,
                dis.IS_ALL_WEEKS,
                dis.EVERY_DAY_MAX_SLOTS,
                dis.CROSS_AREA_DAYS,
                dis.REASON,
                case dis.LIMIT_TYPE
                    when 1 then ifnull((select c.[NAME] from COURSE_PLAN_TEACHING_ADMIN_CLASS c where c.[ID]=dis.LIMIT_TYPE_ID limit 1),'未知')/*teach admin class name*/
                    when 2 then ifnull((select teacher.[NAME] from PLATFORM_SYS_USER teacher where teacher.[ID]=dis.LIMIT_TYPE_ID limit 1),'未知')/*teacher name*/
                    when 3 then ifnull((select course.COURSE_NAME from KC_COURSE course where course.[ID]=dis.LIMIT_TYPE_ID limit 1),'未知')/*course name*/
                    when 4 then ifnull((select room.[NAME] from PLATFORM_SYS_CLASS_ROOM room where room.[ID]=dis.LIMIT_TYPE_ID limit 1),'未知')/*class room name*/
                else '未知'
                end as 'LimitTypeName'
                from PK_SCHEDULE_LIMIT_DISTRIBUTE dis
                where dis.PLATFORM_SYS_TERM_ID=@termId";
            return SQLiteDBHelper.Instance.SelectList<PkScheduleLimitDistribute>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 学期的全部课程小节安排
        /// </summary>
        public static IEnumerable<PkSubsection> GetPkSubsectionCourse(string termId)
        {
            // Passing null selects the branch that returns the term's full PK_SUBSECTION rows
            // without any course filter.
            return GetPkSubsectionCourse(termId, null);
        }
        /// <summary>
        /// 获取课程小节安排
        /// </summary>
        public static IEnumerable<PkSubsection> GetPkSubsectionCourse(string termId, string[] lstCourseId)
        {
            string sql = null;
            // The two branches return different column sets: the unfiltered one selects every
            // subsection column, while the filtered one returns only course id and week
            // range/type, so other PkSubsection members stay unset in that case.
            if (lstCourseId == null)
            {
                sql = @"select *  from PK_SUBSECTION  where PLATFORM_SYS_TERM_ID=@termId";
            }
            else
            {
                // Builds the IN list as quoted literals, doubling embedded single quotes and
                // turning null ids into empty strings. For example, ["a", "o'b"] becomes
                // 'a','o''b'.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lstCourseId.Length; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(",");
                    }
                    sb.AppendFormat("'{0}'", (lstCourseId[i] ?? string.Empty).Replace("'", "''"));
                }
                // Both the subsection and its teaching class must belong to the term, and only
                // subsections with IS_SETTING_OVER=1 are included.
                sql = string.Format(@"select 
                    class.KC_COURSE_ID as 'CourseId',
                    sub.WEEK_BEGIN,
                    sub.WEEK_END,
                    sub.WEEK_TYPE
                    from PK_SUBSECTION sub
                    join PK_TEACH_CLASS class on sub.PK_TEACH_CLASS_ID=class.ID
                    where sub.PLATFORM_SYS_TERM_ID=@termId
                    and class.PLATFORM_SYS_TERM_ID=@termId
                    and sub.IS_SETTING_OVER=1
                    and class.KC_COURSE_ID in ({0})", sb.ToString());
            }
            // Only @termId is bound here; in the filtered branch the course ids are already
            // embedded in the SQL text.
            return SQLiteDBHelper.Instance.SelectList<PkSubsection>(sql, new[] { new SQLiteParameter("@termId", termId) });

        }
        /// <summary>
        /// 获取教学班数据
        /// </summary>
        public static Dictionary<string, PkTeachClass> GetPkTeachclass()
        {
            // Builds a lookup of the term's teaching classes keyed by their ID.
            Dictionary<string, PkTeachClass> pkteachclass = new Dictionary<string, PkTeachClass>();
            // The term comes from the global CommonConst.TermId rather than a parameter, so the
            // result follows whatever term that value currently holds.
            var termid = CommonConst.TermId;
            var sql = @"select * from pk_teach_class where PLATFORM_SYS_TERM_ID = @termId";
            var teachclasslist = SQLiteDBHelper.Instance.SelectList<PkTeachClass>(sql, new[] { new SQLiteParameter("@termId", termid) });
            if (teachclasslist != null)
            {
                foreach (var item in teachclasslist)
                {
                    // Null rows are skipped; because Dictionary.Add throws on a duplicate or null
                    // key, two rows with the same ID, or a null ID, end the call with an exception
                    // instead of overwriting.
                    if (item != null)
                    {
                        var key = item.ID;
                        pkteachclass.Add(key, item);
                    }
                }
            }
            return pkteachclass;
        }
        /// <summary>
        /// 获取班级分班数据
        /// </summary>
        public static IEnumerable<PkTeachingAdminClassMiddle> GetPkClassMiddle()
        {
            // No term filter: every admin-class split row in the table is returned.
            var sql = @"select * from pk_teaching_admin_class_middle";
            var classpkmiddlelist = SQLiteDBHelper.Instance.SelectList<PkTeachingAdminClassMiddle>(sql);
            return classpkmiddlelist;
        }
        /// <summary>
        /// 获取小组分班数据
        /// </summary>
        public static IEnumerable<PkTeachLittleGroup> GetLittliGroup()
        {
            // Reads every little-group row across all terms.
            var sql = @"select * from pk_teach_little_group";
            return SQLiteDBHelper.Instance.SelectList<PkTeachLittleGroup>(sql);
        }
        /// <summary>
        /// 清除已经上传的冲突数据
        /// </summary>
        public static void ClearUploadConflic(List<string> ids)
        {
            // Deletes the conflict records whose RESULT_ID matches any of the given ids.
            var sql = @"delete from PK_SERVER_CONFLICAT where RESULT_ID in ({0})";
            // Removes duplicate ids, maps null to an empty string and doubles single quotes before
            // quoting each one. For example, ["x", "x", "y"] becomes 'x','y'. A null list makes
            // Distinct throw ArgumentNullException before any SQL runs.
            var sb = string.Join(",", ids.Distinct().Select(id => string.Format("'{0}'", (id ?? string.Empty).Replace("'", "''"))));
            sql = string.Format(sql, sb);
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql);
        }

        public static IEnumerable<ConflictCourseInfo> SearchServerConfliCatByTermId(string termId)
        {
            // Starts from the server conflict rows and left-joins the client result and its
            // teaching class. The rc.ID!='' test is false for a NULL rc.ID, so a conflict with no
            // matching result row is excluded even though the join is a left join.
            var sql = @"
SELECT 
rc.IS_ADJUST AS IS_ADJUST, /* 课程类型【1：V8调课；X：其它】 */
  rc.ID as ScheduleResultId,/*记录Id*/
  rc.WEEK as Week,/*周*/
  rc.DAY as WeekDay,/*星期*/
  rc.TIME_TYPE as TimeType,/*上下午*/
  rc.KNOB as Section,/*节*/
  rc.PK_TEACH_CLASS_ID as TeachClassId,/*教学班Id*/
  rc.TEACHING_ADMIN_CLASS_ID_STR as AdminClassId,/*行政班ID*/
  rc.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds,/*辅讲教师ID*/
  rc.MAJOR_TEA_ID_STR as MajorTeacherIds,/*主讲教师ID*/
  rc.CLASS_ROOM_ID_STR as ClassRoomIds,/*教室ID*/
  tc.PK_GROUP_ID as GroupNo,/*组Id*/
  tc.KC_COURSE_ID as CourseId,/*课程Id*/
  sc.REASON as Reason,/*冲突原因*/
  sc.CONFLICT_ID as ConflictId,/*冲突Id*/
  sc.CONFLICT_TYPE as ConflictType/*冲突类型1、班级2、教师3、教室*/
FROM PK_SERVER_CONFLICAT sc
	left join pk_schedule_results_client rc  on sc.RESULT_ID=rc.ID
  	left join pk_teach_class tc on rc.PK_TEACH_CLASS_ID=tc.ID
where sc.TERMID=@termId and rc.ID!=''";
            // Column aliases map each selected field onto the ConflictCourseInfo member of the
            // same name.
            return SQLiteDBHelper.Instance.SelectList<ConflictCourseInfo>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }
        /// <summary>
        /// 获取适配过的教学活动列表
        /// </summary>
        public static List<NewPkTeachingActivity> GetAllTeachActivities()
        {
            List<NewPkTeachingActivity> lstResults = new List<NewPkTeachingActivity>();
            // No term filter: one row per activity/process pair across all terms, so an activity
            // appears once for each process row that references it.
            var sql = @"select 
a.ID as ID
,a.ACTIVITY_NAME
,a.ACTIVITY_ICO 
,a.IS_PK 
,a.IS_DEFAULT  
,b.ACTIVITY_WEEK
,b.TEACHING_ADMIN_CLASS_ID
,b.PLATFORM_SYS_TERM_ID
from PK_TEACHING_ACTIVITY a
join PK_TEACHING_PROCESS b on a.ID = b.PK_TEACHING_ACTIVITY_ID";
            // The text has no placeholders and no arguments are passed, so this call returns the
            // SQL unchanged.
            sql = string.Format(sql);
            lstResults = SQLiteDBHelper.Instance.SelectList<NewPkTeachingActivity>(sql);
            return lstResults;
        }
        /// <summary>
        /// 获取所有的走班组
        /// </summary>
        public static List<PkAppointElectiveGroup> GetElectiveGroup()
        {
            // Returns every elective group row for all terms.
            var sql = @"select * from pk_appoint_elective_group";
            return SQLiteDBHelper.Instance.SelectList<PkAppointElectiveGroup>(sql);
        }

        public static DataTable GetThisUserPKResult(string tId, string DomainIds, List<int> weeks)
        {
            // The short aliases (wk, dy, kb, and so on) become the DataTable column names, so
            // callers must read the data by those aliases. Rows with an empty subsection id are
            // excluded, and so are NULL ones, because != yields NULL against NULL.
            var sql = @"
select c.ID as id
,c.WEEK as wk
,c.DAY as dy
,c.KNOB as kb
,c.TIME_TYPE as ty
,c.PK_SUBSECTION_ID as sb
,c.PK_TEACH_CLASS_ID as tc
,c.PK_TEACH_LITTLE_GROUP_ID as lg
,c.TEACHING_ADMIN_CLASS_ID_STR as og
,c.MAJOR_TEA_ID_STR as mt
,c.TEACH_GROUP_NAME as gn
,c.ADJUVANT_TEA_ID_STR as at
,c.TEACH_LITTLE_GROUP_NAME as ln
,c.CLASS_ROOM_ID_STR as rm
,c.PLATFORM_SYS_ORG_NO as ar
,c.IS_ADJUST as IS_ADJUST /* 课程类型【1：V8调课；X：其它】 */
from pk_schedule_results_client c 
WHERE c.PLATFORM_SYS_TERM_ID=@termId 
AND c.PK_TEACH_CLASS_ID IN ({0}) 
AND c.PK_SUBSECTION_ID !=''
AND c.WEEK IN ({1})";
            // Accepts a comma-separated id string in quoted or unquoted form: each piece is
            // trimmed of spaces and surrounding single quotes, doubled quotes are restored, and
            // empty pieces are dropped. For example, "'a', 'b''c',," yields ["a", "b'c"].
            var domainIdList = (DomainIds ?? string.Empty).Split(',')
                .Select(id => id.Trim().Trim('\'').Replace("''", "'"))
                .Where(id => id.Length > 0)
                .ToList();
            var parameters = new List<SQLiteParameter> { new SQLiteParameter("@termId", tId) };
            var names = new List<string>();
            // Each id becomes its own numbered parameter, so the IN list reads
            // @domainId0,@domainId1 and the values never enter the SQL text.
            for (int i = 0; i < domainIdList.Count; i++)
            {
                var name = "@domainId" + i;
                names.Add(name);
                parameters.Add(new SQLiteParameter(name, domainIdList[i]));
            }
            // The weeks are ints joined straight into the text, so [1, 3] becomes "1,3". A null
            // weeks list makes string.Join throw ArgumentNullException.
            sql = string.Format(sql
                , string.Join(",", names)
                , string.Join(",", weeks));
            // Returns the raw DataTable instead of mapped models, with the term bound together
            // with all the domain id parameters.
            return SQLiteDBHelper.Instance.ExecuteDataTable(sql, parameters.ToArray());
        }
    }
}
