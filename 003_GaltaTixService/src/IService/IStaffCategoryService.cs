/*
 * Declares the link between staff and categories: insert, update and delete of single links, a
 * list by key and paging. It also declares the staff of given departments for a category, and
 * SaveStaffCategory, which takes a key and a staffs string in one call.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 职员栏目关系服务接口
    /// </summary>
    public interface IStaffCategoryService
    {
        void Insert(StaffCategoryEntity entity);

        void Update(StaffCategoryEntity entity);

        void Delete(object keyValue);

        IEnumerable<StaffCategoryEntity> FindList(object keyValue);

        IEnumerable<StaffCategoryEntity> GetPagedList(out string pager, string query, string keyword = "");

        IEnumerable<StaffEntity> GetListByDept(string deptIds, string CategoryId);

        void SaveStaffCategory(string keyValue, string staffs);
    }
}
