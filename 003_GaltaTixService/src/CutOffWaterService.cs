/*
 * Read-only access to cut-off-water records through ICutOffWaterProvider: a lookup by key and a
 * paged list.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class CutOffWaterService : ICutOffWaterService
    {
        private ICutOffWaterProvider provider;
        public CutOffWaterService(ICutOffWaterProvider _provider)
        {
            provider = _provider;
        }

        public CutOffWaterEntity FindEntity(object keyValue)
        {
            return provider.FindEntity(keyValue);
        }

        /// <summary>
        /// Here the caller gives pageIndex and pageSize and gets a row count back, not a pager
        /// string.
        /// </summary>
        public IEnumerable<CutOffWaterEntity> GetPagedList(out int count, string query, int pageIndex, int pageSize)
        {
            return provider.GetPagedList(out count, query, pageIndex, pageSize);
        }
    }
}
