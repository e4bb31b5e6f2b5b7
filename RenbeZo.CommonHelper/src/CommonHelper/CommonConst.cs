/*
 * Holds process-wide application state in static members of CommonConst and provides the stateless
 * DataHelper utilities. Some state lives in plain static fields. Other values, such as the view
 * level, selected object ID, relation flags, admin domains and weekday names, live in a memory
 * cache under string keys, and their getters return a fallback (1, "", a seeded map, an empty
 * array or null) when the key is missing. DataHelper groups DataTable rows or entity lists by
 * field values, splits, joins and compares comma lists, kills the process holding a port by
 * reading netstat output, and formats week, day and section text. The row and entity grouping
 * helpers share one scheme: a Hashtable holds the current group's field text, and a row that
 * differs starts a new numbered group and overwrites those values. FormatWeekPromptInfo and
 * GetWeekDayStr read CommonConst.WeekDays, so weekday names appear in their output only after that
 * map has been stored.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Caching;
using System.Text;
using System.Text.RegularExpressions;

public static class CommonConst
{
    /// <summary>
    /// SplitChar2 is the same comma that SpliteData and the List&lt;string&gt; overload of
    /// ConcatListData hard-code.
    /// </summary>
    public const string SplitChar = "@";
    public const string SplitChar2 = ",";

    /// <summary>
    /// Runs once when the type is initialized, after the static field initializers, and gives the
    /// auto-properties their starting values; TotalWeek starts at 30 and LoginCheckId becomes a new
    /// GUID string each time the type is initialized.
    /// </summary>
    static CommonConst()
    {
        CurWeek = 0;
        TotalWeek = 30;
        IsAutoCopy = true;
        Version = "V1.0";
        Token = string.Empty;
        IsAutoSchedling = false;
        LoginCheckId = Guid.NewGuid().ToString();
        IsForced = false;
    }

    #region Common

    public static bool IsDummyData = false;

    /// <summary>
    /// 课表中序号列每节课的高度
    /// </summary>
    public static double SectionMinHeight = 20d;

    public static bool IsShowReasons = true;

    /// <summary>
    /// 批量导入时，标识是否有错误导致导入失败
    /// </summary>
    public static bool InsertError = false;

    /// <summary>
    /// 批量导入时,提示信息
    /// </summary>
    public static string InsertMsg = "InsertEooroMsg";

    /// <summary>
    /// 选课
    /// </summary>
    public static bool MainCourseCheckType = false;

    /// <summary>
    /// 开启时计划课时统计不计自然班课程
    /// </summary>
    public static bool TeacherAttend = false;

    /// <summary>
    /// 开启时计划课时统计按课程匹配回收站课程，不比较行政班
    /// </summary>
    public static bool PlanCountIgnoresAdminClass = false;

    /// <summary>
    /// 当课表有忙课列改变时，当前鼠标所在的是本地课程课表
    /// </summary>
    public static bool ThisMouseIsLocalityCourseGrid = false;

    /// <summary>
    /// 当打开的界面覆盖了冲突清单界面时，就弹出
    /// </summary>
    public static bool CollisionIsShow = true;

    /// <summary>
    /// 防止指定的台账查看exe程序多次启动
    /// </summary>
    public static string ThisSelectDom;

    /// <summary>
    /// 同步时间
    /// </summary>
    public static string SycDateTimeString;

    /// <summary>
    /// 同步实质时间
    /// </summary>
    public static string thisDateTimeString;

    /// <summary>
    /// 上传时间
    /// </summary>
    public static string UploadDateTimeString;

    /// <summary>
    /// 是否开启了 Timer 任务模式
    /// 目的是：为了防止 Timer 二次启动时，在变更时仍存在有线程導致冲突的问题发生
    /// </summary>
    public static bool IsStartSyncTask = false;

    /// <summary>
    /// 浏览时间
    /// </summary>
    private static DateTime dtTimeNow = DateTime.Now;
    /// <summary>
    /// Holds the time captured at type initialization unless a caller assigns a new one, so it does
    /// not follow the clock and StrTimeNow and StrTimeNowAll keep returning the same text until the
    /// setter runs.
    /// </summary>
    public static DateTime DtTimeNow
    {
        get { return dtTimeNow; }
        set { dtTimeNow = value; }
    }

    /// <summary>
    /// Formats with a 24-hour clock to whole seconds; StrTimeNowAll uses the same layout plus three
    /// digits of milliseconds.
    /// </summary>
    public static string StrTimeNow
    {
        get { return DtTimeNow.ToString("yyyy-MM-dd HH:mm:ss"); }
    }

    public static string StrTimeNowAll
    {
        get { return DtTimeNow.ToString("yyyy-MM-dd HH:mm:ss.fff"); }
    }

    /// <summary>
    /// 正在同步数据中
    /// </summary>
    public static bool IsOnSyncData = false;

    /// <summary>
    /// 最后同步学校数据时间
    /// </summary>
    public static string StrLastSyncSchoolTime { get; set; }

    /// <summary>
    /// 最后同步教学任务时间
    /// </summary>
    public static string StrSyncTeachTaskTime { get; set; }

    /// <summary>
    /// Starts as null, so any code that invokes it must check for null first.
    /// </summary>
    public static Action<bool> actionIsChangeCourse = null;

    /// <summary>
    /// 正在撤销关闭课表
    /// </summary>
    public static bool IsUndoClosing = false;

    /// <summary>
    /// 正在拖拽
    /// </summary>
    public static bool IsDraging = false;

    public static bool NetworkConnectStatus = true;

    public static bool IsInitComplete = false;

    #endregion

    #region 台账，子界面的事件处理

    /// <summary>
    /// Backed by the cache key "viewLevel": the getter returns 1 when nothing is cached and
    /// otherwise converts the stored object with Convert.ToInt32, so a stored value that cannot be
    /// converted throws on read.
    /// </summary>
    public static int ViewLevel
    {
        get
        {
            if (MemoryCacheHelper.Default.Get("viewLevel") == null)
            {
                return 1;
            }
            return Convert.ToInt32(MemoryCacheHelper.Default.Get("viewLevel"));
        }
        set
        {
            // The setter checks through MemoryCacheHelper.Default, removes the key from
            // MemoryCache.Default and then adds through MemoryCacheHelper.Default;
            // SelectedObjectID, RelationSchedule and ViewLevelToKens follow the same order.
            if (MemoryCacheHelper.Default.Contains("viewLevel"))
            {
                MemoryCache.Default.Remove("viewLevel", null);
            }
            MemoryCacheHelper.Default.Add("viewLevel", value, null, null);
        }
    }

    /// <summary>
    /// Returns the cached "SelectedObjectID" object as text, or an empty string when nothing is
    /// cached.
    /// </summary>
    public static string SelectedObjectID
    {
        get
        {
            if (MemoryCacheHelper.Default.Get("SelectedObjectID") == null)
            {
                return "";
            }
            return MemoryCacheHelper.Default.Get("SelectedObjectID").ToString();
        }
        set
        {
            if (MemoryCacheHelper.Default.Contains("SelectedObjectID"))
            {
                MemoryCache.Default.Remove("SelectedObjectID", null);
            }

            MemoryCacheHelper.Default.Add("SelectedObjectID", value, null, null);
        }
    }

    /// <summary>
    /// On a read with no cached entry the getter builds a map with keys 0, 1 and 2 all set to 0,
    /// adds it to the cache and returns that instance. Later reads return the cached object cast
    /// with as, which gives null if an object of another type was stored.
    /// </summary>
    public static Dictionary<int, int> RelationSchedule
    {
        get
        {
            if (MemoryCacheHelper.Default.Get("RelationSchedule") == null)
            {
                Dictionary<int, int> relationState = new Dictionary<int, int>();
                relationState.Add(0, 0);//0表示default，1表示查教师,2表示查班级
                relationState.Add(1, 0);//0表示default，1表示查教师,2表示查班级
                relationState.Add(2, 0);//0表示default，1表示查教师,2表示查班级
                MemoryCacheHelper.Default.Add("RelationSchedule", relationState, null, null);
                return relationState;
            }

            return MemoryCacheHelper.Default.Get("RelationSchedule") as Dictionary<int, int>;
        }
        set
        {
            if (MemoryCacheHelper.Default.Contains("RelationSchedule"))
            {
                MemoryCache.Default.Remove("RelationSchedule", null);
            }
            MemoryCacheHelper.Default.Add("RelationSchedule", value, null, null);
        }
    }
    #endregion

    /// <summary>
    /// 台账参数设置集合
    /// </summary>
    public static Dictionary<int, string> ViewLevelToKens
    {
        // Returns null rather than an empty map when nothing is cached, so callers must check
        // before indexing.
        get
        {
            if (MemoryCacheHelper.Default.Get("ViewLevelToKens") == null)
            {
                return null;
            }
            return MemoryCacheHelper.Default.Get("ViewLevelToKens") as Dictionary<int, string>;
        }
        set
        {
            if (MemoryCacheHelper.Default.Contains("ViewLevelToKens"))
            {
                MemoryCache.Default.Remove("ViewLevelToKens", null);
            }
            MemoryCacheHelper.Default.Add("ViewLevelToKens", value, null, null);
        }
    }

    /// <summary>
    /// 教务员是否在冲突管理中修改过数据
    /// </summary>
    public static bool IsHaveOpraRecord = false;

    /// <summary>
    /// 系统将退出时，将此属性置为true，避免不必要的检测
    /// </summary>
    public static bool IsSystemEixt = false;
    /// <summary>
    /// 典型服务课表中，当出现冲突课程时，设置此属性为true
    /// </summary>
    public static bool IsHaveServiceConflict = false;

    /// <summary>
    /// Returns null until a map has been stored. The setter only calls Add, with no prior remove.
    /// </summary>
    public static Dictionary<int, string> WeekDays
    {
        get
        {
            if (MemoryCacheHelper.Default.Contains("WeekDays")
               && MemoryCacheHelper.Default.Get("WeekDays") != null)
            {
                return (Dictionary<int, string>)MemoryCacheHelper.Default.Get("WeekDays");
            }

            return null;
        }
        set
        {
            MemoryCacheHelper.Default.Add("WeekDays", value, null, null);
        }
    }

    public static int AutoSyncScheduleMinInterval = 5000;//同步时的最小操作时间间隔(毫秒)，避免用户频繁操作课表导致服务端压力过大
    public static readonly bool IsAutoSync = true;//默认进入系统的时候就自动与教务系统同步

    /// <summary>
    /// 台账参数,即参数的个数
    /// </summary>
    public static int ViewLevelCount = 0;//台账参数

    public static string TermId = string.Empty;
    public static string UserId = string.Empty;


    const string adminDominKey = "AdminDomin";

    /// <summary>
    /// 教务员负责的台账域集合
    /// </summary>
    public static string[] AdminDomin
    {
        get
        {
            // Returns an empty array both when the key is missing and when the cached value is
            // null. A cached object that is not a string[] comes back as null through the as cast.
            if (MemoryCacheHelper.Default.Contains(adminDominKey))
            {
                var data = MemoryCacheHelper.Default.Get(adminDominKey);
                if (data != null)
                {
                    return data as string[];
                }
                return new string[0];
            }
            return new string[0];
        }
        set
        {
            // Removes the key from MemoryCache.Default without checking first; MemoryCache.Remove
            // returns null for an absent key and does not throw.
            MemoryCache.Default.Remove(adminDominKey, null);
            MemoryCacheHelper.Default.Add(adminDominKey, value, null, null);
        }
    }
    /*
     * 用于微览界面
     * 管理员在登录界面，输入要查询内容的教学班ID时，解析出台账域时，当台账域为“TCH”时（即获取到的台账域不在教务管理的台账域中）需要保存闲、忙所在的教学班ID，
     * 用于在微览界面判断是否忘上课。
     */
    public static string[] AdminDomainTeachClassId { get; set; }

    private static Dictionary<string, string> mDomainDic = null;
    /// <summary>
    /// 台账域与台账域名称的映像集合
    /// </summary>
    public static Dictionary<string, string> DomainDic
    {
        get
        {
            // Created on first read, so the getter never returns null.
            if (mDomainDic == null)
            {
                mDomainDic = new Dictionary<string, string>();
            }
            return mDomainDic;
        }
        // The assigned value is stored. Assigning null makes the getter create a new empty map.
        set
        {
            mDomainDic = value;
        }
    }

    /// <summary>
    /// 混布视图中当前被选中查看的周次
    /// </summary>
    public static int SelectWeek { get; set; }

    /// <summary>
    /// 当前周次
    /// </summary>
    public static int CurWeek { get; set; }

    /// <summary>
    /// 一个学期的总周次
    /// </summary>
    public static int TotalWeek { get; set; }
    /// <summary>
    /// 是否自动可填周次
    /// </summary>
    public static bool IsAutoCopy { get; set; }
    /// <summary>
    /// 用于访问服务请求时的验证合法性
    /// </summary>
    public static string Token { get; set; }

    public static string Version { get; set; }

    /// <summary>
    /// 单位代码（获取版本信息接口返回）
    /// </summary>
    public static string Code { get; set; }

    /// <summary>
    /// 循环天数,从0开始
    /// </summary>
    public static int LoopDays { get; set; }

    /// <summary>
    /// 是否本次登录是自动重新排课
    /// </summary>
    public static bool IsAutoSchedling { get; set; }

    /// <summary>
    /// 用于访问服务请求时的主机地址
    /// </summary>
    public static string Url { get; set; }

    /// <summary>
    /// 当访问本地服务器时，本地服务器也需要验证权威性
    /// </summary>
    public static string LoginCheckId { get; private set; }

    /// <summary>
    /// 客户端版本号
    /// </summary>
    public static string ShowVersion { get; set; }

    /// <summary>
    /// 是否是外部启动的本系统
    /// </summary>
    public static bool IsExternalStartEXE { get; set; }

    /// <summary>
    /// 当组件被外部嵌入在另一程序时，使用此项
    /// 禁止使用！！！
    /// </summary>
    public static string ExternalLoginName { get; set; }

    public static string ExternalLoginPassWord { get; set; }
    
    /// <summary>
    /// 当网站主页调用本系统显示台帐可不受更新匹配强制限制
    /// </summary>
    public static bool IsForced { get; set; }
}

