/*
 * Builds SQLite statements for the client schedule-results table and its operation-record table,
 * and runs one batched ID lookup. Most methods only return SQL text. Some fill their values with
 * string.Format, doubling single quotes first; others return templates whose {n} slots the caller
 * fills. SearchDeleteScheduleResult is the one method that runs a query, through
 * SQLiteDBHelper.Instance, merging the rows from each batch into one list.
 * GetScheduleOperateRecords stamps each record with a new GUID, the current time string and the
 * user and term held in CommonConst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;

namespace RenbeZo.Global
{
    public class DBSQLHelper
    {
        /// <summary>
        /// 按ID查询待删除的排课数据
        /// </summary>
        public static List<ScheduleResult> SearchDeleteScheduleResult(List<string> ids)
        {
            // The result list is returned as-is for null or empty input, so callers get an empty
            // list rather than null.
            List<ScheduleResult> scheduleResults = new List<ScheduleResult>();
            if (ids == null || !ids.Any())
            {
                return scheduleResults;
            }

            #region sql

            // The {0} slot receives one batch of quoted, comma-separated IDs, so each query's IN
            // list holds at most one batch.
            var sql = @"
   select 
   pk.ID as id,
   pk.WEEK week,
pk.PLATFORM_SYS_USER_ID as userId,
   pk.TEACHING_ADMIN_CLASS_ID_STR as adminClassIdStr,
   pk.MAJOR_TEA_ID_STR as  majorTeaIdStr,
   pk.ADJUVANT_TEA_ID_STR as adjuvantTeaIdStr,
   pk.CLASS_ROOM_ID_STR as  classRoomIdStr
from PK_SCHEDULE_RESULTS_CLIENT pk
where pk.ID in ({0})
";

            #endregion

            // Batch size, which caps how many IDs go into a single IN list.
            int count = 200;
            int i = 0;
            int length = ids.Count;
            // Trace for 450 IDs: batches of 200, 200 and 50 are taken at offsets 0, 200 and 400,
            // then length becomes 450 - 450 = 0 and the loop ends.
            while (length > 0)
            {
                var num = count;
                if (length < count)
                {
                    num = length;
                }

                // num never exceeds the remaining count, so GetRange always stays within the list.
                var newids = ids.GetRange(i, num);
                // Each ID is wrapped in single quotes with its own quotes doubled, so O'Brien
                // becomes 'O''Brien'. A null ID formats as an empty quoted literal.
                string sfids = string.Join(",",
                    newids.Select(id => string.Format("'{0}'", id == null ? null : id.Replace("'", "''"))));
                var strnesql = string.Format(sql, sfids);
                // A duplicate ID inside one batch matches its row once, but the same ID in two
                // batches returns that row twice.
                var r = SQLiteDBHelper.Instance.SelectList<ScheduleResult>(strnesql);
                // A null result from the helper is skipped, so that batch adds no rows and the
                // loop carries on.
                if (r != null)
                {
                    scheduleResults.AddRange(r);
                }

                i = i + num;
                // Remaining length is recomputed from the total count and the advanced offset
                // rather than decremented.
                length = ids.Count - i;
            }

            return scheduleResults;
        }

        /// <summary>
        ///     获取更新排课数据的SQL
        /// </summary>
        public static string GetUpdateSQL()
        {
            // The returned REPLACE template needs 20 arguments in column order. Slots 1 to 4, 15
            // and 16 (WEEK, DAY, KNOB, TIME_TYPE, LOCK_TYPE, IS_AUTO) are unquoted, so they must
            // be numeric literals. Every other slot is quoted, so the caller must double any
            // single quotes in those values. REPLACE overwrites an existing row with the same key
            // instead of failing.
            return @"replace into PK_SCHEDULE_RESULTS_CLIENT
(
    ID,
    WEEK,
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
    PLATFORM_SYS_USER_ID,
    CREATE_TIME,
    Update_Time
)
values
(
'{0}',
{1},
{2},
{3},
{4},
'{5}',
'{6}',
'{7}',
'{8}',
'{9}',
'{10}',
'{11}',
'{12}',
'{13}',
'{14}',
{15},
{16},
'{17}',
'{18}',
'{19}'
)";
        }

        /// <summary>
        /// 插入操作
        /// </summary>
        public static string GetScheduleOperateRecords(string resultId, int operateType)
        {
            // Only OPERATE_TYPE, slot {2}, is unquoted, because it is formatted from an int.
            var sql = @"insert INTO PK_SCHEDULE_RESULTS_CLIENT_OPERATE_RECORD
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

            // Each call makes a fresh GUID, so calling twice for the same result yields two
            // separate record rows.
            string id = Guid.NewGuid().ToString();
            string time = CommonConst.StrTimeNowAll;

            // Only resultId has its quotes doubled here; the time, user and term values come from
            // CommonConst and are inserted as they are.
            return string.Format(sql, id, resultId == null ? null : resultId.Replace("'", "''"), operateType, time, CommonConst.UserId, CommonConst.TermId);
        }

        /// <summary>
        /// SQL
        /// </summary>
        public static string GetScheduleResultSQL(string dateTime)
        {
            #region SQL

            // The {0}, {1} and {2} slots are left unfilled: the caller must format in the term ID,
            // a list of teach-class IDs ready for IN, and a user ID. The OR branch also keeps that
            // user's rows that have no teach class. The ifnull defaults turn NULL columns into
            // empty strings, zero or a fixed fallback timestamp.
            var sql = @"select 
                                ifnull(pk.ID,'') as id                         
                                ,ifnull(pk.WEEK,0) as week                          
                                ,ifnull(pk.DAY,0) as day                           
                                ,ifnull(pk.KNOB,0) as knob                          
                                ,ifnull(pk.TIME_TYPE,0) as timeType                     
                                ,ifnull(pk.PLATFORM_SYS_TERM_ID,'') as termId          
                                ,ifnull(pk.PK_SUBSECTION_ID,'') as subsectionId              
                                ,ifnull(pk.PK_TEACH_CLASS_ID,'') as teachclassId             
                                ,ifnull(pk.PK_TEACH_LITTLE_GROUP_ID,'') as littleGroupId      
                                ,ifnull(pk.TEACH_GROUP_NAME,'') as teachGroupName              
                                ,ifnull(pk.TEACHING_ADMIN_CLASS_ID_STR,'') as adminClassIdStr   
                                ,ifnull(pk.MAJOR_TEA_ID_STR,'') as majorTeaIdStr              
                                ,ifnull(pk.ADJUVANT_TEA_ID_STR,'') as adjuvantTeaIdStr           
                                ,ifnull(pk.CLASS_ROOM_ID_STR,'') as classRoomIdStr             
                                ,ifnull(pk.PLATFORM_SYS_ORG_NO,'') as orgNo           
                                ,ifnull(pk.LOCK_TYPE,0) as lockType                     
                                ,ifnull(pk.IS_AUTO,0) as isAuto                         
                                ,ifnull(pk.PLATFORM_SYS_USER_ID,'') as userId          
                                ,ifnull(pk.CREATE_TIME,'2000-01-01 00:00:01') as createTime                   
                                ,ifnull(pk.TEACH_LITTLE_GROUP_NAME,'') as teachLittleGroupName     
	                            ,ifnull(pk.Update_Time,'2000-01-01 00:00:01') as UpdateTime      
                            from pk_schedule_results_client pk 
                            where pk.PLATFORM_SYS_TERM_ID ='{0}' AND (pk.PK_TEACH_CLASS_ID in ({1}) OR (pk.PLATFORM_SYS_USER_ID ='{2}' AND  PK_TEACH_CLASS_ID ISNULL))";

            #endregion

            // With no cutoff, only rows whose update time is not blank are kept. A NULL update
            // time fails the != test as well, because comparisons with NULL are never true in SQL.
            if (string.IsNullOrEmpty(dateTime))
            {
                sql += "and (update_time != '')";
            }
            else
            {
                // The cutoff is compared as text, so it must use the same format as the stored
                // update_time for >= to order correctly.
                sql += string.Format(" and update_time>='{0}'",
                    dateTime.Replace("'", "''"));
            }

            return sql;
        }

        /// <summary>
        /// 得到排课数据
        /// </summary>
        public static string GetResultBaseSQL(string teamid)
        {
            // Left joins keep every schedule row for the term, even when no subsection or
            // teach-class row matches; the columns from those tables then come back as NULL.
            // LOCK_TYPE is defaulted to 1, while LockType returns the raw value. CourseName and
            // CourseCount are constants rather than data from the tables.
            return string.Format(@"
select 
        sched.Id ScheduleResultId  /*排课记录id*/
        ,sched.PLATFORM_SYS_USER_ID   PLATFORM_SYS_USER_ID
        ,sched.WEEK Week  /*周次*/
        ,sched.DAY as DAY   /*周几*/
        ,sched.KNOB as KNOB  /*第几节课*/
        ,sched.TIME_TYPE AS TIME_TYPE /*时段*/
