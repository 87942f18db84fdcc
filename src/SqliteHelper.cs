/*
 * Wraps System.Data.SQLite for one database, whose connection string and file path are set on an
 * instance before any call. The read methods (GetData, GetReader, GetSingle) and the write methods
 * (the ExecuteSql overloads) open a connection from ConnectString, bind any supplied parameters,
 * run one command and close the connection. GetReader is an exception, because its returned reader
 * closes the connection. The transaction overload is another, because it runs on a connection the
 * caller opened through BeginSQLTrans. The ExecuteSql overloads first reset the file at
 * LocalDbPath to normal attributes, and a list of SqlLiteTranParm runs as one transaction.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace WhyAutoReg
{
    public class SqliteHelper
    {
        #region  SQLite接受参数
        /// <summary>
        /// Connection string every instance method uses to open a fresh connection; it starts
        /// empty, so it must be set before any query or command.
        /// </summary>
        public string ConnectString{
            set { _connectString = value; }
            get { return _connectString; }
        }
        /// <summary>
        /// Path of the database file whose attributes the write methods reset; nothing here derives
        /// it from ConnectString, so both must name the same file for the reset to reach the
        /// database being written.
        /// </summary>
        public string LocalDbPath {
            set { _localDbPath = value; }
            get { return _localDbPath; }
        }
        private string _connectString = string.Empty;
        private string _localDbPath = string.Empty;
		#endregion

        #region 关于SQLite函数        
        /// <summary>
		/// 测试本地SQLite数据库连接
		/// </summary>
		/// <param name="strConn"></param>
		/// <returns></returns>
        public static bool TestLite(string strConn)
        {
            // Static and independent of ConnectString, it tries the given string directly; a
            // connection that cannot be opened makes Open throw, so that case reaches callers as
            // an exception rather than as false.
            using (SQLiteConnection conn = new SQLiteConnection(strConn))
            {
                conn.Open();
                if (conn.State == ConnectionState.Open)
                {
                    return true;
                }
                else 
                {
                    return false;
                }
            }
        }
		
		#region  ExecuteNoQuery 执行SQlLite语句	
        public DataTable GetData(string strSql)
        {
            // Passes a null parameter array, which the two-argument overload treats as no
            // parameters.
            return GetData(strSql, null);
        }

        public DataTable GetData(string strSql, SQLiteParameter[] cmdParams)
        {
            // The using block closes the connection once the table is filled, so the returned
            // DataTable is detached and stays usable after return.
            using (SQLiteConnection connection = new SQLiteConnection(_connectString))
            {
                try
                {
                    // Parameters are added as given, so their names must match the placeholders in
                    // strSql.
                    SQLiteCommand cmd = new SQLiteCommand(strSql, connection);
                    if (cmdParams != null)
                    {
                        foreach (SQLiteParameter parameter in cmdParams)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }
                    connection.Open();
                    DataTable dt = new DataTable();
                    SQLiteDataAdapter da = new SQLiteDataAdapter(cmd);
                    da.Fill(dt);                   
                    return dt;
                }
                catch (System.Data.SQLite.SQLiteException ex)
                {
                    // Only SQLiteException is converted here; callers receive a plain Exception
                    // holding just its message, so a catch for SQLiteException above this method
                    // will not see these failures.
                    throw new Exception(ex.Message);
                }
            }
        }
        /// <summary>
        /// 执行查询语句，返回SQLiteDataReader（查看System.Data.SQLite类）
        /// </summary>
        /// <returns>SQLiteDataReader</returns>
        public SQLiteDataReader GetReader(string strSql)
        {
            // Passing null to the params array makes cmdParms null, which the check below treats
            // as no parameters.
            return GetReader(strSql, null);
        }
        /// <summary>
        /// 执行查询语句，返回SQLiteDataReader ，带参数
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public SQLiteDataReader GetReader(string strSql, params SQLiteParameter[] cmdParms)
        {
            // The connection is not in a using block because the returned reader still needs it
            // open after this method ends.
            SQLiteConnection connection = new SQLiteConnection(_connectString);
            try
            {
                SQLiteCommand cmd = new SQLiteCommand(strSql, connection);
                if (cmdParms != null)
                {
                    foreach (SQLiteParameter parameter in cmdParms)
                    {
                        cmd.Parameters.Add(parameter);
                    }
                }
                connection.Open();
                // CloseConnection ties the connection to the reader: closing or disposing the
                // returned reader closes the connection, so callers must do one of these, for
                // example with a using block.
                SQLiteDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return dr;
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                // When SQLite fails, no reader exists to close the connection, so it is closed
                // here before the error is rethrown as a plain Exception.
                connection.Close();
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// 执行查询语句，返回第一行第一列的值
        /// </summary>
        public Object GetSingle(string strSql)
        {
            return GetSingle(strSql, null);
        }

        public Object GetSingle(string strSql, SQLiteParameter[] cmdParams)
        {
            using (SQLiteConnection connection = new SQLiteConnection(_connectString))
            {
                try
                {
                    SQLiteCommand cmd = new SQLiteCommand(strSql, connection);
                    if (cmdParams != null)
                    {
                        foreach (SQLiteParameter parameter in cmdParams)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }
                    connection.Open();
                    // ExecuteScalar yields the first column of the first row, null when the query
                    // returns no rows, and DBNull.Value when that cell is NULL; callers must check
                    // both before casting.
                    return cmd.ExecuteScalar();
                }
                catch (System.Data.SQLite.SQLiteException ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        #region 查询SQL方法函数
        /// <summary>
        /// 查询SQL方法函数
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public DataTable GetData(SqlLiteTranParm sqlParam)
        {
            DataTable dt = null;
            // A null descriptor returns null rather than an empty table, so callers must
            // null-check the result.
            if (sqlParam == null)
            {
                return dt;
            }

            SQLiteConnection connection = null;
            try
            {
                connection = new SQLiteConnection(_connectString);
                // A newly created connection is closed, so this check always leads to Open.
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SQLiteCommand command = new SQLiteCommand();
                command.Connection = connection;
                command.CommandText = sqlParam.CommandText;
                if (sqlParam.SqlParam != null)
                {
                    foreach (SQLiteParameter parameter in sqlParam.SqlParam)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                SQLiteDataAdapter da = new SQLiteDataAdapter();
                da.SelectCommand = command;
                dt = new DataTable();
                da.Fill(dt);
            }
            catch (InvalidOperationException ex)
            {
                throw ex;
            }
            catch (SQLiteException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // This close runs on the normal path and after every rethrown exception, so no
                // connection from this call stays open.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }

            return dt;
        }

        /// <summary>
        /// 查询SQL方法函数
        /// </summary>
        /// <param name="sqlParam"></param>
        /// <returns></returns>
        public Object GetSingle(SqlLiteTranParm sqlParam)
        {
            object obj = null;
            // A null descriptor yields null, the same result as a query with no rows, so the two
            // cases cannot be told apart from the return value.
            if (sqlParam == null)
            {
                return obj;
            }

            SQLiteConnection connection = null;
            try
            {
                connection = new SQLiteConnection(_connectString);
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SQLiteCommand command = new SQLiteCommand();
                command.Connection = connection;
                command.CommandText = sqlParam.CommandText;
                if (sqlParam.SqlParam != null)
                {
                    foreach (SQLiteParameter parameter in sqlParam.SqlParam)
                    {
                        command.Parameters.Add(parameter);
                    }
                }

                // The scalar is read while the connection is still open; the finally block closes
                // it only afterwards.
                obj = command.ExecuteScalar();
            }
            catch (InvalidOperationException ex)
            {
                throw ex;
            }
            catch (SQLiteException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }

            return obj;
        }
        #endregion
        #endregion

        #region 执行命令函数
        public int ExecuteSql(string strSql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connectString))
            {
                try
                {
                    // The check compares for exactly Normal, so a file with only Archive set, or
                    // with ReadOnly and Archive, is reset too; a missing file is left alone.
                    if (File.Exists(LocalDbPath))
                    {
                        if (File.GetAttributes(LocalDbPath) != FileAttributes.Normal)
                        {
                            File.SetAttributes(LocalDbPath, FileAttributes.Normal);
                        }
                    }
                    SQLiteCommand cmd = new SQLiteCommand(strSql, conn);
                    conn.Open();
                    // Returns ExecuteNonQuery's count of rows changed by the statement.
                    return cmd.ExecuteNonQuery();
                }
                catch (System.Data.SQLite.SQLiteException E)
                {
                    throw new Exception(E.Message);
                }
            }
        }
        /// <summary>
        /// Works like the unparameterized overload, but binds cmdParams before running and clears
        /// them afterwards.
        /// </summary>
        public int ExecuteSql(string strSql, SQLiteParameter[] cmdParams)
        {
            using (SQLiteConnection conn = new SQLiteConnection(_connectString))
            {
                try
                {
                    if (File.Exists(LocalDbPath))
                    {
                        if (File.GetAttributes(LocalDbPath) != FileAttributes.Normal)
                        {
                            File.SetAttributes(LocalDbPath, FileAttributes.Normal);
                        }
                    }
                    SQLiteCommand cmd = new SQLiteCommand(strSql, conn);
                    if (cmdParams != null)
                    {
                        foreach (SQLiteParameter parameter in cmdParams)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }
                    conn.Open();
                    int rows = cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    return rows;
                }
                catch (System.Data.SQLite.SQLiteException E)
                {
                    throw new Exception(E.Message);
                }
            }
        }
        /// <summary>
        /// Opens a connection that this method does not close: it stays open inside the returned
        /// transaction, and the caller must Commit or Rollback and then close trans.Connection,
        /// usually after one or more calls to the transaction overload of ExecuteSql.
        /// </summary>
        public SQLiteTransaction BeginSQLTrans()
        {
            SQLiteConnection conn = new SQLiteConnection(_connectString);
            conn.Open();
            return conn.BeginTransaction();
        }
        public int ExecuteSql(string strSql, SQLiteParameter[] cmdParams, SQLiteTransaction trans)
        {
            int ret = 0;
            // Runs on the transaction's own connection, which must already be open; this method
            // neither opens, closes nor commits it, so the caller decides the outcome of the whole
            // batch.
            using (SQLiteCommand cmd = new SQLiteCommand(strSql, trans.Connection))
            {
                try
                {
                    if (File.Exists(LocalDbPath))
                    {
                        if (File.GetAttributes(LocalDbPath) != FileAttributes.Normal)
                        {
                            File.SetAttributes(LocalDbPath, FileAttributes.Normal);
                        }
                    }
                    if (cmdParams != null)
                    {
                        foreach (SQLiteParameter parameter in cmdParams)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }
                    if (trans != null)
                    {
                        cmd.Transaction = trans;
                    }
                    // The returned count covers this statement only; ret stays 0 if nothing was
                    // changed.
                    ret = cmd.ExecuteNonQuery();
                }
                catch (System.Data.SQLite.SQLiteException E)
                {
                    throw E;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            return ret;
        }

        #region 通用执行SQL的方法
        /// <summary>
        /// Runs every statement on one connection in one transaction: either all succeed and are
        /// committed, or the first failure rolls back the earlier ones and the exception
        /// propagates. The result is 1 on success and also for a null or empty list, so failure
        /// shows only as an exception, never in the return value.
        /// </summary>
        public int ExecuteSql(List<SqlLiteTranParm> lstSqliteParam)
        {

            if (lstSqliteParam == null || lstSqliteParam.Count <= 0)
            {
                return 1;
            }

            SQLiteConnection connection = null;
            SQLiteTransaction transaction = null;

            try
            {
                if (File.Exists(LocalDbPath))
                {
                    if (File.GetAttributes(LocalDbPath) != FileAttributes.Normal)
                    {
                        File.SetAttributes(LocalDbPath, FileAttributes.Normal);
                    }
                }

                connection = new SQLiteConnection(_connectString);
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                transaction = connection.BeginTransaction();

                // One command object is reused for every statement in the list, with its text,
                // transaction and parameters swapped for each item.
                SQLiteCommand command = new SQLiteCommand();
                try
                {
                    command.Connection = connection;
                    foreach (SqlLiteTranParm sqlParam in lstSqliteParam)
                    {
                        command.CommandText = sqlParam.CommandText;
                        command.Transaction = transaction;

                        if (sqlParam.SqlParam != null)
                        {
                            foreach (SQLiteParameter parameter in sqlParam.SqlParam)
                            {
                                command.Parameters.Add(parameter);
                            }
                        }

                        command.ExecuteNonQuery();
                        // Clearing is needed because the command is reused; without it, an earlier
                        // statement's parameters would still be bound for the next one. For
                        // example, with a list of an insert using @id and then an update using
                        // @name, the update runs with only @name.
                        command.Parameters.Clear();
                    }
                }
                finally
                {
                    if (command != null)
                    {
                        command.Dispose();
                    }
                }

                // Commit happens only after the loop finishes, so a throw from any ExecuteNonQuery
                // skips it and lands in a catch that rolls back.
                transaction.Commit();
            }
            catch (InvalidOperationException ex)
            {
                if (transaction != null && connection != null)
                {
                    // Undoes everything executed so far in this call before rethrowing; for
                    // example, if the third of five statements fails, the first two are rolled
                    // back.
                    transaction.Rollback();
                }
                throw ex;
            }
            catch (SQLiteException ex)
            {
                if (transaction != null && connection != null)
                {
                    transaction.Rollback();
                }
                throw ex;
            }
            catch (Exception ex)
            {
                if (transaction != null && connection != null)
                {
                    transaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                // Runs after commit and after rollback, so the connection is closed in both
                // outcomes.
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }

            return 1;
        }

        /// <summary>
        /// Runs one described statement without a transaction; it returns 1 on success and for null
        /// input, and the row count is discarded.
        /// </summary>
        public int ExecuteSql(SqlLiteTranParm sqlParam)
        {

            if (sqlParam == null)
            {
                return 1;
            }

            SQLiteConnection connection = null;

            try
            {
                if (File.Exists(LocalDbPath))
                {
                    if (File.GetAttributes(LocalDbPath) != FileAttributes.Normal)
                    {
                        File.SetAttributes(LocalDbPath, FileAttributes.Normal);
                    }
                }

                connection = new SQLiteConnection(_connectString);
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }

                SQLiteCommand command = new SQLiteCommand();
                try
                {
                    command.Connection = connection;
                    command.CommandText = sqlParam.CommandText;
                    if (sqlParam.SqlParam != null)
                    {
                        foreach (SQLiteParameter parameter in sqlParam.SqlParam)
                        {
                            command.Parameters.Add(parameter);
                        }
                    }
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
                finally
                {
                    if (command != null)
                    {
                        command.Dispose();
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                throw ex;
            }
            catch (SQLiteException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (connection != null && connection.State != ConnectionState.Closed)
                {
                    connection.Close();
                }
            }

            return 1;
        }
        #endregion
        #endregion
        #endregion
    }
    /// <summary>
    /// Pairs one SQL statement with the parameters it binds. The descriptor overloads read
    /// CommandText and add each item of SqlParam, and a null SqlParam, the default, means the
    /// statement runs with no parameters.
    /// </summary>
    public class SqlLiteTranParm
    {
        private string _commandText = string.Empty;
        private List<SQLiteParameter> _sqlParam = null;

        /// <summary>
        /// Defaults to empty text rather than null.
        /// </summary>
        public string CommandText
        {
            get { return _commandText; }
            set { _commandText = value; }
        }
        public List<SQLiteParameter> SqlParam
        {
            get { return _sqlParam; }
            set { _sqlParam = value; }
        }
    }
}
