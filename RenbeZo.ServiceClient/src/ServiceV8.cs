/*
 * Wraps the HTTP interface of a remote scheduling server for a desktop client and mirrors much of
 * its data into a local SQLite store. Each request method builds a Hashtable of parameters (term,
 * user, version, access token), sends it through WebRequestHelper to a path under the server
 * prefix, deserializes the JSON reply and tests its status string with CheckStatus. Methods that
 * persist data stamp termId into each entity by reflection and then write the lists through the
 * shared InsertBatchDao. UserAuthenticate must run first: it stores the token both in
 * MemoryCacheHelper under "AccessToken" and in CommonConst.Token, and later methods read one store
 * or the other. FindTechPlan also fills the static domain lists in CommonConst that other code
 * reads, and most failures are logged and returned as null, false or a default rather than thrown.
 */
using CommonHelper;
using RenbeZo.Models;
using RenbeZo.Models.JsonData;
using RenbeZo.Global;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;
using RenbeZo.Models.View;
using RenbeZo.Dao;
using RenbeZo.Dao.Helper;
using System.Diagnostics;
using System.Reflection;
using RenbeZo.Dao.DBModels;

namespace RenbeZo.ServiceClient
{

    /// <summary>
    /// Keeps no server state of its own besides two DAO objects; token, term, user, version and URL
    /// come from the static CommonConst and the process-wide memory cache, so all instances share
    /// them.
    /// </summary>
    public class ServiceV8
    {
        /// <summary>
        /// Cache key under which FindTechPlan stores the parsed teaching-plan result in
        /// MemoryCacheHelper.Default; any reader of that entry must use this same key.
        /// </summary>
        public const string V8TeachPlanResult = "TeachPlanResult";

        /// <summary>
        /// 表示对V8的请求路径
        /// </summary>
        public string Url { get { return CommonConst.Url; } }
        #region 构造函数
        /// <summary>
        /// Buffer that Read appends text to; it is never cleared, so each further call to Read
        /// appends the whole file again after the earlier text.
        /// </summary>
        private string jsonString = string.Empty;

        /// <summary>
        /// Shared writer for every method that saves server lists into the local database.
        /// </summary>
        private InsertBatchDao insertBatch ;

        private ServiceMiddleCourseGridDao daoMiddleCourse ;

        /// <summary>
        /// Uses the SQLiteDBHelper singleton and raises ServicePointManager.DefaultConnectionLimit
        /// to 100, which is process-wide and applies to connection points created after this call,
        /// not only to this instance.
        /// </summary>
        public ServiceV8()
        {
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            SQLiteDBHelper helper = SQLiteDBHelper.Instance;
            insertBatch = new InsertBatchDao(helper);
            daoMiddleCourse = new ServiceMiddleCourseGridDao(helper);
        }

        /// <summary>
        /// Takes an explicit database helper instead of the singleton and leaves the connection
        /// limit unchanged; a null db throws ArgumentException before any DAO is built.
        /// </summary>
        public ServiceV8(SQLiteDBHelper db)
        {
            if (db == null)
            {
                throw new ArgumentException("db对象为空，参数错误！！");
            }
            insertBatch = new InsertBatchDao(db);
            daoMiddleCourse = new ServiceMiddleCourseGridDao(db);
        }
        #endregion

        #region 获取用户认证(OAuth2.0第一步，获取accessToken)
        /// <summary>
        /// Requests an access token with the password grant type. With testUrl set, the token comes
        /// from that server and is checked but not stored, so the token already in use stays in
        /// place. A reply that can't be parsed or lacks access_token is logged and then raised as
        /// ArgumentException, so callers must catch it.
        /// </summary>
        public void UserAuthenticate(string testUrl = null)
        {

            Json_AccessToken model = null;
            Hashtable hash = new Hashtable();
            hash["client_id"] = "YOUR_CLIENT_ID";
            hash["client_secret"] = "YOUR_CLIENT_SECRET";
            hash["grant_type"] = "password";
            string url = "oauth/token.htm";
            string responseVal = "";
            // GetServerUrlPrefix(testUrl) falls back to the configured URL when testUrl is null
            // and strips one trailing slash in either case.
            string tokenResult = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(testUrl), url, out responseVal, hash);
            model = SerializeHelper.JsonDeserialize<Json_AccessToken>(tokenResult);

