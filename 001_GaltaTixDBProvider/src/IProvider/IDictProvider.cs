/*
 * Declares dictionary operations: listing items, CRUD on values keyed by an object id, a paged
 * value search with pager markup, and the values filed under one item.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 数据字典数据操作接口
    /// </summary>
    public interface IDictProvider
    {
        IEnumerable<DictItemEntity> FindItemAll();

        void Insert(DictValueEntity entity);

        void Update(DictValueEntity entity);

        void Delete(object keyValue);

        DictValueEntity FindEntity(object keyValue);

        IEnumerable<DictValueEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "");

        IEnumerable<DictValueEntity> FindValueByItem(string item);
    }
}
