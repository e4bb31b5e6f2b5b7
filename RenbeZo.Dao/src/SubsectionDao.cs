/*
 * Reads scheduling segments (rows of pk_subsection) from the local SQLite database through the
 * shared SQLiteDBHelper.Instance and turns them into models for the scheduling views. The query
 * methods join each segment to its teaching class and course, and three of them also join the
 * admin classes linked through the middle table. Weekly queries filter by term, by the week range
 * and by the segment's odd/even week type. Other methods read the term's teaching-week ban rules,
 * collect the distinct teacher or classroom ids named in segments, and test whether a term has any
 * segments. All members are static and share no state beyond the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using CommonHelper;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;

namespace RenbeZo.Dao
{
    #region  SubsectionDao Class
    /// <summary>
    /// 课表Dao相关操作
    /// </summary>
    public class SubsectionDao
    {
        #region 课表信息查询
        /// <summary>
        /// 根据学期Id，查找该学期未排课的课表信息
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="week">周次</param>
        /// <param name="objectId">查询ID（1--行政班，2--老师，4--教室）</param>
        /// <returns></returns>
        public static IEnumerable<CourseInfo> SearchNotScheduleCourse2(string termId, int week, string objectId)
        {
            // The query returns one row per segment of the term that runs in the given week and is
            // linked to objectId. The link is either the admin class through the middle table or a
            // whole id in the major teacher, assistant teacher or classroom comma lists. Because
            // the middle table is left-joined, a segment whose teaching class covers two admin
            // classes comes back twice. A match on an admin class keeps only that class's row,
            // while a match on a teacher or room keeps every linked admin class row. Rows are
            // ordered by teaching class id.
            List<CourseInfo> query = new List<CourseInfo>();

            #region 查询未排课——分两种情况
            //（1）行政班筛选未排课
            string sql = @"select 
	                            ps.ID as SubSectionId,/*分段ID*/
                              kc.ID as CourseId,
                              kc.COURSE_NAME as CourseName,/*课程名称*/
                              IFNULL(tc.TEACH_CLASS_TYPE,0) as TeachClassType, /*教学班类型 1--普通教学班，2--教学组，3--指定选修组*/
                              tc.PK_GROUP_ID as GroupNo,             /*教学小组或指定选修组ID*/
                              
                              /* lg.GROUP_NAME as GroupingName,    教学小组名称*/
                              ps.WEEK_BEGIN as WeekBegin,/*开始周*/
                              ps.MATCH_ROOM_TYPE as ClassRoomType,/*教室类型*/
                              ps.ROOM_TYPE as RoomType, /*指定教室类型时的具体教室类型*/
                              ps.WEEK_END as WeekEnd,/*结束周*/
                              tc.ID as ClassId,/*教学班ID*/
                              ac.ID as AdminClassId,/*行政班ID*/
                              CASE WHEN tc.TEACH_CLASS_TYPE = 1 THEN ps.WEEK_HOUR 
                                   WHEN tc.TEACH_CLASS_TYPE = 2 THEN ps.WEEK_HOUR
                                   WHEN tc.TEACH_CLASS_TYPE = 3 THEN ps.WEEK_HOUR * (select eg.CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP eg where eg.ID = tc.PK_GROUP_ID)
                              END  as CourseCount,  /*增加“教学组”课程数量处理  2015.9.6*/
                              ac.NAME as AdminClassName,/*班级名称*/
                              tc.TEACH_CLASS_NAME as TeachingClassName,/*教学班名称*/
                              ps.MAJOR_TEA_ID_STR as MajorTeacherIds,/*主讲教师IDS*/                              
                              ps.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds,/*辅助教学IDS*/
                              --(select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ps.MAJOR_TEA_ID_STR like '%'|| u.ID ||'%' and u.ID<>'1') ||','|| (select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ps.ADJUVANT_TEA_ID_STR like '%'|| u.ID ||'%' and u.ID<>'1') as TeacherName,
                              ps.CLASS_ROOM_ID_STR as ClassRoomIds,
                              --(select IFNULL(GROUP_CONCAT(c.Name),'') from platform_sys_class_room c where ps.CLASS_ROOM_ID_STR like '%'|| c.ID ||'%') ClassRoomName,
                              IFNULL(tc.ELECTIVE_TYPE,1) ELECTIVE_TYPE   /*课程性质*/