namespace CommonHelper
{
    /// <summary>
    /// All members are static. The only shared state they read is CommonConst.WeekDays, used by
    /// FormatWeekPromptInfo and GetWeekDayStr.
    /// </summary>
    public class DataHelper
    {
        public const int ReservedPortNumber = 8088;
        /// <summary>
        /// Placeholders in order are week number, weekday text, time-of-day text and section
        /// number. WeekInfo2 drops the week, and WeekInfo3 keeps only the week and weekday.
        /// FormatWeekPromptInfo compares its format argument against these three by value.
        /// </summary>
        public const string WeekInfo = "{0}周,{1}{2}第{3}节";
        public const string WeekInfo2 = "{0}{1}第{2}节";
        public const string WeekInfo3 = "{0}周,{1}";

        /// <summary>
        /// 根据groupedFields集合包含的列分组
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="groupedFields">要根据每个item(列) 排序筛选的列名集合，数组内排序从左至右</param>
        /// <returns></returns>
        public static Dictionary<int, List<DataRow>> GroupRows(DataTable dt, string[] groupedFields)
        {
            // Returns null, not an empty map, for a null or empty table, an empty field list or
            // any field that is not a column. With a non-empty table, a null groupedFields array
            // throws NullReferenceException at the Length check.
            Dictionary<int, List<DataRow>> ret = null;
            if (dt == null || dt.Rows.Count == 0)
            {
                return ret;
            }

            if (groupedFields.Length == 0)
            {
                return ret;
            }

            bool isContained = true;
            DataColumnCollection dcs = dt.Columns;

            foreach (string item in groupedFields)
            {
                if (!dcs.Contains(item))
                {
                    isContained = false;
                    break;
                }
            }

            if (!isContained)
            {
                return ret;
            }

            // Only reached when the table has rows and every field is a column, which GenDicts
            // relies on when it reads Rows[0].
            ret = GenDicts(dt, groupedFields);

            return ret;
        }

