/*
 * Keeps the per-category form field definitions in OC_SETUP_FORM_FIELD, each tied to a category
 * through CATEGORY_ID. Deletion only sets IS_DEL, and the paged list, the name check and the copy
 * all filter on IS_DEL=0, while FindEntity still returns deleted rows. Exists reports a FIELD_NAME
 * already used in the category; Insert and Update do not check this themselves. CopyField clones a
 * category's live fields into another, and GetFileldOption lists the OC_CUSTOM_APPLY columns a
 * field can be bound to.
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
    /// 栏目表单字段表(OC_SETUP_FORM_FIELD)数据操作提供者
    /// </summary>
    public class FormFileldProvider : SQLServerProvider, IFormFileldProvider
    {
        public void Insert(FormFileldEntity entity)
        {
            // IS_DEL is not written, so a new field takes the table's default for it.
            var strSql = @"INSERT INTO OC_SETUP_FORM_FIELD(CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT)
                 VALUES(@CATEGORY_ID,@FIELD_TITLE,@FIELD_NAME,@FIELD_DESC,@FIELD_TYPE,@FIELD_RULE,@HTML_ELEMENT,@CHECK_TIP,@DEFAULT_VALUE,@IS_REQUIRED,@SORT)";
            ExecuteBySql(strSql, entity);
        }

        public void Update(FormFileldEntity entity)
        {
            // IS_DEL is not in the SET list, so Update cannot restore a soft-deleted field.
            var strSql = @"UPDATE OC_SETUP_FORM_FIELD SET CATEGORY_ID=@CATEGORY_ID,FIELD_TITLE=@FIELD_TITLE,FIELD_NAME=@FIELD_NAME,FIELD_DESC=@FIELD_DESC,FIELD_TYPE=@FIELD_TYPE,FIELD_RULE=@FIELD_RULE,HTML_ELEMENT=@HTML_ELEMENT,CHECK_TIP=@CHECK_TIP,DEFAULT_VALUE=@DEFAULT_VALUE,IS_REQUIRED=@IS_REQUIRED,SORT=@SORT
                 WHERE FORM_FIELD_ID=@FORM_FIELD_ID";
            ExecuteBySql(strSql, entity);
        }

        /// <summary>
        /// 软删除
        /// </summary>
        public void Delete(object keyValue)
        {
            var strSql = @"UPDATE OC_SETUP_FORM_FIELD SET IS_DEL=1
                 WHERE FORM_FIELD_ID=@FORM_FIELD_ID";
            ExecuteBySql(strSql, new { FORM_FIELD_ID = keyValue.ToInt() });
        }

        public FormFileldEntity FindEntity(object keyValue)
        {
            var strSql = @"SELECT FORM_FIELD_ID,CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT,IS_DEL
                 FROM OC_SETUP_FORM_FIELD
                 WHERE FORM_FIELD_ID=@FORM_FIELD_ID";
            FormFileldEntity result = null;
            // There is no IS_DEL filter, so a deleted field is still returned with IS_DEL set. The
            // result is null when the id matches no row.
            Q(con => result = con.Query<FormFileldEntity>(strSql, new { FORM_FIELD_ID = keyValue.ToInt() }).FirstOrDefault());
            return result;
        }

        /// <summary>
        /// parentIds为逗号分隔的栏目ID;为空时列出所有栏目的字段
        /// </summary>
        public IEnumerable<FormFileldEntity> GetPagedList(out string pager, string query, int index, int size, string parentIds, string title, string name)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT FORM_FIELD_ID,CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT,IS_DEL");
            sb.Append(" FROM OC_SETUP_FORM_FIELD");
            sb.Append(" WHERE IS_DEL=0");
            if (!title.IsEmpty())
            {
                // title and name each add a substring filter only when they are non-empty.
                sb.Append(" AND FIELD_TITLE LIKE '%'+@FIELD_TITLE+'%'");
            }
            if (!name.IsEmpty())
            {
                sb.Append(" AND FIELD_NAME LIKE '%'+@FIELD_NAME+'%'");
            }
            if (!parentIds.IsEmpty())
            {
                // Dapper expands IN @IDS into one parameter per array element; parentIds "3,7"
                // becomes IN (@IDS1,@IDS2) bound to 3 and 7.
                sb.Append(" AND CATEGORY_ID IN @IDS");
            }
            int recordCount;
            // IDS is built even when parentIds is empty or null, but the IN clause is then absent
            // and the array goes unreferenced. Rows come back by SORT ascending across all matched
            // categories.
            var data = GetPagedList<FormFileldEntity>(out recordCount, index, size, sb.ToString(), "SORT ASC", new { FIELD_TITLE = title, FIELD_NAME = name, IDS = (parentIds ?? "").Split(',').Select(id => id.ToInt()).ToArray() });
            pager = PagingHelper.GetPagerHtml(recordCount, size, index, query);
            return data;
        }

        /// <summary>
        /// 同一栏目中是否已有另一个字段用了这个字段名
        /// </summary>
        public bool Exists(string fieldname, string fieldId, string categoryId)
        {
            // Deleted fields are skipped, so a name freed by a soft delete can be reused. The row
            // fieldId is also skipped, so saving a field under its own name is not a clash.
            var strSql = @"SELECT COUNT(1) FROM OC_SETUP_FORM_FIELD
                 WHERE IS_DEL=0 AND FIELD_NAME=@FIELD_NAME AND CATEGORY_ID=@CATEGORY_ID AND FORM_FIELD_ID<>@FORM_FIELD_ID";
            int count = 0;
            E(con => count = con.Query<int>(strSql, new { FIELD_NAME = fieldname, CATEGORY_ID = categoryId.ToInt(), FORM_FIELD_ID = fieldId.ToInt() }).FirstOrDefault());
            return count > 0;
        }

        /// <summary>
        /// 把栏目copyId的字段复制到栏目parentId
        /// </summary>
        public void CopyField(string parentId, string copyId)
        {
            // Only live fields of copyId are copied, keeping titles, names, rules and SORT.
            // Nothing checks names already in parentId, so running it twice inserts every field
            // twice, and Exists would then find clashes.
            var strSql = @"INSERT INTO OC_SETUP_FORM_FIELD(CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT)
                 SELECT @CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT
                 FROM OC_SETUP_FORM_FIELD
                 WHERE IS_DEL=0 AND CATEGORY_ID=@COPY_ID";
            ExecuteBySql(strSql, new { CATEGORY_ID = parentId.ToInt(), COPY_ID = copyId.ToInt() });
        }

        /// <summary>
        /// 表单字段可对应的申请表(OC_CUSTOM_APPLY)字段
        /// </summary>
        public IEnumerable<FileldOptionEntity> GetFileldOption()
        {
            // Reads OC_CUSTOM_APPLY's column names from INFORMATION_SCHEMA, in table column order,
            // using each name as both label and value. A column added to that table shows up here
            // with no code change.
            var strSql = @"SELECT COLUMN_NAME AS Name,COLUMN_NAME AS VALUE
                 FROM INFORMATION_SCHEMA.COLUMNS
                 WHERE TABLE_NAME='OC_CUSTOM_APPLY'
                 ORDER BY ORDINAL_POSITION";
            return FindList<FileldOptionEntity>(strSql);
        }
    }
}
