/*
 * Declares the data dictionary: items can only be listed, while values support insert, update,
 * delete, lookup by key, paged listing and filtering by an item string.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 数据字典服务接口
    /// </summary>
    public interface IDictService
    {
        IEnumerable<DictItemEntity> FindItemAll();

        void Insert(DictValueEntity entity);

        void Update(DictValueEntity entity);

        void Delete(object keyValue);

        DictValueEntity FindEntity(object keyValue);

        IEnumerable<DictValueEntity> GetPagedList(out string pager, string query, string keyword = "");

        IEnumerable<DictValueEntity> FindValueByItem(string item);
    }
}