        /// <summary>
        /// Sorts a copy of the table by all group fields ascending, then walks the sorted rows and
        /// starts a new numbered group whenever any field's text differs from the previous row's.
        /// Equal key tuples therefore form one contiguous group, and keys run 0, 1, 2 with no gaps.
        /// Example: sorted values x, x, y in field A give {0: [row0, row1], 1: [row2]}.
        /// </summary>
        private static Dictionary<int, List<DataRow>> GenDicts(DataTable dt, string[] groupedFields)
        {
            Dictionary<int, List<DataRow>> retDicts = new Dictionary<int, List<DataRow>>();

            string sorttex = "";
            StringBuilder sb = new StringBuilder();
            foreach (string field in groupedFields)
            {
                // For fields A and B this builds "A ASC,B ASC," and the Substring below cuts the
                // trailing comma before the text goes to DataView.Sort.
                sb.Append(string.Format("{0} ASC,", field));
            }

            sorttex = sb.ToString();
            sorttex = sorttex.Substring(0, sorttex.Length - 1);
            var vv = new DataView(dt);
            vv.Sort = sorttex;
            // ToTable copies the rows in view order, so from here dt is the sorted copy. The
            // returned DataRows belong to that copy, and the caller's table keeps its own row
            // order.
            dt = vv.ToTable();
            {
                Hashtable ht = new Hashtable();

                // Seeding the Hashtable from the first sorted row makes that row compare equal, so
                // it opens group 0 and no empty list is stored.
                DataRow fDataRow = dt.Rows[0];

                foreach (string field in groupedFields)
                {
                    string tempFieldValue = field;
                    // Values are compared as text, so columns of any type take part in grouping.
                    string tempValue = CellText(fDataRow[tempFieldValue]);
                    // A field named twice in groupedFields makes this Add throw ArgumentException
                    // for the duplicate key.
                    ht.Add(tempFieldValue, tempValue);
                }

                /*
				 * 注意:ht添加后，它的item值是可以引用被修改的
				 */
                int count = 0;
                List<DataRow> rowList = new List<DataRow>();
                bool isEqual = false;
                foreach (DataRow r in dt.Rows)
                {
                    #region 循环判断此行数据的groupedFields内的字段值列表是否相等
                    // When the row differs, CompareHashtable also overwrites ht with this row's
                    // values, so the next row is compared against the new group.
                    isEqual = CompareHashtable(ref ht, r, groupedFields);
                    #endregion
                    if (isEqual == true)
                    {
                        rowList.Add(r);
                    }
                    else
                    {
                        // A differing row closes the list built so far under the current number
                        // and starts the next list with that row.
                        retDicts.Add(count, rowList);
                        count = count + 1;
                        rowList = new List<DataRow>() { r };
                    }
                }

                // Stores the last open group, which is never empty because dt has at least one
                // row.
                retDicts.Add(count, rowList);

                return retDicts;
            }
        }

