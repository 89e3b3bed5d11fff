/*
 * Declares per-staff custom menus: insert, delete by parent and staff, list and child lookups,
 * sort markup and sort updates. SystemInfo calls FindMenuChilds(0, staffId) and reads PRIV_ID from
 * each row.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 职员自定义菜单服务接口
    /// </summary>
    public interface IStaffMenuService
    {
        void Insert(StaffMenuEntity entity);

        void Delete(int parentId, int staffId);

        List<StaffMenuEntity> FindList(int parentId, int staffId, bool fromCache = false);

        DataTable FindMenuChilds(int parentId, int staffId);

        string GetSortHtml(int staffId, int pMenuId);

        void UpdateSort(int staffMenuId, int sort);
    }
}
