/*
 * Reads, deletes and logs rows of the PK_SCHEDULE_RESULTS_CLIENT schedule table in a SQLite
 * database, and loads related data: classrooms, teaching classes, subsections, admin classes,
 * limit bans and course lists. Instance methods run their queries through the db1 helper. Static
 * methods go straight to SQLiteDBHelper.Instance, and several of them read session values from
 * CommonConst, such as the current term, user and dummy-data flag. A non-sync DeleteSchedule
 * creates its own instance and calls CommitScheduleOperate, so each deletion writes one row per id
 * to PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD. GetSameGroupArrangesByDimensionId works only in
 * memory on CourseInfo lists loaded by methods such as GetScheduleResultByBatchLock.
 */
using CommonHelper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using RenbeZo.Dao.DBModels; /*数据库表结构*/
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.View;
namespace RenbeZo.Dao
{
    public class ScheduleResultDao
    {
        /// <summary>
        /// Database helper used by the instance methods: GetScheduleResultByAdminClass,
        /// GetScheduleResultByTeachers and CommitScheduleOperate. The static methods ignore it and
        /// use SQLiteDBHelper.Instance.
        /// </summary>
        private SQLiteDBHelper db1;

        /// <summary>
        /// Takes the shared SQLiteDBHelper.Instance. If getting it throws, the exception is
        /// swallowed and db1 stays null.
        /// </summary>
        public ScheduleResultDao()
        {
            if (db1 == null)
            {
                try
                {
                    db1 = SQLiteDBHelper.Instance;
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Uses the caller's helper as is, so tests or other code can run the instance methods
        /// against a different database. A call with no arguments picks the parameterless
        /// constructor instead of this one.
        /// </summary>
        public ScheduleResultDao(SQLiteDBHelper otherDb=null)
        {
            db1 = otherDb;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal, for example O'Neil
        /// becomes O''Neil. Null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Matches whole ids in a comma-separated list by wrapping both sides in commas. For
        /// example, with idStr "12,3", the search ",12,3," for ",2," fails and the search for ",3,"
        /// succeeds.
        /// </summary>
        private static bool ContainsId(string idStr, string id)
        {
            return ("," + idStr + ",").Contains("," + id + ",");
        }

        //指定班级搜索课程
        public IEnumerable<ScheduleResult> GetScheduleResultByAdminClass(string tearmid, int week, string adminclass)
        {
            // Returns null, not an empty sequence, when no admin class ids come out of the input.
            var list = DataHelper.SpliteData(adminclass);
            if (list.Count < 1)
                return null;
            StringBuilder strSql = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@termId", tearmid));
            // The TeacherName column joins the names of the major teachers and of the adjuvant
            // teachers with one comma, and leaves out the user with ID '1'. GroupNo is found by
            // going from the subsection to its teaching class to PK_GROUP_ID. The {0} placeholder
            // takes the integer week, and the term is bound as a parameter.
            string sql = @"SELECT
	c.id as id,
c.WEEK as week,
c.DAY as day,
c.KNOB as knob,
c.TIME_TYPE as timeType,
c.PLATFORM_SYS_TERM_ID as termId,
c.PK_SUBSECTION_ID as subsectionId,
c.PK_TEACH_CLASS_ID as teachclassId,
c.PK_TEACH_LITTLE_GROUP_ID as littleGroupId,
c.IS_ADJUST AS IS_ADJUST,/* 16.12.10添加课程类型【1：V8调课；其它】 */
c.TEACHING_ADMIN_CLASS_ID_STR as adminClassIdStr,/*教学行政班ID组成的字符串*/
c.MAJOR_TEA_ID_STR as majorTeaIdStr,/*主讲教师ID组成的字符串*/
c.ADJUVANT_TEA_ID_STR as adjuvantTeaIdStr,
(select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ',' || c.MAJOR_TEA_ID_STR || ',' like '%,'|| u.ID ||',%' and u.ID<>'1') || ',' || (select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ',' || c.ADJUVANT_TEA_ID_STR || ',' like '%,'|| u.ID ||',%' and u.ID<>'1') as TeacherName
,c.CLASS_ROOM_ID_STR as classRoomIdStr,
c.LOCK_TYPE as lockType,
c.IS_AUTO as isAuto,/*是否自动排课:0手动,1自动*/
c.PLATFORM_SYS_USER_ID as userId /*排课人ID*/
,c.PLATFORM_SYS_ORG_NO as orgNo /*所属校区*/
,(select tc.PK_GROUP_ID from pk_teach_class tc where tc.ID = (select PK_TEACH_CLASS_ID from pk_subsection ps where ps.id = c.PK_SUBSECTION_ID) limit 1) as GroupNo  /*所属分组编号*/
FROM
	pk_schedule_results_client c
WHERE
	c.WEEK={0} AND c.PLATFORM_SYS_TERM_ID = @termId";
            // The opening parenthesis groups all the OR clauses, so the week and term conditions
            // apply to every class match.
            strSql.Append(string.Format(sql, week)).Append(" and (");
            string tmp = "%{0}%";
            if (list != null)
            {
                StringBuilder sb = new StringBuilder();
                int index = 0;

                // Each class id gets its own parameter, @adminClass0, @adminClass1 and so on, with
                // the value "%,id,%". The column is also wrapped in commas, so only whole ids
                // match. For example, ["A","B"] gives "(',' || col || ',' LIKE @adminClass0 or ','
                // || col || ',' LIKE @adminClass1 )".
                foreach (var cla in list)
                {
                    string paramName = "@adminClass" + index++;
                    sb.Append("or ',' || c.TEACHING_ADMIN_CLASS_ID_STR || ',' LIKE ").Append(paramName).Append(" ");
                    parameters.Add(new SQLiteParameter(paramName, string.Format(tmp, "," + cla + ",")));
                }
                // Removes the "or" in front of the first clause so the group starts with a
                // condition.
                if (sb.Length > 2)
                {
                    sb.Remove(0, 2);
                }
                strSql.Append(sb.ToString());
            }
            // Closes the group opened after the WHERE conditions.
            strSql.Append(")");
            var result = db1.SelectList<ScheduleResult>(strSql.ToString(), parameters.ToArray());
            return result;

        }

        //指定教干搜索课程
        public IEnumerable<ScheduleResult> GetScheduleResultByTeachers(string tearmid, int week, string teachers)
        {
            // Same shape as the admin-class search, but each teacher id is tested against both the
            // major and the adjuvant teacher columns. Returns null when the input gives no ids.
            var list = DataHelper.SpliteData(teachers);
            if (list.Count < 1)
                return null;
            StringBuilder strSql = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            parameters.Add(new SQLiteParameter("@termId", tearmid));
            string sql = @"SELECT
	c.id as id,
c.WEEK as week,
c.DAY as day,
c.KNOB as knob,
c.TIME_TYPE as timeType,
c.PLATFORM_SYS_TERM_ID as termId,
c.PK_SUBSECTION_ID as subsectionId,
c.PK_TEACH_CLASS_ID as teachclassId,
c.PK_TEACH_LITTLE_GROUP_ID as littleGroupId,
c.IS_ADJUST AS IS_ADJUST,/* 16.12.10添加课程类型【1：V8调课；其它】 */
c.TEACHING_ADMIN_CLASS_ID_STR as adminClassIdStr,/*教学行政班ID组成的字符串*/
c.MAJOR_TEA_ID_STR as majorTeaIdStr,/*主讲教师ID组成的字符串*/
c.ADJUVANT_TEA_ID_STR as adjuvantTeaIdStr,
c.CLASS_ROOM_ID_STR as classRoomIdStr,
c.LOCK_TYPE as lockType,
c.IS_AUTO as isAuto,/*是否自动排课:0手动,1自动*/
c.PLATFORM_SYS_USER_ID as userId /*排课人ID*/
,c.PLATFORM_SYS_ORG_NO as orgNo /*所属校区*/
,(select tc.PK_GROUP_ID from pk_teach_class tc where tc.ID = (select PK_TEACH_CLASS_ID from pk_subsection ps where ps.id = c.PK_SUBSECTION_ID) limit 1) as GroupNo  /*所属分组编号*/
FROM
	pk_schedule_results_client c
WHERE
	c.WEEK={0}  AND c.PLATFORM_SYS_TERM_ID = @termId";
            strSql.Append(string.Format(sql, week)).Append(" and (");
            string tmp = "%{0}%";
            if (list != null)
            {
                StringBuilder sb = new StringBuilder();
                int index = 0;

                // Each teacher adds two OR clauses, and both use the same parameter, whose value
                // is the id wrapped in % wildcards. The column is not wrapped in commas here.
                foreach (var tea in list)
                {
                    string paramName = "@teacher" + index++;
                    sb.Append("or c.MAJOR_TEA_ID_STR LIKE ").Append(paramName).Append(" ");
                    sb.Append("or c.ADJUVANT_TEA_ID_STR LIKE ").Append(paramName).Append(" ");
                    parameters.Add(new SQLiteParameter(paramName, string.Format(tmp, tea)));
                }
                sb.Remove(0, 2);
                strSql.Append(sb.ToString());
            }
            strSql.Append(")");
            var result = db1.SelectList<ScheduleResult>(strSql.ToString(), parameters.ToArray());
            return result;

        }

        /// <summary>
        /// Loads every schedule row of one term into PkScheduleResultsClient objects. IS_ADJUST is
        /// given the alias IsAdjust so that it maps to that property.
        /// </summary>
        public static IEnumerable<PkScheduleResultsClient> SearchScheduleInfo(string termId)
        {
            string sql = @"select pk.ID,
   pk.WEEK,
DAY,
    KNOB,
    TIME_TYPE,
    PLATFORM_SYS_TERM_ID,
    PK_SUBSECTION_ID,
    PK_TEACH_CLASS_ID,
    PK_TEACH_LITTLE_GROUP_ID,
    TEACH_GROUP_NAME,           
    TEACHING_ADMIN_CLASS_ID_STR ,
    MAJOR_TEA_ID_STR,
    ADJUVANT_TEA_ID_STR,
    CLASS_ROOM_ID_STR,
    PLATFORM_SYS_ORG_NO,
    LOCK_TYPE,                   
    IS_AUTO,             
    IS_ADJUST as IsAdjust, /* ，课程类型【1：V8调课；X：其它】 */
    PLATFORM_SYS_USER_ID
    from PK_SCHEDULE_RESULTS_CLIENT pk where PLATFORM_SYS_TERM_ID=@termId";
            return SQLiteDBHelper.Instance.SelectList<PkScheduleResultsClient>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }

        #region 课程

        /// <summary>
        /// 删除课程
        /// </summary>
        /// <param name="deleIds"></param>
        public static bool DeleteSchedule(List<string> deleIds,bool isSync=false)
        {
            // The result stays true unless a sync call deletes nothing. An empty or null id list
            // returns false at once.
            bool result = true;
            if (deleIds == null || !deleIds.Any())
                return false;
            // Joining the ids and splitting them again flattens elements that are themselves
            // comma-separated and drops empty entries. For example, ["a,b","","c"] becomes
            // ["a","b","c"] and is rendered as 'a','b','c' for the IN list.
            var idsString = string.Join(",", deleIds);
            var idsArr = idsString.Split(',');
            deleIds = idsArr.Where(n => !string.IsNullOrEmpty(n)).ToList();
            idsString = string.Join(",", deleIds.Select(n => "'" + EscapeSql(n) + "'"));
            string sql = @"delete from PK_SCHEDULE_RESULTS_CLIENT where id in ({0})";
            sql = string.Format(sql, idsString);
            // The delete runs before any operation record is written. The record step uses the
            // flattened ids.
            int ress = SQLiteDBHelper.Instance.ExecuteNonQuery(sql);
            // A user-driven delete (isSync false) logs a DELETE record for each id and returns
            // true whatever the number of affected rows. In dummy-data mode it returns true
            // without logging. A sync delete skips logging and returns false only when no row was
            // removed.
            if (!isSync)
            {
                if (CommonConst.IsDummyData)
                    return true;
                ScheduleResultDao dao = new ScheduleResultDao();
                dao.CommitScheduleOperate(deleIds, ScheduleResultOperateType.DELETE);//添加操作记录
            }
            else if (isSync && ress < 1)
                result = false;
            return result;
        }

        /// <summary>
        /// 清除某些固定的课程
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static string ClearCourseByInfo(IEnumerable<string> ids)
        {
            // Only builds the delete statement and does not run it. Such statements are meant to
            // be collected and passed to CommitClearSQL.
            string sql = @"delete from PK_SCHEDULE_RESULTS_CLIENT Where ID in ({0})";
            return string.Format(sql, DataHelper.ConcatListSQLData(ids));
        }

        public static bool CommitClearSQL(List<string> lstSql)
        {
            // Runs a list of prepared statements in one batch call, such as those returned by
            // ClearCourseByInfo, and returns the helper's success flag.
            return SQLiteDBHelper.Instance.BatchExcuteSql(lstSql);
        }

        public static void ClearSchedule()
        {
            // Deletes every schedule row of the current session term, CommonConst.TermId.
            string sql = "delete from PK_SCHEDULE_RESULTS_CLIENT Where PLATFORM_SYS_TERM_ID=@termId";
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql, new[] { new SQLiteParameter("@termId", CommonConst.TermId) }); 
        }


        /// <summary>
        /// 清除与选择的学期不一致的课程，防止旧数据历史数据残留
        /// </summary>
        /// <param name="teamids"></param>
        /// <returns>负责清除的课程数</returns>
        public static int ClearScheduleResultNotInTeamids(params string[] teamids)
        {
            // The kept terms are put into the NOT IN list by DataHelper.ConcatListSQLData. The
            // method returns the number of rows deleted, as reported by ExecuteNonQuery.
            string sql = "delete from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID not in ({0})";
            var teamStr = DataHelper.ConcatListSQLData(teamids);
            sql = string.Format(sql, teamStr);
            var res = SQLiteDBHelper.Instance.ExecuteNonQuery(sql);
            return res;
        }

        #endregion

        #region 操作记录

        /// <summary>
        /// 获取课程操作记录
        /// </summary>
        /// <param name="resultId">课程Id</param>
        /// <param name="operateType">操作类型</param>
        /// <returns></returns>
        private string GetScheduleOperateRecords(string resultId, int operateType)
        {
            string sql = "";

            // The statement is built as text, not with parameters, so that callers can batch it
            // with other SQL strings. Every string value is escaped first. The operate type is an
            // integer and is left unquoted.
            string tmp = @"insert INTO PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD
(ID,
PK_SCHEDULE_RESULTS_CLIENT_ID, 
OPERATE_TYPE, 
CREATE_TIME,PLATFORM_SYS_USER_ID,
PLATFORM_SYS_TERM_ID)
VALUES
('{0}',
'{1}',
{2},
'{3}',
'{4}',
'{5}')";
            string id, creattime;
            // Each record gets a new GUID as its ID. The creation time, user and term come from
            // the current CommonConst session values.
            id = Guid.NewGuid().ToString();
            creattime = CommonConst.StrTimeNowAll;

            sql = string.Format(tmp, id, EscapeSql(resultId), operateType, EscapeSql(creattime), EscapeSql(CommonConst.UserId), EscapeSql(CommonConst.TermId));
            return sql;
        }

        /// <summary>
        /// 提交操作记录
        /// </summary>
        /// <param name="listIds">课程Id数组</param>
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        public bool CommitScheduleOperate(List<string> listIds, ScheduleResultOperateType type)
        {
            // In dummy-data mode, and for a null or empty id list, it returns true without
            // touching the database.
            if (CommonConst.IsDummyData)
                return true;

            if (listIds == null || !listIds.Any())
                return true;

            bool createOrEdit = false;
            if (listIds == null)
            {
                createOrEdit = false;
                return createOrEdit;
            }
            List<string> lstSql = new List<string>();
            // Builds one insert per schedule id, all with the same operate type, and runs them
            // together through db1.
            foreach (var id in listIds)
            {
                int t = (int)type;
                string sql = GetScheduleOperateRecords(id, t);
                lstSql.Add(sql);
            }
            createOrEdit = db1.BatchExcuteSql(lstSql);
            // Marks the session as having operation records once the batch has been attempted,
            // whatever the batch returned.
            CommonConst.IsHaveOpraRecord = true;
            return createOrEdit;
        }

        /// <summary>
        /// 提交操作记录
        /// </summary>
        /// <param name="listIds">课程Id数组</param>
        /// <param name="type">操作类型</param>
        /// <returns></returns>
        public bool CommitScheduleOperate(List<string> listIds, ScheduleResultOperateType type, out List<string> listSql)
        {
            // Builds the same insert statements as the overload above and hands them back through
            // listSql without running them, so the caller can put them in its own batch. listSql
            // is never null on return. Unlike the overload above, it does not check the dummy-data
            // flag.
            listSql = new List<string>();
            if (listIds == null || !listIds.Any())
                return true;

            bool createOrEdit = false;
            if (listIds == null)
            {
                createOrEdit = false;
                return createOrEdit;
            }
            foreach (var id in listIds)
            {
                int t = (int)type;
                string sql = GetScheduleOperateRecords(id, t);
                listSql.Add(sql);
            }
            return createOrEdit;

        }


        #endregion

        #region 查询

        public static List<ClassRoomInfo> GetAllClassrooms()
        {
            // Rooms are inner-joined to their building, so a room without a building is not
            // returned. The room type name comes from the CLASS_ROOM_TYPE dictionary entries and
            // stays null when no entry matches.
            string sql = @"SELECT
	r.ID AS KeyId,
	r.NAME AS Name,
	r.TYPE AS RoomTypeId,	
dic.DICT_NAME as RoomTypeName,
	r.PLATFORM_SYS_BUILDING_ID AS BuildingId,
	b.Name as BuildingName,
	b.PLATFORM_SYS_ORG_ORG_NO as OrgNo,
    b.NAME as OrgName
FROM
	platform_sys_class_room r
JOIN platform_sys_building b ON r.PLATFORM_SYS_BUILDING_ID = b.ID
LEFT JOIN PLATFORM_COMMON_DICTIONARY dic on dic.DICT_CODE = r.TYPE and dic.DICT_TYPE_KEY='CLASS_ROOM_TYPE'
left join platform_sys_org org on org.ORG_NO=b.PLATFORM_SYS_ORG_ORG_NO";
            sql = string.Format(sql);
            var list = SQLiteDBHelper.Instance.SelectList<ClassRoomInfo>(sql);
            return list;
        }

        public static IEnumerable<PkTeachClass> QueryTeachClass(string id = null)
        {
            // With a null or empty id, every teaching class is returned. Otherwise the id is bound
            // as @id and at most the matching rows come back.
            string sql = "select * from pk_teach_class";
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            if (!string.IsNullOrEmpty(id))
            {
                sql = sql + " where id=@id";
                parameters.Add(new SQLiteParameter("@id", id));
            }
            List<PkTeachClass> list = SQLiteDBHelper.Instance.SelectList<PkTeachClass>(sql, parameters.ToArray());
            return list;
        }

        /// <summary>
        /// 获取所有的课节
        /// </summary>
        /// <returns></returns>
        public static List<SubSection> GetAllSubSection(string teamid)
        {
            // Loads the subsections of one term with their teacher, room, week-range and lock
            // settings.
            string sql = @"select 
id as  subsectionId,
PK_TEACH_CLASS_ID as teachClassId,
MAJOR_TEA_ID_STR as majorTeaIdStr,
ADJUVANT_TEA_ID_STR as adjuvantTeaIdStr,
CLASS_ROOM_ID_STR as classRoomIdStr,
ROOM_TYPE as roomType,
MATCH_ROOM_TYPE as matchRoomType,
KNOB_ROW_NUM as knobRowNum, 
KNOB_ROW as knobRow,
WEEK_HOUR as weekHour,
WEEK_TYPE as weekType, 
WEEK_END as weekEnd,
WEEK_BEGIN as weekBegin,
IS_LOCK as isLock, 
IS_SETTING_OVER as isSettingOver,
IS_CLOSE as isClose
from pk_subsection where PLATFORM_SYS_TERM_ID=@termId";
            var list = SQLiteDBHelper.Instance.SelectList<SubSection>(sql, new[] { new SQLiteParameter("@termId", teamid) });
            return list;
        }

        /// <summary>
        /// 获取所有的行政班
        /// </summary>
        /// <returns></returns>
        public static List<TeachAdminClass> GetAllAdminclass()
        {
            List<TeachAdminClass> result = new List<TeachAdminClass>();
            string strSql = @"select 
ID adminClassId
,NAME name
,PLATFORM_SYS_ORG_NO orgNo
,PLATFORM_SYS_GRADE_ID gradeId
,PLATFORM_SYS_SPECIALTY_ID  specialtyId
from course_plan_teaching_admin_class
";
            strSql = string.Format(strSql);
            result = SQLiteDBHelper.Instance.SelectList<TeachAdminClass>(strSql);
            return result;
        }

        /// <summary>
        /// 查询限制占排记录
        /// </summary>
        /// <param name="objectIds">可以是班级Ids，也可以是教干Id等Ids</param>
        /// <returns></returns>
        public static IEnumerable<ScheduleLimitBan> SearchLimitBan(List<string> objectIds,string termId)
        {
            // Returns the banned slots (day, knob, time type) of the limit bans that belong to the
            // given objects in one term. The object ids are quoted and escaped into the IN list,
            // and the term is bound as a parameter.
            string sql = @"select 
                              b.LIMIT_TYPE as ViewLevel,/*限制类型*/
                              b.LIMIT_TYPE_ID as LimitTypeId,/*限制类型的ID*/
                              b.SET_TYPE as SetType,/*设置类型*/
                              b.CHOOSE_TYPE as ChooseType,/*选择类型*/
                              b.REASON as Reason,/*原因*/
                              m.DAY as WeekDay,/*星期*/
                              m.KNOB as Knob,/*节次*/
                              m.TIME_TYPE as TimeType/*时间段*/
                            from PK_SCHEDULE_LIMIT_BAN_SLOTS_MIDDLE m 
                                 left join PK_SCHEDULE_LIMIT_BAN b
                                 on m.PK_SCHEDULE_LIMIT_BAN_ID=b.ID
                            where b.PLATFORM_SYS_TERM_ID=@termId
                                  and b.LIMIT_TYPE_ID in ({0})";
            List<string> idStrings = new List<string>();
            foreach (string id in objectIds)
            {
                idStrings.Add("'" + EscapeSql(id) + "'");
            }
            string idString = string.Join(",", idStrings);
            sql=string.Format(sql, idString);
            var list = SQLiteDBHelper.Instance.SelectList<ScheduleLimitBan>(sql, new[] { new SQLiteParameter("@termId", termId) });
            return list;

        }

        /// <summary>
        /// 获取指定对象的课程，以及与其同组且周次、星期、时间段、节次都相同的其它课节的课程
        /// </summary>
        /// <param name="allArranges"></param>
        /// <param name="itemType"></param>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public static List<CourseInfo> GetSameGroupArrangesByDimensionId(List<CourseInfo> allArranges, TreeItemType itemType, string objectId)
        {
            // First pass: keeps the courses in which objectId appears as a whole id in the column
            // chosen by itemType. Admin classes match on AdminClassId, classrooms on ClassRoomIds,
            // and teachers on either MajorTeacherIds or AdjuvantTeacherIds. Any other item type
            // matches nothing.
            List<CourseInfo> all = new List<CourseInfo>();   

            foreach (var item in allArranges)
            {
                if (itemType == TreeItemType.AdminClass && !string.IsNullOrEmpty(item.AdminClassId))
                {
                    // The id strings are matched as whole comma-separated ids.
                    if (ContainsId(item.AdminClassId, objectId))
                    {
                        all.Add(item);
                    }
                }
                else if (itemType == TreeItemType.ClassRoom && !string.IsNullOrEmpty(item.ClassRoomIds))
                {
                    if (ContainsId(item.ClassRoomIds, objectId))
                    {
                        all.Add(item);
                    }
                }
                else if (itemType == TreeItemType.Teacher &&
                    ((!string.IsNullOrEmpty(item.MajorTeacherIds) && ContainsId(item.MajorTeacherIds, objectId))
                    || (!string.IsNullOrEmpty(item.AdjuvantTeacherIds) && ContainsId(item.AdjuvantTeacherIds, objectId)))    
                    )
                {
                    all.Add(item);
                }
            
            }

            // Second pass: for every matched course with a group number, adds the courses of other
            // subsections in the same group and the same slot, even when they do not involve
            // objectId. For example, class A's course in group G at week 3, day 1, knob 2 pulls in
            // group G's other subsection course at that slot.
            List<CourseInfo> sameGroupArranges = new List<CourseInfo>();  
            foreach (var ciExist in all)
            {
                string id = ciExist.SubSectionId;
                int weekIndex = ciExist.Week;
                int day = ciExist.WeekDay;
                TimeTypeEnum enumTimeType = ciExist.TimeType;
                int knob = ciExist.Section;
                var groupNo = ciExist.GroupNo;    
         
                // Courses without a group number add only themselves.
                if (!string.IsNullOrEmpty(groupNo))
                {
                    //和指定节次同组且周次、星期、时间段、节次都相同的其它课节的课程
                    var arranges = allArranges.Cast<CourseInfo>().Where(ciItem =>
                            ciItem.SubSectionId != id &&
                            ciItem.Week == weekIndex &&
                            ciItem.WeekDay == day &&
                            ciItem.TimeType == enumTimeType &&
                            ciItem.Section == knob &&
                            ciExist.GroupNo == ciItem.GroupNo
                            ).ToList();
                    
                    if (arranges != null)
                    {
                        sameGroupArranges.AddRange(arranges);
                    }
                }
            }  
          
            // Related courses are appended after the direct matches. A course can appear more than
            // once if several matches lead to it, or if it was also a direct match.
            all.AddRange(sameGroupArranges);    
            return all;
          
        }     

        public static List<CourseInfo> GetSameGroupArrangesByDimensionId(List<CourseInfo> allArranges, TreeItemType itemType, string objectId, string userid, int startWeek)
        {
            List<CourseInfo> all = new List<CourseInfo>();
            all = GetSameGroupArrangesByDimensionId(allArranges, itemType, objectId);
            // Keeps only courses whose week is strictly after startWeek. For example, with
            // startWeek 5, week 6 stays and week 5 is dropped.
            all = all.Where(c => c.Week > startWeek).ToList();
            return all;
        }     


        /// <summary>
        /// 批量锁课数据查询
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <returns></returns>
        public static List<CourseInfo> GetScheduleResultByBatchLock(string termId)
        {
            // The inner joins drop schedule rows that have no teaching class or whose class has no
            // course. GroupNo comes from the teaching class and is what
            // GetSameGroupArrangesByDimensionId groups on.
            string sql = @"
select 
     pk.ID as ScheduleResultId                   
    ,pk.WEEK as  Week   
    ,pk.IS_ADJUST as  IS_ADJUST/* 课程类型【1：V8调课；x:其它】 */                                 
    ,pk.DAY as WeekDay                        
    ,pk.KNOB as Section                        
    ,pk.TIME_TYPE as TimeType               
    ,pk.PK_TEACH_CLASS_ID as ClassId          
    ,pk.TEACHING_ADMIN_CLASS_ID_STR as AdminClassId 
    ,pk.MAJOR_TEA_ID_STR as MajorTeacherIds            
    ,pk.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds         
    ,pk.CLASS_ROOM_ID_STR as ClassRoomIds          
    ,pk.LOCK_TYPE as LockType               
    ,class.TEACH_CLASS_NAME as TeachingClassName
    ,class.PK_GROUP_ID as GroupNo
    ,course.ID as CourseId
    ,course.COURSE_NAME as CourseName
from pk_schedule_results_client pk
join pk_teach_class class on class.ID=pk.PK_TEACH_CLASS_ID
join kc_course course on course.ID=class.KC_COURSE_ID
where pk.PLATFORM_SYS_TERM_ID=@termId
";//如果是组合班，应该使用班级名称，而不是自然班
            return SQLiteDBHelper.Instance.SelectList<CourseInfo>(sql, new[] { new SQLiteParameter("@termId", termId) });
        }


        /// <summary>
        /// 查询排课结果的教师和班级
        /// </summary>
        /// <returns></returns>
        public static List<CourseInfo> SearchResultByUn()
        {
            List<CourseInfo> list = new List<CourseInfo>();
            // Reads schedule rows from every term, because the query has no term filter.
            string sql = @"select 
                                sched.Id ScheduleResultId  /*排课记录id*/
                                ,sched.WEEK Week  /*周次*/
                                ,sched.PK_TEACH_CLASS_ID as TeachClassId/*教学班ID*/  
                                , sched.MAJOR_TEA_ID_STR as MajorTeacherIds/*主讲教师IDS*/                              
                                , sched.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds/*辅助教学IDS*/
                                , sched.CLASS_ROOM_ID_STR as ClassRoomIds
                                , sched.IS_ADJUST as IS_ADJUST /* 课程类型【1：V8调课;X:其它】 */
                            from pk_schedule_results_client sched";
            DataTable dt = SQLiteDBHelper.Instance.ExecuteDataTable(sql);
            foreach (DataRow row in dt.Rows)
            {
                // Rows without a teaching class id are skipped. For the other rows, a null week
                // becomes 0 and null id strings become empty strings. Only the teaching class,
                // week, teacher and room fields are filled in.
                if (row["TeachClassId"] != DBNull.Value)
                {
                    string tcid = row["TeachClassId"].ToString();//临时存储变量
                    CourseInfo cf = new CourseInfo();
                    cf.TeachClassId = tcid;
                    cf.Week = row["Week"] == DBNull.Value ? 0 : Convert.ToInt32(row["Week"]);
                    cf.MajorTeacherIds = row["MajorTeacherIds"] == DBNull.Value ? string.Empty : row["MajorTeacherIds"].ToString();
                    cf.AdjuvantTeacherIds = row["AdjuvantTeacherIds"] == DBNull.Value ? string.Empty : row["AdjuvantTeacherIds"].ToString();
                    cf.ClassRoomIds = row["ClassRoomIds"] == DBNull.Value ? string.Empty : row["ClassRoomIds"].ToString();
                    list.Add(cf);
                }

            }

            return list;
        }

        #endregion
    }
}
