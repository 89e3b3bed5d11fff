/*
 * Declares menu operations: top-level menus, a flattened subtree as a DataTable, CRUD, a paged
 * keyword search and a check whether a menu id is already taken.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 菜单数据操作接口
    /// </summary>
    public interface IMenuProvider
    {
        IEnumerable<MenuEntity> FindParents();

        DataTable FindChilds(int parentID);

        void Insert(MenuEntity entity);

        void Update(MenuEntity entity);

        void Delete(object keyValue);

        MenuEntity FindEntity(object keyValue);

        IEnumerable<MenuEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "");

        bool Exists(string menuId);
    }
}
