/*
 * Declares per-staff menu entries: insert, delete by parent and staff, listing under a parent, a
 * staff member's subtree as a DataTable, and sort-order updates.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 职员自定义菜单数据操作接口
    /// </summary>
    public interface IStaffMenuProvider
    {
        void Insert(StaffMenuEntity entity);

        void Delete(int parentId, int staffId);

        IEnumerable<StaffMenuEntity> FindList(int parentId);

        DataTable FindMenuChilds(int parentId, int staffId);

        void UpdateSort(int staffMenuId, int sort);
    }
}
