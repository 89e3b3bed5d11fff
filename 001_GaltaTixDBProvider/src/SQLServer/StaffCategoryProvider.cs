/*
 * Manages links between staff and categories in OC_STAFF_CATEGORY. It offers single-row writes, a
 * lookup of all links for one category, a listing of department staff marked with whether each is
 * linked, and a bulk save that replaces a category's staff set. Deletes here remove rows
 * physically rather than flagging them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;
using GaltaTix.DBProvider;

namespace GaltaTix.DBProvider.SQLServer
{
    public class StaffCategoryProvider : SQLServerProvider, IStaffCategoryProvider
    {
        public void Insert(StaffCategoryEntity entity)
        {
            var strSql = @"INSERT INTO OC_STAFF_CATEGORY(STAFF_CATEGORY_TYPE,STAFF_ID,CATEGORY_ID)
                 VALUES(@STAFF_CATEGORY_TYPE,@STAFF_ID,@CATEGORY_ID)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(StaffCategoryEntity entity)
        {
            var strSql = @"UPDATE OC_STAFF_CATEGORY SET STAFF_CATEGORY_TYPE=@STAFF_CATEGORY_TYPE,STAFF_ID=@STAFF_ID,CATEGORY_ID=@CATEGORY_ID
                 WHERE STAFF_CATEGORY_ID=@STAFF_CATEGORY_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// Removes the row permanently.
        /// </summary>
        public void Delete(object keyValue)
        {
            var strSql = @"DELETE FROM OC_STAFF_CATEGORY
                 WHERE STAFF_CATEGORY_ID=@STAFF_CATEGORY_ID";
            ExecuteBySql(strSql, new { STAFF_CATEGORY_ID = keyValue.ToInt() });
        }

        /// <summary>
        /// keyValue is matched against CATEGORY_ID, so this returns every link of one category.
        /// </summary>
        public IEnumerable<StaffCategoryEntity> FindList(object keyValue)
        {
            var strSql = @"SELECT STAFF_CATEGORY_ID,STAFF_CATEGORY_TYPE,STAFF_ID,CATEGORY_ID
                 FROM OC_STAFF_CATEGORY
                 WHERE CATEGORY_ID=@CATEGORY_ID";
            return FindList<StaffCategoryEntity>(strSql.ToString(), new { CATEGORY_ID = keyValue });
        }

        /// <summary>
        /// Returns all link rows in pages ordered by STAFF_CATEGORY_ID; no WHERE clause is added.
        /// </summary>
        public IEnumerable<StaffCategoryEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT STAFF_CATEGORY_ID,STAFF_CATEGORY_TYPE,STAFF_ID,CATEGORY_ID");
            sb.Append(" FROM OC_STAFF_CATEGORY");
            int recordCount;
            var data = GetPagedList<StaffCategoryEntity>(out recordCount, index, size, sb.ToString(), "STAFF_CATEGORY_ID", null);
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// Lists active staff (STATUS=0) in the given departments. Through the LEFT JOIN and
        /// ISNULL, RElATION_ID holds the staff ID when the staff is already linked to CategoryId,
        /// and 0 when not.
        /// </summary>
        public IEnumerable<StaffEntity> GetListByDept(string deptIds, string CategoryId)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT ISNULL(B.STAFF_ID,0) AS RElATION_ID,A.* ");
            sb.AppendFormat(" FROM S_STAFF A LEFT JOIN OC_STAFF_CATEGORY B ON  A.STAFF_ID=B.STAFF_ID AND B.CATEGORY_ID={0}", CategoryId.ToInt());
            sb.Append(" WHERE A.STATUS=0");
            // deptIds is split and each piece passes through ToInt, so "2,5" yields DEPT_ID in
            // (2,5); a null deptIds is treated as an empty string.
            sb.AppendFormat(" AND A.DEPT_ID in ({0})", string.Join(",", (deptIds ?? string.Empty).Split(',').Select(id => id.ToInt())));
            return FindList<StaffEntity>(sb.ToString(), null);
        }
		
		/// <summary>
		/// Replaces a category's staff set in two steps: first delete every existing link of the
		/// category, then insert one STAFF-typed link for each listed ID. An empty staffs string
		/// leaves the category with no links.
		/// </summary>
		public void  SaveStaffCategory(string keyValue, string staffs)
        {
			var StaffCategorys=new List<StaffCategoryEntity>();
			var deleteSql = new StringBuilder();
			deleteSql.Append("DELETE  FROM OC_STAFF_CATEGORY WHERE CATEGORY_ID=@CATEGORY_ID");
			ExecuteBySql(deleteSql.ToString(), new { CATEGORY_ID = keyValue.ToInt() });

			var strSql = new StringBuilder();
            strSql.Append(@"INSERT INTO OC_STAFF_CATEGORY(STAFF_CATEGORY_TYPE,STAFF_ID,CATEGORY_ID)
                 VALUES(@STAFF_CATEGORY_TYPE,@STAFF_ID,@CATEGORY_ID)");
			// Empty entries are dropped, so "4,,9," yields links for staff 4 and 9. Duplicate IDs
			// are kept, and each produces its own row.
			string[] arrayStaffID = staffs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
			for (int i = 0; i < arrayStaffID.Length; i++)
			{
			    var StaffCategory=new StaffCategoryEntity();
                StaffCategory.CATEGORY_ID = keyValue.ToInt();
                StaffCategory.STAFF_CATEGORY_TYPE = "STAFF";
                StaffCategory.STAFF_ID = arrayStaffID[i].ToInt();
                StaffCategorys.Add(StaffCategory);
			}			
			// The whole list goes to ExecuteBySql in one call together with the single-row INSERT
			// text.
			ExecuteBySql(strSql.ToString(), StaffCategorys);
		}

        public StaffCategoryEntity FindEntity(object keyValue)
        {
            throw new NotSupportedException();
        }
    }
}