,ps.WEEK_TYPE Week_Type 
                            from pk_subsection ps/*分段表*/
                            left join pk_teaching_admin_class_middle cm on ps.PK_TEACH_CLASS_ID=cm.PK_TEACH_CLASS_ID/*行政班与教学班中间表*/
                            left join course_plan_teaching_admin_class ac on cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID=ac.ID/*行政班表 */
                            left join pk_teach_class tc on ps.PK_TEACH_CLASS_ID=tc.ID/*教学班*/
                            left join kc_course kc on tc.KC_COURSE_ID=kc.ID/*课程*/
                            where ps.PLATFORM_SYS_TERM_ID=@termId and @week BETWEEN ps.WEEK_BEGIN and ps.WEEK_END
                            and (ps.WEEK_TYPE=1 or ps.Week_Type=4 or (ps.WEEK_TYPE=2 and @week%2=1) or (ps.WEEK_TYPE=3 and @week%2=0))
                            and (cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID=@objectId/*行政班条件*/
                            or (',' || ps.MAJOR_TEA_ID_STR || ',') like '%,' || @objectId || ',%' or (',' || ps.ADJUVANT_TEA_ID_STR || ',') like '%,' || @objectId || ',%'
                            or (',' || ps.CLASS_ROOM_ID_STR || ',') like '%,' || @objectId || ',%') 
                            /*and (ps.IS_SETTING_OVER = '1' and ps.IS_CLOSE = '0') renlanor 2015.10.30 增加“未完成”分段筛选， 保留未完成分段到界面筛选*/
                           and kc.ID != '' 
                           ORDER BY tc.ID";
            // The week must lie within WEEK_BEGIN..WEEK_END; WEEK_TYPE 1 or 4 passes every week, 2
            // only odd weeks and 3 only even weeks. For week 5, 5%2=1, so type 2 rows pass and
            // type 3 rows drop. CourseCount is WEEK_HOUR for class types 1 and 2, and WEEK_HOUR
            // times the elective group's CHOOSE_NUM for type 3, so 2 hours with CHOOSE_NUM 3 gives
            // 6. The CASE has no ELSE, so any other type gives NULL. kc.ID != '' also drops rows
            // with no course, since a comparison with NULL is not true.
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@objectId", objectId),
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@week", week)
            };
            #endregion


            query = SQLiteDBHelper.Instance.SelectTableList<CourseInfo>(sql, parameters);


            return query;
        }

        /// <summary>
        /// 查找某学期的回收站全集数据
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<CourseInfo> SearchRecycleBinAll(string termId)
        {
            // Unlike the weekly queries, this reads every segment of the term with no week,
            // week-type or object filter and without the admin class join, so a segment is not
            // repeated per admin class. It also returns the teaching type and execute term
            // columns, which the other queries do not. CourseCount follows the same CASE rule, and
            // rows without a course are dropped by kc.ID != ''.
            string sql = @"select 
	                            ps.ID as SubSectionId,/*分段ID*/
                              kc.ID as CourseId,
                              kc.COURSE_NAME as CourseName,/*课程名称*/
                              IFNULL(tc.TEACH_CLASS_TYPE,0) as TeachClassType, /*教学班类型 1--普通教学班，2--教学组，3--指定选修组*/
                              tc.PK_GROUP_ID as GroupNo,             /*教学小组或指定选修组ID*/
                              
                              /* lg.GROUP_NAME as GroupingName,    教学小组名称*/
                              ps.WEEK_BEGIN as WeekBegin,/*开始周*/
                              ps.MATCH_ROOM_TYPE as ClassRoomType,/*教室类型*/
                              ps.ROOM_TYPE as RoomType, /*指定教室类型时的具体教室类型*/
                              ps.WEEK_END as WeekEnd,/*结束周*/
                              tc.ID as ClassId,/*教学班ID*/
                              CASE WHEN tc.TEACH_CLASS_TYPE = 1 THEN ps.WEEK_HOUR 
                                   WHEN tc.TEACH_CLASS_TYPE = 2 THEN ps.WEEK_HOUR
                                   WHEN tc.TEACH_CLASS_TYPE = 3 THEN ps.WEEK_HOUR * (select eg.CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP eg where eg.ID = tc.PK_GROUP_ID)
                              END  as CourseCount,  /*增加“教学组”课程数量处理  2015.9.6*/
                              tc.TEACH_CLASS_NAME as TeachingClassName,/*教学班名称*/
                              tc.TEACH_TYPE as CourseType, /*授课方式(1:理论,2:实操,3:理实一体)*/
                              tc.EXECUTE_TERM as ExecuteTerm, /* 执行学期 */
                              ps.MAJOR_TEA_ID_STR as MajorTeacherIds,/*主讲教师IDS*/                              
                              ps.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds,/*辅助教学IDS*/
                              ps.CLASS_ROOM_ID_STR as ClassRoomIds,
                              IFNULL(tc.ELECTIVE_TYPE,1) ELECTIVE_TYPE,   /*课程性质*/
                              ps.WEEK_TYPE Week_Type 
                            from pk_subsection ps/*分段表*/
                            left join pk_teach_class tc on ps.PK_TEACH_CLASS_ID=tc.ID/*教学班*/
                            left join kc_course kc on tc.KC_COURSE_ID=kc.ID/*课程*/
                            where ps.PLATFORM_SYS_TERM_ID=@termId and kc.ID != '' ORDER BY tc.ID";
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@termId", termId) };

            // The term id is the only filter, so the result covers the whole term regardless of
            // scheduling state.
            return SQLiteDBHelper.Instance.SelectTableList<CourseInfo>(sql, parameters);
        }

        /// <summary>
        /// 根据学期Id，查找该学期未排课的课表信息(新逻辑，以教学班为依据来查询的)
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="week">周次</param>
        /// <param name="objectId">查询ID（1--行政班，2--老师，4--教室）</param>
        /// <returns></returns>
        public static IEnumerable<CourseInfo> SearchNotScheduleCourseFromTC(string termId, int week, string objectId)
        {
            List<CourseInfo> query = new List<CourseInfo>();

            #region 查询未排课
            // Rows are the term's segments running in the given week, under the same week-range
            // and odd/even week-type test as SearchNotScheduleCourse2, and still repeated once per
            // linked admin class. Rows also need a course (kc.ID is not null) and WEEK_HOUR above
            // zero, so a segment with 0 weekly hours never appears here.
            string sql = @"select 
	                            ps.ID as SubSectionId,/*分段ID*/
                              kc.ID as CourseId,
                              kc.COURSE_NAME as CourseName,/*课程名称*/
                              IFNULL(tc.TEACH_CLASS_TYPE,0) as TeachClassType, /*教学班类型 1--普通教学班，2--教学组，3--指定选修组*/
                              tc.PK_GROUP_ID as GroupNo,             /*教学小组或指定选修组ID*/
                              ps.WEEK_BEGIN as WeekBegin,/*开始周*/
                              ps.MATCH_ROOM_TYPE as ClassRoomType,/*教室类型*/
                              ps.ROOM_TYPE as RoomType, /*指定教室类型时的具体教室类型*/
                              ps.WEEK_END as WeekEnd,/*结束周*/
                              tc.ID as ClassId,/*教学班ID*/
                              ac.ID as AdminClassId,/*行政班ID*/
                              CASE WHEN tc.TEACH_CLASS_TYPE = 1 THEN ps.WEEK_HOUR
                                   WHEN tc.TEACH_CLASS_TYPE = 2 THEN ps.WEEK_HOUR
                                   WHEN tc.TEACH_CLASS_TYPE = 3 THEN ps.WEEK_HOUR * (select eg.CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP eg where eg.ID = tc.PK_GROUP_ID)
                              END  as CourseCount,  /*增加“教学组”课程数量处理  2015.9.6*/
                              ac.NAME as AdminClassName,/*班级名称*/
                              tc.TEACH_CLASS_NAME as TeachingClassName,/*教学班名称*/
                              ps.MAJOR_TEA_ID_STR as MajorTeacherIds,/*主讲教师IDS*/                              
                              ps.ADJUVANT_TEA_ID_STR as AdjuvantTeacherIds,/*辅助教学IDS*/
                              --(select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ps.MAJOR_TEA_ID_STR like '%'|| u.ID ||'%' and u.ID<>'1') ||','|| (select IFNULL(GROUP_CONCAT(u.Name),'') from PLATFORM_SYS_USER u where ps.ADJUVANT_TEA_ID_STR like '%'|| u.ID ||'%' and u.ID<>'1') as TeacherName,
                              ps.CLASS_ROOM_ID_STR as ClassRoomIds,
                              --(select IFNULL(GROUP_CONCAT(c.Name),'') from platform_sys_class_room c where ps.CLASS_ROOM_ID_STR like '%'|| c.ID ||'%') ClassRoomName,
                              IFNULL(tc.ELECTIVE_TYPE,1) ELECTIVE_TYPE   /*课程性质*/
,ps.WEEK_TYPE Week_Type 
                            from pk_subsection ps/*分段表*/
                            left join pk_teaching_admin_class_middle cm on ps.PK_TEACH_CLASS_ID=cm.PK_TEACH_CLASS_ID/*行政班与教学班中间表*/
                            left join course_plan_teaching_admin_class ac on cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID=ac.ID/*行政班表 */
                            left join pk_teach_class tc on ps.PK_TEACH_CLASS_ID=tc.ID/*教学班*/
                            left join kc_course kc on tc.KC_COURSE_ID=kc.ID/*课程*/
                            /*left join pk_teaching_process tp on tp.TEACHING_ADMIN_CLASS_ID=cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID and tp.ACTIVITY_WEEK=@week and tp.PLATFORM_SYS_TERM_ID=@termId 
                            left join pk_teaching_activity ta on tp.PK_TEACHING_ACTIVITY_ID=ta.ID*/
                            where ps.PLATFORM_SYS_TERM_ID=@termId and @week BETWEEN ps.WEEK_BEGIN and ps.WEEK_END
                            and (ps.WEEK_TYPE=1 or ps.WEEK_TYPE=4 or (ps.WEEK_TYPE=2 and @week%2=1) or (ps.WEEK_TYPE=3 and @week%2=0)
                            )
                            /*and (ps.IS_SETTING_OVER = '1' and ps.IS_CLOSE = '0') renlanor 2015.10.30 增加“未完成”分段筛选， 保留未完成分段到界面筛选*/
                            and kc.ID is not null  and ps.Week_Hour>0 
                            /*and (ta.IS_PK is null or ta.IS_PK=1)*/  
                            ORDER BY tc.ID";
            // Only @termId and @week are bound, matching the placeholders this SQL uses.
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@week", week)
            };
            #endregion


            query = SQLiteDBHelper.Instance.SelectTableList<CourseInfo>(sql, parameters);


            return query;
        }
        #endregion

        #region 针对对象筛选已排课程
        /// <summary>
        /// 根据学期Id，查询该学期已排课程（本周、固定课）
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <param name="viewLevel">查询维度</param>
        /// <param name="objectId">查询对象ID</param>
        /// <returns></returns>
        public static IEnumerable<WeekCourse> SearchWeekCourse(string termId, ViewLevelEnum viewLevel, string objectId)
        {
            List<WeekCourse> query = new List<WeekCourse>();
            // Only segments with a non-empty TEACH_WEEKS are read, which treats them as already
            // placed. The id match is a LIKE on comma lists wrapped in commas, so only a whole id
            // in the list matches. The viewLevel argument is not used.
            string sql = @"select ps.ID as SusectionId,kc.COURSE_NAME as DisplayName,ps.Teach_Weeks as TeachWeek,cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID as AdminClassId from pk_subsection ps 
             left join pk_teach_class tc on ps.PK_TEACH_CLASS_ID=tc.ID
             left join kc_course kc on tc.KC_COURSE_ID=kc.ID
             left join pk_teaching_admin_class_middle cm on cm.PK_TEACH_CLASS_ID=ps.PK_TEACH_CLASS_ID
             WHERE ps.TEACH_WEEKS is not null and ps.TEACH_WEEKS!=''
             and ps.PLATFORM_SYS_TERM_ID=@termId and ((',' || ps.ADJUVANT_TEA_ID_STR || ',') like '%,' || @objectId || ',%'
             or (',' || ps.MAJOR_TEA_ID_STR || ',') like '%,' || @objectId || ',%' or (',' || ps.CLASS_ROOM_ID_STR || ',') like '%,' || @objectId || ',%' or cm.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID=@objectId)";
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@termId", termId),
                new SQLiteParameter("@objectId", objectId)
            };

            query = SQLiteDBHelper.Instance.SelectTableList<WeekCourse>(sql, parameters);
            // TEACH_WEEKS holds a comma list of week numbers, and empty pieces are skipped, so
            // "3,5,,7," becomes [3, 5, 7]. A non-numeric piece makes Convert.ToInt32 throw
            // FormatException, which aborts the whole call.
            foreach (var item in query)
            {
                var temp = item;
                var weekArray = item.TeachWeek.Split(',');
                temp.Weeks = weekArray.Where(n => !string.IsNullOrEmpty(n)).Select(n => Convert.ToInt32(n)).ToArray();
            }
            return query;
        }
        #endregion

        #region 查询老师教学周禁排规则
        /// <summary>
        /// 获取教学周禁排规则
        /// </summary>
        /// <param name="termId">学期Id</param>
        /// <returns></returns>
        public static List<Dao.DBModels.PkTeachWeekClandarBan> GetTeachWeekCalendarLimits(string termId)
        {
            // A null or empty term id throws ArgumentException before any database access.
            if (string.IsNullOrEmpty(termId))
            {
                throw new ArgumentException("学期id为空！！！");
            }

            //根据学期查询禁排规则
            List<Dao.DBModels.PkTeachWeekClandarBan> resutl = new List<Dao.DBModels.PkTeachWeekClandarBan>();
            string sql = @"
select 
ID,
DAY,
TIME_TYPE,
KNOB,
BAN_TYPE
from PK_TEACH_WEEK_CLANDAR_BAN
where PLATFORM_SYS_TERM_ID = @termId";
            SQLiteParameter[] parameters = new SQLiteParameter[] { new SQLiteParameter("@termId", termId) };
            // All ban rows of the term are returned, with no ordering in the SQL.
            resutl = SQLiteDBHelper.Instance.SelectList<Dao.DBModels.PkTeachWeekClandarBan>(sql, parameters);
            return resutl;
        }
        #endregion

        #region 维度数据
        /// <summary>
        /// 根据相关维度查找数据
        /// </summary>
        /// <param name="viewLevel"></param>
        /// <returns></returns>
        public static Dictionary<string,string> SearchByRelevant(ViewLevelEnum viewLevel)
        {
            // Keys are the distinct ids found in segments of every term, since the SQL has no term
            // filter; values stay null, so the dictionary works as a set.
            Dictionary<string, string> dimentions = new Dictionary<string, string>();
            string sql = string.Empty;
            // Teacher reads both the major and assistant teacher lists; ClassRoom reads only the
            // room list and selects null for the second column.
            switch (viewLevel)
            {
                case ViewLevelEnum.Teacher:
                    sql = "select MAJOR_TEA_ID_STR as ObjectId,ADJUVANT_TEA_ID_STR as ObjectId1 from pk_subsection ";
                    break;
                case ViewLevelEnum.ClassRoom:
                    sql = "select CLASS_ROOM_ID_STR as ObjectId,null as ObjectId1 from pk_subsection where CLASS_ROOM_ID_STR is not null";
                    break;
                default:
                    break;
            }
            DataTable dt = SQLiteDBHelper.Instance.ExecuteDataTable(sql);
            // Each comma list is split and every piece is added once. For example, rows ("t1,t2",
            // "t3") and ("t2", null) give keys t1, t2 and t3. Pieces are not trimmed, so "t1, t2"
            // adds " t2", and "t1,,t2" adds an empty-string key.
            foreach (DataRow dr in dt.Rows)
            {
                if(dr["ObjectId"]!=DBNull.Value)
                {
                    string tempStr = dr["ObjectId"].ToString();
                    if(!string.IsNullOrEmpty(tempStr))
                    {
                        string[] objIds = tempStr.Split(',');
                        foreach(string id in objIds)
                        {
                            // Dictionary.Add throws on a duplicate key, so the ContainsKey check
                            // is what lets an id repeated across rows or columns be skipped.
                            if (!dimentions.ContainsKey(id))
                            {
                                dimentions.Add(id, null);
                            }
                        }
                    }
                }
                if(dr["ObjectId1"]!=DBNull.Value)
                {
                    string tempStr1 = dr["ObjectId1"].ToString();
                    if (!string.IsNullOrEmpty(tempStr1))
                    {
                        string[] objIds2 = tempStr1.Split(',');
                        foreach (string id in objIds2)
                        {
                            if (!dimentions.ContainsKey(id))
                            {
                                dimentions.Add(id, null);
                            }
                        }
                    }
                }
            
            }
            return dimentions;
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 判断该学期的数据是否已经有
        /// </summary>
        /// <param name="tid"></param>
        /// <returns></returns>
        public static bool GetDataIsAvailableByTremId(string tid)
        {
            // LIMIT 1 stops at the first matching segment, since only existence matters.
            string sql = @"select PLATFORM_SYS_TERM_ID from pk_subsection where PLATFORM_SYS_TERM_ID=@id LIMIT 1";
            SQLiteParameter[] sp = new SQLiteParameter[] { new SQLiteParameter("@id", tid) };
            object obj = SQLiteDBHelper.Instance.ExecuteScalar(sql, sp);
            // The result is true when ExecuteScalar yields a value, meaning at least one segment
            // row exists for that term id.
            if (obj != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
    #endregion
}
