/*
 * Declares per-category form fields: insert, update, delete and lookup, and a paged list filtered
 * by parent ids, title and name. It also declares an existence check on a field name with field
 * and category ids, copying fields from one parent to another, and an options string.
 */
using System.Collections.Generic;
using GaltaTix.Entity;

namespace GaltaTix.IService
{
    /// <summary>
    /// 栏目表单字段服务接口
    /// </summary>
    public interface IFormFileldService
    {
        void Insert(FormFileldEntity entity);

        void Update(FormFileldEntity entity);

        void Delete(object keyValue);

        FormFileldEntity FindEntity(object keyValue);

        IEnumerable<FormFileldEntity> GetPagedList(out string pager, string query, string parentIds, string title, string name);

        bool Exists(string fieldname, string fieldId, string categoryId);

        void CopyField(string parentId, string copyId);

        string GetFileldOption(string value = "");
    }
}
