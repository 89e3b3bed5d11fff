/*
 * Declares the operations on categories: insert, update and delete, lookup by an untyped key,
 * paged and keyword-filtered lists, parent and child lookups, an options string, and per-category
 * form fields and upload settings. Several reads take a fromCache flag. The paged list hands back
 * a pager string through an out parameter.
 */
using System.Collections.Generic;
using System.Data;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 栏目服务接口
    /// </summary>
    public interface ICategoryService
    {
        void Insert(CategoryEntity entity);

        void Update(CategoryEntity entity);

        void UpdateHtmlContent(CategoryEntity entity);

        void Delete(object keyValue);

        CategoryEntity FindEntity(object keyValue);

        IEnumerable<CategoryEntity> GetPagedList(out string pager, string query, string keyword = "");

        CategoryEntity GetSetUpCategory(int categoryId, string cond1, string cond2);

        IEnumerable<CategoryEntity> GetListByParentId(int parentId = 0, string keyword = "");

        IEnumerable<CategoryEntity> FindList(string keyword = "");

        IEnumerable<CategoryEntity> FindParents();

        DataTable FindChilds(int parentID, bool fromCache = false);

        /// <summary>
        /// fromCache defaults to false, so a caller gets uncached data unless it passes true.
        /// </summary>
        List<IndexJsEntity> GetWeChatIndexData(bool fromCache = false);

        string GetOption(string value = "");

        IEnumerable<FormFileldEntity> GetFileldByCategoryId(int categoryId, string cond1);

        List<CategoryEntity> FindListByParent(int parentId);

        IEnumerable<UploadFileEntity> GetUploadFileByCategoryId(int categoryId, string cond1);

        List<IndexJsItems> GetWeChatIndexBanner(bool fromCache = false);
    }
}
