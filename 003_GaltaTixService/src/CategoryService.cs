/*
 * Wraps an ICategoryProvider so callers reach category data through one service: most methods pass
 * their arguments straight through, and the paged list reads its page number and size from
 * PagingHelper. Three reads can go through the shared cache from CacheFactory when fromCache is
 * true: the child table per parent, the WeChat index data and the WeChat banner list. Each looks
 * up a key, and on a miss loads from the provider and writes the result back before returning it.
 * GetOption turns the full category list into HTML option tags. Write methods go to the provider
 * alone and do not touch the cache.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MiveNex.Cache.Factory;
using System.Collections;
using System.Net;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class CategoryService : ICategoryService
    {
        private ICategoryProvider provider;
        /// <summary>
        /// GetWeChatIndexData caches its list under this key; FindChilds caches each parent's table
        /// under cacheKeyCategoryChilds followed by the parent id.
        /// </summary>
        private string cacheKeyWeChatIndex = "WeChatIndex";
        private string cacheKeyCategoryChilds = "CategoryChilds";
        /// <summary>
        /// GetWeChatIndexBanner keeps its whole list under this one key, with no id appended.
        /// </summary>
        private string cacheKeyWeChatBanner = "WeChatBanner";
        public CategoryService(ICategoryProvider _provider)
        {
            provider = _provider;
        }
        public void Insert(CategoryEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(CategoryEntity entity)
        {
            provider.Update(entity);
        }

        public void UpdateHtmlContent(CategoryEntity entity)
        {
            provider.UpdateHtmlContent(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public CategoryEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        /// <summary>
        /// Page number and size come from PagingHelper, not from the caller; the provider fills
        /// pager through the out parameter and returns that page's rows.
        /// </summary>
        public IEnumerable<CategoryEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        public CategoryEntity GetSetUpCategory(int categoryId, string cond1, string cond2)
        {
            return provider.GetSetUpCategory(categoryId, cond1, cond2);
        }

        public IEnumerable<CategoryEntity> GetListByParentId(int parentId = 0, string keyword = "")
        {
            return provider.GetListByParentId(parentId, keyword);
        }

        public IEnumerable<CategoryEntity> FindList(string keyword = "")
        {
            return provider.FindList(keyword);
        }
        public IEnumerable<CategoryEntity> FindParents()
        {
            return provider.FindParents();
        }

        /// <summary>
        /// With fromCache false the provider is queried on every call and the cache is neither read
        /// nor written. Example: FindChilds(12, true) looks up "CategoryChilds12"; a miss loads
        /// from the provider and stores the table there, and a later cached call with 12 returns
        /// that stored table.
        /// </summary>
        public DataTable FindChilds(int parentID, bool fromCache = false)
        {
            if (fromCache)
            {
                // With fromCache set, each parentID's table is cached under its own key.
                var dt = CacheFactory.Cache().GetCache<DataTable>(cacheKeyCategoryChilds + parentID);
                if (dt == null)
                {
                    dt = provider.FindChilds(parentID);
                    CacheFactory.Cache().WriteCache(dt, cacheKeyCategoryChilds + parentID);
                    return dt;
                }
                return dt;
            }
            return provider.FindChilds(parentID);
        }

        /// <summary>
        /// Single-key cache-aside: the first cached call loads from the provider and writes the
        /// list, and later cached calls return it; fromCache false skips the cache both ways.
        /// </summary>
        public List<IndexJsEntity> GetWeChatIndexData(bool fromCache = false)
        {
            if (fromCache)
            {
                var list = CacheFactory.Cache().GetCache<List<IndexJsEntity>>(cacheKeyWeChatIndex);
                if (list == null)
                {
                    list = provider.GetWeChatIndexData();
                    CacheFactory.Cache().WriteCache(list, cacheKeyWeChatIndex);
                    return list;
                }
                return list;
            }
            return provider.GetWeChatIndexData();
        }

        public string GetOption(string value = "")
        {
            // Every category the provider returns for an empty keyword becomes one option, in the
            // provider's order.
            var list = provider.FindList("");
            var sbr = new StringBuilder();

            // Example: value "7" marks the category whose id is 7, but "07" matches none, since
            // each id is compared in its plain string form.
            foreach (CategoryEntity entity in list)
            {
                // Selection compares the id's string form to value, so "" or a non-matching value
                // leaves nothing selected. Names are HTML-encoded.
                sbr.AppendFormat("<option value=\"{0}\" {1}>{2}</option>", entity.CATEGORY_ID, entity.CATEGORY_ID.ToString() == value ? "selected=\"selected\"" : "", WebUtility.HtmlEncode(entity.CATEGORY_NAME));
            }
            return sbr.ToString();

        }

        public IEnumerable<FormFileldEntity> GetFileldByCategoryId(int categoryId, string cond1)
        {
            return provider.GetFileldByCategoryId(categoryId, cond1);
        }

        public List<CategoryEntity> FindListByParent(int parentId)
        {
            return provider.FindListByParent(parentId);
        }

        public IEnumerable<UploadFileEntity> GetUploadFileByCategoryId(int categoryId, string cond1)
        {
            return provider.GetUploadFileByCategoryId(categoryId, cond1);
        }

        public List<IndexJsItems> GetWeChatIndexBanner(bool fromCache = false)
        {
            if (fromCache)
            {
                var list = CacheFactory.Cache().GetCache<List<IndexJsItems>>(cacheKeyWeChatBanner);
                if (list == null)
                {
                    // The provider is asked with false on both paths, so caching happens only
                    // here, under cacheKeyWeChatBanner.
                    list = provider.GetWeChatIndexBanner(false);
                    CacheFactory.Cache().WriteCache(list, cacheKeyWeChatBanner);
                    return list;
                }
                return list;
            }
            return provider.GetWeChatIndexBanner(false);
        }

    }
}
