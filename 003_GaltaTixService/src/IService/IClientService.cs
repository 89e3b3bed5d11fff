/*
 * Declares one query that returns the client records for a given openId.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 微信用户绑定客户服务接口
    /// </summary>
    public interface IClientService
    {
        IEnumerable<ClientEntity> GetPayList(string openId);
    }
}
