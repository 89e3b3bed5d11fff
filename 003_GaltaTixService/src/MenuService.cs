/*
 * Serves backend menu data from IMenuProvider with optional caching. FindParents stores the parent
 * list under the BACKENDMENU key, and FindChilds stores each parent's child table under the
 * BACKENDMENU_DT key followed by the id. On a cache miss the result is loaded from the provider,
 * written to the cache and returned. GetMenuOption builds HTML option tags from the parent menus;
 * the remaining methods forward to the provider, with paging from PagingHelper.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MiveNex.Cache.Factory;
using MiveNex.Util;
using MiveNex.Util.Keys;

namespace GaltaTix.Service
{
    public class MenuService : IMenuService
    {
        private IMenuProvider provider;
        private string cacheKey1 = CacheKeys.BACKENDMENU.ToString();
        /// <summary>
        /// Used as a prefix: FindChilds appends the parent id, so parents 4 and 5 get separate
        /// cache entries.
        /// </summary>
        private string cacheKey2 = CacheKeys.BACKENDMENU_DT.ToString();
        public MenuService(IMenuProvider menuProvider)
        {
            provider = menuProvider;
        }
        /// <summary>
        /// With fromCache false this reads the provider every time and neither reads nor writes the
        /// cache.
        /// </summary>
        public IEnumerable<MenuEntity> FindParents(bool fromCache = false)
        {
            if (fromCache)
            {
                var query = CacheFactory.Cache().GetCache<IEnumerable<MenuEntity>>(cacheKey1);
                if (query == null)
                {
                    query = provider.FindParents();
                    CacheFactory.Cache().WriteCache(query, cacheKey1);
                    return query;
                }
                return query;
            }
            return provider.FindParents();
        }
        public DataTable FindChilds(int parentID, bool fromCache = false)
        {
            if (fromCache)
            {
                // Each parentID's table is cached under its own key.
                var dt = CacheFactory.Cache().GetCache<DataTable>(cacheKey2 + parentID);
                if (dt == null)
                {
                    dt = provider.FindChilds(parentID);
                    CacheFactory.Cache().WriteCache(dt, cacheKey2 + parentID);
                    return dt;
                }
                return dt;
            }
            return provider.FindChilds(parentID);
        }

        public string GetMenuOption(string value = "")
        {
            var sbr = new StringBuilder();
            // Called without fromCache, so the option list always comes fresh from the provider.
            var parents = FindParents();
            foreach (MenuEntity entity in parents)
            {
                // Example: value "2" marks the menu whose MENU_ID is 2 as selected; the default ""
                // never equals an id's string form, so nothing is selected.
                sbr.AppendFormat("<option value=\"{0}\" {1}>{2}</option>", entity.MENU_ID, entity.MENU_ID.ToString() == value ? "selected=\"selected\"" : "", entity.MENU_NAME);
            }
            return sbr.ToString();
        }

        public void Insert(MenuEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(MenuEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public MenuEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }


        public IEnumerable<MenuEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        /// <summary>
        /// menuId stays a string here and goes to the provider as given.
        /// </summary>
        public bool Exists(string menuId)
        {
            return provider.Exists(menuId);
        }
    }
}
