/*
 * Works out which admin class, teacher, classroom and course ids of the scheduling left tree count
 * as fully scheduled, or as short of hours, from SQLite query results and from lists the caller
 * assigns. The public entry points store the caller's activities and subsections.
 * GetMainPkStatistics then walks a per-week table of subsections and lets IsCheckOnCurrentWeek
 * decide, from week parity, listed teach weeks (via IsIgnoreweek) and activities marked IS_PK 0,
 * whether each week is checked. It records ids whose arranged count is below the weekly hours:
 * arbitrary electives go to dictZeroScheduling, all others to dictFailedScheduling. These
 * dictionaries and listOptionalDimensionIds are instance fields shared by every caller of
 * Instance, so each entry point resets what it reads. PkAdminTeachclassMiddle, DictTeachclass and
 * the ListAvailable lists must be assigned before an entry point runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using CommonHelper;
using RenbeZo.Dao.DBModels;
using RenbeZo.Global;
using RenbeZo.Models;
using RenbeZo.Models.Enums;
using RenbeZo.Models.System;
using System.Diagnostics;

namespace RenbeZo.Dao
{
    /// <summary>
    /// Instance hands out one lazily created object, so the fields below carry state across calls
    /// by every user of it; the public constructor still allows separate objects with their own
    /// state.
    /// </summary>
    public class ServiceLeftTreeDao2
    {
        private static ServiceLeftTreeDao2 Thisobj { get; set; }
        private List<string> listOptionalDimensionIds;
        public static ServiceLeftTreeDao2 Instance
        {
            get {
                // Created on the first read of Instance and returned unchanged on every later
                // read.
                if (Thisobj == null)
                {
                    Thisobj = new ServiceLeftTreeDao2();
                }
                return Thisobj;
            }
        }

        /// <summary>
        /// Ids seen on any incomplete row during one GetIdsBy pass; cleared at the start of each
        /// pass and consulted by Check so those ids end the pass as false.
        /// </summary>
        Dictionary<string, bool> dictFailedIds = new Dictionary<string, bool>();

        /// <summary>
        /// Ids of admin classes, teachers and rooms with a short week found by GetMainPkStatistics
        /// for electives other than arbitrary ones; every stored value is false, so only the
        /// presence of a key carries meaning.
        /// </summary>
        Dictionary<string, bool> dictFailedScheduling = new Dictionary<string, bool>();
        /// <summary>
        /// Same role as dictFailedScheduling but for arbitrary electives;
        /// GetArbitraryElectivesByCondition sets it to null after reading it, and AddFailedIdToDict
        /// recreates it when needed.
        /// </summary>
        Dictionary<string, bool> dictZeroScheduling = new Dictionary<string, bool>();

        public ServiceLeftTreeDao2()
        {
        }

        /// <summary>
        /// Merges one row's ids into mymap so that an id stays true only while every row seen for
        /// it was complete. Example: id A on a complete row gets true; a later incomplete row turns
        /// it false; a further complete row leaves it false because only true entries are updated.
        /// ids must not be null, since Count() is called on it after the first guard.
        /// </summary>
        private void Check(List<string> ids, bool isComlete, ref Dictionary<string, bool> mymap)
        {
            // Incomplete rows register their ids in dictFailedIds first, before the map update
            // below looks at them.
            if (!isComlete && ids != null)
            {
                foreach (var id in ids)
                {
                    if (!dictFailedIds.ContainsKey(id))
                    {
                        dictFailedIds.Add(id, false);
                    }
                }
            }

            if (ids.Count() > 0)
            {
                for (int i = 0; i < ids.Count(); i++)
                {
                    string data = ids[i];
                    if (data != null)
                    {
                        if (!mymap.ContainsKey(data))
                        {
                            mymap.Add(data, isComlete);
                        }
                        else if (mymap[data])
                        {
                            mymap[data] = isComlete;
                            // An id recorded as failed earlier in the pass is forced back to false
                            // even when this row is complete.
                            if (dictFailedIds.ContainsKey(data))
                            {
                                mymap[data] = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据数据集获取
        /// </summary>
        /// <param name="alldata"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        private Dictionary<string, bool> GetIdsBy(DataTable alldata, ViewLevelEnum level)
        {

            // Each TryParse below overwrites these values; a column that fails to parse becomes 0,
            // so a row with both columns unparsable counts as complete (0 <= 0).
            int totalWeekHour = int.MaxValue;
            int alreadyWeekHour = 0;
            var completeById = new Dictionary<string, bool>();
            // Reset so failed ids from an earlier call do not carry into this result.
            dictFailedIds.Clear();

            foreach (DataRow dr in alldata.Rows)
            {
                int.TryParse(dr["totalWeekHour"].ToString(), out totalWeekHour);
                int.TryParse(dr["alreadyWeekHour"].ToString(), out alreadyWeekHour);

                // Example: totalWeekHour 4 with alreadyWeekHour 3 gives false; 4 with 4 gives
                // true.
                bool isComplete = totalWeekHour <= alreadyWeekHour;

                // Class level reads the admin class ids, Teacher level the major and adjuvant
                // teacher columns together, Room level the classroom ids; Course level adds
                // nothing, so it yields an empty map.
                switch (level)
                {
                    case ViewLevelEnum.Class:
                        var adminIds = DataHelper.SpliteData(dr["adminIds"]);
                        if (adminIds != null)
                        {
                            Check(adminIds, isComplete, ref completeById);
                        }
                        break;
                    case ViewLevelEnum.Teacher:
                        var teacherIds = DataHelper.TeacherSpliteData(dr["MajorTeacher"], dr["AdjuvantTeacher"]);
                        Check(teacherIds, isComplete, ref completeById);
                        break;
                    case ViewLevelEnum.Room:
                        var roomIds = DataHelper.SpliteData(dr["ClassRoomID"]);
                        if (roomIds != null)
                        {
                            Check(roomIds, isComplete, ref completeById);
                        }
                        break;
                    case ViewLevelEnum.Course:
                        break;
                }
            }

            // Maps each id to true only if every row that mentioned it was complete.
            return completeById;
        }

        /// <summary>
        /// 获取左侧树维度id拼接在一起的列表；方便计算每个维度失败的次数统计
        /// </summary>
        private void GetDimensionIdsWithOptional()
        {
            List<string> getResult = new List<string>();
            // Returns subsections only for teach classes with IS_SETTING_OVER = 1, IS_CLOSE = 0
            // and ELECTIVE_TYPE = 3; because the WHERE clause tests tc columns, subsections
            // without a matching teach class drop out despite the left join. IFNULL turns missing
            // id strings into empty strings, so ToString below gets no DBNull.
            string strSql = @"
select ps.[ID] SubsectionId
, tc.[ID]  TeachclassId
, IFNULL(ps.MAJOR_TEA_ID_STR,'')  MAJOR_TEA_ID_STR
, IFNULL(ps.ADJUVANT_TEA_ID_STR,'')  ADJUVANT_TEA_ID_STR
, IFNULL(ps.CLASS_ROOM_ID_STR,'')  CLASS_ROOM_ID_STR
from pk_subsection ps
left join PK_TEACH_CLASS tc on tc.[ID] = ps.PK_TEACH_CLASS_ID where tc.[IS_SETTING_OVER] = 1 AND tc.IS_CLOSE=0  AND  tc.ELECTIVE_TYPE = 3";

            DataTable dtSubsections = null;

            dtSubsections = SQLiteDBHelper.Instance.ExecuteDataTable(strSql);

            if (dtSubsections != null)
            {
                string majorTeaId;
                string adjTeaId;
                string classRoomId;
                List<string> listMajTea;
                List<string> listAdjtea;
                List<string> listRoomids;
                foreach (DataRow drSubsection in dtSubsections.Rows)
                {
                    majorTeaId = drSubsection["MAJOR_TEA_ID_STR"].ToString();
                    adjTeaId = drSubsection["ADJUVANT_TEA_ID_STR"].ToString();
                    classRoomId = drSubsection["CLASS_ROOM_ID_STR"].ToString();
                    // Major, adjuvant and room ids are appended in that order with no duplicate
                    // removal, so an id used by several subsections appears several times.
                    listMajTea = DataHelper.SpliteData(majorTeaId);
                    if (listMajTea != null)
                    {
                        getResult.AddRange(listMajTea);
                        listMajTea.Clear();
                        listMajTea = null;
                    }
                    listAdjtea = DataHelper.SpliteData(adjTeaId);
                    if (listAdjtea != null)
                    {
                        getResult.AddRange(listAdjtea);
                        listAdjtea.Clear();
                        listAdjtea = null;
                    }
                    listRoomids = DataHelper.SpliteData(classRoomId);
                    if (listRoomids != null)
                    {
                        getResult.AddRange(listRoomids);
                        listRoomids.Clear();
                        listRoomids = null;
                    }
                    majorTeaId = null;
                    adjTeaId = null;
                    classRoomId = null;
                }
                dtSubsections.Clear();
                dtSubsections = null;
            }

            // The field is replaced even when the query returned null, which leaves it empty in
            // that case.
            if (listOptionalDimensionIds == null)
            {
                listOptionalDimensionIds = new List<string>();
            }
            listOptionalDimensionIds.Clear();
            listOptionalDimensionIds.AddRange(getResult);
        }

        /// <summary>
        /// Runs the same query as GetDimensionIdsWithOptional and returns each id with the role
        /// under which it first appeared. It also refills listOptionalDimensionIds, but only when
        /// the query returns a table; otherwise the field keeps its previous contents.
        /// </summary>
        public Dictionary<string, string> GetDimensionidsWithOptionalDirectly()
        {
            var getDictResult = new Dictionary<string, string>();
            string strSql = @"
select ps.[ID] SubsectionId
, tc.[ID]  TeachclassId
, IFNULL(ps.MAJOR_TEA_ID_STR,'')  MAJOR_TEA_ID_STR
, IFNULL(ps.ADJUVANT_TEA_ID_STR,'')  ADJUVANT_TEA_ID_STR
, IFNULL(ps.CLASS_ROOM_ID_STR,'')  CLASS_ROOM_ID_STR
from pk_subsection ps
left join PK_TEACH_CLASS tc on tc.[ID] = ps.PK_TEACH_CLASS_ID where tc.[IS_SETTING_OVER] = 1 AND tc.IS_CLOSE=0  AND  tc.ELECTIVE_TYPE = 3";

            DataTable dtSubsections = null;


            dtSubsections = SQLiteDBHelper.Instance.ExecuteDataTable(strSql);


            if (dtSubsections != null)
            {
                if (listOptionalDimensionIds == null)
                {
                    listOptionalDimensionIds = new List<string>();
                }
                listOptionalDimensionIds.Clear();
                string majorTeaId;
                string adjTeaId;
                string classRoomId;
                string tcId;
                List<string> listMajTea;
                List<string> listAdjtea;
                List<string> listRoomids;
                foreach (DataRow drSubsection in dtSubsections.Rows)
                {
                    majorTeaId = drSubsection["MAJOR_TEA_ID_STR"].ToString();
                    adjTeaId = drSubsection["ADJUVANT_TEA_ID_STR"].ToString();
                    classRoomId = drSubsection["CLASS_ROOM_ID_STR"].ToString();
                    tcId = drSubsection["TeachclassId"].ToString();
                    listMajTea = DataHelper.SpliteData(majorTeaId);
                    if (listMajTea != null)
                    {
                        // The first role recorded wins: an id that appeared as adjuvant teacher in
                        // an earlier row keeps "Adjor" even when a later row lists it as major
                        // teacher. Within one row the order is major, adjuvant, room, teach class.
                        foreach (var item in listMajTea)
                        {
                            if (!getDictResult.ContainsKey(item))
                            {
                                getDictResult.Add(item, "Major");
                            }
                        }
                        listOptionalDimensionIds.AddRange(listMajTea);
                        listMajTea.Clear();
                        listMajTea = null;
                    }
                    listAdjtea = DataHelper.SpliteData(adjTeaId);
                    if (listAdjtea != null)
                    {
                        foreach (var item in listAdjtea)
                        {
                            if (!getDictResult.ContainsKey(item))
                            {
                                getDictResult.Add(item, "Adjor");
                            }
                        }
                        listOptionalDimensionIds.AddRange(listAdjtea);
                        listAdjtea.Clear();
                        listAdjtea = null;
                    }
                    listRoomids = DataHelper.SpliteData(classRoomId);
                    if (listRoomids != null)
                    {
                        foreach (var item in listRoomids)
                        {
                            if (!getDictResult.ContainsKey(item))
                            {
                                getDictResult.Add(item, "Classroom");
                            }
                        }
                        listOptionalDimensionIds.AddRange(listRoomids);
                        listRoomids.Clear();
                        listRoomids = null;
                    }
                    // Teach class ids share this dictionary with the other roles, so an id string
                    // already stored under another role is not added again.
                    if (!string.IsNullOrEmpty(tcId) && !getDictResult.ContainsKey(tcId))
                    {
                        getDictResult.Add(tcId, "TeachClassId");
                    }
                    majorTeaId = null;
                    adjTeaId = null;
                    classRoomId = null;
                    tcId = null;
                }
                dtSubsections.Clear();
                dtSubsections = null;
            }
            return getDictResult;
        }

        /// <summary>
        /// 获取随意选修的教师、教室id（这里没有考虑难易程度一致的情况）
        /// </summary>
        /// <param name="tearmid"></param>
        /// <returns></returns>
        private DataTable GetArbitraryElectivesTeacherAndClassRoom(string tearmid)
        {
            DataTable result;

            // Returns the teacher and classroom id strings of every subsection in the given term
            // whose teach class has ELECTIVE_TYPE 3; the term value is bound through @termId
            // rather than placed in the SQL text.
            string sql = @"SELECT s.ADJUVANT_TEA_ID_STR as AdjuvantTeacher,s.MAJOR_TEA_ID_STR as MajorTeacher,s.CLASS_ROOM_ID_STR as ClassRoomID FROM pk_subsection s 
JOIN pk_teach_class t ON s.PK_TEACH_CLASS_ID = t.ID
WHERE t.ELECTIVE_TYPE = 3 and s.PLATFORM_SYS_TERM_ID=@termId;";

            try
            {
                var sqlQuery = sql;
                result = SQLiteDBHelper.Instance.ExecuteDataTable(sqlQuery, new SQLiteParameter[] { new SQLiteParameter("@termId", tearmid) });
            }
            catch (Exception e)
            {
                throw e;
            }
            return result;
        }

        private string GetSQL(string tearmid, string key = null, string ids = null)
        {
            // Per-subsection query. For TEACH_CLASS_TYPE 3, WeekHour is WEEK_HOUR times
            // CHOOSE_NUM, e.g. 2 x 3 = 6. For type 2, the result count is divided by the number of
            // little groups in the teach group: 6 results with 3 groups give alreadyWeekHour 2.
            // totalWeekHour is returned as the constant 0.
            string sql = @"SELECT p.ID as SubsectionId, 
p.WEEK_TYPE as WeekType,              /*返回周类型*/
IFNULL(MIN(c.[WEEK]), 0) as ArrangeWeekStart,    /*返回分段中开始排课的最小周次*/
p.PK_TEACH_CLASS_ID as TeachClassId,
tc.adminIds as AdminIds,              /*返回教学行政班ids*/
p.CLASS_ROOM_ID_STR as ClassRoomID,p.ADJUVANT_TEA_ID_STR as AdjuvantTeacher,p.MAJOR_TEA_ID_STR as MajorTeacher,p.WEEK_BEGIN as WeekBegin,p.WEEK_END as WeekEnd,
CASE WHEN t.[TEACH_CLASS_TYPE] = 3 THEN (p.WEEK_HOUR * ag.[CHOOSE_NUM])
     ELSE p.[WEEK_HOUR]
