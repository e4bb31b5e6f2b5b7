/*
 * Reads the data behind a left-hand tree panel from a local SQLite database and returns most of it
 * as DataTables. The tree shows classes by speciality and grade, teachers under organisation
 * units, rooms by type and building, and teaching classes by course. A comma-separated
 * management-domain string is stored per current user and term in Login_User_Domain.
 * GetPkTeachClass splits that string into the id array that GetNodesByClassMain and the
 * right-click searches use to keep only ids inside the domain. The lock methods move LOCK_TYPE of
 * schedule results between 1 and 2, expanding grouped teaching classes through QueryGroupClass
 * first. The status helpers compare subsection or slot counts to decide whether scheduling is
 * complete; the current user and term come from CommonConst.
 */
using CommonHelper;
using System;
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
    /// Each method runs its own query through db1, or through SQLiteDBHelper.Instance in the search
    /// methods, and shapes the result for one kind of tree or dialog.
    /// </summary>
    public class ServiceLeftTreeDao
    {
        #region constructor
        const string IsFinished = "IsFinished";
        /// <summary>
        /// Must equal the 'IsOptional' alias in the SQL of IsScheduleTeacher and isSchedulePlace,
        /// because both read the optional flag through this name.
        /// </summary>
        const string IsOptional = "IsOptional";
        /// <summary>
        /// Names of the status filters: all nodes, finished or unfinished nodes, each with or
        /// without optional courses.
        /// </summary>
        const string ArrangeStatusAll = "All";
        const string ArrangeStatusFinished = "Finished";
        const string ArrangeStatusFinishedWithOptional = "FinishedAndOptional";
        const string ArrangeStatusUnfinished = "UnFinished";
        const string ArrangeStatusUnfinishedWithOptional = "UnFinishedAndOptional";

        /// <summary>
        /// Connection helper used by every query here except the four Search*ItemCourse methods,
        /// which go to SQLiteDBHelper.Instance directly.
        /// </summary>
        SQLiteDBHelper db1;

        public ServiceLeftTreeDao()
        {
            if (null == db1)
            {
                // If reading the singleton throws, the exception is swallowed and db1 stays null,
                // so the first query through db1 fails instead of the constructor.
                try
                {
                    db1 = SQLiteDBHelper.Instance;
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// A call with no arguments resolves to the parameterless constructor, not this one. Here
        /// the default constructor runs first and otherDb then replaces db1 unconditionally,
        /// including when otherDb is null.
        /// </summary>
        public ServiceLeftTreeDao(SQLiteDBHelper otherDb=null) : this()
        {
            db1 = otherDb;
        }

        #endregion

        #region public

        public DataTable GetRootsByClass()
        {
            DataTable dataTable = new DataTable();
            // The condition 1=1 filters nothing, so every specialty row is returned with only its
            // id and name.
            string sqlStr = "SELECT id, name from PLATFORM_SYS_SPECIALTY where 1=1; ";

            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        public IEnumerable<PkTeachingAdminClassMiddle> GetPkTeachingAdminClassMiddle()
        {
            // The comma join is an inner join: a middle-table row whose PK_TEACH_CLASS_ID has no
            // PK_TEACH_CLASS row is left out, and the class name comes back as ClassName.
            string sqlStr = @"select middle.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID,
middle.PK_TEACH_CLASS_ID,
class.TEACH_CLASS_NAME as ClassName
from PK_TEACHING_ADMIN_CLASS_MIDDLE middle,PK_TEACH_CLASS class
 where middle.PK_TEACH_CLASS_ID=class.ID";

            return db1.SelectList<PkTeachingAdminClassMiddle>(sqlStr);
        }

        //获取管理域
        public string[] GetPkTeachClass()
        {
            // GetDomainString returns string.Empty rather than null when no row exists, so the
            // emptiness check below is what detects a missing domain.
            string classList = GetDomainString().ToString();

            if (string.IsNullOrEmpty(classList))
            {
                Log.SaveAs(this.GetType(), "XXXXXXXXXXXXX未获取到本地管理域XXXXXXXXXXX");
                // Returns null rather than an empty array; passed to GetNodesByClassMain, this
                // null turns domain filtering off.
                return null;
            }
            // Entries are not trimmed and empty entries are kept: "12,34" gives ["12","34"], while
            // "12, 34" gives "12" and " 34", and the second will not match id "34" in later
            // Contains checks.
            string[] codes = classList.Split(',');

            return codes;
        }

        //获取管理域字符串（逗号隔开）
        public string GetDomainString()
        {
            string domainString = string.Empty;

            // Keyed by the current user and term from CommonConst; the parameter named @trem
            // carries the term id.
            string sqlStr = "select DomainID from Login_User_Domain where AdminID=@uid AND PLATFORM_SYS_TERM_ID=@trem";

            SQLiteParameter[] parameters = new SQLiteParameter[]{
                new SQLiteParameter("@uid",CommonConst.UserId),
                new SQLiteParameter("@trem",CommonConst.TermId)
            };

            DataTable dt = db1.ExecuteDataTable(sqlStr, parameters);

            // Only the first matching row is read. A DBNull DomainID turns into an empty string
            // through ToString.
            if (dt.Rows.Count > 0)
            {
                domainString = dt.Rows[0]["DomainID"].ToString();
            }
            else
            {
                //没有说明本地数据库出现问题
                Log.SaveAs(this.GetType(), "#####本地数据库缺少管理域 #128#######");
            }

            return domainString;
        }

        //新增管理域数据
        public void InsertDataOrInitTable(string domainStr)
        {
            // An existence probe for the current user and term decides below between INSERT and
            // UPDATE, so the table holds at most one row per pair as long as only this method
            // writes it.
            string sqlStr = "Select AdminID from Login_User_Domain where AdminID=@uid and PLATFORM_SYS_TERM_ID=@trem";

            SQLiteParameter[] selectParameters = new SQLiteParameter[]{
                new SQLiteParameter("@uid",CommonConst.UserId),
                new SQLiteParameter("@trem",CommonConst.TermId)
            };

            object idObj = db1.ExecuteScalar(sqlStr, selectParameters);

            // A null or empty scalar counts as no row, which leads to the insert branch.
            if (idObj == null || string.IsNullOrEmpty(idObj.ToString()))
            {
                sqlStr = @"Insert into Login_User_Domain(AdminID,DomainID,DateTime,EXT1,PLATFORM_SYS_TERM_ID) values(@uid,@domain,@datertime,@EXT1,@trem)";

                SQLiteParameter[] uid = new SQLiteParameter[]{
                    new SQLiteParameter("@uid",CommonConst.UserId),
                    new SQLiteParameter("@domain",domainStr),
                    new SQLiteParameter("@datertime",DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")),
                    new SQLiteParameter("@EXT1",""),
                    new SQLiteParameter("@trem",CommonConst.TermId)
                };

                int result = db1.ExecuteNonQuery(sqlStr, uid);

                // A failed insert is only logged; the caller gets no exception and no return
                // value.
                if (result <= 0)
                {
                    Log.SaveAs(this.GetType(), "XXXXXXXXXXXXXX管理域表插入失败XXXXXXXXX");
                }
            }
            else
            {
                // The update replaces the whole comma-separated domain string; it does not merge
                // with the ids already stored.
                sqlStr = "Update Login_User_Domain set DomainID=@domain where AdminID=@uid and PLATFORM_SYS_TERM_ID=@trem";

                SQLiteParameter[] updateParameters = new SQLiteParameter[]{
                    new SQLiteParameter("@domain",domainStr),
                    new SQLiteParameter("@uid",CommonConst.UserId),
                    new SQLiteParameter("@trem",CommonConst.TermId)
                };

                int result = db1.ExecuteNonQuery(sqlStr, updateParameters);

                if (result <= 0)
                {
                    Log.SaveAs(this.GetType(), "XXXXXXXXXXXXXX管理域更新失败XXXXXXXXX");
                }
            }
        }

        public DataTable GetNodesByClassMain(string termId, string[] adminDomain = null)
        {
            DataTable dataTable = null;

            // An empty termId returns null, not an empty table, so callers must check for null.
            if (string.IsNullOrEmpty(termId)) return dataTable;

            // Both branches pass the same value onward: the domain array, or null when none was
            // given.
            bool isAdminDomain = true;

            if (adminDomain == null)
            {
                isAdminDomain = false;
            }

            if (isAdminDomain)
            {
                dataTable = GetNodesByClass(termId, adminDomain);
            }
            else
            {
                dataTable = GetNodesByClass(termId, null);
            }

            return dataTable;
        }

        #region private

        /// <summary>
        /// termId is received but not used in the query, so classes of every term come back. The
        /// inner joins drop any admin class without a matching specialty or grade, and the left
        /// join keeps a class whose enroll type has no ENROLL_TYPE dictionary entry, with an empty
        /// name.
        /// </summary>
        DataTable GetNodesByClass(string termId, string[] adminDomain)
        {
            DataTable dataTable = new DataTable();
            string sqlStr = "";

            sqlStr = @"select 
s.ID as SpecialityId /*所属专业ID*/
, s.Name as SpecialityName /*专业名称*/
, c.ID as AdminClassId /*教学行政班ID*/
, IFNULL(c.Name, '') as AdminClassName /*教学行政班名称*/
, IFNULL(c.ENROLL_TYPE_ID,'') as EnrollTypeId/*招生类型ID*/
, IFNULL(dict.DICT_NAME,'') as EnrollTypeName/*招生类型名称*/
, IFNULL(g.ID, '') as GradeId
, g.Year as Year /*年级年份*/
, g.Name as YearName /*年级名称*/
, g.Status as Status /*停用状态*/
                        from PLATFORM_SYS_SPECIALTY s /*系统专业*/  
                         join COURSE_PLAN_TEACHING_ADMIN_CLASS c on c.PLATFORM_SYS_SPECIALTY_ID = s.ID     /*教学行政班*/
                         join PLATFORM_SYS_GRADE g on c.PLATFORM_SYS_GRADE_ID = g.ID     /*系统年级*/
                         left join platform_common_dictionary dict on dict.DICT_CODE=c.ENROLL_TYPE_ID and dict.DICT_TYPE_KEY='ENROLL_TYPE'
";
            try
            {
                // The expression column is computed by the DataTable itself and is never written
                // to the database; it joins the two ids with an underscore.
                dataTable = db1.ExecuteDataTable(sqlStr);
                // The class tree groups its second level by speciality and grade.
                dataTable.Columns.Add("SpecialAndGradeID", typeof(string), "SpecialityId + '_' + GradeId");
            }
            catch (Exception ex)
            {
                throw ex;
            }


            // Walks backwards so that RemoveAt does not shift the rows still to be visited.
            for (int idx = dataTable.Rows.Count - 1; idx >= 0; idx--)
            {
                DataRow row = dataTable.Rows[idx];
                // Rows whose GradeId is DBNull are removed whether or not a domain is given.
                if (row["GradeId"] == DBNull.Value)
                {
                    dataTable.Rows.RemoveAt(idx);
                    continue;
                }

                // With no domain array, every row that has a grade is kept.
                if (adminDomain == null) continue;

                //如果有专属管理域，需要去掉非专属的教学班
                string adminId = row["AdminClassId"]==null?"":row["AdminClassId"].ToString();

                if (!adminDomain.Contains(adminId))
                {
                    dataTable.Rows.RemoveAt(idx);
                    continue;
                }
            }

            return dataTable;
        }


        //树左老师
        public DataTable GetNodesByTeacher(string dimstion = "1")
        {
            DataTable dataTable = new DataTable();

            string sqlStr = @"
select 
 c1.id orgId
 , c1.ORG_NO as 'ORG_NO'  /*部门编号作为连接字*/
 , c1.PARENT_NO orgParentId
 , c1.Name orgName
 , sys.id teacherId
 , sys.Name teacherName
 , sys.Type teachType
 ,c1.PLATFORM_SYS_DIMENSION_ID as dimensionId /*老师维度,1是行政线，2教学线*/
from ( SELECT 
        org.id  ,org.ORG_NO ,org.PARENT_NO ,org.NAME, org.PLATFORM_SYS_DIMENSION_ID
        from PLATFORM_SYS_ORG org) c1
left join PLATFORM_SYS_ORG_ASSIGN ass on ass.PLATFORM_SYS_ORG_NO = c1.[ORG_NO]
  left join  PLATFORM_SYS_USER sys on sys.ID = ass.PLATFORM_SYS_USER_ID 
WHERE  dimensionId =@dimension -- --行政纬度Id";

            try
            {
                // The WHERE clause filters on the select alias dimensionId, which SQLite accepts;
                // the string default "1" is bound as the dimension value.
                dataTable = db1.ExecuteDataTable(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@dimension", dimstion) });
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        //获取老师组织结构
        public DataTable GetOrgRows()
        {
            DataTable dataTable = new DataTable();
            // Only organisation columns are selected, so DISTINCT collapses the duplicates that
            // the user joins create for units with several assigned users. Units of all dimensions
            // are returned.
            string sqlStr = @"
select DISTINCT 
c1.ORG_NO as 'ORG_NO'  /*部门编号作为连接字*/
 , c1.Name orgName 
 , c1.PARENT_NO as 'orgParentId'
 ,c1.PLATFORM_SYS_DIMENSION_ID as dimensionId /*维度*/
from ( SELECT 
        org.id  ,org.ORG_NO ,org.PARENT_NO ,org.NAME,org.PLATFORM_SYS_DIMENSION_ID
        from PLATFORM_SYS_ORG org) c1
left join PLATFORM_SYS_ORG_ASSIGN ass on ass.PLATFORM_SYS_ORG_NO = c1.[ORG_NO]
  left join  PLATFORM_SYS_USER sys on sys.ID = ass.PLATFORM_SYS_USER_ID";

            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        /// <summary>
        /// Returns true when every subsection of the teacher has IS_SETTING_OVER = 1, and sets
        /// isOptional when any of the teacher's teaching classes has an elective type containing
        /// 选修. The teacher is matched by substring on MAJOR_TEA_ID_STR, so any id string containing
        /// teacherId matches.
        /// </summary>
        internal bool IsScheduleTeacher(string teacherId, out bool isOptional)
        {
            bool isFinished = true;
            isOptional = false;
            DataTable schdyleStatus = new DataTable();
            // In SQLite, LIKE(pattern, text) is the function form of text LIKE pattern. It yields
            // 1 when the concatenated elective types contain the pattern, and IFNULL turns the
            // NULL from an empty GROUP_CONCAT into 0.
            string sqlStr = @" 
select 
 count(sub.ID) '分段数'
,(select count(id) from pk_Subsection s where s.IS_SETTING_OVER = 1 and s.MAJOR_TEA_ID_STR = sub.MAJOR_TEA_ID_STR) '已完成分段'
,IFNULL( (select    
         LIKE('%选修%', GROUP_CONCAT(ptc.ELECTIVE_TYPE))
        from KC_COURSE c
        join PK_TEACH_CLASS ptc on ptc.KC_COURSE_ID = c.ID 
        join PK_SUBSECTION sub on sub.PK_TEACH_CLASS_ID = ptc.ID
        where MAJOR_TEA_ID_STR like '%' || @teacherId || '%'), 0)   'IsOptional'  /*此处查询是否带选修课,1--带有选修课程，0--不带选修课*/

from pk_Subsection sub
where sub.MAJOR_TEA_ID_STR like '%' || @teacherId || '%'";
            try
            {
                // Any query error is swallowed, leaving the empty table created above, which the
                // check below treats as finished.
                schdyleStatus = db1.ExecuteDataTable(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@teacherId", teacherId) });
            }
            catch (Exception) { }
            // An aggregate query without GROUP BY returns one row even when nothing matches, so
            // this branch is reached when the query failed rather than when the teacher has no
            // subsections.
            if (schdyleStatus == null || schdyleStatus.Rows.Count == 0)//使用之前没有排过课的老师，应该查询出的数量为0,不再继续执行
            {
                schdyleStatus.Dispose();
                return isFinished;
            }

            // With 4 subsections of which 4 are finished the method returns true, and with 4 and 3
            // it returns false. A teacher with no subsections gets 0 and 0 and so counts as
            // finished.
            int num = Convert.ToInt32(schdyleStatus.Rows[0]["分段数"]);
            int numOver = Convert.ToInt32(schdyleStatus.Rows[0]["已完成分段"]);
            if (numOver < num)
            {
                isFinished = false;
            }
            int numOption = 0;
            numOption = Convert.ToInt32(schdyleStatus.Rows[0][IsOptional]);
            // Only the value 1 marks the teacher as having optional courses; 0 or any other value
            // leaves isOptional false.
            if (numOption == 1)
            {
                isOptional = true;
            }
            schdyleStatus.Clear();
            schdyleStatus.Dispose();
            return isFinished;
        }

        //树左面板--场地
        public DataTable GetNodesByPlace()
        {
            DataTable dataTable = new DataTable();

            // The inner joins keep only rooms that have a building and a type listed under
            // CLASS_ROOM_TYPE in the dictionary; the building's organisation number comes back as
            // orgNo.
            string sqlStr = @"
SELECT r.ID as cId,r.NAME as cName,r.TYPE as Type,d.DICT_NAME as typeName,r.PLATFORM_SYS_BUILDING_ID as bId
,b.NAME as bName,b.PLATFORM_SYS_ORG_ORG_NO as orgNo
FROM platform_sys_class_room r 
JOIN platform_sys_building b ON r.PLATFORM_SYS_BUILDING_ID = b.ID
JOIN platform_common_dictionary d ON d.DICT_CODE = r.TYPE AND d.DICT_TYPE_KEY = 'CLASS_ROOM_TYPE';";
            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
                // The place tree groups rooms by type and building.
                dataTable.Columns.Add("TypeBuildingID", typeof(string), "Convert(Type, 'System.String') + '_' + bId");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        //树左面板--场地类型（有教室的类型）
        public DataTable GetNodesBuilding()
        {
            // DISTINCT returns each room type once, and only types that at least one room uses,
            // with their dictionary names.
            string sqlStr = @"
SELECT DISTINCT r.TYPE as Type,d.DICT_NAME as typeName
FROM platform_sys_class_room r 
JOIN platform_common_dictionary d ON d.DICT_CODE = r.TYPE AND d.DICT_TYPE_KEY = @typeKey;";
            return db1.ExecuteDataTable(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@typeKey", "CLASS_ROOM_TYPE") });
        }

        //场地组装
        internal bool isSchedulePlace(string placeId, out bool isOptional)
        {
            bool isFinished = true;
            isOptional = false;
            DataTable schdyleStatus = new DataTable();
            string sqlStr = @" 
select 
 count(sub.ID) '分段数'
,(select count(id) from PK_SUBSECTION s where s.IS_SETTING_OVER = 1 and s.CLASS_ROOM_ID_STR = sub.CLASS_ROOM_ID_STR) '已完成分段'
,IFNULL( (select    
         LIKE('%选修%', GROUP_CONCAT(ptc.ELECTIVE_TYPE))
        from KC_COURSE c
        join PK_TEACH_CLASS ptc on ptc.KC_COURSE_ID = c.ID  
        join PK_SUBSECTION sub on sub.PK_TEACH_CLASS_ID = ptc.ID
        where CLASS_ROOM_ID_STR like '%' || @placeId || '%'), 0)   'IsOptional'  /*此处查询是否带选修课,1--带有选修课程，0--不带选修课*/
from PK_SUBSECTION sub
where sub.CLASS_ROOM_ID_STR like '%' || @placeId || '%'";
            schdyleStatus = db1.ExecuteDataTable(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@placeId", placeId) });
            // The aggregate always yields one row, so Rows[0] exists whenever the query ran; a
            // room with no subsections gives 0 and 0 and counts as finished.
            int num = Convert.ToInt32(schdyleStatus.Rows[0]["分段数"]);
            int numOver = Convert.ToInt32(schdyleStatus.Rows[0]["已完成分段"]);
            if (numOver < num)
            {
                isFinished = false;
            }
            int numOption = 0;
            numOption = Convert.ToInt32(schdyleStatus.Rows[0][IsOptional]);
            if (numOption == 1)
            {
                isOptional = true;
            }
            schdyleStatus.Clear();
            schdyleStatus.Dispose();
            return isFinished;
        }

        #endregion

        #endregion

        #region 批量移除左侧树节点

        public DataTable GetBatchRemoveWindowByClass()
        {
            DataTable dataTable = new DataTable();

            // Starts from grades and left-joins classes and specialties, so a grade without any
            // admin class still appears, with null class and speciality columns. gradeTypeName
            // joins the grade name and the enroll type id with '--': grade G1 and type 3 give
            // "G1--3", and a missing type gives "G1--".
            string sqlStr = @"
SELECT 
  g.[ID] as gradeId /*年级id*/
,IFNULL(g.[NAME],'') || '--' || IFNULL(ac.ENROLL_TYPE_ID,'') as gradeTypeName
,ac.[ID] as adminId /*教学行政班id*/
, ac.[NAME] as adminName
,s.[ID] as specialityId /*专业id*/
,s.[NAME] as specialityName

 from PLATFORM_SYS_GRADE g
left join COURSE_PLAN_TEACHING_ADMIN_CLASS ac on ac.PLATFORM_SYS_GRADE_ID = g.[ID]
left join PLATFORM_SYS_SPECIALTY s on s.[ID] = ac.PLATFORM_SYS_SPECIALTY_ID";

            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        /// <summary>
        /// 获取教学班
        /// </summary>
        /// <returns></returns>
        public DataTable GetMainCourse()
        {
            DataTable dataTable = new DataTable();

            // The inner join to pk_subsection repeats a teaching class once per subsection and
            // drops classes that have none. Names containing 周课 are excluded, and NULL execute
            // term or term count default to 1 while a NULL elective type defaults to 4. For
            // CourseName, a practical class (type 2) with 1 term gives "Name(实)", with term 2 of 3
            // "Name(实)2/3", a theory class with term 2 of 3 "Name 2/3", and theory with 1 term
            // just "Name".
            string sqlStr = @"SELECT
  c.[ID] as AcID,
 c.[TEACH_CLASS_NAME] as ClassName  /*教学班Name*/
 ,IFNULL(k.COURSE_NO,'') as CourseNo/*课程编号*/
 ,IFNULL(c.EXECUTE_TERM,1) as ExecuteTerm/*执行学期*/
 ,IFNULL(k.TERM_NUMBER,1) as TermNumber/*学期总数*/
 ,IFNULL(c.ELECTIVE_TYPE,4) as ElectiveType, /*课程性质,1必修、2指定选修、3任意选修'*/
 c.[KC_COURSE_ID] as CourseId, /*课程id*/
CASE
WHEN c.ELECTIVE_TYPE = 1 THEN
	'必修课'
WHEN c.ELECTIVE_TYPE = 2 THEN
	'指定选修课'
WHEN c.ELECTIVE_TYPE = 3 THEN
	'任意选修课'
ELSE
'未知课程性质'
END AS ElectiveName
 ,c.[TEACH_TYPE] as TeachType, /*授课方式,1理论、2实操*/ 
CASE 
WHEN (c.TEACH_TYPE = 2 AND k.TERM_NUMBER = 1) THEN
k.[COURSE_NAME] ||'(实)'
WHEN (c.TEACH_TYPE = 2 AND k.TERM_NUMBER != 1) THEN
k.[COURSE_NAME] ||'(实)'|| c.[EXECUTE_TERM]||'/'||k.[TERM_NUMBER]
WHEN (c.TEACH_TYPE =1 AND k.TERM_NUMBER != 1) THEN
k.[COURSE_NAME] || ' ' ||c.[EXECUTE_TERM]||'/'||k.[TERM_NUMBER]
WHEN (c.TEACH_TYPE =1 AND k.TERM_NUMBER = 1) THEN
k.[COURSE_NAME]
ELSE
k.[COURSE_NAME] || ' ' ||'XXXX'
END AS CourseName
 from PK_TEACH_CLASS c 
 left join KC_COURSE k on k.[ID] = c.[KC_COURSE_ID]
 join pk_subsection s on s.PK_TEACH_CLASS_ID = c.[ID]
where c.[ID] in({0}) AND c.[TEACH_CLASS_NAME] NOT LIKE '%周课%'";
            try
            {
                // Only teaching classes whose ids are in CommonConst.AdminDomainTeachClassId are
                // read; ConcatListSQLData builds the IN list, which string.Format puts into the
                // {0} slot.
                string ids = CommonHelper.DataHelper.ConcatListSQLData(CommonConst.AdminDomainTeachClassId);

                dataTable = db1.ExecuteDataTable(string.Format(sqlStr, ids));
                // The course tree keys its course nodes by course and elective type.
                dataTable.Columns.Add("CourseIdAndType", typeof(string), "CourseId + '_' + Convert(ElectiveType, 'System.String')");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        public DataTable GetBatchRemoveWindowByCourse()
        {
            DataTable dataTable = new DataTable();

            // Every teaching class is returned, with the left join keeping classes whose course is
            // missing. ElectiveName and TeachName turn the numeric codes into display text, and
            // TeachName is NULL for a teach type other than 1 or 2.
            string sqlStr = @"SELECT
  c.[ID] as AcID
 ,IFNULL(k.TERM_NUMBER,'') as TermNumber/*课程编号*/
 ,IFNULL(k.COURSE_NO,'') as CourseNo/*课程编号*/
 ,IFNULL(c.EXECUTE_TERM,1) as ExecuteTerm/*执行学期*/
 ,IFNULL(k.TERM_NUMBER,1) as TermNumber/*学期总数*/
 ,IFNULL(c.ELECTIVE_TYPE,4) as ElectiveType, /*课程性质,1必修、2指定选修、3任意选修'*/
 c.[KC_COURSE_ID] as CourseId /*课程id*/
,k.[COURSE_NAME] as CourseName, /*课程名称*/
CASE
WHEN c.ELECTIVE_TYPE = 1 THEN
	'必修课'
WHEN c.ELECTIVE_TYPE = 2 THEN
	'指定选修课'
WHEN c.ELECTIVE_TYPE = 3 THEN
	'任意选修课'
ELSE
'未知课程性质'
END AS ElectiveName
 ,c.[TEACH_TYPE] as TeachType, /*授课方式,1理论、2实操*/ 
CASE
WHEN c.TEACH_TYPE = 1 THEN
	'理论'
WHEN c.TEACH_TYPE = 2 THEN
	'实操'
END AS TeachName
 from PK_TEACH_CLASS c 
 left join KC_COURSE k on k.[ID] = c.[KC_COURSE_ID]
";

            //使用数据库连接
            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
                // The course nodes of the tree group the teaching classes by course.
                dataTable.Columns.Add("GroupKeyID", typeof(string), "CourseId");
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        public DataTable GetBatchRemoveWindowByTeacher()
        {
            DataTable dataTable = new DataTable();

            // Like GetNodesByTeacher, but across all dimensions, with a display label: dimension
            // '1' and '2' get their line names, and any other value gets an empty string.
            string sqlStr = @"
select 
 c1.id orgId
 , c1.ORG_NO as 'ORG_NO'  /*部门编号作为连接字*/
 , c1.PARENT_NO orgParentId
 , c1.Name orgName
 , sys.id teacherId
 , sys.Name teacherName
 , sys.Type teachType
 ,c1.PLATFORM_SYS_DIMENSION_ID as 'dimensionId'
 , CASE WHEN c1.PLATFORM_SYS_DIMENSION_ID='1' THEN '行政线纬度'
        WHEN c1.PLATFORM_SYS_DIMENSION_ID='2' THEN '教学线纬度'
        ELSE ''
   END AS dimension
from ( SELECT 
        org.id  ,org.ORG_NO ,org.PARENT_NO ,org.NAME, org.PLATFORM_SYS_DIMENSION_ID PLATFORM_SYS_DIMENSION_ID
        from PLATFORM_SYS_ORG org) c1
left join PLATFORM_SYS_ORG_ASSIGN ass on ass.PLATFORM_SYS_ORG_NO = c1.[ORG_NO]
  left join  PLATFORM_SYS_USER sys on sys.ID = ass.PLATFORM_SYS_USER_ID";

            try
            {
                dataTable = db1.ExecuteDataTable(sqlStr);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dataTable;
        }

        #endregion
        #region 右键搜索

        /// <summary>
        /// Dispatches to the query for the tree item's type; any other item type gets an empty
        /// list. In every branch adminDomain limits the results to teaching class ids inside the
        /// domain.
        /// </summary>
        public IEnumerable<PkScheduleResultsClient> SearchItemCourse(TreeItemType itemType, string itemObjectId, string termId, string[] adminDomain)
        {
            switch (itemType)
            {
                case TreeItemType.Class:
                    return SearchClassItemCourse(itemObjectId, termId, adminDomain);
                case TreeItemType.Teacher:
                    return SearchTeacherItemCourse(itemObjectId, termId, adminDomain);
                case TreeItemType.ClassRoom:
                    return SearchClassRoomItemCourse(itemObjectId, termId, adminDomain);
                case TreeItemType.Course:
                    return SearchCourseItemCourse(itemObjectId, termId, adminDomain);
                default:
                    return new List<PkScheduleResultsClient>();
            }
        }
        IEnumerable<PkScheduleResultsClient> SearchClassItemCourse(string classId, string termId, string[] adminDomain)
        {
            // The class is matched by substring on TEACHING_ADMIN_CLASS_ID_STR within the given
            // term. The left joins keep results without a teaching class or course, and the filter
            // below removes them.
            string sqlStr = @"select
                result.ID,
                result.WEEK,
                result.DAY,
                result.KNOB,
                result.LOCK_TYPE,
                result.PK_TEACH_CLASS_ID,
                course.ID as CourseId,
                course.COURSE_NAME as CourseName,
                result.IS_ADJUST /* 课程类型【1：V8调课；X：其它类型】 */
                from PK_SCHEDULE_RESULTS_CLIENT result
                left join PK_TEACH_CLASS class on class.ID=result.PK_TEACH_CLASS_ID
                left join KC_COURSE course on course.ID=class.KC_COURSE_ID
                where result.PLATFORM_SYS_TERM_ID=@termId 
                and result.TEACHING_ADMIN_CLASS_ID_STR like '%' || @classId || '%'
                ";

            var lstResult = SQLiteDBHelper.Instance.SelectList<PkScheduleResultsClient>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@termId", termId), new SQLiteParameter("@classId", classId) });
            if (null != lstResult)
            {
                // Removes results with no course id and results whose teaching class is not in
                // adminDomain, in place on the returned list.
                lstResult.RemoveAll(m =>
                {
                    if (string.IsNullOrEmpty(m.CourseId))
                    {
                        return true;
                    }
                    if (!adminDomain.Contains(m.PK_TEACH_CLASS_ID))
                    {
                        return true;
                    }
                    return false;
                });
            }

            return lstResult;
        }
        IEnumerable<PkScheduleResultsClient> SearchTeacherItemCourse(string teacherId, string termId, string[] adminDomain)
        {
            // The teacher matches when the id appears as a substring in either the main or the
            // assisting teacher string.
            string sqlStr = @"select
                result.ID,
                result.WEEK,
                result.DAY,
                result.KNOB,
                result.LOCK_TYPE,
                result.PK_TEACH_CLASS_ID,
                course.ID as CourseId,
                course.COURSE_NAME as CourseName,
                result.IS_ADJUST /* 课程类型【1：V8调课；X：其它类型】 */
                from PK_SCHEDULE_RESULTS_CLIENT result
                left join PK_TEACH_CLASS class on class.ID=result.PK_TEACH_CLASS_ID
                left join KC_COURSE course on course.ID=class.KC_COURSE_ID
                where result.PLATFORM_SYS_TERM_ID=@termId 
                and (result.MAJOR_TEA_ID_STR like '%' || @teacherId || '%' or result.ADJUVANT_TEA_ID_STR like '%' || @teacherId || '%')
                ";

            var lstResult = SQLiteDBHelper.Instance.SelectList<PkScheduleResultsClient>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@termId", termId), new SQLiteParameter("@teacherId", teacherId) });

            if (null != lstResult)
            {
                // Same in-place filtering as in SearchClassItemCourse: no course id, or a teaching
                // class outside the domain, means removal.
                lstResult.RemoveAll(m =>
                {
                    if (string.IsNullOrEmpty(m.CourseId))
                    {
                        return true;
                    }
                    if (!adminDomain.Contains(m.PK_TEACH_CLASS_ID))
                    {
                        return true;
                    }
                    return false;
                });
            }
            return lstResult;
        }
        IEnumerable<PkScheduleResultsClient> SearchClassRoomItemCourse(string roomId, string termId, string[] adminDomain)
        {
            // The room is matched by substring on CLASS_ROOM_ID_STR within the given term.
            string sqlStr = @"select
                result.ID,
                result.WEEK,
                result.DAY,
                result.KNOB,
                result.LOCK_TYPE,
                result.PK_TEACH_CLASS_ID,
                course.ID as CourseId,
                course.COURSE_NAME as CourseName,
                result.IS_ADJUST /* 课程类型【1：V8调课；X：其它类型】 */
                from PK_SCHEDULE_RESULTS_CLIENT result
                left join PK_TEACH_CLASS class on class.ID=result.PK_TEACH_CLASS_ID
                left join KC_COURSE course on course.ID=class.KC_COURSE_ID
                where result.PLATFORM_SYS_TERM_ID=@termId 
                and result.CLASS_ROOM_ID_STR like '%' || @roomId || '%'
                ";

            var lstResult = SQLiteDBHelper.Instance.SelectList<PkScheduleResultsClient>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@termId", termId), new SQLiteParameter("@roomId", roomId) });

            if (null != lstResult)
            {
                lstResult.RemoveAll(m =>
                {
                    if (string.IsNullOrEmpty(m.CourseId))
                    {
                        return true;
                    }
                    if (!adminDomain.Contains(m.PK_TEACH_CLASS_ID))
                    {
                        return true;
                    }
                    return false;
                });
            }
            return lstResult;
        }
        IEnumerable<PkScheduleResultsClient> SearchCourseItemCourse(string courseId, string termId, string[] adminDomain)
        {
            // Unlike the other searches, the course is matched by exact id, and the condition on
            // course.ID makes the left join to KC_COURSE behave as an inner join.
            string sqlStr = @"select
                result.ID,
                result.WEEK,
                result.DAY,
                result.KNOB,
                result.LOCK_TYPE,
                result.PK_TEACH_CLASS_ID,
                course.ID as CourseId,
                course.COURSE_NAME as CourseName,
                result.IS_ADJUST /* 课程类型【1：V8调课；X：其它类型】 */
                from PK_SCHEDULE_RESULTS_CLIENT result
                left join PK_TEACH_CLASS class on class.ID=result.PK_TEACH_CLASS_ID
                left join KC_COURSE course on course.ID=class.KC_COURSE_ID
                where result.PLATFORM_SYS_TERM_ID=@termId 
                and course.ID=@courseId
                ";

            var lstResult = SQLiteDBHelper.Instance.SelectList<PkScheduleResultsClient>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@termId", termId), new SQLiteParameter("@courseId", courseId) });
            if (null != lstResult)
            {
                lstResult.RemoveAll(m =>
                {
                    if (string.IsNullOrEmpty(m.CourseId))
                    {
                        return true;
                    }
                    if (!adminDomain.Contains(m.PK_TEACH_CLASS_ID))
                    {
                        return true;
                    }
                    return false;
                });
            }
            return lstResult;
        }

        /// <summary>
        /// Locking sets LOCK_TYPE 2 only on rows that are at 0 or 1, and unlocking sets 1 only on
        /// rows at 2, so rows in other states are left alone.
        /// </summary>
        public void LockSchool(IEnumerable<string> ids, bool isLock)
        {
            string sqlStr = string.Empty;
            if (isLock)
            {
                sqlStr = "update PK_SCHEDULE_RESULTS_CLIENT set LOCK_TYPE=2 where ID='{0}' and LOCK_TYPE in (0,1)";
            }
            else
            {
                sqlStr = "update PK_SCHEDULE_RESULTS_CLIENT set LOCK_TYPE=1 where ID='{0}' and LOCK_TYPE=2";
            }

            // The template's {0} slot takes one id, and BatchExecuteOneValueSql receives it with
            // the full id list.
            db1.BatchExecuteOneValueSql(sqlStr, ids.ToList());
        }
        /// <summary>
        /// dictClass maps a teaching class id to the week numbers to lock or unlock. For each entry
        /// the class is expanded to its group, and the current term's results for those classes and
        /// weeks whose lock state can change are collected. Their ids are de-duplicated, updated
        /// and recorded as one LockClass operation. The method returns the ids that were changed,
        /// or an empty list when there was no input or no result.
        /// </summary>
        public List<string> LockWeekSchoolOfClass(Dictionary<string, List<int>> dictClass, bool isLock)
        {
            List<string> canLockIds = new List<string>();
            if (null == dictClass || !dictClass.Any())
            {
                return canLockIds;
            }
            string sqlStr = string.Empty;
            // All schedule results of the current term are loaded once and filtered in memory for
            // every dictionary entry.
            var schoolResults = ScheduleResultDao.SearchScheduleInfo(CommonConst.TermId);
            if (null == schoolResults || !schoolResults.Any())
            {
                return canLockIds;
            }
            if (isLock)
            {
                // Unlike LockSchool, these UPDATEs carry no LOCK_TYPE condition; the eligible
                // states are chosen in memory below.
                sqlStr = "update PK_SCHEDULE_RESULTS_CLIENT set LOCK_TYPE=2 where ID='{0}'";
            }
            else
            {
                sqlStr = "update PK_SCHEDULE_RESULTS_CLIENT set LOCK_TYPE=1 where ID='{0}'";
            }

            List<string> lstSql = new List<string>();
            foreach (var pair in dictClass)
            {
                // ToList runs the lazy iterator here, so its queries execute once per dictionary
                // entry and not once per result checked.
                var lstClassIds = QueryGroupClass(pair.Key).ToList();
                List<string> lstResult = new List<string>();
                if (isLock)
                {
                    lstResult = schoolResults.Where(item =>
                    {
                        if (lstClassIds.Contains(item.PK_TEACH_CLASS_ID))
                        {
                            if (pair.Value.Contains(item.WEEK))
                            {
                                // Locking takes results at LOCK_TYPE 0 or 1. For example, with
                                // {"A":[3,4]} and A grouped with B, the results of A and B in
                                // weeks 3 and 4 that are not yet locked are collected.
                                return item.LOCK_TYPE <= 1;
                            }
                        }
                        return false;

                    }).Select(item => item.ID).ToList();
                }
                else
                {
                    lstResult = schoolResults.Where(item =>
                    {
                        if (lstClassIds.Contains(item.PK_TEACH_CLASS_ID))
                        {
                            if (pair.Value.Contains(item.WEEK))
                            {
                                return item.LOCK_TYPE == 2;
                            }
                        }
                        return false;

                    }).Select(item => item.ID).ToList();
                }
                if (lstResult.Any())
                {
                    canLockIds.AddRange(lstResult);
                }
            }
            // Two entries from the same group expand to the same classes, so the same result id
            // can be collected twice; Distinct removes the duplicates before the UPDATEs are
            // built.
            canLockIds = canLockIds.Distinct().ToList();
            if(canLockIds.Any())
            {
                foreach(var item in canLockIds)
                {
                    lstSql.Add(string.Format(sqlStr, item));
                }
                db1.BatchExcuteSql(lstSql);
                ScheduleResultDao mgr = new ScheduleResultDao();
                // The operation is recorded only after the batch update and only when at least one
                // id changed.
                mgr.CommitScheduleOperate(canLockIds, ScheduleResultOperateType.LockClass);
            }
            
            return canLockIds;
        }
        /// <summary>
        /// An iterator: nothing runs until it is enumerated. It yields just classId when the class
        /// is not found, when TEACH_CLASS_TYPE is 1, when there is no group id, or when the group
        /// query finds nothing. Otherwise it yields every class with the same PK_GROUP_ID, which
        /// includes the class itself.
        /// </summary>
        public IEnumerable<string> QueryGroupClass(string classId)
        {
            string sqlStr = "select * from pk_teach_class where ID=@classId";
            var lstClasses = db1.SelectList<PkTeachClass>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@classId", classId) });
            if (null == lstClasses || !lstClasses.Any())
            {
                yield return classId;
                yield break;
            }
            var entity = lstClasses.First();
            if (entity.TEACH_CLASS_TYPE == 1)
            {
                yield return classId;
                yield break;
            }
            string groupId = entity.PK_GROUP_ID;
            if (string.IsNullOrEmpty(groupId))
            {
                yield return classId;
                yield break;
            }
            sqlStr = "select * from pk_teach_class where PK_GROUP_ID=@groupId";
            var lstGroupClass = db1.SelectList<PkTeachClass>(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@groupId", groupId) });
            if (null == lstGroupClass || !lstGroupClass.Any())
            {
                yield return classId;
                yield break;
            }
            foreach (var item in lstGroupClass)
            {
                yield return item.ID;
            }
        }

        #endregion
        /// <summary>
        /// For each subsection, the total required slots are WEEK_HOUR times the number of weeks,
        /// compared with the slots arranged in the term. WEEK_HOUR 2 over weeks 1–10 needs 20; 20
        /// arranged gives 1, while 18 or 22 give 0. filter is placed as raw SQL after the derived
        /// table and can use its SectionId, AdminClassId, ClassroomId, TeacherId and WeekHour
        /// columns.
        /// </summary>
        public bool GetUpdatedStatus(string termId, string filter)
        {//计算未排完的课程分段
            bool hasUpdated = false;
            string sqlStr = @"
SELECT 
  IFNULL(CASE WHEN WeekHour - KnobArranged=0 THEN 1
              WHEN WeekHour - KnobArranged>0 THEN 0
              ELSE 0
         END, 0) as result /*result=1 已排完，result=0 没有排完*/
FROM
    (
    select 
        s.ID as 'SectionId'
     , (select COURSE_PLAN_TEACHING_ADMIN_CLASS_ID from pk_teaching_admin_class_middle middle where middle.PK_TEACH_CLASS_ID = t.ID limit 1) as 'AdminClassId'
     , s.CLASS_ROOM_ID_STR as 'ClassroomId'
     , s.MAJOR_TEA_ID_STR as 'TeacherId'
     , s.WEEK_HOUR * (s.WEEK_END - s.WEEK_BEGIN+1) as 'WeekHour' /*calculate all weeks units*/ 
     , (select count(id) from PK_SCHEDULE_RESULTS_CLIENT where PLATFORM_SYS_TERM_ID = @termId and PK_SUBSECTION_ID = s.ID) as 'KnobArranged'
    from PK_SUBSECTION s
    join PK_TEACH_CLASS t on t.PLATFORM_SYS_TERM_ID = s.PLATFORM_SYS_TERM_ID and t.id = s.PK_TEACH_CLASS_ID
    join KC_COURSE c on c.ID = t.KC_COURSE_ID
    ) t
{0}  /*filter filled by outer.*/
";
            sqlStr = string.Format(sqlStr, filter);
            int result = 0;
            object objResult = null;

            // ExecuteScalar reads only the first row's result, so the method reports the state of
            // whichever subsection comes first after the filter.
            objResult = db1.ExecuteScalar(sqlStr, new SQLiteParameter[] { new SQLiteParameter("@termId", termId) });
            // A null scalar converts to 0, so an empty result reports not updated.
            result = Convert.ToInt32(objResult);
            if (result == 1)
            {
                hasUpdated = true;
            }

            return hasUpdated;
        }

    }
}
