/*
 * Manages per-staff backend menu entries through IStaffMenuProvider. The public FindList loads
 * every entry under a parent menu, optionally from the cache key BACKENDSTAFFMENU followed by the
 * parent id, then keeps only those whose STAFF_ID matches. One cached list per parent is therefore
 * shared by all staff. GetSortHtml builds hidden sort inputs from that filtered list, and
 * UpdateSort writes a sort value back through the provider.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using MiveNex.Cache.Factory;
using MiveNex.Util;
using MiveNex.Util.Keys;
using GaltaTix.IService;

namespace GaltaTix.Service
{
    public class StaffMenuService : IStaffMenuService
    {
        private IStaffMenuProvider provider;
        private string cacheKey = CacheKeys.BACKENDSTAFFMENU.ToString();
        public StaffMenuService(IStaffMenuProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(StaffMenuEntity entity)
        {
            provider.Insert(entity);
        }

        public void Delete(int parentId, int staffId)
        {
            provider.Delete(parentId, staffId);
        }

        public List<StaffMenuEntity> FindList(int parentId, int staffId, bool fromCache = false)
        {
            var query = FindList(parentId, fromCache);
            // ToList copies the sequence, so FindAll builds a new list and leaves any cached
            // sequence untouched.
            return query.ToList().FindAll(p => p.STAFF_ID == staffId);
        }

        /// <summary>
        /// Private overload, chosen by the public FindList through its bool argument; it applies no
        /// staff filter.
        /// </summary>
        private IEnumerable<StaffMenuEntity> FindList(int parentId, bool fromCache = false)
        {
            if (fromCache)
            {
                // Each parentId's list is cached under its own key.
                var query = CacheFactory.Cache().GetCache<IEnumerable<StaffMenuEntity>>(cacheKey + parentId);
                if (query == null)
                {
                    query = provider.FindList(parentId);
                    CacheFactory.Cache().WriteCache(query, cacheKey + parentId);
                    return query;
                }
                return query;
            }
            return provider.FindList(parentId);
        }

        public DataTable FindMenuChilds(int parentId, int staffId)
        {
            return provider.FindMenuChilds(parentId, staffId);
        }

        public string GetSortHtml(int staffId, int pMenuId)
        {
            var sbr = new StringBuilder();
            // This resolves to the public FindList(parentId, staffId) with fromCache false, so it
            // reads the provider directly; pMenuId is the parent and staffId the filter.
            var list = FindList(pMenuId, staffId);
            foreach (StaffMenuEntity entity in list)
            {
                sbr.AppendFormat("<ul class=\"sortul\"><input type=\"hidden\" value=\"{0}\" name=\"sort\">{1}</ul>", entity.STAFF_MENU_ID.ToString(), entity.MENU_NAME);
            }
            return sbr.ToString();
        }

        public void UpdateSort(int staffMenuId, int sort)
        {
            provider.UpdateSort(staffMenuId, sort);
        }
    }
}
