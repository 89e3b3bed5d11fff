/*
 * Base class for SQL Server access that opens a new connection for each operation, from the
 * DBConnection connection string or one passed in, and disposes it when the operation ends.
 * Besides plain Dapper queries and commands, it offers bulk copy of a DataTable, stored procedure
 * calls, and paging that wraps a query in a ROW_NUMBER window while deriving a COUNT query from
 * the same text. GetPagedList runs the count query and the page query on one connection with the
 * same parameters. ExecuteReader instead leaves its connection open until the returned reader is
 * closed.
 */
using System;
using Dapper;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Data.Common;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// SQLServer数据库基类
    /// </summary>
    public abstract class SQLServerProvider
    {
        /// <summary>
        ///  SQLServerProvider类方法执行
        /// </summary>
        public SQLServerProvider()
        {
            #region 从WebConfig读取连接字符串

            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["DBConnection"];
            // Without the DBConnection entry no provider can be built, so the error surfaces at
            // construction.
            if (cs == null) throw new ArgumentNullException("DBConnection配置为空");
            connectionString = cs.ConnectionString;
            #endregion
        }

        /// <summary>
        ///  SQLServerProvider类方法执行,传递连接字符串
        /// </summary>
        /// <param name="connString"></param>
        public SQLServerProvider(string connString)
        {
            connectionString = connString;
        }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string connectionString { get; set; }

        /// <summary>
        /// 数据库连接对象
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                IDbConnection conn = new SqlConnection(connectionString);
                conn.Open();
                return conn;
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="strSql">SQL语句</param>
        /// <param name="param">参数化语句</param>
        /// <returns></returns>
        protected virtual void ExecuteBySql(string strSql, object param)
        {
            using (IDbConnection conn = Connection)
            {
                conn.Execute(strSql, param);
            }
        }

        /// <summary>
        /// DataTable批量复制到数据库
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="dt">datatable</param>
        protected virtual void ExecuteBySqlBulkCopy(string tableName, DataTable dt)
        {
            // SqlBulkCopy opens its own connection from the string, and UseInternalTransaction
            // wraps each batch it sends in a transaction, so a failed batch is rolled back.
            using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connectionString, SqlBulkCopyOptions.UseInternalTransaction))
            {
                sqlBulkCopy.DestinationTableName = tableName;
                // Each DataTable column is mapped to a destination column of the same name, so the
                // target table needs columns with matching names.
                for (var i = 0; i < dt.Columns.Count; i++)
                {
                    sqlBulkCopy.ColumnMappings.Add(dt.Columns[i].ColumnName, dt.Columns[i].ColumnName);
                }
                sqlBulkCopy.WriteToServer(dt);
            }
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="param">输入输入参数</param>
        /// <returns></returns>
        protected virtual void ExecuteByProc(string procName, object param)
        {
            using (IDbConnection conn = Connection)
            {
                // CommandType.StoredProcedure makes procName run as a procedure name; output
                // parameters in a DynamicParameters param can be read after this returns.
                conn.Execute(procName, param, null, null, CommandType.StoredProcedure);
            }
        }

        /// <summary> 
        /// 返回实体集合   
        /// </summary> 
        protected virtual IEnumerable<T> FindList<T>(string strSql, object param = null) where T : class, new()
        {
            using (IDbConnection conn = Connection)
            {
                // Dapper buffers the rows by default, so the result can still be enumerated after
                // the using block disposes the connection.
                return conn.Query<T>(strSql, param);
            }
        }

        /// <summary>  
        /// 返回分页sql  
        /// </summary>  
        /// <param name="sql">主sql语句</param> 
        /// <param name="sort">排序字符串</param>          
        protected string BuildPageSQL(string sql, string sort, int index = 1, int size = 10)
        {
            // {0} receives the query without its leading SELECT, so ROW_INDEX is followed by the
            // original column list and FROM clause; {1} is the ORDER BY text; {2} and {3} are
            // inclusive row bounds.
            string strSql = @"SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY {1}) ROW_INDEX,{0}) AS  T0 WHERE ROW_INDEX BETWEEN {2} AND {3}";

            if (sql.StartsWith("SELECT", StringComparison.CurrentCultureIgnoreCase))
            {
                // Only the leading SELECT is stripped, because the template supplies its own SELECT
                // before ROW_INDEX and the remaining column list; a SELECT further in stays.
                sql = sql.Substring("SELECT".Length);
            }
            if (index < 1)
                index = 1;

            // Example: index 3 and size 10 give rows 21 to 30; index 0 is first raised to 1,
            // giving rows 1 to 10.
            int from = (index - 1) * size + 1;
            int to = index * size;
            return string.Format(strSql, sql, sort, from, to);
        }

        /// <summary>  
        /// 构造分页查询Count sql  
        /// </summary>  
        /// <param name="sql">主sql语句</param> 
        /// <returns></returns>  
        protected string BuildTotalSQL(string sql)
        {
            StringBuilder strSql = new StringBuilder("SELECT COUNT(1) ");
            // Everything before the first FROM, matched without regard to case, is replaced, so
            // "SELECT a,b FROM T WHERE x=@x" becomes "SELECT COUNT(1) FROM T WHERE x=@x"; text
            // with no FROM makes IndexOf return -1 and Remove throw.
            return strSql.Append(sql.Remove(0, sql.IndexOf("FROM", System.StringComparison.CurrentCultureIgnoreCase))).ToString();
        }
        /// <summary>
        /// 返回分页查询结果
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<T> GetPagedList<T>(out int count, int index, int size, string sql, string sort, object param = null) where T : class, new()
        {
            using (IDbConnection conn = Connection)
            {
                string totalSQL = BuildTotalSQL(sql);
                string strSql = BuildPageSQL(sql, sort, index, size);

                // FirstOrDefault yields 0 when the count query returns no row.
                count = conn.Query<int>(totalSQL, param).FirstOrDefault();
                return conn.Query<T>(strSql, param);
            }
        }

        /// <summary>
        /// 返回分页查询结果,可指定开头SQL语句
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<T> GetPagedList<T>(out int total, int index, int size, string mainsql, string sql, string sort, object param) where T : class, new()
        {
            using (IDbConnection conn = Connection)
            {
                // The count and page statements are built from sql alone; mainsql is then placed
                // unchanged in front of both, so it must be valid ahead of either statement and
                // work with the same param.
                string totalSQL = BuildTotalSQL(sql);
                string strSql = BuildPageSQL(sql, sort, index, size);

                total = conn.Query<int>(mainsql + totalSQL, param).FirstOrDefault();
                return conn.Query<T>(mainsql + strSql, param);
            }
        }

        /// <summary>
        /// 返回实体
        /// </summary>
        /// <returns></returns>
        protected T Q<T>(Func<IDbConnection, T> func) where T : class, new()
        {
            using (IDbConnection conn = Connection)
            {
                // The open connection is handed to func and disposed as soon as func returns, so
                // the result must not need the connection afterwards.
                return func.Invoke(conn);
            }
        }

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        protected virtual void E(Action<IDbConnection> act)
        {
            using (IDbConnection conn = Connection) { 
                // Same lifetime as Q: the action works on the open connection, which is disposed
                // once the action returns.
                act.Invoke(conn);
            }
        }

        public string GetNewCode(int codeId, int organId)
        {
            var pms = new DynamicParameters( );
            pms.Add("@CodeId",codeId);
            pms.Add("@OrganId",organId);
            // This output parameter receives the code produced by P_GetNewTaskNo for the given
            // CodeId and OrganId; Dapper copies it back after the procedure runs, so Get is called
            // only after ExecuteByProc.
            pms.Add("@NewCode","",DbType.String,ParameterDirection.Output);

            ExecuteByProc("P_GetNewTaskNo",pms);

            return pms.Get<string>("@NewCode");
        }

        protected virtual IDataReader ExecuteReader(string strSql, params DbParameter[] dbParameter)
        {
            // The connection is not in a using block because the reader returned below must keep
            // it open; CommandBehavior.CloseConnection ties its closing to the reader's, and the
            // caller must dispose the reader.
            IDbConnection conn = Connection;
            try
            {
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = strSql;
                    if (dbParameter != null)
                    {
                        foreach (DbParameter parameter in dbParameter)
                        {
                            cmd.Parameters.Add(parameter);
                        }
                    }
                    IDataReader idr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    return idr;
                }
            }
            catch
            {
                // Closing the reader closes the connection; when there is no reader, it is closed here.
                conn.Dispose();
                throw;
            }
        }
    }
}