        /// <summary>
        /// Returns true only when every group field's text equals the stored value. Null and DBNull
        /// both read as null, so they match each other but not an empty string. On any mismatch it
        /// replaces every stored value with the row's, not only the ones that differ.
        /// </summary>
        private static bool CompareHashtable(ref Hashtable ht, DataRow r, string[] groupedFields)
        {
            bool isEqual = true;
            string htValue = "";
            string rValue = "";
            foreach (string groupField in groupedFields)
            {
                htValue = ht[groupField] as string;
                rValue = CellText(r[groupField]);

                if (htValue != rValue)
                {
                    isEqual = false;
                }
            }
            /*
            * 当数据相等时，不做处理，不等时，替换，继续循环
            */

            if (isEqual == false)
            {
                isEqual = false;
                string k = "";
                string v = "";
                foreach (string groupField in groupedFields)
                {
                    k = groupField;
                    v = CellText(r[k]);
                    ht[k] = v;
                }
            }
            else
            {
                isEqual = true;
            }

            return isEqual;
        }

        /// <summary>
        /// Maps null and DBNull to null and any other value to its ToString text; both the seeding
        /// in GenDicts and the comparison read cells this way.
        /// </summary>
        private static string CellText(object cell)
        {
            return cell == null || cell == DBNull.Value ? null : cell.ToString();
        }

