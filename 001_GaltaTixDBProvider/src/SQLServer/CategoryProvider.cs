/*
 * Reads and writes categories in OC_SETUP_CATEGORY through the base provider's helpers. It also
 * loads the note documents, form fields and upload-file definitions that hang off a category by
 * CATEGORY_ID. Delete only sets IS_DEL=1, and most reads filter on IS_DEL=0. Categories form a
 * tree through PCATEGORY_ID, with 0 marking the top level. FindChilds flattens that tree
 * depth-first into a DataTable with layer numbers, while GetWeChatIndexData and
 * GetWeChatIndexBanner turn category rows into index-page items. Each method loads all the rows it
 * needs in one query and does any tree walking in memory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using GaltaTix.Entity;
using MiveNex.Util;
using Dapper;

namespace GaltaTix.DBProvider.SQLServer
{
    /// <summary>
    /// 栏目表(OC_SETUP_CATEGORY)数据操作提供者
    /// </summary>
    public class CategoryProvider : SQLServerProvider, ICategoryProvider
    {
		/// <summary>
        /// 插入
        /// </summary>
        /// <param name="entity">栏目表</param>
        public void Insert(CategoryEntity entity)
        {
			// The entity itself is the parameter object, so each @ name is filled from the entity
			// property of the same name. HTML_CONTENT, IS_DEL and BANNER_SORT are not written
			// here.
			string sql = @"INSERT INTO OC_SETUP_CATEGORY(CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_CLIENT_SHOW)
                 VALUES(@CATEGORY_NAME,@PCATEGORY_ID,@IS_OUTSIDE,@TEMPLET_HTML,@TARGET_URL,@ICON_URL,@IS_APP_SHOW,@IS_WEB_SHOW,@API_URL,@SORT,@IS_CLIENT_SHOW)";
			
            ExecuteBySql(sql, entity);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="entity">栏目表</param>
        public void Update(CategoryEntity entity)
        {
			// Rewrites every listed column from the entity, so fields the caller left unset are
			// overwritten with the entity's values. HTML_CONTENT and IS_DEL are not touched here.
			string sql = @"UPDATE OC_SETUP_CATEGORY SET CATEGORY_NAME=@CATEGORY_NAME,PCATEGORY_ID=@PCATEGORY_ID,IS_OUTSIDE=@IS_OUTSIDE,TEMPLET_HTML=@TEMPLET_HTML,TARGET_URL=@TARGET_URL,ICON_URL=@ICON_URL,IS_APP_SHOW=@IS_APP_SHOW,IS_WEB_SHOW=@IS_WEB_SHOW,API_URL=@API_URL,SORT=@SORT,IS_CLIENT_SHOW=@IS_CLIENT_SHOW
                 WHERE CATEGORY_ID=@CATEGORY_ID";

            ExecuteBySql(sql, entity);
        }

        /// <summary>
        /// Changes only the page content, template and target URL. Name, parent, sort order and the
        /// display flags keep their stored values.
        /// </summary>
        public void UpdateHtmlContent(CategoryEntity entity)
        {
            string sql = @"UPDATE OC_SETUP_CATEGORY SET HTML_CONTENT=@HTML_CONTENT,TEMPLET_HTML=@TEMPLET_HTML,TARGET_URL=@TARGET_URL 
                 WHERE CATEGORY_ID=@CATEGORY_ID";

            ExecuteBySql(sql, entity);
        }


        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="keyValue">主键</param>
        public void Delete(object keyValue)
        {
			// Soft delete: the row stays, and queries that filter IS_DEL=0 stop returning it.
			// Child categories are not updated, so FindChilds no longer reaches them because their
			// parent is no longer loaded.
			string sql = @"UPDATE OC_SETUP_CATEGORY SET IS_DEL=1
                 WHERE CATEGORY_ID=@CATEGORY_ID";
				
            // The key is converted with ToInt before binding, so callers may pass the id in any
            // form that conversion accepts.
            ExecuteBySql(sql,new  {CATEGORY_ID =keyValue.ToInt()});
        }
		
		/// <summary>
        /// 根据对象主键获取一个对象
        /// </summary>
        /// <param name="keyValue">对象主键</param>
        /// <returns></returns>
        public CategoryEntity FindEntity(object keyValue)
        {
			// There is no IS_DEL filter, so a soft-deleted category is still returned. This is the
			// only single-category read that includes HTML_CONTENT.
			string strSql=@"SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,HTML_CONTENT,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL,IS_CLIENT_SHOW
                 FROM OC_SETUP_CATEGORY
                 WHERE CATEGORY_ID=@CATEGORY_ID";

			CategoryEntity result=null;
            // Q hands the lambda a connection, and the closure stores the row in result.
            // FirstOrDefault leaves result null when no category has that id.
            this.Q(con=> 
                result = con.Query<CategoryEntity>(strSql, new { CATEGORY_ID = keyValue.ToInt() }).FirstOrDefault());
			return result;
        }

        /// <summary>
        /// 根据对象主键获取栏目表一个对象(包含附加模型)
        /// </summary>
        /// <param name="categoryId">对象主键</param>
        /// <returns></returns>
        public CategoryEntity GetSetUpCategory(int categoryId, string cond1, string cond2)
        {
            CategoryEntity result = null;

            // The queries below run through Q and FindList rather than through conn; this using
            // block only scopes and disposes that connection.
            using (var conn = Connection)
            {
                // Like FindEntity, this lookup ignores IS_DEL, so a deleted category is still
                // returned with its lists. Unlike FindEntity, it does not read HTML_CONTENT.
                string strSql = @"SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_CLIENT_SHOW,IS_DEL
                 FROM OC_SETUP_CATEGORY
                 WHERE CATEGORY_ID=@CATEGORY_ID";

                this.Q(con =>
                    result = con.Query<CategoryEntity>(strSql, new { CATEGORY_ID = categoryId }).FirstOrDefault());
                // No category has this id: there is nothing to attach the models to.
                if (result == null)
                    return result;

                // The int id is formatted straight into the text. For example, categoryId 12 gives
                // "WHERE IS_DEL=0 AND CATEGORY_ID=12". Deleted notes are left out, and the rest
                // come back in SORT order.
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append("SELECT NOTE_DOC_ID,CATEGORY_ID,NOTE_TITLE,NOTE_HTML,NOTE_URL,SORT,IS_DEL");
                sbSql.Append(" FROM OC_SETUP_NOTE_DOC");
                sbSql.AppendFormat(" WHERE IS_DEL=0 AND CATEGORY_ID={0}", categoryId);
                sbSql.Append(" ORDER BY SORT");
                
                IEnumerable<NoteDocEntity> noteDocs = this.FindList<NoteDocEntity>(sbSql.ToString());
                result.NoteDocList = noteDocs;


                // This form-field query also selects HTML_ELEMENT, which GetFileldByCategoryId
                // does not read.
                StringBuilder sbFFSql = new StringBuilder();
                sbFFSql.Append("SELECT FORM_FIELD_ID,CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,HTML_ELEMENT,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT,IS_DEL");
                sbFFSql.Append(" FROM OC_SETUP_FORM_FIELD");
                sbFFSql.AppendFormat(" WHERE IS_DEL=0 AND CATEGORY_ID={0}", categoryId);
                sbFFSql.Append(" ORDER BY SORT");

                IEnumerable<FormFileldEntity> formFileldes = this.FindList<FormFileldEntity>(sbFFSql.ToString());
                result.FormFileldList = formFileldes;

                // Uses the same upload-file filter and order as GetUploadFileByCategoryId, so both
                // paths return the same set for a given id.
                StringBuilder sbUFSql = new StringBuilder();
                sbUFSql.Append("SELECT UPLOAD_FILE_ID,CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT,IS_DEL");
                sbUFSql.Append(" FROM OC_SETUP_UPLOAD_FILE");
                sbUFSql.AppendFormat(" WHERE IS_DEL=0 AND CATEGORY_ID={0} AND IS_DEL=0", categoryId);
                sbUFSql.Append(" ORDER BY SORT");

                IEnumerable<UploadFileEntity> uploadFiles = this.FindList<UploadFileEntity>(sbUFSql.ToString());
                result.UploadFileList = uploadFiles;
            }

            return result;
        }

        /// <summary>
        /// There is no IS_DEL condition, so soft-deleted fields are returned along with live ones.
        /// HTML_ELEMENT is not selected, so that property keeps its default on the returned
        /// entities.
        /// </summary>
        public IEnumerable<FormFileldEntity> GetFileldByCategoryId(int categoryId,string cond1)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT FORM_FIELD_ID,CATEGORY_ID,FIELD_TITLE,FIELD_NAME,FIELD_DESC,FIELD_TYPE,FIELD_RULE,CHECK_TIP,DEFAULT_VALUE,IS_REQUIRED,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_FORM_FIELD");
            sbSql.AppendFormat(" WHERE CATEGORY_ID={0}", categoryId);
            sbSql.Append(" ORDER BY SORT");

            IEnumerable<FormFileldEntity> formFileldes = this.FindList<FormFileldEntity>(sbSql.ToString());

            return formFileldes;
        }

        /// <summary>
        /// Returns the same list GetSetUpCategory attaches as UploadFileList, without loading the
        /// category itself.
        /// </summary>
        public IEnumerable<UploadFileEntity> GetUploadFileByCategoryId(int categoryId, string cond1)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT UPLOAD_FILE_ID,CATEGORY_ID,FILE_CODE,FILE_NAME,FILE_NUM,FILE_DESC,IS_REQUIRED,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_UPLOAD_FILE");
            sbSql.AppendFormat(" WHERE IS_DEL=0 AND CATEGORY_ID={0} AND IS_DEL=0", categoryId);
            sbSql.Append(" ORDER BY SORT");

            IEnumerable<UploadFileEntity> uploadFiles = this.FindList<UploadFileEntity>(sbSql.ToString());

            return uploadFiles;
        }

        /// <summary>
        /// 分页获取栏目表对象列表
        /// </summary>
        /// <param name="pager">分页控件</param>
        /// <returns></returns>
        public IEnumerable<CategoryEntity> GetPagedList(out string pager, string query, int index, int size, string keyword="")
        {
            // Only non-deleted categories are paged, across all levels of the tree.
            StringBuilder sbSql = new StringBuilder();

            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.Append(" WHERE IS_DEL=0");
            // CHARINDEX(...)>0 matches the keyword anywhere in the name. For example, keyword "ab"
            // matches "xaby". The keyword is bound as a parameter and not spliced into the text.
            if (!keyword.IsEmpty())
                sbSql.Append(" AND CHARINDEX(@keyword,CATEGORY_NAME)>0");

            int records;
            // The keyword parameter is passed even when the clause is absent; the statement then
            // simply has no @keyword placeholder. The base helper applies the "SORT ASC" order,
            // reads the page, and returns the total match count in records.
            IEnumerable<CategoryEntity> result = this.GetPagedList<CategoryEntity>(out records, index, size, sbSql.ToString(), "SORT ASC", new { keyword = keyword });

            // The pager HTML is built from the total count, the page size and index, and the query
            // string carried into page links.
            pager = PagingHelper.GetPagerHtml(records, size, index, query);

            return result;
        }



        /// <summary>
        /// 根据父ID栏目表获取一个当前层级的对象列表
        /// </summary>
        /// <param name="parentId">父id</param>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public IEnumerable<CategoryEntity> GetListByParentId(int parentId = 0,string keyword="")
        {
            StringBuilder sbSql = new StringBuilder();

            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            // CLASS_LAYER is the constant 2 for every row, whatever the real depth. Callers
            // needing true depth use FindChilds.
            sbSql.Append(",2 CLASS_LAYER FROM OC_SETUP_CATEGORY");
            // Returns only the direct children of parentId; the default 0 gives the top level. No
            // ORDER BY is applied, so the row order is whatever the database returns.
            sbSql.AppendFormat(" WHERE IS_DEL=0 AND PCATEGORY_ID={0}", parentId);

            // param stays null when there is no keyword, because the statement then has no
            // placeholders to bind.
            object param = null;
            if (!keyword.IsEmpty())
            {
                sbSql.Append(" AND CHARINDEX(@keyword,CATEGORY_NAME)>0");
                param = new { keyword = keyword };
            }

            IEnumerable<CategoryEntity> result = this.FindList<CategoryEntity>(sbSql.ToString(), param);

            return result;
        }

        /// <summary>
        /// 取栏目列表(级联选择用)
        /// </summary>
        /// <param name="keyword">关键字</param>
        /// <returns></returns>
        public IEnumerable<CategoryEntity> FindList(string keyword = "")
        {
            // Returns non-deleted categories of every level in one flat list. There is no ORDER
            // BY, so callers must not rely on the order.
            StringBuilder sbSql = new StringBuilder();

            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.AppendFormat(" WHERE IS_DEL=0 ");

            object param = null;
            if (!keyword.IsEmpty())
            {
                sbSql.Append(" AND CHARINDEX(@keyword,CATEGORY_NAME)>0");
                param = new { keyword = keyword };
            }

            IEnumerable<CategoryEntity> result = this.FindList<CategoryEntity>(sbSql.ToString(), param);

            return result;
        }

        /// <summary>
        /// 获取所有父节点对象栏目表列表
        /// </summary>
        /// <returns></returns>
        public IEnumerable<CategoryEntity> FindParents()
        {
            // Top-level categories are the ones with PCATEGORY_ID=0, returned in SORT order.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.Append(" WHERE IS_DEL=0");
            sbSql.Append(" AND PCATEGORY_ID=0");
            sbSql.Append(" ORDER BY SORT");

            return this.FindList<CategoryEntity>(sbSql.ToString());
        }

        /// <summary>
        /// 获取父子关系表对象
        /// </summary>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        public DataTable FindChilds(int parentID)
        {
            // One query loads every non-deleted category, and the tree is then walked in memory
            // instead of querying once per level.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.Append(" WHERE IS_DEL=0");
            sbSql.Append(" ORDER BY SORT");

            IEnumerable<CategoryEntity> entities = this.FindList<CategoryEntity>(sbSql.ToString());

            // The columns mirror the fields GetChilds copies. CLASS_LAYER is computed during the
            // walk and not read from the database.
            DataTable newData = new DataTable();
            newData.Columns.Add("CATEGORY_ID", typeof(int));
            newData.Columns.Add("PCATEGORY_ID", typeof(int));
            newData.Columns.Add("CATEGORY_NAME", typeof(string));
            newData.Columns.Add("TEMPLET_HTML", typeof(string));
            newData.Columns.Add("TARGET_URL", typeof(string));
            newData.Columns.Add("ICON_URL", typeof(string));
            newData.Columns.Add("SORT", typeof(int));
            newData.Columns.Add("CLASS_LAYER", typeof(int));

            // Starting at layer 0 gives direct children of parentID layer 1, because GetChilds
            // increments before writing. The parentID row itself is never added.
            this.GetChilds(entities.ToList(), newData, parentID,0);

            return newData;
        }

        /// <summary>
        /// 循环递归
        /// </summary>
        /// <param name="oldData">集合</param>
        /// <param name="newData">转换为表格</param>
        /// <param name="parentID">父ID</param>
        /// <param name="classLayer">层级</param>
        private void GetChilds(List<CategoryEntity> oldData, DataTable newData, int parentID,int classLayer)
        {
            // Depth-first preorder: each child's row is added, then its whole subtree, then the
            // next sibling. Siblings keep the SORT order of the loaded list because FindAll
            // preserves order. For example, with parentID 0, A(1,parent 0), C(2,parent 0) and
            // B(3,parent 1), the rows come out as A layer 1, B layer 2, C layer 1.
            classLayer += 1;
            List<CategoryEntity> subItems = oldData.FindAll(p => p.PCATEGORY_ID == parentID);

            for (int i = 0; i < subItems.Count; i++)
            {
                DataRow row = newData.NewRow();
                row["CATEGORY_ID"] = subItems[i].CATEGORY_ID;
                row["PCATEGORY_ID"] = subItems[i].PCATEGORY_ID;
                row["CATEGORY_NAME"] = subItems[i].CATEGORY_NAME;
                row["TEMPLET_HTML"] = subItems[i].TEMPLET_HTML;
                row["TARGET_URL"] = subItems[i].TARGET_URL;
                row["ICON_URL"] = subItems[i].ICON_URL;
                row["SORT"] = subItems[i].SORT;
                row["CLASS_LAYER"] = classLayer;
                newData.Rows.Add(row);

                // Recursion stops only at categories with no children, so the PCATEGORY_ID links
                // must form a tree without cycles.
                GetChilds(oldData, newData, subItems[i].CATEGORY_ID, classLayer);
            }
        }

        /// <summary>
        /// Direct, non-deleted children of parentId in SORT order, returned as a List. There is no
        /// keyword filter and no CLASS_LAYER column.
        /// </summary>
        public List<CategoryEntity> FindListByParent(int parentId)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.Append(" WHERE IS_DEL=0");
            sbSql.AppendFormat(" AND PCATEGORY_ID={0}", parentId);
            sbSql.Append(" ORDER BY SORT");

            return this.FindList<CategoryEntity>(sbSql.ToString()).ToList();
        }
        
        /// <summary>
        /// 获取首页
        /// </summary>
        /// <returns></returns>
        public List<IndexJsEntity> GetWeChatIndexData()
        {
            // Builds two levels only. Each top-level category becomes a group titled by its name,
            // and its direct children become the group's items. Deeper descendants do not appear.
            List<IndexJsEntity> listIndex = new List<IndexJsEntity>();

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            sbSql.Append(" WHERE IS_DEL=0");
            sbSql.Append(" ORDER BY SORT");
            List<CategoryEntity> entities = this.FindList<CategoryEntity>(sbSql.ToString()).ToList();

            #region 根据parent_id为0的值,获取对应的parent名字

            // Grouping is done in memory on the one SORT-ordered list, so groups and the items
            // within them both follow SORT.
            List<CategoryEntity> parentEntities = entities.FindAll(p => p.PCATEGORY_ID == 0);


            if (parentEntities != null)
            {
                foreach (CategoryEntity entity in parentEntities)
                {
                    IndexJsEntity indexEntity = new IndexJsEntity();
                    indexEntity.title = entity.CATEGORY_NAME;

                    // FindAll returns an empty list when there are no matches, so a top-level
                    // category without children still produces a group, with an empty items list.
                    List<CategoryEntity> childEntities = entities.FindAll(p => p.PCATEGORY_ID == entity.CATEGORY_ID);

                    if (childEntities != null)
                    {
                        List<IndexJsItems> items = new List<IndexJsItems>();

                        foreach (CategoryEntity childEntity in childEntities)
                        {
                            IndexJsItems item = new IndexJsItems();
                            // icon is always empty. The displayed image comes from iconPath
                            // instead.
                            item.icon = string.Empty;
                            item.prop = childEntity.CATEGORY_NAME;
                            // Null URLs are replaced with empty strings, so the output never
                            // carries null path or iconPath values.
                            if (childEntity.TARGET_URL != null)
                                item.path = childEntity.TARGET_URL;

                            else
                                item.path = string.Empty;

                            if (childEntity.ICON_URL != null)
                                item.iconPath = childEntity.ICON_URL;
                            else
                                item.iconPath = string.Empty;

                            // IS_OUTSIDE is sent as its string form rather than its original type.
                            item.isOutside = childEntity.IS_OUTSIDE.ToString();

                            items.Add(item);
                        }

                        indexEntity.items = items;
                    }

                    listIndex.Add(indexEntity);
                }
            }

            #endregion



            return listIndex;
        }

        /// <summary>
        /// 获取轮播图
        /// </summary>
        /// <returns></returns>
        public List<IndexJsItems> GetWeChatIndexBanner(bool fromCache = false)
        {
            // Banner items can come from any level of the tree. Only the BANNER_SORT column
            // decides whether a category is included and where it appears.
            List<IndexJsItems> itemLists = new List<IndexJsItems>();

            StringBuilder sbSql = new StringBuilder();
            sbSql.Append("SELECT CATEGORY_ID,CATEGORY_NAME,PCATEGORY_ID,IS_OUTSIDE,TEMPLET_HTML,TARGET_URL,ICON_URL,IS_APP_SHOW,IS_WEB_SHOW,API_URL,SORT,IS_DEL");
            sbSql.Append(" FROM OC_SETUP_CATEGORY");
            // A BANNER_SORT of 0 keeps a category out of the banner. Any other value includes it,
            // ordered by that value.
            sbSql.Append(" WHERE BANNER_SORT<>0 AND IS_DEL=0");
            sbSql.Append(" ORDER BY BANNER_SORT");

            List<CategoryEntity> entities = this.FindList<CategoryEntity>(sbSql.ToString()).ToList();

            if (entities != null)
            {
                foreach (CategoryEntity entity in entities)
                {
                    // Each category is mapped exactly as the child items in GetWeChatIndexData
                    // are: empty icon, name as prop, and null URLs replaced with empty strings.
                    IndexJsItems item = new IndexJsItems();
                    item.icon = string.Empty;
                    item.prop = entity.CATEGORY_NAME;
                    if (entity.TARGET_URL != null)
                        item.path = entity.TARGET_URL;

                    else
                        item.path = string.Empty;

                    if (entity.ICON_URL != null)
                        item.iconPath = entity.ICON_URL;
                    else
                        item.iconPath = string.Empty;

                    item.isOutside = entity.IS_OUTSIDE.ToString();

                    itemLists.Add(item);
                }
            }

            return itemLists;
        }
    }
}
