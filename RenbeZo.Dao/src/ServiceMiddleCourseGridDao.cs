/*
 * Builds filtered reads of the schedule result rows for the main course grid, and runs the room
 * and teacher edits and the change-log deletes behind it, all through the one SQLiteDBHelper in
 * db1. The CourseInfo reads go through Query, which appends a where fragment to the term's base
 * result SQL. The fragments are assembled from Lattic, AnyWeek, In and Domain, and each helper
 * adds its parameters to one shared list per call. A null domain drops the teaching-class filter,
 * and week int.MaxValue drops the week filter. Lookups for admin classes, teachers, rooms, courses
 * and groups return DataTables directly.
 */
using CommonHelper;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Dao
{
    /// <summary>
    /// Reads the lessons of PK_SCHEDULE_RESULTS_CLIENT for the main grid (by term, week, slot or
    /// teaching class) and the lookups beside it; keeps the upload change log.
    /// </summary>
    public class ServiceMiddleCourseGridDao
    {
        private const string Lattic = " and sched.DAY=@day and sched.TIME_TYPE=@timeType and sched.KNOB=@knob";
        /// <summary>
        /// @week int.MaxValue: every week.
        /// </summary>
        private const string AnyWeek = " and (@week=2147483647 or sched.WEEK=@week)";
        private SQLiteDBHelper db1;

        public ServiceMiddleCourseGridDao()
        {
            // If SQLiteDBHelper.Instance throws, the exception is dropped and the object is
            // created with db1 left null.
            try
            {
                db1 = SQLiteDBHelper.Instance;
            }
            catch
            {
            }
        }

        public ServiceMiddleCourseGridDao(SQLiteDBHelper db)
        {
            db1 = db;
        }

        private static SQLiteParameter P(string name, object value)
        {
            return new SQLiteParameter(name, value);
        }

        /// <summary>
        /// " and column in (@name0,@name1,…)", each value added to ps as a parameter.
        /// </summary>
        private static string In<T>(string column, IEnumerable<T> values, string name, List<SQLiteParameter> ps)
        {
            // ToList runs the Select at once, so the parameters are in ps before the SQL is used;
            // a deferred Select would add none. Example: values {3,5} with name "@w" give
            // "@w0,@w1" and add @w0=3 and @w1=5.
            var names = values.Select((v, i) => { ps.Add(P(name + i, v)); return name + i; }).ToList();
            return " and " + column + " in (" + string.Join(",", names) + ")";
        }

        private static string Domain(IEnumerable<string> teachClassIds, List<SQLiteParameter> ps)
        {
            // A null list means no teaching-class filter. A non-null list, even an empty one,
            // becomes an in list with @tc names, which stay distinct from the @w and @o prefixes
            // used beside it.
            return teachClassIds == null ? "" : In("sched.PK_TEACH_CLASS_ID", teachClassIds, "@tc", ps);
        }

        private List<CourseInfo> Query(string termId, string where, params SQLiteParameter[] ps)
        {
            // Every where fragment passed here is either empty or starts with " and", and is
            // appended directly after the term's base SQL.
            return db1.SelectModelSetter<CourseInfo>(DBSQLHelper.GetResultBaseSQL(termId) + where, ps);
        }

        public static string ConcatList(List<string> list)
        {
            return DataHelper.ConcatListData(list);
        }

        public List<CourseInfo> QueryMainGridKnobsTerm(string termId, string[] adminDomain = null)
        {
            var ps = new List<SQLiteParameter>();
            return Query(termId, Domain(adminDomain, ps), ps.ToArray());
        }

        public List<CourseInfo> QueryMainGridKnobsOneWeek(string termId, int[] weeks, string[] adminDomain)
        {
            var ps = new List<SQLiteParameter>();
            return Query(termId, In("sched.WEEK", weeks, "@w", ps) + Domain(adminDomain, ps), ps.ToArray());
        }

        public List<CourseInfo> QueryResultOneWeek(string termId, int week, string[] adminDomain = null, bool isNew = true)
        {
            var ps = new List<SQLiteParameter> { P("@week", week) };
            return Query(termId, " and sched.WEEK=@week" + Domain(adminDomain, ps), ps.ToArray());
        }

        public List<CourseInfo> QueryResultOneWeekByLattic(string termId, int day, int timeType, int knob, int week)
        {
            // With week int.MaxValue the AnyWeek test is true for every row, so all weeks of the
            // slot come back.
            return Query(termId, Lattic + AnyWeek, P("@day", day), P("@timeType", timeType), P("@knob", knob), P("@week", week));
        }

        /// <summary>
        /// Every week of the slot; callers pick the weeks.
        /// </summary>
        public List<CourseInfo> QueryResultTermByLattic(string termId, int day, int timeType, int knob, bool isAutoCopy)
        {
            // Forwards with a null domain, so lessons of every teaching class in the slot are
            // returned.
            return QueryResultTermByLattic(termId, day, timeType, knob, (string[])null);
        }

        public List<CourseInfo> QueryResultTermByLattic(string termId, int day, int timeType, int knob, string[] adminDomain)
        {
            var ps = new List<SQLiteParameter> { P("@day", day), P("@timeType", timeType), P("@knob", knob) };
            return Query(termId, Lattic + Domain(adminDomain, ps), ps.ToArray());
        }

        /// <summary>
        /// Slot i is (days[i], timeTypes[i], knobs[i]); weeks from week on when isAutoCopy, else that week only.
        /// </summary>
        public List<CourseInfo> QueryResultTermByMultiLattic(string termId, List<int> days, List<int> timeTypes, List<int> knobs, bool isAutoCopy, int week)
        {
            var ps = new List<SQLiteParameter> { P("@week", week) };
            var slots = new List<string>();
            for (int i = 0; i < days.Count; i++)
            {
                // Each slot becomes its own numbered group, and the groups are ORed together. For
                // example, days {1,2}, timeTypes {1,1} and knobs {3,4} give (DAY=@d0 … KNOB=@k0)
                // or (DAY=@d1 … KNOB=@k1). timeTypes and knobs need at least days.Count entries.
                slots.Add(string.Format("(sched.DAY=@d{0} and sched.TIME_TYPE=@t{0} and sched.KNOB=@k{0})", i));
                ps.Add(P("@d" + i, days[i]));
                ps.Add(P("@t" + i, timeTypes[i]));
                ps.Add(P("@k" + i, knobs[i]));
            }
            // isAutoCopy widens the week test to this week and every later one; the slot group
            // applies either way.
            return Query(termId, (isAutoCopy ? " and sched.WEEK>=@week" : " and sched.WEEK=@week") + " and (" + string.Join(" or ", slots) + ")", ps.ToArray());
        }

        public List<CourseInfo> QueryMainGridKnobsByResourceMoreThanWeek(string termId, LatticResource resource, LatticPositionInfo lattic, int week)
        {
            // The resource fragment follows 1=2, so the group matches only through conditions that
            // fragment adds; if it adds none, no lessons return.
            return Query(termId, " and sched.WEEK>=@week and" + lattic.ToSQLString() + " and (1=2" + resource.ToSQLString() + ")", P("@week", week));
        }

        /// <summary>
        /// week int.MaxValue, day/timeType/knob 0: no filter on it.
        /// </summary>
        public List<CourseInfo> QueryResultByTeachClass(string termId, IEnumerable<string> teachClassIds, int week, int day, int timeType, int knob)
        {
            var ps = new List<SQLiteParameter> { P("@week", week), P("@day", day), P("@timeType", timeType), P("@knob", knob) };
            // Example: week int.MaxValue, day 2, timeType 0 and knob 0 return every lesson of the
            // given classes on day 2, in any week and at any time.
            return Query(termId, Domain(teachClassIds, ps) + AnyWeek + " and (@day=0 or sched.DAY=@day) and (@timeType=0 or sched.TIME_TYPE=@timeType) and (@knob=0 or sched.KNOB=@knob)",
                ps.ToArray());
        }

        /// <summary>
        /// Lessons on odd/even (week type 4) subsections, earliest week first.
        /// </summary>
        public List<CourseInfo> QueryTermMainChosentypeNew(string termId)
        {
            return Query(termId, " and ps.WEEK_TYPE=4 order by sched.WEEK");
        }

        public List<CourseInfo> GetChooseResult()
        {
            // Uses the current term from CommonConst with no filter, so it returns every lesson of
            // that term.
            return Query(CommonConst.TermId, "");
        }

        /// <summary>
        /// Lessons of the objects in the weeks, plus lessons of the same group in the same slot.
        /// </summary>
        public DataTable QueryMainGridAssociateKnobs(string termId, int[] weeks, TreeItemType itemType, string[] objectIds)
        {
            // The id lists are wrapped in commas, so only a whole id matches.
            string col = itemType == TreeItemType.Teacher ? "','||IFNULL({0}.MAJOR_TEA_ID_STR,'')||','||IFNULL({0}.ADJUVANT_TEA_ID_STR,'')||','"
                : itemType == TreeItemType.ClassRoom ? "','||{0}.CLASS_ROOM_ID_STR||','" : "','||{0}.TEACHING_ADMIN_CLASS_ID_STR||','";
            // Each id gets one like test, and the tests are ORed together; {0} in col is left for
            // the table alias, which is filled in below. For teachers, IFNULL stops a null list
            // from making the whole text null. Any item type other than Teacher or ClassRoom
            // matches the admin class list.
            string match = "(" + string.Join(" or ", objectIds.Select((id, i) => col + " like @o" + i)) + ")";
            // The pattern for id B2 is "%,B2,%", which matches ",A1,B2," but not ",B23,". ps
            // starts with these @o parameters, and In then adds the @w ones to the same list.
            var ps = objectIds.Select((id, i) => P("@o" + i, "%," + id + ",%")).ToList();
            // The match is used twice: once for the row itself (alias sched), and once inside
            // exists for another result row o of the same group at the same term, week, day, knob
            // and time type. The same @o parameters serve both.
            string sql = DBSQLHelper.GetResultBaseSQL(termId) + In("sched.WEEK", weeks, "@w", ps) + " and (" + string.Format(match, "sched")
                + @" or exists (select 1 from PK_SCHEDULE_RESULTS_CLIENT o join PK_TEACH_CLASS otc on otc.ID=o.PK_TEACH_CLASS_ID
where otc.PK_GROUP_ID=tc.PK_GROUP_ID and o.PLATFORM_SYS_TERM_ID=sched.PLATFORM_SYS_TERM_ID and o.WEEK=sched.WEEK
and o.DAY=sched.DAY and o.KNOB=sched.KNOB and o.TIME_TYPE=sched.TIME_TYPE and " + string.Format(match, "o") + "))";
            return db1.ExecuteDataTable(sql, ps.ToArray());
        }

        public DataTable QueryMainResultsByTerm(string termId)
        {
            return db1.ExecuteDataTable("select * from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID=@termId", new[] { P("@termId", termId) });
        }

        public void QueryInitInfos(string termId, out DataTable dtAdmin, out DataTable dtTeacher, out DataTable dtClassRoom, out List<PkTeachClass> classInfos)
        {
            dtAdmin = db1.ExecuteDataTable("select ID, NAME as Name from COURSE_PLAN_TEACHING_ADMIN_CLASS");
            // distinct only collapses identical rows, so a user assigned to orgs of different
            // dimensions appears once per dimension. A user without an assignment gets a null
            // dimension.
            dtTeacher = db1.ExecuteDataTable(@"select distinct u.ID, u.NAME as Name, u.IS_DEL, o.PLATFORM_SYS_DIMENSION_ID
from PLATFORM_SYS_USER u
left join PLATFORM_SYS_ORG_ASSIGN a on a.PLATFORM_SYS_USER_ID=u.ID
left join PLATFORM_SYS_ORG o on o.ORG_NO=a.PLATFORM_SYS_ORG_NO");
            // A null IS_DEL reads as 0. The dictionary join is limited to CLASS_ROOM_TYPE, so a
            // room type code only matches entries of that type.
            dtClassRoom = db1.ExecuteDataTable(@"select r.ID as KeyId, IFNULL(r.IS_DEL,0) as IsDel, r.NAME as Name,
r.PLATFORM_SYS_BUILDING_ID as BuildingId, b.NAME as BuildingName, r.TYPE as RoomTypeId, dic.DICT_NAME as RoomTypeName,
b.PLATFORM_SYS_ORG_ORG_NO as OrgNo, org.NAME as OrgName
from PLATFORM_SYS_CLASS_ROOM r
left join PLATFORM_SYS_BUILDING b on b.ID=r.PLATFORM_SYS_BUILDING_ID
left join PLATFORM_COMMON_DICTIONARY dic on dic.DICT_CODE=r.TYPE and dic.DICT_TYPE_KEY='CLASS_ROOM_TYPE'
left join PLATFORM_SYS_ORG org on org.ORG_NO=b.PLATFORM_SYS_ORG_ORG_NO");
            classInfos = ScheduleResultDao.QueryTeachClass().ToList();
        }

        /// <summary>
        /// One row per teaching class with its course.
        /// </summary>
        public DataTable GetCourses()
        {
            // A null ELECTIVE_TYPE becomes 4 and falls to the ELSE label; a null TERM_NUMBER
            // becomes 1 and a null IS_DEL becomes 0. The left join keeps classes without a course
            // row, with null course fields.
            return db1.ExecuteDataTable(@"select c.ID as AcID, IFNULL(c.ELECTIVE_TYPE,4) as ElectiveType,
CASE c.ELECTIVE_TYPE WHEN 1 THEN '必修课' WHEN 2 THEN '指定选修课' WHEN 3 THEN '任意选修课' ELSE '未知课程性质' END as ElectiveName,
c.TEACH_TYPE as TeachType, CASE c.TEACH_TYPE WHEN 1 THEN '理论' WHEN 2 THEN '实操' WHEN 3 THEN '理实一体' ELSE '' END as TeachName,
k.COURSE_NAME as CourseName, c.KC_COURSE_ID as CourseId, k.COURSE_NO as courseNo,
IFNULL(k.TERM_NUMBER,1) as termNumber, IFNULL(k.IS_DEL,0) as IsDel
from PK_TEACH_CLASS c left join KC_COURSE k on k.ID=c.KC_COURSE_ID");
        }

        public DataTable QueryTeachGroupRows()
        {
            return db1.ExecuteDataTable("select ID as Id, GROUP_NAME as GroupName, PK_TEACH_GROUP_ID from PK_TEACH_LITTLE_GROUP");
        }

        public IEnumerable<PkTeachClass> QueryTeachclassBy(string teachClassId)
        {
            return ScheduleResultDao.QueryTeachClass(teachClassId);
        }

        /// <summary>
        /// The nearest org at or above orgNo that holds buildings: the school (campus) whose rooms the org uses.
        /// </summary>
        public PlatformSysOrg GetSchoolOrgBy(string orgNo)
        {
            // Walks up PARENT_NO from orgNo, starting at depth 0, and the first org by depth that
            // owns a building wins. For example, a department at depth 0 without buildings, under
            // a campus with buildings at depth 1, yields the campus.
            string sql = @"with recursive up(no, parent, depth) as (
select ORG_NO, PARENT_NO, 0 from PLATFORM_SYS_ORG where ORG_NO=@orgNo
union all select o.ORG_NO, o.PARENT_NO, up.depth + 1 from PLATFORM_SYS_ORG o join up on o.ORG_NO = up.parent)
select o.* from up join PLATFORM_SYS_ORG o on o.ORG_NO = up.no
where exists (select 1 from PLATFORM_SYS_BUILDING b where b.PLATFORM_SYS_ORG_ORG_NO = up.no) order by up.depth limit 1";
            // When orgNo is unknown or no org on the path has a building, there is no row and
            // FirstOrDefault gives the default value.
            return db1.SelectList<PlatformSysOrg>(sql, new[] { P("@orgNo", orgNo) }).FirstOrDefault();
        }

        /// <summary>
        /// Writes each lesson's ClassRoomIds to all its result rows.
        /// </summary>
        public void ChangeClassRomm(List<CourseInfo> courses)
        {
            string sql = "update PK_SCHEDULE_RESULTS_CLIENT set CLASS_ROOM_ID_STR=@room, Update_Time=@time where ID=@id";
            foreach (var c in courses)
            {
                foreach (var id in c.AllScheduleResultId)
                {
                    // One update per result id, each reading CommonConst.StrTimeNow when it runs.
                    db1.ExecuteNonQuery(sql, new[] { P("@room", c.ClassRoomIds), P("@time", CommonConst.StrTimeNow), P("@id", id) });
                }
            }
        }

        /// <summary>
        /// Sets the rooms and the major teachers of the lessons.
        /// </summary>
        public void ChangeClassRoomAndTeacher(List<CourseInfo> courses)
        {
            string sql = "update PK_SCHEDULE_RESULTS_CLIENT set CLASS_ROOM_ID_STR=@room, MAJOR_TEA_ID_STR=@teacher, Update_Time=@time where ID=@id";
            foreach (var c in courses)
            {
                foreach (var id in c.AllScheduleResultId)
                {
                    // Only the major teacher list is replaced; the adjuvant list keeps its stored
                    // value.
                    db1.ExecuteNonQuery(sql, new[] { P("@room", c.ClassRoomIds), P("@teacher", c.MajorTeacherIds), P("@time", CommonConst.StrTimeNow), P("@id", id) });
                }
            }
        }

        public List<ScheduleResult> SearchResultByDateTime(string dateTime)
        {
            return GlobalModule.SearchResultByDateTime(dateTime);
        }

        /// <summary>
        /// Removes uploaded change-log entries.
        /// </summary>
        public void RemovePkRecord(List<string> recordIds)
        {
            var ps = recordIds.Select((id, i) => P("@id" + i, id)).ToArray();
            // Each id is bound as @id0, @id1, …, and those names form the in list.
            db1.ExecuteNonQuery("delete from PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD where ID in (" + string.Join(",", ps.Select(p => p.ParameterName)) + ")", ps);
        }

        public void ClearPkRecord()
        {
            db1.ExecuteNonQuery("delete from PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD");
        }

        /// <summary>
        /// Whether change-log entries wait for upload (of the term, or of any term when null).
        /// </summary>
        public bool QueryOperateHasRecord(string termId = null)
        {
            // A null termId makes "@termId is null" true, so every row counts; otherwise only that
            // term's rows are counted.
            object n = db1.ExecuteScalar("select count(1) from PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD where @termId is null or PLATFORM_SYS_TERM_ID=@termId", new[] { P("@termId", termId) });
            return System.Convert.ToInt32(n) > 0;
        }
    }
}
