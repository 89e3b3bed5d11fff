/*
 * Declares the staff-to-category links: CRUD, the links for a key, a paged list, staff of given
 * departments for a category, and SaveStaffCategory, which takes a key and a staffs string
 * together.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 职员栏目关系数据操作接口
    /// </summary>
    public interface IStaffCategoryProvider
    {
        void Insert(StaffCategoryEntity entity);

        void Update(StaffCategoryEntity entity);

        void Delete(object keyValue);

        IEnumerable<StaffCategoryEntity> FindList(object keyValue);

        IEnumerable<StaffCategoryEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "");

        IEnumerable<StaffEntity> GetListByDept(string deptIds, string CategoryId);

        void SaveStaffCategory(string keyValue, string staffs);
    }
}
