/*
 * Test helpers that reach the database named by the DBConnection connection string directly
 * through Dapper, opening a new SqlConnection for each call, and create category and staff rows
 * whose ids the web tests then use. Parallel test runs are switched off for the whole assembly, so
 * tests run one at a time against the same database.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using GaltaTix.DBProvider.SQLServer;
using GaltaTix.Entity;
using GaltaTix.Service;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaltaTix.Tests
{
    /// <summary>
    /// Rows that no job writes (staff, menus, workflow), written straight to the stand-in database.
    /// </summary>
    public static class TestDb
    {
        static string ConnectionString => ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString;

        /// <summary>
        /// Returns the first eight hex characters of a new GUID. Tests add this to names so that
        /// rows left by other runs don't match them.
        /// </summary>
        public static string Tag() => Guid.NewGuid().ToString("N").Substring(0, 8);

        public static int Execute(string sql, object param = null)
        {
            using (var conn = new SqlConnection(ConnectionString)) return conn.Execute(sql, param);
        }

        public static T Scalar<T>(string sql, object param = null)
        {
            using (var conn = new SqlConnection(ConnectionString)) return conn.Query<T>(sql, param).FirstOrDefault();
        }

        public static int NewCategory(string name, int parentId = 0, int sort = 0)
        {
            new CategoryService(new CategoryProvider()).Insert(new CategoryEntity { CATEGORY_NAME = name, PCATEGORY_ID = parentId, SORT = sort, TARGET_URL = "/apply/" + name });
            // The insert doesn't return the new id, so the highest id with this name is read back.
            // A name made unique with Tag makes that the row just inserted.
            return Scalar<int>("SELECT MAX(CATEGORY_ID) FROM OC_SETUP_CATEGORY WHERE CATEGORY_NAME=@name", new { name });
        }

        public static int NewStaff(string name, bool isSuper = false, string mobile = null, int deptId = 1)
        {
            Execute("INSERT INTO S_STAFF(STAFF_NO,STAFF_NAME,IS_SUPER,MOBILE,DEPT_ID,ORGAN_PRIVS) VALUES(@name,@name,@isSuper,@mobile,@deptId,'1,5')", new { name, isSuper, mobile, deptId });
            // STAFF_NO is set to the name as well, which is how the new id is found again. Every
            // staff row made here gets organ privileges '1,5'.
            return Scalar<int>("SELECT MAX(STAFF_ID) FROM S_STAFF WHERE STAFF_NO=@name", new { name });
        }
    }
}
