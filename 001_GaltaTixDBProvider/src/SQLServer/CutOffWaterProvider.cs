/*
 * Reads water cut-off notices from OC_CUTOFF_WATER: one notice by CUTOFF_ID, or one page of all
 * notices ordered by newest CREATE_TIME.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// 停水公告表(OC_CUTOFF_WATER)数据操作提供者
    /// </summary>
    public class CutOffWaterProvider : SQLServerProvider, ICutOffWaterProvider
    {
        public CutOffWaterEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT CUTOFF_ID,CUTOFF_REASON,CUTOFF_TIME,CUTOFF_AREA,CUTOFF_DESC,CREATE_TIME,IS_SEND
                 FROM OC_CUTOFF_WATER
                 WHERE CUTOFF_ID=@CUTOFF_ID";
            CutOffWaterEntity result = null;
            // Returns null when no notice has that id.
            Q(con => result = con.Query<CutOffWaterEntity>(strSql, new { CUTOFF_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        /// <summary>
        /// 分页的停水公告,最新的在前;count为总条数
        /// </summary>
        public IEnumerable<CutOffWaterEntity> GetPagedList(out int count, string query, int pageIndex, int pageSize)
        {
            var strSql = @"SELECT CUTOFF_ID,CUTOFF_REASON,CUTOFF_TIME,CUTOFF_AREA,CUTOFF_DESC,CREATE_TIME,IS_SEND
                 FROM OC_CUTOFF_WATER";
            // Unlike the other providers' paged lists, no pager markup is built here. The total
            // row count goes back through count and the caller does its own paging.
            return GetPagedList<CutOffWaterEntity>(out count, pageIndex, pageSize, strSql, "CREATE_TIME DESC");
        }
    }
}
