/*
 * Keeps each staff member's custom menu selection in S_STAFF_MENU and builds the menu tree a staff
 * member may choose from. FindMenuChilds loads every usable menu with a flag showing whether the
 * staff has already chosen it. GetChilds then walks that flat list depth-first from a parent ID
 * into a DataTable that records each row's nesting depth. Selection rows are added with Insert,
 * removed per parent with Delete(parentId, staffId), reordered with UpdateSort and read back with
 * FindList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using System.Data;
using GaltaTix.DBProvider;
using MiveNex.Util;

namespace GaltaTix.DBProvider.SQLServer
{
    public class StaffMenuProvider : SQLServerProvider, IStaffMenuProvider
    {
        public void Insert(StaffMenuEntity entity)
        {
            var strSql = @"INSERT INTO S_STAFF_MENU(STAFF_ID,PMENU_ID,MENU_ID,SORT)
                 VALUES(@STAFF_ID,@PMENU_ID,@MENU_ID,@SORT)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(StaffMenuEntity entity)
        {
            throw new NotSupportedException();
        }

        public void Delete(object keyValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes every selection the staff member has under one parent menu.
        /// </summary>
        public void Delete(int parentId, int staffId)
        {
            var strSql = @"DELETE FROM S_STAFF_MENU
                 WHERE STAFF_ID=@STAFF_ID
                 AND PMENU_ID=@PMENU_ID";
            ExecuteBySql(strSql, new { PMENU_ID = parentId, STAFF_ID=staffId });
        }

        public StaffMenuEntity FindEntity(object keyValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// S_MENU is joined only to supply MENU_NAME; the inner join drops selections whose MENU_ID
        /// has no menu row. Results follow SORT.
        /// </summary>
        public IEnumerable<StaffMenuEntity> FindList(int parentId, int staffId)
        {
            var strSql = @"SELECT a.STAFF_MENU_ID,a.STAFF_ID,a.PMENU_ID,a.MENU_ID,b.MENU_NAME,a.SORT
                 FROM S_STAFF_MENU a,S_MENU b
                 WHERE a.MENU_ID=b.MENU_ID
                 AND a.PMENU_ID=@PMENU_ID
                 AND a.STAFF_ID=@STAFF_ID
                 ORDER BY a.SORT";
            return FindList<StaffMenuEntity>(strSql, new { PMENU_ID = parentId, STAFF_ID = staffId });
        }


        /// <summary>
        /// Same as the overload above, but covers all staff members under the parent.
        /// </summary>
        public IEnumerable<StaffMenuEntity> FindList(int parentId)
        {
            var strSql = @"SELECT a.STAFF_MENU_ID,a.STAFF_ID,a.PMENU_ID,a.MENU_ID,b.MENU_NAME,a.SORT
                 FROM S_STAFF_MENU a,S_MENU b
                 WHERE a.MENU_ID=b.MENU_ID
                 AND a.PMENU_ID=@PMENU_ID
                 ORDER BY a.SORT";
            return FindList<StaffMenuEntity>(strSql, new { PMENU_ID = parentId});
        }

        public void UpdateSort(int staffMenuId, int sort)
        {
            var strSql = @"UPDATE S_STAFF_MENU SET SORT=@SORT WHERE STAFF_MENU_ID=@STAFF_MENU_ID";
            // The @ prefixes are C# identifier escapes, so the property names are STAFF_MENU_ID
            // and SORT, matching the SQL parameters.
            ExecuteBySql(strSql, new { @STAFF_MENU_ID = staffMenuId, @SORT = sort });
        }

        /// <summary>
        /// 获取职员自定义母版页菜单
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="staffId"></param>
        /// <returns></returns>
        public System.Data.DataTable FindMenuChilds(int parentId, int staffId)
        {
            // A menu is included when it is not deleted and either the staff holds its PRIV_ID
            // through V_STAFF_PRIVS as a non-super user, or the staff is a super user. The IS_DEL
            // column here carries 1 when the staff already has the menu in S_STAFF_MENU and 0
            // otherwise.
            var sb = new StringBuilder();
            sb.Append("SELECT a.MENU_ID,a.PMENU_ID,a.MENU_NAME,a.EXEC_URL,a.OPEN_MODE,a.MENU_ICON,a.SORT,a.PRIV_ID,convert(bit,case when b.STAFF_MENU_ID is null then 0 else 1 end) IS_DEL");
            sb.Append(" FROM S_MENU a LEFT JOIN S_STAFF_MENU b ON a.MENU_ID=b.MENU_ID AND b.STAFF_ID=@STAFF_ID");
            sb.Append(" WHERE a.IS_DEL=0");//已删除的菜单不可使用
            sb.Append(" AND (EXISTS(SELECT 1 FROM V_STAFF_PRIVS c,S_STAFF d WHERE c.STAFF_ID=d.STAFF_ID AND c.PRIV_ID=a.PRIV_ID AND c.STAFF_ID=@STAFF_ID AND d.IS_SUPER=0)");
            sb.Append(" OR EXISTS(SELECT 1 FROM S_STAFF WHERE STAFF_ID=@STAFF_ID AND IS_SUPER=1))");//有相应权限或是超级管理员
            sb.Append(" ORDER BY a.SORT");
            // The rows are mapped into MenuEntity, so the selection flag arrives in its IS_DEL
            // property.
            var oldData = FindList<MenuEntity>(sb.ToString(), new { STAFF_ID=staffId });
            var newData = new DataTable();
            newData.Columns.Add("MENU_ID",typeof(int));
            newData.Columns.Add("PMENU_ID",typeof(int));
            newData.Columns.Add("MENU_NAME",typeof(string));
            newData.Columns.Add("EXEC_URL",typeof(string));
            newData.Columns.Add("OPEN_MODE",typeof(string));
            newData.Columns.Add("MENU_ICON",typeof(string));
            newData.Columns.Add("SORT",typeof(int));
            newData.Columns.Add("PRIV_ID",typeof(string));
            newData.Columns.Add("CLASS_LAYER",typeof(int));
            newData.Columns.Add("IS_CHECK", typeof(bool));
            // Starting at layer 0 makes the direct children of parentId layer 1.
            GetChilds(oldData.ToList(), newData, parentId, 0);
            return newData;
        }

        /// <summary>
        /// 循环生成菜单
        /// </summary>
        /// <param name="oldData">原datatable</param>
        /// <param name="newData">子菜单datatable</param>
        /// <param name="parentID">父ID</param>
        /// <param name="classLayer">层次</param>
        internal static void GetChilds(System.Collections.Generic.List<MenuEntity> oldData, DataTable newData, int parentID, int classLayer)
        {
            // Walks the tree depth-first in pre-order: each child row is added, then all of its
            // descendants, before the next sibling. Siblings keep the SORT order of the query
            // because FindAll preserves list order. Example: under parent 0, A (sort 1) with child
            // A1 and B (sort 2) give rows A at layer 1, A1 at layer 2, then B at layer 1.
            classLayer = classLayer + 1;//递归一次就+1。
            var childList = oldData.FindAll(p => p.PMENU_ID == parentID);
            for (int i = 0; i < childList.Count; i++)
            {
                DataRow newRow = newData.NewRow();
                newRow["MENU_ID"] = childList[i].MENU_ID;
                newRow["PMENU_ID"] = childList[i].PMENU_ID;
                newRow["MENU_NAME"] = childList[i].MENU_NAME;
                newRow["EXEC_URL"] = childList[i].EXEC_URL;
                newRow["OPEN_MODE"] = childList[i].OPEN_MODE;
                newRow["MENU_ICON"] = childList[i].MENU_ICON;
                newRow["SORT"] = childList[i].SORT;
                newRow["PRIV_ID"] = childList[i].PRIV_ID;
                newRow["CLASS_LAYER"] = classLayer;
                // The selection flag read from the query's IS_DEL column is stored as IS_CHECK.
                newRow["IS_CHECK"] = childList[i].IS_DEL;
                newData.Rows.Add(newRow);
                GetChilds(oldData, newData, childList[i].MENU_ID, classLayer);
            }
        }
    }
}
