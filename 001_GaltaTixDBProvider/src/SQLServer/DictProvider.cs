/*
 * Serves the data dictionary: S_DICT_ITEM holds the items and S_DICT_VALUE the values filed under
 * each item by DICT_ITEM. Items are only read here, while values get full CRUD keyed by
 * DICT_VALUE_ID. Hidden rows are dropped from FindItemAll and FindValueByItem. They still appear
 * in the paged list, so they remain reachable for editing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// 数据字典项(S_DICT_ITEM)与字典值(S_DICT_VALUE)数据操作提供者
    /// </summary>
    public class DictProvider : SQLServerProvider, IDictProvider
    {
        /// <summary>
        /// 未隐藏的字典项
        /// </summary>
        public IEnumerable<DictItemEntity> FindItemAll()
        {
            var strSql = @"SELECT DICT_ITEM,DICT_ITEM_DESC,DICT_PARA1_NAME,DICT_PARA2_NAME,DICT_DEF_VALUE,IS_HIDDEN,SYSTEM_ID
                 FROM S_DICT_ITEM
                 WHERE IS_HIDDEN=0
                 ORDER BY DICT_ITEM";
            return FindList<DictItemEntity>(strSql);
        }

        public void Insert(DictValueEntity entity)
        {
            // DICT_VALUE_ID is not written and nothing is returned, so the caller does not learn
            // the new value's id from this call.
            var strSql = @"INSERT INTO S_DICT_VALUE(DICT_ITEM,DICT_VALUE,DICT_VALUE_DESC,DICT_PARA1,DICT_PARA2,DICT_VALUE_SEQ,IS_HIDDEN)
                 VALUES(@DICT_ITEM,@DICT_VALUE,@DICT_VALUE_DESC,@DICT_PARA1,@DICT_PARA2,@DICT_VALUE_SEQ,@IS_HIDDEN)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(DictValueEntity entity)
        {
            // DICT_ITEM is rewritten too, so an update can move a value under a different item.
            var strSql = @"UPDATE S_DICT_VALUE SET DICT_ITEM=@DICT_ITEM,DICT_VALUE=@DICT_VALUE,DICT_VALUE_DESC=@DICT_VALUE_DESC,DICT_PARA1=@DICT_PARA1,DICT_PARA2=@DICT_PARA2,DICT_VALUE_SEQ=@DICT_VALUE_SEQ,IS_HIDDEN=@IS_HIDDEN
                 WHERE DICT_VALUE_ID=@DICT_VALUE_ID";
            ExecuteBySql(strSql, entity);
        }

        public void Delete(object keyValue)
        {
            // This is a hard delete, unlike the IS_DEL soft deletes used for menus, form fields
            // and upload settings.
            var strSql = @"DELETE FROM S_DICT_VALUE
                 WHERE DICT_VALUE_ID=@DICT_VALUE_ID";
            ExecuteBySql(strSql, new { DICT_VALUE_ID = keyValue.ToInt() });
        }

        public DictValueEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT DICT_VALUE_ID,DICT_ITEM,DICT_VALUE,DICT_VALUE_DESC,DICT_PARA1,DICT_PARA2,DICT_VALUE_SEQ,IS_HIDDEN
                 FROM S_DICT_VALUE
                 WHERE DICT_VALUE_ID=@DICT_VALUE_ID";
            DictValueEntity result = null;
            // Returns null when no value has that id. Hidden values are found as well.
            Q(con => result = con.Query<DictValueEntity>(strSql, new { DICT_VALUE_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        public IEnumerable<DictValueEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT DICT_VALUE_ID,DICT_ITEM,DICT_VALUE,DICT_VALUE_DESC,DICT_PARA1,DICT_PARA2,DICT_VALUE_SEQ,IS_HIDDEN");
            sb.Append(" FROM S_DICT_VALUE");
            sb.Append(" WHERE 1=1");
            if (!keyword.IsEmpty())
            {
                // CHARINDEX matches the keyword as a plain substring of either the item code or
                // the description, so % and _ are taken literally. For example, keyword "TYPE"
                // matches an item code "FILE_TYPE".
                sb.Append(" AND (CHARINDEX(@KEYWORD,DICT_ITEM)>0 OR CHARINDEX(@KEYWORD,DICT_VALUE_DESC)>0)");
            }
            int recordCount;
            // Ordered by item, then by DICT_VALUE_SEQ within each item, so values of one item stay
            // together across pages.
            var data = GetPagedList<DictValueEntity>(out recordCount, index, size, sb.ToString(), "DICT_ITEM,DICT_VALUE_SEQ", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// 字典项item下未隐藏的值,按序号排列
        /// </summary>
        public IEnumerable<DictValueEntity> FindValueByItem(string item)
        {
            var strSql = @"SELECT DICT_VALUE_ID,DICT_ITEM,DICT_VALUE,DICT_VALUE_DESC,DICT_PARA1,DICT_PARA2,DICT_VALUE_SEQ,IS_HIDDEN
                 FROM S_DICT_VALUE
                 WHERE DICT_ITEM=@DICT_ITEM AND IS_HIDDEN=0
                 ORDER BY DICT_VALUE_SEQ";
            // item must equal DICT_ITEM exactly; an unknown item yields no rows.
            return FindList<DictValueEntity>(strSql, new { DICT_ITEM = item });
        }
    }
}
