/*
 * Maintains the S_MENU menu tree, where PMENU_ID links a menu to its parent and 0 marks a
 * top-level menu. MENU_ID is supplied by the caller in Insert, so Exists, which counts deleted
 * rows too, is the check for a free id. Deletion only sets IS_DEL: the tree, top-level and paged
 * reads skip deleted menus, while FindEntity does not. FindChilds loads all live menus once and
 * hands them to StaffMenuProvider.GetChilds to lay the subtree out in a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// 菜单表(S_MENU)数据操作提供者
    /// </summary>
    public class MenuProvider : SQLServerProvider, IMenuProvider
    {
        public void Insert(MenuEntity entity)
        {
            var strSql = @"INSERT INTO S_MENU(MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,BG_COLOR,SORT,PRIV_ID)
                 VALUES(@MENU_ID,@PMENU_ID,@MENU_NAME,@EXEC_URL,@OPEN_MODE,@MENU_ICON,@BG_COLOR,@SORT,@PRIV_ID)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(MenuEntity entity)
        {
            // MENU_ID serves only as the key here. IS_DEL is not set, so Update cannot bring back
            // a deleted menu.
            var strSql = @"UPDATE S_MENU SET PMENU_ID=@PMENU_ID,MENU_NAME=@MENU_NAME,EXEC_URL=@EXEC_URL,OPEN_MODE=@OPEN_MODE,MENU_ICON=@MENU_ICON,BG_COLOR=@BG_COLOR,SORT=@SORT,PRIV_ID=@PRIV_ID
                 WHERE MENU_ID=@MENU_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// 软删除:已删除的菜单不再出现在菜单树与列表中
        /// </summary>
        public void Delete(object keyValue)
        {
            var strSql = @"UPDATE S_MENU SET IS_DEL=1
                 WHERE MENU_ID=@MENU_ID";
            // Only this row is flagged; its child menus keep IS_DEL=0.
            ExecuteBySql(strSql, new { MENU_ID = keyValue.ToInt() });
        }

        public MenuEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,BG_COLOR,SORT,PRIV_ID,IS_DEL
                 FROM S_MENU
                 WHERE MENU_ID=@MENU_ID";
            MenuEntity result = null;
            // Deleted menus are returned too, with IS_DEL set. The result is null when the id
            // matches no row.
            Q(con => result = con.Query<MenuEntity>(strSql, new { MENU_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        /// <summary>
        /// 顶级菜单(PMENU_ID为0)
        /// </summary>
        public IEnumerable<MenuEntity> FindParents()
        {
            var strSql = @"SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,BG_COLOR,SORT,PRIV_ID,IS_DEL
                 FROM S_MENU
                 WHERE IS_DEL=0 AND PMENU_ID=0
                 ORDER BY SORT";
            return FindList<MenuEntity>(strSql);
        }

        /// <summary>
        /// parentID之下的菜单树,与StaffMenuProvider.FindMenuChilds同样分层(CLASS_LAYER从1起)
        /// </summary>
        public DataTable FindChilds(int parentID)
        {
            // One query fetches every live menu, ordered by SORT. BG_COLOR and IS_DEL are not
            // selected, and the table built below has no columns for them.
            var strSql = @"SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,SORT,PRIV_ID
                 FROM S_MENU
                 WHERE IS_DEL=0
                 ORDER BY SORT";
            var oldData = FindList<MenuEntity>(strSql);
            // CLASS_LAYER and IS_CHECK do not come from S_MENU; only GetChilds, which receives
            // this table, can set them.
            var newData = new DataTable();
            newData.Columns.Add("MENU_ID", typeof(int));
            newData.Columns.Add("PMENU_ID", typeof(int));
            newData.Columns.Add("MENU_NAME", typeof(string));
            newData.Columns.Add("EXEC_URL", typeof(string));
            newData.Columns.Add("OPEN_MODE", typeof(string));
            newData.Columns.Add("MENU_ICON", typeof(string));
            newData.Columns.Add("SORT", typeof(int));
            newData.Columns.Add("PRIV_ID", typeof(string));
            newData.Columns.Add("CLASS_LAYER", typeof(int));
            newData.Columns.Add("IS_CHECK", typeof(bool));
            // GetChilds gets the whole list and the empty table. parentID is the root whose
            // descendants are wanted, and 0 is passed as the starting layer value.
            StaffMenuProvider.GetChilds(oldData.ToList(), newData, parentID, 0);
            return newData;
        }

        public IEnumerable<MenuEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT MENU_ID,PMENU_ID,MENU_NAME,EXEC_URL,OPEN_MODE,MENU_ICON,BG_COLOR,SORT,PRIV_ID,IS_DEL");
            sb.Append(" FROM S_MENU");
            sb.Append(" WHERE IS_DEL=0");
            if (!keyword.IsEmpty())
            {
                sb.Append(" AND CHARINDEX(@KEYWORD,MENU_NAME)>0");
            }
            int recordCount;
            // Ordered by parent, then SORT, so siblings appear together on a page.
            var data = GetPagedList<MenuEntity>(out recordCount, index, size, sb.ToString(), "PMENU_ID,SORT", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// 菜单ID是否已被使用(含已删除的菜单)
        /// </summary>
        public bool Exists(string menuId)
        {
            var strSql = @"SELECT COUNT(1) FROM S_MENU WHERE MENU_ID=@MENU_ID";
            int count = 0;
            E(con => count = con.Query<int>(strSql, new { MENU_ID = menuId.ToInt() }).FirstOrDefault());
            return count > 0;
        }
    }
}