            if (model == null || string.IsNullOrEmpty(model.access_token))
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(登录前返回用户认证表示)", new Exception("获取用户Token数据序列化失败!"), url);
                throw new ArgumentException("accessToken返回值为空，参数错误！！！");
            }
            // Both stores are written because some methods read the token from MemoryCacheHelper
            // and others from CommonConst.Token.
            if (testUrl == null)
            {
                //写入缓存
                MemoryCacheHelper.Default.Add("AccessToken", model.access_token);
                CommonConst.Token = model.access_token;
            }
        }
        #endregion

        #region 用户登录与注销
        /// <summary>
        /// 表示对V8的回发请求的Result表示（登录）
        /// </summary>
        public Json_LoginResult Login(string loginName, string loginPassword, string version)
        {
            Json_LoginResult findUsers = null;
            Hashtable hash = new Hashtable();
            hash["loginName"] = loginName;
            hash["loginPassword"] = loginPassword;
            hash["version"] = version;
            // If UserAuthenticate has not run, the cache entry is missing and an empty
            // access_token is sent.
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string url = "third/pkClient/login.htm";
            string responseVal = "";
            findUsers = SerializeHelper.JsonDeserialize<Json_LoginResult>(WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url, out responseVal, hash, false,true));
            // The model is returned even after this branch logs, so a caller gets null when the
            // reply couldn't be parsed and a model with status "0" on a refused login; callers
            // must test status themselves.
            if (findUsers == null || !CheckStatus(findUsers.status))
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(根据用户账号和密码查询账号信息)", new Exception("查询账号信息数据序列化失败!"), url);
            }
            return findUsers;
        }

        /// <summary>
        /// 获取版本信息
        /// </summary>
        public Json_CompanyCodeInfo GetCompanyCodeInfo()
        {
            Json_CompanyCodeInfo result = null;
            if (null != result && null != result.result)
            {
                return result;
            }

            // With no token yet, no request is made and null is returned.
            if (string.IsNullOrEmpty(CommonConst.Token))
            {
                return null;
            }

            // Only the token is formatted into the path; the server prefix goes to the POST call
            // separately.
            string url = string.Format("/third/version/getCurVersion.htm?access_token={1}", CommonConst.Url, CommonConst.Token);
            // The console and log copies of the address carry *** in place of the token.
            string logUrl = url.Replace(CommonConst.Token, "***");
            Console.WriteLine("获取code url：\r\n" + logUrl);
            try
            {
                string content = WebRequestHelper.QueryStrPostWebService(CommonConst.Url, url, null);
                Console.WriteLine("获取code url结果：\r\n" + content);
                if (string.IsNullOrEmpty(content))
                {
                    return null;
                }

                Json_CompanyCodeInfo model = SerializeHelper.JsonDeserialize<Json_CompanyCodeInfo>(content);
                if (null == model)
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(获取v8版本信息)", new Exception("获取v8版本信息数据序列化失败!"), logUrl);
                    return null;
                }
                else
                {
                    result = model;
                    // CommonConst.Code is set for later use; if the reply's result is null this
                    // dereference throws, the catch below logs it and null is returned.
                    CommonConst.Code = result.result.code;
                    return model;
                }
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(获取v8版本信息)", ex, logUrl);
                return null;
            }
        }
        #endregion

        #region 查询指定有效学期与当前学期数据
        /// <summary>
        /// Sends the token argument under "token" while access_token comes from the memory cache;
        /// the two are separate parameters.
        /// </summary>
        public Json_FindScheduleTerm FindTermInfo(string version, string token)
        {
            Json_FindScheduleTerm result = null;
            Hashtable hash = new Hashtable();
            hash["version"] = version;
            hash["token"] = token;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string url = "third/pkClient/getTerm.htm";
            string responseVal = "";
            result = SerializeHelper.JsonDeserialize<Json_FindScheduleTerm>(WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url, out responseVal, hash,false,true));
            // On a bad reply the method logs and returns whatever was parsed, which is null or a
            // model whose status is "0", and writes nothing locally.
            if (result == null || !CheckStatus(result.status))
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(排课学期接口)", new Exception("排课学期接口数据序列化失败!"), url);
                return result;
            }
            //处理数据
            ScheduleTermResult item = result.result;
            // Term rows are written without Distinct, unlike the base data in FindBaseInfo.
            if (item != null)
            {
                insertBatch.InsertBatch<ScheduleTerm>(item.term);
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Reads a fixed file line by line into jsonString; line breaks are dropped, so "a" and "b"
        /// on two lines become "ab". IOException, including a missing file, is only printed; other
        /// exceptions propagate.
        /// </summary>
        public void Read()
        {
            try
            {
                StreamReader reader = new StreamReader(@"C:\Users\demo\Desktop\text.txt", Encoding.Default);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    jsonString += line.ToString();
                }
            }
            catch (IOException e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        #region 查询排课基础信息数据
        /// <summary>
        /// V8 接口名称：4.2.其他接口/（排课）基础数据加载
        /// 排课前执行其他接口同步数据，保证排课数据正确
        /// </summary>
        public bool FindBaseInfo(string version, string token, ref string adminDomainStr, string termId, string userId, out RenbeZo.Models.Json_FindBaseInfo findBaseInfo)
        {
            // adminDomainStr is overwritten only on success and otherwise keeps the caller's
            // value. findBaseInfo is set to the parsed model, which may be null or have status
            // "0", or to a new empty model after an exception.
            bool result = false;
            Hashtable hash = new Hashtable();
            hash["version"] = version;
            hash["termId"] = termId;
            hash["userId"] = userId;
            // This request takes its token from CommonConst.Token rather than from the memory
            // cache.
            hash["access_token"] = CommonConst.Token;

            String str = string.Empty;

            string url = "third/pkClient/getBase.htm";
            try
            {
                string responseVal = "";
                str = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url, out responseVal, hash, false, true);
                findBaseInfo = SerializeHelper.JsonDeserialize<Json_FindBaseInfo>(str);
                if (findBaseInfo == null || !CheckStatus(findBaseInfo.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(排课基础信息接口)", new Exception("排课基础信息接口数据序列化失败!"), url);
                    return false;
                }

                FindBaseInfoResult item = findBaseInfo.result;

                // A reply with no courses or no users counts as failure before anything is
                // written, so local tables keep their earlier rows. A null course or user list
                // throws here and is caught below.
                if (item.course.Count < 1 || item.user.Count < 1)
                {
                    return false;
                }

                // Distinct uses each entity type's Equals and GetHashCode; without overrides it
                // only drops repeated references, not equal records.
                insertBatch.InsertBatch(item.user.Distinct().ToList());
                // Organisations are deduplicated by Org.GetDistinctOrgs instead of Distinct.
                insertBatch.InsertBatch(Org.GetDistinctOrgs(item.org));
                insertBatch.InsertBatch(item.orgAndUser.Distinct().ToList());
                insertBatch.InsertBatch(item.grade.Distinct().ToList());
                insertBatch.InsertBatch(item.build.Distinct().ToList());
                insertBatch.InsertBatch(item.specialty.Distinct().ToList());
                insertBatch.InsertBatch(item.course.Distinct().ToList());
                insertBatch.InsertBatch(item.teachAdminClass.Distinct().ToList());
                insertBatch.InsertBatch(item.room.Distinct().ToList());
                insertBatch.InsertBatch(item.dictionaryVOList.Distinct().ToList());
                // Success is set only after all ten inserts; if a later insert throws, the method
                // returns false although earlier tables were already written.
                result = true;
                adminDomainStr = item.AdminDomain;
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(获取排课的基础信息)", ex, url);
                Console.WriteLine("应用程序异常(获取排课的基础信息):" + ex);
                findBaseInfo = new Json_FindBaseInfo();
                return false;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 给termId赋值
        /// </summary>
        /// <param name="termId"></param>
        /// <param name="list"></param>
        private void ValueTermId<TEntity>(string termId, List<TEntity> list)
        {
            // Finds the property named exactly "termId" (case-sensitive) among those
            // SqlCommonHelper returns for TEntity; if none exists the list is left untouched.
            string pName = "termId";
            PropertyInfo oldPropertyInfoTemp = SqlCommonHelper.GetCommonPropertyInfos(typeof(TEntity)).Cast<PropertyInfo>().Where(pItem => pItem.Name == pName).FirstOrDefault();
            if (oldPropertyInfoTemp != default(PropertyInfo))
            {
                foreach (var item in list)
                {
                    // Convert.ChangeType turns the string into the property's type, e.g. "12"
                    // becomes int 12 for an int property. A non-numeric termId for a numeric
                    // property throws FormatException, and a null list throws once a property was
                    // found.
                    oldPropertyInfoTemp.SetValue(item, Convert.ChangeType(termId, oldPropertyInfoTemp.PropertyType), null);
                }
            }
        }

        #region 查询指定用户管理域课程安排数据
        /// <summary>
        /// Downloads the teaching plan for a term and user, caches it, writes its lists locally and
        /// sets the administrative domain values in CommonConst. IsDelete is handed to most
        /// inserts; findTeachPlan is set to the parsed model, or to a new empty model after an
        /// exception.
        /// </summary>
        public bool FindTechPlan(string termId, string userId, string version, string  adminDomainStr, out Json_FindTeachPlan findTeachPlan, bool IsDelete = true)
        {
            bool result = false;
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["version"] = version;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string findTeachPlanJson = string.Empty;
            string url = "third/pkClient/getTeachPlan.htm";
            try
            {
                string responseVal = "";
                Log.SaveAs(typeof(ServiceV8), "开始请求教学任务######" + DateTime.Now.ToString("mm:ss.fff"), null);
                findTeachPlanJson = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url, out responseVal, hash, false, true);
                findTeachPlan = SerializeHelper.JsonDeserialize<Json_FindTeachPlan>(findTeachPlanJson);
                if (findTeachPlan == null || !CheckStatus(findTeachPlan.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(根据用户账号和密码查询账号信息)", new Exception("查询账号信息数据序列化失败!"), url);
                    return false;
                }
                //处理数据
                FindTeachPlanResult item = findTeachPlan.result;

                // No subsections means no teaching tasks; the method returns false before caching
                // or writing anything.
                if (item.subsection.Count < 1)
                {
                    Log.SaveAs(GetType(), "#无教学任务，不可排课#");
                    return false;
                }
                //将实体设计缓存中
                MemoryCacheHelper.Default.Add(V8TeachPlanResult, item);

                Log.SaveAs(typeof(ServiceV8), "开始实体赋值教学任务 ######" + DateTime.Now.ToString("mm:ss.fff"), null);

                //需遍历每个对象赋值termId
                ValueTermId(termId, item.weekCalendar);
                // termId is stamped on each list before the inserts below, so the rows written
                // carry it; activity is not stamped and is inserted later without Distinct.
                ValueTermId(termId, item.weekCalendarBan);
                ValueTermId(termId, item.activityAndProcess);
                ValueTermId(termId, item.teaclass);
                ValueTermId(termId, item.teaclassAndAdminClass);
                ValueTermId(termId, item.littleGroup);
                ValueTermId(termId, item.appointGroup);
                ValueTermId(termId, item.subsection);
                ValueTermId(termId, item.ban);
                ValueTermId(termId, item.banAndSlots);
                ValueTermId(termId, item.priorty);
                ValueTermId(termId, item.priortyAndSlots);
                ValueTermId(termId, item.distribute);
                ValueTermId(termId, item.mutually);
                ValueTermId(termId, item.teachWeekSeason);
                ValueTermId(termId, item.teachWeekTime);


                Log.SaveAs(typeof(ServiceV8), "结束实体赋值教学任务######" + DateTime.Now.ToString("mm:ss.fff"), null);

                Log.SaveAs(typeof(ServiceV8), "开始存入本地数据库教学任务######" + DateTime.Now.ToString("mm:ss.fff"), null);
                // Each insert passes IsDelete through; only appointGroup always passes true
                // regardless of the argument.
                insertBatch.InsertBatch(item.weekCalendar.Distinct().ToList(),IsDelete);
                insertBatch.InsertBatch(item.weekCalendarBan.Distinct().ToList(),IsDelete);
                // Activity uses the one-argument overload, so it gets neither Distinct nor
                // IsDelete.
                insertBatch.InsertBatch(item.activity);
                insertBatch.InsertBatch(item.activityAndProcess.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.teaclass.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.teaclassAndAdminClass.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.littleGroup.Distinct().ToList(),IsDelete);
                insertBatch.InsertBatch(item.appointGroup.Distinct().ToList(),true);//数据未删除会导致排课报错
                insertBatch.InsertBatch(item.subsection.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.ban.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.banAndSlots.Distinct().ToList(),IsDelete);
                insertBatch.InsertBatch(item.priorty.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.priortyAndSlots.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.distribute.Distinct().ToList(), IsDelete);
                insertBatch.InsertBatch(item.mutually.Distinct().ToList(), IsDelete);
                // teachWeekTime is written twice, first as received and then deduplicated, both
                // with IsDelete.
                insertBatch.InsertBatch(item.teachWeekTime, IsDelete);
                insertBatch.InsertBatch(item.teachWeekSeason.Distinct().ToList(),IsDelete);
                insertBatch.InsertBatch(item.teachWeekTime.Distinct().ToList(),IsDelete);
                // Spaces are removed before InitDomainTable; a null string stays null, and
                // InitDomainTable then only logs.
                InitDomainTable(item.manageTeaClassStr == null ? null : item.manageTeaClassStr.Replace(" ", ""));

                Log.SaveAs(typeof(ServiceV8), "结束存入本地数据库教学任务######" + DateTime.Now.ToString("mm:ss.fff"), null);

                result = true;
                if (!string.IsNullOrEmpty(item.manageTeaClassStr))
                {
                    // The split here keeps spaces, unlike the string given to InitDomainTable, so
                    // "a, b" yields "a" and " b" in this array.
                    CommonConst.AdminDomainTeachClassId = item.manageTeaClassStr.Split(',');
                    foreach (var itemData in CommonConst.AdminDomainTeachClassId)
                    {
                        // DomainDic is static and only added to, so keys from earlier calls
                        // remain; duplicates are skipped.
                        if (!CommonConst.DomainDic.ContainsKey(itemData))
                        {
                            CommonConst.DomainDic.Add(itemData, null);
                        }
                    } 
                    // Collects the administrative class ids linked to domain teaching classes.
                    // With pairs (T1,A1), (T1,A2), (T2,A1) and a domain of "T1", AdminDomin
                    // becomes {A1, A2}.
                    CommonConst.AdminDomin = item.teaclassAndAdminClass.Where(m => CommonConst.AdminDomainTeachClassId.Contains(m.teachClassId)).Select(m => m.adminClassId).Distinct().ToArray();
                }
                else
                {
                    // Only AdminDomin is cleared; AdminDomainTeachClassId and DomainDic keep
                    // values from any earlier call.
                    CommonConst.AdminDomin = null;
                    Log.SaveAs(GetType(), "【数据异常】######服务端未获取到管理域############");
                }
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(排课教学计划)", ex, url);
                Console.WriteLine("应用程序异常(排课教学计划)", ex);
                // Any rows already written before the exception stay in the local database; the
                // caller receives an empty model and false.
                findTeachPlan = new Json_FindTeachPlan();
                return false;
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the same CommonConst domain values as FindTechPlan, but from local database
        /// tables instead of a server reply.
        /// </summary>
        private void SetAdminDomain(string adminDomain)
        {
            ServiceLeftTreeDao dao = new ServiceLeftTreeDao();
            //获取教学班
            CommonConst.AdminDomainTeachClassId = dao.GetPkTeachClass();
            foreach (var itemData in CommonConst.AdminDomainTeachClassId)
            {
                if (!CommonConst.DomainDic.ContainsKey(itemData))
                {
                    CommonConst.DomainDic.Add(itemData, null);
                }
            }
            //获取教学班对应的班级
            IEnumerable<PkTeachingAdminClassMiddle> pkTeachingAdminClassMiddle = dao.GetPkTeachingAdminClassMiddle();
            // Keeps administrative class ids whose teaching class is in the domain, deduplicated.
            CommonConst.AdminDomin = pkTeachingAdminClassMiddle.Where(m => CommonConst.AdminDomainTeachClassId.Contains(m.PK_TEACH_CLASS_ID)).Select(m => m.COURSE_PLAN_TEACHING_ADMIN_CLASS_ID).Distinct().ToArray();
        }
       
        /// <summary>
        /// Hands the domain string to ServiceLeftTreeDao to fill or create its table; a null or
        /// empty string is logged and nothing is written.
        /// </summary>
        private void InitDomainTable(string domainStr)
        {
            if (string.IsNullOrEmpty(domainStr))
            {
                Log.SaveAs(GetType(), "####初始化管理域失败，原因：管理域数据为空#####");
                return;
            }
            new ServiceLeftTreeDao().InsertDataOrInitTable(domainStr);
        }

        #endregion

        #region 查询指定用户的排课记录
        /// <summary>
        /// V8 接口名称：4.2.其他接口/（排课）获取老师或班级或教室的排课
        /// 手机端，抄课端，客户端详情
        /// </summary>
        public List<ScheduleResult> FindScheduleResultsByTermId(string termId, int pageNumber, int pageSize, string version, string token, ref Json_FindScheduleResultsByUserId findScheduleResults, string dateStr = "")
        {
            // The ref result is cleared first, so a caller never sees its old value. There is no
            // try block, so request or parse exceptions reach the caller.
            findScheduleResults = null;
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["pageNumber"] = pageNumber;
            hash["pageSize"] = pageSize;
            hash["version"] = version;
            hash["access_token"] = token;
            hash["dateStr"] = dateStr;
            string url = "third/pkClient/findScheduleResultsByTermId.htm";
            string responseVal = "";
            string findScheduleResultsStr = WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url,out responseVal, hash,false,true);
            findScheduleResults = SerializeHelper.JsonDeserialize<Json_FindScheduleResultsByUserId>(findScheduleResultsStr);           
            if (findScheduleResults == null || !CheckStatus(findScheduleResults.status))
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(获取用户的排课接口)", new Exception("获取用户的排课接口数据序列化失败!"), url);
                // Returns null while findScheduleResults still holds the parsed model, so callers
                // can read its status.
                return null;
            }
            if (findScheduleResults.result != null)
            {
                Log.SaveAs(GetType(), "#576#  课表接口返回长度为：" + findScheduleResults.result.Count());
            }
            else
            {
                Log.SaveAs(GetType(), "#576-2#  课表接口返回长度为：" + 0);
            }
            // May return null even on success when the reply's result is null.
            return findScheduleResults.result;
        }
        #endregion

       
        #region 获取自动排课队列数据
        /// <summary>
        /// 获取自动排课队列数据
        /// </summary>
        public bool SyncGetScheduleResults(string termId, string userId, int operateType, int pageNumber, int pageSize, string lastDate,
            string version, string token, int getType, ref JsonSyncGetScheduleResults_Result result)
        {
            // Returns true only when the reply parses and its status is not "0"; result is
            // assigned only then and otherwise keeps the caller's value.
            bool flag = false;
            Hashtable hash = new Hashtable();
            var _userId = userId;
            // For getType 0 a fixed suffix is appended to the user id sent; other values send
            // userId as given.
            if (getType == 0)
            {
                _userId = userId + "getallId";
            }
            hash["termId"] = termId;
            hash["userId"] = _userId;
            hash["lastGetDate"] = lastDate;
            hash["operateType"] = operateType;
            hash["pageNumber"] = pageNumber;
            hash["pageSize"] = pageSize;
            hash["version"] = version;
            hash["access_token"] = token;
            string url = "third/pkClient/syncGetScheduleResults.htm";
            try
            {
                string responseVal = "";

                // Uses the short GET overload without the extra flags the other calls pass.
                Json_SyncGetScheduleResults syncGetScheduleResults = SerializeHelper.JsonDeserialize<Json_SyncGetScheduleResults>(WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url,out responseVal, hash));
               
                if (syncGetScheduleResults == null || !CheckStatus(syncGetScheduleResults.Status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(同步获取其它用户排课结果)", new Exception("同步获取其它用户排课结果数据序列化失败!"), url);
                    return flag;
                }
                else
                {
                    result = syncGetScheduleResults.Result;
                }
            }
            catch (Exception ex)
            {
                // Re-authentication runs before the error is logged; if UserAuthenticate throws,
                // that exception escapes and the original one is not logged.
                UserAuthenticate();
                Log.SaveLogAndUpload(GetType(), "应用程序异常(同步获取其它用户排课结果)", ex, url);
                return flag;
            }
            return true;
        }
        #endregion

        #region 获取服务器端当前时间
        /// <summary>
        /// 新增接口方法 2016-09-07 定时任务去抓取服务器时间用的
        /// </summary>
        public DateTime GetServerDateTime(string version)
        {
            // Local time is the fallback returned whenever the server time can't be obtained.
            DateTime dateTime = DateTime.Now;
            Json_GetNowDateTime result = null;
            Hashtable hash = new Hashtable();
            hash["version"] = version;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string url = "third/pkClient/getCurTime.htm";
            string responseVal = "";
            try
            {
                result = SerializeHelper.JsonDeserialize<Json_GetNowDateTime>(WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url,out responseVal, hash,false,true));
            }
            catch (Exception ex)
            {
                // An unreachable server gives the local time, as a reply that can't be read does.
                Log.SaveAs(GetType(), "获取服务器的当前时间失败", ex);
                return dateTime;
            }
            // Only null is checked here; the status of the reply is not, and ServerTime is taken
            // from any parsed model.
            if (result == null)
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(获取服务器的当前时间)", new Exception("获取服务器的当前时间数据序列化失败!"), url);
                return dateTime;
            }
            else
            {
                dateTime = result.ServerTime;
            }
            return dateTime;
        }
        #endregion

        #region 获取服务端最后操作数据的时间
        /// <summary>
        /// Returns the server's last-operation date string for the term, or null after a bad
        /// status, unparsable reply or exception.
        /// </summary>
        public string GetLastOperateDate(string termId, string version)
        {
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["version"] = version;
            hash["access_token"] = CommonConst.Token;
            string url = "third/pkClient/getLastOperateDate.htm";
            string responseVal = "";
            try
            {
                var model = SerializeHelper.JsonDeserialize<Json_LastOperateDate>(WebRequestHelper.QueryStrGetWebService(GetServerUrlPrefix(), url, out responseVal, hash));
                if (model == null || !CheckStatus(model.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(获取最后操作数据的时间)", new Exception("获取最后操作数据的时间数据序列化失败!"), url);
                    return null;
                }
                return model.result;
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(获取最后操作数据的时间)", ex, url);
                return null;
            }
        }
        #endregion

        #region 增量上传客户端的排课数据
        /// <summary>
        /// 增量上传客户端的排课数据
        /// </summary>

        public bool SyncUploadScheduleResults(string termId, string userId, string version, string addStr, string updateStr, string deleteStr)
        {
            // Sends the added, updated and deleted records as three strings by POST; the reply is
            // parsed as Json_LoginResult only to read its status.
            Hashtable hash = new Hashtable();
            hash["addStr"] = addStr;
            hash["updateStr"] = updateStr;
            hash["deleteStr"] = deleteStr;
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["version"] = version;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string urlPrefix = GetServerUrlPrefix(); //服务端URl
            var url = "third/pkClient/syncUploadScheduleResults.htm"; //接口
            try
            {
                Json_LoginResult model = SerializeHelper.JsonDeserialize<Json_LoginResult>(WebRequestHelper.QueryStrPostWebService(urlPrefix, url, hash));
                if (model == null || !CheckStatus(model.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(同步上传客户端的排课)", new Exception("同步上传客户端的排课数据序列化失败!"), url);
                    return false;
                }
                else
                {
                    // Always true at this point, since a "0" status was handled above.
                    return CheckStatus(model.status);
                }
            }
            catch (Exception ex)
            {
                // As in SyncGetScheduleResults, the token is renewed first, and an exception from
                // that call would escape before logging.
                UserAuthenticate();
                Log.SaveLogAndUpload(GetType(), "应用程序异常(同步上传客户端的排课)", ex, url);
            }
            return false;
        }
        #endregion

        #region 上传最终课表数据
        /// <summary>
        /// 上传最终课表数据
        /// </summary>
        public Json_UploadScheduleResultInfo UploadScheduleResults(string termId, string userId, int state, string guid)
        {
            // No try block, so network or parse exceptions reach the caller; the version and token
            // come from CommonConst.
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["version"] = CommonConst.Version;
            hash["state"] = state;
            hash["uuid"] = guid;
            hash["access_token"] = CommonConst.Token;
           
           
            string urlPrefix = GetServerUrlPrefix();         //服务端URl
            string url = "third/pkClient/uploadScheduleResultsByFile.htm";
            string responseVal = "";
            var uploadScheduleResult = SerializeHelper.JsonDeserialize<Json_UploadScheduleResultInfo>( WebRequestHelper.QueryStrGetWebService(urlPrefix, url,out responseVal, hash));
            // A reply without a conflict list is logged as a data error even if the upload itself
            // succeeded; an empty list writes nothing.
            if (uploadScheduleResult != null && uploadScheduleResult.ConflictItems != null)
            {
                if (uploadScheduleResult.ConflictItems.Any())
                {
                    // Conflict rows get termId before being written locally, like the
                    // teaching-plan lists.
                    ValueTermId(termId, uploadScheduleResult.ConflictItems);
                    insertBatch.InsertBatch(uploadScheduleResult.ConflictItems);
                }
            }
            else
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(上传最终课表)", new Exception("上传最终课表数据序列化失败!"), url);
            }
            return uploadScheduleResult;
        }
        #endregion

        #region 查询查询服务端的崩突项目
        /// <summary>
        /// 查询查询服务端的崩突项目
        /// </summary>
        public string FindMessageByUpload(string uploadId, string version, ref string occupyUserId)
        {
            // Returns "-1" for an unparsable or "0" status reply, otherwise the raw status string;
            // the reply's message goes into occupyUserId.
            Hashtable hash = new Hashtable();
            hash["uploadId"] = uploadId;
            hash["version"] = version;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/findMessageByUpload.htm"; //接口
            Json_LoginResult model = SerializeHelper.JsonDeserialize<Json_LoginResult>(WebRequestHelper.QueryStrPostWebService(urlPrefix, url, hash));
            if (model == null || !CheckStatus(model.status))
            {
                Log.SaveLogAndUpload(GetType(), "数据异常(获取上传过程中的提示信息)", new Exception("获取上传过程中的提示信息数据序列化失败!"), url);
                return "-1";
            }
            occupyUserId = model.message;
            return model.status;
        }
        #endregion

        #region 查询和客端以及其他用户的冲突
        /// <summary>
        /// 查询查询服务端的崩突项目
        /// </summary>
        public IEnumerable<Json_ServerConflicat> FindServiceConflict(string termId, string userId, string version, List<ScheduleResult> lst)
        {
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["version"] = version;
            object accessToken = MemoryCacheHelper.Default.Get("AccessToken");
            hash["access_token"] = accessToken == null ? "" : accessToken.ToString();
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/findServiceConflict.htm"; //接口
            string responseVal = "";
            try
            {
                var findServiceConflicatResult = SerializeHelper.JsonDeserialize<Json_ServerConflicatResult>(WebRequestHelper.QueryStrGetWebService(urlPrefix, url, out responseVal, hash));
                if (findServiceConflicatResult == null || !CheckStatus(findServiceConflicatResult.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(获取和服务器上课表的冲突)", new Exception("获取和服务器上课表的冲突数据序列化失败!"), url);
                    return null;
                }
                else
                {
                    #region 清空原来存在的冲突数据
                    // Stamping is skipped for an empty or null list, but the insert below runs
                    // anyway with true, so even an empty result reaches InsertBatch.
                    if (findServiceConflicatResult.result != null && findServiceConflicatResult.result.Count > 0)
                    {
                        ValueTermId(termId, findServiceConflicatResult.result);
                    }
                    insertBatch.InsertBatch(findServiceConflicatResult.result, true);
                    return findServiceConflicatResult.result;
                    #endregion
                }
            }
            catch (Exception)
            {
                // Any exception, including from the local insert, yields null without logging.
                return null;
            }
        }
        #endregion

        #region 批量清除已上传的课表
        /// <summary>
        /// 清除已上传的课表
        /// </summary>

        public bool ClearScheduleResults(string termId, string userId, string version, string token, List<int> weeks)
        {
            // Weeks are joined with commas, e.g. [1, 3, 5] gives "1,3,5" and an empty list gives
            // "". A null list throws ArgumentNullException from string.Join before the try block.
            bool flag = false;
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["version"] = version;
            hash["access_token"] = token;
            hash["weeks"] = string.Join(",", weeks);
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/clearScheduleResults.htm";
            try
            {
                Json_LoginResult model = SerializeHelper.JsonDeserialize<Json_LoginResult>(WebRequestHelper.QueryStrPostWebService(urlPrefix, url, hash));
                if (model == null || !CheckStatus(model.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(清除已上传的课表)", new Exception("清除已上传的课表数据序列化失败!"), url);
                    return flag;
                }
                else
                {
                    flag = CheckStatus(model.status);
                }
            }
            catch (Exception ex)
            {
                flag = false;
                Log.SaveLogAndUpload(GetType(), "应用程序异常(清除已上传的课表)", ex, url);
                // Unlike most methods, failure here raises a new generic exception; the original
                // appears only in the log.
                throw new Exception("清除已上传课表失败。");
            }
            return flag;
        }
        #endregion

        #region 保存当前登录的记录
        /// <summary>
        /// Sends the login record with version and token from CommonConst; any exception yields
        /// false without logging.
        /// </summary>
        public bool SaveLoginRecord(string termId, string userId, string guid, string ip)
        {
            Hashtable hash = new Hashtable();
            hash["termId"] = termId;
            hash["userId"] = userId;
            hash["uuid"] = guid;
            hash["ip"] = ip;
            hash["version"] = CommonConst.Version;
            hash["access_token"] = CommonConst.Token;
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/saveLoginRecord.htm";
            string responseVal = "";
            try
            {
                var model = SerializeHelper.JsonDeserialize<Json_LoginResult>(WebRequestHelper.QueryStrGetWebService(urlPrefix, url, out responseVal, hash));
                if (model == null || !CheckStatus(model.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(保存当前登录记录)", new Exception("保存当前登录记录数据序列化失败!"), url);
                    return false;
                }
                return CheckStatus(model.status);

            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region 检测异地登录用户，根据USERID查找登录记录
        /// <summary>
        /// Every failure path returns true with a fresh LoginRecordInfo, so callers see the same
        /// result as for a clean check. After an exception LoginCheckId is copied from
        /// CommonConst.LoginCheckId.
        /// </summary>
        public bool GetLoginRecordByUserId(string userId, out LoginRecordInfo loginUsers)
        {

            Hashtable hash = new Hashtable();
            hash["userId"] = userId;
            hash["version"] = CommonConst.Version;
            hash["access_token"] = CommonConst.Token;
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/getLoginRecordByUserId.htm";//接口
            string responseVal = "";
            try
            {
                // Both optional flags are passed as false here, unlike most GET calls in this
                // class.
                var model = SerializeHelper.JsonDeserialize<Json_GetLoginRecordInfo>(WebRequestHelper.QueryStrGetWebService(urlPrefix, url, out responseVal, hash,false,false));
                if (model == null || !CheckStatus(model.Status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(检测异地登录)", new Exception("检测异地登录数据序列化失败!"), url);
                    loginUsers = new LoginRecordInfo();
                    return true;
                }
                loginUsers = model.UserItems;
                return CheckStatus(model.Status);
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(检测异地登录)", ex, url);
                loginUsers = new LoginRecordInfo();
                loginUsers.LoginCheckId = CommonConst.LoginCheckId;
                return true;
            }
        }
        #endregion

        #region 控制自动排课队列开启与关闭
        /// <summary>
        /// Convenience overload that passes 5 for spaces and discards the numeric status.
        /// </summary>
        public bool UpdateTimeTableState(string userId, int state, out string msg)
        {

            int status = 0;
            return UpdateTimeTableState(userId, state, 5, out status, out msg);

        }
        //气泡提醒的数据 2016-12-21
        public bool UpdateTimeTableState(string userId, int state, int spaces, out int status, out string msg)
        {
            Hashtable hash = new Hashtable();
            hash["userId"] = userId;
            hash["state"] = state;
            hash["spaces"] = 5;
            hash["version"] = CommonConst.Version;
            hash["access_token"] = CommonConst.Token;
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/updateTimeTableState.htm";
            string responseVal = "";
            try
            {
                Json_GetAutoScheudleState updateTimeTableState = SerializeHelper.JsonDeserialize<Json_GetAutoScheudleState>(WebRequestHelper.QueryStrGetWebService(urlPrefix, url,out responseVal, hash));
                if (updateTimeTableState == null || !CheckStatus(updateTimeTableState.Status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(控制自动排课队列)", new Exception("控制自动排课队列数据序列化失败!"), url);
                    status = 0;
                    msg = null;
                    return false;
                }
                // A non-numeric status makes Convert.ToInt32 throw FormatException, which the
                // catch turns into status 0 and false.
                status = Convert.ToInt32(updateTimeTableState.Status);
                Console.WriteLine("返回状态值:" + status);
                msg = updateTimeTableState.Message;
                return CheckStatus(updateTimeTableState.Status);
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged and no exception object is passed.
                Log.SaveLogAndUpload(GetType(), "2.1.2.17【V8提供】控制自动排课队列updateTimeTableState出错！行：1168，错误信息：" + ex.Message, null);
                status = 0;
                msg = null;
                return false;
            }
        }
        #endregion

        #region 批量清除已上传的课表
        /// <summary>
        /// 批量清除已上传的课表
        /// </summary>
        public bool BatchDeleteScheduleResults(List<int> weeks)
        {
            // Same as ClearScheduleResults but to the batch endpoint, with term, user, version and
            // token read from CommonConst.
            bool flag = false;
            Hashtable hash = new Hashtable();
            hash["termId"] = CommonConst.TermId;
            hash["userId"] = CommonConst.UserId;
            hash["version"] = CommonConst.Version;
            hash["access_token"] = CommonConst.Token;
            hash["weeks"] = string.Join(",", weeks);
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/batchClearScheduleResults.htm";
            try
            {
                Json_BatchDeleteScheduleResults model = SerializeHelper.JsonDeserialize<Json_BatchDeleteScheduleResults>(WebRequestHelper.QueryStrPostWebService(urlPrefix, url, hash));
                if (model == null || !CheckStatus(model.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(清除已上传课表失败)", new Exception("清除已上传课表失败数据序列化失败!"), url);
                    return false;
                }
                else
                {
                    flag = CheckStatus(model.status);
                }
            }
            catch (Exception ex)
            {
                flag = false;
                Log.SaveLogAndUpload(GetType(), "应用程序异常(获取排课的基础信息)", ex, url);
                // The exception is rethrown as a new generic one after logging.
                throw new Exception("清除已上传课表失败。");
            }
            return flag;
        }
        #endregion

        #region 课表预览
        /// <summary>
        /// Asks the server to forward to a schedule preview page and opens the address it returns.
        /// The call passes true as its extra flag, and the returned address is read from
        /// responseVal.
        /// </summary>
        public void PrewviewSchool(string termId, string userId, string version, string token)
        {
            Hashtable hash = new Hashtable();
            hash["openId"] = userId;
            hash["version"] = version;
            hash["access_token"] = token;
            //行政班
            hash["urlStr"] = "/pages/external/externalPage.jsp#/viewScheduleByWeek_temp?termId=" + termId;
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/auth/forwardPage.htm";//接口
            string responseVal = "";
            WebRequestHelper.QueryStrGetWebService(urlPrefix, url, out responseVal, hash,true);
            Uri previewUri;
            if (!Uri.TryCreate(responseVal, UriKind.Absolute, out previewUri)
                || (previewUri.Scheme != Uri.UriSchemeHttp && previewUri.Scheme != Uri.UriSchemeHttps))
            {
                Log.SaveAs(GetType(), "课表预览地址无效：" + responseVal);
                return;
            }
            Process.Start(previewUri.AbsoluteUri);
        }
        #endregion

        #region 请求其他排課课程
        /// <summary>
        /// Term, user, version and token come from CommonConst; the resource id lists are sent as
        /// given by POST.
        /// </summary>
        public List<ScheduleResult> findOtherScheduleResults(string orgClassIds, string teaIds, string roomIds, string teaClassIds, int pageNumber, int pageSize, ref Json_FindScheduleResultsByUserId findScheduleResults)
        {
            Hashtable hash = new Hashtable();
            hash["termId"] = CommonConst.TermId;
            hash["userId"] = CommonConst.UserId;
            hash["version"] = CommonConst.Version;
            hash["access_token"] = CommonConst.Token;
            hash["orgClassIds"] = orgClassIds;
            hash["teaIds"] = teaIds;
            hash["roomIds"] = roomIds;
            hash["teaClassIds"] = teaClassIds;
            hash["pageNumber"] = pageNumber;
            hash["pageSize"] = pageSize;
            string urlPrefix = GetServerUrlPrefix();       //服务端URl
            string url = "third/pkClient/findScheduleResultsByUserId.htm";//接口
            try
            {
                string findScheduleResultsStr = WebRequestHelper.QueryStrPostWebService(urlPrefix, url, hash);
                findScheduleResults = SerializeHelper.JsonDeserialize<Json_FindScheduleResultsByUserId>(findScheduleResultsStr);
                if (findScheduleResults == null || !CheckStatus(findScheduleResults.status))
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(更新本地资源数据)", new Exception("更新本地资源数据数据序列化失败!"), url);
                    return null;
                }
                else if (CheckStatus(findScheduleResults.status))
                {
                    return findScheduleResults.result;
                }
            }
            catch (Exception ex)
            {
                Log.SaveLogAndUpload(GetType(), "应用程序异常(更新本地资源数据)", ex, url);
            }
            return null;
        }
        #endregion

        #region 根据TermId查询历史记录
        /// <summary>
        /// 根据TermId查询历史记录
        /// </summary>
        public bool SearchSynHistoryByTermID()
        {
            // Reads only the local sync record; when one exists its SyncTime is stored in
            // CommonConst.StrLastSyncSchoolTime and true is returned.
            bool flag = false;
            var obj = AutoSyncScheduleDao.SearchAutoSyncScheudleRecord(CommonConst.TermId, CommonConst.UserId, 0);
            if (obj != null)
            {
                flag = true;
                CommonConst.StrLastSyncSchoolTime = obj.SyncTime;
            }
            return flag;
        }
        #endregion

        #region 向V8请求上传客户端数据
        /// <summary>
        /// Uploads a file as a hand-built multipart/form-data POST, streaming it in chunks, and
        /// parses the reply; it returns null on an empty reply or any exception.
        /// </summary>
        public Json_UploadScheduleResultInfo UploadRequest(string filePath, string guid, List<int> weeks)
        {
            //处理文件上传
            Json_UploadScheduleResultInfo result = null;
            string strRequestResult = "";
            Hashtable hash = new Hashtable();
            hash["access_token"] = CommonConst.Token;
            hash["termId"] = CommonConst.TermId;
            hash["userId"] = CommonConst.UserId;
            hash["state"] = "0";
            hash["uuid"] = guid;
            hash["weeks"] = string.Join(",", weeks);
            hash["version"] = CommonConst.Version;
            // All parameters go into the query string; the body holds only the file part.
            string pars = "/third/pkClient/uploadScheduleResultsByFile.htm?";
             pars += WebRequestHelper.ParsToString(hash);
            string url = GetServerUrlPrefix() + pars;
            // The file is opened before the try block, so a missing file throws to the caller.
            FileStream _fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(_fs);
            // The boundary is dashes plus the tick count in hex, which keeps it unlikely to appear
            // inside the file.
            string flag = "----------" + DateTime.Now.Ticks.ToString("x");
            // Closing delimiter: CRLF, two dashes, boundary, two dashes, CRLF.
            byte[] _end = Encoding.ASCII.GetBytes("\r\n--" + flag + "--\r\n");
            StringBuilder sb = new StringBuilder();
            sb.Append("--");
            sb.Append(flag);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append("file");
            sb.Append("\"; filename=\"");
            sb.Append("UploadTxt");
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append("application/octet-stream");
            sb.Append("\r\n");
            sb.Append("\r\n");
            //文件中的上传格式
            string _fileHead = sb.ToString();
            Console.Write(_fileHead);
            Console.Write("文件内容....");
            Console.Write("\r\n--" + flag + "--\r\n");

            byte[] _postHeaderBytes = Encoding.UTF8.GetBytes(_fileHead);

            // With AllowWriteStreamBuffering off, ContentLength must equal the bytes written
            // exactly, or the request fails.
            HttpWebRequest _webrequest = (HttpWebRequest)WebRequest.Create(new Uri(url));
            _webrequest.Method = "POST";
            //不缓冲请求正文数据
            _webrequest.AllowWriteStreamBuffering = false;
            //超时
            _webrequest.Timeout = 300 * 1000;
            //文件提交方式
            _webrequest.ContentType = "multipart/form-data; boundary=" + flag;
            // For example, a 1000-byte file, a 150-byte part header and a 35-byte closing
            // delimiter give 1185.
            long length = _fs.Length + _postHeaderBytes.Length + _end.Length;
            _webrequest.ContentLength = length;

            try
            {
                int bufferLength = 5 * 1024 * 1024;
                byte[] buffer = new byte[bufferLength];
                // The first chunk is read before the request stream is opened; each loop pass
                // writes what was read and reads the next chunk until Read returns 0.
                int size = br.Read(buffer, 0, bufferLength);
                System.IO.Stream _stream = _webrequest.GetRequestStream();

                _stream.Write(_postHeaderBytes, 0, _postHeaderBytes.Length);
                while (size > 0)
                {
                    _stream.Write(buffer, 0, size);
                    size = br.Read(buffer, 0, bufferLength);
                }
                _stream.Write(_end, 0, _end.Length);
                _stream.Close();

                System.IO.Stream _readerStream = _webrequest.GetResponse().GetResponseStream();
                System.IO.StreamReader _streamReader = new StreamReader(_readerStream);
                strRequestResult = _streamReader.ReadToEnd();

                _readerStream.Close();
                _streamReader.Close();
                if (!string.IsNullOrEmpty(strRequestResult))
                {
                    result = SerializeHelper.JsonDeserialize<Json_UploadScheduleResultInfo>(strRequestResult);
                }
            }
            catch (Exception ex)
            {
                strRequestResult = ex.Message + ex.StackTrace;
                Log.SaveAs(GetType(), "上传课表文件方法出现异常，行：1351，异常信息：" + ex.Message);
                // Returns null after logging; nothing is rethrown.
                return result;
            }
            finally
            {
                // Runs on every path, so the file handle is released whether the upload succeeded
                // or not.
                _fs.Close();
                br.Close();
            }
            return result;
        }
        #endregion

        /// <summary>
        /// 返回去掉末尾斜杠的服务端地址
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public string GetServerUrlPrefix(string url = null)
        {
            string result = "";
            if (url == null)
            {
                result = Url;
            }
            else
            {
                result = url;
            }
            if (result.EndsWith("/"))
            {
                result = result.Substring(0, result.Length - 1);
            }
            
            return result;
        }

        /// <summary>
        /// 状态码：0：失败或错误1：成功2：未登录3：为授权4：排课冲突
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public bool CheckStatus(string s)
        {
            // Any value other than exactly "0" counts as success, including null, "2" for not
            // logged in and "4" for a conflict.
            bool flag = false;
            if (s != "0")
            {
                flag = true;
            }
            return flag;
        }


        /// <summary>
        /// 教学任务合理性检测
        /// </summary>
        /// <param name="SearchType"></param>
        /// <returns></returns>
        public async System.Threading.Tasks.Task<TechPlanRational> VerifyTechPlan(int SearchType)
        {
            // Here a result is returned only when status equals "0", the reverse of CheckStatus;
            // anything else is logged and null is returned.
            TechPlanRational result = null;
            try
            {
                Hashtable hashTable = new Hashtable();
                hashTable["termId"] = CommonConst.TermId;
                hashTable["userId"] = CommonConst.UserId;
                hashTable["version"] = CommonConst.Version;
                hashTable["access_token"] = CommonConst.Token;
                hashTable["displayType"] = SearchType;
                string urlPrefix = GetServerUrlPrefix();       //服务端URl
                string url = "third/pkClient/rationalityCheckCount.htm?";
                var content = await WebRequestHelper.HttpPost(urlPrefix, url, hashTable);
                result = SerializeHelper.JsonDeserialize<TechPlanRational>(content);
                if (result == null || result.status != "0")
                {
                    Log.SaveLogAndUpload(GetType(), "数据异常(检测课程安排合理性)", new Exception("检测课程安排合理性数据序列化失败!"), url);
                    return null;
                }
                else
                {
                    return result;
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(GetType(), "【自动排课-检测课程安排合理性】接口出现异常！错误信息:" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 获取Web页面访问地址
        /// </summary>
        /// <returns></returns>
        public string GetWebPostURLString()
        {
            // Builds a browser address with token, version, term and user in its query string.
            var url = GetServerUrlPrefix();
            var param = string.Format("access_token={0}&version={1}&termId={2}&userId={3}", CommonConst.Token, CommonConst.Version, CommonConst.TermId, CommonConst.UserId);
            url += "/pages/third/anonymous/rationalityCheck.html?";
            url += param;
            return url;
        }

        public static string GetCourseText(string url = null)
        {
            string courseText = string.Empty;
            try
            {
                // Reads from the application base directory; with no argument it reads
                // CourseBase.txt there, otherwise the given string is appended directly to the
                // directory path. Read errors are rethrown to the caller.
                courseText = System.IO.File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + (string.IsNullOrEmpty(url) ? "\\CourseBase.txt" : url), Encoding.Default);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return courseText;
        }
    }
}
