/*
 * Writes lists of entities into SQLite tables: the public InsertBatch can first empty the target
 * table, then the private overload maps the entity type to a table and columns through
 * DescriptionAttribute, builds one replace statement, and sends each entity's parameters through
 * db1.Batch_ExecuteNonQuery in pages of 100. ExecNonQueryOneValueBatch passes its statement and id
 * list straight to db1.
 */
using System.Collections.Generic;
using RenbeZo.Global;
using System;
using CommonHelper;
using RenbeZo.Dao.Helper;
using System.Reflection;
using System.Data.SQLite;
using System.Linq;
using System.ComponentModel;

namespace RenbeZo.Dao
{
    public class InsertBatchDao
    {
        private SQLiteDBHelper db1 = null;

        public InsertBatchDao()
        {
            // If reading SQLiteDBHelper.Instance throws, the exception is caught and db1 stays
            // null.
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
        /// 
        /// </summary>
        /// <param name="otherDb">其他数据库实例-此参数不用传-主要是为了兼容多数据库情形</param>
        public InsertBatchDao(SQLiteDBHelper otherDb = null)
            : this()
        {
            // Runs the parameterless constructor first, then sets db1 to otherDb, so the value
            // passed here, even null, is what every method uses.
            this.db1 = otherDb;
        }

        private void InsertBatch<TEntity>(List<TEntity> lists)
        {
            bool bl = SqlCommonHelper.IsListNullOrEmpty<TEntity>(lists);
            if (bl)
            {
                throw new ArgumentException("给定列表为空，参数错误！！！");
            }
            int start = 0;
            int end = 0;
            // Number of 100-item pages, rounded up: 250 items give 250/100 = 2 plus 1 for the
            // remainder, so 3 pages; exactly 200 give 2.
            end = lists.Count / 100;
            int appendend = lists.Count % 100 == 0 ? 0 : 1;
            end += appendend;
            
            #region   拼接插入的表-字段名称

            string tableName = "";
            //获取表名
            tableName = SqlCommonHelper.GetTableName<DescriptionAttribute>(typeof(TEntity));
            
            //通过反射获取类的属性（反射属性包含有描述）
            PropertyInfo[] insertFields = SqlCommonHelper.GetPropertyInfos<DescriptionAttribute>(typeof(TEntity)).ToArray();
            List<string> listDbFields = new List<string>();
            DescriptionAttribute attr;
            //获取表字段
            foreach (var item in insertFields)
            {
                // Every property in insertFields already carries the attribute, so this adds one
                // column per property in the same order.
                attr = SqlCommonHelper.GetSpecialAttribute<DescriptionAttribute>(item);
                if (attr != null)
                {
                    listDbFields.Add(attr.Description);
                }
            }
            #endregion
            #region  组装100个一批的待执行的sql
            string execSql = "";
            execSql = SqlCommonHelper.GetExecSqlFromFields(tableName, listDbFields);
            #endregion
            #region  拼接带有参数的一组100条待执行的的sql数据
            List<SQLiteParameter[]> execSqlArrsWithValue = null;
            List<TEntity> list100Records = new List<TEntity>();
            #endregion
            #region  整体执行逻辑部分
            int i, j;
            SQLiteParameter[] arrParams;
            for (i = start; i < end; i++)
            {
                list100Records = SqlCommonHelper.Fetch100Records<TEntity>(i, lists);
                execSqlArrsWithValue = SqlCommonHelper.GetSqlFromBatch<TEntity>(tableName, listDbFields, insertFields, list100Records);
                for (j = 0; j < execSqlArrsWithValue.Count; j++)
                {
                    arrParams = execSqlArrsWithValue[j];
                    // The first statement of the whole run passes true as the third argument and
                    // every later one passes false; Batch_ExecuteNonQuery decides what that flag
                    // does.
                    if (i == 0 && j == 0)
                    {
                        db1.Batch_ExecuteNonQuery(execSql, arrParams, true, false);
                    }
                    else
                    {
                        db1.Batch_ExecuteNonQuery(execSql, arrParams, false, false);
                    }
                    // After the last entity of the last page, "select 1;" is sent with no
                    // parameters and the remaining flags true; execSql changes only at this final
                    // step.
                    if ((i == end - 1 && j == execSqlArrsWithValue.Count - 1))
                    {
                        execSql = "select 1;";
                        arrParams = null;
                        db1.Batch_ExecuteNonQuery(execSql, arrParams, false, true, true);
                    }
                }
                execSqlArrsWithValue.Clear();
            }
            #endregion
        }
        public void InsertBatch<TEntity>(List<TEntity> lists, bool isDelData = false)
        {
            //检测是否清除数据表的数据
            string tableName = "";
            // With isDelData, every row of the target table is deleted before inserting, and an
            // empty table name throws before any SQL runs.
            if (isDelData)
            {
                //获取表名
                tableName = SqlCommonHelper.GetTableName<DescriptionAttribute>(typeof(TEntity));

                if (string.IsNullOrEmpty(tableName))
                {
                    throw new ArgumentException("探测到的表名称为空，参数错误！！！");
                }

                string delSql = "delete from {0} where 1=1;";
                delSql = string.Format(delSql,tableName);
                try
                {
                    db1.ExecuteNonQuery(delSql, null);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            try
            {
                //排课结果保存到数据库
                if (lists == null || lists.Count == 0)
                {
                    // A null or empty list returns here without error after any requested delete
                    // has already run, so isDelData with an empty list just empties the table.
                    return;
                }
                InsertBatch<TEntity>(lists);
            }
            catch (Exception ex)
            {
                // Insert failures are logged with the table name, which stays empty unless
                // isDelData was set, then rethrown to the caller.
                Log.SaveAs(GetType(), "##149 批量插入数据失败##" + tableName, ex);

                throw ex;
            }
        }

        public void ExecNonQueryOneValueBatch(string exeSql, List<string> listIds, SQLiteParameter[] paramArr = null)
        {
            db1.BatchExecuteOneValueSql(exeSql, listIds, paramArr);
        }
    }
}
