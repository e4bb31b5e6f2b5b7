/*
 * Wraps one SQLite database file for the application. A shared instance holds a long-lived open
 * connection, which the query, scalar, record and batch-transaction methods use; ExecuteNonQuery
 * and the list insert instead open a short-lived connection of their own on each call. Writes and
 * most reads serialize on one static lock object that every instance shares, but ExecuteReader and
 * ExecuteDataTable do not take it. Query results become new objects by matching column names to
 * property names through reflection, and inserts build their SQL from DescriptionAttribute names
 * on the class and its properties. The batch methods keep a transaction and a command in
 * properties between calls, so callers start a batch with isBeginTran and end it with
 * isCommitTran. Two nested SQLiteFunction classes declare scalar functions by name for SQL to
 * call.
 */
using System;
using CommonHelper;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using RenbeZo.Models;

namespace RenbeZo.Global
{
    /// <summary>
    /// Callers can use the shared Instance or construct their own. Each instance has its own
    /// connection, but all of them share the static lock, so work on separate instances is still
    /// serialized by the locked methods.
    /// </summary>
    public class SQLiteDBHelper : IDisposable
    {
        #region 单例模式
        /// <summary>
        /// Stays null until Instance or GetInstance first runs, and is set back to null when the
        /// shared instance is disposed.
        /// </summary>
        private static SQLiteDBHelper mInstance = null;

