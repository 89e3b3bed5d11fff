/*
 * Base class for MySQL access: the parameterless constructor reads the WeChatConnection connection
 * string, and the other constructor takes one directly. Each query helper gets a fresh open
 * connection from Connection, runs a single Dapper call and disposes the connection before
 * returning, so no connection state is shared between calls. Paging appends a LIMIT offset,count
 * clause to the given SQL.
 */
using Dapper;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace GaltaTix.DBProvider.MySql
{
    /// <summary>
    /// MySQL数据库基类
    /// </summary>
    public abstract class MySQLDataProvider
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        public string connectionString { get; set; }

        public MySQLDataProvider()
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["WeChatConnection"];
            // A missing entry stops construction at once instead of failing later at the first
            // query.
            if (cs == null) throw new ArgumentNullException("WeChatConnection配置为空");
            connectionString = cs.ConnectionString;
        }

        public MySQLDataProvider(string connString)
        {
            connectionString = connString;
        }
        /// <summary>
        /// 数据库连接对象
        /// </summary>
        public IDbConnection Connection
        {
            get
            {
                // Every read of this property opens a new connection; the caller owns it and must
                // dispose it, as the helpers below do with using.
                IDbConnection conn = new MySqlConnection(connectionString);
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
        protected virtual int ExecuteBySql(string strSql, object param)
        {
            using (IDbConnection conn = Connection)
            {
                return conn.Execute(strSql, param);
            }
        }

        /// <summary> 
        /// 返回实体集合   
        /// </summary> 
        protected IEnumerable<T> FindList<T>(string sql) where T:class ,new()
        {
            using (IDbConnection conn = Connection)
            {
                // Dapper's Query buffers rows by default, so the returned sequence stays readable
                // after the connection is disposed.
                return conn.Query<T>(sql);
            }
        }

        /// <summary> 
        /// 返回实体集合,带参数   
        /// </summary> 
        protected IEnumerable<T> FindList<T>(string sql, object param) where T : class, new()
        {
            using (IDbConnection conn = Connection)
            {
                return conn.Query<T>(sql, param);
            }
        }

        /// <summary>
        /// 返回实体
        /// </summary>
        /// <returns></returns>
        protected virtual T QueryEntity<T>( Func<IDbConnection,T> func) where T : class, new()
        {
            using (IDbConnection conn = Connection) {
                // The func gets the open connection and must finish its work before returning,
                // because the connection is disposed right after.
                return func.Invoke(conn);
            }
        }  
  

        /// <summary>  
        /// 返回分页sql  
        /// </summary>  
        /// <param name="sql">主sql语句</param>         
        protected string BuildPageSQL(string sql, int index = 1, int size=10)
        {
            // Example: index 3 and size 10 give offset 20 and append " LIMIT 20,10"; the defaults
            // give " LIMIT 0,10".
            int sl = (index - 1) *  size;

            return sql + " LIMIT " + sl + "," + size;
        }

        /// <summary>
        /// 返回分页查询结果
        /// </summary>
        /// <returns></returns>
        protected IEnumerable<T> GetPagedList<T>(int index, int size, string sql) where T : class, new()
        {
            // No parameters are passed to Query here, so the sql must be complete as it stands.
            string strSql = BuildPageSQL(sql, index, size);

            using (IDbConnection conn = Connection)
            {
                return conn.Query<T>(strSql);
            }
        } 
    }
}