        #region 反射读取属性值(目前有用上的地方)
        /// <summary>
        /// Looks up a public property by exact, case-sensitive name on the object's runtime type
        /// and returns its value. It returns null both when no property has that name and when the
        /// property's value is null, so the two cases look the same. A null obj throws
        /// NullReferenceException.
        /// </summary>
        public static object ReadPropertyBy(object obj, string filed)
        {
            PropertyInfo[] properties = obj.GetType().GetProperties();
            var pi = properties.Where(p => p.Name == filed).FirstOrDefault();
            if (pi != null)
            {
                //读值
                var value = pi.GetValue(obj, null);
                return value;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// 根据groupedFields集合包含的列分组
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="lists"></param>
        /// <param name="groupedFields">要根据每个item(列) 排序筛选的列名集合，数组内排序从左至右</param>
        /// <returns>dict.key:以 ’,‘ 拼接起来的groupedFields列</returns>
        public static Dictionary<string, List<TEntity>> GroupEntityRows2<TEntity>(List<TEntity> lists, string[] groupedFields)
        {
            // Unlike GroupEntityRows, items need not be adjacent: all items whose key text is
            // equal share one list, in the order they appear. Example: fields A and B with values
            // 1 and x give the key ",1,x", with a leading comma. Convert.ToString turns null into
            // "", so null and empty values group together. A missing property throws
            // ArgumentException only when the list has at least one item; an empty list returns an
            // empty map, and a null list throws at the foreach.
            Dictionary<string, List<TEntity>> dRet = new Dictionary<string, List<TEntity>>();

            foreach (TEntity item in lists)
            {
                //使用反射获取每一个Entity项
                PropertyInfo[] pcollect = typeof(TEntity).GetProperties();

                #region 获取一个当前实体默认对象的GroupField列，并且拼接成dictionary判断判断的key;

                //用于拼接的属性值，拼接成字戏串
                StringBuilder sbProperty = new StringBuilder();
                for (int i = 0; i < groupedFields.Count(); i++)
                {
                    //根据实体的属性名获取该实体的当前属性模型(属性名，属性值，属性类型)
                    PropertyInfo pi = pcollect.Where(p => p.Name == groupedFields[i]).FirstOrDefault();//注意有的类对象的属性不一定存在

                    if (pi == null)
                    {
                        throw new ArgumentException(string.Format("类型'{0}'中不存在属性'{1}'", typeof(TEntity).Name, groupedFields[i]));
                    }
                    //根据实体属性模型，获取该实体中当前属性的属性值
                    string value = Convert.ToString(pi.GetValue(item, null));

                    sbProperty.Append("," + value);
                }

                string key = sbProperty.ToString();

                //用于进行分组操作的key: 即'根据groupedFields集合包含的列分组'格式:','.join(value1,value2,..., valueN);
                #endregion

                //将实体Entity的属性值组成的key进入dictionary集合，如果没有相应的key则添加进去
                if (!dRet.Keys.Contains(key))
                {
                    dRet.Add(key, new List<TEntity>());
                }

                dRet[key].Add(item);
            }

            return dRet;
        }

        /// <summary>
        /// groupedFields集合包含的列分组
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="lists"></param>
        /// <param name="groupedFields">关键列集合</param>
        /// <returns></returns>
        public static Dictionary<int, List<TEntity>> GroupEntityRows<TEntity>(List<TEntity> lists, string[] groupedFields)
        {
            // Groups only neighbouring items, because the list is not sorted: a new numbered group
            // starts whenever an item's field text differs from the item before it. Example: field
            // A values 1, 1, 2, 1 give {0: [i0, i1], 1: [i2], 2: [i3]}, so value 1 appears in two
            // groups. A null or empty list returns an empty map, where GroupRows returns null.
            Dictionary<int, List<TEntity>> dRet = new Dictionary<int, List<TEntity>>();

            if (lists == null || lists.Count == 0)
            {
                return dRet;
            }

            Hashtable ht = new Hashtable();

            // Seeding from the first item makes it compare equal and open group 0, so no empty
            // group is stored.
            var entity = lists[0]; //取第一个实体作为默认值

            List<KeyValuePair<string, PropertyInfo>> propertyValueList = new List<KeyValuePair<string, PropertyInfo>>();

            PropertyInfo[] properties = typeof(TEntity).GetProperties();//使用反射获取 entity 所有属性

            //遍历 groupedFields 中的每个属性名,主要用于初始化 ht 的值
            for (int i = 0; i < groupedFields.Length; i++)
            {
                string groupedFieldName = groupedFields[i];//获取groupedFields中的一个属性名称

                // A name that is not a property throws ArgumentException before any grouping, and
                // a name listed twice makes ht.Add below throw ArgumentException.
                PropertyInfo pi = properties.FirstOrDefault(p => p.Name == groupedFieldName);//注意有的类对象的属性不一定存在

                if (pi == null)
                {
                    throw new ArgumentException(string.Format("类型'{0}'中不存在属性'{1}'", typeof(TEntity).Name, groupedFieldName));
                }

                object valueObj = pi.GetValue(entity, null);

                // A field that is null on the first item starts as "", matching how null is read
                // during comparison.
                if (valueObj == null)
                {
                    valueObj = "";
                }

                string sValue = valueObj.ToString();

                ht.Add(groupedFieldName, sValue);//将该属性名称添加到 ht中：过滤的关键字集合

                KeyValuePair<string, PropertyInfo> keyPair = new KeyValuePair<string, PropertyInfo>(groupedFieldName, pi);

                propertyValueList.Add(keyPair);
            }

            int count = 0;
            List<TEntity> rowList = new List<TEntity>();

            foreach (TEntity item in lists)
            {
                // 是否相同
                bool isEqual = CompareHashtable(ref ht, item, propertyValueList);//传值进去是为了初始化头
                if (isEqual == true)
                {
                    rowList.Add(item);
                }
                else
                {
                    // A differing item closes the current list under count and opens the next list
                    // with that item, so keys run from 0 to the final count with no gaps.
                    dRet.Add(count, rowList);
                    ++count;
                    rowList = new List<TEntity>() { item };
                }
            }

            propertyValueList.Clear();
            // Stores the last open list, which is never empty because lists has at least one item.
            dRet.Add(count, rowList);

            return dRet;
        }

        /// <summary>
        /// Uses the same rule as the DataRow overload but reads values through the stored
        /// PropertyInfo objects. A null property value makes ToString throw, and the catch turns
        /// that into "", which matches the seed. An exception from a getter also reads as "", so
        /// such an item groups with items whose value is empty.
        /// </summary>
        private static bool CompareHashtable<TEntity>(ref Hashtable ht, TEntity t, List<KeyValuePair<string, PropertyInfo>> dictData)
        {

            bool isEqual = true;

            foreach (var item in dictData)
            {
                string key = item.Key;

                /*
                 * 将实体的 value 取出
                 */
                PropertyInfo pi = item.Value;
                string htValue = ht[key] as string;

                string rValue = "";
                try
                {
                    rValue = pi.GetValue(t, null).ToString();
                }
                catch
                {
                    rValue = "";
                }

                if (htValue != rValue)
                {
                    isEqual = false;
                }
            }
            /*
            * 当数据相等时，不做处理，不等时，替换，继续循环
            */

            if (isEqual == false)
            {
                isEqual = false;
                string k = "";
                string v = "";
                foreach (var item in dictData)
                {
                    k = item.Key;
                    var pi = item.Value;
                    //反射取curEntity 的值
                    try
                    {
                        v = pi.GetValue(t, null).ToString();
                    }
                    catch
                    {
                        v = "";
                    }

                    ht[k] = v;
                }
            }
            else
            {
                isEqual = true;
            }

            return isEqual;
        }

        #region 读写配置操作

        /// <summary>
        /// 对text进行排序，根据：'splitor'给你分割字符串，并且进行递进排序为从小到大，并且是用','进行转新合并字符串
        /// </summary>
        /// <param name="strParts"></param>
        /// <param name="splitor"></param>
        /// <returns></returns>
        public static string ResortIdsAscending(string strParts, string splitor)
        {
            // Splits on the whole splitor string and drops empty parts. It then sorts the parts as
            // text with the default culture-aware comparer and joins them with a comma, whatever
            // splitor was. Example: "3@10@2" with "@" gives "10,2,3", since text order puts "10"
            // before "2". Null or empty arguments, or input made only of separators such as "@@",
            // give an empty string.
            string rstr = "";
            if (string.IsNullOrEmpty(strParts) || string.IsNullOrEmpty(splitor))
            {
                return rstr;
            }

            string[] items = strParts.Split(new string[] { splitor }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length > 0)
            {
                var sort = items.OrderBy(c => c);
                if (sort.Any())
                {
                    foreach (var item in sort)
                    {
                        rstr += string.Format(",{0}", item);
                    }

                    // Drops the comma that was prefixed to the first item.
                    rstr = rstr.Remove(0, 1);

                    sort = null;
                }
            }

            items = null;

            return rstr;
        }

        /// <summary>
        /// 查找并结束占用指定端口的进程
        /// </summary>
        public static bool LookAndStopPort(int port)
        {
            // Runs netstat -ano in a hidden cmd.exe and reads its output line by line; the exit
            // command lets cmd end, so ReadLine reaches null when no match stops the loop first.
            // Only the first process whose local address ends with ":" plus the port is killed,
            // and reading then stops. It returns true whenever reading finishes without an
            // exception, including when no process held the port. Any exception is rethrown as
            // ArgumentException naming the port.
            bool isSuccess = false;
            Process tool = new Process();

            tool.StartInfo.FileName = "cmd.exe";
            tool.StartInfo.UseShellExecute = false;
            tool.StartInfo.RedirectStandardInput = true;
            tool.StartInfo.RedirectStandardOutput = true;
            tool.StartInfo.RedirectStandardError = true;
            tool.StartInfo.CreateNoWindow = true;
            // Input, output and error are redirected and no window is created, so commands go in
            // through StandardInput and results come back on StandardOutput.
            tool.Start();

            tool.StandardInput.WriteLine("netstat -ano");
            tool.StandardInput.WriteLine("exit");

            //根据cmd 窗体中显示的数据结构给出给类的正则表达式
            Regex reg = new Regex("\\s+", RegexOptions.Compiled);
            string line = null;
            // The leading colon keeps a longer port from matching: with port 88, an address ending
            // in :1088 does not match, because the check needs ":88" at the end.
            string portnum = ":" + Convert.ToString(port);

            try
            {
                while ((line = tool.StandardOutput.ReadLine()) != null)
                {
                    line = line.Trim();
                    // Header and other lines that start with neither TCP nor UDP are skipped.
                    // Whitespace runs become single commas, so in a TCP line index 1 is the local
                    // address, then come the foreign address and state, and index 4 is the PID.
                    if (line.StartsWith("TCP", StringComparison.OrdinalIgnoreCase))
                    {
                        line = reg.Replace(line, ",");
                        string[] split = line.Split(new char[] { ',' });
                        if (!split[1].EndsWith(portnum))
                        {
                            continue;
                        }
                        //在windows 7 中 获取的pid在split[4]列
                        int procpid = int.Parse(split[4]);
                        // GetProcessById throws ArgumentException when the PID is no longer
                        // running, and the catch below turns that into the port message.
                        Process proc = Process.GetProcessById(procpid);
                        proc.Kill();
                        break;
                    }
                    else if (line.StartsWith("UDP", StringComparison.OrdinalIgnoreCase))//不同在split[3]列
                    {
                        // UDP lines have no state column, which is why their PID sits one column
                        // earlier.
                        line = reg.Replace(line, ",");
                        string[] split = line.Split(new char[] { ',' });
                        if (split[1].EndsWith(portnum))
                        {
                            int procpid = int.Parse(split[3]);
                            Process proc = Process.GetProcessById(procpid);
                            proc.Kill();
                            break;
                        }
                    }
                }

                tool.Close();

                isSuccess = true;
            }
            catch (Exception)
            {
                throw new ArgumentException(string.Format("结束端口号{0}的进程时出现异常！！！", port));
            }

            return isSuccess;
        }

        #endregion

        /// <summary>
        /// 将字符串分割成集合
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<string> SpliteData(object data)
        {
            // Null, empty text or a lone comma give an empty list. Otherwise the text is split on
            // commas with empty parts dropped and nothing trimmed, so "a,,b," gives [a, b] and "a,
            // b" gives [a, " b"].
            List<string> rets = new List<string>();
            if (data == null)
            {
                return rets;
            }

            string spdata = data.ToString();
            if (string.IsNullOrEmpty(spdata) || spdata == ",")
            {
                return rets;
            }

            string[] ret = spdata.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            return ret.ToList<string>();
        }

        /// <summary>
        /// 将集合合成字符串
        /// </summary>
        /// <param name="listStr"></param>
        /// <returns></returns>
        public static string ConcatListData(List<string> listStr)
        {
            // Joins with commas and keeps every item, so a null or empty item leaves an empty
            // slot: [a, null, b] gives "a,,b". A null or empty list gives an empty string.
            string ret = "";

            StringBuilder sb = new StringBuilder();
            if (listStr != null)
            {
                foreach (var item in listStr)
                {
                    sb.Append(string.Format("{0},", item));
                }

                ret = sb.ToString();

                if (ret.Length > 0)
                {
                    // Cuts the comma appended after the last item.
                    ret = ret.Substring(0, ret.Length - 1);
                }

            }

            return ret;
        }

        /// <summary>
        /// 将值串链接为一个字符串(以splitor分割)
        /// </summary>
        /// <typeparam name="TType"></typeparam>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static string ConcatListData<TType>(IList<TType> lists, string splitor)
        {
            // Skips null items and items whose text is empty, prefixes splitor to each item kept,
            // and then removes the first character of the result. With splitor "," the list [1,
            // null, 2] builds ",1,2" and returns "1,2".
            string ret = "";

            if (lists == null)
            {
                return ret;
            }

            foreach (var item in lists)
            {
                if (item != null)
                {
                    string sValue = item.ToString();
                    if (!string.IsNullOrEmpty(sValue))
                    {
                        ret += string.Format("{0}{1}", splitor, sValue);
                    }
                }
            }

            if (ret.Length > 0)
            {
                //去掉开头多出的分隔符
                ret = ret.Remove(0, 1);  
            }

            return ret;
        }

        public static string ConcatListSQLData(IEnumerable<string> listStr)
        {
            // Wraps each item in single quotes after doubling any quote inside it, then joins with
            // commas: ["a", "it's"] gives "'a','it''s'". A null item becomes '' because
            // string.Format writes null as empty, and a null sequence gives an empty string.
            string ret = "";
            List<string> noSQLInjurationStr = new List<string>();
            if (listStr != null)
            {
                string SQLInjurationConcatFormat = "'{0}'";
                foreach (var item in listStr)
                {
                    string escaped = item == null ? null : item.Replace("'", "''");
                    noSQLInjurationStr.Add(string.Format(SQLInjurationConcatFormat, escaped).ToString());
                }

                ret = string.Join(",", noSQLInjurationStr);
            }

            return ret;
        }

        /// <summary>
        /// 将教师列表数据分割到两个字符串中
        /// </summary>
        /// <param name="major"></param>
        /// <param name="adjuvant"></param>
        /// <returns></returns>
        public static List<string> TeacherSpliteData(object major, object adjuvant)
        {
            // Returns the parts of major followed by the parts of adjuvant, each split by
            // SpliteData. Duplicates across the two are kept, and a null argument adds nothing.
            List<string> rets = new List<string>();

            List<string> majorResult = SpliteData(major);
            List<string> adjuvantResult = SpliteData(adjuvant);

            if (majorResult.Count > 0)
            {
                rets.AddRange(majorResult);
            }

            if (adjuvantResult.Count > 0)
            {
                rets.AddRange(adjuvantResult);
            }

            return rets;
        }

        /// <summary>
        /// 比较多个不同数据是否相等
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool CompareMultiValues(string s1, string s2)
        {
            // Null and empty count as the same value, so two blank inputs are equal and a blank
            // against a non-blank is not. Otherwise both are split by SpliteData and compared
            // without regard to order: the counts must match and every part of s1 must appear in
            // s2. So "a,b" equals "b,a", and "a,b," equals "a,b".
            bool isEqual = true;

            if (string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                isEqual = true;
                return isEqual;
            }

            if (!string.IsNullOrEmpty(s1) && string.IsNullOrEmpty(s2))
            {
                isEqual = false;
                return isEqual;
            }
            if (string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
            {
                isEqual = false;
                return isEqual;
            }

            List<string> list1 = SpliteData(s1);
            List<string> list2 = SpliteData(s2);

            if (list1.Count != list2.Count)
            {
                isEqual = false;
            }
            else
            {
                foreach (var sItem in list1)
                {
                    int c = list2.Cast<string>().Where(s2Item => s2Item == sItem).Count();
                    if (c == 0)
                    {
                        isEqual = false;
                        break;
                    }
                }
            }

            return isEqual;
        }

        /// <summary>
        /// 指定格式格式化课程时间
        /// </summary>
        /// <param name="week">周次</param>
        /// <param name="day">星期</param>
        /// <param name="timetype">1上午2下午3晚上</param>
        /// <param name="knob">节次</param>
        /// <param name="formtstr">提示文本接折 {0}</param>
        /// <returns></returns>
        public static string FormatWeekPromptInfo(int week, int day, int timetype, int knob, string formtstr = WeekInfo)
        {
            // Returns null when formtstr matches none of the three WeekInfo constants. If WeekDays
            // has an entry for day, that name fills the weekday slot; otherwise WeekInfo and
            // WeekInfo3 write "星期" followed by the number. Example: week 3, day 2 with no map
            // entry, WeekType.Night, knob 4 and the default format give "3周,星期2下午第4节".
            string resStr = null;
            string sTime;
            // WeekType.Day gives 上午, WeekType.Night gives 下午, and WeekType.Morning or any other
            // number gives 晚上.
            switch (timetype)
            {
                case (int)WeekType.Day:
                    sTime = "上午";
                    break;
                case (int)WeekType.Night:
                    sTime = "下午";
                    break;
                case (int)WeekType.Morning:
                default:
                    sTime = "晚上";
                    break;
            }
            /*
             *根据： 星期，时间点，节次， 周次 拼接时间提示
             */
            if (CommonConst.WeekDays != null && CommonConst.WeekDays.ContainsKey(day))
            {
                string sWeek = CommonConst.WeekDays[day];

                //注意：弹出都是空格，不知道为什么，所以以下字符串都通过占位符进行拼接
                if (formtstr == DataHelper.WeekInfo)
                {
                    resStr = string.Format(DataHelper.WeekInfo, week, sWeek, sTime, knob);
                }
                else if (formtstr == DataHelper.WeekInfo2)
                {
                    resStr = string.Format(DataHelper.WeekInfo2, sWeek, sTime, knob);
                }
                else if (formtstr == DataHelper.WeekInfo3)
                {
                    resStr = string.Format(DataHelper.WeekInfo3, week, sWeek);
                }
            }
            else
            {
                if (formtstr == DataHelper.WeekInfo)
                {
                    resStr = string.Format(DataHelper.WeekInfo, week, "星期" + day, sTime, knob);
                }
                else if (formtstr == WeekInfo2)
                {
                    resStr = string.Format(WeekInfo2, day, sTime, knob);
                }
                else if (formtstr == WeekInfo3)
                {
                    resStr = string.Format(WeekInfo3, week, "星期" + day);
                }

            }

            return resStr;
        }

        /// <summary>
        /// 去掉字符串中的 removeStr：isAll 时去掉所有的，否则只去掉两端的
        /// </summary>
        public static string GetString(string str, string removeStr, bool isAll)
        {
            // Returns str unchanged when it or removeStr is null or empty. With isAll, the whole
            // removeStr substring is removed everywhere. Without it, each character of removeStr
            // is trimmed from both ends, so ("abxba", "ab", false) gives "x" while ("abxba", "ab",
            // true) gives "xba".
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(removeStr))
            {
                return str;
            }
            return isAll ? str.Replace(removeStr, string.Empty) : str.Trim(removeStr.ToCharArray());
        }

        /// <summary>
        /// 根据星期得到中文描述
        /// </summary>
        /// <param name="week"></param>
        /// <returns></returns>
        public static string GetWeekDayStr(int week)
        {
            // Returns an empty string when no weekday map is stored or the map has no entry for
            // the number.
            string ret = string.Empty;
            Dictionary<int, string> wds = CommonConst.WeekDays;
            if (wds == null)
            {
                return ret;
            }
            if (wds.ContainsKey(week))
            {
                ret = wds[week];
            }
            return ret;
        }
        /// <summary>
        /// 根据时间类取得中文描述
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetTimeTypeStr(int type)
        {
            string ret = string.Empty;
            // Night maps to 下午, Morning to 晚上, and Day or any other number to 上午. For an unknown
            // type this differs from FormatWeekPromptInfo, which gives 晚上.
            switch (type)
            {
                case (int)WeekType.Night:
                    ret = "下午";
                    break;
                case (int)WeekType.Morning:
                    ret = "晚上";
                    break;
                case (int)WeekType.Day:
                default:
                    ret = "上午";
                    break;
            }
            return ret;
        }
    }
}