,sched.DAY as WeekDay
,sched.KNOB as Section
,sched.TIME_TYPE as TimeType
,sched.PLATFORM_SYS_USER_ID as ScheduleUserId
,sched.TEACH_GROUP_NAME GroupingName  /*排课组名称*/
,sched.TEACH_LITTLE_GROUP_NAME as TeachLittleGroupName
        ,IFNULL(sched.LOCK_TYPE, 1) as LOCK_TYPE
        ,sched.PLATFORM_SYS_ORG_NO OrgNo
	    ,sched.PK_SUBSECTION_ID as SubSectionId/*分段ID*/
        ,tc.KC_COURSE_ID as CourseId
        ,'' as CourseName/*课程名称*/
        ,tc.TEACH_CLASS_TYPE as TeachClassType /*教学班类型 1--普通教学班，2--教学组，3--指定选修组*/
        ,tc.PK_GROUP_ID as GroupNo             /*教学小组或指定选修组ID*/
        ,tc.TEACH_TYPE as CourseType /*授课方式(1:理论,2:实操,3:理实一体)*/
        ,tc.EXECUTE_TERM as ExecuteTerm /* 执行学期 */
        ,tc.IS_ROUND_ROW as IsRoundRow /* 是否轮排 */
        ,tc.ROUND_ROW as RoundRow /* 轮排次数 */
        ,tc.KNOB_ROW as KnobRow   /*连排节次*/ 
        ,tc.KNOB_ROW_NUM as KnobRowNum   /*连排次数*/ 
        , sched.PK_TEACH_LITTLE_GROUP_ID TechLittleGroupId
        ,tc.WEEK_BEGIN as WeekBegin/*开始周*/
        ,ps.MATCH_ROOM_TYPE as ClassRoomType/*教室类型*/
        ,ps.ROOM_TYPE as RoomType
        ,tc.WEEK_END as WeekEnd/*结束周*/
        ,ps.WEEK_HOUR WeekHour
        ,ps.PK_TEACH_CLASS_ID as ClassId/*教学班ID*/  
        ,sched.PK_TEACH_CLASS_ID as TeachClassId/*教学班ID*/  
       -- ,tc.ID as TeachClassId /*minghui 修改取教学班ID时取排课结果表的ID，由于教学班只更新当前管理域的教学班，取TC.ID会为NULL*/  
        ,0 as CourseCount    /*主窗格中去掉CourseCount课程余量 属性*/