        public static SQLiteDBHelper Instance
        {
            get
            {
                if (mInstance == null)
                {
                    // The default database sits in a SQLiteDB folder under the application's base
                    // directory.
                    mInstance = new SQLiteDBHelper(System.AppDomain.CurrentDomain.BaseDirectory + "SQLiteDB\\YNEdut8.db");
                }
                return mInstance;
            }
        }
        /// <summary>
        /// The path is used only when no shared instance exists yet. Once one does, any path passed
        /// later is ignored and the existing instance is returned.
        /// </summary>
        public static SQLiteDBHelper GetInstance(string dbPath)
        {
            if (mInstance == null)
            {
                mInstance = new SQLiteDBHelper(dbPath);
            }
            return mInstance;
        }
        #endregion
        /// <summary>
        /// Opened in the constructor and kept open. ExecuteReader, ExecuteDataTable, ExecuteScalar,
        /// SelectList, SelectRecord and the batch methods all run on it.
        /// </summary>
        private SQLiteConnection connection;
        //数据库连接字符串
        private string connectionString = string.Empty;
        /// <summary>
        /// Holds a string set by the first constructor and serves as the Monitor target for every
        /// locked method, so the lock spans the whole process rather than one instance.
        /// </summary>
        private static object lockObject;
        //定义一个唯一性的对象
        private readonly object _lock = new object();
        #region "构造函数"
        public SQLiteDBHelper(string dbPath)
        {
            // A missing file is rejected here rather than letting SQLite create an empty database
            // at that path.
            // The native library takes the path as it is, so its separators follow the platform.
            dbPath = dbPath.Replace('\\', Path.DirectorySeparatorChar);
            bool bFile = File.Exists(dbPath);
            // The shared static lock object is created once, by the first instance built, and
            // every later instance shares it.
            Interlocked.CompareExchange(ref lockObject, Guid.NewGuid().ToString(), null);
            // A new install ships only the schema script beside it: the database is made from it.
            string script = Path.Combine(Path.GetDirectoryName(dbPath), "YNEdut8.sql");
            // The script runs only when the database file is absent and a YNEdut8.sql file sits in
            // the same folder. The whole file text runs as one command, and opening the connection
            // creates the database file.
            if (!bFile && File.Exists(script))
            {
                using (SQLiteConnection create = new SQLiteConnection("Data Source=" + dbPath))
                using (SQLiteCommand command = new SQLiteCommand(File.ReadAllText(script), create))
                {
                    create.Open();
                    command.ExecuteNonQuery();
                }
                // The new file now counts as present, so the check below passes.
                bFile = true;
            }
            if (!bFile)
            {
                // Reached when neither the database nor the schema script is there; the message
                // carries the path.
                throw new ArgumentNullException("数据库文件'" + dbPath + "'不存在，参数错误！！");
            }
            connectionString = "Data Source=" + dbPath;
            try
            {
                // The connection opened here stays open until CloseConnection, GetSchema or
                // Dispose closes it.
                connection = new SQLiteConnection(connectionString);
                OpenConnection();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region "公共方法"
        /// <summary>
        /// 打开连接
        /// </summary>
        public void OpenConnection()
        {
            // Call this after GetSchema or CloseConnection, before using any method that relies on
            // the shared connection.
            connection.Open();
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void CloseConnection()
        {
            connection.Close();
        }

        /// <summary>
        /// 获取数据库中的表信息，并关闭连接
        /// </summary>
        /// <returns></returns>
        public DataTable GetSchema()
        {
            // Closing here means every later call on the shared connection fails until
            // OpenConnection runs again.
            DataTable schema = connection.GetSchema("TABLES");
            connection.Close();
            return schema;
        }

        /// <summary>
        /// 对SQLite数据库执行增删改操作，返回受影响的行数。
        /// </summary>
        /// <param name="sql">要执行的增删改的SQL语句</param>
        /// <param name="parameters">执行增删改语句所需要的参数，参数必须以它们在SQL语句中的顺序为准</param>
        /// <returns></returns>
        public int ExecuteNonQuery(string sql, SQLiteParameter[] parameters = null)
        {
            try
            {
                Monitor.Enter(lockObject);

                int affectedRows = 0;

                // A fresh connection is opened on each call, so this works even while the shared
                // connection is closed. The statement runs in its own transaction and is committed
                // only if it succeeds.
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = sql;
                            if (parameters != null)
                            {
                                // Parameters are added in array order.
                                command.Parameters.AddRange(parameters);
                            }
                            affectedRows = command.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                    connection.Close();
                }
                return affectedRows;
            }
            catch
            {
                // Any failure yields 0, the same as a statement that touched no rows, and the
                // exception is neither logged nor passed on.
                return 0;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// 对SQLite数据库执行查询语句，返回SQLiteDataReader对象
        /// </summary>
        /// <param name="sql">要执行的查询语句</param>
        /// <param name="parameters">执行SQL查询语句所需要的参数，参数必须以它们在SQL语句中的顺序为准</param>
        /// <returns></returns>
        public SQLiteDataReader ExecuteReader(string sql, SQLiteParameter[] parameters = null)
        {
            // This takes no lock. Disposing the reader leaves the shared connection open.
            SQLiteCommand command = new SQLiteCommand(sql, connection);
            if (parameters != null)
            {
                command.Parameters.AddRange(parameters);
            }
            // The caller owns the returned reader and must dispose it; the command is not disposed
            // here.
            return command.ExecuteReader();
        }

        /// <summary>
        /// 执行一个查询语句，返回一个包含查询结果的DataTable
        /// </summary>
        /// <param name="sql">要执行的查询语句</param>
        /// <param name="parameters">执行SQL查询语句所需要的参数，参数必须以它们在SQL语句中的顺序为准</param>
        /// <returns></returns>
        public DataTable ExecuteDataTable(string sql, SQLiteParameter[] parameters = null)
        {
            try
            {
                // Runs on the shared connection without taking the lock.
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    SQLiteDataAdapter sda = new SQLiteDataAdapter(command);
                    DataTable data = new DataTable();
                    // Fill reads every row into memory, so the table stays usable after the
                    // command is disposed.
                    sda.Fill(data);

                    sda.Dispose();
                    return data;
                }
            }
            catch (Exception ex)
            {
                // On error the message is logged and null is returned, so callers must check for
                // null.
                Log.SaveAs(this.GetType(), "DB操作出现异常，行225！异常信息：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 对SQLite数据库执行查询，返回结果的第一行第一列。
        /// </summary>
        /// <param name="sql">要执行的SQL语句</param>
        /// <param name="parameters">执行语句所需要的参数，参数必须以它们在SQL语句中的顺序为准</param>
        /// <returns></returns>
        public object ExecuteScalar(string sql, SQLiteParameter[] parameters = null)
        {
            try
            {
                // Exceptions are not caught here; they reach the caller after the lock is
                // released.
                Monitor.Enter(lockObject);
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    // Gives the first column of the first row, or null when the query returns no
                    // row.
                    var ret = command.ExecuteScalar();
                    command.Parameters.Clear();
                    return ret;
                }
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }
        /// <summary>
        /// 查询数据库，并封装返回List列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public List<T> SelectList<T>(string sql, SQLiteParameter[] parameters = null) where T : new()
        {
            // A failure leaves this empty list in place, so an empty result can mean either no
            // rows or an error that was logged.
            List<T> list = new List<T>();
            try
            {
                Monitor.Enter(lockObject);
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    SQLiteDataAdapter adp = new SQLiteDataAdapter(command);
                    System.Data.DataTable dt = new DataTable();
                    adp.Fill(dt);
                    // Mapping happens while the lock is still held, before the table is released.
                    list = TableToEntity<T>(dt);

                    dt.Clear();
                    dt.Dispose();
                    dt = null;
                    adp.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log.SaveAs(this.GetType(), "SelectList<T>方法异常" + ex.Message);
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
            return list;
        }
        /// <summary>
        /// 查询数据库，并封装返回List列表
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public List<T> SelectTableList<T>(string sql, SQLiteParameter[] parameters = null) where T : new()
        {
            System.Data.DataTable dt = new System.Data.DataTable();
            // The table created above is replaced at once by the query result. A failed query
            // gives null, which TableToEntity turns into an empty list, and the null check below
            // then skips cleanup.
            dt = ExecuteDataTable(sql, parameters);
            var list = TableToEntity<T>(dt);
            if (dt != null)
            {
                dt.Clear();
                dt.Dispose();
            }
            return list;
        }

        /// <summary>
        /// 通过ModelSetter 执行SQL 返回数据集
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public List<T> SelectModelSetter<T>(string sql, SQLiteParameter[] parameters = null) where T : class, new()
        {
            try
            {
                DataTable dt = new System.Data.DataTable();
                dt = ExecuteDataTable(sql, parameters);
                List<T> list = new List<T>();
                // Mapping rows to objects is left to ModelSetter.GetLists.
                list = ModelSetter.GetLists<T>(dt);

                dt.Clear();
                dt.Dispose();
                return list;
            }
            catch (Exception ex)
            {
                // Any exception in the query or the mapping is logged here and null is returned.
                Log.SaveAs(this.GetType(), "DB操作出现异常，行372！异常信息：" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 查询数据库，并封装返回单行记录
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public T SelectRecord<T>(string sql, SQLiteParameter[] parameters = null)
        {
            try
            {
                Monitor.Enter(lockObject);
                // T has no new() constraint, so a reference type needs a public parameterless
                // constructor at run time. When the query returns no rows, this blank instance is
                // what comes back.
                T t1 = Activator.CreateInstance<T>();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                {
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }

                    // The reader is closed here and the shared connection stays open.
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // Each row replaces the previous result, so the last row wins: a query
                        // returning three rows gives the third row's values.
                        while (reader.Read())
                        {
                            t1 = ToEntity<T>(reader);
                        }
                    }
                }
                return t1;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Transaction started by a batch call with isBeginTran and kept until a commit or a
        /// failure clears it. Both Batch_ExecuteNonQuery overloads share it.
        /// </summary>
        internal DbTransaction M_TranBatch { get; set; }
        /// <summary>
        /// Command bound to the shared connection, reused by batch calls between begin and commit.
        /// </summary>
        internal SQLiteCommand M_TranCommand { get; set; }

        /// <summary>
        /// 批量请求
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="parameters"></param>
        /// <param name="isBeginTran"></param>
        /// <param name="isCommitTran"></param>
        /// <returns></returns>
        public int Batch_ExecuteNonQuery(string sql, SQLiteParameter[] parameters, bool isBeginTran = false, bool isCommitTran = false)
        {
            try
            {
                Monitor.Enter(lockObject);
                int shadow = 0;
                // Expected call order: the first call passes isBeginTran true, further calls pass
                // both flags false, and the last call passes isCommitTran true. A single call may
                // pass both to run one statement in its own transaction, and a call with empty sql
                // and isCommitTran true only commits.
                if (isBeginTran)
                {
                    M_TranBatch = connection.BeginTransaction();
                    //创建事务后添加语句
                    M_TranCommand = new SQLiteCommand(connection);
                }
                try
                {
                    if (!string.IsNullOrEmpty(sql))
                    {
                        // Only the first non-empty sql after a begin sets the text. Later calls
                        // rerun that same statement with new parameters, so this overload suits
                        // repeated statements of one shape.
                        if (string.IsNullOrEmpty(M_TranCommand.CommandText))
                        {
                            M_TranCommand.CommandText = sql;
                        }
                        if (parameters != null)
                        {
                            M_TranCommand.Parameters.AddRange(parameters);
                        }
                        shadow = M_TranCommand.ExecuteNonQuery();

                        // Parameters are cleared after each run so that the next call's set does
                        // not add to this one.
                        M_TranCommand.Parameters.Clear();
                    }
                }
                catch (System.Exception ex)
                {
                    // A failed statement rolls back the whole batch and clears both properties
                    // before the exception is rethrown, so a new batch must start with
                    // isBeginTran.
                    Log.SaveAs(this.GetType(), "#事务异常# sql=" + M_TranCommand.CommandText);
                    M_TranBatch.Rollback();
                    M_TranBatch.Dispose();
                    M_TranBatch = null;
                    M_TranCommand.Dispose();
                    M_TranCommand = null;
                    throw ex;
                }
                // Committing disposes and clears the transaction and the command, even when the
                // commit fails and is rolled back.
                if (isCommitTran)
                {
                    try
                    {
                        M_TranBatch.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        M_TranBatch.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        //释放数据
                        M_TranBatch.Dispose();
                        M_TranBatch = null;
                        M_TranCommand.Dispose();
                        M_TranCommand = null;
                    }
                }
                return shadow;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Follows the same begin, run and commit order as the overload above. With
        /// isAlwaysChangeSql true, each call replaces the command text, so one transaction can run
        /// different statements; with false, the command keeps the text it already has.
        /// </summary>
        public int Batch_ExecuteNonQuery(string sql, SQLiteParameter[] parameters, bool isBeginTran = false, bool isCommitTran = false, bool isAlwaysChangeSql = false)
        {
            try
            {
                Monitor.Enter(lockObject);
                int shadow = 0;
                if (isBeginTran)
                {
                    M_TranBatch = connection.BeginTransaction();
                    M_TranCommand = new SQLiteCommand(connection);
                }
                try
                {
                    if (!string.IsNullOrEmpty(sql))
                    {
                        if (isAlwaysChangeSql)
                        {
                            M_TranCommand.CommandText = sql;
                        }
                        if (parameters != null)
                        {
                            M_TranCommand.Parameters.AddRange(parameters);
                        }
                        shadow = M_TranCommand.ExecuteNonQuery();
                        M_TranCommand.Parameters.Clear();
                    }
                }
                catch (System.Exception ex)
                {
                    // Unlike the overload above, nothing is logged before the rollback.
                    M_TranBatch.Rollback();
                    M_TranBatch.Dispose();
                    M_TranBatch = null;
                    M_TranCommand.Dispose();
                    M_TranCommand = null;
                    throw ex;
                }
                if (isCommitTran)
                {
                    try
                    {
                        M_TranBatch.Commit();
                    }
                    catch (System.Exception ex)
                    {
                        M_TranBatch.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        //释放数据
                        M_TranBatch.Dispose();
                        M_TranBatch = null;
                        M_TranCommand.Dispose();
                        M_TranCommand = null;
                    }
                }
                return shadow;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }
        /// <summary>
        /// 执行各种sql 
        /// </summary>
        /// <param name="exeSql"></param>
        /// <param name="listIds"></param>
        /// <param name="paramArr"></param>
        /// <returns></returns>
        public bool BatchExecuteOneValueSql(string exeSql, List<string> listIds, SQLiteParameter[] paramArr = null)
        {
            try
            {
                Monitor.Enter(lockObject);

                bool success = false;

                int count = listIds.Count;
                string currSql = "";
                DbTransaction tran = null;
                try
                {
                    tran = connection.BeginTransaction();
                    SQLiteCommand command = new SQLiteCommand(connection);
                    // An empty list commits an empty transaction and still returns true.
                    foreach (var item in listIds)
                    {
                        // Each id fills {0} in the template: "delete from t where id='{0}'" with
                        // ids a and b runs two deletes in one transaction.
                        currSql = string.Format(exeSql, item);
                        command.CommandText = currSql;
                        command.ExecuteNonQuery();
                    }
                    tran.Commit();
                    success = true;
                }
                catch (Exception)
                {
                    // A failing statement rolls back every earlier one in this call, and the
                    // method returns false without logging.
                    tran.Rollback();
                }
                return success;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// 批量执行各sql方法
        /// </summary>
        /// <param name="listExeSql"></param>
        /// <returns></returns>
        public bool BatchExcuteSql(List<string> listExeSql)
        {

            bool success = false;
            // A null or empty list returns false before the lock or any transaction is taken.
            if (listExeSql == null || listExeSql.Count == 0)
            {
                return success;
            }

            try
            {
                Monitor.Enter(lockObject);
                DbTransaction tran = null;
                try
                {
                    tran = connection.BeginTransaction();
                    SQLiteCommand command = new SQLiteCommand(connection);
                    // Statements run in list order, and they all commit together or none do.
                    foreach (var item in listExeSql)
                    {
                        command.CommandText = item;
                        command.ExecuteNonQuery();
                    }
                    tran.Commit();
                    success = true;
                }
                catch (Exception)
                {
                    tran.Rollback();
                }
                return success;
            }
            finally
            {
                //确保已经释放了锁
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// 插入一条记录
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int Insert(object obj)
        {
            // Example: a class marked [Description("student")] whose properties carry
            // [Description("name")] and [Description("age")] gives "insert into student(name,age)
            // values(@name,@age)".
            string sql = "insert into {0}({1}) values({2})";
            string strField = string.Empty;
            string strValue = string.Empty;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            // The class's DescriptionAttribute supplies the table name.
            string tableName = (obj.GetType().GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute).Description;

            foreach (var p in obj.GetType().GetProperties())
            {
                // Properties without a DescriptionAttribute are left out of the insert.
                if (p.GetCustomAttributes(typeof(DescriptionAttribute), false).Count() == 0)
                {
                    continue;
                }
                string p_name = (p.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .FirstOrDefault() as DescriptionAttribute).Description;
                if (string.IsNullOrEmpty(strField))
                {
                    strField = p_name;
                    strValue = "@" + p_name;
                }
                else
                {
                    strField += "," + p_name;
                    strValue += ",@" + p_name;
                }

                // Each parameter is named after its column and takes the property's current value.
                parameters.Add(new SQLiteParameter("@" + p_name, p.GetValue(obj, null)));
            }
            sql = string.Format(sql, tableName, strField, strValue);
            // Runs through ExecuteNonQuery, so a failure comes back as 0 rather than as an
            // exception.
            return ExecuteNonQuery(sql, parameters.ToArray());
        }

        public int InsertList<T>(List<T> list)
        {
            // The chunk count is the list size divided by 1000, rounded up: 2500 items give 2 plus
            // 1, so 3 chunks.
            int count = list.Count % 1000 == 0 ? (list.Count / 1000) : (list.Count / 1000 + 1);
            int saveCount = 0;
            for (int j = 0; j < count; j++)
            {
                // Chunk j holds the items whose IndexOf position lies from 1000*j up to but not
                // including 1000*(j+1); for 2500 items the third chunk covers positions 2000 to
                // 2499.
                var listMore = list.Where(n => list.IndexOf(n) < 1000 * (j + 1) && list.IndexOf(n) >= 1000 * j);
                // Each chunk goes to the List overload of Insert, so each chunk commits in its own
                // transaction, and the rows written are summed.
                saveCount += Insert(listMore.ToList());
            }
            return saveCount;
        }

        public int Insert<T>(List<T> list)
        {
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            int savedRows = 0;
            // Uses its own connection and one transaction for the whole list, apart from the
            // shared connection and without the lock.
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (T item in list)
                    {
                        parameters.Clear();
                        //拼接sql语句
                        string sql = "insert into {0}({1}) values({2})";
                        string strField = string.Empty;
                        string strValue = string.Empty;
                        // The table and column names are read from each item's runtime type, and
                        // the class's first DescriptionAttribute is required.
                        string tableName = (item.GetType().GetCustomAttributes(typeof(DescriptionAttribute), false)[0] as DescriptionAttribute).Description;
                        foreach (var p in item.GetType().GetProperties())
                        {
                            if (p.GetCustomAttributes(typeof(DescriptionAttribute), false).Count() == 0)
                            {
                                continue;
                            }
                            string p_name = (p.GetCustomAttributes(typeof(DescriptionAttribute), false)
                            [0] as DescriptionAttribute).Description;
                            if (string.IsNullOrEmpty(strField))
                            {
                                strField = p_name;
                                strValue = "@" + p_name;
                            }
                            else
                            {
                                strField += "," + p_name;
                                strValue += ",@" + p_name;
                            }
                            // Parameters are rebuilt for each item after the list was cleared
                            // above.
                            parameters.Add(new SQLiteParameter("@" + p_name, p.GetValue(item, null)));
                        }
                        sql = string.Format(sql, tableName, strField, strValue);

                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            command.CommandText = sql;
                            if (parameters != null)
                            {
                                command.Parameters.AddRange(parameters.ToArray());
                            }
                            savedRows += command.ExecuteNonQuery();
                        }
                    }
                    // Commit runs only after every item is inserted. If an exception occurs, the
                    // transaction is disposed without a commit, which rolls back the whole list.
                    transaction.Commit();
                }
                // The return value is the number of rows written.
                return savedRows;
            }
        }

        /// <summary>
		/// 现有的SqliteHelper
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="reader"></param>
		/// <returns></returns>
		public T ToEntity<T>(IDataReader reader)
        {
            // Each property is matched to a column of the same name, compared case-sensitively.
            // Unmatched properties and DBNull values keep their defaults.
            T t = Activator.CreateInstance<T>();
            foreach (PropertyInfo p in t.GetType().GetProperties())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (reader.GetName(i).Equals(p.Name) && reader[p.Name] != DBNull.Value)
                    {

                        // bool goes through Convert.ToBoolean, so an integer column holding 1 or 0
                        // maps to true or false.
                        if (p.PropertyType == typeof(bool))
                        {
                            p.SetValue(t, Convert.ToBoolean(reader[p.Name]), null);
                        }
                        else
                            if (p.PropertyType.BaseType == typeof(System.Enum))
                        {
                            // Enum values are parsed from the column's text, which can be the
                            // member name or its number.
                            p.SetValue(t, Convert.ChangeType(System.Enum.Parse(p.PropertyType, reader[p.Name].ToString()), p.PropertyType), null);
                        }
                        else
                        {
                            // Every other type goes through Convert.ChangeType to the property's
                            // exact type.
                            p.SetValue(t, Convert.ChangeType(reader[p.Name], p.PropertyType), null);
                        }
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 利用反射和泛型，将数据表转换为实体类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public List<T> TableToEntity<T>(DataTable dt) where T : new()
        {
            List<T> list = new List<T>();
            // A null table, which ExecuteDataTable returns on error, or an empty one gives an
            // empty list.
            if (dt == null || dt.Rows.Count == 0)
            {
                return list;
            }
            System.Reflection.PropertyInfo[] propertyInfo = typeof(T).GetProperties();
            if (propertyInfo == null)
            {
                return list;
            }
            foreach (DataRow row in dt.Rows)
            {
                T _t = new T();
                foreach (PropertyInfo p in propertyInfo)
                {
                    string dtColName = p.Name;
                    // Properties with no column of the same name keep their defaults.
                    if (!dt.Columns.Contains(dtColName))
                    {
                        continue;
                    }
                    // bool.TryParse accepts only "true" or "false" text in any letter case. A
                    // column holding 1 therefore gives false, and so does DBNull, whose text is
                    // empty.
                    if (p.PropertyType == typeof(System.Boolean))
                    {
                        bool b = false;
                        if (row[dtColName] != null)
                        {
                            bool.TryParse(row[dtColName].ToString(), out b);
                        }
                        p.SetValue(_t, b, null);
                    }
                    else if (p.PropertyType.BaseType == typeof(System.Enum))
                    {
                        // Empty or DBNull text leaves the enum at its default, and a value
                        // Enum.Parse rejects is thrown to the caller.
                        if (row[dtColName] != null && !string.IsNullOrEmpty(row[dtColName].ToString()))
                        {
                            try
                            {
                                p.SetValue(_t, Convert.ChangeType(System.Enum.Parse(p.PropertyType, row[dtColName].ToString()), p.PropertyType), null);
                            }
                            catch (System.Exception)
                            {
                                throw;
                            }
                        }
                    }
                    else
                    {
                        object value = row[dtColName];
                        if (!Convert.IsDBNull(value))
                        {
                            try
                            {
                                // Nullable properties convert to their underlying type: an int?
                                // property given a long 5 receives 5. A conversion that fails is
                                // ignored and the property keeps its default.
                                p.SetValue(_t, Convert.ChangeType(value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                }
                list.Add(_t);
            }
            return list;
        }

        #endregion

        #region IDisposable 成员

        /// <summary>
        /// 关闭数据库 释放资源
        /// </summary>
        void IDisposable.Dispose()
        {
            // This closes this instance's connection. If it is the shared instance, that is cleared
            // too, so the next Instance access opens a new connection.
            CloseConnection();
            // Dispose is an explicit interface member, so it runs only through IDisposable, for
            // example at the end of a using block.
            if (mInstance == this)
            {
                mInstance = null;
            }
        }

        #endregion


        /// <summary>
        /// 比较两个多字段值 是否存在交集  例如 课程教室 "通信楼207","信息楼208"
        /// </summary>
        [SQLiteFunction(Name = "CompareMultiVal", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class CompareMultiVal : SQLiteFunction
        {
            /// <summary>
            /// 比较两个以特殊字符为分割的多值字段值  进行字符串重复值计数 默认-生物,-
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            public override object Invoke(object[] args)
            {
                //当相等的个数大于0 时 表示 有交集  返回1  否则返回0 
                int returnVal = 0;
                try
                {
                    // The arguments are the first list, the second list and the separator, all
                    // read as text.
                    var linkedStr = args[0].ToString();
                    var comparer = args[1].ToString();
                    var split = args[2].ToString();
                    // Empty pieces are dropped, so doubled separators add nothing to the
                    // comparison.
                    string[] strLinkedArr = linkedStr.Split(new string[] { split }, System.StringSplitOptions.RemoveEmptyEntries);
                    string[] strComparerArr = comparer.Split(new string[] { split }, System.StringSplitOptions.RemoveEmptyEntries);
                    // Counts the pieces of the first list that also appear in the second: "A,B"
                    // against "B,C" with "," finds B once, so the result is 1.
                    var existsCount =
                        strLinkedArr.Cast<string>().Where(strItem => strComparerArr.Contains(strItem)).Count();
                    if (existsCount > 0)
                    {
                        returnVal = 1;
                    }
                }
                catch (System.Exception)
                {
                }
                // Any exception during the comparison yields 0, the same result as no overlap.
                return returnVal;
            }
        }
        #region GetInvalidCourseWeek 方法，获取课程表中存在的无效的周次
        /// <summary>
        /// 根据节次的起止时间 获取在课程表中的第几周
        /// </summary>
        [SQLiteFunction(Name = "GetInvalidCourseWeek", Arguments = 6, FuncType = FunctionType.Scalar)]
        public class GetInvalidCourseWeek : SQLiteFunction
        {
            /// <summary>
            /// 封装当前周次
            /// </summary>
            private class WeekTimeObject
            {
                /// <summary>
                /// Week number, counting from 1.
                /// </summary>
                public int CurrentWeek { get; set; }
                /// <summary>
                /// First day of this week, used with CurrentweekEnd to measure the final week's
                /// length.
                /// </summary>
                public DateTime CurrentweekBegin { get; set; }
                public DateTime CurrentweekEnd { get; set; }
            }
            /// <summary>
            /// 定位周次
            /// </summary>
            /// <param name="termId"></param>
            /// <param name="thisLoopDays">课程表之前传入的可用天数</param>
            /// <param name="subsectionBegin">节次开始</param>
            /// <param name="subsectionEnd">节次结束</param>
            /// <param name="scheduleWeek">课程节次中记录的课程周次</param>
            /// <param name="scheduleDay">课程节次中记录的课程天数</param>
            /// <returns></returns>
            private int LocateWeekIndexInTerm(string termId, int thisLoopDays, DateTime subsectionBegin, DateTime subsectionEnd, int scheduleWeek, int scheduleDay)
            {
                // thisLoopDays is the week length in days. A value of zero makes the division
                // below throw DivideByZeroException, which Invoke passes on.
                int modWeekCount = thisLoopDays;
                DateTime currentweekBegin = subsectionBegin;
                DateTime currentweekEnd = subsectionEnd;
                int _week = -1;

                //计算每页总周数 
                int weekCount = (subsectionEnd - subsectionBegin).Days / modWeekCount;
                // The week count is the span's whole days divided by the week length, rounded up:
                // a 20-day span with 7-day weeks gives 2 remainder 6, so 3 weeks. A span shorter
                // than one day gives 0 weeks and a result of -1.
                if ((subsectionEnd - subsectionBegin).Days % modWeekCount > 0)
                {
                    weekCount += 1;
                }
                List<WeekTimeObject> list = new List<WeekTimeObject>();
                DateTime ctime = new DateTime();
                for (int i = 0; i < weekCount; i++)
                {
                    int currentWeek = i + 1;
                    WeekTimeObject weekTime = new WeekTimeObject();
                    weekTime.CurrentWeek = currentWeek;

                    //让每周的第一天 以本周一早日期为准
                    if (i == 0)
                    {
                        //首周  1
                        ctime = currentweekBegin;
                        weekTime.CurrentweekBegin = ctime;
                        // The first week runs to the following Sunday, since DayOfWeek counts
                        // Sunday as 0: a Wednesday start adds 7 - 3 = 4 days, and a Sunday start
                        // adds 7. When there is only one week, this branch runs instead of the
                        // last-week branch, so its end is not clipped to the span end.
                        ctime = ctime.AddDays(7 - (int)ctime.DayOfWeek);
                        weekTime.CurrentweekEnd = ctime;


                    }
                    else if (i == weekCount - 1)               //尾周  该期最后 期末
                    {
                        // The last week starts the day after the previous week's end and stops at
                        // the span end.
                        ctime = ctime.AddDays(1);
                        weekTime.CurrentweekBegin = ctime;

                        weekTime.CurrentweekEnd = currentweekEnd;

                        var days = (currentweekEnd - ctime).Days;
                    }
                    else
                    {
                        //中间周次  直接加一天
                        ctime = ctime.AddDays(1);
                        weekTime.CurrentweekBegin = ctime;
                        ctime = ctime.AddDays(modWeekCount - 1);
                        weekTime.CurrentweekEnd = ctime;
                    }
                    list.Add(weekTime);
                }
                if (list.Count == 0)
                {
                    return _week;
                }
                else
                {
                    // okWeeks holds every week number from 1 to weekCount, and currentWeekTime is
                    // the final week.
                    int[] okWeeks = list.Cast<WeekTimeObject>().
           Where(item => true).
            Select(item => item.CurrentWeek).ToArray();
                    WeekTimeObject currentWeekTime = list.Where(w => w.CurrentWeek == okWeeks.Max()).FirstOrDefault();

                    //当周次首尾都不在安排中 那么则
                    if (!okWeeks.Contains(scheduleWeek))
                    {
                        //标记的周次超出了范围
                        return _week;
                    }
                    else
                    {
                        // For the final week, a day number beyond its length is invalid: a final
                        // week of 6 days rejects scheduleDay 7 with -1.
                        if (scheduleWeek == currentWeekTime.CurrentWeek)
                        {
                            //课程表最大可用周次为7  当某条记录的 记录周次 为课程表中允许的最后一周  礼拜日 是本周的第八天 所以应该是最后一周到本周最后一天的时间差 加一个本周
                            if (scheduleDay > ((currentWeekTime.CurrentweekEnd - currentWeekTime.CurrentweekBegin).Days + 1))
                            {
                                return _week;
                            }
                        }
                    }
                }

                list.Clear();
                // 1 means the week and day fall inside the span; -1 from any earlier return means
                // they do not.
                _week = 1;
                return _week;
            }

            /// <summary>
            /// 注册为SQLite自定义函数后，由数据库调用
            /// </summary>
            /// <param name="args"></param>
            /// <returns></returns>
            public override object Invoke(object[] args)
            {
                int invalidWeek = -1;

                // The arguments are, in order: term id, week length in days, span start, span end,
                // scheduled week and scheduled day.
                string termId = args[0] as string;
                int recordLoopDays = Convert.ToInt32(args[1]);

                DateTime subsectionBegin = new DateTime();
                // Start and end are parsed from their text, and if either fails to parse the
                // function returns -1.
                if (!DateTime.TryParse(args[2].ToString(), out subsectionBegin))
                {
                    return invalidWeek;
                }

                DateTime subsectionEnd = new DateTime();
                if (!DateTime.TryParse(args[3].ToString(), out subsectionEnd))
                {
                    return invalidWeek;
                }

                // Week and day go through Convert.ToInt32, which throws on text that is not a
                // number.
                int scheduleWeek = Convert.ToInt32(args[4]);
                int scheduleDay = Convert.ToInt32(args[5]);

                try
                {
                    invalidWeek = LocateWeekIndexInTerm(termId, recordLoopDays, subsectionBegin, subsectionEnd, scheduleWeek,
                        scheduleDay);
                }
                catch (System.Exception ex)
                {
                    throw ex;
                }
                return invalidWeek;
            }
        }
        #endregion

    }
}
