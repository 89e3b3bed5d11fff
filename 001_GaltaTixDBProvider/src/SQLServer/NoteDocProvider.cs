/*
 * Stores note documents in OC_SETUP_NOTE_DOC through parameterized SQL, with soft deletion through
 * IS_DEL and a paged listing filtered by category and title keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using GaltaTix.Entity;
using MiveNex.Util;
using GaltaTix.DBProvider;

namespace GaltaTix.DBProvider.SQLServer
{
    public class NoteDocProvider : SQLServerProvider, INoteDocProvider
    {
        public void Insert(NoteDocEntity entity)
        {
            var strSql = @"INSERT INTO OC_SETUP_NOTE_DOC(CATEGORY_ID,NOTE_TITLE,NOTE_HTML,NOTE_URL,SORT)
                 VALUES(@CATEGORY_ID,@NOTE_TITLE,@NOTE_HTML,@NOTE_URL,@SORT)";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// Updates the title, HTML, sort and URL; CATEGORY_ID keeps its current value.
        /// </summary>
        public void Update(NoteDocEntity entity)
        {
            var strSql = @"UPDATE OC_SETUP_NOTE_DOC SET NOTE_TITLE=@NOTE_TITLE,NOTE_HTML=@NOTE_HTML,SORT=@SORT,NOTE_URL=@NOTE_URL
                 WHERE NOTE_DOC_ID=@NOTE_DOC_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// Changes only NOTE_URL and leaves the other columns as they are.
        /// </summary>
        public void UpdateURL(NoteDocEntity entity)
        {
            var strSql = @"UPDATE OC_SETUP_NOTE_DOC SET NOTE_URL=@NOTE_URL
                 WHERE NOTE_DOC_ID=@NOTE_DOC_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// Soft delete: the row stays in the table with IS_DEL set to 1, which hides it from
        /// GetPagedList.
        /// </summary>
        public void Delete(object keyValue)
        {
            var strSql = @"UPDATE OC_SETUP_NOTE_DOC SET IS_DEL=1
                 WHERE NOTE_DOC_ID=@NOTE_DOC_ID";
            ExecuteBySql(strSql, new { NOTE_DOC_ID = keyValue.ToInt()});
        }

        /// <summary>
        /// Reads by ID without an IS_DEL filter, so soft-deleted rows are still returned; result
        /// stays null when no row matches.
        /// </summary>
        public NoteDocEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT NOTE_DOC_ID,CATEGORY_ID,NOTE_TITLE,NOTE_HTML,NOTE_URL,SORT,IS_DEL
                 FROM OC_SETUP_NOTE_DOC
                 WHERE NOTE_DOC_ID=@NOTE_DOC_ID";
            NoteDocEntity result = null;
            Q(con => result = con.Query<NoteDocEntity>(strSql, new { NOTE_DOC_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        public IEnumerable<NoteDocEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT NOTE_DOC_ID,CATEGORY_ID,NOTE_TITLE,NOTE_HTML,NOTE_URL,SORT,IS_DEL");
            sb.Append(" FROM OC_SETUP_NOTE_DOC");
            sb.Append(" WHERE IS_DEL=0");
            if (!keyword.IsEmpty())
            {
                // The keyword is a contains match on NOTE_TITLE and is bound as a parameter.
                sb.Append(" AND NOTE_TITLE LIKE '%'+@KEYWORD+'%'");
            }
            if (!parentIds.IsEmpty())
            {
                // Each comma-separated ID passes through ToInt before being joined back, so the IN
                // list is built from integers: "3,7" becomes CATEGORY_ID in (3,7).
                sb.AppendFormat(" AND CATEGORY_ID in ({0})", string.Join(",", parentIds.Split(',').Select(id => id.ToInt())));
            }
            int recordCount;
            // Rows are ordered by SORT ascending.
            var data = GetPagedList<NoteDocEntity>(out recordCount, index, size, sb.ToString(), "SORT ASC", new { KEYWORD = keyword });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }
    }
}
