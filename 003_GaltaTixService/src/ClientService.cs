/*
 * Exposes client payment records by handing an openId straight to IClientProvider.GetPayList and
 * returning its result unchanged, with no checks or caching of its own.
 */
using GaltaTix.DBProvider;
using GaltaTix.Entity;
using GaltaTix.IService;
using System.Collections.Generic;
using System.Collections;
using MiveNex.Util;

namespace GaltaTix.Service
{
    public class ClientService : IClientService
    {
        private IClientProvider provider;

        public ClientService(IClientProvider _provider)
        {
            provider = _provider;
        }

        public IEnumerable<ClientEntity> GetPayList(string openId)
        {
            return provider.GetPayList(openId);
        }
    }
}
