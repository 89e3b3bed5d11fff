/*
 * Keeps each category's upload requirements in OC_SETUP_UPLOAD_FILE, with CATEGORY_ID linking a
 * row to its category. It follows the same pattern as FormFileldProvider: deletion sets IS_DEL,
 * the paged list and the copy skip deleted rows, and FindEntity does not. CopyUploadFile clones
 * one category's live settings into another.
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
    /// 栏目上传资料设置表(OC_SETUP_UPLOAD_FILE)数据操作提供者
    /// </summary>
    public class UploadFileProvider : SQLServerProvider, IUploadFileProvider
    {
        public void Insert(UploadFileEntity entity)
        {
            var strSql = @"INSERT INTO OC_SETUP_UPLOAD_FILE(CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT)
                 VALUES(@CATEGORY_ID,@FILE_CODE,@FILE_NAME,@FILE_NUM,@FILE_DESC,@IS_REQUIRED,@SORT)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(UploadFileEntity entity)
        {
            // IS_DEL is not in the SET list, so a soft-deleted setting stays deleted after Update.
            var strSql = @"UPDATE OC_SETUP_UPLOAD_FILE SET CATEGORY_ID=@CATEGORY_ID,FILE_CODE=@FILE_CODE,FILE_NAME=@FILE_NAME,FILE_NUM=@FILE_NUM,FILE_DESC=@FILE_DESC,IS_REQUIRED=@IS_REQUIRED,SORT=@SORT
                 WHERE UPLOAD_FILE_ID=@UPLOAD_FILE_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// 软删除
        /// </summary>
        public void Delete(object keyValue)
        {
            var strSql = @"UPDATE OC_SETUP_UPLOAD_FILE SET IS_DEL=1
                 WHERE UPLOAD_FILE_ID=@UPLOAD_FILE_ID";
            // Only the flag changes; customer uploads in OC_CUSTOM_UPLOAD that carry this
            // UPLOAD_FILE_ID are not touched.
            ExecuteBySql(strSql, new { UPLOAD_FILE_ID = keyValue.ToInt() });
        }

        public UploadFileEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT UPLOAD_FILE_ID,CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT,IS_DEL
                 FROM OC_SETUP_UPLOAD_FILE
                 WHERE UPLOAD_FILE_ID=@UPLOAD_FILE_ID";
            UploadFileEntity result = null;
            // Returns null when the id matches no row. Deleted settings are returned too.
            Q(con => result = con.Query<UploadFileEntity>(strSql, new { UPLOAD_FILE_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        /// <summary>
        /// parentIds为逗号分隔的栏目ID;为空时列出所有栏目的上传资料
        /// </summary>
        public IEnumerable<UploadFileEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string keyword = "")
        {
            var sb = new StringBuilder();
            sb.Append("SELECT UPLOAD_FILE_ID,CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT,IS_DEL");
            sb.Append(" FROM OC_SETUP_UPLOAD_FILE");
            sb.Append(" WHERE IS_DEL=0");
            if (!keyword.IsEmpty())
            {
                // Substring match on FILE_NAME, added only for a non-empty keyword.
                sb.Append(" AND FILE_NAME LIKE '%'+@KEYWORD+'%'");
            }
            if (!parentIds.IsEmpty())
            {
                // parentIds "5,9" becomes the int array [5, 9], which Dapper expands into one
                // parameter per element for the IN list.
                sb.Append(" AND CATEGORY_ID IN @IDS");
            }
            int recordCount;
            // IDS is always built, but without parentIds the IN clause is absent. Rows come back
            // by SORT ascending.
            var data = GetPagedList<UploadFileEntity>(out recordCount, index, size, sb.ToString(), "SORT ASC", new { KEYWORD = keyword, IDS = (parentIds ?? "").Split(',').Select(id => id.ToInt()).ToArray() });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// 把栏目copyId的上传资料设置复制到栏目parentId
        /// </summary>
        public void CopyUploadFile(string parentId, string copyId)
        {
            // Keeps FILE_CODE, FILE_NUM, IS_REQUIRED and SORT from copyId's live rows. Existing
            // settings of parentId are not checked, so a second call duplicates every row.
            var strSql = @"INSERT INTO OC_SETUP_UPLOAD_FILE(CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT)
                 SELECT @CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT
                 FROM OC_SETUP_UPLOAD_FILE
                 WHERE IS_DEL=0 AND CATEGORY_ID=@COPY_ID";
            ExecuteBySql(strSql, new { CATEGORY_ID = parentId.ToInt(), COPY_ID = copyId.ToInt() });
        }
    }
}
