/*
 * Declares menu operations: top-level parents, and children of a parent id, both optionally from
 * cache. It also declares an options string, insert, update, delete, paging and an existence check
 * by menu id. SystemInfo reads the FindChilds rows through their EXEC_URL and PRIV_ID columns.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 菜单服务接口
    /// </summary>
    public interface IMenuService
    {
        IEnumerable<MenuEntity> FindParents(bool fromCache = false);

        DataTable FindChilds(int parentID, bool fromCache = false);

        string GetMenuOption(string value = "");

        void Insert(MenuEntity entity);

        void Update(MenuEntity entity);

        void Delete(object keyValue);

        MenuEntity FindEntity(object keyValue);

        IEnumerable<MenuEntity> GetPagedList(out string pager, string query, string keyword = "");

        bool Exists(string menuId);
    }
}
