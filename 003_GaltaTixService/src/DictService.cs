/*
 * Wraps IDictProvider for dictionary data. FindItemAll returns the items, while insert, update,
 * delete, lookup and the paged list work on values, and FindValueByItem fetches the values for one
 * item string. Each call forwards to the provider; only the paged list adds PagingHelper's page
 * number and size.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Collections;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class DictService : IDictService
    {
        private IDictProvider provider;

        public DictService(IDictProvider _provider)
        {
            provider = _provider;
        }

        public IEnumerable<DictItemEntity> FindItemAll()
        {
            return provider.FindItemAll();
        }
        public void Insert(DictValueEntity entity)
        {
            provider.Insert(entity);
        }

        public void Update(DictValueEntity entity)
        {
            provider.Update(entity);
        }

        public void Delete(object keyValue)
        {
            provider.Delete(keyValue);
        }

        public DictValueEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        public IEnumerable<DictValueEntity> GetPagedList(out string pager, string query, string keyword = "")
        {
            var pageNumber = PagingHelper.GetPageNumber();
            var pageSize = PagingHelper.GetPageSize();
            return provider.GetPagedList(out pager, query, pageNumber, pageSize, keyword);
        }

        /// <summary>
        /// The item string goes to the provider as given; it is not trimmed or checked for empty
        /// here.
        /// </summary>
        public IEnumerable<DictValueEntity> FindValueByItem(string item)
        {
            return provider.FindValueByItem(item);
        }
    }
}