,sched.TEACHING_ADMIN_CLASS_ID_STR as AdminClassId
        , sched.MAJOR_TEA_ID_STR as MajorTeacherIds/*主讲教师IDS*/                              
        , sched.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds/*辅助教学IDS*/
        , sched.CLASS_ROOM_ID_STR as ClassRoomIds
        , sched.LOCK_TYPE LockType      /*界面中LockType赋值*/
        ,IFNULL(tc.ELECTIVE_TYPE,1) ELECTIVE_TYPE   /*课程性质*/
        ,tc.WEEK_TYPE Week_Type 
        ,tc.SELF_STUDY_TYPE as SelfStudyType    /*1早自习，2晚自习*/
    from pk_schedule_results_client sched
	left join pk_subsection ps on ps.ID = sched.PK_SUBSECTION_ID   /*分段表*/ 	
        left join pk_teach_class tc on sched.PK_TEACH_CLASS_ID=tc.ID/*教学班*/       
        where sched.PLATFORM_SYS_TERM_ID='{0}'",
                teamid == null ? null : teamid.Replace("'", "''"));
        }

        /// <summary>
        /// 查询操作数据
        /// </summary>
        public static string QueryOperateSQL()
        {
            // The query is driven by the operation-record table, so a record whose schedule row no
            // longer exists still appears, with the schedule columns filled by the ifnull
            // defaults. UpdateTime is taken from the record's creation time, not from the schedule
            // row.
            return @"select 
                            ifnull(pk.ID,'') as id                         
                            ,ifnull(pk.WEEK,0) as week                          
                            ,ifnull(pk.DAY,0) as day                           
                            ,ifnull(pk.KNOB,0) as knob                          
                            ,ifnull(pk.TIME_TYPE,0) as timeType                     
                            ,ifnull(pk.PLATFORM_SYS_TERM_ID,'') as termId          
                            ,ifnull(pk.PK_SUBSECTION_ID,'') as subsectionId              
                            ,ifnull(pk.PK_TEACH_CLASS_ID,'') as teachclassId             
                            ,ifnull(pk.PK_TEACH_LITTLE_GROUP_ID,'') as littleGroupId      
                            ,ifnull(pk.TEACH_GROUP_NAME,'') as teachGroupName              
                            ,ifnull(pk.TEACHING_ADMIN_CLASS_ID_STR,'') as adminClassIdStr   
                            ,ifnull(pk.MAJOR_TEA_ID_STR,'') as majorTeaIdStr              
                            ,ifnull(pk.ADJUVANT_TEA_ID_STR,'') as adjuvantTeaIdStr           
                            ,ifnull(pk.CLASS_ROOM_ID_STR,'') as classRoomIdStr             
                            ,ifnull(pk.PLATFORM_SYS_ORG_NO,'') as orgNo           
                            ,ifnull(pk.LOCK_TYPE,0) as lockType                     
                            ,ifnull(pk.IS_AUTO,0) as isAuto                         
                            ,ifnull(pk.PLATFORM_SYS_USER_ID,'') as userId          
                            ,ifnull(pk.CREATE_TIME,'2000-01-01 00:00:01') as createTime                   
                            ,ifnull(pk.TEACH_LITTLE_GROUP_NAME,'') as teachLittleGroupName    
                            ,record.ID as RecordId 
                            ,record.PK_SCHEDULE_RESULTS_CLIENT_ID as RecordPkResultId                
                            ,record.OPERATE_TYPE as RecordOperateType                 
                            ,record.CREATE_TIME as RecordCreateTime 
                            ,record.CREATE_TIME as UpdateTime                     
                            ,record.PLATFORM_SYS_USER_ID as RecordUserId
                            ,record.PLATFORM_SYS_TERM_ID as RecordTermId       
                         from pk_schedule_results_client_operate_record record 
                         left join pk_schedule_results_client pk on pk.ID=record.PK_SCHEDULE_RESULTS_CLIENT_ID";
        }
    }
}
