/*
 * Static reflection and list helpers behind the batch insert path: a type's table name comes from
 * its class-level DescriptionAttribute and its columns from the DescriptionAttribute on each
 * property, GetExecSqlFromFields turns those columns into one parameterised replace statement,
 * Fetch100Records slices the source into pages of 100, and GetSqlFromBatch builds one parameter
 * array per entity in a page. The DataTable helpers keep the first row per key value or pull one
 * column out as strings. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RenbeZo.Dao.Helper
{
    public class SqlCommonHelper
    {
        public static bool IsListNullOrEmpty<TEntity>(List<TEntity> lists)
        {
            bool bl = false;
            if (lists == null || lists.Count == 0)
            {
                bl = true;
            }
            return bl;
        }
        public static bool IsTypePropertiesNullOrEmpty(Type t)
        {
            bool bl = false;
            if (t == null)
            {
                bl = true;
                return bl;
            }
            PropertyInfo[] properties = t.GetProperties();
            if (properties == null || properties.Length == 0)
            {
                bl = true;
            }
            return bl;
        }
        public static bool IsArrayNullOrEmpty<TEntity>(TEntity[] arrs)
        {
            bool bl = false;
            if (arrs == null || arrs.Length == 0)
            {
                bl = true;
            }
            return bl;
        }
        /// <summary>
        /// 获取指定类的属性-（如果是映射的数据库表类）获取的是类的属性名
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static PropertyInfo[] GetCommonPropertyInfos(Type t)
        {
            // A null type yields null, not an empty array, so callers must check before iterating.
            PropertyInfo[] insertFields = null;
            if (t == null)
            {
                return insertFields;
            }
            insertFields = t.GetProperties();
            return insertFields;
        }

        /// <summary>
        /// 获取指定的实体属性
        /// </summary>
        /// <typeparam name="TAttr"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static List<PropertyInfo> GetPropertyInfos<TAttr>(Type t) where TAttr : Attribute
        {
            // A null type returns an empty list, while a type with no public properties throws
            // ArgumentException instead.
            List<PropertyInfo> propertyInfos = new List<PropertyInfo>();
            if (t == null)
            {
                return propertyInfos;
            }
            //获取实体的属性信息
            PropertyInfo[] properties = t.GetProperties();

            if (SqlCommonHelper.IsArrayNullOrEmpty(properties))
            {
                throw new ArgumentException("指定的参数不含有属性信息，参数错误！！！");
            }
            //找出具有指定特性的属性
            TAttr attr;
            // Keeps properties in the order GetProperties returns them; InsertBatch derives its
            // column list from this same array, so property and column positions line up.
            foreach (var item in properties)
            {
                attr = SqlCommonHelper.GetSpecialAttribute<TAttr>(item);
                if (attr != null)
                {
                    propertyInfos.Add(item);
                }
            }
            return propertyInfos;
        }
        /// <summary>
        /// （主要针对实体类映射的表名）
        /// </summary>
        /// <typeparam name="TAttr"></typeparam>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetTableName<TAttr>(Type t) where TAttr: DescriptionAttribute
        {
            //class 映射的数据库表名称  -  DescriptionAttribute
            string tableName = "";
            // Reads DescriptionAttribute from the class itself; a class marked [Description("T1")]
            // gives "T1", and one without the attribute gives an empty string.
            DescriptionAttribute tableAttr = null;

            tableAttr = SqlCommonHelper.GetSpecialAttribute<DescriptionAttribute>(t);
            if (tableAttr != null)
            {
                tableName = tableAttr.Description;
            }
            return tableName;
          
        }
        public static TAttr GetSpecialAttribute<TAttr>(PropertyInfo item) where TAttr: Attribute
        {
            // Looks only at attributes declared directly on the member (inherit false) and returns
            // the first match, or null when none is present.
            TAttr attr;
            attr = default(TAttr);
            object _object = item.GetCustomAttributes(typeof(TAttr), false).FirstOrDefault();
            attr = _object as TAttr;
            return attr;
        }

        public static TAttr GetSpecialAttribute<TAttr>(Type item) where TAttr : Attribute
        {
            TAttr attr;
            attr = default(TAttr);
            object _object = item.GetCustomAttributes(typeof(TAttr), false).FirstOrDefault();
            attr = _object as TAttr;
            return attr;
        }
        /// <summary>
        /// 倒批提取记录来源的数据
        /// </summary>
        /// <typeparam name="TEntity"></typeparam>
        /// <param name="index">100的索引 一条是：0~99</param>
        /// <param name="lists"></param>
        /// <returns></returns>
        public static List<TEntity> Fetch100Records<TEntity>(int index, List<TEntity> lists)
        {
            // A null or empty source list throws ArgumentNullException; an index past the end
            // yields an empty page because start is then not below end.
            bool bl = IsListNullOrEmpty<TEntity>(lists);
            if (bl)
            {
                throw new ArgumentNullException("给定集合对象lists为空，参数错误！！！");
            }
            List<TEntity> result = new List<TEntity>();
            // Page index selects items index*100 up to (index+1)*100, clamped to Count: with 250
            // items, index 2 gives start 200 and end 300 clamped to 250, so 50 items.
            int start = index * 100;
            int end = (index + 1) * 100;
            if (lists.Count < end)
            {
                end = lists.Count;
            }
            for (int i = start; i < end; i++)
            {
                result.Add(lists[i]);
            }
            return result;
        }


        public static List<SQLiteParameter[]> GetSqlFromBatch<TEntity>(string tableName, List<string> listDbFields,PropertyInfo[] insertFields,List<TEntity> entities)
        {
            // An empty property array or empty column list throws ArgumentNullException before any
            // entity is read.
            if (IsListNullOrEmpty(insertFields.ToList()))
            {
                throw new ArgumentNullException("指定的属性集合为空，参数错误！！！");
            }
            if (SqlCommonHelper.IsListNullOrEmpty(listDbFields))
            {
                throw new ArgumentNullException("指定的数据库字段集合为空，参数错误！！！");
            }
            List<SQLiteParameter[]> listResult = new List<SQLiteParameter[]>();

            // The parameter count comes from listDbFields and each column is paired with
            // insertFields at the same position, so both must share order and there must be at
            // least as many properties as columns.
            int fieldCount = listDbFields.Count;

            SQLiteParameter[] arrParams;
            foreach (TEntity item in entities)
            {
                arrParams = new SQLiteParameter[fieldCount];
                for (int i = 0; i < fieldCount; i++)
                {
                    PropertyInfo pi = insertFields[i];
                    object value = pi.GetValue(item, null);
                    // Null property values become an empty string and every value is bound as its
                    // ToString text, so an int 5 is sent as "5" and a null as "".
                    if (value == null)
                    {
                        value = string.Empty;
                    }
                    string valueStr = value.ToString();
                    string paramName = "@" + listDbFields[i];
                    var param = new SQLiteParameter();
                    param.ParameterName = paramName;
                    param.Value = valueStr;
                    arrParams[i] = param;
                }
                listResult.Add(arrParams);
            }
            return listResult;
        }

        /// <summary>
        /// 根据指定的数据库字段获取sql语句
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="listDbFields"></param>
        /// <returns></returns>
        public static string GetExecSqlFromFields(string tableName, List<string> listDbFields)
        {
            // SQLite REPLACE INTO deletes any row conflicting on a unique key before inserting;
            // table T with columns [A, B] yields "replace into T(A,B) values(@A,@B); ".
            string execSql = "replace into {table}({fields}) values({values}); ";

            string fields = "";
            string values = "";
            foreach (string item in listDbFields)
            {
                fields += item + ",";
                values += "@" + item + ",";
            }
            // Drops the trailing comma; with an empty column list both strings are empty and
            // Substring(0, -1) throws ArgumentOutOfRangeException.
            fields = fields.Substring(0, fields.Length - 1);
            values = values.Substring(0, values.Length - 1);

            execSql = execSql.Replace("{table}", tableName).Replace("{fields}", fields).Replace("{values}", values);
            return execSql;
        }
        /// <summary>
        /// Runs the action synchronously and returns elapsed milliseconds; if the action throws,
        /// the exception propagates and no time is returned.
        /// </summary>
        public static long GetElapsedMilliseconds(Action outHandler)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            outHandler();
            sw.Stop();
            return sw.ElapsedMilliseconds;
        }
        /// <summary>
        /// 能去掉指定的组的相似的数据-取第一条数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="keyGroup"></param>
        /// <returns></returns>
        public static List<DataRow> GetGroupDataRows(DataTable dt, string keyGroup)
        {
            List<DataRow> listResult = new List<DataRow>();

            // A null or rowless table throws ArgumentException; a missing keyGroup column makes
            // the row indexer throw.
            if (dt == null || dt.Rows.Count == 0)
            {
                throw new ArgumentException("dt数据集为空，参数错误！！！");
            }

            // GroupBy keeps groups in order of first appearance, so rows keyed A, B, A give the
            // first A row and then the B row.
            List<IGrouping<object, DataRow>> query = dt.Rows.Cast<DataRow>().GroupBy(rItem => rItem[keyGroup]).ToList();
            DataRow firstRow;
            foreach (IGrouping<object, DataRow> item in query)
            {
                firstRow = item.FirstOrDefault();
                listResult.Add(firstRow);
            }

            return listResult;
        }
        /// <summary>
        /// 获取指定表的指定列的值 的集合
        /// </summary>
        /// <param name="table"></param>
        /// <param name="keyField"></param>
        /// <returns></returns>
        public static List<string> GetListKeys(DataTable table, string keyField)
        {
            List<string> listResult = new List<string>();
            if (table == null)
            {
                throw new ArgumentException("数据表为空！！");
            }

            bool bl = table.Columns.Contains(keyField);
            if (!bl)
            {
                throw new ArgumentException("数据表不包含数据列'" + keyField + "'");
            }

            string valueStr;
            foreach (DataRow item in table.Rows)
            {
                if (item != null)
                {
                    // Rows whose key is DBNull are skipped, so the result can be shorter than the
                    // row count.
                    if (item[keyField] != null && item[keyField] != DBNull.Value)
                    {
                        valueStr = item[keyField].ToString();
                        listResult.Add(valueStr);
                    }
                }
            }

            // Rows are cleared and the table disposed after reading, so the caller's DataTable is
            // empty once this returns.
            table.Rows.Clear();
            table.Dispose();
            return listResult;
        }
    }
}
