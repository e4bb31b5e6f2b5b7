/*
 * Applies schema upgrades described in Config\UpdateSql.xml under the application base directory.
 * IsUpdate reports whether the file exists, and Search must only run when it does, since loading a
 * missing file throws. Each child element yields an object type, name, operation type and SQL
 * text. IsExists checks a table or column against the live schema, and Execute runs a statement.
 * Delete removes the file, after which IsUpdate returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenbeZo.Models;
using RenbeZo.Global;
using System.Xml.Linq;
using System.IO;
using System.Data.SQLite;

namespace RenbeZo.Dao
{
    /// <summary>
    /// 升级操作数据
    /// </summary>
    public static class UpdateDao
    {
        static string FILEPATH = AppDomain.CurrentDomain.BaseDirectory + @"Config\UpdateSql.xml";
        /// <summary>
        /// 是否升级
        /// </summary>
        /// <returns></returns>
        public static bool IsUpdate()
        {
            if (File.Exists(FILEPATH)) { return true; }
            return false;
        }

        /// <summary>
        /// 获取SQL
        /// </summary>
        /// <returns></returns>
        public static List<UpdateSql> Search()
        {
            List<UpdateSql> us = new List<UpdateSql>();
            // A missing ObjectName, ObjectType or OperateType attribute makes .Value throw
            // NullReferenceException. Enum.Parse throws on a name that is not defined in the enum,
            // and by default it compares case-sensitively.
            XElement xel = XElement.Load(FILEPATH);
            UpdateSql model;
            foreach (XElement item in xel.Elements())
            {
                model = new UpdateSql();
                model.ObjectName = item.Attribute("ObjectName").Value;
                model.ObjectType = (ObjectTypeEnum)Enum.Parse(typeof(ObjectTypeEnum), item.Attribute("ObjectType").Value);
                model.OperateType = (OperateTypeEnum)Enum.Parse(typeof(OperateTypeEnum), item.Attribute("OperateType").Value);
                // Value joins all text inside the element, so the SQL may span several lines.
                model.Sql = item.Value;
                if (model.ObjectType == ObjectTypeEnum.Field)
                {
                    // Only Field entries read TableName, and an absent attribute becomes an empty
                    // string.
                    model.TableName = item.Attribute("TableName") == null ? "" : item.Attribute("TableName").Value;
                }
                us.Add(model);

            }
            return us;
        }
        /// <summary>
        /// 是否存在数据
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectName"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public static bool IsExists(ObjectTypeEnum objectType, string objectName, string TableName)
        {
            string sql = string.Empty;
            if (objectType == ObjectTypeEnum.Table)
            {
                // The name comparison uses SQLite's default binary collation, so table names match
                // case-sensitively, unlike the column check.
                sql = "SELECT COUNT(name) FROM sqlite_master where type='table' and name=@objectName";
            }
            else if (ObjectTypeEnum.Field == objectType)
            {
                // A column is treated as present when the table's column list holds a column of
                // exactly that name, compared without regard to case.
                sql = "select count(name) from pragma_table_info(@tableName) where name = @objectName collate nocase";
            }
            // Both parameters are always added, and null names are bound as empty strings.
            SQLiteParameter[] parameters = new SQLiteParameter[]
            {
                new SQLiteParameter("@objectName", objectName ?? string.Empty),
                new SQLiteParameter("@tableName", TableName ?? string.Empty)
            };
            object obj = SQLiteDBHelper.Instance.ExecuteScalar(sql, parameters);
            // Any count above zero means the table or column already exists.
            return Convert.ToInt32(obj) > 0;
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool Execute(string sql)
        {
            SQLiteDBHelper.Instance.ExecuteNonQuery(sql);
            // Returns true whenever ExecuteNonQuery returns, whatever number of rows it affected.
            return true;
        }
        /// <summary>
        /// 删除文件
        /// </summary>
        public static void Delete()
        {
            // Does nothing when the file is already gone.
            if (File.Exists(FILEPATH))
            {
                File.Delete(FILEPATH);
            }
        }
    }
}
