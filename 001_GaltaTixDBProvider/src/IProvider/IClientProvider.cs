/*
 * Declares a single lookup that returns the ClientEntity list for an openId.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 微信用户绑定客户数据操作接口
    /// </summary>
    public interface IClientProvider
    {
        IEnumerable<ClientEntity> GetPayList(string openId);
    }
}
