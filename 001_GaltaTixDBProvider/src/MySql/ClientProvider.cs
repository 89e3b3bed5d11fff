/*
 * Returns the client rows bound to an openId, read from ims_misbind over the MySQL connection set
 * up by the base constructor; any failure during the query is swallowed and reported as null.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider.MySql
{

    public class ClientProvider : MySQLDataProvider, IClientProvider
    {
        /// <summary>
        /// 返回用户的客户列表
        /// </summary>
        /// <param name="openId"></param>
        /// <returns></returns>
        public IEnumerable<ClientEntity> GetPayList(string openId)
        {
            try
            {
                // The column aliases let Dapper fill ClientEntity properties by name.
                string sql = "select user_no clientNo,user_name clientName,user_addr address from ims_misbind where from_user=@openId";
                IEnumerable<ClientEntity> list = FindList<ClientEntity>(sql, new { openId });
                return list;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public ClientProvider() : base()
        {

        }

    }
}
