/*
 * Read-only access to water cut-off notices: one by key, or a page with the total row count
 * returned through count.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 停水公告数据操作接口
    /// </summary>
    public interface ICutOffWaterProvider
    {
        CutOffWaterEntity FindEntity(object keyValue);

        IEnumerable<CutOffWaterEntity> GetPagedList(out int count, string query, int pageIndex, int pageSize);
    }
}