END as WeekHour,   /*调整任意选修课（teachClassType=3）的周学时，与业务逻辑保持一致*/
t.TEACH_CLASS_TYPE,
0 as totalWeekHour,    /*可排周学时放在后面计算**/
case when t.TEACH_CLASS_TYPE = 2 then count(c.ID) / gr.gCount 
     ELSE count(c.ID)
END as alreadyWeekHour
FROM pk_subsection p
LEFT JOIN pk_teach_class t ON p.PK_TEACH_CLASS_ID = t.ID
LEFT JOIN 
(
	SELECT g.PK_TEACH_GROUP_ID,count(g.ID) gCount FROM pk_teach_little_group g GROUP BY g.PK_TEACH_GROUP_ID
) gr ON (t.TEACH_CLASS_TYPE = 2 AND gr.PK_TEACH_GROUP_ID = t.PK_GROUP_ID)
LEFT JOIN pk_appoint_elective_group ag ON (t.TEACH_CLASS_TYPE = 3 AND ag.ID = t.PK_GROUP_ID)
LEFT JOIN pk_schedule_results_client c
ON (c.WEEK BETWEEN {1} AND p.WEEK_END AND c.[PK_SUBSECTION_ID] = p.[ID])
LEFT JOIN(
SELECT mid.PK_TEACH_CLASS_ID,group_concat(ad.ID) adminIds,group_concat(ad.NAME) FROM pk_teaching_admin_class_middle mid
JOIN course_plan_teaching_admin_class ad ON mid.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID = ad.ID
GROUP BY mid.PK_TEACH_CLASS_ID
) tc ON tc.PK_TEACH_CLASS_ID = p.PK_TEACH_CLASS_ID
and p.PLATFORM_SYS_TERM_ID=@termId 
GROUP BY p.ID;";

            // string.Format fills {1} with CommonConst.CurWeek + 1, so only schedule results from
            // the week after the current one up to WEEK_END are counted; {0} does not occur in the
            // text, and the term id reaches the query as the @termId parameter.
            return string.Format(sql, tearmid, CommonConst.CurWeek + 1);
        }

        /// <summary>
        ///     获取选修课分段数据集(所有数据)
        /// </summary>
        /// <returns></returns>
        private DataTable GetSubsections(string tearmid)
        {
            DataTable result = null;
            try
            {
                // Runs the GetSQL query with tearmid bound to @termId; exceptions from the
                // database helper propagate to the caller.
                var sql = GetSQL(tearmid);
                result = SQLiteDBHelper.Instance.ExecuteDataTable(sql, new SQLiteParameter[] { new SQLiteParameter("@termId", tearmid) });
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// 教学活动占位
        /// </summary>
        /// <returns></returns>
        public List<NewPkTeachingActivity> ListActivities { get; set; }

        /// <summary>
        /// Subsections supplied by the last GetScheduledByCondition or
        /// GetArbitraryElectivesByCondition call; IsIgnoreweek searches it without a null check
        /// whenever a row has a subsection id.
        /// </summary>
        public List<PkSubsection> EnumSubsections { get; set; }

        /// <summary>
        /// 教学班级中间表
        /// </summary>
        public List<PkTeachingAdminClassMiddle> PkAdminTeachclassMiddle { get; set; }
        /// <summary>
        /// Candidate ids per tree level; GetIdsByLevel reports as finished the ids of the matching
        /// list that have no shortfall recorded. This class only reads them.
        /// </summary>
        public List<string> ListAvailableClassroomids { get; set; }
        public List<string> ListAvailableTeacherids { get; set; }
        public List<string> ListAvailableAdminids { get; set; }
        public List<string> ListAvailableCourseids { get; set; }
        /// <summary>
        /// 教学班
        /// </summary>
        public Dictionary<string, PkTeachClass> DictTeachclass { get; set; }


        /// <summary>
        /// Keys are list instances, so entries are matched only by enumerating and intersecting,
        /// not by key lookup.
        /// </summary>
        private Dictionary<List<string>, List<int>> dictIgnoreIds;
        /// <summary>
        /// Cache behind DictTcAdmin; built once and not rebuilt afterwards.
        /// </summary>
        private Dictionary<string, List<string>> dictTcAdmin;
        /// <summary>
        /// Recomputed from EnumSubsections on every read, so each IsIgnoreweek call rebuilds the
        /// whole map.
        /// </summary>
        private Dictionary<List<string>, List<int>> DictIgnoreIds
        {
            get
            {
                dictIgnoreIds = GetIgnoreDimensionIds(EnumSubsections);
                return dictIgnoreIds;
            }
        }

        /// <summary>
        /// For every subsection whose TEACH_WEEKS lists more than one week, maps the ids it
        /// involves (admin classes of its own and sibling teach classes, major and adjuvant
        /// teachers, classrooms) to those listed weeks. Example: TEACH_WEEKS "3,5" for a subsection
        /// with teacher T in room R gives [admins..., T, R] -&gt; [3, 5].
        /// </summary>
        private Dictionary<List<string>, List<int>> GetIgnoreDimensionIds(List<PkSubsection> listSubs)
        {
            var getResult = new Dictionary<List<string>, List<int>>();

            if (listSubs != null)
            {
                // A comma is the test for several listed weeks; TEACH_WEEKS must not be null here.
                listSubs = listSubs.Where(c => c.TEACH_WEEKS.Contains(",")).ToList();
                foreach (var subsectionItem in listSubs)
                {
                    var getAllIds = new List<string>();
                    var getNumLimitWeeks = new List<int>();
                    var getAminItems = PkAdminTeachclassMiddle.Where(n => n.PK_TEACH_CLASS_ID.Equals(subsectionItem.PK_TEACH_CLASS_ID)).ToList();
                    // Subsections whose teach class has no admin class link are left out entirely,
                    // even when they have teachers and rooms.
                    if (getAminItems != null && getAminItems.Count != 0)
                    {
                        //获取同组教学班并联中间表的数据
                        var getPkGroup = GetGroupPkTeachingMiddle(subsectionItem, PkAdminTeachclassMiddle, DictTeachclass);
                        if (getPkGroup != null)
                        {
                            getAminItems.AddRange(getPkGroup);
                        }
                        var listadmin = new List<string>();
                        var getAdmins = getAminItems.Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
                        if (getAdmins != null)
                        {
                            listadmin.AddRange(getAdmins);
                        }
                        getAllIds.AddRange(listadmin);
                        // The joined string always contains the comma, so the emptiness check
                        // below passes and splitting is left to SpliteData.
                        var strTeacherIds = subsectionItem.MAJOR_TEA_ID_STR + "," + subsectionItem.ADJUVANT_TEA_ID_STR;
                        var listTeacher = new List<string>();
                        if (!string.IsNullOrEmpty(strTeacherIds))
                        {
                            listTeacher.AddRange(DataHelper.SpliteData(strTeacherIds));
                        }
                        getAllIds.AddRange(listTeacher);
                        var strRoomIds = subsectionItem.CLASS_ROOM_ID_STR;
                        var listRoomids = new List<string>();
                        if (!string.IsNullOrEmpty(strRoomIds))
                        {
                            listRoomids.AddRange(DataHelper.SpliteData(strRoomIds));
                        }
                        getAllIds.AddRange(listRoomids);
                        var getWeeks = DataHelper.SpliteData(subsectionItem.TEACH_WEEKS);
                        if (getWeeks != null)
                        {
                            int numWeek = 0;
                            foreach (var weekItem in getWeeks)
                            {
                                // Entries that fail to parse become 0 and are dropped together
                                // with a literal 0.
                                int.TryParse(weekItem, out numWeek);
                                if (numWeek != 0)
                                {
                                    getNumLimitWeeks.Add(numWeek);
                                }
                            }
                        }
                        // Each subsection adds its own list instance as key, so two subsections
                        // with identical id sets stay separate entries.
                        getResult.Add(getAllIds, getNumLimitWeeks);
                    }
                }
            }
            return getResult;
        }

        /// <summary>
        /// 取同组教学班并联中间表的数据
        /// </summary>
        /// <param name="subsectionItem"></param>
        /// <param name="allSource"></param>
        /// <param name="dictTeachClass"></param>
        /// <returns></returns>
        private List<PkTeachingAdminClassMiddle> GetGroupPkTeachingMiddle(PkSubsection subsectionItem, List<PkTeachingAdminClassMiddle> allSource, Dictionary<string, PkTeachClass> dictTeachClass)
        {
            // Returns the admin class link rows of the other teach classes in the same group as
            // the subsection's teach class; empty when any argument is null, the teach class is
            // not in the dictionary, or its PK_GROUP_ID is empty.
            var listResult = new List<PkTeachingAdminClassMiddle>();
            if (allSource == null || subsectionItem == null || dictTeachClass == null)
            {
                return listResult;
            }
            string getTeachclassId = subsectionItem.PK_TEACH_CLASS_ID;
            string getGroupId = "";
            if (dictTeachClass.ContainsKey(getTeachclassId))
            {
                getGroupId = dictTeachClass[getTeachclassId].PK_GROUP_ID;
            }
            var listGroupTcids = new List<string>();
            if (!string.IsNullOrEmpty(getGroupId))
            {
                // Excludes the subsection's own teach class, whose link rows the caller has
                // already collected.
                var getgroupTcids = dictTeachClass.Where(c => c.Value != null && c.Value.ID != getTeachclassId && c.Value.PK_GROUP_ID == getGroupId).Select(c => c.Value.ID);
                //同一分组的教学班
                if (getgroupTcids != null)
                {
                    listGroupTcids.AddRange(getgroupTcids);
                }
            }

            var getSources = allSource.Where(c => listGroupTcids.Contains(c.PK_TEACH_CLASS_ID));
            if (getSources != null)
            {
                listResult.AddRange(getSources);
            }

            if (listGroupTcids != null)
            {
                listGroupTcids.Clear();
                listGroupTcids = null;
            }
            return listResult;

        }
        /// <summary>
        /// True when some subsection listing weekIndex among several TEACH_WEEKS shares at least
        /// one admin class, teacher or classroom id with this row or with the sibling teach classes
        /// of its group. Example: if a subsection listing weeks 3,5 uses room R and this row's crId
        /// is R, week 5 is ignored for this row and week 4 is not.
        /// </summary>
        private bool IsIgnoreweek(DataRow drArrange, int weekIndex)
        {
            bool isIgnore = false;
            var dictResult = DictIgnoreIds;
            //获取行政班教师教室
            var listArrangeDimensionIds = new List<string>();
            var strJoinIds = "";
            // Each column is prefixed with a comma so the four values form one comma-separated
            // string; empty columns only add empty entries for SpliteData.
            strJoinIds = string.Format(",{0}", (drArrange["adminId"] == DBNull.Value ? string.Empty : drArrange["adminId"].ToString()));
            strJoinIds += string.Format(",{0}", (drArrange["majorId"] == DBNull.Value ? string.Empty : drArrange["majorId"].ToString()));
            strJoinIds += string.Format(",{0}", (drArrange["adjId"] == DBNull.Value ? string.Empty : drArrange["adjId"].ToString()));
            strJoinIds += string.Format(",{0}", (drArrange["crId"] == DBNull.Value ? string.Empty : drArrange["crId"].ToString()));
            listArrangeDimensionIds = DataHelper.SpliteData(strJoinIds);
            string strSubsection = drArrange["SubsectionId"].ToString();
            if (!string.IsNullOrEmpty(strSubsection))
            {
                var getSubsection = EnumSubsections.FirstOrDefault(c => c.ID == strSubsection);
                var getTcid = getSubsection == null ? null : getSubsection.PK_TEACH_CLASS_ID;
                if (getSubsection != null && DictTeachclass != null && DictTeachclass.ContainsKey(getTcid))
                {
                    var getGroupid = DictTeachclass[getTcid].PK_GROUP_ID;
                    if (!string.IsNullOrEmpty(getGroupid))
                    {
                        var getGrouptcids = DictTeachclass.Where(c => c.Value != null && c.Value.PK_GROUP_ID == getGroupid && c.Value.ID != getTcid).Select(c => c.Value.ID).ToList();
                        foreach (var tcItem in getGrouptcids)
                        {
                            // These are the admin classes of the sibling teach class (tcItem),
                            // added for each group sibling that has a subsection.
                            var getFirstTableAdmins = PkAdminTeachclassMiddle.Where(c => c.PK_TEACH_CLASS_ID == tcItem);
                            var getGroupAdmins = new List<string>();
                            if (getFirstTableAdmins != null)
                            {
                                getGroupAdmins = getFirstTableAdmins.Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
                            }
                            // Only the first subsection found for the sibling supplies its teacher
                            // and room ids.
                            var groupSubsectionEntity = EnumSubsections.FirstOrDefault(c => c.PK_TEACH_CLASS_ID == tcItem);
                            if (groupSubsectionEntity != null)
                            {
                                strJoinIds = "";
                                strJoinIds += string.Format(",{0}", (string.IsNullOrEmpty(groupSubsectionEntity.MAJOR_TEA_ID_STR) ? string.Empty : groupSubsectionEntity.MAJOR_TEA_ID_STR));
                                strJoinIds += string.Format(",{0}", (string.IsNullOrEmpty(groupSubsectionEntity.ADJUVANT_TEA_ID_STR) ? string.Empty : groupSubsectionEntity.ADJUVANT_TEA_ID_STR));
                                strJoinIds += string.Format(",{0}", (string.IsNullOrEmpty(groupSubsectionEntity.CLASS_ROOM_ID_STR) ? string.Empty : groupSubsectionEntity.CLASS_ROOM_ID_STR));
                                var listjoinids = DataHelper.SpliteData(strJoinIds);
                                if (listjoinids != null)
                                {
                                    listArrangeDimensionIds.AddRange(listjoinids);
                                }
                                if (getGroupAdmins != null)
                                {
                                    listArrangeDimensionIds.AddRange(getGroupAdmins);
                                }
                            }
                        }
                    }
                }
            }
            if (listArrangeDimensionIds != null)
            {
                // Only ignore entries whose week list contains this week are considered; a single
                // shared id across all of them is enough to ignore the week.
                var getIgnoreWeeks = dictResult.Where(c => c.Value != null && c.Value.Contains(weekIndex)).ToList();
                if (getIgnoreWeeks != null)
                {
                    int num = 0;
                    foreach (var item in getIgnoreWeeks)
                    {
                        var getDimesionstr = item.Key;
                        if (getDimesionstr != null)
                        {
                            num += getDimesionstr.Intersect(listArrangeDimensionIds).Count();
                        }
                    }
                    if (num > 0)
                    {
                        isIgnore = true;
                    }
                }
            }
            return isIgnore;
        }

        /// <summary>
        /// 获取选修课状态
        /// </summary>
        /// <param name="level"></param>
        /// <param name="isFinish">是否已排满</param>
        /// <returns></returns>
        private List<string> GetIdsByLevel(ViewLevelEnum level, bool isFinish)
        {
            List<string> getResult = new List<string>();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // Cleared before each run because GetMainPkStatistics only adds to this field and
            // returns the field itself.
            if (dictFailedScheduling != null)
            {
                dictFailedScheduling.Clear();
            }
            var dictFailed = GetMainPkStatistics();
            if (!isFinish)
            {
                // Every value stored by AddFailedIdToDict is false, so this returns every
                // non-empty recorded id whatever the level; level only matters in the finished
                // branch.
                getResult = dictFailed.Where(pair => (!string.IsNullOrEmpty(pair.Key) && pair.Value == false)).Select(c => c.Key).ToList();
            }
            else
            {
                var getDimensions = new List<string>();
                // Ids of the chosen level's available list count as finished when no shortfall was
                // recorded for them; a level not listed here keeps the empty list and returns
                // nothing.
                switch (level)
                {
                    case ViewLevelEnum.Class:
                        getDimensions = ListAvailableAdminids;
                        break;
                    case ViewLevelEnum.Room:
                        getDimensions = ListAvailableClassroomids;
                        break;
                    case ViewLevelEnum.Teacher:
                        getDimensions = ListAvailableTeacherids;
                        break;
                    case ViewLevelEnum.Course:
                        getDimensions = ListAvailableCourseids;
                        break;
                }

                if (getDimensions != null && getDimensions.Count > 0)
                {
                    foreach (var id in getDimensions)
                    {
                        var getdId = id;
                        bool isInclude = false;
                        isInclude = dictFailed.ContainsKey(getdId);
                        if (!isInclude)
                        {
                            getResult.Add(getdId);
                        }
                    }
                }
                // Timing is written to the console only on the finished branch.
                sw.Stop();
                Console.WriteLine("--------------pk statistics:" + sw.ElapsedMilliseconds);

            }
            return getResult;
        }

        /// <summary>
        /// 按分段、教学班分组逐周检查：可排周学时大于已排课时的，
        /// 将该分段涉及的行政班、教师、教室记为失败；
        /// 最终哈希表保存的是排课失败的部分
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, bool> GetMainPkStatistics()
        {
            var dtNew = GetPkStatisticsByWeek();
            if (dtNew != null && dtNew.Rows.Count > 0)
            {
                // Only weeks after the current one are checked: with CommonConst.CurWeek 5, rows
                // for week 6 and later are examined.
                int curWeek = CommonConst.CurWeek + 1;
                string[] groupCols = new[] { "SubsectionId", "TeachClassId" };
                DataView dv = new DataView(dtNew);
                // Sorted by the same two columns used for grouping, so each group holds the week
                // rows of one subsection and teach class.
                dv.Sort = "SubsectionId, TeachClassId";
                dtNew = dv.ToTable();
                var groupdata = DataHelper.GroupRows(dtNew, groupCols);

                if (groupdata != null)
                {
                    //设定开始排课的周次，取类型4的情况周；
                    //将取得的周次和本身阿拉伯数字进行排课的逻辑符合；
                    foreach (var item in groupdata)
                    {
                        int StartArrangeWeek = 0;
                        var subData = item.Value;
                        if (subData != null)
                        {
                            int iWeekType = 0;
                            //选修课类型
                            int electiveType = 0;
                            string adminIds = "";
                            string majorInds = "";
                            string adjorInds = "";
                            string roomInds = "";
                            for (int j = 0; j < subData.Count; j++)
                            {
                                DataRow item1 = subData[j];
                                if (j == 0)
                                {
                                    // Elective type and week type come from the first row of the
                                    // group, as every row of one subsection and teach class shares
                                    // them; these columns must hold integers, since int.Parse
                                    // throws on an empty value.
                                    electiveType = int.Parse(item1["ELECTIVE_TYPE"].ToString());
                                    iWeekType = int.Parse(item1["WeekType"].ToString());
                                    if (iWeekType == (int)WeekTypeEnum.ScheduledNumber && StartArrangeWeek == 0)
                                    {
                                        // The first row with a value supplies the start week; the
                                        // SQL sets StartArrangeWeek to the earliest arranged week
                                        // for week type 4 and to 0 otherwise, so a group with no
                                        // results keeps 0.
                                        DataRow startItem = subData.FirstOrDefault(c => c["StartArrangeWeek"] != DBNull.Value);
                                        if (startItem != null)
                                        {
                                            StartArrangeWeek = int.Parse(startItem["StartArrangeWeek"].ToString());
                                        }
                                    }
                                }
                                int iWeekIndex = item1["WeekNumber"] == DBNull.Value ? 0 : int.Parse(item1["WeekNumber"].ToString());
                                if (iWeekIndex >= curWeek)
                                {
                                    // Parity filter: odd-week subsections skip even weeks,
                                    // even-week ones skip odd weeks, and scheduled-number ones
                                    // skip weeks whose parity differs from the start week.
                                    // Example: start week 3 keeps weeks 7 and 9 and skips 8; with
                                    // start week 0 only even weeks pass.
                                    if (iWeekType == (int)WeekTypeEnum.Odd && iWeekIndex % 2 == 0)
                                    {
                                        continue;
                                    }
                                    else if (iWeekType == (int)WeekTypeEnum.Even && iWeekIndex % 2 == 1)
                                    {
                                        continue;
                                    }
                                    else if (iWeekType == (int)WeekTypeEnum.ScheduledNumber && (iWeekIndex % 2) != (StartArrangeWeek % 2))
                                    {
                                        continue;
                                    }
                                    bool isCheckedSub = IsCheckOnCurrentWeek(item1, StartArrangeWeek);
                                    if (isCheckedSub)
                                    {
                                        // Example: WEEK_HOUR 2 for a type 3 teach class with
                                        // CHOOSE_NUM 2 gives WeekHour 4; ArrangeCount 3 is below
                                        // it, so this row's ids are recorded as short.
                                        int iPeriodHours = int.Parse(item1["WeekHour"].ToString());
                                        int iArrHours = int.Parse(item1["ArrangeCount"].ToString());
                                        bool isZeroClassHours = false;
                                        if (iArrHours < iPeriodHours)
                                        {
                                            // Shortfalls of arbitrary electives are routed to
                                            // dictZeroScheduling instead of dictFailedScheduling.
                                            if (electiveType == (int)ElectiveTypeEnum.ArbitraryElective)
                                            {
                                                isZeroClassHours = true;
                                            }
                                            // Each row carries one admin class because the SQL
                                            // groups per admin class, while the teacher and room
                                            // columns hold id strings that AddFailedIdToDict
                                            // splits.
                                            adminIds = item1["adminId"] == DBNull.Value ? string.Empty : item1["adminId"].ToString();
                                            if (!string.IsNullOrEmpty(adminIds))
                                            {
                                                AddFailedIdToDict(adminIds, isZeroClassHours);
                                            }
                                            majorInds = item1["majorId"] == DBNull.Value ? string.Empty : item1["majorId"].ToString();
                                            if (!string.IsNullOrEmpty(majorInds))
                                            {
                                                AddFailedIdToDict(majorInds, isZeroClassHours);
                                            }
                                            adjorInds = item1["adjId"] == DBNull.Value ? string.Empty : item1["adjId"].ToString();
                                            if (!string.IsNullOrEmpty(adjorInds))
                                            {
                                                AddFailedIdToDict(adjorInds, isZeroClassHours);
                                            }
                                            roomInds = item1["crId"] == DBNull.Value ? string.Empty : item1["crId"].ToString();
                                            if (!string.IsNullOrEmpty(roomInds))
                                            {
                                                AddFailedIdToDict(roomInds, isZeroClassHours);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (dtNew != null)
                {
                    dtNew.Clear();
                    dtNew = null;
                }
            }
            // Returns the shared field itself, not a copy, so the caller's reference changes with
            // the next run.
            return dictFailedScheduling;


        }

        /// <summary>
        /// 左侧树周统计脚本：TEACH_WEEKS.
        /// 备用sql
        /// </summary>
        /// <returns></returns>
        private static DataTable GetPkStatisticsByWeek()
        {
            DataTable dt = null;
            // One row per subsection, teach class, week and linked admin class. The LEFT JOIN with
            // no ON clause pairs each teach class with the 50 lowest rowids of
            // platform_common_dictionary, used as week numbers, and a subsection joins only for
            // weeks between its WEEK_BEGIN and WEEK_END. ArrangeCount counts that teach class's
            // results in that week; WeekHour scales WEEK_HOUR by the little-group count for type 2
            // and by CHOOSE_NUM for type 3.
            string strSql = @"
  SELECT 
    p.Id SubsectionId    
    ,t.ID TeachClassId  
    , t.TEACH_CLASS_TYPE TeachClassType
    , t.ELECTIVE_TYPE ELECTIVE_TYPE
    , p.WEEK_TYPE WeekType 
    ,WeekTable.rowId as WeekNumber      
    ,MAX(teachAdminMiddle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID) adminId    
    ,p.MAJOR_TEA_ID_STR majorId    
    ,p.ADJUVANT_TEA_ID_STR adjId   
    ,p.CLASS_ROOM_ID_STR crId 
    , CASE WHEN t.TEACH_CLASS_TYPE = 2 THEN IFNULL(p.WEEK_HOUR * (SELECT count(g.ID) from pk_teach_little_group g where g.PK_TEACH_GROUP_ID = t.PK_GROUP_ID), 0)
           WHEN t.TEACH_CLASS_TYPE = 3 THEN IFNULL(p.WEEK_HOUR * (select CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP g where g.[id] = t.[PK_GROUP_ID]) , 0)
           ELSE IFNULL(p.WEEK_HOUR, 0)       
      END as WeekHour
    , COUNT(result.[id]) as ArrangeCount
    , CASE WHEN p.Week_Type = 4 THEN IFNULL(MIN(result.Week), 0)
           ELSE 0
      END as StartArrangeWeek /*开始排课周次*/
  FROM pk_teach_class t
  LEFT JOIN pk_teaching_admin_class_middle teachAdminMiddle ON teachAdminMiddle.PK_TEACH_CLASS_ID = t.ID
  LEFT JOIN (SELECT rowId FROM platform_common_dictionary d ORDER BY rowid LIMIT 50) WeekTable
  LEFT JOIN pk_subsection p ON p.[pk_teach_class_id] = t.id and p.week_begin <= WeekTable.[rowid] and p.week_end >= WeekTable.[rowid]    
  LEFT JOIN pk_schedule_results_client result 
  ON result.[PK_SUBSECTION_ID] in (select id from pk_subsection ps where ps.[pk_teach_class_id] = t.id) and result.[PK_TEACH_CLASS_ID] = t.[ID] and result.[WEEK] = WeekTable.[rowId]
  where p.IS_SETTING_OVER =1 and p.IS_CLOSE=0 and IFNULL(p.id,0)<>0
  GROUP by p.Id, t.ID, WeekTable.rowId,teachAdminMiddle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID 
";

            dt = SQLiteDBHelper.Instance.ExecuteDataTable(strSql);

            return dt;
        }

        /// <summary>
        /// 设置失败的维度id到字典
        /// </summary>
        /// <param name="strDimension"></param>
        /// <param name="isZeroHours"></param>
        private void AddFailedIdToDict(string strDimension, bool isZeroHours)
        {


            // Every id is stored with false whether new or already present, so both dictionaries
            // act as sets. With isZeroHours the ids go only to dictZeroScheduling, which is
            // created if a previous read set it to null, and the method returns before touching
            // dictFailedScheduling.
            if (!string.IsNullOrEmpty(strDimension))
            {
                var getIds = DataHelper.SpliteData(strDimension);
                bool isHaved = false;
                if (isZeroHours)
                {
                    if (dictZeroScheduling == null)
                    {
                        dictZeroScheduling = new Dictionary<string, bool>();
                    }
                    foreach (var item in getIds)
                    {
                        isHaved = false;
                        isHaved = dictZeroScheduling.ContainsKey(item);
                        if (isHaved)
                        {
                            dictZeroScheduling[item] = false;
                        }
                        else
                        {
                            dictZeroScheduling.Add(item, false);
                        }
                    }
                    return;
                }
                if (getIds != null)
                {
                    foreach (var item in getIds)
                    {
                        isHaved = false;
                        isHaved = dictFailedScheduling.ContainsKey(item);
                        if (isHaved)
                        {
                            dictFailedScheduling[item] = false;
                        }
                        else
                        {
                            dictFailedScheduling.Add(item, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据条件重新构造分析数据
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="level"></param>
        /// <param name="state"></param>
        /// <param name="listActivities"></param>
        /// <param name="enumSubsections"></param>
        /// <returns></returns>
        public List<string> GetScheduledByCondition(string termId, ViewLevelEnum level, TreeItemState state, List<NewPkTeachingActivity> listActivities, List<PkSubsection> enumSubsections)
        {
            // Stores the caller's lists for IsCheckOnCurrentWeek and IsIgnoreweek to read during
            // the run; they stay assigned after the call returns.
            this.ListActivities = listActivities;
            this.EnumSubsections = enumSubsections;
            var getResult = new List<string>();
            bool isFinish = false;
            // Only TreeNode_Finish selects the finished list; any other state, including
            // TreeNode_Unfinish, returns the ids with a shortfall.
            switch (state)
            {
                case TreeItemState.TreeNode_Unfinish:
                    isFinish = false;
                    break;
                case TreeItemState.TreeNode_Finish:
                    isFinish = true;
                    break;
            }
            bool isOnGoing = !isFinish;
            getResult = GetIdsByLevel(level, isFinish);
            return getResult;
        }

        /// <summary>
        /// 获取任意选修左侧树
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="level"></param>
        /// <param name="state"></param>
        /// <param name="listActivities"></param>
        /// <param name="enumSubsections"></param>
        /// <returns></returns>
        public List<string> GetArbitraryElectivesByCondition(string termId, ViewLevelEnum level, TreeItemState state, List<NewPkTeachingActivity> listActivities, List<PkSubsection> enumSubsections)
        {
            this.ListActivities = listActivities;
            this.EnumSubsections = enumSubsections;
            // Only dictZeroScheduling is reset here; GetMainPkStatistics also adds shortfalls of
            // other electives to dictFailedScheduling, which this method does not read.
            if (dictZeroScheduling != null)
            {
                dictZeroScheduling.Clear();
            }
            GetMainPkStatistics();
            // Rebuilds listOptionalDimensionIds from the subsections of ELECTIVE_TYPE 3 teach
            // classes.
            GetDimensionIdsWithOptional();
            var resultids = new List<string>();
            //是否已完成
            bool isFinish = false;
            //是否全部
            bool isAll = false;
            // TreeNode_OnGoing returns optional ids with no arbitrary-elective shortfall;
            // TreeNode_ZeroHour and any other state except All return the ids with a shortfall;
            // TreeNode_All returns every optional id.
            switch (state)
            {
                case TreeItemState.TreeNode_OnGoing:
                    isFinish = true;
                    isAll = false;
                    break;
                case TreeItemState.TreeNode_ZeroHour:
                    isFinish = false;
                    isAll = false;
                    break;
                case TreeItemState.TreeNode_All:
                    isAll = true;
                    break;
            }
            if (!isAll)
            {
                if (dictZeroScheduling != null)
                {
                    // After its keys are copied the dictionary is set to null; AddFailedIdToDict
                    // recreates it during the next run.
                    resultids = dictZeroScheduling.AsEnumerable().Select(c => c.Key).ToList();
                    dictZeroScheduling.Clear();
                    dictZeroScheduling = null;
                }
                if (listOptionalDimensionIds != null && resultids != null)
                {
                    if (isFinish)
                    {
                        // Duplicates in listOptionalDimensionIds are kept. Example: optional ids
                        // [T1, R1, T1] with only R1 short give [T1, T1].
                        resultids = listOptionalDimensionIds.Where(c => !resultids.Contains(c)).ToList();
                    }
                }
            }
            else
            {
                // Returns the field's own list; the next GetDimensionIdsWithOptional call clears
                // and refills it, which also changes the list held by the caller.
                resultids = listOptionalDimensionIds;
            }
            return resultids;
        }

        /// <summary>
        /// 左侧树周统计脚本：TEACH_WEEKS.
        /// 备用sql
        /// </summary>
        /// <returns></returns>
        public DataTable GetPkStatisticsOuterByWeek()
        {
            // Same week table as GetPkStatisticsByWeek plus a CourseId column taken as the largest
            // KC_COURSE_ID of the teach class; grouping, WeekHour and ArrangeCount are computed
            // the same way.
            DataTable dt = null;
            string strSql = @"
  SELECT 
    p.Id SubsectionId    
    ,t.ID TeachClassId  
    , MAX(t.KC_COURSE_ID) CourseId
    , t.TEACH_CLASS_TYPE TeachClassType
    , t.ELECTIVE_TYPE ELECTIVE_TYPE
    , p.WEEK_TYPE WeekType 
    ,WeekTable.rowId as WeekNumber      
    , MAX(teachAdminMiddle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID) adminId    
    , p.MAJOR_TEA_ID_STR majorId    
    , p.ADJUVANT_TEA_ID_STR adjId   
    , p.CLASS_ROOM_ID_STR crId 
    , CASE WHEN t.TEACH_CLASS_TYPE = 2 THEN IFNULL(p.WEEK_HOUR * (SELECT count(g.ID) from pk_teach_little_group g where g.PK_TEACH_GROUP_ID = t.PK_GROUP_ID), 0)
           WHEN t.TEACH_CLASS_TYPE = 3 THEN IFNULL(p.WEEK_HOUR * (select CHOOSE_NUM from PK_APPOINT_ELECTIVE_GROUP g where g.[id] = t.[PK_GROUP_ID]) , 0)
           ELSE IFNULL(p.WEEK_HOUR, 0)       
      END as WeekHour
    , COUNT(result.[id]) as ArrangeCount
    , CASE WHEN p.Week_Type = 4 THEN IFNULL(MIN(result.Week), 0)
           ELSE 0
      END as StartArrangeWeek 
  FROM pk_teach_class t
  LEFT JOIN pk_teaching_admin_class_middle teachAdminMiddle ON teachAdminMiddle.PK_TEACH_CLASS_ID = t.ID
  LEFT JOIN (SELECT rowId FROM platform_common_dictionary d ORDER BY rowid LIMIT 50) WeekTable
  LEFT JOIN pk_subsection p ON p.[pk_teach_class_id] = t.id and p.week_begin <= WeekTable.[rowid] and p.week_end >= WeekTable.[rowid]    
  LEFT JOIN pk_schedule_results_client result 
  ON result.[PK_SUBSECTION_ID] in (select id from pk_subsection ps where ps.[pk_teach_class_id] = t.id) and result.[PK_TEACH_CLASS_ID] = t.[ID] and result.[WEEK] = WeekTable.[rowId]
  where p.IS_SETTING_OVER =1 and p.IS_CLOSE=0 and IFNULL(p.id,0)<>0
  GROUP by p.Id, t.ID, WeekTable.rowId ,teachAdminMiddle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID  
";

            dt = SQLiteDBHelper.Instance.ExecuteDataTable(strSql);
            return dt;
        }

        public Dictionary<string, List<string>> DictTcAdmin
        {
            get
            {
                // Built once on first read and cached. If PkAdminTeachclassMiddle is null at that
                // moment, the cached dictionary stays empty even after the list is assigned later.
                if (dictTcAdmin == null)
                {
                    dictTcAdmin = new Dictionary<string, List<string>>();
                    dictTcAdmin.Clear();
                    if (PkAdminTeachclassMiddle != null)
                    {
                        // Reassigns the public property to a copy sorted by teach class id, the
                        // same column used for grouping below.
                        PkAdminTeachclassMiddle = PkAdminTeachclassMiddle.OrderBy(c => c.PK_TEACH_CLASS_ID).ToList();
                        var cols = new string[] { "PK_TEACH_CLASS_ID" };
                        var agroupClassMiddle = DataHelper.GroupEntityRows<PkTeachingAdminClassMiddle>(PkAdminTeachclassMiddle, cols);
                        if (agroupClassMiddle != null)
                        {
                            // Only teach classes linked to more than one admin class are kept.
                            var getMoreOrders = agroupClassMiddle.Where(c => c.Value != null && c.Value.Count > 1).ToList();
                            if (getMoreOrders != null)
                            {
                                foreach (var item in getMoreOrders)
                                {
                                    var getClassMiddles = item.Value;
                                    var getTeachclassId = getClassMiddles.FirstOrDefault().PK_TEACH_CLASS_ID;
                                    var getAdmins = getClassMiddles.Select(c => c.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).ToList();
                                    // Add throws if two groups share a teach class id.
                                    dictTcAdmin.Add(getTeachclassId, getAdmins);
                                }
                                getMoreOrders.Clear();
                                getMoreOrders = null;
                            }
                            agroupClassMiddle.Clear();
                            agroupClassMiddle = null;
                        }
                        cols = null;
                    }
                }
                return dictTcAdmin;
            }
        }

        /// <summary>
        /// Decides whether the row's week is checked for arranged hours: the week type gives the
        /// base answer, then IsIgnoreweek and the teaching activities can only turn it to false. A
        /// null row, and a week type equal to WeekTypeEnum.Null, give false.
        /// </summary>
        public bool IsCheckOnCurrentWeek(DataRow drSubsection, int numArrangeWeekStart = 0)
        {
            bool isContained = false;
            if (drSubsection == null)
            {
                isContained = false;
                return isContained;
            }
            string subsectionId;
            if (drSubsection["SubsectionId"] != DBNull.Value)
            {
                subsectionId = drSubsection["SubsectionId"].ToString();
            }
            else
            {
                subsectionId = string.Empty;
            }
            string stringTcid = drSubsection["TeachClassId"] == DBNull.Value ? string.Empty : drSubsection["TeachClassId"].ToString();
            int iWeekType = -1;
            string strWeekType = drSubsection["WeekType"] == DBNull.Value ? string.Empty : drSubsection["WeekType"].ToString();
            // An unparsable week type becomes 0 through TryParse.
            int.TryParse(strWeekType, out iWeekType);
            int iWeekIndex = 0;
            string strRowid = drSubsection["WeekNumber"] == DBNull.Value ? string.Empty : drSubsection["WeekNumber"].ToString();
            int.TryParse(strRowid, out iWeekIndex);
            string[] adminIds = null;
            string adminids = drSubsection["adminId"] == DBNull.Value ? string.Empty : drSubsection["adminId"].ToString();
            // adminId may hold several comma-separated ids; empty entries are dropped, and an
            // empty column leaves adminIds null so the activity checks below are skipped.
            adminIds = string.IsNullOrEmpty(adminids) ? null : adminids.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (iWeekType != (int)WeekTypeEnum.Null)
            {
                if (iWeekType == (int)WeekTypeEnum.All)
                {
                    isContained = true;
                }
                if (iWeekType == (int)WeekTypeEnum.Odd)
                {
                    if (iWeekIndex % 2 == 1)
                    {
                        isContained = true;
                    }
                }
                else if (iWeekType == (int)WeekTypeEnum.Even)
                {
                    if (iWeekIndex % 2 == 0)
                    {
                        isContained = true;
                    }
                }
                else if (iWeekType == (int)WeekTypeEnum.ScheduledNumber)
                {
                    // A start week of 0, as the SQL returns when no result exists, accepts every
                    // week; otherwise only weeks with the start week's parity pass. Example: start
                    // 4 accepts week 6 and rejects week 7.
                    if (numArrangeWeekStart == 0)
                    {
                        isContained = true;
                    }
                    else if (numArrangeWeekStart > 0 && iWeekIndex % 2 == numArrangeWeekStart % 2)
                    {
                        isContained = true;
                    }
                }
                // Runs for every week type other than Null, even after the week was rejected
                // above, and rebuilds the ignore map on each call.
                bool isIgnore = IsIgnoreweek(drSubsection, iWeekIndex);
                if (isIgnore)
                {
                    isContained = false;
                }
                if (ListActivities != null && adminIds != null)
                {
                    NewPkTeachingActivity getActive = null;
                    // Only the first activity of one of the row's admin classes in this week is
                    // examined; IS_PK 0 on it excludes the week.
                    getActive = ListActivities.FirstOrDefault(c => adminIds.Contains(c.TEACHING_ADMIN_CLASS_ID) && c.ACTIVITY_WEEK == iWeekIndex);
                    if (getActive != null && getActive.IS_PK == 0)
                    {
                        isContained = false;
                    }
                    // For teach classes linked to several admin classes, the first activity of any
                    // of them in this week with IS_PK 0 also excludes the week.
                    if (DictTcAdmin != null && DictTcAdmin.Count > 0 && DictTcAdmin.ContainsKey(stringTcid))
                    {
                        var adminVals = DictTcAdmin[stringTcid];
                        if (adminVals != null)
                        {
                            getActive = ListActivities.FirstOrDefault(c => adminVals.Contains(c.TEACHING_ADMIN_CLASS_ID) && c.ACTIVITY_WEEK == iWeekIndex);
                            if (getActive != null && getActive.IS_PK == 0)
                            {
                                isContained = false;
                            }
                        }
                    }
                    getActive = null;
                }
            }
            return isContained;
        }

    }

}
