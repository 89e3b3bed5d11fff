/*
 * Gives read-only access to notices: one by key, or a page chosen by pageIndex and pageSize. The
 * total count comes back through an out int rather than a pager string.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 停水公告服务接口
    /// </summary>
    public interface ICutOffWaterService
    {
        CutOffWaterEntity FindEntity(object keyValue);

        IEnumerable<CutOffWaterEntity> GetPagedList(out int count, string query, int pageIndex, int pageSize);
    }
}
