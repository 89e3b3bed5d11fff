/*
 * Declares the category data operations: keyed insert, update and delete, lookups by id or parent,
 * the form fields and upload settings tied to a category id, and the WeChat index data and banner.
 * Paged queries return pager markup through an out string alongside the page of entities.
 * FindChilds alone returns an untyped DataTable.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.DBProvider
{
    /// <summary>
    /// 栏目表数据操作接口
    /// </summary>
    public interface ICategoryProvider
    {
        void Insert(CategoryEntity entity);

        void Update(CategoryEntity entity);

        void UpdateHtmlContent(CategoryEntity entity);

        void Delete(object keyValue);

        CategoryEntity FindEntity(object keyValue);

        CategoryEntity GetSetUpCategory(int categoryId, string cond1, string cond2);

        IEnumerable<FormFileldEntity> GetFileldByCategoryId(int categoryId, string cond1);

        IEnumerable<UploadFileEntity> GetUploadFileByCategoryId(int categoryId, string cond1);

        IEnumerable<CategoryEntity> GetPagedList(out string pager, string query, int index, int size, string keyword = "");

        IEnumerable<CategoryEntity> GetListByParentId(int parentId = 0, string keyword = "");

        IEnumerable<CategoryEntity> FindList(string keyword = "");

        IEnumerable<CategoryEntity> FindParents();

        DataTable FindChilds(int parentID);

        List<CategoryEntity> FindListByParent(int parentId);

        List<IndexJsEntity> GetWeChatIndexData();

        List<IndexJsItems> GetWeChatIndexBanner(bool fromCache = false);
    }
}
