/*
 * Forwards staff-category links to IStaffCategoryProvider: insert, update, delete, a list by key,
 * a paged list with paging from PagingHelper, and staff lookup by department ids and category id.
 * SaveStaffCategory passes a key and a staffs string together. No state or caching is kept here.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class StaffCategoryService : IStaffCategoryService
    {
        private IStaffCategoryProvider provider;
        public StaffCategoryService(IStaffCategoryProvider _provider)
        {
            provider = _provider;
        }

        public void Insert(StaffCategoryEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(StaffCategoryEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public IEnumerable<StaffCategoryEntity> FindList(object keyValue)
        {
            return provider.FindList(keyValue);
        }

        public IEnumerable<StaffCategoryEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        /// <summary>
        /// deptIds and CategoryId stay strings; any parsing or splitting of them is left to the
        /// provider.
        /// </summary>
        public IEnumerable<StaffEntity> GetListByDept(string deptIds, string CategoryId)
        {
            return provider.GetListByDept(deptIds, CategoryId);
        }
        /// <summary>
        /// staffs is forwarded as one unsplit string.
        /// </summary>
        public void SaveStaffCategory(string keyValue, string staffs)
        {
            provider.SaveStaffCategory(keyValue, staffs);
        }
    }
}
